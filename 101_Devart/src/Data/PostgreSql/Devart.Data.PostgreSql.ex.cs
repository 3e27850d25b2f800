/*
 * Defines an internal, serializable DbException for PostgreSQL errors that keeps all error details
 * in one PgError record held in brk. Each constructor either builds that record or takes one as
 * given, and uses the error severity text from ServerTimeZone when no severity is supplied.
 * GetObjectData writes some of the record's fields under string keys, and the deserialization
 * constructor reads those same keys back into a new record, so the key names must stay the same in
 * both places. The public properties read from the record through its getter methods, and Message
 * is overridden so it also comes from the record.
 */
using System;
using System.Data.Common;
using System.Runtime.Serialization;
using Devart.Common;
namespace Devart.Data.PostgreSql
{
  [Serializable]
  internal class PgSqlException: DbException, System.Runtime.Serialization.ISerializable
  {
    /// <summary>
    /// The only store of error details: every property reads through it, so every constructor must
    /// assign it.
    /// </summary>
    private PgError brk;
    internal PgSqlException()
    {
      brk = new PgError(ServerTimeZone.SeverityError, null);
    }

    /// <summary>
    /// Stores the given record as it is; the base gets no message, so Message depends only on this
    /// record.
    /// </summary>
    internal PgSqlException(PgError error)
    {
      brk = error;
    }

    internal PgSqlException(string thisMessage): base(thisMessage)
    {
      brk = new PgError(ServerTimeZone.SeverityError, thisMessage);
    }

