using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// A hierarchy node whose data can be dragged out of the hierarchy.
  /// </summary>
  public interface IHierarchyDropSource
  {
    bool HasDataObject { get; }

    IDataObject CreateDataObject();
  }
}
