/*
 * Dual COM interface for a text comparison that uses properties for settings, display mode and
 * Text. It adds side-indexed text, name, flag and option accessors, plus apply, export and
 * alternate compare. Some methods carry no DispId, and the explicit ids skip ranges (16 to 50, 57
 * to 100), so both vtable order and the given ids must be kept as declared.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Wi
{
	[Guid("6BC05AA4-8EC8-11D2-B346-0000E835AA2C")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	internal interface ITextComparison65
	{
		[DispId(1)]
		bool OptionA { get; set; }
		[DispId(2)]
		bool OptionB { get; set; }
		[DispId(3)]
		bool Visible { get; set; }
		[DispId(4)]
		bool OptionC { get; set; }
		[DispId(5)]
		DisplayMode65 DisplayMode { get; set; }
		[DispId(6)]
		int ValueA { get; set; }
		[DispId(7)]
		int ValueB { get; set; }
		[DispId(8)]
		int ValueC { get; set; }
		[DispId(9)]
		int ValueD { get; set; }
		/// <summary>
		/// Text is passed as a BSTR in both directions, with the setter argument marked In.
		/// </summary>
		[DispId(10)]
		string Text
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}
		/// <summary>
		/// The third operand is Optional, so callers may omit it, while the first and second are
		/// required VARIANTs.
		/// </summary>
		[DispId(11)]
		void Compare([In] [MarshalAs(UnmanagedType.Struct)] object first, [In] [MarshalAs(UnmanagedType.Struct)] object second, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object third);
		[DispId(12)]
		void CompareEx([In] [MarshalAs(UnmanagedType.Struct)] object first, [In] [MarshalAs(UnmanagedType.Struct)] object second, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object third);
		[DispId(13)]
		void PerformFirst();
		[DispId(14)]
		void PerformSecond();
		[DispId(15)]
		void PerformThird();
		[DispId(16)]
		void Refresh();
		/// <summary>
		/// Without DispId attributes, these members rely on their vtable position between Refresh
		/// and ApplyChanges.
		/// </summary>
		int GetLineCount(short side);
		int CountItems(object item);
		int MapLineA(int line, short side, object value);
		int MapLineB(int line, short side, object value);
		int GetLineLength(int line, short side);
		int GetLineValue(int line, short side);
		LineInfo65 GetLineInfo(int line, object options);
		string GetLineText(int line, short side);
		string GetLineContent(int line, short side);
		Araxis.Merge65.FileComparisonResult GetResult(object item);
		ComparisonDetails65 GetDetails(object item);
		string GetSideText(short side);
		void SetSideText(short side, [MarshalAs(UnmanagedType.BStr)] string text);
		/// <summary>
		/// Both defaults are compiled into the caller, so ApplyChanges() sends false and
		/// ApplyMode65.Standard.
		/// </summary>
		[DispId(50)]
		void ApplyChanges([In] bool value = false, [In] ApplyMode65 mode = ApplyMode65.Standard);
		[DispId(51)]
		void ExportText([In] [MarshalAs(UnmanagedType.BStr)] string path, [In] ReportFormat65 format, [In] [MarshalAs(UnmanagedType.BStr)] string title);
		[DispId(52)]
		void CompareAlternate([In] [MarshalAs(UnmanagedType.Struct)] object first, [In] [MarshalAs(UnmanagedType.Struct)] object second, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object third);
		string GetSideName(short side);
		[DispId(54)]
		int GetState();
		[DispId(55)]
		void SetSideValue([In] short side, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object value);
		[DispId(56)]
		void ClearSide([In] short side);
		/// <summary>
		/// Unlike ExportText, this method takes an options VARIANT between the format and the
		/// title.
		/// </summary>
		[DispId(57)]
		void ExportTextEx([In] [MarshalAs(UnmanagedType.BStr)] string path, ReportFormat65 format, [In] [MarshalAs(UnmanagedType.Struct)] object options, [In] [MarshalAs(UnmanagedType.BStr)] string title);
		/// <summary>
		/// This property is read-only and returns the host as a COM interface pointer.
		/// </summary>
		[DispId(100)]
		object Host { [return: MarshalAs(UnmanagedType.Interface)] get; }
		bool GetSideFlag(short side);
		void SetSideFlag(short side, bool value);
		bool GetSideOption(short side);
		void SetSideOption(short side, bool value);
		[DispId(103)]
		bool OptionD { get; set; }
		[DispId(104)]
		bool OptionE { get; set; }
	}
}
