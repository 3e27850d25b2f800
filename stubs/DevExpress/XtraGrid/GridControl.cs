// Stand-in for DevExpress.XtraGrid.GridControl: a control that binds a data source and hands painting,
// mouse and keys to its main view, with a repository of in-place editors.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
  public class ViewRepositoryCollection : List<BaseView>
  {
    private readonly GridControl grid;

    public ViewRepositoryCollection(GridControl grid)
    {
      this.grid = grid;
    }

    public new void Add(BaseView view)
    {
      base.Add(view);
      view.GridControl = grid;
    }

    public new void AddRange(IEnumerable<BaseView> views)
    {
      foreach (BaseView view in views)
        Add(view);
    }
  }

  public class RepositoryItemCollection : List<RepositoryItem>
  {
    /// <summary>Makes, adds and answers the settings item of the editor of that name (ImageComboBoxEdit: RepositoryItemImageComboBox).</summary>
    public RepositoryItem Add(string editorName)
    {
      foreach (Type type in typeof(RepositoryItem).Assembly.GetTypes())
        if (typeof(RepositoryItem).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null
          && (type.Name == "RepositoryItem" + editorName || type.Name + "Edit" == "RepositoryItem" + editorName))
        {
          RepositoryItem item = (RepositoryItem)Activator.CreateInstance(type);
          Add(item);
          return item;
        }
      throw new ArgumentException("No editor is registered under the name " + editorName + ".", "editorName");
    }
  }

  public class EditorContainerRepository
  {
    private readonly RepositoryItemCollection items = new RepositoryItemCollection();

    public RepositoryItemCollection Items
    {
      get { return items; }
    }
  }

  /// <summary>Whether a column sorts and groups by its values or by their display texts.</summary>
  public enum ColumnSortMode
  {
    Default,
    Value,
    DisplayText,
    Custom
  }

  public class GridControl : Control, ISupportInitialize, DevExpress.XtraPrinting.IPrintable
  {
    public event EventHandler DataSourceChanged;

    public const int InvalidRowHandle = int.MinValue;
    public const int NewItemRowHandle = int.MinValue + 1;

    /// <summary>The controller of the grid's tooltips (null: the default one).</summary>
    public DevExpress.Utils.ToolTipController ToolTipController { get; set; }

    /// <summary>Whether the grid or one of its editors has the focus.</summary>
    public bool IsFocused
    {
      get { return ContainsFocus; }
    }
    public const int AutoFilterRowHandle = int.MinValue + 2;

    private readonly ViewRepositoryCollection viewCollection;
    private readonly RepositoryItemCollection repositoryItems = new RepositoryItemCollection();
    private readonly EditorContainerRepository externalRepository = new EditorContainerRepository();
    private BaseView mainView;
    private object dataSource;
    private string dataMember;
    private bool gridDisposing;

    public GridControl()
    {
      viewCollection = new ViewRepositoryCollection(this);
      SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
      TabStop = true;
    }

    protected override Size DefaultSize
    {
      get { return new Size(400, 200); }
    }

    /// <summary>True when the main view shows columns, which the grid prints as a table.</summary>
    public bool IsPrintingAvailable
    {
      get { return mainView is ColumnView; }
    }

    /// <summary>Previews the print of the shown columns and rows (CreateArea) in the framework's print preview.</summary>
    public void ShowPrintPreview()
    {
      using (DevExpress.XtraPrinting.PrintingSystem printingSystem = new DevExpress.XtraPrinting.PrintingSystem())
      {
        DevExpress.XtraPrintingLinks.PrintableComponentLink link = new DevExpress.XtraPrintingLinks.PrintableComponentLink(printingSystem);
        link.Component = this;
        link.CreateDocument();
        link.ShowPreviewDialog();
      }
    }

    /// <summary>Prints the shown columns and rows of the main view, with the text they show.</summary>
    public void CreateArea(string areaName, DevExpress.XtraPrinting.BrickGraphics graph)
    {
      ColumnView view = mainView as ColumnView;
      if (view == null)
        return;
      List<DevExpress.XtraGrid.Columns.GridColumn> columns = view.VisibleColumns;
      List<string> captions = columns.ConvertAll(c => c.GetCaption());
      List<IList<string>> rows = new List<IList<string>>();
      for (int handle = 0; handle < view.RowCount; handle++)
        rows.Add(columns.ConvertAll(c => view.GetRowCellDisplayText(handle, c)));
      DevExpress.XtraPrinting.TablePrinter.Print(graph, captions, rows);
    }

    private DevExpress.XtraGrid.Registrator.InfoCollection availableViews;

    /// <summary>The view kinds this grid shows, each with its paint styles: the grid view's.</summary>
    protected virtual void RegisterAvailableViewsCore(DevExpress.XtraGrid.Registrator.InfoCollection collection)
    {
      RegisterBorders(collection);
      collection.Add(new DevExpress.XtraGrid.Registrator.GridInfoRegistrator());
    }

    /// <summary>The border styles' registrations: the stand-in's views draw their own borders, so none is added.</summary>
    protected void RegisterBorders(DevExpress.XtraGrid.Registrator.InfoCollection collection)
    {
    }

    /// <summary>The view info that the paint style registered for the view's kind (its class or the nearest base class by name) makes.</summary>
    internal DevExpress.XtraGrid.Views.Base.ViewInfo.BaseViewInfo CreateViewInfo(BaseView view)
    {
      if (availableViews == null)
        RegisterAvailableViewsCore(availableViews = new DevExpress.XtraGrid.Registrator.InfoCollection());
      for (Type type = view.GetType(); type != null; type = type.BaseType)
      {
        DevExpress.XtraGrid.Registrator.BaseInfoRegistrator registrator = availableViews[type.Name];
        if (registrator != null)
          return registrator.PaintStyleByLookAndFeel(LookAndFeel, type.Name).CreateViewInfo(view);
      }
      return null;
    }

    public BaseView MainView
    {
      get { return mainView; }
      set
      {
        mainView = value;
        if (value != null)
        {
          if (!viewCollection.Contains(value))
            viewCollection.Add(value);
          value.GridControl = this;
        }
        Invalidate();
      }
    }

    public BaseView DefaultView
    {
      get { return mainView; }
    }

    public BaseView FocusedView
    {
      get { return mainView; }
      set { MainView = value; }
    }

    public ViewRepositoryCollection ViewCollection
    {
      get { return viewCollection; }
    }

    public RepositoryItemCollection RepositoryItems
    {
      get { return repositoryItems; }
    }

    public EditorContainerRepository ExternalRepository
    {
      get { return externalRepository; }
    }

    public object MenuManager { get; set; }

    public bool UseEmbeddedNavigator { get; set; }

    private readonly Control embeddedNavigator = new Control();

    /// <summary>The navigator bar shown under the rows when UseEmbeddedNavigator is set.</summary>
    private DevExpress.LookAndFeel.UserLookAndFeel lookAndFeel;

    /// <summary>The look and feel of the grid (the default one unless UseDefaultLookAndFeel is cleared).</summary>
    public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel
    {
      get { return lookAndFeel ?? (lookAndFeel = new DevExpress.LookAndFeel.UserLookAndFeel(this)); }
    }

    public Control EmbeddedNavigator
    {
      get { return embeddedNavigator; }
    }

    public object DataSource
    {
      get { return dataSource; }
      set
      {
        dataSource = value;
        OnDataSourceChanged();
      }
    }

    public string DataMember
    {
      get { return dataMember; }
      set
      {
        dataMember = value;
        OnDataSourceChanged();
      }
    }

    /// <summary>True while the control is being disposed.</summary>
    public bool GridDisposing
    {
      get { return gridDisposing; }
    }

    private void OnDataSourceChanged()
    {
      DataSourceChanged?.Invoke(this, EventArgs.Empty);
      foreach (BaseView view in viewCollection)
        view.OnDataSourceChanged();
    }

    /// <summary>Lays the views out before the control is shown, so that their columns and rows are there at once.</summary>
    public void ForceInitialize()
    {
      EndInit();
    }

    public void RefreshDataSource()
    {
      OnDataSourceChanged();
    }

    public void BeginInit()
    {
    }

    public void EndInit()
    {
      if (mainView != null)
        mainView.LayoutChanged();
    }

    public void BeginUpdate()
    {
      if (mainView != null)
        mainView.BeginUpdate();
    }

    public void EndUpdate()
    {
      if (mainView != null)
        mainView.EndUpdate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      if (mainView == null)
      {
        e.Graphics.Clear(SystemColors.Window);
        return;
      }
      using (GraphicsCache cache = new GraphicsCache(e))
        mainView.Draw(cache, ClientRectangle);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      if (CanFocus && !ContainsFocus)
        Focus();
      if (mainView != null)
      {
        mainView.OnMouseDown(e);
        mainView.RaiseMouseDown(e);
      }
      base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      if (mainView != null)
      {
        mainView.OnMouseUp(e);
        mainView.RaiseMouseUp(e);
      }
      base.OnMouseUp(e);
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
      if (mainView != null)
        mainView.OnMouseWheel(e);
      base.OnMouseWheel(e);
    }

    /// <summary>Raised when a key is pressed in a view's open cell editor.</summary>
    public event KeyEventHandler EditorKeyDown;

    internal void RaiseEditorKeyDown(object sender, KeyEventArgs e)
    {
      if (EditorKeyDown != null)
        EditorKeyDown(sender, e);
    }

    /// <summary>The view under a point of the control (the main view; null outside the control).</summary>
    public BaseView GetViewAt(Point point)
    {
      return ClientRectangle.Contains(point) ? MainView : null;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      if (mainView != null)
        mainView.OnKeyDown(e);
      base.OnKeyDown(e);
    }

    protected override void OnKeyPress(KeyPressEventArgs e)
    {
      if (mainView != null)
        mainView.RaiseKeyPress(e);
      base.OnKeyPress(e);
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
      if (mainView != null)
        mainView.OnKeyUp(e);
      base.OnKeyUp(e);
    }

    protected override void OnClick(EventArgs e)
    {
      if (mainView != null)
        mainView.OnClick(e);
      base.OnClick(e);
    }

    protected override void OnDoubleClick(EventArgs e)
    {
      if (mainView != null)
        mainView.OnDoubleClick(e);
      base.OnDoubleClick(e);
    }

    protected override bool IsInputKey(Keys keyData)
    {
      switch (keyData & Keys.KeyCode)
      {
        case Keys.Up:
        case Keys.Down:
        case Keys.PageUp:
        case Keys.PageDown:
        case Keys.Home:
        case Keys.End:
          return true;
        case Keys.Tab:
          Views.Grid.GridView gridView = mainView as Views.Grid.GridView;
          if (gridView != null && gridView.OptionsNavigation.UseTabKey && (keyData & (Keys.Control | Keys.Alt)) == 0)
            return true;
          break;
      }
      return base.IsInputKey(keyData);
    }

    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      Views.Grid.GridView gridView = mainView as Views.Grid.GridView;
      if (gridView != null)
        gridView.RaiseGotFocus();
      Invalidate();
    }

    protected override void OnLostFocus(EventArgs e)
    {
      base.OnLostFocus(e);
      Invalidate();
    }

    protected override void Dispose(bool disposing)
    {
      gridDisposing = true;
      if (disposing)
      {
        foreach (BaseView view in viewCollection)
          view.Dispose();
        viewCollection.Clear();
      }
      base.Dispose(disposing);
    }
  }
}
