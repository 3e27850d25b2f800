/*
 * Declares the dual COM interface for a comparison options object. It has four boolean flags and
 * four integer values, each with a getter and setter, plus reset, apply and refresh calls, links
 * to its owner and parent, and the engine session returned as ICompareEngineCom.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ComOptionsInterop
{
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[Guid("6BC05A6A-8EC8-11D2-B346-0000E835AA2C")]
	internal interface ICompareOptions
	{
		[DispId(7)]
		[return: MarshalAs(UnmanagedType.Interface)]
		object Owner();

		[DispId(8)]
		bool IsFlagOne();

		[DispId(9)]
		void SetFlagOne(bool a);

		[DispId(10)]
		bool IsFlagTwo();

		[DispId(11)]
		void SetFlagTwo(bool a);

		[DispId(12)]
		bool IsFlagThree();

		[DispId(13)]
		void SetFlagThree(bool a);

		[DispId(14)]
		bool IsFlagFour();

		[DispId(15)]
		void SetFlagFour(bool a);

		[DispId(16)]
		int ValueOne();

		[DispId(17)]
		void SetValueOne(int a);

		[DispId(18)]
		int ValueTwo();

		[DispId(19)]
		void SetValueTwo(int a);

		[DispId(20)]
		int ValueThree();

		[DispId(21)]
		void SetValueThree(int a);

		[DispId(22)]
		int ValueFour();

		[DispId(23)]
		void SetValueFour(int a);

		[DispId(24)]
		void Reset();

		[DispId(25)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ComEngineInterop.ICompareEngineCom GetSession();

		[DispId(26)]
		[return: MarshalAs(UnmanagedType.Interface)]
		object GetParent();

		[DispId(27)]
		void Apply();

		[DispId(28)]
		void Refresh();

		/// <summary>
		/// These two members carry no DispId, so their dispatch ids are not fixed here. They still
		/// take the last vtable slots, after Refresh.
		/// </summary>
		void SetIgnoreWhitespace(bool value);

		void SetIgnoreCase(bool value);
	}
}
