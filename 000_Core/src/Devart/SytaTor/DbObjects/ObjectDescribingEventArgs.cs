using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>Asked before an object is described; Cancel skips it.</summary>
  public class ObjectDescribingEventArgs : EventArgs
  {
    private readonly IDbObject dbObject;

    public ObjectDescribingEventArgs(IDbObject dbObject)
    {
      this.dbObject = dbObject;
    }

    public IDbObject DbObject
    {
      get { return dbObject; }
    }

    public bool Cancel { get; set; }
  }
}
