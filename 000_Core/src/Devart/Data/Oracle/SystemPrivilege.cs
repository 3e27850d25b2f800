using System;

namespace Devart.Data.Oracle
{
  /// <summary>The queue system privileges that 097's OracleQueue grants and revokes (combined as flags).</summary>
  [Flags]
  public enum SystemPrivilege
  {
    CreateAny = 1, ManageAny = 2
  }
}
