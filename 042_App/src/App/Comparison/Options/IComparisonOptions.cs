/*
 * Declares the dual COM options interface for a comparison. It holds display and comparison
 * settings as properties, file and folder comparison, copy and save actions, line, panel and
 * result queries, and status-bar and toolbar toggles. Most members pin a DispId in the blocks
 * 1–16, 50–57, 100 and 103–104, so late-bound callers keep their bindings. Early-bound callers
 * still depend on declaration order for the vtable slots.
 */
using System;
using System.Runtime.InteropServices;
using Araxis.Merge65;

namespace App.Comparison.Options
{
    [Guid("6BC05AA4-8EC8-11D2-B346-0000E835AA2C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    internal interface IComparisonOptions
    {
        [DispId(1)]
        bool ShowLineNumbers
        {
            get;
            set;
        }

        [DispId(2)]
        bool ReadOnly { get; set; }

        [DispId(3)]
        bool IgnoreWhitespace { get; set; }

        [DispId(4)]
        bool IgnoreCase { get; set; }

        /// <summary>
        /// The mode is typed as MergeState, a different type from the ComparisonMode taken by the
        /// session interface's Get/SetComparisonMode.
        /// </summary>
        [DispId(5)]
        MergeState ComparisonMode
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
        int ContextLines { get; set; }

        [DispId(8)]
        int TabWidth { get; set; }

        [DispId(9)]
        int DiffCount { get; set; }

        /// <summary>
        /// The getter's returned BSTR is copied into a .NET string and then freed by the marshaler.
        /// The setter passes its BSTR in one direction only.
        /// </summary>
        [DispId(10)]
        string Title
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Optional on the third argument lets IDispatch callers leave it out, and it then arrives
        /// as a missing VARIANT.
        /// </summary>
        [DispId(11)]
        void CompareFolders([In][MarshalAs(UnmanagedType.Struct)] object first, [In][MarshalAs(UnmanagedType.Struct)] object second, [In][Optional][MarshalAs(UnmanagedType.Struct)] object third);
        [DispId(12)]
        void CompareFiles([In][MarshalAs(UnmanagedType.Struct)] object first, [In][MarshalAs(UnmanagedType.Struct)] object second, [In][Optional][MarshalAs(UnmanagedType.Struct)] object third);
        [DispId(13)]
        void Compare();
        [DispId(14)]
        void Merge();
        [DispId(15)]
        void Close();

        [DispId(16)]
        void SaveAll();

        /// <summary>
        /// The members from here to SetPanelName carry no DispId, so late-bound callers must look
        /// up their dispatch IDs by name. Their vtable slots still sit between SaveAll and
        /// SetViewLayout.
        /// </summary>
        int GetPanelLineCount(short panel);

        int GetIndexOfFile(object file);

        int GetLineInfo(int line, short panel, object flags);

        int GetLineText(int line, short panel, object flags);

        int GetLineState(int line, short panel);

        int GetLineKind(int line, short panel);

        FolderSummary GetFolderResult(int index, object flags);

        string GetLeftLineText(int line, short panel);

        string GetRightLineText(int line, short panel);

        FileComparisonResult GetFileResult(object nFilePair);

        TextSummary GetPairInfo(object pair);

        string GetPanelName(short panel);

        void SetPanelName(short panel, [MarshalAs(UnmanagedType.BStr)] string name);

        /// <summary>
        /// The defaults false and Printer are filled in by the C# compiler at each call site, not
        /// by the COM object, so changing them only affects callers that are recompiled.
        /// </summary>
        [DispId(50)]
        void SetViewLayout([In] bool wait = false, [In] PrintTarget target = PrintTarget.Printer);

        [DispId(51)]
        void AddFilePair([In][MarshalAs(UnmanagedType.BStr)] string first, [In] FileRole role, [In][MarshalAs(UnmanagedType.BStr)] string second);

        [DispId(52)]
        void CopyFiles([In][MarshalAs(UnmanagedType.Struct)] object first, [In][MarshalAs(UnmanagedType.Struct)] object second, [In][Optional][MarshalAs(UnmanagedType.Struct)] object third);

        string GetPanelCaption(short panel);

        [DispId(54)]
        int GetPanelCount();

        [DispId(55)]
        void SetPanelContent([In] short panel, [In][Optional][MarshalAs(UnmanagedType.Struct)] object content);

        [DispId(56)]
        void ActivatePanel([In] short panel);

        /// <summary>
        /// Both paths are BSTRs, so swapping first and second compiles without error; the untyped
        /// kind VARIANT sits between the role and the second path.
        /// </summary>
        [DispId(57)]
        void AddFilePairWithRole([In][MarshalAs(UnmanagedType.BStr)] string first, FileRole role, [In][MarshalAs(UnmanagedType.Struct)] object kind, [In][MarshalAs(UnmanagedType.BStr)] string second);

        [DispId(100)]
        object Document
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        bool GetPanelEnabled(short panel);

        void SetPanelEnabled(short panel, bool enabled);

        bool GetPanelVisible(short panel);

        void SetPanelVisible(short panel, bool visible);

        [DispId(103)]
        bool ShowStatusBar
        {
            get;
            set;
        }

        [DispId(104)]
        bool ShowToolbar { get; set; }
    }
}
