/*
 * Declares a dual COM interface for a comparison session. Each setting is a separate Get/Set
 * method pair rather than a property, and there are actions that compare, merge, copy or save
 * files and folders, plus queries on panels, lines and results. Untyped arguments cross as
 * VARIANTs, and panels are chosen by a 16-bit index. No member pins a DispId, so the binary
 * contract is the declaration order of the vtable slots.
 */
using System;
using System.Runtime.InteropServices;

namespace App.Comparison
{
    /// <summary>
    /// Each Get/Set pair fills two consecutive slots, so swapping a getter with its setter, or
    /// inserting a method between them, makes calls land on the neighbouring native method.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("2CADCD65-9E70-4EE2-8300-B3BE47329A5D")]
    internal interface IComparisonSession
    {
        bool GetIgnoreCase();
        void SetIgnoreCase(bool value);
        bool GetIgnoreWhitespace();
        void SetIgnoreWhitespace(bool value);
        bool GetShowLineNumbers();
        void SetShowLineNumbers(bool value);
        bool GetReadOnly();
        void SetReadOnly(bool value);
        int GetLeftPaneWidth();
        void SetLeftPaneWidth(int value);
        int GetContextLines();
        void SetContextLines(int value);
        int GetTabWidth();
        void SetTabWidth(int value);
        int GetDiffCount();
        void SetDiffCount(int value);
        void Compare();
        void Merge();
        void Close();
        ComparisonMode GetComparisonMode();
        void SetComparisonMode(ComparisonMode mode);
        /// <summary>
        /// UnmanagedType.Struct marshals each object as a VARIANT, so the callee gets whatever
        /// VARIANT type the boxed .NET value maps to, for example a BSTR for a string or a 4-byte
        /// integer for an int.
        /// </summary>
        void CompareFolders([MarshalAs(UnmanagedType.Struct)] object first, [MarshalAs(UnmanagedType.Struct)] object second, [MarshalAs(UnmanagedType.Struct)] object third);
        void SaveAll();
        void OpenFile(string path);
        void CompareFiles([MarshalAs(UnmanagedType.Struct)] object first, [MarshalAs(UnmanagedType.Struct)] object second, [MarshalAs(UnmanagedType.Struct)] object third);
        void SetViewLayout(bool wait, ViewLayout layout);
        void AddFilePair(string first, FileSpec spec, string second);
        void AddFilePairWithRole(string first, FileSpec spec, [MarshalAs(UnmanagedType.Struct)] object role, string second);
        string GetTitle();
        void SetTitle(string title);
        Araxis.Merge70.FileComparisonResult GetFileResult([MarshalAs(UnmanagedType.Struct)] object nFilePair);
        PairInfo GetPairInfo([MarshalAs(UnmanagedType.Struct)] object pair);
        /// <summary>
        /// The panel is identified by a short, which crosses as a 16-bit integer, and the same
        /// applies to every panel accessor below.
        /// </summary>
        string GetPanelCaption(short panel);
        bool GetPanelEnabled(short panel);
        void SetPanelEnabled(short panel, bool enabled);
        bool GetPanelVisible(short panel);
        void SetPanelVisible(short panel, bool visible);
        bool GetShowStatusBar();
        void SetShowStatusBar(bool value);
        bool GetShowToolbar();
        void SetShowToolbar(bool value);
        /// <summary>
        /// The document arrives as a COM interface pointer held in an object, so callers must cast
        /// it or late-bind to reach its members.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        object GetDocument();
        int GetPanelWidth(short panel);
        int GetPanelCount();
        int GetIndexOfFile([MarshalAs(UnmanagedType.Struct)] object file);
        void CopyFiles([MarshalAs(UnmanagedType.Struct)] object first, [MarshalAs(UnmanagedType.Struct)] object second, [MarshalAs(UnmanagedType.Struct)] object third);
        void SetPanelContent(short panel, [MarshalAs(UnmanagedType.Struct)] object content);
        void ActivatePanel(short panel);
        int GetActivePanel();
        int GetPanelLineCount(short panel);
        /// <summary>
        /// GetLineInfo and GetLineText return an int, not text; the line strings come from
        /// GetLeftLineText and GetRightLineText.
        /// </summary>
        int GetLineInfo(int line, short panel, [MarshalAs(UnmanagedType.Struct)] object flags);
        int GetLineText(int line, short panel, [MarshalAs(UnmanagedType.Struct)] object flags);
        int GetLineState(int line, short panel);
        int GetLineKind(int line, short panel);
        FolderResult GetFolderResult(int index, [MarshalAs(UnmanagedType.Struct)] object flags);
        string GetLeftLineText(int line, short panel);
        string GetRightLineText(int line, short panel);
        string GetPanelName(short panel);
        void SetPanelName(short panel, string name);
        void SetDocumentType(short panel, int type);
        int GetPanelIndex(short panel);
        void SetPanelWidth(short panel, int width);
    }
}
