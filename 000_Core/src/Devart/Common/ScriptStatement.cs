using System;
using System.Data;

namespace Devart.Common
{
  /// <summary>One statement of a script: its text, where it stands in the script and its kind.</summary>
  internal class ScriptStatement
  {
  }
}
