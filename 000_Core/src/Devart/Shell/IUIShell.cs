using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Devart.Shell
{
  /// <summary>
  /// The user interface of the shell: opening and saving files, projects and editors, and the
  /// dialogs that choose them.
  /// </summary>
  [Guid("C8CDCDA5-C5F9-4614-8316-A56543D9BE8C")]
  public interface IUIShell
  {
    GUIMode GUIMode { get; }

    bool OpenFile(string filePath, Encoding encoding);

    bool OpenProject(string projectFilePath);

    bool OpenProject(IProject project);

    /// <summary>
    /// Opens the document of the moniker in the view of the editor factory, or activates the
    /// window that already shows it.
    /// </summary>
    IDocumentWindow OpenEditor(string moniker, string viewName, Guid factoryId, Encoding encoding, IHierarchy hierarchy, INode node, bool activate = true);

    bool SaveProject(IProject project, SaveOptions saveOptions);

    bool ShowNewItemDialog(string[] groups, IProject project, INode folder);

    string[] SelectDocumentFilesViaOpenDialog(string initialDirectory, out Encoding encoding, string defaultFileFilter);

    void OpenFilesViaOpenDialog(string initialDirectory, out Encoding encoding, string defaultFileFilter);

    void AddCommandsFilter(ICommandTarget filter);

    void RemoveCommandsFilter(ICommandTarget filter);
  }
}
