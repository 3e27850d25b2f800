using System;

namespace Devart.Shell
{
  /// <summary>
  /// The list of recently opened files, shown in the File menu and on the start page.
  /// </summary>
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
