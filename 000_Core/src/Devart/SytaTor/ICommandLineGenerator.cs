using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// Writes the command line of a task from the names of its switches that are turned on.
  /// </summary>
  public interface ICommandLineGenerator
  {
    string GetCommandLineText(List<string> enabledAttributes);
  }
}
