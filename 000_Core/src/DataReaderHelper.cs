using System.Data;
using Devart.Data.Complete.Descriptions;
using Devart.SytaTor;
using Devart.SytaTor.Repository;

/// <summary>
/// 021's readers' row helpers: a column's value (or a default where it is NULL), and the forward lookup of a model
/// by name in the models another reader made (the search goes on from the last match; the queries are ordered).
/// </summary>
internal static class DataReaderHelper
{
  public static T GetValueOrDefault<T>(IDataReader reader, string column, T defaultValue)
  {
    return DescriberHelper.GetValueOrDefault(reader, column, defaultValue);
  }

  public static T lVXxoG2eE3<T>(IDataReader reader, string column, T defaultValue)
  {
    return DescriberHelper.GetValueOrDefault(reader, column, defaultValue);
  }

  public static T GetValue<T>(IDataReader reader, string column)
  {
    return DescriberHelper.GetValueOrDefault(reader, column, default(T));
  }

  public static T GetValue<T>(IDataReader reader, string column, T defaultValue)
  {
    return DescriberHelper.GetValueOrDefault(reader, column, defaultValue);
  }

  public static T GetNullable<T>(IDataReader reader, string column, T defaultValue)
  {
    return DescriberHelper.GetValueOrDefault(reader, column, defaultValue);
  }

  public static T GetColumnValue<T>(IDataReader reader, string column, T defaultValue)
  {
    return DescriberHelper.GetValueOrDefault(reader, column, defaultValue);
  }

  public static IDbObjectModel FindModelByName(IDescribeModelCollection collection, string name, ref int index)
  {
    return DescriberHelper.GetModel(collection, name, ref index);
  }

  /// <summary>An item (an index, a column, a key) of an object under its schema.</summary>
  public static IDbObjectModel FindModel(IDescribeModelCollection collection, string schemaName, string objectName, string name, ref int index)
  {
    return DescriberHelper.GetModel(collection, schemaName, objectName, name, ref index);
  }

  public static IDbObjectModel DysxRIBGK1(IDescribeModelCollection collection, string schemaName, string objectName, string name, ref int index)
  {
    return DescriberHelper.GetModel(collection, schemaName, objectName, name, ref index);
  }

  public static IDbObjectModel ExtractModelFromList(IDescribeModelCollection collection, string name, ref int index)
  {
    return DescriberHelper.GetModel(collection, name, ref index);
  }

  public static IDbObjectModel JmYx7XyI6w(IDescribeModelCollection collection, string name, ref int index)
  {
    return DescriberHelper.GetModel(collection, name, ref index);
  }
}
