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

    /// <summary>The box shows how many rows match.</summary>
    public bool ShowCount { get; set; }

    /// <summary>The matched text is marked in the grid's cells.</summary>
    public bool DrawEntrances { get; set; }

    /// <summary>After filtering the first row is focused.</summary>
    public bool NavigateToFirstItemAfterFiltering { get; set; }

    /// <summary>The box's own controls are scaled with the form.</summary>
    public bool ScaleControls { get; set; }

    /// <summary>The form, not the box, tracks which control is active.</summary>
    public bool UseCustomActiveControlTracking { get; set; }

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
      if (NavigateToFirstItemAfterFiltering && view.RowCount > 0)
        view.FocusedRowHandle = 0;
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
      base.OnEnabledChanged(e);
      UpdateFilter();
    }
  }
}
