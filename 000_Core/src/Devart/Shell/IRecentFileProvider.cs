using System;

namespace Devart.Shell
{
  /// <summary>
  /// Something that keeps a list of recent files and tells when it changes.
  /// </summary>
  public interface IRecentFileProvider
  {
    string[] RecentFiles { get; }

    event EventHandler ListChanged;
  }
}
