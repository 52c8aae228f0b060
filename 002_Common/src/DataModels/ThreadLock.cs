using MessagePack;

namespace Common.DataModels
{
    /// <summary>
    /// Why a conversation is locked and how to unlock it. Type holds one of the ThreadLockType
    /// names. The property names are the MessagePack keys.
    /// </summary>
    [MessagePackObject(keyAsPropertyName: true)]
    public class ThreadLock
    {
        public bool IsActive { get; set; }
        public string Reason { get; set; }
        public string UnlockAction { get; set; }
        public string UnlockText { get; set; }
        public string Type { get; set; }
    }
}
