using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>An object kept under OldId is now kept under NewId (DbObjectManager ids).</summary>
  public class DbObjectRenamedEventArgs : EventArgs
  {
    public DbObjectRenamedEventArgs(object oldId, object newId, IDbObject dbObject)
    {
      OldId = oldId;
      NewId = newId;
      DbObject = dbObject;
    }

    public object OldId { get; private set; }

    public object NewId { get; private set; }

    public IDbObject DbObject { get; private set; }
  }
}
