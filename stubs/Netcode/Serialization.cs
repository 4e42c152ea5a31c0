// Stand-in for Unity Netcode's INetworkSerializable, BufferSerializer and IReaderWriter (Netcode can't be had here).
// Nothing is sent in this process: a value lives in memory, so nothing here ever serializes one.
// The types exist so that a script's struct can declare how it would be written and read.

namespace Unity.Netcode
{
    /// <summary>
    /// Something that reads or writes values (one direction at a time).
    /// </summary>
    public interface IReaderWriter
    {
        void SerializeValue<TValue>(ref TValue value);
    }

    /// <summary>
    /// Hands each value of an INetworkSerializable to its reader or writer.
    /// </summary>
    public struct BufferSerializer<T> where T : IReaderWriter
    {
        private readonly T readerWriter;

        public void SerializeValue<TValue>(ref TValue value)
        {
            readerWriter.SerializeValue(ref value);
        }
    }

    /// <summary>
    /// A type that says, field by field, how it is written and read.
    /// </summary>
    public interface INetworkSerializable
    {
        void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter;
    }
}
