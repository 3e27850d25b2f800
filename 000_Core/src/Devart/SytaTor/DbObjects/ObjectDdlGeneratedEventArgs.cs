using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// The DDL of one script entry is ready: the object (null for an entry of no object, such as a
  /// USE or delimiter statement), its names, the text, and the exception when it failed.
  /// </summary>
  public class ObjectDdlGeneratedEventArgs : EventArgs
  {
    private readonly IDbObject dbObject;
    private readonly string owner;
    private readonly string objectType;
    private readonly string schema;
    private readonly string name;
    private readonly string ddl;
    private readonly Exception exception;

    public ObjectDdlGeneratedEventArgs(IDbObject dbObject, string owner, string objectType, string schema, string name, string ddl, Exception exception)
    {
      this.dbObject = dbObject;
      this.owner = owner;
      this.objectType = objectType;
      this.schema = schema;
      this.name = name;
      this.ddl = ddl;
      this.exception = exception;
    }

    public IDbObject DbObject
    {
      get { return dbObject; }
    }

    public string Owner
    {
      get { return owner; }
    }

    public string ObjectType
    {
      get { return objectType; }
    }

    public string Schema
    {
      get { return schema; }
    }

    public string Name
    {
      get { return name; }
    }

    public string Ddl
    {
      get { return ddl; }
    }

    public Exception Exception
    {
      get { return exception; }
    }
  }
}
