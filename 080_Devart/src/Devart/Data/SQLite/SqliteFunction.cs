/*
 * Base for user-defined SQLite functions. It holds the function's name and argument count and
 * converts values between the native session and .NET objects. ReadArguments turns native argument
 * pointers into boxed .NET values by their SQLite type, and SetResult maps a .NET return value
 * back onto the result context. Both fetch the session and the binary-GUID setting from the
 * connection on each call, so the GUID form follows the connection.
 */
using Devart.Common;
using System;
using System.Globalization;

namespace Devart.Data.SQLite
{
  internal abstract class SqliteFunction : IDisposable
  {
    private string name;
    private int argumentCount;

    public string GetName()
    {
      return this.name;
    }

    public int GetArgumentCount()
    {
      return this.argumentCount;
    }

    public SqliteFunction(int argumentCount)
      : this((string) null, argumentCount)
    {
    }

    /// <summary>
    /// A null or empty name falls back to the runtime class name; a
    /// ParsedDateTimeFunction&lt;T0&gt; created without a name would be called
    /// ParsedDateTimeFunction`1.
    /// </summary>
    public SqliteFunction(string name, int argumentCount)
    {
      if (string.IsNullOrEmpty(name))
        this.name = this.GetType().Name;
      else
        this.name = name;
      this.argumentCount = argumentCount;
    }

    /// <summary>
    /// The values pointer must address at least count native value pointers; a null connection or
    /// session throws ArgumentNullException before anything is read.
    /// </summary>
    protected object[] ReadArguments(SQLiteConnection connection, int count, IntPtr values)
    {
      if (connection == null)
        throw new ArgumentNullException("Connection");
      SqliteConnectionHandle session = connection.GetNativeConnection().GetSession();
      if (session == null)
        throw new ArgumentNullException("Session");
      bool binaryGuid = connection.GetNativeConnection().GetBinaryGuid();
      object[] objArray = new object[count];
      IntPtr[] destination = new IntPtr[count];
      // Copies the unmanaged pointer array into a managed one so each value can be inspected by
      // index.
      System.Runtime.InteropServices.Marshal.Copy(values, destination, 0, count);
      for (int i = 0; i < count; ++i)
      {
        // A type with no case here leaves its slot null, the same as SQL NULL.
        switch (session.ValueType(destination[i]))
        {
          case SQLiteType.Null:
            objArray[i] = (object) null;
            break;
          case SQLiteType.Int32:
          case SQLiteType.Int16:
            objArray[i] = (object) session.ValueInt32(destination[i]);
            break;
          case SQLiteType.Int64:
            objArray[i] = (object) session.ValueInt64(destination[i]);
            break;
          case SQLiteType.Double:
            objArray[i] = (object) session.ValueDouble(destination[i]);
            break;
          case SQLiteType.Text:
            objArray[i] = (object) session.ValueText(destination[i]);
            break;
          case SQLiteType.Blob:
            // Blob reads take two calls: the first, with a null buffer and zero length, gives the
            // size, and the second fills a buffer of exactly that size, so a 16-byte blob yields a
            // 16-byte array.
            int blobLength = (int) session.ReadValueBlob(destination[i], 0, (byte[]) null, 0, 0);
            byte[] blobData = new byte[blobLength];
            session.ReadValueBlob(destination[i], 0, blobData, 0, blobLength);
            objArray[i] = (object) blobData;
            break;
          case SQLiteType.DateTime:
            objArray[i] = (object) session.ParseDateTime(session.ValueText(destination[i]));
            break;
          case SQLiteType.Time:
            objArray[i] = (object) session.ParseTimeSpan(session.ValueText(destination[i]));
            break;
          case SQLiteType.Guid:
            // In binary mode the GUID is read as a blob and passed to the Guid byte-array
            // constructor, which throws unless it gets exactly 16 bytes; otherwise its text form
            // is parsed.
            if (binaryGuid)
            {
              int guidLength = (int) session.ReadValueBlob(destination[i], 0, (byte[]) null, 0, 0);
              byte[] guidData = new byte[guidLength];
              session.ReadValueBlob(destination[i], 0, guidData, 0, guidLength);
              objArray[i] = (object) new Guid(guidData);
              break;
            }
            objArray[i] = (object) new Guid(session.ValueText(destination[i]));
            break;
        }
      }
      return objArray;
    }

