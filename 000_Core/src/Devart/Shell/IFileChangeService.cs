using System.IO;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// Watches the files of the open documents and tells when one is changed, deleted or renamed
  /// outside the program.
  /// </summary>
  [Guid("7F8D4649-88F5-46E5-9394-E312617D99C3")]
  public interface IFileChangeService
  {
    bool EnableRaisingEvents { get; set; }

    void AddFile(string fileName);

    void RemoveFile(string fileName);

    /// <summary>Stops (or resumes) reporting changes of a file, while the program itself writes it.</summary>
    void IgnoreFile(string fileName, bool ignore);

    event FileSystemEventHandler FileChanged;

    event FileSystemEventHandler FileDeleted;

    event RenamedEventHandler FileRenamed;
  }
}
