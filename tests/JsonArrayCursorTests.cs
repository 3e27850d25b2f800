using System;
using System.Data;
using System.Reflection;
using Devart.Shell;
using Xunit;

namespace Tests
{
  // The JSON array reader of the data providers (106's JsonArrayEnumerator is a copy of it and
  // stays out): 089 Devart.Data.JsonTokenArrayCursor on 080 JsonDataReader walks rows held in
  // memory (080 InformationSchemaQuery answers the SYS_* metadata queries with it) and reads each
  // column from the row's property named as the column.
  public class JsonArrayCursorTests
  {
    static readonly Assembly Studio = typeof(IOptionGroup).Assembly;
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    static IDataRecord Cursor(params string[] rows)
    {
      Type rowType = Studio.GetType("Newtonsoft.Json.Linq.n", true);
      Array tokens = Array.CreateInstance(rowType, rows.Length);
      for (int i = 0; i < rows.Length; i++)
        tokens.SetValue(rowType.GetMethod("a", new[] { typeof(string) }).Invoke(null, new object[] { rows[i] }), i);
      Type columnsType = Studio.GetType("Devart.Data.ColumnInfoCollection", true);
      object columns = Activator.CreateInstance(columnsType, true);
      MethodInfo add = columnsType.GetMethod("AddColumn", All);
      add.Invoke(columns, new object[] { "id", "t", null, DbType.Int32 });
      add.Invoke(columns, new object[] { "name", "t", "title", DbType.String });
      add.Invoke(columns, new object[] { "price", "t", null, DbType.Decimal });
      Type cursorType = Studio.GetType("Devart.Data.JsonTokenArrayCursor", true);
      return (IDataRecord)cursorType.GetConstructors(All)[0].Invoke(new object[] { tokens, columns, 0 });
    }

    static bool Next(IDataRecord cursor)
    {
      return (bool)cursor.GetType().GetMethod("NextResult", All).Invoke(cursor, null);
    }

    [Fact]
    public void RowsOfAJsonArrayAreReadColumnByColumn()
    {
      IDataRecord cursor = Cursor("{\"id\": 7, \"name\": \"Tea\", \"price\": \"2.50\"}", "{\"id\": \"8\", \"name\": {\"a\": [1]}, \"extra\": true}");
      Assert.Equal(3, cursor.FieldCount);
      Assert.Equal("title", cursor.GetName(1));

      Assert.True(Next(cursor));
      Assert.Equal(7, cursor.GetValue(0));
      Assert.Equal("Tea", cursor.GetValue(1));
      Assert.Equal(2.50m, cursor.GetValue(2));

      Assert.True(Next(cursor));
      Assert.Equal(8, cursor.GetInt32(0));
      Assert.Equal("{\"a\":[1]}", cursor.GetString(1));
      Assert.True(cursor.IsDBNull(2));

      Assert.False(Next(cursor));
      Assert.False(Next(Cursor()));
    }

    // Values come as the service sends them: numbers and flags as text, empty text for none.
    [Fact]
    public void TextValuesAreReadAsTheColumnsTypes()
    {
      IDataRecord cursor = Cursor("{\"id\": \"2\", \"name\": \"\", \"price\": \"1.5e2\"}", "{\"id\": \"0\", \"name\": null}", "{\"id\": \"false\", \"name\": []}");
      Assert.True(Next(cursor));
      Assert.True(cursor.GetBoolean(0));
      Assert.True(cursor.IsDBNull(1));
      Assert.Null(cursor.GetString(1));
      Assert.Equal(150m, cursor.GetDecimal(2));
      Assert.True(Next(cursor));
      Assert.False(cursor.GetBoolean(0));
      Assert.True(cursor.IsDBNull(1));
      Assert.True(Next(cursor));
      Assert.False(cursor.GetBoolean(0));
      Assert.Null(cursor.GetString(1));
    }
  }
}
