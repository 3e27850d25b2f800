using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>An object has been described, as part of the given group.</summary>
  public class ObjectDescribedEventArgs : EventArgs
  {
    private readonly IDbObject dbObject;
    private readonly string groupName;

    public ObjectDescribedEventArgs(IDbObject dbObject, string groupName)
    {
      this.dbObject = dbObject;
      this.groupName = groupName;
    }

    public IDbObject DbObject
    {
      get { return dbObject; }
    }

    public string GroupName
    {
      get { return groupName; }
    }
  }
}