    /// <summary>
    /// A null connection or session writes no result at all. Null and DBNull become SQL NULL, any
    /// Exception is reported as an SQL error with its message, and other values follow the SQLite
    /// type mapped from their runtime type.
    /// </summary>
    protected void SetResult(SQLiteConnection connection, IntPtr context, object value)
    {
      if (connection == null)
        return;
      SqliteConnectionHandle session = connection.GetNativeConnection().GetSession();
      if (session == null)
        return;
      bool binaryGuid = connection.GetNativeConnection().GetBinaryGuid();
      if (value == null || value == DBNull.Value)
      {
        session.ResultNull(context);
      }
      else
      {
        Type valueType = value.GetType();
        if (value is Exception)
        {
          Exception exception = value as Exception;
          if (exception != null)
          {
            session.ResultError(context, exception.Message);
            return;
          }
        }
        switch (SQLiteUtils.TypeToSQLiteType(valueType))
        {
          case SQLiteType.Null:
            session.ResultNull(context);
            break;
          case SQLiteType.Int32:
          case SQLiteType.Int16:
            // Numeric conversions use the current culture, which matters when the value is a
            // string such as "1,5".
            session.ReadUtf16String(context, Convert.ToInt32(value, (IFormatProvider) CultureInfo.CurrentCulture));
            break;
          case SQLiteType.Int64:
            session.ResultInt64(context, Convert.ToInt64(value, (IFormatProvider) CultureInfo.CurrentCulture));
            break;
          case SQLiteType.Double:
            session.ResultDouble(context, Convert.ToDouble(value, (IFormatProvider) CultureInfo.CurrentCulture));
            break;
          case SQLiteType.Text:
            session.ResultText(context, value.ToString());
            break;
          case SQLiteType.Blob:
            session.ResultBlob(context, (byte[]) value);
            break;
          case SQLiteType.DateTime:
            // Only a real DateTime is written as a date; other types mapped to DateTime are sent
            // as their ToString text.
            if (valueType == typeof (DateTime))
            {
              session.ResultDateTime(context, (DateTime) value);
              break;
            }
            session.ResultText(context, value.ToString());
            break;
          case SQLiteType.Time:
            if (valueType == typeof (TimeSpan))
            {
              session.ResultTimeSpan(context, (TimeSpan) value);
              break;
            }
            // A DateTime mapped to Time keeps only its time of day, so 14:30 on any day is written
            // as 14:30:00.
            if (valueType == typeof (DateTime))
            {
              session.ResultTimeSpan(context, ((DateTime) value).TimeOfDay);
              break;
            }
            session.ResultText(context, value.ToString());
            break;
          case SQLiteType.Guid:
            // Binary mode writes a Guid as its 16-byte array and expects any other value here to
            // be a byte array already, otherwise the cast throws InvalidCastException; text mode
            // writes the ToString form.
            if (binaryGuid)
            {
              if (valueType == typeof (Guid))
              {
                session.ResultBlob(context, ((Guid) value).ToByteArray());
                break;
              }
              session.ResultBlob(context, (byte[]) value);
              break;
            }
            session.ResultText(context, value.ToString());
            break;
        }
      }
    }

    /// <summary>
    /// Override point for subclasses; the base holds nothing to release, and Dispose always passes
    /// true.
    /// </summary>
    protected virtual void ReleaseResources(bool disposing)
    {
    }

    public void Dispose()
    {
      this.ReleaseResources(true);
    }
  }
}
