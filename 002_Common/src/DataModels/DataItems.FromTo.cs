/*
 * Integer range serialized by MessagePack with property names as keys.
 */
using MessagePack;

namespace Common.DataModels
{
    [MessagePackObject(keyAsPropertyName: true)]
    public class FromTo
    {
        public FromTo()
        {
        }

        /// <summary>
        /// After both assignment lines From holds from and To holds to. For (3, 9), To becomes 9,
        /// then From becomes 3.
        /// </summary>
        public FromTo(int from, int to)
        {
            From = To = to;
            From = From = @from;
        }

        public int From { get; set; }
        public int To { get; set; }
    }
}
