/*
 * Declares a dual COM interface for a comparison session. It has the same four flag and four value
 * accessors as ICompareOptions, plus calls to open, load, name and close a session and to reach
 * its owner, options, document, selection and parent.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ComSessionInterop
{
	/// <summary>
	/// No member sets a DispId, so binding rests on the declared member order for the vtable
	/// layout. Reordering members breaks calls into the COM object.
	/// </summary>
	[Guid("1840034B-4D43-4A5C-BF15-B8C10578C18F")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	internal interface ICompareSession
	{
		bool IsFlagOne();

		void SetFlagOne(bool a);

		bool IsFlagTwo();

		void SetFlagTwo(bool a);

		bool IsFlagThree();

		void SetFlagThree(bool a);

		bool IsFlagFour();

		void SetFlagFour(bool a);

		int ValueOne();

		void SetValueOne(int a);

		int ValueTwo();

		void SetValueTwo(int a);

		int ValueThree();

		void SetValueThree(int a);

		int ValueFour();

		void SetValueFour(int a);

		void Reset();

		void Apply();

		void Refresh();

		[return: MarshalAs(UnmanagedType.Interface)]
		object Owner();

		[return: MarshalAs(UnmanagedType.Interface)]
		App.Comparison.IComparisonSession GetOptions();

		[return: MarshalAs(UnmanagedType.Interface)]
		object GetDocument();

		[return: MarshalAs(UnmanagedType.Interface)]
		object GetSelection();

		[return: MarshalAs(UnmanagedType.Interface)]
		object GetParent();

		[return: MarshalAs(UnmanagedType.Interface)]
		object Open([MarshalAs(UnmanagedType.Struct)] object p0, [MarshalAs(UnmanagedType.Struct)] object p1, [MarshalAs(UnmanagedType.Struct)] object p2);

		void Load(string p0);

		string Name();

		void SetIgnoreWhitespace(bool value);

		void SetIgnoreCase(bool value);

		void Close();
	}
}
