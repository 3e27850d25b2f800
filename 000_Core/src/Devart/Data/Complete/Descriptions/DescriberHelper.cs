using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace Devart.Data.Complete.Descriptions
{
  /// <summary>
  /// Lookups of the describers: a model of a collection found by its name, by schema and name, or by schema, owner and
  /// name. The search starts at index and never goes back (rows and models come in the same order); on a match index is
  /// the match's position, else it is left as it was and null is returned (also for no collection).
  /// </summary>
  internal static class DescriberHelper
  {
    public static IDbObjectModel GetModel(IDescribeModelCollection collection, string name, ref int index)
    {
      return Find(collection, ref index, m => m.Name == name);
    }

    public static IDbObjectModel GetModel(IDescribeModelCollection collection, string schemaName, string name, ref int index)
    {
      return Find(collection, ref index, m => m.Name == name && m.Parent != null && m.Parent.Name == schemaName);
    }

    public static IDbObjectModel GetModel(IDescribeModelCollection collection, string schemaName, string objectName, string itemName, ref int index)
    {
      return Find(collection, ref index, m => m.Name == itemName && m.Parent != null && m.Parent.Name == objectName
        && m.Parent.Parent != null && m.Parent.Parent.Name == schemaName);
    }

    /// <summary>A column's value, or the default where it is NULL.</summary>
    public static T GetValueOrDefault<T>(IDataReader reader, string column, T defaultValue)
    {
      int ordinal = reader.GetOrdinal(column);
      return reader.IsDBNull(ordinal) ? defaultValue : (T)Convert.ChangeType(reader.GetValue(ordinal), typeof(T), CultureInfo.InvariantCulture);
    }

    /// <summary>An extended property of a row: its name, value, and the value's type (basetype with its sizes) and collation.</summary>
    public static SqlExtendedPropertyModel ReadExtendedProperty(IDataReader reader, ISchemaObjectNameConverter nameConverter, ILocation location)
    {
      var model = new SqlExtendedPropertyModel(new ObjectModelName(nameConverter), location);
      model.Name = reader.GetString(reader.GetOrdinal("name"));
      model.Value = GetValueOrDefault<object>(reader, "property_value", null);
      model.Collation = GetValueOrDefault<string>(reader, "collation", null);
      string type = GetValueOrDefault<string>(reader, "basetype", null);
      if (type != null)
        model.DataType = new DataTypeReference(type, new[] { "precision", "scale", "maxlength" }
          .Select(c => GetValueOrDefault(reader, c, 0)).Where(size => size > 0).ToList()) { Location = location };
      return model;
    }

    private static IDbObjectModel Find(IDescribeModelCollection collection, ref int index, Predicate<IDbObjectModel> match)
    {
      for (int i = index; collection != null && i < collection.Count; i++)
      {
        IDbObjectModel model = collection.Get(i);
        if (match(model))
        {
          index = i;
          return model;
        }
      }
      return null;
    }
  }
}
