/*
 * Dual COM host interface with the same kinds of settings as IComparisonHost60, but exposed as
 * read/write properties with DispIds starting at 1. GetComparison returns ITextComparison65.
 * Member order maps to vtable slots and must match the server.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Wi
{
	[Guid("6BC05A93-8EC8-11D2-B346-0000E835AA2C")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	internal interface IComparisonHost65
	{
		[DispId(1)]
		object Parent { [return: MarshalAs(UnmanagedType.Interface)] get; }
		[DispId(2)]
		bool OptionC { get; set; }
		[DispId(3)]
		bool Visible { get; set; }
		[DispId(4)]
		bool OptionA { get; set; }
		[DispId(5)]
		bool OptionB { get; set; }
		[DispId(6)]
		int ValueA { get; set; }
		[DispId(7)]
		int ValueB { get; set; }
		[DispId(8)]
		int ValueC { get; set; }
		[DispId(9)]
		int ValueD { get; set; }
		[DispId(10)]
		void PerformFirst();
		[DispId(11)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ITextComparison65 GetComparison();
		[DispId(12)]
		object Container { [return: MarshalAs(UnmanagedType.Interface)] get; }
		[DispId(13)]
		void PerformSecond();
		[DispId(14)]
		void PerformThird();
	}
}
