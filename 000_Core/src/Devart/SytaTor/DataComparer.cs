using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor.Compare;

namespace Devart.SytaTor
{
  /// <summary>
  /// The data comparison (the provider's IDataComparison, which 001's data compare wizard pages set up): the tables,
  /// and the views with CompareViews, that stand under the same name in the source and the target database are read
  /// row by row through each connection's own commands and paired on the source's primary key (all their common
  /// columns where it has none); each pair is identical or different (in a compared column: blobs only with
  /// CompareBlobs, text without case with IgnoreCase), else the row is only in the source or only in the target.
  /// The script brings the target to the source for the checked kinds: DELETE of rows only in the target, UPDATE of
  /// the columns that differ, INSERT of rows only in the source, written by the target's name rules, with a COMMIT
  /// after every CommitRecordsCount statements (and at the end) when UseCommit is set. DisableKey and the paginal
  /// mode (UsePaginalMode, PageLength) are kept for the pages; nothing here reads them.
  /// </summary>
  public class DataComparer : Comparer, IDataComparison
  {
    private readonly SortedDictionary<string, int[]> results = new SortedDictionary<string, int[]>(StringComparer.OrdinalIgnoreCase);

    public string SourceSchema { get; set; }

    public string TargetSchema { get; set; }

    public bool CompareViews { get; set; }

    public bool CheckIdentical { get; set; }

    public bool CheckDifferent { get; set; }

    public bool CheckOnlyInSource { get; set; }

    public bool CheckOnlyInTarget { get; set; }

    public bool UseCommit { get; set; }

    public int CommitRecordsCount { get; set; }

    public bool DisableKey { get; set; }

    public bool IgnoreCase { get; set; }

    public bool CompareBlobs { get; set; }

    public bool UsePaginalMode { get; set; }

    public int PageLength { get; set; }

    /// <summary>The rows of each object compared, by its name: identical, different, only in source, only in target.</summary>
    public IDictionary<string, int[]> Results
    {
      get { return results; }
    }

    /// <summary>The synchronization script of the last comparison.</summary>
    public string Script { get; private set; }

    /// <summary>Compares the two databases' data and writes the synchronization script.</summary>
    public void Compare()
    {
      results.Clear();
      foreach (IDataConnectionSupport connection in new[] { SourceConnectionSupport, TargetConnectionSupport }.Where(c => !c.IsOpen))
        connection.Open();
      var names = ServiceManager.GetContainer(TargetConnectionSupport.Provider).Resolve<ISchemaObjectNameConverter>();
      var script = new StringWriter();
      int written = 0;
      Action<string> write = statement =>
      {
        script.WriteLine(statement + ";");
        if (UseCommit && CommitRecordsCount > 0 && ++written % CommitRecordsCount == 0)
          script.WriteLine("COMMIT;");
      };
      Dictionary<string, List<string>> sourceObjects = ReadObjects(SourceConnectionSupport, SourceSchema), targetObjects = ReadObjects(TargetConnectionSupport, TargetSchema);
      foreach (KeyValuePair<string, List<string>> source in sourceObjects.Where(o => targetObjects.ContainsKey(o.Key)))
      {
        List<string> target = targetObjects[source.Key];
        results[source.Key] = CompareRows(source.Value, ReadRows(SourceConnectionSupport, SourceSchema, source.Value),
          ReadRows(TargetConnectionSupport, TargetSchema, target), names.Build(names.Validate(target[0], ValidateOptions.Quote), names.Validate(target[1], ValidateOptions.Quote)), names, write);
      }
      if (UseCommit && (CommitRecordsCount > 0 ? written % CommitRecordsCount != 0 : script.GetStringBuilder().Length > 0))
        script.WriteLine("COMMIT;");
      Script = script.ToString();
    }

    /// <summary>
    /// The tables (and views) of the database by the name they are paired under (without the schema where the schema is
    /// the database, as MySQL's are): their schema, name and primary key columns.
    /// </summary>
    private Dictionary<string, List<string>> ReadObjects(IDataConnectionSupport connection, string database)
    {
      var objects = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
      QueryHelper.ExecuteReader(connection, "SELECT table_schema, table_name, table_type FROM information_schema.tables WHERE table_schema = @p0 OR table_catalog = @p0",
        new object[] { database }, reader =>
        {
          while (reader.Read())
            if (reader.GetString(2) == "BASE TABLE" || (CompareViews && reader.GetString(2) == "VIEW"))
              objects[ObjectName(database, reader.GetString(0), reader.GetString(1))] = new List<string> { reader.GetString(0), reader.GetString(1) };
        }, database);
      QueryHelper.ExecuteReader(connection, "SELECT k.table_schema, k.table_name, k.column_name FROM information_schema.table_constraints t JOIN information_schema.key_column_usage k" +
        " ON k.constraint_schema = t.constraint_schema AND k.constraint_name = t.constraint_name AND k.table_schema = t.table_schema AND k.table_name = t.table_name" +
        " WHERE t.constraint_type = @p1 AND (k.table_schema = @p0 OR k.table_catalog = @p0) ORDER BY k.ordinal_position",
        new object[] { database, "PRIMARY KEY" }, reader =>
        {
          List<string> found;
          while (reader.Read())
            if (objects.TryGetValue(ObjectName(database, reader.GetString(0), reader.GetString(1)), out found))
              found.Add(reader.GetString(2));
        }, database);
      return objects;
    }

