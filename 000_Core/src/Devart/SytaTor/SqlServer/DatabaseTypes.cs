using System;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>Which databases of a server a list reads: user, system, snapshot databases, and the schemas in them.</summary>
  [Flags]
  public enum DatabaseTypes
  {
    None = 0,
    User = 1,
    System = 2,
    Snapshot = 4,
    Schema = 8,
    /// <summary>Only the databases that are online.</summary>
    Online = 16,
    UserSchema = User | Schema,
    SystemSchema = System | Schema,
    UserSchemaSystem = User | Schema | System,
    All = User | System | Snapshot | Schema
  }
}
