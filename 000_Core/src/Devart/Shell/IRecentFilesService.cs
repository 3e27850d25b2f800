using System;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// The list of recently opened files, shown in the File menu and on the start page.
  /// </summary>
  [Guid("9E0B9EC3-58D1-4CF9-BA25-7DF6655E853B")]
  public interface IRecentFilesService
  {
    /// <summary>The files, most recent first.</summary>
    string[] RecentFiles { get; }

    void AddFile(string fileName);

    /// <summary>Opens a recent file in the given view; false when it could not be opened.</summary>
    bool OpenRecentFile(string fileName, string view);

    event EventHandler Changed;
  }
}
