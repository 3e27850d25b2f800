/*
 * Declares the cdecl P/Invoke entry points of the native SQLite library and preloads that library
 * before any of them runs. The static constructor calls EnsureLoaded, which looks for a sqlite3
 * file first in the folder of this assembly and then in the application base folder, in each case
 * first in the folder itself and then in an x86 or x64 subfolder chosen by pointer size. The file
 * found is loaded with kernel32 LoadLibrary, so a module with that name is already in the process
 * when the runtime binds the DllImport entries. The loaded handle is kept in one shared field
 * under a lock, and a successful load turns later EnsureLoaded calls into no-ops.
 */
using System;
using System.Runtime.InteropServices;
using IntPtr = System.IntPtr;

namespace Devart.Data.SQLite
{
	/// <summary>
	/// Applies to every import in the class and drops the code access security stack walk that
	/// would otherwise run on each native call.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
    internal static class SQLiteNative
    {
		/// <summary>
		/// Every DllImport binds to this name, while LoadDLL builds its file names from its own
		/// "sqlite3" literal, so the two must stay in step.
		/// </summary>
		private const string dllName = "sqlite3";
		/// <summary>
		/// Serializes EnsureLoaded so that concurrent first calls cannot load the library twice or
		/// race on moduleToLoad.
		/// </summary>
		private static readonly object syncRoot = new object();
		/// <summary>
		/// Zero means nothing has been loaded yet or the last attempt failed, so the next
		/// EnsureLoaded call searches again; any other value makes EnsureLoaded return at once.
		/// </summary>
		private static IntPtr moduleToLoad = IntPtr.Zero;

		/// <summary>
		/// SQLite reads the filename as zero-terminated UTF-8, so the byte array must already end
		/// with a zero byte.
		/// </summary>
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_open(byte[] filename, out IntPtr db);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_open_v2(byte[] filename, out IntPtr db, int flags, string vfs);
		/// <summary>
		/// CharSet.Unicode marshals the string as UTF-16, which is the encoding this variant
		/// expects.
		/// </summary>
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		internal extern static int sqlite3_open16(string filename, out IntPtr db);

		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_close(IntPtr handleDb);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static IntPtr sqlite3_errmsg(IntPtr handleDb);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static ColumnFlags sqlite3_errcode(IntPtr handleDb);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static IntPtr sqlite3_libversion();

		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static void sqlite3_interrupt(IntPtr handleDb);

