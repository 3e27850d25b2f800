using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// A trigger of the object model, with the table (or view) it fires on.
  /// </summary>
  public abstract class DbTrigger : DbObject
  {
    public string TableName { get; set; }

    /// <summary>The type of the object the trigger is on ("Table", "View").</summary>
    public string TableObjectType { get; set; }
  }
}
