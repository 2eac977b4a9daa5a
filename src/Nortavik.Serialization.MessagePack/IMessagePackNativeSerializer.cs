using Nortavik.Serialization.MessagePack.Internals;

namespace Nortavik.Serialization.MessagePack
{
    /// <summary>
    /// This interface adds no members. As a distinct type, this variant can be registered and
    /// resolved apart from the native one.
    /// </summary>
    public interface IMessagePackNativeSerializer : IMessagePackSerializer
    {
    }
}
