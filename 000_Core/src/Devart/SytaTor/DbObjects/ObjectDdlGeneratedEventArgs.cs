using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// The DDL generated for one object, or the exception that stopped it.
  /// </summary>
  public class ObjectDdlGeneratedEventArgs : EventArgs
  {
    public ObjectDdlGeneratedEventArgs(IDbObject dbObject, string owner, string objectType, string schema, string name, string ddl, Exception exception)
    {
      DbObject = dbObject;
      Owner = owner;
      ObjectType = objectType;
      Schema = schema;
      Name = name;
      Ddl = ddl;
      Exception = exception;
    }

    public IDbObject DbObject { get; private set; }

    public string Owner { get; private set; }

    public string ObjectType { get; private set; }

    public string Schema { get; private set; }

    public string Name { get; private set; }

    public string Ddl { get; private set; }

    public Exception Exception { get; private set; }
  }
}
