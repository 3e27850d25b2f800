using System;

namespace Devart.Common
{
  /// <summary>What a script does after a statement: go on, skip the statement, or stop.</summary>
  internal enum ScriptAction
  {
    Continue,
    Skip,
    Stop
  }
}
