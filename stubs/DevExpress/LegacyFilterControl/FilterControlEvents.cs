// Stand-in for the legacy filter control's event arguments: a change of the filter, a menu about to show, a value
// editor shown or disposed.
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;

namespace DevExpress.LegacyFiltering
{
  public class FilterChangedEventArgs : EventArgs
  {
    public FilterChangedEventArgs(FilterChangedAction action, Node node)
    {
      Action = action;
      CurrentNode = node;
    }

    public FilterChangedAction Action { get; private set; }

    public Node CurrentNode { get; private set; }
  }

  public class ShowFilterControlMenuEventArgs : EventArgs
  {
    public ShowFilterControlMenuEventArgs(FilterControlMenuType menuType, DXPopupMenu menu, Node focusedNode, Point point)
    {
      MenuType = menuType;
      Menu = menu;
      FocusedNode = focusedNode;
      Point = point;
    }

    public FilterControlMenuType MenuType { get; private set; }

    public DXPopupMenu Menu { get; private set; }

    public Node FocusedNode { get; private set; }

    public Point Point { get; set; }

    public bool ShowMenu { get; set; } = true;
  }

  public class ValueEditorEventArgs : EventArgs
  {
    public ValueEditorEventArgs(BaseEdit editor) { Editor = editor; }

    public BaseEdit Editor { get; private set; }
  }

  public class ShowValueEditorEventArgs : ValueEditorEventArgs
  {
    public ShowValueEditorEventArgs(BaseEdit editor, Node node) : base(editor) { CurrentNode = node; }

    public Node CurrentNode { get; private set; }

    public bool Cancel { get; set; }
  }
}
