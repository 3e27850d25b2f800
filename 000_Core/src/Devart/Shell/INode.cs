using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// A node of a hierarchy (database explorer, project, snippets...): the object it stands for,
  /// how it is shown, and what the user may do with it; the hierarchy window drags or copies its data (IHierarchyDropSource).
  /// </summary>
  public interface INode : IHierarchyDropSource
  {
    /// <summary>The object the node stands for.</summary>
    object NodeObject { get; }

    INode ParentNode { get; set; }

    IHierarchy ParentHierarchy { get; }

    /// <summary>A hierarchy shown below this node, or null.</summary>
    IHierarchy NestedHierarchy { get; }

    bool HasNestedHierarchy { get; }

    /// <summary>The object the property browser shows for the node, or null when it shows none.</summary>
    object BrowseObject { get; }

    string Text { get; }

    string DisplayText { get; }

    string EditText { get; set; }

    string ToolTip { get; }

    int IconIndex { get; }

    Image Image { get; }

    int OverlayIndex { get; }

    Font Font { get; }

    bool CanDeleteNode { get; }

    bool CanEditText { get; }

    bool HasReferences { get; }

    bool IsAlwaysLeaf { get; set; }

    bool IsExpanded { get; set; }
    /// <summary>Whether a filter of the hierarchy window applies to the node's children.</summary>
    bool AllowFilterChildren { get; }
    /// <summary>Whether the hierarchy window shows the number of the node's children.</summary>
    bool AllowCountChildren { get; }

    bool ConfirmDeleteNode();

    void OnDelete(bool deleteNodeObject);

    /// <summary>Handles a double click; true when handled.</summary>
    bool OnDoubleClick();
  }
}
