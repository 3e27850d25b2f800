/*
 * Dual COM host interface with no DispId attributes, so managed callers depend only on the vtable
 * order of these declarations. Settings are Get/Set method pairs, interface-typed returns come
 * back as COM interface pointers, and GetComparison yields the ITextComparison70 object.
 */
using System;
using System.Runtime.InteropServices;

namespace Wi
{
	[Guid("1840034B-4D43-4A5C-BF15-B8C10578C18F")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	internal interface IComparisonHost70
	{
		bool GetOptionC();
		void SetOptionC(bool value);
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
		[return: MarshalAs(UnmanagedType.Interface)]
		object GetParent();
		[return: MarshalAs(UnmanagedType.Interface)]
		ITextComparison70 GetComparison();
		[return: MarshalAs(UnmanagedType.Interface)]
		object GetItemA();
		[return: MarshalAs(UnmanagedType.Interface)]
		object GetItemB();
		[return: MarshalAs(UnmanagedType.Interface)]
		object GetView();
		/// <summary>
		/// Each argument is marshaled as a VARIANT, so a boxed value or null can be passed for any
		/// of the three.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		object CreateItem([MarshalAs(UnmanagedType.Struct)] object first, [MarshalAs(UnmanagedType.Struct)] object second, [MarshalAs(UnmanagedType.Struct)] object third);
		void OpenPath(string path);
		string GetInfo();
	}
}
