using System;

namespace Devart.SytaTor
{
  /// <summary>What a generated script's header tells besides the server and database.</summary>
  [Flags]
  public enum ScriptHeaderExtensions
  {
    None = 0,
    Date = 0x1,
    User = 0x2,
    All = Date | User
  }
}
