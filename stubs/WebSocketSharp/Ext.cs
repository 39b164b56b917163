// Stand-in for websocket-sharp's internals (PayloadData, ByteOrder, the SubArray and ToUInt16 extensions) that src/WebSocketSharp uses.
using System;
using System.Buffers.Binary;

namespace WebSocketSharp
{
    public enum ByteOrder { Little, Big }

    public class PayloadData
    {
        public PayloadData(byte[] applicationData) { ApplicationData = applicationData ?? new byte[0]; }
        public byte[] ApplicationData { get; }
    }

    public static class Ext
    {
        public static T[] SubArray<T>(this T[] array, int startIndex, int length)
        {
            var result = new T[length];
            Array.Copy(array, startIndex, result, 0, length);
            return result;
        }

        public static ushort ToUInt16(this byte[] source, ByteOrder sourceOrder) =>
            sourceOrder == ByteOrder.Big ? BinaryPrimitives.ReadUInt16BigEndian(source) : BinaryPrimitives.ReadUInt16LittleEndian(source);
    }
}
