// Stand-in for IBM.Data.DB2.DB2Command, DB2Parameter(Collection), DB2Transaction, DB2DataReader,
// DB2CommandBuilder and DB2DataSourceEnumerator (IBM's DB2 client): parameters keep what they
// are given; whatever needs the server refuses, since no connection opens.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace IBM.Data.DB2
{
  public class DB2Parameter : DbParameter
  {
    private DB2Type db2Type = DB2Type.VarChar;
    private DbType dbType = DbType.String;

    public DB2Type DB2Type { get => db2Type; set => db2Type = value; }
    public override DbType DbType { get => dbType; set => dbType = value; }
    public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
    public override bool IsNullable { get; set; }
    public override string ParameterName { get; set; } = string.Empty;
    public new byte Precision { get; set; }
    public new byte Scale { get; set; }
    public override int Size { get; set; }
    public override string SourceColumn { get; set; } = string.Empty;
    public override bool SourceColumnNullMapping { get; set; }
    public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
    public override object Value { get; set; }
    public override void ResetDbType() { dbType = DbType.String; db2Type = DB2Type.VarChar; }
  }

  public class DB2ParameterCollection : DbParameterCollection
  {
    private readonly List<DB2Parameter> items = new List<DB2Parameter>();
    public new DB2Parameter this[int index] => items[index];
    public override int Count => items.Count;
    public override object SyncRoot => items;
    public override int Add(object value) { items.Add((DB2Parameter)value); return items.Count - 1; }
    public override void AddRange(Array values) { foreach (object value in values) Add(value); }
    public override void Clear() => items.Clear();
    public override bool Contains(object value) => items.Contains(value as DB2Parameter);
    public override bool Contains(string value) => IndexOf(value) >= 0;
    public override void CopyTo(Array array, int index) => ((System.Collections.ICollection)items).CopyTo(array, index);
    public override System.Collections.IEnumerator GetEnumerator() => items.GetEnumerator();
    public override int IndexOf(object value) => items.IndexOf(value as DB2Parameter);
    public override int IndexOf(string parameterName) => items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
    public override void Insert(int index, object value) => items.Insert(index, (DB2Parameter)value);
    public override void Remove(object value) => items.Remove(value as DB2Parameter);
    public override void RemoveAt(int index) => items.RemoveAt(index);
    public override void RemoveAt(string parameterName) => items.RemoveAt(IndexOf(parameterName));
    protected override DbParameter GetParameter(int index) => items[index];
    protected override DbParameter GetParameter(string parameterName) => items[IndexOf(parameterName)];
    protected override void SetParameter(int index, DbParameter value) => items[index] = (DB2Parameter)value;
    protected override void SetParameter(string parameterName, DbParameter value) => items[IndexOf(parameterName)] = (DB2Parameter)value;
  }

  public class DB2Command : DbCommand
  {
    private readonly DB2ParameterCollection parameters = new DB2ParameterCollection();

    public DB2Command() { }
    public DB2Command(string commandText, DB2Connection connection) { CommandText = commandText; DbConnection = connection; }

    public override string CommandText { get; set; }
    public override int CommandTimeout { get; set; } = 30;
    public override CommandType CommandType { get; set; } = CommandType.Text;
    public override bool DesignTimeVisible { get; set; }
    public override UpdateRowSource UpdatedRowSource { get; set; }
    protected override DbConnection DbConnection { get; set; }
    protected override DbTransaction DbTransaction { get; set; }
    public new DB2ParameterCollection Parameters => parameters;
    protected override DbParameterCollection DbParameterCollection => parameters;

    private void CheckOpen()
    {
      if (DbConnection == null || DbConnection.State != ConnectionState.Open)
        throw DB2Connection.Closed();
    }

    public override void Cancel() { }
    public override int ExecuteNonQuery() { CheckOpen(); return 0; }
    public override object ExecuteScalar() { CheckOpen(); return null; }
    public System.Xml.XmlReader ExecuteXmlReader() { CheckOpen(); return null; }
    public override void Prepare() => CheckOpen();
    protected override DbParameter CreateDbParameter() => new DB2Parameter();
    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { CheckOpen(); return null; }
  }

  public static class DB2CommandBuilder
  {
    public static void DeriveParameters(DB2Command command)
    {
      if (command.Connection == null || command.Connection.State != ConnectionState.Open)
        throw DB2Connection.Closed();
    }
  }

  public abstract class DB2Transaction : DbTransaction
  {
    public abstract void SetSavepoint(string savepointName);
    public abstract void ReleaseSavepoint(string savepointName);
    public abstract void Rollback(string savepointName);
  }

  /// <summary>Only the client creates readers, from an open connection.</summary>
  public abstract class DB2DataReader : DbDataReader
  {
    public abstract bool CacheData { get; set; }
    public abstract DateTimeOffset GetDateTimeOffset(int ordinal);
    public abstract TimeSpan GetTimeSpan(int ordinal);
    public abstract DB2Type GetDB2Type(int ordinal);
    public abstract object GetDB2Value(int ordinal);
    public abstract IBM.Data.DB2Types.DB2Binary GetDB2Binary(int ordinal);
    public abstract IBM.Data.DB2Types.DB2Blob GetDB2Blob(int ordinal);
    public abstract IBM.Data.DB2Types.DB2Clob GetDB2Clob(int ordinal);
    public abstract IBM.Data.DB2Types.DB2Date GetDB2Date(int ordinal);
    public abstract IBM.Data.DB2Types.DB2Decimal GetDB2Decimal(int ordinal);
    public abstract IBM.Data.DB2Types.DB2DecimalFloat GetDB2DecimalFloat(int ordinal);
    public abstract IBM.Data.DB2Types.DB2Double GetDB2Double(int ordinal);
    public abstract IBM.Data.DB2Types.DB2Int16 GetDB2Int16(int ordinal);
    public abstract IBM.Data.DB2Types.DB2Int32 GetDB2Int32(int ordinal);
    public abstract IBM.Data.DB2Types.DB2Int64 GetDB2Int64(int ordinal);
    public abstract IBM.Data.DB2Types.DB2Real GetDB2Real(int ordinal);
    public abstract IBM.Data.DB2Types.DB2Real370 GetDB2Real370(int ordinal);
    public abstract IBM.Data.DB2Types.DB2RowId GetDB2RowId(int ordinal);
    public abstract IBM.Data.DB2Types.DB2String GetDB2String(int ordinal);
    public abstract IBM.Data.DB2Types.DB2Time GetDB2Time(int ordinal);
    public abstract IBM.Data.DB2Types.DB2TimeStamp GetDB2TimeStamp(int ordinal);
    public abstract IBM.Data.DB2Types.DB2TimeStampOffset GetDB2TimeStampOffset(int ordinal);
    public abstract IBM.Data.DB2Types.DB2Xml GetDB2Xml(int ordinal);
    public abstract IBM.Data.DB2Types.DB2XsrObjectId GetDB2XsrObjectId(int ordinal);
  }

  /// <summary>No discovery of DB2 servers can run here: the table of data sources comes back empty.</summary>
  public sealed class DB2DataSourceEnumerator
  {
    public static readonly DB2DataSourceEnumerator Instance = new DB2DataSourceEnumerator();

    public DataTable GetDataSources() => GetDataSources(null, null, null, null);

    public DataTable GetDataSources(string serverName, string owner, string catalog, string table)
    {
      var sources = new DataTable("DataSources");
      sources.Columns.Add("ServerName", typeof(string));
      sources.Columns.Add("InstanceName", typeof(string));
      sources.Columns.Add("IsClustered", typeof(bool));
      sources.Columns.Add("Version", typeof(string));
      return sources;
    }
  }
}
