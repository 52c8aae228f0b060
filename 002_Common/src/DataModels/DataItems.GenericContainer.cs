/*
 * Wraps data together with a navigation user and a parent value, serialized by MessagePack under
 * integer keys 0 to 2.
 */
using MessagePack;

namespace Common.DataModels
{
    /// <summary>
    /// Shorthand for a container whose parent is a string.
    /// </summary>
    [MessagePackObject(false)]
    public class GenericContainer<T> : GenericContainer<T, string>
    {

    }

    [MessagePackObject(false)]
    public class GenericContainer<T, TParent> : IGenericContainer
    {
        [Key(0)] public NavigationUserItem User { get; set; }
        [Key(1)] public T Data { get; set; }
        [Key(2)] public TParent Parent { get; set; }
    }
}
