using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A filter box under a grid: the grid's view (View) keeps the rows where a column's text contains the typed text,
  /// case ignored; the columns named in ExcludeColumnNames are not searched.
  /// </summary>
  public class FilterGridControl : UserControl
  {
    private readonly TextBox textBox = new TextBox();
    private GridView view;

    public FilterGridControl()
    {
      textBox.Dock = DockStyle.Fill;
      textBox.TextChanged += delegate { UpdateFilter(); };
      Controls.Add(textBox);
      Height = textBox.PreferredHeight;
    }

    public GridView View
    {
      get { return view; }
      set
      {
        view = value;
        UpdateFilter();
      }
    }

    /// <summary>The size of the images in the grid's cells: the box starts where the cells' text does.</summary>
    public Size CellImageSize
    {
      get { return new Size(Padding.Left, Padding.Left); }
      set { Padding = new Padding(value.Width, 0, 0, 0); }
    }

    /// <summary>The columns (field names) whose text the filter does not search.</summary>
    public string[] ExcludeColumnNames { get; set; }

    /// <summary>The typed text.</summary>
    public string FilterText
    {
      get { return textBox.Text; }
      set { textBox.Text = value; }
    }

    /// <summary>Clears the typed text and shows all the view's rows again.</summary>
    public void ResetFilter()
    {
      FilterText = string.Empty;
      UpdateFilter();
    }

    /// <summary>Applies the typed text to the view (no filter while the box is disabled).</summary>
    public void UpdateFilter()
    {
      if (view == null)
        return;
      foreach (GridColumn column in view.Columns)
        column.OptionsFilter.AllowFilter = ExcludeColumnNames == null || Array.IndexOf(ExcludeColumnNames, column.FieldName) < 0;
      view.FindFilterText = Enabled ? textBox.Text : string.Empty;
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
      base.OnEnabledChanged(e);
      UpdateFilter();
    }
  }
}
