using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>A trigger of a table or view (a source object: its DDL is its text).</summary>
  public abstract class DbTrigger : DbSourceObject
  {
  }
}
