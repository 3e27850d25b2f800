/*
 * Declares a dual COM host interface bound to a fixed IID. Managed calls go through vtable slots
 * in declaration order, and late-bound callers use the DispIds, so neither the order nor the ids
 * may change. Settings come as Get/Set method pairs with consecutive DispIds, and GetComparison
 * hands out the ITextComparison60 object.
 */
using System;
using System.Runtime.InteropServices;

namespace Wi
{
	[Guid("6BC05A6A-8EC8-11D2-B346-0000E835AA2C")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	internal interface IComparisonHost60
	{
		[DispId(7)]
		[return: MarshalAs(UnmanagedType.Interface)]
		object GetParent();
		[DispId(8)]
		bool GetOptionC();
		[DispId(9)]
		void SetOptionC(bool value);
		/// <summary>
		/// Only the getter is declared here; writes go through SetVisible, which has the next
		/// DispId.
		/// </summary>
		bool Visible { [DispId(10)] get; }
		[DispId(11)]
		void SetVisible(bool value);
		[DispId(12)]
		bool GetOptionA();
		[DispId(13)]
		void SetOptionA(bool value);
		[DispId(14)]
		bool GetOptionB();
		[DispId(15)]
		void SetOptionB(bool value);
		[DispId(16)]
		int GetValueA();
		[DispId(17)]
		void SetValueA(int value);
		[DispId(18)]
		int GetValueB();
		[DispId(19)]
		void SetValueB(int value);
		[DispId(20)]
		int GetValueC();
		[DispId(21)]
		void SetValueC(int value);
		[DispId(22)]
		int GetValueD();
		[DispId(23)]
		void SetValueD(int value);
		[DispId(24)]
		void PerformFirst();
		[DispId(25)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ITextComparison60 GetComparison();
		[DispId(26)]
		[return: MarshalAs(UnmanagedType.Interface)]
		object GetView();
		[DispId(27)]
		void PerformSecond();
		[DispId(28)]
		void PerformThird();
	}
}
