/*
 * Dual COM interface for a text comparison, offering Get/Set pairs for settings and display mode,
 * Compare and CompareEx with three VARIANT operands, and per-line queries addressed by a line
 * index and a short side. Calls bind by vtable order and by the contiguous DispIds 7 through 43,
 * so inserting or reordering members shifts every slot after it.
 */
using System;
using System.Runtime.InteropServices;

namespace Wi
{
	[Guid("6BC05A72-8EC8-11D2-B346-0000E835AA2C")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	internal interface ITextComparison60
	{
		[DispId(7)]
		bool GetOptionA();
		[DispId(8)]
		void SetOptionA(bool value);
		[DispId(9)]
		bool GetOptionB();
		[DispId(10)]
		void SetOptionB(bool value);
		/// <summary>
		/// This property is read-only here, and SetVisible (DispId 12) is the write path.
		/// </summary>
		bool Visible { [DispId(11)] get; }
		[DispId(12)]
		void SetVisible(bool value);
		[DispId(13)]
		bool GetOptionC();
		[DispId(14)]
		void SetOptionC(bool value);
		[DispId(15)]
		DisplayMode60 GetDisplayMode();
		[DispId(16)]
		void SetDisplayMode(DisplayMode60 value);
		[DispId(17)]
		int GetValueA();
		[DispId(18)]
		void SetValueA(int value);
		[DispId(19)]
		int GetValueB();
		[DispId(20)]
		void SetValueB(int value);
		[DispId(21)]
		int GetValueC();
		[DispId(22)]
		void SetValueC(int value);
		[DispId(23)]
		int GetValueD();
		[DispId(24)]
		void SetValueD(int value);
		[DispId(25)]
		string GetText();
		[DispId(26)]
		void SetText(string value);
		/// <summary>
		/// Each operand is marshaled as a VARIANT, and all three must be supplied because none is
		/// marked optional.
		/// </summary>
		[DispId(27)]
		void Compare([MarshalAs(UnmanagedType.Struct)] object first, [MarshalAs(UnmanagedType.Struct)] object second, [MarshalAs(UnmanagedType.Struct)] object third);
		[DispId(28)]
		void CompareEx([MarshalAs(UnmanagedType.Struct)] object first, [MarshalAs(UnmanagedType.Struct)] object second, [MarshalAs(UnmanagedType.Struct)] object third);
		[DispId(29)]
		void PerformFirst();
		[DispId(30)]
		void PerformSecond();
		[DispId(31)]
		void PerformThird();
		[DispId(32)]
		void Refresh();
		[DispId(33)]
		int GetLineCount(short side);
		[DispId(34)]
		int CountItems([MarshalAs(UnmanagedType.Struct)] object item);
		[DispId(35)]
		int MapLineA(int line, short side, [MarshalAs(UnmanagedType.Struct)] object value);
		[DispId(36)]
		int MapLineB(int line, short side, [MarshalAs(UnmanagedType.Struct)] object value);
		[DispId(37)]
		int GetLineLength(int line, short side);
		[DispId(38)]
		int GetLineValue(int line, short side);
		[DispId(39)]
		LineInfo60 GetLineInfo(int line, [MarshalAs(UnmanagedType.Struct)] object options);
		[DispId(40)]
		string GetLineText(int line, short side);
		[DispId(41)]
		string GetLineContent(int line, short side);
		/// <summary>
		/// Returns the Merge60 FileComparisonResult, an int enum whose 0, 1 and 2 must match what
		/// the server sends.
		/// </summary>
		[DispId(42)]
		Araxis.Merge60.FileComparisonResult GetResult([MarshalAs(UnmanagedType.Struct)] object item);
		[DispId(43)]
		ComparisonDetails60 GetDetails([MarshalAs(UnmanagedType.Struct)] object item);
	}
}
