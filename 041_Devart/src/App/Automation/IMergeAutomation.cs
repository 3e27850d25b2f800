using System;
using System.Runtime.InteropServices;

namespace App.Automation
{
	using nssZMevegX7gZYWHWLT;
	/// <summary>
	/// A wrapper for Araxis Merge. See COM API help for details.
	/// </summary>
	[Guid("2CADCD65-9E70-4EE2-8300-B3BE47329A5D")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	internal interface IMergeAutomation
	{
		#region IApplication2 Members
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		[DispId(0)]
		bool IgnoreCase { get; set; }
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		[DispId(1)]
		bool IgnoreWhitespace { get; set; }
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		[DispId(2)]
		bool IgnoreComments { get; set; }
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		[DispId(3)]
		bool ShowLineNumbers { get; set; }
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		[DispId(4)]
		int ContextLines { get; set; }
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		[DispId(5)]
		int TabWidth { get; set; }
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		[DispId(6)]
		int ViewMode { get; set; }
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		[DispId(7)]
		int FontSize { get; set; }
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		void Close();
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		void Compare();
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		void Recompare();
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		[DispId(8)]
		ojYxRbvjQ7rBRRnmU6j.PaneLayoutKind Layout { get; set; }
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		void CompareThreeWay([MarshalAs(UnmanagedType.Struct)] object p0, [MarshalAs(UnmanagedType.Struct)] object p1, [MarshalAs(UnmanagedType.Struct)] object p2);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		void Activate();
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		void OpenFile(string p0);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		void Merge([MarshalAs(UnmanagedType.Struct)] object p0, [MarshalAs(UnmanagedType.Struct)] object p1, [MarshalAs(UnmanagedType.Struct)] object p2);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		void CompareFolders(bool p0, C2Zia2vtg5xWZY7XADa.FolderCompareOptions p1);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		void CompareFiles(string p0, xVxJbMvEqYjWSkgJtQm.FileTarget p1, string p2);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		void CompareFilesWithOptions(string p0, xVxJbMvEqYjWSkgJtQm.FileTarget p1, [MarshalAs(UnmanagedType.Struct)] object p2, string p3);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		[DispId(9)]
		string Caption { get; set; }
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		Araxis.Merge70.FileComparisonResult GetComparisonResult([MarshalAs(UnmanagedType.Struct)] object nFilePair);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		FilePairResult GetFilePairResult([MarshalAs(UnmanagedType.Struct)] object p0);
		#endregion
		#region IApplication3 Members
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		string GetOptionText(short p0);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		bool GetOptionFlag(short p0);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		void SetOptionFlag(short p0, bool p1);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		bool IsOptionEnabled(short p0);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		void EnableOption(short p0, bool p1);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		bool IsScrollSynced { get; set; }
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		bool IsHighlightEnabled { get; set; }
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		[DispId(16)]
		object Parent { [return: MarshalAs(UnmanagedType.Interface)] get; }
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		int GetOptionInt(short p0);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		int GetPaneCount();
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		int IndexOfPane([MarshalAs(UnmanagedType.Struct)] object p0);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		void OpenPanes([MarshalAs(UnmanagedType.Struct)] object p0, [MarshalAs(UnmanagedType.Struct)] object p1, [MarshalAs(UnmanagedType.Struct)] object p2);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		void SetPane(short p0, [MarshalAs(UnmanagedType.Struct)] object p1);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		void ClosePane(short p0);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		int Version { get; }
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		int GetPaneState(short p0);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		int InsertPane(int p0, short p1, [MarshalAs(UnmanagedType.Struct)] object p2);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		int ReplacePane(int p0, short p1, [MarshalAs(UnmanagedType.Struct)] object p2);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		int GetPaneHandle(int p0, short p1);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		int GetPaneLength(int p0, short p1);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		FGSfcGvwQvdiCwC6aZ9.PaneItem GetPaneItem(int p0, [MarshalAs(UnmanagedType.Struct)] object p1);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		string GetPaneText(int p0, short p1);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		string GetPaneLabel(int p0, short p1);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		string GetFileName(short p0);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		void SetFileName(short p0, string p1);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		int GetFileKind(short p0);
		/// <summary>
		/// A wrapper for Araxis Merge. See COM API help for details.
		/// </summary>
		void SetFileKind(short p0, int p1);
		#endregion
	}
}
