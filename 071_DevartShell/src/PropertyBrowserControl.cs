/*
 * A user control that shows a vertical property grid above a collapsible description panel, with a
 * three-button toolbar on top. The constructor builds the layout, then replaces the hints with
 * localized strings, assigns images, and registers shared check and color editors as the grid's
 * defaults for bool and Color values. Both view buttons use one click handler, which shows root
 * categories unless the alphabetical button is checked. The description button shows or hides the
 * lower splitter panel together with a one-pixel border line. The selection setters pass objects
 * to the grid and set its service provider to the site of the selected component, or of the first
 * one.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.Shell.Controls;
using Devart.Shell.UI.XtraBars;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Rows;

namespace Devart.Shell
{
  internal class PropertyBrowserControl: UserControl
  {
    private  BorderControl lineSplitBottom;
    private  PropertyBrowserVGrid propertyGrid1;
    private  PropertyBrowserDescription propertyDescription;
    private SplitContainerControl splitter;
    private  DBarManager toolBarManager;
    private  BarDockControl barDockControl;
    private  DBar toolBar;
    private DBarCheckItem btCategorized;
    private DBarCheckItem btAlphabetical;
    private DBarCheckItem btDescription;
    private  RepositoryItemCheckEdit _boolEditor;
    private RepositoryItemColorEdit _colorEditor;
    private System.ComponentModel.IContainer components;

    public PropertyBrowserControl()
    {
      InitializeComponent();
      // This must run after InitializeComponent because it overwrites the hard-coded hints on the
      // buttons created there.
      InitializeStrings();

      btCategorized.ImageIndex = ServiceManager.Images.GetImageIndex(101);
      btAlphabetical.ImageIndex = ServiceManager.Images.GetImageIndex(100);
      btDescription.ImageIndex = ServiceManager.Images.GetImageIndex(102);

      propertyDescription.ShowVerbs = ServiceManager.Features.IsAvailable("PropertyBrowserVerbs");
      // Alphabetical starts pressed to match ShowRootCategories = false in InitializeComponent; it
      // shares GroupIndex 1 with btCategorized.
      btAlphabetical.Down = true;

      // These editors are not added to components, so Dispose releases them explicitly.
      _boolEditor = new RepositoryItemCheckEdit();
      _colorEditor = new RepositoryItemColorEdit();
      _colorEditor.ShowSystemColors = false;
      _colorEditor.PopupResizeMode = ResizeMode.LiveResize;

      propertyGrid1.DefaultEditors.Add(new DefaultEditor(typeof(bool), _boolEditor));
      propertyGrid1.DefaultEditors.Add(new DefaultEditor(typeof(Color), _colorEditor));
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Each field is nulled after disposal, so a second Dispose call skips it.
        if (toolBarManager != null)
        {
          toolBarManager.Dispose();
          toolBarManager = null;
        }

        if (_boolEditor != null)
        {
          _boolEditor.Dispose();
          _boolEditor = null;
        }

        if (_colorEditor != null)
        {
          _colorEditor.Dispose();
          _colorEditor = null;
        }
      }

      base.Dispose(disposing);
    }

    public object SelectedObject
    {
      get { return propertyGrid1.SelectedObject; }
      set
      {
        // The comparison is by reference: assigning the same object again leaves the grid and its
        // service provider untouched.
        if (propertyGrid1.SelectedObject != value)
        {
          propertyGrid1.SelectedObject = value;
          // Objects that are not components, or components without a site, set ServiceProvider to
          // null.
          propertyGrid1.ServiceProvider = (value as IComponent)?.Site;
        }
      }
    }

    public object[] SelectedObjects
    {
      get { return propertyGrid1.SelectedObjects; }
      set
      {
        if (propertyGrid1.SelectedObjects != value)
        {
          propertyGrid1.SelectedObjects = value;

          // A null or empty array keeps the previous ServiceProvider; otherwise only the first
          // object's site is used.
          if (value != null && value.Length != 0)
            propertyGrid1.ServiceProvider = (value[0] as IComponent)?.Site;
        }
      }
    }

    public Color EntityFont
    {
      get { return propertyGrid1.Appearance.ReadOnlyRecordValue.ForeColor; }
      set
      {
        // Read-only values and read-only rows get one color, but the getter reads only the value
        // appearance.
        propertyGrid1.Appearance.ReadOnlyRecordValue.ForeColor = propertyGrid1.Appearance.ReadOnlyRow.ForeColor = value;
      }
    }

    #region Window Initializing

    public BarManager BarManager
    {
      get { return toolBarManager; }
    }

    /// <summary>
    /// Create main objects for the window
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      propertyGrid1 = new PropertyBrowserVGrid();
      propertyDescription = new PropertyBrowserDescription();
      splitter = new SplitContainerControl();
      lineSplitBottom = new BorderControl();
      toolBarManager = new DBarManager(components);
      toolBar = new DBar();
      btCategorized = new DBarCheckItem();
      btAlphabetical = new DBarCheckItem();
      btDescription = new DBarCheckItem();
      barDockControl = new BarDockControl();
      ((System.ComponentModel.ISupportInitialize)propertyGrid1).BeginInit();
      ((System.ComponentModel.ISupportInitialize)splitter).BeginInit();
      splitter.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)toolBarManager).BeginInit();
      this.SuspendLayout();
      // 
      // propertyGrid1
      // 
      propertyGrid1.BorderStyle = BorderStyles.NoBorder;
      propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
      propertyGrid1.Location = new System.Drawing.Point(0, 0);
      propertyGrid1.Name = "propertyGrid1";
      propertyGrid1.OptionsBehavior.ResizeRowHeaders = false;
      propertyGrid1.OptionsBehavior.ResizeRowValues = false;
      propertyGrid1.OptionsView.ShowRootCategories = false;
      propertyGrid1.Size = new System.Drawing.Size(150, 120);
      propertyGrid1.MenuManager = toolBarManager;
      propertyGrid1.TabIndex = 1;
      // 
      // propertyDescription
      // 
      propertyDescription.Dock = System.Windows.Forms.DockStyle.Fill;
      propertyDescription.Location = new System.Drawing.Point(0, 0);
      propertyDescription.Name = "propertyDescription";
      propertyDescription.SetGrid(propertyGrid1);
      propertyDescription.Size = new System.Drawing.Size(0, 0);
      propertyDescription.TabIndex = 3;
      propertyDescription.TabStop = false;
      // 
      // splitter
      // 
      splitter.Dock = System.Windows.Forms.DockStyle.Fill;
      splitter.FixedPanel = SplitFixedPanel.Panel2;
      splitter.Horizontal = false;
      splitter.Location = new System.Drawing.Point(0, 29);
      splitter.Name = "splitter";
      splitter.Panel1.Controls.Add(propertyGrid1);
      splitter.Panel1.Controls.Add(lineSplitBottom);
      splitter.Panel2.Controls.Add(propertyDescription);
      splitter.PanelVisibility = SplitPanelVisibility.Panel1;
      splitter.Size = new System.Drawing.Size(150, 121);
      splitter.TabIndex = 0;
      // 
      // lineSplitBottom
      // 
      lineSplitBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
      lineSplitBottom.Location = new System.Drawing.Point(0, 120);
      lineSplitBottom.Name = "lineSplitBottom";
      lineSplitBottom.Size = new System.Drawing.Size(150, 1);
      lineSplitBottom.TabIndex = 2;
      lineSplitBottom.Visible = false;
      // 
      // toolBarManager
      // 
      toolBarManager.AllowCustomization = false;
      toolBarManager.AllowQuickCustomization = false;
      toolBarManager.AllowShowToolbarsPopup = false;
      toolBarManager.Bars.AddRange(new Bar[] { toolBar });
      toolBarManager.DockControls.Add(barDockControl);
      toolBarManager.Form = this;
      toolBarManager.Items.AddRange(new BarItem[] { btCategorized, btAlphabetical, btDescription });
      toolBarManager.MaxItemId = 6;
      // 
      // toolBar
      // 
      toolBar.BarName = "toolBar";
      toolBar.DockCol = 0;
      toolBar.DockRow = 0;
      toolBar.DockStyle = BarDockStyle.Top;
      toolBar.LinksPersistInfo.AddRange(new LinkPersistInfo[] { new LinkPersistInfo(btCategorized, true), new LinkPersistInfo(btAlphabetical), new LinkPersistInfo(btDescription, true) });
      toolBar.OptionsBar.AllowQuickCustomization = false;
      toolBar.OptionsBar.DisableClose = true;
      toolBar.OptionsBar.DisableCustomization = true;
      toolBar.OptionsBar.DrawDragBorder = false;
      toolBar.OptionsBar.UseWholeRow = true;
      // 
      // btCategorized
      // 
      btCategorized.GroupIndex = 1;
      btCategorized.Hint = "Categorized";
      btCategorized.Id = -2;
      btCategorized.Name = "btCategorized";
      btCategorized.ItemClick += btCategorized_ItemClick;
      // 
      // btAlphabetical
      // 
      btAlphabetical.GroupIndex = 1;
      btAlphabetical.Hint = "Alphabetical";
      btAlphabetical.Id = 4;
      btAlphabetical.Name = "btAlphabetical";
      btAlphabetical.ItemClick += btCategorized_ItemClick;
      // 
      // btDescription
      // 
      btDescription.Hint = "Show Property Description";
      btDescription.Id = -3;
      btDescription.Name = "btDescription";
      btDescription.ItemClick += btDescription_ItemClick;
      // 
      // barDockControl
      // 
      barDockControl.CausesValidation = false;
      barDockControl.Dock = System.Windows.Forms.DockStyle.Top;
      barDockControl.Location = new System.Drawing.Point(0, 0);
      barDockControl.Manager = toolBarManager;
      barDockControl.Size = new System.Drawing.Size(150, 29);
      // 
      // ---
      // 
      Controls.Add(splitter);
      Controls.Add(barDockControl);

      Name = "PropertyBrowserControl";
      ((System.ComponentModel.ISupportInitialize)propertyGrid1).EndInit();
      ((System.ComponentModel.ISupportInitialize)splitter).EndInit();
      splitter.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)toolBarManager).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private void InitializeStrings()
    {
      btCategorized.Hint = ShellRes.PropertyBrowserControl_btCategorized_Hint;
      btAlphabetical.Hint = ShellRes.PropertyBrowserControl_btAlphabetical_Hint;
      btDescription.Hint = ShellRes.PropertyBrowserControl_btDescription_Hint;
    }

    #endregion

    private void btCategorized_ItemClick(object sender, ItemClickEventArgs e)
    {
      // Both view buttons call this handler. Checking Alphabetical hides root categories, and
      // checking Categorized (Alphabetical unchecked) shows them.
      propertyGrid1.OptionsView.ShowRootCategories = !btAlphabetical.Checked;
    }

    private void btDescription_ItemClick(object sender, ItemClickEventArgs e)
    {
      splitter.PanelVisibility = btDescription.Checked ? SplitPanelVisibility.Both : SplitPanelVisibility.Panel1;
      // The bottom border line appears only when the description panel is visible, separating it
      // from the grid.
      lineSplitBottom.Visible = splitter.PanelVisibility == SplitPanelVisibility.Both;
    }
  }
}
