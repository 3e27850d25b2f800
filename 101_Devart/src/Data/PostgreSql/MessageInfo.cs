/*
 * Carries server error and notice reports as serializable objects, and collects them in order.
 * PgError stores each reported field as given. Its numeric severity is always derived from the
 * severity text by PgSqlUtils.StringToSeverity. GetObjectData and the SerializationInfo
 * constructor must use the same keys and value types, or a stored error cannot be read back.
 * Notice wraps an ArrayList of PgError entries that only this assembly can add to, and others read
 * them by index or enumeration.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Text;
using Devart.Common;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// Serialization goes through ISerializable, so every field is written and read by hand rather
  /// than by reflection.
  /// </summary>
  [Serializable]
  internal sealed class PgError: System.Runtime.Serialization.ISerializable
  {
    internal ErrorCodes Severity;
    internal string Message;
    internal string DetailMessage;
    internal string Hint;
    internal string CallStack;
    internal string FileName;
    internal int LineNumber;
    internal string Procedure;
    internal string InternalPosition;
    internal string InternalQuery;
    internal string ConstraintName;
    internal string ErrorSql;
    internal int Position;
    internal string SeverityMessage;
    internal string ErrorCode;
    internal string DatatypeName;
    internal string ColumnName;
    internal string TableName;
    internal string SchemaName;
    /// <summary>
    /// Every argument is stored unchanged, so absent fields stay null, or zero for position and
    /// line number.
    /// </summary>
    internal PgError(string severity, string sqlState, string message, string detailMessage, string hintMessage, int position, string callstack, string filename, int lineNumber,string procedure, string internalPosition, string internalQuery, string schemaName, string tableName, string columnName,string datatypeName, string constraint, string errorSql)
    {
      Message = message;
      SeverityMessage = severity;
      // This must follow the SeverityMessage assignment, because Severity is parsed from that
      // text.
      Severity = PgSqlUtils.StringToSeverity(SeverityMessage);
      ErrorCode = sqlState;
      DetailMessage = detailMessage;
      Hint = hintMessage;
      Position = position;
      CallStack = callstack;
      FileName = filename;
      LineNumber = lineNumber;
      Procedure = procedure;
      InternalPosition = internalPosition;
      InternalQuery = internalQuery;
      SchemaName = schemaName;
      TableName = tableName;
      ColumnName = columnName;
      DatatypeName = datatypeName;
      ConstraintName = constraint;
      ErrorSql = errorSql;
    }

    /// <summary>
    /// Only message and severity are filled here, and every other field keeps its default of null
    /// or zero.
    /// </summary>
    internal PgError(string severity,string message)
    {
      Message = message;
      SeverityMessage = severity;
      Severity = PgSqlUtils.StringToSeverity(SeverityMessage);
      // ErrorCode gets a fixed value only when the parsed severity equals ErrorCodes.Error. For
      // any other severity it stays null, and ToString then omits it.
      if (Severity == ErrorCodes.Error)
        ErrorCode = "08006";
    }

    /// <summary>
    /// Each key must match one written by GetObjectData. If a key is absent,
    /// SerializationInfo.GetValue throws, so a newly added field breaks reading of data stored
    /// before it existed.
    /// </summary>
    internal PgError(SerializationInfo info,StreamingContext context)
    {
      Message = (string)info.GetValue("message",typeof(string));
      DetailMessage = (string)info.GetValue("detailmsg",typeof(string));
      ErrorCode = (string)info.GetValue("errorcode",typeof(string));
      // Severity is stored as its underlying int and cast back to the enum, which matches how
      // GetObjectData writes it.
      Severity = (ErrorCodes)((int)info.GetValue("severity",typeof(int)));
      SeverityMessage = (string)info.GetValue("severityMessage",typeof(string));
      Hint = (string)info.GetValue("hint",typeof(string));
      Position = (int)info.GetValue("position",typeof(int));
      CallStack = (string)info.GetValue("callstack",typeof(string));
      FileName = (string)info.GetValue("filename",typeof(string));
      LineNumber = (int)info.GetValue("linenumber",typeof(int));
      Procedure = (string)info.GetValue("procedure", typeof(string));
      InternalPosition = (string)info.GetValue("internalPosition", typeof(string));
      InternalQuery = (string)info.GetValue("internalQuery", typeof(string));
      SchemaName = (string)info.GetValue("schemaName", typeof(string));
      TableName = (string)info.GetValue("tableName", typeof(string));
      ColumnName = (string)info.GetValue("columnName", typeof(string));
      DatatypeName = (string)info.GetValue("datatypeName", typeof(string));
      ConstraintName = (string)info.GetValue("constraintName", typeof(string));
      ErrorSql = (string)info.GetValue("errorSql", typeof(string));
    }

    public void GetObjectData(SerializationInfo info,StreamingContext context)
    {
      ConnectionStringHelper.a(info, "info");
      info.AddValue("message",Message,typeof(string));
      info.AddValue("detailmsg",DetailMessage,typeof(string));
      info.AddValue("errorcode",ErrorCode,typeof(string));
      // Written as int so that the reading constructor's (int) unboxing cast succeeds.
      info.AddValue("severity",(int)Severity,typeof(int));
      info.AddValue("severityMessage",SeverityMessage,typeof(string));
      info.AddValue("hint",Hint,typeof(string));
      info.AddValue("position",Position,typeof(int));
      info.AddValue("callstack",CallStack,typeof(string));
      info.AddValue("filename",FileName,typeof(string));
      info.AddValue("linenumber",LineNumber,typeof(int));
      info.AddValue("procedure", Procedure, typeof(string));
      info.AddValue("internalPosition", InternalPosition, typeof(string));
      info.AddValue("internalQuery", InternalQuery, typeof(string));
      info.AddValue("schemaName", SchemaName, typeof(string));
      info.AddValue("tableName", TableName, typeof(string));
      info.AddValue("columnName", ColumnName, typeof(string));
      info.AddValue("datatypeName", DatatypeName, typeof(string));
      info.AddValue("constraintName", ConstraintName, typeof(string));
      info.AddValue("errorSql", ErrorSql, typeof(string));
    }

    public string GetMessage() {return Message;}
    public ErrorCodes GetSeverity() {return Severity;}
    public string GetSeverityMessage() {return SeverityMessage;}
    public string GetErrorCode() {return ErrorCode;}
    public string GetDetailMessage() {return DetailMessage;}
    public string GetHint() {return Hint;}
    public int GetPosition() {return Position;}
    public string GetCallStack() {return CallStack;}
    public string GetFileName() { return FileName; }
    public int GetLineNumber() { return LineNumber; }
    public string GetProcedure() { return Procedure; }
    public string GetInternalPosition() { return InternalPosition; }
    public string GetInternalQuery() { return InternalQuery; }
    public string GetSchemaName() { return SchemaName; }
    public string GetTableName() { return TableName; }
    public string GetColumnName() { return ColumnName; }
    public string GetDatatypeName() { return DatatypeName; }
    public string GetConstraintName() { return ConstraintName; }
    public string GetErrorSql() { return ErrorSql; }

    /// <summary>
    /// Builds "severity: code: message", leaving out any prefix that is null or empty. For example,
    /// severity "ERROR", code "42P01" and message "no table" give "ERROR: 42P01: no table". With
    /// neither prefix set, only the message is returned.
    /// </summary>
    public override string ToString()
    {
      StringBuilder builder = new StringBuilder();
      if (!string.IsNullOrEmpty(GetSeverityMessage()))
        builder.Append(GetSeverityMessage().ToString() + ": ");
      if (GetErrorCode() != null && GetErrorCode().Length > 0)
        builder.Append(GetErrorCode() + ": ");
      builder.Append(GetMessage());
      return builder.ToString();
    }
  }

  /// <summary>
  /// The list keeps PgError entries in the order they were added, and duplicates are kept.
  /// </summary>
  [Serializable]
  internal sealed class Notice: ICollection
  {
    private ArrayList innerList;
    internal Notice()
    {
     innerList = new ArrayList();
    }
    /// <summary>
    /// Only PgError values can enter the list, which is what lets the indexer cast each entry back
    /// without a type check.
    /// </summary>
    internal void Add(PgError value)
    {
      innerList.Add(value);
    }
    public void CopyTo(Array array,int i)
    {
      innerList.CopyTo(array, i);
    }
    /// <summary>
    /// This is a typed form of CopyTo. ArrayList.CopyTo throws if the array is too small to hold
    /// every entry from index i onward.
    /// </summary>
    public void CopyTo2(PgError[] array,int i)
    {
      innerList.CopyTo(array, i);
    }
    public void Clear()
    {
      innerList.Clear();
    }
    public IEnumerator GetEnumerator()
    {
      return innerList.GetEnumerator();
    }
    public int Count { get { return innerList.Count; } }
    /// <summary>
    /// An index outside 0 to Count-1 throws from the underlying ArrayList.
    /// </summary>
    public PgError this[int i] { get { return (PgError)innerList[i]; } }
    /// <summary>
    /// The collection reports itself as unsynchronized and offers itself as the lock object, so
    /// callers that share it across threads must lock on SyncRoot themselves.
    /// </summary>
    bool ICollection.IsSynchronized { get { return false; } }
    object ICollection.SyncRoot { get { return this; } }
  }
}
