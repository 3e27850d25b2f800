/*
 * Declares a dual COM interface for a comparison window: read-write display and comparison
 * settings, the Compare, Merge and Close actions, and access to an application object, a document
 * and an options interface. Late-bound callers find each member by its DispId, and early-bound
 * callers by its vtable slot.
 */
using System;
using System.Runtime.InteropServices;
using App.Comparison.Options;

namespace App.Comparison.Dispatch
{
    /// <summary>
    /// InterfaceIsDual puts these members after the IDispatch methods in the vtable, in declaration
    /// order, so moving or inserting a member shifts every later slot and breaks existing
    /// early-bound callers.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("6BC05A93-8EC8-11D2-B346-0000E835AA2C")]
    internal interface IComparisonDispatch
    {
        [DispId(1)]
        object Application
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(2)]
        bool IgnoreCase
        {
            get;
            set;
        }
        [DispId(3)]
        bool IgnoreWhitespace
        {
            get;
            set;
        }

        [DispId(4)]
        bool ShowLineNumbers
        {
            get;
            set;
        }
        [DispId(5)]
        bool ReadOnly
        {
            get;
            set;
        }
        [DispId(6)]
        int LeftPaneWidth
        {
            get;
            set;
        }
        [DispId(7)]
        int ContextLines
        {
            get;
            set;
        }
        [DispId(8)]
        int TabWidth
        {
            get;
            set;
        }
        [DispId(9)]
        int DiffCount
        {
            get;
            set;
        }
        [DispId(10)]
        void Compare();
        [DispId(11)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IComparisonOptions GetOptions();
        [DispId(12)]
        object Document
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(13)]
        void Merge();
        [DispId(14)]
        void Close();
    }
}
