using System;

namespace Devart.Data.Oracle
{
  /// <summary>The options of opening a pluggable database (097's OracleDatabase tests them as flags).</summary>
  [Flags]
  public enum PluggableOpenFlags
  {
    None = 0, Force = 1, Restricted = 2
  }
}
