/*
 * Wraps one native SQLite connection handle and exposes the calls the provider needs: opening and
 * closing the database, preparing, binding, stepping and resetting statements, reading column
 * values, setting results for user-defined functions, registering functions and collations, and
 * running online backups. The handle field is the shared state: Open sets it, Close clears it, and
 * most members pass it, or a statement's handle, straight to SQLiteNative. A positive native
 * result code is turned into a thrown ColumnDefinition, built from the code and usually the
 * connection's last error message. Busy and locked results are retried in timed loops when
 * closing, preparing and stepping. A typical path is PrepareStatement, the Bind methods, repeated
 * Step calls with the Get methods reading the current row, then Reset or FinalizeStatement. The
 * useUtf16 flag set at construction picks the UTF-8 or UTF-16 native entry points for text.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;
using System.Globalization;

namespace Devart.Data.SQLite
{
  internal partial class SqliteConnectionHandle:SQLiteConverter
  {
    /// <summary>
    /// SQLite open flags passed to sqlite3_open_v2: read-only alone, or 0x46, which is read-write
    /// (0x02), create (0x04) and URI filenames (0x40) combined.
    /// </summary>
    private const int OpenReadOnly=0x01;
    private const int OpenReadWriteCreateUri=0x46;
    /// <summary>
    /// Text encoding identifiers used when registering functions and collations, so SQLite knows
    /// which form of text each callback receives.
    /// </summary>
    private const int EncodingUtf8=1;
    private const int EncodingUtf16=4;
    /// <summary>
    /// SQLite result codes tested by the retry loops: busy and locked are retried until a timeout,
    /// schema triggers a re-prepare, and row and done end a step.
    /// </summary>
    private const int ResultBusy=5;
    private const int ResultLocked=6;
    private const int ResultSchema=17;
    private const int ResultRow=100;
    private const int ResultDone=101;
    /// <summary>
    /// A destructor value of -1 tells SQLite to copy a bound buffer before the bind call returns,
    /// so the managed array may be moved or collected afterwards.
    /// </summary>
    private static readonly IntPtr Transient=new IntPtr(-1);

    /// <summary>
    /// Recorded by Open before the native open is attempted, so it holds the requested file name
    /// even if opening fails.
    /// </summary>
    private string dataSource;
    private bool useUtf16;
    private SQLiteDateFormats dateFormat;
    /// <summary>
    /// IntPtr.Zero means no open connection; Open and Close use this to decide whether to act, and
    /// IsClosed reports it.
    /// </summary>
    private IntPtr handle=IntPtr.Zero;
    /// <summary>
    /// Static, so once one prepare call finds that sqlite3_prepare_v2 is missing from the native
    /// library, every instance in the process uses the older sqlite3_prepare from then on.
    /// </summary>
    private static bool prepareV2Supported=true;

    public SqliteConnectionHandle(bool utf16,SQLiteDateFormats format)
    {
      // Fixed for the life of the handle; every text bind, read and result call branches on it.
      useUtf16=utf16;
      dateFormat=format;
    }

    internal void Open(string fileName,EncryptionMode encryptionMode,string password,bool readOnly)
    {
      // Opening an already open handle is a no-op, so the first connection is never leaked or
      // replaced.
      if(handle!=IntPtr.Zero)
        return;
      dataSource=fileName;
      if(handle==IntPtr.Zero)
      {
        IntPtr newHandle;
        int result;
        // The UTF-16 path uses sqlite3_open16, which takes no flags, so readOnly only has an
        // effect on the UTF-8 path.
        if(useUtf16)
          result=SQLiteNative.sqlite3_open16(fileName,out newHandle);
        else
        {
          int flags=readOnly?OpenReadOnly:OpenReadWriteCreateUri;
          result=SQLiteNative.sqlite3_open_v2(SQLiteConverter.ToUtf8Bytes(fileName),out newHandle,flags,null);
        }
        // A positive code means the open failed; the exception carries no message because no valid
        // handle exists to query, and handle stays zero so IsClosed remains true.
        if(result>0)
          throw new ColumnDefinition(result,(string)null);
        handle=newHandle;
      }
    }

    /// <summary>
    /// Finalizer fallback for a connection that was never closed; exceptions are swallowed because
    /// an exception escaping a finalizer thread ends the process.
    /// </summary>
    ~SqliteConnectionHandle()
    {
      try
      {
        Close();
      }
      catch(Exception)
      {
      }
    }

    /// <summary>
    /// Closes the native connection through ReadUtf8Terminated, which retries busy closes; the
    /// finally block clears the handle even when closing throws, so a second Close does nothing.
    /// </summary>
    internal void Close()
    {
      try
      {
        if(handle!=IntPtr.Zero)
          ReadUtf8Terminated(handle);
      }
      finally
      {
        handle=IntPtr.Zero;
      }
    }

    /// <summary>
    /// Asks SQLite to abort any operation running on this connection; safe to call from another
    /// thread while a statement is stepping, and a no-op when closed.
    /// </summary>
    internal void Interrupt()
    {
      if(handle!=IntPtr.Zero)
        SQLiteNative.sqlite3_interrupt(handle);
    }

    internal bool IsClosed()
    {
      return handle==IntPtr.Zero;
    }

    /// <summary>
    /// Reads the text of the most recent error on the current handle, through the static
    /// ReadUtf16Terminated.
    /// </summary>
    internal string LastErrorMessage()
    {
      // Note: Returns a physical copy
      return ReadUtf16Terminated(handle);
    }

    internal static string LibraryVersion()
    {
      // Note: Returns a physical copy
      return Marshal.PtrToStringAnsi(SQLiteNative.sqlite3_libversion());
    }

    /// <summary>
    /// Despite its name, this closes the given connection, retrying while SQLite reports busy or
    /// locked. Elapsed time is computed by unsigned subtraction of tick counts, which stays correct
    /// when Environment.TickCount wraps past int.MaxValue. With 100 ms sleeps and a 5000 ms limit,
    /// a connection that stays busy is retried about 50 times before the exception is thrown.
    /// </summary>
    internal static void ReadUtf8Terminated(IntPtr connectionHandle)
    {
      int timeoutSeconds=5;
      uint start=(uint)Environment.TickCount;
      int result;
      while(true)
      {
        result=SQLiteNative.sqlite3_close(connectionHandle);
        if(result==ResultBusy||result==ResultLocked)
        {
          if((uint)(Environment.TickCount-(int)start)>(timeoutSeconds*1000))
          {
            throw new ColumnDefinition(result,ReadUtf16Terminated(connectionHandle));
          }
          else
          {
            Thread.Sleep(100);
            continue;
          }
        }
        else
          break;
      }
      // Reached after a non-busy result; zero is success, and any other positive code is raised
      // with the connection's error message.
      if(result>0)
        throw new ColumnDefinition(result,ReadUtf16Terminated(connectionHandle));
    }

    internal void SetBusyTimeout(int milliseconds)
    {
      // Makes SQLite itself wait up to the given number of milliseconds on a locked database
      // before returning busy, in addition to the managed retry loops.
      int result=SQLiteNative.sqlite3_busy_timeout(handle,milliseconds);
      if(result>0)
        throw new ColumnDefinition(result,LastErrorMessage());
    }

    /// <summary>
    /// Despite its name, this supplies the encryption key: the key text is encoded as UTF-8 and
    /// passed to sqlite3_key with its full byte length.
    /// </summary>
    internal void ToUtf8Bytes(string key)
    {
      byte[] bytes=Encoding.UTF8.GetBytes(key);
      int result=SQLiteNative.sqlite3_key(handle,bytes,bytes.Length);
      if(result>0)
        throw new ColumnDefinition(result,LastErrorMessage());
    }

    internal void ChangeKey(string key)
    {
      // A null or empty key is passed as a null buffer of length zero, asking sqlite3_rekey for no
      // key rather than a key of zero bytes.
      byte[] bytes = string.IsNullOrEmpty(key) ? null : Encoding.UTF8.GetBytes(key);
      int result = SQLiteNative.sqlite3_rekey(handle, bytes,bytes==null?0:bytes.Length);
      if(result>0)
        throw new ColumnDefinition(result,LastErrorMessage());
    }

    internal void EnableLoadExtension()
    {
      // Passing 1 turns extension loading on for this connection; LoadExtension depends on it
      // having been called first.
      int result=SQLiteNative.sqlite3_enable_load_extension(handle,1);
      if(result>0)
        throw new ColumnDefinition(result,LastErrorMessage());
    }

    /// <summary>
    /// Both names are passed as UTF-8 bytes; on failure the error text names only the library's
    /// file name, taken by Path.GetFileName, and not the native message.
    /// </summary>
    internal void LoadExtension(string fileName,string entryPoint)
    {
      int result=SQLiteNative.sqlite3_load_extension(handle,SQLiteConverter.ToUtf8Bytes(fileName),SQLiteConverter.ToUtf8Bytes(entryPoint),IntPtr.Zero);
      if(result>0)
      {
        throw new ColumnDefinition(result,string.Format("Failed to load the SQLite extension library '{0}'.",Path.GetFileName(fileName)));
      }
    }

    /// <summary>
    /// Despite its name, this returns the connection's last error message, read from sqlite3_errmsg
    /// as UTF-8 text.
    /// </summary>
    internal static string ReadUtf16Terminated(IntPtr connectionHandle)
    {
      // Note: Returns a physical copy
      return SQLiteConverter.ReadUtf8Terminated(SQLiteNative.sqlite3_errmsg(connectionHandle));
    }

    /// <summary>
    /// Compiles the first statement in sql and returns its native handle, with whatever text
    /// follows that statement returned in tail so the caller can prepare it next. The UTF-8 buffer
    /// is pinned because SQLite returns tailPointer as an address inside it; the tail is read
    /// before the finally block unpins it. The length passed leaves out the array's last byte.
    /// </summary>
    internal NativeHandle PrepareStatement(string sql,uint timeout,out string tail)
    {
      IntPtr stmtHandle=IntPtr.Zero;
      IntPtr tailPointer=IntPtr.Zero;
      int result=0;
      int schemaRetries=0;
      byte[] bytes=SQLiteConverter.ToUtf8Bytes(sql);
      GCHandle pinned=GCHandle.Alloc(bytes,GCHandleType.Pinned);
      IntPtr sqlPointer=pinned.AddrOfPinnedObject();
      uint start=(uint)Environment.TickCount;
      try
      {
        // A schema result is retried up to three times; after the third, the loop ends with result
        // still at 17, and the check after the loop throws.
        while(schemaRetries<3)
        {
          if(prepareV2Supported)
          {
            // A missing sqlite3_prepare_v2 export only shows up as EntryPointNotFoundException on
            // the first call, so that is where the fallback flag is switched.
            try
            {
                result=SQLiteNative.sqlite3_prepare_v2(handle,sqlPointer,bytes.Length-1,out stmtHandle,out tailPointer);
            }
            catch(EntryPointNotFoundException)
            {
              prepareV2Supported=false;
            }
          }
          if(!prepareV2Supported)
            result=SQLiteNative.sqlite3_prepare(handle,sqlPointer,bytes.Length-1,out stmtHandle,out tailPointer);
          if(result==ResultSchema)
            schemaRetries++;
          else if(result==ResultBusy||result==ResultLocked)
          {
            // timeout is in seconds. With timeout 0 the first busy result usually sees 0 ms
            // elapsed, which is not greater than 0, so one 1 ms sleep happens before the next busy
            // result throws.
            if((uint)(Environment.TickCount-(int)start)>(timeout*1000))
            {
              throw new ColumnDefinition(result,LastErrorMessage());
            }
            else
              Thread.Sleep(1);
          }
          else
            break;
        }
        if(result>0)
          throw new ColumnDefinition(result,LastErrorMessage());
        tail=SQLiteConverter.ReadUtf8Terminated(tailPointer);
        return new NativeHandle(stmtHandle);
      }
      finally
      {
        pinned.Free();
      }
    }

    /// <summary>
    /// Same as PrepareStatement, but takes already encoded SQL bytes and returns the unconsumed
    /// remainder as bytes. The caller's array is pinned directly, so its last byte is left out of
    /// the length passed, as in PrepareStatement.
    /// </summary>
    internal NativeHandle PrepareBytes(byte[] sql,uint timeout,out byte[] tail)
    {
      IntPtr stmtHandle=IntPtr.Zero;
      IntPtr tailPointer=IntPtr.Zero;
      int result=0;
      int schemaRetries=0;
      GCHandle pinned=GCHandle.Alloc(sql,GCHandleType.Pinned);
      IntPtr sqlPointer=pinned.AddrOfPinnedObject();
      uint start=(uint)Environment.TickCount;
      try
      {
        while(schemaRetries<3)
        {
          if(prepareV2Supported)
          {
            try
            {
                result=SQLiteNative.sqlite3_prepare_v2(handle,sqlPointer,sql.Length-1,out stmtHandle,out tailPointer);
            }
            catch(EntryPointNotFoundException)
            {
              prepareV2Supported=false;
            }
          }
          if(!prepareV2Supported)
            result=SQLiteNative.sqlite3_prepare(handle,sqlPointer,sql.Length-1,out stmtHandle,out tailPointer);
          if(result==ResultSchema)
            schemaRetries++;
          else if(result==ResultBusy||result==ResultLocked)
          {
            if((uint)(Environment.TickCount-(int)start)>(timeout*1000))
            {
              throw new ColumnDefinition(result,LastErrorMessage());
            }
            else
              Thread.Sleep(1);
          }
          else
            break;
        }
        if(result>0)
          throw new ColumnDefinition(result,LastErrorMessage());
        // A tail is read only when the tail pointer lies past the start of the buffer; a zero
        // pointer or one still at the start gives a null tail.
        if(tailPointer.ToInt64()>sqlPointer.ToInt64())
          tail=SQLiteConverter.ReadBytes(tailPointer,-1);
        else
          tail=null;
        return new NativeHandle(stmtHandle);
      }
      finally
      {
        pinned.Free();
      }
    }

    /// <summary>
    /// Releases the native statement; static because it needs no connection, so a failure is raised
    /// with the code alone.
    /// </summary>
    internal static void FinalizeStatement(NativeHandle stmt)
    {
      int result=SQLiteNative.sqlite3_finalize(stmt.GetHandle());
      if(result>0)
        throw new ColumnDefinition(result,(string)null);
    }

    internal int GetParameterCount(SqlStatement stmt)
    {
      // Counts the parameters SQLite found in the prepared statement.
      return SQLiteNative.sqlite3_bind_parameter_count(stmt.Handle.GetHandle());
    }

    internal string GetParameterName(SqlStatement stmt,int index)
    {
      // Parameter indexes are 1-based in SQLite; an unnamed parameter gives a null native pointer.
      return SQLiteConverter.ReadUtf8Terminated(SQLiteNative.sqlite3_bind_parameter_name(stmt.Handle.GetHandle(),index));
    }

    internal void BindNull(SqlStatement stmt,int index)
    {
      NativeHandle stmtHandle=stmt.Handle;
      int result=SQLiteNative.sqlite3_bind_null(stmtHandle.GetHandle(),index);
      if(result>0)
        throw new ColumnDefinition(result,LastErrorMessage());
    }

    /// <summary>
    /// On the UTF-8 path the base class formats the date straight into bytes, whose last byte is
    /// left out of the length; on the UTF-16 path the formatted string goes through BindText.
    /// </summary>
    internal void BindDateTime(SqlStatement stmt,int index,DateTime value)
    {
      if(!UsesUtf16())
      {
        byte[] bytes=base.DateToBytes(value);
        NativeHandle stmtHandle=stmt.Handle;
        int result=SQLiteNative.sqlite3_bind_text(stmtHandle.GetHandle(),index,bytes,bytes.Length-1,Transient);
        if(result>0)
          throw new ColumnDefinition(result,LastErrorMessage());
      }
      else
        BindText(stmt,index,base.DateToString(value));
    }

    internal void BindTimeSpan(SqlStatement stmt,int index,TimeSpan value)
    {
      // Only values from zero up to, but not including, one day are accepted: 23:59:59 binds,
      // while exactly 24 hours or any negative span throws OverflowException before anything is
      // bound.
      if((value<new TimeSpan(0))||(value>=new TimeSpan(1,0,0,0)))
        throw new System.OverflowException("Value was either too large or too small for a Time.");
      if(!UsesUtf16())
      {
        byte[] bytes=base.TimeSpanToBytes(value);
        NativeHandle stmtHandle=stmt.Handle;
        int result=SQLiteNative.sqlite3_bind_text(stmtHandle.GetHandle(),index,bytes,bytes.Length-1,Transient);
        if(result>0)
          throw new ColumnDefinition(result,LastErrorMessage());
      }
      else
        BindText(stmt,index,base.TimeSpanToString(value));
    }

    internal void BindText(SqlStatement stmt,int index,string value)
    {
      int result;
      if(!UsesUtf16())
      {
        byte[] bytes=SQLiteConverter.ToUtf8Bytes(value);
        NativeHandle stmtHandle=stmt.Handle;
        result=SQLiteNative.sqlite3_bind_text(stmtHandle.GetHandle(),index,bytes,bytes.Length-1,Transient);
      }
      else
      {
        NativeHandle stmtHandle=stmt.Handle;
        // The byte count is value.Length*2 because each UTF-16 code unit takes two bytes, and
        // surrogate pairs already count as two units in Length.
        result=SQLiteNative.sqlite3_bind_text16(stmtHandle.GetHandle(),index,value,value.Length*2,-1);
      }
      if(result>0)
        throw new ColumnDefinition(result,LastErrorMessage());
    }

    internal void BindInt64(SqlStatement stmt,int index,long value)
    {
      NativeHandle stmtHandle=stmt.Handle;
      int result=SQLiteNative.sqlite3_bind_int64(stmtHandle.GetHandle(),index,value);
      if(result>0)
        throw new ColumnDefinition(result,LastErrorMessage());
    }

    internal void BindInt32(SqlStatement stmt,int index,int value)
    {
      NativeHandle stmtHandle=stmt.Handle;
      int result=SQLiteNative.sqlite3_bind_int(stmtHandle.GetHandle(),index,value);
      if(result>0)
        throw new ColumnDefinition(result,LastErrorMessage());
    }

    internal void BindDouble(SqlStatement stmt,int index,double value)
    {
      NativeHandle stmtHandle=stmt.Handle;
      int result=SQLiteNative.sqlite3_bind_double(stmtHandle.GetHandle(),index,value);
      if(result>0)
        throw new ColumnDefinition(result,LastErrorMessage());
    }

    internal void BindBlob(SqlStatement stmt,int index,byte[] value)
    {
      NativeHandle stmtHandle=stmt.Handle;
      // The whole array is bound, and Transient makes SQLite copy it before this call returns.
      int result=SQLiteNative.sqlite3_bind_blob(stmtHandle.GetHandle(),index,value,value.Length,Transient);
      if(result>0)
        throw new ColumnDefinition(result,LastErrorMessage());
    }

    /// <summary>
    /// Advances the statement one row: true means a row is ready for the Get methods, false means
    /// the statement has finished. Busy and locked results are retried every 1 ms until
    /// stmt.ParameterOffset seconds have passed. On timeout or any other error the statement is
    /// reset before the exception is raised, so it can be stepped again later.
    /// </summary>
    internal bool Step(SqlStatement stmt)
    {
      if(stmt==null)
        throw new ArgumentNullException("stmt");
      if(!stmt.Handle.HasHandle())
        throw new ArgumentNullException("stmt.StmtHandle");
      uint start=(uint)Environment.TickCount;
      while(true)
      {
        int result=SQLiteNative.sqlite3_step(stmt.Handle.GetHandle());
        if(result==ResultRow)
          return true;
        if(result==ResultDone)
          return false;
        if(result==ResultLocked||result==ResultBusy)
        {
          if((uint)(Environment.TickCount-(int)start)>(stmt.ParameterOffset*1000))
          {
            Reset(stmt);
            throw new ColumnDefinition(result,LastErrorMessage());
          }
          Thread.Sleep(1);
        }
        else
        {
          Reset(stmt);
          throw new ColumnDefinition(result,LastErrorMessage());
        }
      }
    }

    /// <summary>
    /// Returns the statement to its start. Returns 0 on success, the busy or locked code for the
    /// caller to handle, or -1 after a schema change forced a re-prepare; any other error throws.
    /// </summary>
    internal int Reset(SqlStatement stmt)
    {
      if(stmt==null)
        throw new ArgumentNullException("stmt");
      if(!stmt.Handle.HasHandle())
        throw new ArgumentNullException("stmt.StmtHandle");
      int result=SQLiteNative.sqlite3_reset(stmt.Handle.GetHandle());
      if(result==ResultSchema)
      {
        string tail=string.Empty;
        // The new statement is compiled before the old one is finalized, so if compiling throws,
        // stmt still holds its old, usable handle; the parameters are then bound again onto the
        // new handle.
        NativeHandle newHandle=PrepareStatement(stmt.Sql,(uint)stmt.ParameterOffset,out tail);
        FinalizeStatement(stmt.Handle);
        stmt.Handle = newHandle;
        stmt.BindParameters();
        return-1;
      }
      else
      {
        if(result==ResultLocked||result==ResultBusy)
          return result;
        else
        {
          if(result>0)
            throw new ColumnDefinition(result,LastErrorMessage());
          return 0;
        }
      }
    }

    internal int GetColumnCount(SqlStatement stmt)
    {
      return SQLiteNative.sqlite3_column_count(stmt.Handle.GetHandle());
    }

    internal string GetColumnOriginName(SqlStatement stmt,int index)
    {
      if(UsesUtf16())
        return SQLiteConverter.ReadUtf16Terminated(SQLiteNative.sqlite3_column_origin_name16(stmt.Handle.GetHandle(),index));
      else
        return SQLiteConverter.ReadUtf8Terminated(SQLiteNative.sqlite3_column_origin_name(stmt.Handle.GetHandle(),index));
    }

    internal string GetColumnTableName(SqlStatement stmt,int index)
    {
      if(UsesUtf16())
        return SQLiteConverter.ReadUtf16Terminated(SQLiteNative.sqlite3_column_table_name16(stmt.Handle.GetHandle(),index));
      else
        return SQLiteConverter.ReadUtf8Terminated(SQLiteNative.sqlite3_column_table_name(stmt.Handle.GetHandle(),index));
    }

    internal string GetColumnDatabaseName(SqlStatement stmt,int index)
    {
      if(UsesUtf16())
        return SQLiteConverter.ReadUtf16Terminated(SQLiteNative.sqlite3_column_database_name16(stmt.Handle.GetHandle(),index));
      else
        return SQLiteConverter.ReadUtf8Terminated(SQLiteNative.sqlite3_column_database_name(stmt.Handle.GetHandle(),index));
    }

    /// <summary>
    /// Returns the declared column type, falling back to a name derived from the value's storage
    /// class when SQLite reports no declared type. For example, a column with no declared type
    /// holding an integer gives "BIGINT", and a null value falls to the default "TEXT". The type
    /// output is set in both cases.
    /// </summary>
    internal string GetColumnDeclType(SqlStatement stmt,int index,out SQLiteType type)
    {
      NativeHandle stmtHandle=stmt.Handle;
      string declType=Marshal.PtrToStringAnsi(SQLiteNative.sqlite3_column_decltype(stmtHandle.GetHandle(),index));
      type=GetColumnType(stmt,index);
      if(declType!=null)
        return declType;
      else
      {
        switch (type)
        {
          case SQLiteType.Int64:
            return "BIGINT";
          case SQLiteType.Double:
            return "DOUBLE";
          case SQLiteType.Blob:
            return "BLOB";
          default:
            return "TEXT";
        }
      }
    }

    internal SQLiteType GetColumnType(SqlStatement stmt,int index)
    {
      return SQLiteNative.sqlite3_column_type(stmt.Handle.GetHandle(),index);
    }

    internal string GetColumnName(SqlStatement stmt,int index)
    {
      if(useUtf16)
        return SQLiteConverter.ReadUtf16Terminated(SQLiteNative.sqlite3_column_name16(stmt.Handle.GetHandle(),index));
      else
        return SQLiteConverter.ReadUtf8Terminated(SQLiteNative.sqlite3_column_name(stmt.Handle.GetHandle(),index));
    }

    /// <summary>
    /// Reads the three origin names, and on any failure returns all three as null instead of
    /// throwing, so a caller can test one of them for null.
    /// </summary>
    internal void GetColumnMetadataSafe(SqlStatement stmt,int index,out string databaseName,out string tableName,out string originName)
    {
      try
      {
        databaseName=GetColumnDatabaseName(stmt,index);
        tableName=GetColumnTableName(stmt,index);
        originName=GetColumnOriginName(stmt,index);
      }
      catch(Exception)
      {
        databaseName=null;
        tableName=null;
        originName=null;
      }
    }

    /// <summary>
    /// Reads the names through fixed offsets from state.Tag in the statement's native memory
    /// instead of the metadata API. With two columns and index 1: offset=144*2+36=324, so
    /// databaseName is read at Tag+396, tableName at Tag+540 and originName at Tag+684. An empty
    /// result set leaves all three empty.
    /// </summary>
    internal void GetColumnMetadata(SqlStatement stmt,int index,out string databaseName,out string tableName,out string originName)
    {
      databaseName=string.Empty;
      tableName=string.Empty;
      originName=string.Empty;
      int columnCount=stmt.ColumnCount;
      if(columnCount<=0)
        return;
      NativeHandle stmtHandle=stmt.Handle;
      SqliteNativeState state=(SqliteNativeState)Marshal.PtrToStructure(stmtHandle.GetHandle(),typeof(SqliteNativeState));
      int offset=144*columnCount+36;
      databaseName=Marshal.PtrToStringAnsi(new IntPtr(((IntPtr)state.Tag).ToInt64()+offset+(index*72)));
      tableName=Marshal.PtrToStringAnsi(new IntPtr(((IntPtr)state.Tag).ToInt64()+offset+(72*columnCount)+(index*72)));
      originName=Marshal.PtrToStringAnsi(new IntPtr(((IntPtr)state.Tag).ToInt64()+offset+(144*columnCount)+(index*72)));
    }

    /// <summary>
    /// A null column is returned as DBNull.Value whatever typ is; otherwise typ picks the reader,
    /// and any type without its own case is read as text.
    /// </summary>
    internal object GetValue(SqlStatement stmtHandle,int index,SQLiteType typ)
    {
      if(IsNull(stmtHandle,index))
        return DBNull.Value;
      switch(typ)
      {
        case SQLiteType.Blob:
          // ReadBlob with a null buffer only reports the column's byte length, which sizes the
          // array for the second call that copies the data.
          int length=(int)ReadBlob(stmtHandle,index,0,null,0,0);
          byte[] buffer=new byte[length];
          ReadBlob(stmtHandle,index,0,buffer,0,length);
          return buffer;
        case SQLiteType.Text:
            return GetText(stmtHandle, index);
        case SQLiteType.DateTime:
            return GetDateTime(stmtHandle, index);
        case SQLiteType.Time:
            return GetTimeSpan(stmtHandle, index);
        case SQLiteType.Guid:
            return GetGuid(stmtHandle, index);
        case SQLiteType.Double:
            return GetDouble(stmtHandle, index);
        case SQLiteType.Int64:
            return GetInt64(stmtHandle, index);
        case SQLiteType.Int32:
            return GetInt32(stmtHandle, index);
        case SQLiteType.Int16:
            // Convert.ToInt16 throws OverflowException for values outside the Int16 range, such as
            // 40000.
            return Convert.ToInt16(GetInt32(stmtHandle, index));
        default:
            return GetText(stmtHandle, index);
      }
    }

    internal bool IsNull(SqlStatement stmt,int index)
    {
      return GetColumnType(stmt,index)==SQLiteType.Null;
    }

    /// <summary>
    /// Copies up to length bytes of a blob column, starting fieldOffset bytes into the value, into
    /// buffer at bufferOffset, and returns the count copied; with a null buffer it returns the
    /// value's total size instead. Example: total 10, fieldOffset 4, buffer of 8, bufferOffset 2,
    /// length 10: the buffer limit cuts count to 6, and 4+6 does not exceed 10, so 6 bytes are
    /// copied. A fieldOffset at or beyond the end gives 0.
    /// </summary>
    internal long ReadBlob(SqlStatement stmt,int index,int fieldOffset,byte[] buffer,int bufferOffset,int length)
    {
      int count=length;
      NativeHandle stmtHandle=stmt.Handle;
      int total=SQLiteNative.sqlite3_column_bytes(stmtHandle.GetHandle(),index);
      stmtHandle=stmt.Handle;
      IntPtr data=SQLiteNative.sqlite3_column_blob(stmtHandle.GetHandle(),index);
      if(buffer==null)
        return total;
      if(count+bufferOffset>buffer.Length)
        count=buffer.Length-bufferOffset;
      if(count+fieldOffset>total)
        count=total-fieldOffset;
      if(count>0)
      {
        // Pointer arithmetic uses 64-bit or 32-bit addresses to match the process, since
        // IntPtr.ToInt32 cannot hold a 64-bit address.
        if(IntPtr.Size==8)
          Marshal.Copy((IntPtr)(data.ToInt64()+Convert.ToInt64(fieldOffset)),buffer,bufferOffset,count);
        else
        Marshal.Copy((IntPtr)(data.ToInt32()+fieldOffset),buffer,bufferOffset,count);
      }
      else
        count=0;
      return count;
    }

    internal string GetText(SqlStatement stmt,int index)
    {
      // The UTF-16 read passes the byte length from sqlite3_column_bytes16, so embedded null
      // characters are kept; the UTF-8 read stops at the first null.
      if(UsesUtf16())
        return SQLiteConverter.ReadUtf16String(SQLiteNative.sqlite3_column_text16(stmt.Handle.GetHandle(),index),SQLiteNative.sqlite3_column_bytes16(stmt.Handle.GetHandle(),index));
      else
        return SQLiteConverter.ReadUtf8Terminated(SQLiteNative.sqlite3_column_text(stmt.Handle.GetHandle(),index));
    }

    internal DateTime GetDateTime(SqlStatement stmt,int index)
    {
      return ParseDateTime(GetText(stmt,index));
    }

    internal Guid GetGuid(SqlStatement stmt,int index)
    {
      // When stmt.Connection.h() returns true the GUID is read as raw blob bytes, and the Guid
      // constructor throws unless there are exactly 16; otherwise it is parsed from the column
      // text.
      if(stmt.Connection.h())
      {
        int length=(int)ReadBlob(stmt,index,0,null,0,0);
        byte[] buffer=new byte[length];
        ReadBlob(stmt,index,0,buffer,0,length);
        return new Guid(buffer);
      }
      else
        return new Guid(GetText(stmt,index));
    }

    internal TimeSpan GetTimeSpan(SqlStatement stmt,int index)
    {
      return ParseTimeSpan(GetText(stmt,index));
    }

    /// <summary>
    /// Parsing is tried in order: empty text gives TimeSpan.Zero, the Ticks format reads a decimal
    /// tick count (36000000000 is one hour), then TimeSpan.TryParse, then an exact match against
    /// TimeSpanFormats keeping only the time of day, and finally DateTime.Parse, which throws
    /// FormatException if nothing matches.
    /// </summary>
    public TimeSpan ParseTimeSpan(string value)
    {
      if(string.IsNullOrEmpty(value))
        return default(TimeSpan);
      if(dateFormat==SQLiteDateFormats.Ticks)
        return new TimeSpan(Convert.ToInt64(value,CultureInfo.InvariantCulture));
      TimeSpan span;
      if(TimeSpan.TryParse(value,out span))
        return span;
      DateTime date;
      if(DateTime.TryParseExact(value,TimeSpanFormats,DateTimeFormatInfo.InvariantInfo,DateTimeStyles.None,out date))
        return date.TimeOfDay;
      return DateTime.Parse(value).TimeOfDay;
    }

    /// <summary>
    /// Empty text gives DateTime.MinValue; the Ticks format reads a decimal tick count; otherwise
    /// the invariant DateTimeFormats are tried first, and DateTime.Parse under the current culture
    /// is the last resort, which throws on text that still cannot be read.
    /// </summary>
    public DateTime ParseDateTime(string value)
    {
      if(string.IsNullOrEmpty(value))
        return default(DateTime);
      if(dateFormat==SQLiteDateFormats.Ticks)
        return new DateTime(Convert.ToInt64(value,CultureInfo.InvariantCulture));
      DateTime date;
      if(DateTime.TryParseExact(value,DateTimeFormats,DateTimeFormatInfo.InvariantInfo,DateTimeStyles.None,out date))
        return date;
      return DateTime.Parse(value);
    }

    internal double GetDouble(SqlStatement stmt,int index)
    {
      return SQLiteNative.sqlite3_column_double(stmt.Handle.GetHandle(),index);
    }

    internal long GetInt64(SqlStatement stmt,int index)
    {
      return SQLiteNative.sqlite3_column_int64(stmt.Handle.GetHandle(),index);
    }

    internal int GetInt32(SqlStatement stmt,int index)
    {
      return SQLiteNative.sqlite3_column_int(stmt.Handle.GetHandle(),index);
    }

    /// <summary>
    /// Matching ignores case under the invariant culture; with duplicate column names the first one
    /// wins, and -1 means no column matched.
    /// </summary>
    internal int GetOrdinal(SqlStatement stmt,string name)
    {
      int count=GetFieldCount(stmt);
      for(int i=0;i<count;i++)
      {
        if(string.Compare(name,GetColumnName(stmt,i),true,CultureInfo.InvariantCulture)==0)
          return i;
      }
      return-1;
    }

    internal int GetFieldCount(SqlStatement stmt)
    {
      return SQLiteNative.sqlite3_column_count(stmt.Handle.GetHandle());
    }

    /// <summary>
    /// The Result methods set the return value of a user-defined function from inside its native
    /// callback, using the context pointer SQLite passed in.
    /// </summary>
    internal void ResultBlob(IntPtr ctx,byte[] value)
    {
      SQLiteNative.sqlite3_result_blob(ctx,value,value.Length,Transient);
    }

    internal void ResultDouble(IntPtr ctx,double value)
    {
      SQLiteNative.sqlite3_result_double(ctx,value);
    }

    internal void ResultError(IntPtr ctx,string value)
    {
      byte[] bytes=SQLiteConverter.ToUtf8Bytes(value);
      // The error text's length leaves out the array's last byte.
      SQLiteNative.sqlite3_result_error(ctx,bytes,bytes.Length-1);
    }

    /// <summary>
    /// Despite its name, this sets an integer function result.
    /// </summary>
    internal void ReadUtf16String(IntPtr ctx,int value)
    {
      SQLiteNative.sqlite3_result_int(ctx,value);
    }

    internal void ResultInt64(IntPtr ctx,long value)
    {
      SQLiteNative.sqlite3_result_int64(ctx,value);
    }

    internal void ResultNull(IntPtr ctx)
    {
      SQLiteNative.sqlite3_result_null(ctx);
    }

    internal void ResultText(IntPtr ctx,string value)
    {
      if(!UsesUtf16())
      {
        byte[] bytes=SQLiteConverter.ToUtf8Bytes(value);
        SQLiteNative.sqlite3_result_text(ctx,bytes,bytes.Length-1,Transient);
      }
      else
        SQLiteNative.sqlite3_result_text16(ctx,value,value.Length*2,Transient);
    }

    internal void ResultDateTime(IntPtr ctx,DateTime value)
    {
      if(!UsesUtf16())
      {
        byte[] bytes=base.DateToBytes(value);
        SQLiteNative.sqlite3_result_text(ctx,bytes,bytes.Length-1,Transient);
      }
      else
        ResultText(ctx,base.DateToString(value));
    }

    internal void ResultTimeSpan(IntPtr ctx,TimeSpan value)
    {
      if(!UsesUtf16())
      {
        byte[] bytes=base.TimeSpanToBytes(value);
        SQLiteNative.sqlite3_result_text(ctx,bytes,bytes.Length-1,Transient);
      }
      else
        ResultText(ctx,base.TimeSpanToString(value));
    }

    /// <summary>
    /// Copies bytes of a function argument's blob value, using index as the starting offset within
    /// the value, with the same clamping as ReadBlob; a null buffer returns the total byte size
    /// instead.
    /// </summary>
    internal long ReadValueBlob(IntPtr context,int index,byte[] buffer,int bufferOffset,int length)
    {
      int count=length;
      int total=SQLiteNative.sqlite3_value_bytes(context);
      IntPtr data=SQLiteNative.sqlite3_value_blob(context);
      if(buffer==null)
        return total;
      if(count+bufferOffset>buffer.Length)
        count=buffer.Length-bufferOffset;
      if(count+index>total)
        count=total-index;
      if(count>0)
      {
        if(IntPtr.Size==8)
          Marshal.Copy((IntPtr)(data.ToInt64()+Convert.ToInt64(index)),buffer,bufferOffset,count);
        else
        Marshal.Copy((IntPtr)(data.ToInt32()+index),buffer,bufferOffset,count);
      }
      else
        count=0;
      return count;
    }

    internal double ValueDouble(IntPtr ctx)
    {
      return SQLiteNative.sqlite3_value_double(ctx);
    }

    internal int ValueInt32(IntPtr ctx)
    {
      return SQLiteNative.sqlite3_value_int(ctx);
    }

    internal long ValueInt64(IntPtr ctx)
    {
      return SQLiteNative.sqlite3_value_int64(ctx);
    }

    internal string ValueText(IntPtr ctx)
    {
      if(UsesUtf16())
        return SQLiteConverter.ReadUtf16Terminated(SQLiteNative.sqlite3_value_text16(ctx));
      else
        return SQLiteConverter.ReadUtf8Terminated(SQLiteNative.sqlite3_value_text(ctx));
    }

    internal SQLiteType ValueType(IntPtr ctx)
    {
      return SQLiteNative.sqlite3_value_type(ctx);
    }

    /// <summary>
    /// Installs a callback that SQLite invokes about every n virtual machine instructions, with -1
    /// passed as the user data pointer.
    /// </summary>
    internal void SetProgressHandler(NativeFinalizer callback,int n)
    {
      SQLiteNative.sqlite3_progress_handler(handle,
        n, callback, new IntPtr(-1));
    }

    /// <summary>
    /// Registers the function once for UTF-16 text and, only if that succeeded, again under the
    /// same name for UTF-8, so SQLite can call it with either encoding without converting; a
    /// failure at either step throws.
    /// </summary>
    internal void CreateFunction(string name,int argumentCount,NativeCollationCallback func,
        NativeCollationCallback step,NativeFreeCallback final)
    {
      int result=SQLiteNative.sqlite3_create_function(handle,SQLiteConverter.ToUtf8Bytes(name),argumentCount,
        EncodingUtf16,new IntPtr(0),func,
        step,final);
      if(result==0)
        result=SQLiteNative.sqlite3_create_function(handle,SQLiteConverter.ToUtf8Bytes(name),argumentCount,EncodingUtf8,
        new IntPtr(0),func,step,final);
      if(result>0)
        throw new ColumnDefinition(result,LastErrorMessage());
    }

    /// <summary>
    /// Registers utf16Compare for UTF-16 text and, only if that succeeded, utf8Compare for UTF-8;
    /// the exception below depends on the UTF-16 registration's result.
    /// </summary>
    internal void CreateCollation(string name,NativeCompareCallback utf8Compare,NativeCompareCallback utf16Compare)
    {
      int result=SQLiteNative.sqlite3_create_collation(handle,SQLiteConverter.ToUtf8Bytes(name),
        EncodingUtf16,new IntPtr(0),utf16Compare);
      if(result==0)
        SQLiteNative.sqlite3_create_collation(handle,SQLiteConverter.ToUtf8Bytes(name),EncodingUtf8,
             new IntPtr(0),utf8Compare);
      if(result>0)
        throw new ColumnDefinition(result,LastErrorMessage());
    }

    internal IntPtr GetAggregateContext(IntPtr context)
    {
      // Requests a one-byte block of per-aggregate memory; SQLite returns the same pointer for
      // every call within one group, so its address can tell the aggregate's rows apart.
      return SQLiteNative.sqlite3_aggregate_context(context,1);
    }

    internal ColumnFlags GetErrorCode()
    {
      return SQLiteNative.sqlite3_errcode(handle);
    }

    /// <summary>
    /// Starts an online backup copying this connection's sourceName database into destName on
    /// destConnection, and wraps the native backup with both handles and names. On failure, an
    /// out-of-memory code gets a fixed message, because the error text cannot be relied on in that
    /// state.
    /// </summary>
    internal StatementHandle StartBackup(SQLiteConnection destConnection,string destName,
        string sourceName)
    {
      if(destConnection==null)
        throw new ArgumentNullException("destConnection");

      if(destName==null)
        throw new ArgumentNullException("destName");

      if(sourceName==null)
        throw new ArgumentNullException("sourceName");

      if(destConnection.GetNativeConnection()==null)
        throw new ArgumentException("Destination connection has an invalid internal connection.");
      byte[] destNameBytes=SQLiteConverter.ToUtf8Bytes(destName);
      byte[] sourceNameBytes=SQLiteConverter.ToUtf8Bytes(sourceName);
      IntPtr backupHandle=SQLiteNative.sqlite3_backup_init(destConnection.GetNativeConnection().j().Handle(),
        destNameBytes,handle,sourceNameBytes);
      if(backupHandle==IntPtr.Zero)
      {
        ColumnFlags errorCode=this.GetErrorCode();
        if(errorCode!=ColumnFlags.NOMEM)
          throw new ColumnDefinition((int)errorCode,ReadUtf16Terminated(
                 handle));
        throw new ColumnDefinition("Failed to initialize backup.");
      }
      return new StatementHandle(this,backupHandle,destConnection.GetNativeConnection().j().Handle(),
                   destNameBytes,handle,sourceNameBytes);
    }

    /// <summary>
    /// Copies up to pages pages; 0, busy, locked and done are returned so the caller can loop until
    /// done (101), and any other code throws.
    /// </summary>
    internal int StepBackup(StatementHandle backup,int pages)
    {
      if(backup==null)
        throw new ArgumentNullException("backup");
      int result=SQLiteNative.sqlite3_backup_step(backup.Handle,pages);
      if(result!=0&&
        result!=ResultBusy&&
        result!=ResultLocked&&
        result!=ResultDone)
        throw new ColumnDefinition(result,ReadUtf16Terminated(
               handle));
      return result;
    }

    /// <summary>
    /// Pages still to be copied, as last counted by a StepBackup call.
    /// </summary>
    internal int GetBackupRemaining(StatementHandle backup)
    {
      if(backup==null)
        throw new ArgumentNullException("backup");
      return SQLiteNative.sqlite3_backup_remaining(
                                backup.Handle);
    }

    internal int GetBackupPageCount(StatementHandle backup)
    {
      if(backup==null)
        throw new ArgumentNullException("backup");
      return SQLiteNative.sqlite3_backup_pagecount(
                                backup.Handle);
    }

    /// <summary>
    /// A zero handle means no backup is active, so finishing it does nothing.
    /// </summary>
    internal void FinishBackup(IntPtr backupHandle)
    {
      if(backupHandle==IntPtr.Zero)
        return;
      int result=SQLiteNative.sqlite3_backup_finish(backupHandle);
      if(result>0)
        throw new ColumnDefinition(result,ReadUtf16Terminated(
               handle));
    }

    /// <summary>
    /// Rows changed by the most recent INSERT, UPDATE or DELETE on this connection.
    /// </summary>
    internal int RowsChanged()
    {
      return SQLiteNative.sqlite3_changes(handle);
    }

    internal long LastInsertRowId()
    {
      return SQLiteNative.sqlite3_last_insert_rowid(
                                  handle);
    }

    public override bool UsesUtf16()
    {
      return useUtf16;
    }

    public IntPtr Handle()
    {
      return handle;
    }

    public override SQLiteDateFormats GetDateFormat()
    {
      return dateFormat;
    }
  }
}
