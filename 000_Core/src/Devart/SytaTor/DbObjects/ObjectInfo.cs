using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>One entry of a generated script: the object's owner, type, schema and name, and its DDL.</summary>
  public class ObjectInfo : IObjectInfo
  {
    public ObjectInfo(string owner, string objectType, string schema, string name, string ddl)
    {
      Owner = owner;
      ObjectType = objectType;
      Schema = schema;
      Name = name;
      Ddl = ddl;
    }

    public string Owner { get; private set; }

    public string ObjectType { get; private set; }

    public string Schema { get; private set; }

    public string Name { get; private set; }

    public string Ddl { get; set; }
  }
}