    private static string ObjectName(string database, string schema, string name)
    {
      return string.Equals(schema, database, StringComparison.OrdinalIgnoreCase) ? name : schema + "." + name;
    }

    /// <summary>The object's rows, read with the connection's own command: its column names, their types, then the rows.</summary>
    private static List<object[]> ReadRows(IDataConnectionSupport connection, string database, List<string> dbObject)
    {
      var names = ServiceManager.GetContainer(connection.Provider).Resolve<ISchemaObjectNameConverter>();
      var rows = new List<object[]>();
      QueryHelper.ExecuteReader(connection, "SELECT * FROM " + names.Build(names.Validate(dbObject[0], ValidateOptions.Quote), names.Validate(dbObject[1], ValidateOptions.Quote)), null, reader =>
      {
        rows.Add(Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray());
        rows.Add(Enumerable.Range(0, reader.FieldCount).Select(reader.GetFieldType).ToArray());
        while (reader.Read())
        {
          var values = new object[reader.FieldCount];
          reader.GetValues(values);
          rows.Add(values);
        }
      }, database);
      return rows;
    }

    /// <summary>Pairs the rows on the key and counts them; writes the statements of the checked kinds.</summary>
    private int[] CompareRows(List<string> dbObject, List<object[]> source, List<object[]> target, string targetName, ISchemaObjectNameConverter names, Action<string> write)
    {
      string[] columns = source[0].Cast<string>().Where(c => target[0].Cast<string>().Contains(c, StringComparer.OrdinalIgnoreCase)).ToArray();
      string[] key = dbObject.Count > 2 ? dbObject.Skip(2).ToArray() : columns;
      string[] compared = columns.Except(key, StringComparer.OrdinalIgnoreCase).Where(c => CompareBlobs || (Type)source[1][Index(source, c)] != typeof(byte[])).ToArray();
      Func<List<object[]>, object[], string> keyOf = (rows, row) => string.Join("\u0001", key.Select(c => Text(row[Index(rows, c)])));
      var targetRows = new Dictionary<string, object[]>(IgnoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
      foreach (object[] row in target.Skip(2))
        targetRows[keyOf(target, row)] = row;
      Func<List<object[]>, object[], string> where = (rows, row) => " WHERE " + string.Join(" AND ", key.Select(c =>
        names.Validate(c, ValidateOptions.Quote) + (row[Index(rows, c)] is DBNull ? " IS NULL" : " = " + Literal(row[Index(rows, c)], names))));
      var counts = new int[4];
      var inserts = new List<string>();
      var updates = new List<string>();
      foreach (object[] row in source.Skip(2))
      {
        object[] other;
        string rowKey = keyOf(source, row);
        if (!targetRows.TryGetValue(rowKey, out other))
        {
          counts[2]++;
          inserts.Add("INSERT INTO " + targetName + " (" + string.Join(", ", columns.Select(c => names.Validate(c, ValidateOptions.Quote))) + ") VALUES (" +
            string.Join(", ", columns.Select(c => Literal(row[Index(source, c)], names))) + ")");
          continue;
        }
        targetRows.Remove(rowKey);
        string[] changed = compared.Where(c => !Same(row[Index(source, c)], other[Index(target, c)])).ToArray();
        counts[changed.Length == 0 ? 0 : 1]++;
        if (changed.Length > 0)
          updates.Add("UPDATE " + targetName + " SET " + string.Join(", ", changed.Select(c => names.Validate(c, ValidateOptions.Quote) + " = " + Literal(row[Index(source, c)], names))) + where(target, other));
      }
      counts[3] = targetRows.Count;
      if (CheckOnlyInTarget)
        foreach (object[] row in targetRows.Values)
          write("DELETE FROM " + targetName + where(target, row));
      if (CheckDifferent)
        updates.ForEach(write);
      if (CheckOnlyInSource)
        inserts.ForEach(write);
      return counts;
    }

    private static int Index(List<object[]> rows, string column)
    {
      return Array.FindIndex(rows[0], c => string.Equals((string)c, column, StringComparison.OrdinalIgnoreCase));
    }

    private bool Same(object source, object target)
    {
      if (source is byte[] || target is byte[])
        return source is byte[] && target is byte[] && ((byte[])source).SequenceEqual((byte[])target);
      if (source is string && target is string)
        return string.Equals((string)source, (string)target, IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
      return Text(source) == Text(target);
    }

    private static string Text(object value)
    {
      if (value is DBNull || value == null)
        return "\0";
      if (value is byte[])
        return BitConverter.ToString((byte[])value);
      if (value is DateTime)
        return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture).TrimEnd('.');
      return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    /// <summary>The value as a literal of the script: NULL, a number, 0x... for bytes, else a string by the name rules.</summary>
    private static string Literal(object value, ISchemaObjectNameConverter names)
    {
      if (value is DBNull || value == null)
        return "NULL";
      if (value is bool)
        return (bool)value ? "1" : "0";
      if (value is byte[])
        return ((byte[])value).Length == 0 ? "''" : "0x" + BitConverter.ToString((byte[])value).Replace("-", string.Empty);
      TypeCode code = Type.GetTypeCode(value.GetType());
      if (code >= TypeCode.SByte && code <= TypeCode.Decimal)
        return Text(value);
      return names.ValidateString(Text(value));
    }
  }
}
