/*
 * Declares a dual COM interface for a positionable object with state flags, activation calls and
 * access to related objects, callable by vtable or by dispatch ID.
 */
using System;
using System.Runtime.InteropServices;
using ChildContracts;

namespace ComContracts {
    /// <summary>
    /// Vtable slots follow declaration order, so reordering or inserting members breaks early-bound
    /// callers.
    /// </summary>
    [Guid("6BC05A93-8EC8-11D2-B346-0000E835AA2C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    internal interface IComDualContract {
        /// <summary>
        /// Late-bound callers invoke members by these IDs, which must stay unique and fixed.
        /// </summary>
        [DispId(1)]
        object ExternalObject {
            // Returns an interface pointer instead of the default VARIANT.
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(2)]
        bool IsVisible { get; set; }

        [DispId(3)]
        bool IsEnabled { get; set; }

        [DispId(4)]
        bool IsReadOnly { get; set; }

        [DispId(5)]
        bool IsDirty { get; set; }

        [DispId(6)]
        int Width { get; set; }

        [DispId(7)]
        int Height { get; set; }

        [DispId(8)]
        int Left { get; set; }

        [DispId(9)]
        int Top { get; set; }

        [DispId(10)]
        void Refresh();

        [DispId(11)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ChildObject GetChildObject();

        [DispId(12)]
        object Container {
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(13)]
        void Activate();

        [DispId(14)]
        void Deactivate();
    }
}
