/*
 * Wraps a DevExpress property grid in a panel with a toolbar at the top and a verbs panel below,
 * which appears only when there are verbs to show. Setting SelectedObject or SelectedObjects
 * passes the selection to the grid and gives the grid the selected component's Site as its service
 * provider. It then calls UpdatePropertyWords to decide whether the verbs panel is shown. Two
 * toolbar check buttons switch root categories on or off, and custom draw handlers color the value
 * and header cells from the grid's ForeColor.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DevExpress.XtraGrid;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Rows;
using Devart.Shell.Controls;
using Devart.Shell.Controls.Theme;
using DevExpress.XtraBars;
using Devart.Shell.Studio.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraBars.Localization;
using DevExpress.XtraEditors;

namespace Devart.Shell.Studio
{
  internal class CustomPropertyGrid : DevExpress.XtraEditors.XtraPanel
  {
    private PropertyGridControl propertyGrid;
    private PropertyVerbsControl propertyVerbsControl;
    private BorderControl lineSplitBottom;
    private DevExpress.XtraEditors.SplitContainerControl splitter;
    private DevExpress.XtraBars.BarManager barManager;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.Bar toolBar;
    private DevExpress.XtraBars.BarCheckItem btCategorized;
    private DevExpress.XtraBars.BarCheckItem btAlphabetical;
    private Devart.Shell.Controls.StyledBarAndDockingController barAndDockingController;
    private RepositoryItemCheckEdit chkEdit;
    private RepositoryItemColorEdit colorEdit;
    /// <summary>
    /// Set to false the first time the verbs panel is shown, so the splitter position is forced
    /// only once and later resizing by the user is kept.
    /// </summary>
    private bool firstShowingPropertyWords = true;


    public CustomPropertyGrid()
    {
      this.InitializeComponent();
      // Runs after InitializeComponent, so the localized hints replace the literal ones set there.
      this.InitializeStrings();

      this.barManager.Images = ServiceManager.Images.ImageList;
      btCategorized.ImageIndex = ServiceManager.Images.GetImageIndex(101);
      btAlphabetical.ImageIndex = ServiceManager.Images.GetImageIndex(100);
      // The grid starts in alphabetical order without root categories, so the Alphabetical button
      // starts pressed to match.
      btAlphabetical.Down = true;

      chkEdit = new RepositoryItemCheckEdit();
      colorEdit = new RepositoryItemColorEdit();

      colorEdit.ShowSystemColors = false;
      colorEdit.PopupResizeMode = DevExpress.XtraEditors.Controls.ResizeMode.LiveResize;

      // With UseDefaultEditorsCollection enabled in InitializeComponent, these entries make every
      // bool property edit with a check box and every Color property edit with the color editor.
      propertyGrid.DefaultEditors.Add(new DefaultEditor(typeof (bool), chkEdit));
      propertyGrid.DefaultEditors.Add(new DefaultEditor(typeof (Color), colorEdit));
    }

    /// <summary>
    /// The setter copies the color to the inner grid, and the custom draw handlers read it from
    /// there, so a new ForeColor recolors both value and header cells.
    /// </summary>
    public override Color ForeColor
    {
      get { return base.ForeColor; }
      set
      {
        base.ForeColor = value;
        propertyGrid.ForeColor = value;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if(disposing)
      {
        // Only the bar manager and the two repository items are disposed here; nulling each one
        // makes a repeated call skip it.
        if (barManager != null) { barManager.Dispose(); barManager = null; }
        if (chkEdit != null) { chkEdit.Dispose(); chkEdit = null; }
        if (colorEdit != null) { colorEdit.Dispose(); colorEdit = null; }
      }
      
      base.Dispose(disposing);
    }

    public object SelectedObject
    {
      get { return this.propertyGrid.SelectedObject; }
      set
      {
        if (this.propertyGrid.SelectedObject != value)
        {
          this.propertyGrid.SelectedObject = value;
          // A component gives the grid its Site as service provider, so editors can reach
          // design-time services; any other object leaves the grid with none.
          propertyGrid.ServiceProvider = value as IComponent != null ? ((IComponent) value).Site : null;
          this.UpdatePropertyWords();
        }
      }
    }

    public object[] SelectedObjects
    {
      get { return this.propertyGrid.SelectedObjects; }
      set
      {
        // The comparison is by reference, so a new array holding the same items still counts as a
        // change.
        if (this.propertyGrid.SelectedObjects != value)
        {
          this.propertyGrid.SelectedObjects = value;
          // With an empty or null array the service provider is cleared.
          if (value != null && value.Length != 0)
            propertyGrid.ServiceProvider = value[0] as IComponent != null ? ((IComponent) value[0]).Site : null;
          else
            propertyGrid.ServiceProvider = null;
          this.UpdatePropertyWords();
        }
      }
    }

    private void UpdatePropertyWords()
    {
      // The verbs panel is shown only when PopulateVerbs returns true; otherwise the grid panel
      // fills the whole control.
      if (this.propertyVerbsControl.PopulateVerbs())
        this.splitter.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Both;
      else
        this.splitter.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel1;

      if ((this.splitter.PanelVisibility == DevExpress.XtraEditors.SplitPanelVisibility.Both) &&
        this.firstShowingPropertyWords)
      {
        this.splitter.SplitterPosition = 60;
        this.firstShowingPropertyWords = false;
      }

      // The one-pixel line at the bottom of the grid panel separates it from the verbs panel, so
      // it is visible only while both panels are.
      this.lineSplitBottom.Visible = this.splitter.PanelVisibility == DevExpress.XtraEditors.SplitPanelVisibility.Both;
    }

    public DevExpress.XtraBars.Bar Toolbar
    {
      get { return this.toolBar; }
    }

    #region Component Designer generated code

    /// <summary>
    /// Builds the control tree: the splitter fills this panel, with the grid and its bottom line in
    /// Panel1 and the verbs control in the fixed Panel2. The bar manager docks its single toolbar
    /// at the top.
    /// </summary>
    private void InitializeComponent()
    {
      this.propertyGrid = new PropertyGridControl();
      this.propertyVerbsControl = new PropertyVerbsControl();
      this.splitter = new DevExpress.XtraEditors.SplitContainerControl();
      this.lineSplitBottom = new BorderControl();

      this.barManager = new DevExpress.XtraBars.BarManager();
      this.toolBar = new DevExpress.XtraBars.Bar();
      this.barAndDockingController = new StyledBarAndDockingController();
      this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
      this.btCategorized = new DevExpress.XtraBars.BarCheckItem();
      this.btAlphabetical = new DevExpress.XtraBars.BarCheckItem();
      ((System.ComponentModel.ISupportInitialize) (this.barManager)).BeginInit();
      ((System.ComponentModel.ISupportInitialize) (this.barAndDockingController)).BeginInit();

      this.SuspendLayout();
      // 
      // splitter
      // 
      this.splitter.Name = "splitter";
      this.splitter.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitter.Horizontal = false;
      this.splitter.Panel1.Controls.Add(this.propertyGrid);
      this.splitter.Panel1.Controls.Add(this.lineSplitBottom);
      this.splitter.Panel2.Controls.Add(this.propertyVerbsControl);
      this.splitter.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.Panel2;
      this.splitter.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel1;
      this.lineSplitBottom.Name = "lineSplitBottom";
      this.lineSplitBottom.Height = 1;
      this.lineSplitBottom.Dock = DockStyle.Bottom;
      this.lineSplitBottom.Visible = false;

      // 
      // barManager
      // 
      this.barManager.AllowCustomization = false;
      this.barManager.AllowQuickCustomization = false;
      this.barManager.AllowShowToolbarsPopup = false;
      this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] 
        { 
          this.toolBar});
      this.barManager.Controller = this.barAndDockingController;
      this.barManager.DockControls.Add(this.barDockControlTop);
      this.barManager.Form = this;
      this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] 
        { 
          this.btCategorized,
          this.btAlphabetical});
      this.barManager.MaxItemId = 6;
      this.barManager.MenuAnimationType = DevExpress.XtraBars.AnimationType.Fade;
      // 
      // toolBar
      // 
      this.toolBar.BarName = "toolBar";
      this.toolBar.DockCol = 0;
      this.toolBar.DockRow = 0;
      this.toolBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
      this.toolBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] 
          {
            new DevExpress.XtraBars.LinkPersistInfo(this.btCategorized, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btAlphabetical)});
      this.toolBar.OptionsBar.AllowQuickCustomization = false;
      this.toolBar.OptionsBar.DisableClose = true;
      this.toolBar.OptionsBar.DisableCustomization = true;
      this.toolBar.OptionsBar.DrawDragBorder = false;
      this.toolBar.OptionsBar.UseWholeRow = true;
      // 
      // btCategorized
      // 
      this.btCategorized.GroupIndex = 1;
      this.btCategorized.Id = -2;
      this.btCategorized.Name = "btCategorized";
      this.btCategorized.Manager = this.barManager;
      this.btCategorized.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
      this.btCategorized.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Standard;
      this.btCategorized.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(SortButton_ItemClick);
      this.btCategorized.Hint = "Categorized";
      // 
      // btAlphabetical
      // 
      this.btAlphabetical.GroupIndex = 1;
      this.btAlphabetical.Id = 4;
      this.btAlphabetical.Name = "btAlphabetical";
      this.btAlphabetical.Manager = this.barManager;
      this.btAlphabetical.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Default;
      this.btAlphabetical.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Standard;
      this.btAlphabetical.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(SortButton_ItemClick);
      this.btAlphabetical.Hint = "Alphabetical";

      // 
      // propertyGrid
      // 
      this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
      this.propertyGrid.Name = "propertyGrid1";
      this.propertyGrid.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.propertyGrid.OptionsView.ShowRootCategories = false;
      this.propertyGrid.OptionsBehavior.ResizeHeaderPanel = true;
      this.propertyGrid.OptionsBehavior.ResizeRowHeaders = false;
      this.propertyGrid.OptionsBehavior.ResizeRowValues = false;
      this.propertyGrid.AutoGenerateRows = true;
      this.propertyGrid.OptionsBehavior.PropertySort = DevExpress.XtraVerticalGrid.PropertySort.Alphabetical;
      this.propertyGrid.OptionsBehavior.UseDefaultEditorsCollection = true;
      
      this.propertyGrid.CustomDrawRowHeaderCell +=
        new CustomDrawRowHeaderCellEventHandler(propertyGrid_CustomDrawRowHeaderCell);
      this.propertyGrid.CustomDrawRowValueCell +=
        new CustomDrawRowValueCellEventHandler(propertyGrid_CustomDrawRowValueCell);
      this.propertyGrid.TabIndex = 1;
      // 
      // propertyVerbsControl
      // 
      this.propertyVerbsControl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.propertyVerbsControl.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.propertyVerbsControl.Name = "propertyVerbsControl";
      this.propertyVerbsControl.Size = new System.Drawing.Size(527, 71);
      this.propertyVerbsControl.TabIndex = 3;
      propertyVerbsControl.TabStop = false;
      this.propertyVerbsControl.PropertyGridControl = this.propertyGrid;
      // 
      // CustomPropertyGrid
      // 

      this.Controls.Add(splitter);
      this.Name = "CustomPropertyGrid";
      ((System.ComponentModel.ISupportInitialize) (this.barManager)).EndInit();
      ((System.ComponentModel.ISupportInitialize) (this.barAndDockingController)).EndInit();
      
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private void InitializeStrings()
    {
      btCategorized.Hint = ShellRes.CustomPropertyGrid_btCategorized_Hint;
      btAlphabetical.Hint = ShellRes.CustomPropertyGrid_btAlphabetical_Hint;
    }

    #endregion
    
    private void SortButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
      // Both buttons share GroupIndex 1, and only the root category display changes; PropertySort
      // stays Alphabetical, so categories appear whenever Alphabetical is not checked.
      propertyGrid.OptionsView.ShowRootCategories = !btAlphabetical.Checked;
    }

    #region UI

    private void propertyGrid_CustomDrawRowValueCell(object sender, CustomDrawRowValueCellEventArgs e)
    {
      e.Appearance.ForeColor = propertyGrid.ForeColor;
    }

    private void propertyGrid_CustomDrawRowHeaderCell(object sender, CustomDrawRowHeaderCellEventArgs e)
    {
      // Header text uses the same color at alpha 200 of 255, so it is drawn slightly fainter than
      // the values.
      e.Appearance.ForeColor = Color.FromArgb(200, propertyGrid.ForeColor);
    }

    #endregion
  }
}
