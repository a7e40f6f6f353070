/*
 * Writes primitive values into a byte array at an offset and reads integers back, always in
 * BitConverter's machine byte order. Each Write copies the value's bytes and returns how many it
 * wrote, so the caller can advance its own offset. Each Read takes the offset by reference and
 * moves it past the bytes it consumed. Bytes written on a little-endian machine read back
 * differently on a big-endian one.
 */
using System;

public static class BitConverterExtensions
{
    /// <summary>
    /// Returns 4. If the bytes would run past the array end, Array.Copy throws ArgumentException
    /// and writes nothing.
    /// </summary>
    public static int Write(this Int32 value, byte[] data, int offset = 0)
    {
        var storage = BitConverter.GetBytes(value);
        Array.Copy(storage, 0, data, offset, storage.Length);
        return storage.Length;

    }
    /// <summary>
    /// Returns 8, as do the double and UInt64 overloads; float and UInt32 return 4.
    /// </summary>
    public static int Write(this Int64 value, byte[] data, int offset = 0)
    {
        var storage = BitConverter.GetBytes(value);
        Array.Copy(storage, 0, data, offset, storage.Length);
        return storage.Length;

    }
    public static int Write(this float value, byte[] data, int offset = 0)
    {
        var storage = BitConverter.GetBytes(value);
        Array.Copy(storage, 0, data, offset, storage.Length);
        return storage.Length;

    }
    public static int Write(this double value, byte[] data, int offset = 0)
    {
        var storage = BitConverter.GetBytes(value);
        Array.Copy(storage, 0, data, offset, storage.Length);
        return storage.Length;

    }
    /// <summary>
    /// A bool is stored as a single byte, so this returns 1; the Char and UInt16 overloads return
    /// 2.
    /// </summary>
    public static int Write(this bool value, byte[] data, int offset = 0)
    {
        var storage = BitConverter.GetBytes(value);
        Array.Copy(storage, 0, data, offset, storage.Length);
        return storage.Length;

    }
    public static int Write(this Char value, byte[] data, int offset = 0)
    {
        var storage = BitConverter.GetBytes(value);
        Array.Copy(storage, 0, data, offset, storage.Length);
        return storage.Length;

    }
    public static int Write(this UInt32 value, byte[] data, int offset = 0)
    {
        var storage = BitConverter.GetBytes(value);
        Array.Copy(storage, 0, data, offset, storage.Length);
        return storage.Length;

    }
    public static int Write(this UInt16 value, byte[] data, int offset = 0)
    {
        var storage = BitConverter.GetBytes(value);
        Array.Copy(storage, 0, data, offset, storage.Length);
        return storage.Length;

    }
    public static int Write(this UInt64 value, byte[] data, int offset = 0)
    {
        var storage = BitConverter.GetBytes(value);
        Array.Copy(storage, 0, data, offset, storage.Length);
        return storage.Length;

    }
    /// <summary>
    /// Advances offset by 4 after reading, e.g. from 5 to 9. If fewer than four bytes remain,
    /// BitConverter throws before the increment, so offset is left unchanged.
    /// </summary>
    public static int ReadInt32(this byte[] data, ref int offset)
    {
        var value = BitConverter.ToInt32(data, offset);
        offset += 4;
        return value;
    }

    public static UInt32 ReadUInt32(this byte[] data, ref int offset)
    {
        var value = BitConverter.ToUInt32(data, offset);
        offset += 4;
        return value;
    }


    /// <summary>
    /// Advances offset by 8; the same failure rule applies.
    /// </summary>
    public static Int64 ReadInt64(this byte[] data, ref int offset)
    {
        var value = BitConverter.ToInt64(data, offset);
        offset += 8;
        return value;
    }

    public static UInt64 ReadUInt64(this byte[] data, ref int offset)
    {
        var value = BitConverter.ToUInt64(data, offset);
        offset += 8;
        return value;
    }
}