		/// <summary>
		/// For the prepare calls, a negative nBytes makes SQLite read up to the terminator, and
		/// zSqlTail points just past the first statement, so a caller can prepare a multi-statement
		/// batch by looping from the tail.
		/// </summary>
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_prepare16(IntPtr handleDb, IntPtr zSql, int nBytes, out IntPtr stmtPtr, out IntPtr zSqlTail);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_prepare(IntPtr handleDb, IntPtr zSql, int nBytes, out IntPtr stmtPtr, out IntPtr zSqlTail);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_prepare_v2(IntPtr handleDb, IntPtr zSql, int nBytes, out IntPtr stmtPtr, out IntPtr zSqlTail);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_step(IntPtr stmtPtr);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_column_count(IntPtr stmtPtr);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_finalize(IntPtr stmtPtr);

		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_bind_parameter_count(IntPtr stmtPtr);
		/// <summary>
		/// SQLite numbers bind parameters from 1, not from 0.
		/// </summary>
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static IntPtr sqlite3_bind_parameter_name(IntPtr stmtPtr, int index);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_bind_null(IntPtr stmtPtr, int index);
		/// <summary>
		/// The managed array is pinned only for the duration of the call, so the freeFunc value
		/// decides whether SQLite copies the bytes or keeps pointing at them.
		/// </summary>
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_bind_text(IntPtr stmtPtr, int index, byte[] value, int length, IntPtr freeFunc);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		internal extern static int sqlite3_bind_text16(IntPtr stmtPtr, int index, string value, int length, int freeFun);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_bind_int64(IntPtr stmtPtr, int index, long value);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_bind_int(IntPtr stmtPtr, int index, int value);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_bind_double(IntPtr stmtPtr, int index, double value);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_bind_blob(IntPtr stmtPtr, int index, byte[] value, int length, IntPtr freeFunc);

		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_reset(IntPtr stmtPtr);

		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static IntPtr sqlite3_next_stmt(IntPtr handleDb, IntPtr stmtPtr);

		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_exec(IntPtr handleDb, byte[] sql, IntPtr callbackFunc, IntPtr clientData, out IntPtr errMsgPtr);

		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_changes(IntPtr handleDb);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static long sqlite3_last_insert_rowid(IntPtr handleDb);

		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static IntPtr sqlite3_column_origin_name(IntPtr stmtPtr, int index);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static IntPtr sqlite3_column_origin_name16(IntPtr stmtPtr, int index);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static IntPtr sqlite3_column_table_name(IntPtr stmtPtr, int index);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static IntPtr sqlite3_column_table_name16(IntPtr stmtPtr, int index);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static IntPtr sqlite3_column_database_name(IntPtr stmtPtr, int index);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static IntPtr sqlite3_column_database_name16(IntPtr stmtPtr, int index);
		/// <summary>
		/// The string outputs point to memory owned by SQLite, and the three int outputs are 0 or 1
		/// flags.
		/// </summary>
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_table_column_metadata(IntPtr stmtPtr,
			byte[] databaseName,
			byte[] tableName,
			byte[] columnName,
			out IntPtr dataType,
			out IntPtr collSeqName,
			out int notNullConstraint,
			out int primaryKeyConstraint,
			out int autoincrement);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static IntPtr sqlite3_column_decltype(IntPtr stmtPtr, int index);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static SQLiteType sqlite3_column_type(IntPtr stmtPtr, int index);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_column_bytes(IntPtr stmtPtr, int index);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_column_bytes16(IntPtr stmtPtr, int index);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static IntPtr sqlite3_column_blob(IntPtr stmtPtr, int index);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static IntPtr sqlite3_column_text(IntPtr stmtPtr, int index);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static IntPtr sqlite3_column_text16(IntPtr stmtPtr, int index);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static double sqlite3_column_double(IntPtr stmtPtr, int index);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static long sqlite3_column_int64(IntPtr stmtPtr, int index);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_column_int(IntPtr stmtPtr, int index);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static IntPtr sqlite3_column_name(IntPtr stmtPtr, int index);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static IntPtr sqlite3_column_name16(IntPtr stmtPtr, int index);

		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_key(IntPtr handleDb, byte[] key, int keylen);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_rekey(IntPtr handleDb, byte[] key, int keylen);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_enable_load_extension(IntPtr handleDb, int flag);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_load_extension(IntPtr handleDb, byte[] file, byte[] proc, IntPtr errMsg);

		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_enable_shared_cache(int value);

		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static void sqlite3_result_error(IntPtr stmtPtr, byte[] error, int length);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		internal extern static void sqlite3_result_text16(IntPtr stmtPtr, string str, int length, IntPtr freeFunc);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static void sqlite3_result_text(IntPtr stmtPtr, byte[] str, int length, IntPtr freeFunc);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static void sqlite3_result_int(IntPtr stmtPtr, int number);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static void sqlite3_result_int64(IntPtr stmtPtr, long number);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static void sqlite3_result_null(IntPtr stmtPtr);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static void sqlite3_result_double(IntPtr stmtPtr, double value);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static void sqlite3_result_blob(IntPtr stmtPtr, byte[] blob, int length, IntPtr freeFunc);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static IntPtr sqlite3_value_text(IntPtr handleDb);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static IntPtr sqlite3_value_text16(IntPtr handleDb);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static IntPtr sqlite3_value_blob(IntPtr handleDb);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_value_bytes(IntPtr handleDb);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static double sqlite3_value_double(IntPtr handleDb);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_value_int(IntPtr handleDb);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static long sqlite3_value_int64(IntPtr handleDb);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static SQLiteType sqlite3_value_type(IntPtr handleDb);

		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_create_function(IntPtr handleDb, byte[] functionName, int paramCount, int flags, IntPtr userData, NativeCollationCallback callbackFunc, NativeCollationCallback stepFunc, NativeFreeCallback finalCallback);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_create_collation(IntPtr handleDb, byte[] collationName, int collateDataEncoding, IntPtr collateData, NativeCompareCallback compareFunc);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static IntPtr sqlite3_aggregate_context(IntPtr handle, int bytes);

		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_busy_timeout(IntPtr handleDb, int interval);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static void sqlite3_progress_handler(IntPtr handleDb, int ops, NativeFinalizer callback, IntPtr clientData);

		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static IntPtr sqlite3_backup_init(IntPtr destDb, byte[] destName, IntPtr sourceDb, byte[] sourceName);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_backup_step(IntPtr handle, int nPage);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_backup_remaining(IntPtr handle);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_backup_finish(IntPtr handle);
		[DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
		internal extern static int sqlite3_backup_pagecount(IntPtr handle);

		//	Helper methods.
		[DllImport("kernel32", BestFitMapping = false, CharSet = CharSet.Auto, SetLastError = true, ThrowOnUnmappableChar = true)]
		private static extern IntPtr LoadLibrary(string dllPath);

		/// <summary>
		/// With an explicit static constructor the runtime runs it before the first call to any
		/// member, so the preload happens before the first native import is bound.
		/// </summary>
		static SQLiteNative()
		{
			EnsureLoaded();
        }

        internal static void EnsureLoaded()
		{
			lock(syncRoot)
			{
				// Already loaded, so no search is needed.
				if(moduleToLoad != IntPtr.Zero)
					return;
				// Starts with the folder this assembly was loaded from.
				string filePath = System.IO.Path.GetDirectoryName(typeof(SQLiteNative).Assembly.Location);
				moduleToLoad = LoadDLL(filePath);
				if(moduleToLoad != IntPtr.Zero)
					return;
				// Fallback - search in AppDomain.CurrentDomain.BaseDirectory.
				filePath = AppDomain.CurrentDomain.BaseDirectory;
				// The result is stored even when it is zero, which lets a later EnsureLoaded call
				// retry the search.
				moduleToLoad = LoadDLL(filePath);
			}
		}

		/// <summary>
		/// On Windows-family platforms ".dll" is appended unless the name already ends with it, in
		/// any case; for example "C:\app\sqlite3" becomes "C:\app\sqlite3.dll", while
		/// "/app/sqlite3" on other platforms, and a null or empty name, are returned unchanged.
		/// </summary>
		private	static string GetDllName(string name)
		{
			if(string.IsNullOrEmpty(name) == false && 
				(Environment.OSVersion.Platform == PlatformID.Win32S || Environment.OSVersion.Platform == PlatformID.Win32Windows || Environment.OSVersion.Platform == PlatformID.Win32NT))
				if(name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) == false)
					return name + ".dll";
			return name;
		}

