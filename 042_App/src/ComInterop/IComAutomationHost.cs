/*
 * Declares a dual COM interface, callable both through its vtable and through IDispatch, that
 * automation clients use to drive a host object. Window properties are exposed as paired Get/Set
 * methods, followed by document actions such as Open, Save and Close, then indexed item operations
 * that take an int index and a short kind. Object parameters travel as VARIANTs, and several calls
 * return the interop types ComItemInfo, ComPropertyInfo and ComNodeInfo.
 */
using System;
using System.Runtime.InteropServices;
using elJMGSxGq4j90ZW24mX;
using penJBBxUR5yec6p8fTq;
using s1ZSk7x7A8ktUTaio2q;
using VJ5JFfxiUBJpd7v2fmn;

namespace ComInterop
{
    /// <summary>
    /// This GUID is the interface ID that COM clients bind to, so changing it stops existing
    /// clients from finding the interface.
    /// </summary>
    [Guid("6BC05A72-8EC8-11D2-B346-0000E835AA2C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    internal interface IComAutomationHost
    {
        /// <summary>
        /// DispIds run consecutively from 7 to 43, and late-bound callers invoke members by these
        /// numbers. Because the interface is dual, declaration order also fixes the vtable slots,
        /// so members must not be reordered, renumbered or inserted in the middle.
        /// </summary>
        [DispId(7)]
        bool GetVisible();

        [DispId(8)]
        void SetVisible(bool value);

        [DispId(9)]
        bool GetSaved();

        [DispId(10)]
        void SetSaved(bool value);

        [DispId(11)]
        bool GetReadOnly();

        [DispId(12)]
        void SetReadOnly(bool value);

        [DispId(13)]
        bool GetModified();

        [DispId(14)]
        void SetModified(bool value);

        [DispId(15)]
        WindowState GetWindowState();

        [DispId(16)]
        void SetWindowState(WindowState value);

        [DispId(17)]
        int GetWidth();

        [DispId(18)]
        void SetWidth(int value);

        [DispId(19)]
        int GetHeight();

        [DispId(20)]
        void SetHeight(int value);

        [DispId(21)]
        int GetLeft();

        [DispId(22)]
        void SetLeft(int value);

        [DispId(23)]
        int GetTop();

        [DispId(24)]
        void SetTop(int value);

        [DispId(25)]
        string GetCaption();

        [DispId(26)]
        void SetCaption(string value);

        /// <summary>
        /// MarshalAs Struct marshals each object argument as a VARIANT, so a caller may pass any
        /// automation-compatible value in these three slots.
        /// </summary>
        [DispId(27)]
        void Navigate([MarshalAs(UnmanagedType.Struct)] object target, [MarshalAs(UnmanagedType.Struct)] object options, [MarshalAs(UnmanagedType.Struct)] object extra);

        [DispId(28)]
        void Open([MarshalAs(UnmanagedType.Struct)] object target, [MarshalAs(UnmanagedType.Struct)] object options, [MarshalAs(UnmanagedType.Struct)] object extra);

        [DispId(29)]
        void Close();

        [DispId(30)]
        void Save();

        [DispId(31)]
        void Quit();

        [DispId(32)]
        void Activate();

        /// <summary>
        /// Here and in the calls below, a short kind argument goes with an index, so the same index
        /// position can refer to a different item depending on the kind passed.
        /// </summary>
        [DispId(33)]
        int GetIndexOf(short kind);

        [DispId(34)]
        int GetItemIndex([MarshalAs(UnmanagedType.Struct)] object item);

        [DispId(35)]
        int Insert(int index, short kind, [MarshalAs(UnmanagedType.Struct)] object item);

        [DispId(36)]
        int Replace(int index, short kind, [MarshalAs(UnmanagedType.Struct)] object item);

        [DispId(37)]
        int Remove(int index, short kind);

        [DispId(38)]
        int CountMatches(int index, short kind);

        /// <summary>
        /// The second argument is a VARIANT object here, not the short kind used by the
        /// neighbouring indexed calls.
        /// </summary>
        [DispId(39)]
        ComItemInfo GetItem(int index, [MarshalAs(UnmanagedType.Struct)] object item);

        [DispId(40)]
        string GetName(int index, short kind);

        [DispId(41)]
        string GetPath(int index, short kind);

        [DispId(42)]
        ComPropertyInfo Lookup([MarshalAs(UnmanagedType.Struct)] object key);

        [DispId(43)]
        ComNodeInfo Resolve([MarshalAs(UnmanagedType.Struct)] object key);
    }
}
