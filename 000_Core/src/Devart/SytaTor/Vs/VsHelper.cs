using Devart.Shell;

namespace Devart.SytaTor.Vs
{
  /// <summary>
  /// The part of 054's VsHelper that no file held: 078's VsDocumentService adds the file it writes for
  /// a new document to the document's project, as the studio's New Item dialog does.
  /// </summary>
  public partial class VsHelper
  {
    /// <summary>
    /// Adds the document's file to the project that holds the document (none outside a project), under
    /// the node the document was made in (<paramref name="isNew"/>: a file written for a new
    /// document) or under its item's folder (a new document saved under another name); a file the
    /// project holds already is not added twice.
    /// </summary>
    public static void AddFileIntoProject(IDocument document, bool isNew)
    {
      IProject project = document.Hierarchy as IProject;
      if (project == null || project.GetItemByMoniker(document.Moniker, true) != null)
        return;

      INode folder = isNew || document.Item == null ? document.Item : document.Item.ParentNode;
      document.Item = project.AddFileItem(folder, document.Moniker, false, isNew, document.ImageId);
    }
  }
}
