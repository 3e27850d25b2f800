/*
 * Declares the dual COM interface through which the program drives an external comparison engine.
 * It covers option getters and setters, running and refreshing a comparison, and per-line and
 * per-item queries on the results. ICompareOptions.GetSession returns this interface, and
 * CompareFiles reports its outcome with the Merge60 result enum.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ComEngineInterop
{
	/// <summary>
	/// Dual means callers can bind through the vtable or through IDispatch by DispId. Member order
	/// and ids 7 through 43 must therefore stay as declared to match the COM object.
	/// </summary>
	[Guid("6BC05A72-8EC8-11D2-B346-0000E835AA2C")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	internal interface ICompareEngineCom
	{
		[DispId(7)]
		bool GetShowLineNumbers();

		[DispId(8)]
		void SetShowLineNumbers(bool p);

		[DispId(9)]
		bool GetReadOnly();

		[DispId(10)]
		void SetReadOnly(bool p);

		[DispId(11)]
		bool GetIgnoreWhitespace();

		[DispId(12)]
		void SetIgnoreWhitespace(bool p);

		[DispId(13)]
		bool GetIgnoreCase();

		[DispId(14)]
		void SetIgnoreCase(bool a);

		[DispId(15)]
		ComparisonModes.ComparisonMode GetOptions();

		[DispId(16)]
		void SetOptions(ComparisonModes.ComparisonMode p);

		[DispId(17)]
		int GetLeftPaneWidth();

		[DispId(18)]
		void SetLeftPaneWidth(int p);

		[DispId(19)]
		int GetContextLines();

		[DispId(20)]
		void SetContextLines(int p);

		[DispId(21)]
		int GetTabWidth();

		[DispId(22)]
		void SetTabWidth(int p);

		[DispId(23)]
		int GetDiffCount();

		[DispId(24)]
		void SetDiffCount(int p);

		[DispId(25)]
		string GetFilePath();

		[DispId(26)]
		void SetFilePath(string path);

		/// <summary>
		/// Parameters marshalled as UnmanagedType.Struct reach COM as VARIANTs, so whatever the
		/// caller boxes here arrives at the engine as a variant.
		/// </summary>
		[DispId(27)]
		void Run([MarshalAs(UnmanagedType.Struct)] object p, [MarshalAs(UnmanagedType.Struct)] object first, [MarshalAs(UnmanagedType.Struct)] object second);

		[DispId(28)]
		void RunAsync([MarshalAs(UnmanagedType.Struct)] object p, [MarshalAs(UnmanagedType.Struct)] object first, [MarshalAs(UnmanagedType.Struct)] object second);

		[DispId(29)]
		void Compare();

		[DispId(30)]
		void Merge();

		[DispId(31)]
		void Refresh();

		[DispId(32)]
		void Close();

		[DispId(33)]
		int GetPanelLineCount(short pane);

		[DispId(34)]
		int GetIndexOfFile([MarshalAs(UnmanagedType.Struct)] object file);

		[DispId(35)]
		int GetLineInfo(int line, short pane, [MarshalAs(UnmanagedType.Struct)] object file);

		[DispId(36)]
		int GetLineText(int line, short pane, [MarshalAs(UnmanagedType.Struct)] object file);

		[DispId(37)]
		int GetLineState(int line, short pane);

		[DispId(38)]
		int GetLineKind(int line, short pane);

		[DispId(39)]
		FolderResults.FolderResult GetItem(int index, [MarshalAs(UnmanagedType.Struct)] object file);

		[DispId(40)]
		string GetLeftLineText(int line, short pane);

		[DispId(41)]
		string GetRightLineText(int line, short pane);

		[DispId(42)]
		Araxis.Merge60.FileComparisonResult CompareFiles([MarshalAs(UnmanagedType.Struct)] object nEngine);

		[DispId(43)]
		PairInfos.PairInfo GetResult([MarshalAs(UnmanagedType.Struct)] object itemID);
	}
}
