using System;
using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// An object that a search found, by its names: database, schema, name, type, and the object
  /// that owns it (a column's table), with the provider's name converter that quotes them.
  /// </summary>
  public class DbObjectInfo
  {
    public DbObjectInfo(string database, string schema, string name, string dbType, string ownerObjectName, string ownerObjectType, ISchemaObjectNameConverter nameConverter)
    {
      Database = database;
      Schema = schema;
      Name = name;
      DbType = dbType;
      OwnerObjectName = ownerObjectName;
      OwnerObjectType = ownerObjectType;
      NameConverter = nameConverter;
    }

    public string Database { get; private set; }

    public string Schema { get; private set; }

    public string Name { get; private set; }

    /// <summary>The object's type ("Table", "Column", "Procedure"...).</summary>
    public string DbType { get; private set; }

    public string OwnerObjectName { get; private set; }

    public string OwnerObjectType { get; private set; }

    public ISchemaObjectNameConverter NameConverter { get; private set; }

    /// <summary>The quoted full name: database, schema, owner object and name, those that are given.</summary>
    public string FullName
    {
      get
      {
        List<string> parts = new List<string>();
        foreach (string part in new[] { Database, Schema, OwnerObjectName, Name })
          if (!string.IsNullOrEmpty(part))
            parts.Add(part);
        return NameConverter != null ? NameConverter.Build(parts.ToArray()) : string.Join(".", parts.ToArray());
      }
    }
  }
}
