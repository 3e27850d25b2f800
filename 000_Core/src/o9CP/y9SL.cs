using System;
using System.Data;
using Devart.Data.Complete.Descriptions;
using Devart.SytaTor;
using Devart.SytaTor.Repository;

namespace o9CP
{
  /// <summary>
  /// o9CP's reader helpers: the forward lookup of a model that another reader made (027's DescriberHelper), and a
  /// column's value or its default (a nullable type takes the value of its underlying type).
  /// </summary>
  internal static class y9SL
  {
    public static IDbObjectModel u9Sy(IDescribeModelCollection collection, string name, ref int index)
    {
      return DescriberHelper.GetModel(collection, name, ref index);
    }

    public static T j9Sj<T>(IDataReader reader, string column, T defaultValue)
    {
      int ordinal = reader.GetOrdinal(column);
      if (reader.IsDBNull(ordinal))
        return defaultValue;
      return (T)Convert.ChangeType(reader.GetValue(ordinal), Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), System.Globalization.CultureInfo.InvariantCulture);
    }
  }
}
