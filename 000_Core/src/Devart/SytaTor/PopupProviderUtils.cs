using System;

namespace Devart.SytaTor
{
  public static class PopupProviderUtils
  {
    /// <summary>
    /// Whether the explorer can show the object: it belongs to a connection that has a hierarchy,
    /// and it has a path in it.
    /// </summary>
    public static bool CanNavigateToObject(IDbObject dbObject)
    {
      return dbObject != null && dbObject.ConnectionSupport != null && dbObject.ConnectionSupport.Hierarchy != null
        && !string.IsNullOrEmpty(dbObject.GetPath());
    }
  }
}
