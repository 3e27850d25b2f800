/*
 * Declares managed entry points into dbexpida40.dll. Loader's static constructor first forces the
 * Delphi System, VCL, BCD, SQL timestamp, DBX dynalink, common, platform and Windows units to
 * initialize. The declarations follow a chain of native objects: a driver handle creates a
 * connection, a connection opens transactions and creates commands, and a command yields a
 * parameter row and readers. Readers and rows expose typed getters, and writable rows take typed
 * setters. Every function returns an int, error text comes from the two DBXBase error calls, and
 * handles travel as raw IntPtr values with no automatic cleanup.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using Borland.Data;
using Borland.Vcl;

namespace Devart.DbxIda.DriverLoader.Units
{
  public sealed class Loader
  {
    /// <summary>
    /// Runs the class constructors of ten units in the listed order, so all of them are set up
    /// before Loader's empty Initialization is called.
    /// </summary>
    static Loader()
    {
      RuntimeHelpers.RunClassConstructor(typeof(Borland.Delphi.Units.System).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Borland.Vcl.Units.Classes).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Borland.Vcl.Units.SysUtils).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Borland.Vcl.Units.FMTBcd).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Borland.Vcl.Units.SqlTimSt).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Borland.Data.Units.DBXDynalink).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Borland.Data.Units.DBXDynalinkManaged).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Borland.Data.Units.DBXCommon).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Borland.Data.Units.DBXPlatform).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Borland.Vcl.Units.Windows).TypeHandle);
      Loader.Initialization();
    }

    public static void Initialization()
    {
    }

    /// <summary>
    /// Static fields typed as the method-table and dynalink driver loader classes, each named after
    /// its own type.
    /// </summary>
    private static class TypeReferences
    {
      private static TCRMethodTable TCRMethodTable;
      private static TCRDynalinkDriverLoader TCRDynalinkDriverLoader;
    }
    
    /// <summary>
    /// Call this before DBXBase_GetErrorMessage: ErrorLen gives the message length for
    /// LastErrorCode, which is what the message buffer must hold.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXBase_GetErrorMessageLength([In] IntPtr DBX_Handle, [In] int LastErrorCode, out int ErrorLen);

    /// <summary>
    /// No buffer size is passed, so the native side can write only as much as the StringBuilder's
    /// Capacity allows; set Capacity to at least ErrorLen before the call.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXBase_GetErrorMessage([In] IntPtr DBX_Handle, [In] int LastErrorCode, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder ErrorMessage);

    /// <summary>
    /// Receives a handle as a bare IntPtr; nothing in this declaration ties it to one handle kind.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXBase_Close([In] IntPtr Handle);

    /// <summary>
    /// Unlike the wide getter below, this has no CharSet and marshals Value as LPStr, so
    /// single-byte ANSI text comes back; no length is passed, so Value's Capacity must already fit
    /// the column.
    /// </summary>
    [DllImport("dbexpida40.dll")]
    internal static extern int DBXRow_GetString([In] IntPtr Handle, [In] int Ordinal, [Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder Value, out Borland.Delphi.LongBool IsNull);

    /// <summary>
    /// Wide-character counterpart of DBXRow_GetString with the same rule: the StringBuilder's
    /// Capacity bounds what the native side may write.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXRow_GetWideString([In] IntPtr Handle, [In] int Ordinal, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder Value, out Borland.Delphi.LongBool IsNull);

    /// <summary>
    /// Each scalar getter returns its value and an IsNull flag through out parameters; IsNull is a
    /// Delphi LongBool, not a .NET bool.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXRow_GetBoolean([In] IntPtr Handle, [In] int Ordinal, out Borland.Delphi.LongBool Value, out Borland.Delphi.LongBool IsNull);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXRow_GetInt16([In] IntPtr Handle, [In] int Ordinal, out short Value, out Borland.Delphi.LongBool IsNull);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXRow_GetInt32([In] IntPtr Handle, [In] int Ordinal, out int Value, out Borland.Delphi.LongBool IsNull);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXRow_GetInt64([In] IntPtr Handle, [In] int Ordinal, out long Value, out Borland.Delphi.LongBool IsNull);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXRow_GetDouble([In] IntPtr Handle, [In] int Ordinal, out double Value, out Borland.Delphi.LongBool IsNull);

    /// <summary>
    /// TBcd and TSQLTimeStamp come back as whole structs through out parameters, so their managed
    /// layouts must match the native ones.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXRow_GetBcd([In] IntPtr Handle, [In] int Ordinal, out TBcd Value, out Borland.Delphi.LongBool IsNull);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXRow_GetTimeStamp([In] IntPtr Handle, [In] int Ordinal, out TSQLTimeStamp Value, out Borland.Delphi.LongBool IsNull);

    /// <summary>
    /// Time and date travel as plain ints tagged with the TDBXTime and TDBXDate attributes, both
    /// here and in the matching setters.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXRow_GetTime([In] IntPtr Handle, [In] int Ordinal, [Borland.Data.TDBXTime] out int Value, out Borland.Delphi.LongBool IsNull);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXRow_GetDate([In] IntPtr Handle, [In] int Ordinal, [Borland.Data.TDBXDate] out int Value, out Borland.Delphi.LongBool IsNull);

    /// <summary>
    /// Reports a column's byte length as a long, which can be used to size the array passed to
    /// DBXRow_GetBytes.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXRow_GetByteLength([In] IntPtr Handle, [In] int Ordinal, out long Length, out Borland.Delphi.LongBool IsNull);

    /// <summary>
    /// A byte[] is passed as a pointer to the caller's array, so the array must be allocated and
    /// long enough before the call; LastIndex and ValueOffset are forwarded unchanged.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXRow_GetFixedBytes([In] IntPtr Handle, [In] int Ordinal, [Out] byte[] Value, [In] int LastIndex, [In] int ValueOffset, out Borland.Delphi.LongBool IsNull);

    /// <summary>
    /// Takes a long blob Offset, a long ValueOffset and a Length, and returns the amount read in
    /// ReturnLength together with IsNull.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXRow_GetBytes([In] IntPtr Handle, [In] int Ordinal, [In] long Offset, [Out] byte[] Value, [In] int LastIndex, [In] long ValueOffset, long Length, out long ReturnLength, out Borland.Delphi.LongBool IsNull);

    /// <summary>
    /// MaxLength is passed explicitly here and should not exceed the StringBuilder's Capacity.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXRow_GetObjectTypeName([In] IntPtr Handle, [In] int Ordinal, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder Value, [In] int MaxLength);

    [DllImport("dbexpida40.dll")]
    internal static extern int DBXWritableRow_SetNull([In] IntPtr Handle, [In] int Ordinal);

    /// <summary>
    /// Sends Value as an ANSI (LPStr) string, with Length passed separately; the marshaler converts
    /// the text using the system code page.
    /// </summary>
    [DllImport("dbexpida40.dll")]
    internal static extern int DBXWritableRow_SetString([In] IntPtr Handle, [In] int Ordinal, [In, MarshalAs(UnmanagedType.LPStr)] string Value, [In] long Length);

    /// <summary>
    /// Wide variant: Value goes as UTF-16 (LPWStr), and Length is still passed separately.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXWritableRow_SetWideString([In] IntPtr Handle, [In] int Ordinal, [In, MarshalAs(UnmanagedType.LPWStr)] string Value, [In] long Length);

    /// <summary>
    /// The typed setters mirror the getters but take the value directly and have no IsNull flag; a
    /// null goes through DBXWritableRow_SetNull instead.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXWritableRow_SetBoolean([In] IntPtr Handle, [In] int Ordinal, [In] Borland.Delphi.LongBool Value);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXWritableRow_SetInt16([In] IntPtr Handle, [In] int Ordinal, [In] short Value);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXWritableRow_SetInt32([In] IntPtr Handle, [In] int Ordinal, [In] int Value);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXWritableRow_SetInt64([In] IntPtr Handle, [In] int Ordinal, [In] long Value);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXWritableRow_SetDouble([In] IntPtr Handle, [In] int Ordinal, [In] double Value);

    /// <summary>
    /// TBcd is passed by value here, while TSQLTimeStamp below is passed by reference; each must
    /// match how the native function receives its argument.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXWritableRow_SetBcd([In] IntPtr Handle, [In] int Ordinal, [In] TBcd Value);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXWritableRow_SetTimeStamp([In] IntPtr Handle, [In] int Ordinal, [In] ref TSQLTimeStamp Value);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXWritableRow_SetTime([In] IntPtr Handle, [In] int Ordinal, [In, Borland.Data.TDBXTime] int Value);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXWritableRow_SetDate([In] IntPtr Handle, [In] int Ordinal, [In, Borland.Data.TDBXDate] int Value);

    /// <summary>
    /// Takes a blob offset, the array, its LastIndex, a long ValueOffset and a Length; unlike
    /// DBXRow_GetBytes it has no ReturnLength or IsNull out value.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXWritableRow_SetBytes([In] IntPtr Handle, [In] int Ordinal, [In] long BlobOffset, [In] byte[] Value, int LastIndex, [In] long ValueOffset, [In] long Length);

    /// <summary>
    /// Gives back the connection handle through an out IntPtr with no SafeHandle wrapper, so its
    /// lifetime is managed by hand.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXDriver_CreateConnection([In] IntPtr Handle, out IntPtr pConn);

    /// <summary>
    /// Names and Values are parallel string arrays marshaled as UTF-16 pointers; Count is passed
    /// separately and must not exceed either array's length.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXConnection_Connect([In] IntPtr Handle, [In] int Count, [In] string[] Names, [In] string[] Values);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXConnection_Disconnect([In] IntPtr Handle);

    /// <summary>
    /// The delegate becomes a native function pointer, so the DBXTraceCallback instance must stay
    /// referenced for as long as native code may call it, or the garbage collector can reclaim it.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXConnection_SetCallbackEvent([In] IntPtr Handle, [In] IntPtr CallbackHandle, [In] DBXTraceCallback CallbackEvent);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXConnection_CreateCommand([In] IntPtr Handle, [In] string CommandType, out IntPtr pCommand);

    /// <summary>
    /// The transaction handle returned here is what Commit and Rollback take back, alongside the
    /// connection handle.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXConnection_BeginTransaction([In] IntPtr Handle, out IntPtr TransactionHandle, [In] int IsolationLevel);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXConnection_Commit([In] IntPtr Handle, [In] IntPtr TransactionHandle);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXConnection_Rollback([In] IntPtr Handle, [In] IntPtr TransactionHandle);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXConnection_GetIsolation([In] IntPtr Handle, out int IsolationLevel);

    /// <summary>
    /// As with DBXRow_GetObjectTypeName, MaxLength should match the StringBuilder's Capacity.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXConnection_GetVendorProperty([In] IntPtr Handle, [In, MarshalAs(UnmanagedType.LPWStr)] string Name, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder Value, [In] int MaxLength);

    /// <summary>
    /// The command calls create a parameter row, prepare SQL with a Count, and execute for a reader
    /// handle; ExecuteImmediate takes the SQL directly, and GetNextReader returns another reader
    /// handle.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXCommand_CreateParameterRow([In] IntPtr Handle, out IntPtr parametersHandle);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXCommand_Prepare([In] IntPtr Handle, [In, MarshalAs(UnmanagedType.LPWStr)] string SQL, [In] int Count);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXCommand_Execute([In] IntPtr Handle, out IntPtr Reader);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXCommand_ExecuteImmediate([In] IntPtr Handle, [In, MarshalAs(UnmanagedType.LPWStr)] string SQL, out IntPtr Reader);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXCommand_GetNextReader([In] IntPtr Handle, out IntPtr Reader);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXCommand_GetRowsAffected([In] IntPtr Handle, out long Rows);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXCommand_SetMaxBlobSize([In] IntPtr Handle, [In] long MaxBlobSize);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXCommand_SetRowSetSize([In] IntPtr Handle, [In] long RowSetSize);

    /// <summary>
    /// Describes the parameter at Ordinal by its Name, ChildPosition, parameter kind, DBX type and
    /// subtype, Size, Precision and Scale, all as raw ints and longs.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXParameterRow_SetParameterType([In] IntPtr Handle, [In] int Ordinal, [In, MarshalAs(UnmanagedType.LPWStr)] string Name, [In] int ChildPosition, [In] int eParamType, [In] int DBXType, [In] int DBXSubType, [In] long Size, [In] long Precision, [In] int Scale);

    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXReader_GetColumnCount([In] IntPtr Handle, out int ColumnCount);

    /// <summary>
    /// ColumnName has no size argument, so the StringBuilder's Capacity must already fit the
    /// longest column name; the other column facts come back as ints.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXReader_GetColumnMetadata([In] IntPtr Handle, [In] int Ordinal, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder ColumnName, out int ColumnType, out int ColumnSubType, out int Length, out int precision, out int scale, out int flags);

    /// <summary>
    /// Takes only the reader handle; the DBXRow getters are the only declared way to read column
    /// values.
    /// </summary>
    [DllImport("dbexpida40.dll", CharSet=CharSet.Unicode)]
    internal static extern int DBXReader_Next([In] IntPtr Handle);
  }
}
