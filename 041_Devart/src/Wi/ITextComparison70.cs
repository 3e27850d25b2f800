/*
 * Dual COM interface for a text comparison with no DispId attributes, so every call depends on the
 * declaration order matching the server's vtable. All settings are Get/Set method pairs rather
 * than properties, including display mode, Text and the side-indexed flags, options and numbers.
 * Compare operands are VARIANTs, and GetResult returns the Merge70 enum.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Wi
{
	[Guid("2CADCD65-9E70-4EE2-8300-B3BE47329A5D")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	internal interface ITextComparison70
	{
		bool GetOptionC();
		void SetOptionC(bool value);
		/// <summary>
		/// Only the getter is declared; SetVisible is the write path.
		/// </summary>
		bool Visible { get; }
		void SetVisible(bool value);
		bool GetOptionA();
		void SetOptionA(bool value);
		bool GetOptionB();
		void SetOptionB(bool value);
		int GetValueA();
		void SetValueA(int value);
		int GetValueB();
		void SetValueB(int value);
		int GetValueC();
		void SetValueC(int value);
		int GetValueD();
		void SetValueD(int value);
		void PerformFirst();
		void PerformSecond();
		void PerformThird();
		DisplayMode70 GetDisplayMode();
		void SetDisplayMode(DisplayMode70 value);
		/// <summary>
		/// All three operands are VARIANTs and none is optional, so each call must pass three
		/// values.
		/// </summary>
		void Compare([MarshalAs(UnmanagedType.Struct)] object first, [MarshalAs(UnmanagedType.Struct)] object second, [MarshalAs(UnmanagedType.Struct)] object third);
		void Refresh();
		void ApplyText(string text);
		void CompareEx([MarshalAs(UnmanagedType.Struct)] object first, [MarshalAs(UnmanagedType.Struct)] object second, [MarshalAs(UnmanagedType.Struct)] object third);
		/// <summary>
		/// There are no default values here, so both arguments must be given, unlike the
		/// ApplyChanges of ITextComparison65.
		/// </summary>
		void ApplyChanges(bool value, ApplyMode70 mode);
		void ExportText(string path, ReportFormat70 format, string title);
		void ExportTextEx(string path, ReportFormat70 format, [MarshalAs(UnmanagedType.Struct)] object options, string title);
		string GetText();
		void SetText(string value);
		Araxis.Merge70.FileComparisonResult GetResult([MarshalAs(UnmanagedType.Struct)] object item);
		ComparisonDetails70 GetDetails([MarshalAs(UnmanagedType.Struct)] object item);
		string GetSideName(short side);
		bool GetSideFlag(short side);
		void SetSideFlag(short side, bool value);
		bool GetSideOption(short side);
		void SetSideOption(short side, bool value);
		bool GetOptionD();
		void SetOptionD(bool value);
		bool GetOptionE();
		void SetOptionE(bool value);
		/// <summary>
		/// Returns the host as a COM interface pointer, typed only as object.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		object GetHost();
		int GetSideCount(short side);
		int GetTotal();
		int CountItems([MarshalAs(UnmanagedType.Struct)] object item);
		void CompareAlternate([MarshalAs(UnmanagedType.Struct)] object first, [MarshalAs(UnmanagedType.Struct)] object second, [MarshalAs(UnmanagedType.Struct)] object third);
		/// <summary>
		/// The value is marshaled as a VARIANT and is required here, unlike the Optional value of
		/// ITextComparison65.
		/// </summary>
		void SetSideValue(short side, [MarshalAs(UnmanagedType.Struct)] object value);
		void ClearSide(short side);
		int GetValueE();
		int GetLineCount(short side);
		int MapLineA(int line, short side, [MarshalAs(UnmanagedType.Struct)] object value);
		int MapLineB(int line, short side, [MarshalAs(UnmanagedType.Struct)] object value);
		int GetLineLength(int line, short side);
		int GetLineValue(int line, short side);
		LineInfo70 GetLineInfo(int line, [MarshalAs(UnmanagedType.Struct)] object options);
		string GetLineText(int line, short side);
		string GetLineContent(int line, short side);
		string GetSideText(short side);
		void SetSideText(short side, string text);
		/// <summary>
		/// This is a side-indexed get/set pair like the flag and option pairs above, with side
		/// passed as a short.
		/// </summary>
		int GetSideNumber(short side);
		void SetSideNumber(short side, int value);
	}
}
