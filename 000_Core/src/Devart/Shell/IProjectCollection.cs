using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// The projects open in the shell.
  /// </summary>
  public interface IProjectCollection : IList<IProject>
  {
  }
}
