/*
 * Event arguments that carry the current completion item, an item point, a mouse point and an
 * insert mode, with an optionally attached ColumnPicker.
 */
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;

namespace FoDi
{
  internal class ColumnsPickerEventArgs : ZalbeLiaEventArgs
  {
    ICompletionItem _currentItem;
    Point _itemPosition;
    Point _mousePosition;
    InsertItemMode _mode;

    public ColumnsPickerEventArgs(string message, ICompletionItem currentItem, Point itemPosition, Point mousePosition, InsertItemMode mode) 
      : base(message)
    {
      _currentItem = currentItem;
      _itemPosition = itemPosition;
      _mousePosition = mousePosition;
      _mode = mode;
    }

    public ICompletionItem GetCompletionItem()
    {
      return _currentItem;
    }

    public ColumnPicker ColumnPicker { get; set; }

    /// <summary>
    /// The picker panel counts as visible only when a picker is attached and holds at least one
    /// column. An attached picker with no columns reports false.
    /// </summary>
    public bool PickerPanelVisible
    {
      get
      {
        return ColumnPicker != null && ColumnPicker.HasColumnInfos();
      }
    }

    public Point GetItemPosition()
    {
      return _itemPosition;
    }

    public Point GetMousePosition()
    {
      return _mousePosition;
    }

    public InsertItemMode GetInsertItemMode()
    {
      return _mode;
    }
  }
}
