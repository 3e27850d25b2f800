/*
 * Wraps Marshal calls for unmanaged memory: allocating and freeing global-heap blocks, copying
 * strings into them as ANSI or UTF-16 and back out as ANSI, and reading or writing pointer-sized
 * values at a byte offset.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable 

namespace Devart.Common
{

	internal sealed class NativeMemoryHelper
    {
        public static IntPtr Allocate(int size)
        {
            return System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
        }

        /// <summary>
        /// Allocate, AllocAnsiString and AllocUnicodeString all take their memory from the global
        /// heap, so their results are released here.
        /// </summary>
        public static void Free(IntPtr ptr)
        {
            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
        }

        public static IntPtr AllocAnsiString(string value)
        {
            return System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(value);
        }

        public static string ReadAnsiString(IntPtr ptr)
        {
            return System.Runtime.InteropServices.Marshal.PtrToStringAnsi(ptr);
        }

        public static IntPtr AllocUnicodeString(string value)
        {
            return Marshal.StringToHGlobalUni(value);
        }

        public static string PtrToAnsiString(IntPtr ptr)
        {
            return Marshal.PtrToStringAnsi(ptr);
        }

        /// <summary>
        /// offset is in bytes, and the value read is pointer-sized, so its width follows the
        /// process bitness.
        /// </summary>
        public static IntPtr ReadPointer(IntPtr ptr, int offset)
        {
            return System.Runtime.InteropServices.Marshal.ReadIntPtr(ptr, offset);
        }

        public static void WritePointer(IntPtr ptr, int offset, IntPtr value)
        {
            System.Runtime.InteropServices.Marshal.WriteIntPtr(ptr, offset, value);
        }
    }
}