		private static string GetPlatform()
		{
			// A 4-byte pointer means a 32-bit process; every other size maps to "x64".
			return IntPtr.Size == 4 ? "x86" : "x64";
		}

		/// <summary>
		/// For a folder C:\app in a 64-bit process it tries C:\app\sqlite3.dll, then
		/// C:\app\x64\sqlite3.dll, and returns zero if neither file exists.
		/// </summary>
		private static IntPtr LoadDLL(string filePath)
		{
			if(filePath == null)
				return IntPtr.Zero;
			// This local name hides the class constant of the same name inside this method.
			string dllName = GetDllName(System.IO.Path.Combine(filePath, "sqlite3"));
			if(System.IO.File.Exists(dllName) == false)
			{
				string platform = GetPlatform();
				if(string.IsNullOrEmpty(platform))
					return IntPtr.Zero;
				dllName = GetDllName(System.IO.Path.Combine(System.IO.Path.Combine(filePath, platform), "sqlite3"));
				if(System.IO.File.Exists(dllName) == false)
					return IntPtr.Zero;
			}
			// LoadLibrary reports failure by returning zero, while the catch turns thrown errors,
			// such as a missing kernel32 on other platforms, into zero as well.
			try
			{
				return LoadLibrary(dllName);
			} 
			catch 
			{ 
				return IntPtr.Zero;
			}
		}
    }
}
