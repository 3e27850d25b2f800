using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraVerticalGrid;

namespace Devart.Shell
{
  /// <summary>
  /// The property grid of the property browser. It tells when the focused property or the
  /// selected objects change, so the description pane can follow; its own toolbar and help pane
  /// stay hidden, as the browser has its own.
  /// </summary>
  internal class PropertyBrowserVGrid : PropertyGridControl
  {
    public PropertyBrowserVGrid()
    {
      ToolbarVisible = false;
      HelpVisible = false;
    }

    /// <summary>Raised when the focused property or the selected objects change.</summary>
    public event EventHandler FocusedPropertyChanged;

    /// <summary>The descriptor of the focused property; null when none is focused.</summary>
    [Browsable(false)]
    public PropertyDescriptor FocusedProperty
    {
      get
      {
        GridItem item = SelectedGridItem;
        return item == null ? null : item.PropertyDescriptor;
      }
    }

    protected override void OnSelectedGridItemChanged(SelectedGridItemChangedEventArgs e)
    {
      base.OnSelectedGridItemChanged(e);
      OnFocusedPropertyChanged();
    }

    protected override void OnSelectedObjectsChanged(EventArgs e)
    {
      base.OnSelectedObjectsChanged(e);
      OnFocusedPropertyChanged();
    }

    protected virtual void OnFocusedPropertyChanged()
    {
      if (FocusedPropertyChanged != null)
        FocusedPropertyChanged(this, EventArgs.Empty);
    }
  }
}
