/*
 * Declares a dual COM interface through which callers read and set a hosted document's visibility,
 * editability, modified flag and bounds, and refresh, close or save it.
 */
namespace DocumentAutomation
{
    using System;
    using System.Runtime.InteropServices;
    using xKZi37GMrP4T63wIx1B;

    /// <summary>
    /// Because the interface is dual, callers bind either by these DispIds or by vtable slot order,
    /// so member order and ids must stay fixed.
    /// </summary>
    [Guid("6BC05A93-8EC8-11D2-B346-0000E835AA2C"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    internal interface IDocumentHost
    {
        /// <summary>
        /// The getter returns an interface pointer, not a VARIANT.
        /// </summary>
        [DispId(1)]
        object Parent { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(2)]
        bool IsVisible { get; set; }

        [DispId(3)]
        bool IsEnabled { get; set; }

        [DispId(4)]
        bool IsReadOnly { get; set; }

        [DispId(5)]
        bool IsModified { get; set; }

        [DispId(6)]
        int Left { get; set; }

        [DispId(7)]
        int Top { get; set; }

        [DispId(8)]
        int Width { get; set; }

        [DispId(9)]
        int Height { get; set; }

        [DispId(10)]
        void Refresh();
        [DispId(11)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Window GetWindow();

        [DispId(12)]
        object Container { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(13)]
        void Close();
        [DispId(14)]
        void Save();
    }
}
