using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// A window that shows hierarchies of nodes: their selection, checks, expansion and editing.
  /// </summary>
  public interface IHierarchyWindow
  {
    NodeCheckMode NodeCheckMode { get; set; }

    bool AllowDefaultAction { get; set; }

    bool MultipleSelect { get; set; }

    IList<INode> SelectedNodes { get; }

    INode GetTopLevelNode(INode node);

    void AddHierarchy(IHierarchy hierarchy);

    void RemoveHierarchy(IHierarchy hierarchy);

    void SetNodeChecked(INode node, CheckState checkState);

    bool IsNodeChecked(INode node);

    void SelectNode(INode node, bool clearCurrent);

    void DeselectNode(INode node);

    bool IsNodeSelected(INode node);

    void ExpandNode(INode node);

    void CollapseNode(INode node);

    bool IsNodeExpanded(INode node);

    void EditNodeText(INode node);

    void DeleteNode(INode node);

    string GetNodePath(INode node);

    event EventHandler<NodeStateChangeEventArgs> NodeStateChanged;

    event EventHandler SelectionChanged;

    event DataObjectCreatedEventHandler DataObjectCreated;
  }
}
