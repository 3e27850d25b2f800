/*
 * Base for user-defined SQLite functions, holding the SQL name and argument count and converting
 * values across the native boundary. GetParameters turns the native argument array into .NET
 * objects before a derived function runs, and SetReturnValue turns its result back into an SQLite
 * result on the same context. Both read the session and the BinaryGUID flag from the connection's
 * internal connection, so the GUID storage format follows the connection's setting.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Devart.Data.SQLite
{
  public abstract class SQLiteFunction : IDisposable
  {
    private string name;
    private int argumentCount;

    public SQLiteFunction(int argumentCount)
      : this((string) null, argumentCount)
    {
    }

    public SQLiteFunction(string name, int argumentCount)
    {
      // A null or empty name falls back to the class name, so a class MyFunc registers as MyFunc.
      if (string.IsNullOrEmpty(name))
        this.name = this.GetType().Name;
      else
        this.name = name;
      this.argumentCount = argumentCount;
    }

    protected object[] GetParameters(SQLiteConnection connection, int nArgs, IntPtr argsPtr)
    {
      if (connection == null)
        throw new ArgumentNullException("Connection");
      SQLiteSession session = connection.GetInternalConnection().Session;
      if (session == null)
        throw new ArgumentNullException("Session");
      bool binaryGuid = connection.GetInternalConnection().BinaryGUID;
      // Arguments come as an array of nArgs native value pointers; with nArgs 0 both arrays are
      // empty and an empty array is returned.
      object[] objArray = new object[nArgs];
      IntPtr[] numArray = new IntPtr[nArgs];
      Marshal.Copy(argsPtr, numArray, 0, nArgs);
      for (int index = 0; index < nArgs; ++index)
      {
        switch (session.GetParamValueType(numArray[index]))
        {
          case SQLiteType.Null:
            // SQL NULL arrives as null, not DBNull.Value.
            objArray[index] = (object) null;
            break;
          case SQLiteType.Int32:
          case SQLiteType.Int16:
            // 16-bit values are widened, so callers see int for both sizes.
            objArray[index] = (object) session.GetParamValueInt32(numArray[index]);
            break;
          case SQLiteType.Int64:
            objArray[index] = (object) session.GetParamValueInt64(numArray[index]);
            break;
          case SQLiteType.Double:
            objArray[index] = (object) session.GetParamValueDouble(numArray[index]);
            break;
          case SQLiteType.Text:
            objArray[index] = (object) session.GetParamValueText(numArray[index]);
            break;
          case SQLiteType.Blob:
            // The first call, with a null buffer, only reports the blob's length; the second
            // copies that many bytes.
            int length = (int) session.GetParamValueBytes(numArray[index], 0, (byte[]) null, 0, 0);
            byte[] buffer = new byte[length];
            session.GetParamValueBytes(numArray[index], 0, buffer, 0, length);
            objArray[index] = (object) buffer;
            break;
          case SQLiteType.DateTime:
            // Date and time values are read as text and parsed by the session.
            objArray[index] = (object) session.ToDateTime(session.GetParamValueText(numArray[index]));
            break;
          case SQLiteType.Time:
            objArray[index] = (object) session.ToTimeSpan(session.GetParamValueText(numArray[index]));
            break;
          case SQLiteType.Guid:
            // With BinaryGUID set the GUID is read as bytes, which the Guid constructor requires
            // to be exactly 16 long; otherwise its text form is parsed.
            if (binaryGuid)
            {
              int num = (int) session.GetParamValueBytes(numArray[index], 0, (byte[]) null, 0, 0);
              byte[] numArray1 = new byte[num];
              session.GetParamValueBytes(numArray[index], 0, numArray1, 0, num);
              objArray[index] = (object) new Guid(numArray1);
              break;
            }
            else
            {
              objArray[index] = (object) new Guid(session.GetParamValueText(numArray[index]));
              break;
            }
        }
      }
      return objArray;
    }

    protected void SetReturnValue(SQLiteConnection connection, IntPtr context, object returnValue)
    {
      // Without a connection or session no result is set at all.
      if (connection == null)
        return;
      SQLiteSession session = connection.GetInternalConnection().Session;
      if (session == null)
        return;
      bool binaryGuid = connection.GetInternalConnection().BinaryGUID;
      if (returnValue == null || returnValue == DBNull.Value)
      {
        session.ReturnNull(context);
      }
      else
      {
        Type type = returnValue.GetType();
        // An Exception returned by the function is reported to SQLite as an error carrying its
        // message, checked before the type mapping.
        if (returnValue is Exception)
        {
          Exception exception = returnValue as Exception;
          if (exception != null)
          {
            session.ReturnError(context, exception.Message);
            return;
          }
        }
        // The runtime type of the value, not a declared result type, chooses how it is returned.
        switch (SQLiteUtils.TypeToSQLiteType(type))
        {
          case SQLiteType.Null:
            session.ReturnNull(context);
            break;
          case SQLiteType.Int32:
          case SQLiteType.Int16:
            session.ReturnInt32(context, Convert.ToInt32(returnValue, (IFormatProvider) CultureInfo.CurrentCulture));
            break;
          case SQLiteType.Int64:
            session.ReturnInt64(context, Convert.ToInt64(returnValue, (IFormatProvider) CultureInfo.CurrentCulture));
            break;
          case SQLiteType.Double:
            session.ReturnDouble(context, Convert.ToDouble(returnValue, (IFormatProvider) CultureInfo.CurrentCulture));
            break;
          case SQLiteType.Text:
            session.ReturnText(context, returnValue.ToString());
            break;
          case SQLiteType.Blob:
            session.ReturnBlob(context, (byte[]) returnValue);
            break;
          case SQLiteType.DateTime:
            // A type that maps to DateTime but isn't DateTime itself is returned as its ToString
            // text.
            if (type == typeof (DateTime))
              session.ReturnDateTime(context, (DateTime) returnValue);
            else
              session.ReturnText(context, returnValue.ToString());
            break;
          case SQLiteType.Time:
            if (type == typeof (TimeSpan))
            {
              session.ReturnTimeSpan(context, (TimeSpan) returnValue);
              break;
            }
            else if (type == typeof (DateTime))
            {
              // Only the time of day is kept, e.g. a DateTime of 14:30 on any date returns
              // 14:30:00.
              session.ReturnTimeSpan(context, ((DateTime) returnValue).TimeOfDay);
              break;
            }
            else
            {
              session.ReturnText(context, returnValue.ToString());
              break;
            }
          case SQLiteType.Guid:
            if (binaryGuid)
            {
              // In binary mode a Guid is written as its 16-byte ToByteArray form; any other value
              // is cast to byte[] and written as is.
              if (type == typeof (Guid))
              {
                session.ReturnBlob(context, ((Guid) returnValue).ToByteArray());
                break;
              }
              else
              {
                session.ReturnBlob(context, (byte[]) returnValue);
                break;
              }
            }
            else
            {
              // In text mode the value's ToString is returned, which for a Guid is its hyphenated
              // form.
              session.ReturnText(context, returnValue.ToString());
              break;
            }
        }
      }
    }

    /// <summary>
    /// Hook for derived classes to release resources; the public Dispose always passes true.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
    }

    public void Dispose()
    {
      this.Dispose(true);
    }

    public string Name
    {
      get
      {
        return this.name;
      }
    }

    public int ArgumentCount
    {
      get
      {
        return this.argumentCount;
      }
    }
  }
}
