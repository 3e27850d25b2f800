using System;

namespace Devart.SytaTor
{
  public class DbObjectEventArgs : EventArgs
  {
    public DbObjectEventArgs(IDbObject dbObject)
    {
      DbObject = dbObject;
    }

    public IDbObject DbObject { get; private set; }
  }
}
