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

  public static T GetValue<T>(IDataReader reader, string column)
  {
    return DescriberHelper.GetValueOrDefault(reader, column, default(T));
  }

  public static IDbObjectModel FindModelByName(IDescribeModelCollection collection, string name, ref int index)
  {
    return DescriberHelper.GetModel(collection, name, ref index);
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
