/*
 * Wraps a native pointer; HasHandle is false for IntPtr.Zero, including a default-constructed
 * instance.
 */
using System;

namespace Devart.Data.SQLite
{
  internal struct NativeHandle
  {
    private IntPtr handle;

    public bool HasHandle()
    {
      return handle != IntPtr.Zero;
    }

    public IntPtr GetHandle()
    {
      return handle;
    }

    internal NativeHandle(IntPtr value)
    {
      handle = value;
    }
  }
}
