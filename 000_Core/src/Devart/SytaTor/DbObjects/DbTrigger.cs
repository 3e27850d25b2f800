using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// A trigger of the object model, with the table (or view) it fires on (a source object: its DDL is its text).
  /// </summary>
  public abstract class DbTrigger : DbSourceObject
  {
    public string TableName { get; set; }

    /// <summary>The owner (database) of the table the trigger is on.</summary>
    public string TableOwner { get; set; }

    /// <summary>The type of the object the trigger is on ("Table", "View").</summary>
    public string TableObjectType { get; set; }
  }
}
