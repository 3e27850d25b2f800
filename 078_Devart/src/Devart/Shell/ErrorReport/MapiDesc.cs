/*
 * Managed copies of the Simple MAPI file-attachment and recipient descriptors, declared field by
 * field in native order so they can be marshalled to MAPI calls.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart.Shell.ErrorReport
{
    /// <summary>
    /// Sequential layout keeps the native field order, so reordering these fields would break
    /// marshalling.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MapiFileDesc
    {
        public uint ulReserved;
        public uint flFlags;
        public uint nPosition;
        /// <summary>
        /// LPStr marshals these strings as ANSI character pointers.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpszPathName;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpszFileName;
        public IntPtr lpFileType;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct MapiRecipDesc
    {
        public uint ulReserved;
        public uint ulRecipClass;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpszName;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpszAddress;
        public uint ulEIDSize;
        public IntPtr lpEntryID;
    }
}
