/*
 * Declares internal delegates and enums for the SQLite data layer. It covers managed event
 * handlers whose argument types are cz, c0 and cu, bit-flag and plain enums, and Cdecl delegates
 * whose instances can be marshalled to native code as function pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart.Data.SQLite
{
	internal delegate void StateChangeHandler(object sender, cz e);

	internal delegate void RowEventHandler(object sender, c0 e);

	/// <summary>
	/// Flags enum: Value31 is 0x1F, which is 1 + 2 + 4 + 8 + 16. It therefore also sets bit 1,
	/// which has no member of its own here.
	/// </summary>
	[Flags]
	internal enum AccessFlags
	{
		Value0 = 0,
		Value2 = 2,
		Value4 = 4,
		Value8 = 8,
		Value16 = 0x10,
		Value31 = 0x1F
	}

	[Flags]
	internal enum LoadFlags
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2
	}

	internal delegate void ProgressEventHandler(object sender, cu e);

	/// <summary>
	/// Value0 to Value26 take the consecutive values 0 to 26. The numbering then jumps to Value100
	/// = 100, so Value101 is 101 by implicit increment.
	/// </summary>
	internal enum SqliteTypeCode
	{
		Value0,
		Value1,
		Value2,
		Value3,
		Value4,
		Value5,
		Value6,
		Value7,
		Value8,
		Value9,
		Value10,
		Value11,
		Value12,
		Value13,
		Value14,
		Value15,
		Value16,
		Value17,
		Value18,
		Value19,
		Value20,
		Value21,
		Value22,
		Value23,
		Value24,
		Value25,
		Value26,
		Value100 = 100,
		Value101
	}

	internal enum JournalMode2
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2
	}

	/// <summary>
	/// Cdecl keeps each marshalled function pointer matching the caller's convention. A delegate
	/// handed to native code must stay referenced from managed code while native code may call it,
	/// or the garbage collector can reclaim it.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate int NativeCountCallback();
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void NativeVoidCallback();
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void NativeUpdateCallback(nint context, int value, nint data);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate int NativeAuthorizerCallback(nint context, int action, nint firstArgument, int length, nint secondArgument);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void NativeFinalizeCallback(nint context);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void NativeCollationCallback(nint context, nint database, int encoding, nint name);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void NativeWriteCallback(int code, nint data, int size, nint context, int flags, long offset);
}