    /// <summary>
    /// All other record fields are set to empty strings or zero, so only the two texts and the
    /// error severity carry data.
    /// </summary>
    internal PgSqlException(string thisMessage, string detailedMessage, Exception innerException): base(thisMessage, innerException)
    {
      brk = new PgError(ServerTimeZone.SeverityError, detailedMessage, thisMessage, string.Empty, string.Empty, 0, string.Empty, string.Empty, 0, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
    }

    /// <summary>
    /// The base exception gets detailedMessage, while the record gets both texts and every
    /// server-reported field.
    /// </summary>
    internal PgSqlException(ErrorCodes severity, string thisMessage, string detailedMessage, string errorCode, string severityMessage, int position, string line, string filename, 
      int lineNumber, string procedure, string hint, string internalQuery, string sqlState, string callStack, string schema, string table, string column, 
      string constraint): base(detailedMessage)
    {
      string severityText;
      // Turns the enum into the matching severity text; any value not listed falls back to the
      // error text.
      switch (severity)
      {
      case ErrorCodes.Fatal:
        severityText = ServerTimeZone.SeverityFatal;
        break;
      case ErrorCodes.Error:
        severityText = ServerTimeZone.SeverityError;
        break;
      case ErrorCodes.Panic:
        severityText = ServerTimeZone.SeverityPanic;
        break;
      case ErrorCodes.Notice:
        severityText = ServerTimeZone.SeverityNotice;
        break;
      case ErrorCodes.Debug:
        severityText = ServerTimeZone.SeverityDebug;
        break;
      case ErrorCodes.Info:
        severityText = ServerTimeZone.SeverityInfo;
        break;
      case ErrorCodes.Log:
        severityText = ServerTimeZone.SeverityLog;
        break;
      case ErrorCodes.Warning:
        severityText = ServerTimeZone.SeverityWarning;
        break;
      default:
        severityText = ServerTimeZone.SeverityError;
        break;
      }
      brk = new PgError(severityText, thisMessage, detailedMessage, errorCode, severityMessage, position, line, filename, lineNumber, procedure, hint, internalQuery,
        sqlState, callStack, schema, table, column, constraint);
    }

    internal PgSqlException(string thisMessage, Exception innerException): base(thisMessage, innerException)
    {
      brk = new PgError(ServerTimeZone.SeverityError, thisMessage);
    }

    /// <summary>
    /// Starts from a default record and then overwrites only the keys that GetObjectData wrote;
    /// schema, table, column and constraint keep whatever that default record holds.
    /// </summary>
    internal PgSqlException(SerializationInfo info, StreamingContext context): base(info, context)
    {
      brk = new PgError(ServerTimeZone.SeverityError, null);
      brk.Message = (string)info.GetValue("message", typeof(string));
      brk.DetailMessage = (string)info.GetValue("detailmsg", typeof(string));
      brk.ErrorCode = (string)info.GetValue("errorcode", typeof(string));
      // Severity is stored as an int, so it is cast back to ErrorCodes here; this must match the
      // int written in GetObjectData.
      brk.Severity = (ErrorCodes)((int)info.GetValue("severity", typeof(int)));
      brk.SeverityMessage = (string)info.GetValue("severityMessage", typeof(string));
      brk.Hint = (string)info.GetValue("hint", typeof(string));
      brk.Position = (int)info.GetValue("position", typeof(int));
      brk.CallStack = (string)info.GetValue("callstack", typeof(string));
      brk.FileName = (string)info.GetValue("filename", typeof(string));
      brk.LineNumber = (int)info.GetValue("linenumber", typeof(int));
      brk.Procedure = (string)info.GetValue("procedure", typeof(string));
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      ConnectionStringHelper.ThrowIfNull(info, "info");
      // Base exception data is written first, then the record's fields under keys that the
      // deserialization constructor reads back.
      base.GetObjectData(info, context);
      info.AddValue("message", brk.Message, typeof(string));
      info.AddValue("detailmsg", brk.DetailMessage, typeof(string));
      info.AddValue("errorcode", brk.ErrorCode, typeof(string));
      info.AddValue("severity", (int)brk.Severity, typeof(int));
      info.AddValue("severityMessage", brk.SeverityMessage, typeof(string));
      info.AddValue("hint", brk.Hint, typeof(string));
      info.AddValue("position", brk.Position, typeof(int));
      info.AddValue("callstack", brk.CallStack, typeof(string));
      info.AddValue("filename", brk.FileName, typeof(string));
      info.AddValue("linenumber", brk.LineNumber, typeof(int));
      info.AddValue("procedure", brk.Procedure, typeof(string));
    }

        /// <summary>
        /// Overridden so callers get the record's text rather than the text passed to the base
        /// constructor.
        /// </summary>
        public override string Message
        {
            get
            {
                return brk.GetMessage();
            }
        }
        public ErrorCodes Severity
        {
            get { return brk.GetSeverity(); }
        }

        public string DetailMessage
        {
            get { return brk.GetSeverityMessage(); }
        }

        public string ErrorCode
        {
            get { return brk.GetErrorCode(); }
        }

        public string SeverityMessage
        {
            get { return brk.GetDetailMessage(); }
        }

        public string Hint
        {
            get { return brk.GetHint(); }
        }

        public int Position
        {
            get { return brk.GetPosition(); }
        }

        public string CallStack
        {
            get { return brk.GetCallStack(); }
        }

        public string FileName
        {
            get { return brk.GetFileName(); }
        }

        public int LineNumber
        {
            get { return brk.GetLineNumber(); }
        }

        public string ProcedureName
        {
            get { return brk.GetProcedure(); }
        }

        /// <summary>
        /// Declared with new, so it hides Exception.Source: code that holds this object as an
        /// Exception still sees the base value.
        /// </summary>
        public new string Source
        {
            get { return brk.GetInternalPosition(); }
        }

        public string Origin
        {
            get { return brk.GetInternalQuery(); }
        }

        public string Qualifier
        {
            get { return brk.GetSchemaName(); }
        }

        public string Reason
        {
            get { return brk.GetTableName(); }
        }

        public string Remedy
        {
            get { return brk.GetColumnName(); }
        }

        public string Note
        {
            get { return brk.GetDatatypeName(); }
        }

        public string Tag
        {
            get { return brk.GetConstraintName(); }
        }

        public string Context
        {
            get { return brk.GetErrorSql(); }
        }

        /// <summary>
        /// Returns the live record, not a copy, so any change made through it also changes what
        /// every property above reports.
        /// </summary>
        public PgError ErrorData
        {
            get { return brk; }
        }
    }
}
