using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Devart.Common
{
  /// <summary>
  /// Native addresses in row buffers (written from 097's callers: the OCI value reader, the object
  /// collections, the temporary LOB stream and the direct-path loader): a pointer slot is read,
  /// written or cleared at an offset of a byte buffer; an instance keeps arrays pinned until it is
  /// cleared or disposed, so the addresses it hands out stay valid.
  /// </summary>
  internal sealed class NativeBuffer : IDisposable
  {
    private readonly List<GCHandle> pinned = new List<GCHandle>();

    public static IntPtr ReadIntPtr(byte[] buffer, int offset)
    {
      return IntPtr.Size == 8 ? new IntPtr(BitConverter.ToInt64(buffer, offset)) : new IntPtr(BitConverter.ToInt32(buffer, offset));
    }

    public static void WriteIntPtr(byte[] buffer, int offset, IntPtr value)
    {
      byte[] bytes = IntPtr.Size == 8 ? BitConverter.GetBytes(value.ToInt64()) : BitConverter.GetBytes(value.ToInt32());
      Buffer.BlockCopy(bytes, 0, buffer, offset, bytes.Length);
    }

    public static void Clear(byte[] buffer, int offset)
    {
      Array.Clear(buffer, offset, IntPtr.Size);
    }

    /// <summary>The address offset bytes past address.</summary>
    public static IntPtr a(IntPtr address, int offset)
    {
      return new IntPtr(address.ToInt64() + offset);
    }

    public IntPtr Pin(byte[] value)
    {
      GCHandle handle = GCHandle.Alloc(value, GCHandleType.Pinned);
      pinned.Add(handle);
      return handle.AddrOfPinnedObject();
    }

    public void Clear()
    {
      foreach (GCHandle handle in pinned)
        handle.Free();
      pinned.Clear();
    }

    public void Dispose()
    {
      Clear();
    }
  }
}
