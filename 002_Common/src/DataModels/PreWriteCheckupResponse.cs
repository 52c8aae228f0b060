/*
 * Carries the result of a check made before writing a message, with two ids for the case where the
 * other member does not want to communicate.
 */
using Common.Models;
using MessagePack;

namespace Common.DataModels
{
    [MessagePackObject(true)]
    public class PreWriteCheckupResponse
    {
        public PreWriteCheckupResult Result { get; set; }

        public int DontWantToCommunicateId { get; set; }

        public int DontWantToCommunicateMessageId { get; set; }

        /// <summary>
        /// One shared instance whose Result is CanWrite and whose two ids are 0; every caller gets
        /// the same object.
        /// </summary>
        public static PreWriteCheckupResponse CanWrite = new PreWriteCheckupResponse { Result = Common.Models.PreWriteCheckupResult.CanWrite };
    }
}
