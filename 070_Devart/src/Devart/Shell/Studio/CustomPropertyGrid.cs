/*
 * Hosts a property grid with a Categorized/Alphabetical toolbar above it and, in the lower half of
 * a vertical split, a verbs control bound to the same grid. Callers set SelectedObject or
 * SelectedObjects. Each change also hands the selected component's Site to the grid as its service
 * provider, then re-runs the verbs control's Init, whose result decides whether the lower panel is
 * shown. A colour set through ForeColor is passed to the grid, and the custom-draw handlers read
 * it back from there to colour value and header cells.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Rows;
using DevExpress.XtraVerticalGrid.Localization;
using DevExpress.XtraVerticalGrid.Events;
using Devart.Shell.ToolWindows;
using Devart.Shell.Controls;
using Devart.Shell.UI;

namespace Devart.Shell.Studio
{
	internal class CustomPropertyGrid : DevExpress.XtraEditors.XtraPanel
	{
		// Fields
		private DevExpress.XtraVerticalGrid.PropertyGridControl _propertyGrid;
        private PropertyVerbsControl _propertyVerbsControl;
        private Devart.Shell.Controls.BorderControl lineSplitBottom;
        private DevExpress.XtraEditors.SplitContainerControl splitter;
        /// <summary>
        /// Lets SetPropertyVerbsControl apply the default splitter position only the first time the
        /// verbs panel appears, so later resizing by the user is kept.
        /// </summary>
        private bool	firstTime = true;
		private DevExpress.XtraBars.BarManager barManager;
		private DevExpress.XtraBars.BarDockControl barDockControl4;
		private Devart.Shell.Controls.StyledBarAndDockingController styledBarAndDockingController;
		private DevExpress.XtraBars.Bar toolBar;
		private DevExpress.XtraBars.BarCheckItem btCategorized;
		private DevExpress.XtraBars.BarCheckItem btAlphabetical;
		private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
		private DevExpress.XtraEditors.Repository.RepositoryItemColorEdit repositoryItemColorEdit1;

        // Methods
        public CustomPropertyGrid()
		{
			InitializeComponent();
			// Runs after InitializeComponent because it overwrites the fixed hints set there with
			// the localized resource strings.
			InitComponent();

			// Toolbar icons are taken from the shared image list; the buttons only store indices
			// into it.
			barManager.Images = ServiceManager.Images.ImageList;
			btCategorized.ImageIndex = ServiceManager.Images.GetImageIndex(101);
			btAlphabetical.ImageIndex = ServiceManager.Images.GetImageIndex(100);
			// Pressing Alphabetical at start matches the grid's initial Alphabetical sort and
			// hidden root categories set in InitializeComponent.
			btAlphabetical.Down = true;

			this.repositoryItemCheckEdit1 = new RepositoryItemCheckEdit();
			this.repositoryItemColorEdit1 = new RepositoryItemColorEdit();
			this.repositoryItemColorEdit1.ShowSystemColors = false;
			this.repositoryItemColorEdit1.PopupResizeMode = DevExpress.XtraEditors.Controls.ResizeMode.LiveResize;
			// Through the grid's default-editor collection, every bool property gets a check box
			// and every Color property a color picker without system colours.
			_propertyGrid.DefaultEditors.Add(new DefaultEditor(typeof(bool), repositoryItemCheckEdit1));
			_propertyGrid.DefaultEditors.Add(new DefaultEditor(typeof(Color), repositoryItemColorEdit1));
		}

		// Properties
		public override Color ForeColor
		{
			get { return base.ForeColor; }
			set
			{
				base.ForeColor = value;
				// The grid keeps its own copy of the colour because the draw handlers read
				// _propertyGrid.ForeColor, not the panel's.
				_propertyGrid.ForeColor = value;
			}
		}

		// Methods
		protected override void Dispose(bool disposing)
		{
			// The repository items are created in the constructor rather than in
			// InitializeComponent, so they are disposed here along with the bar manager; nulling
			// each field makes a repeated Dispose skip it.
			if (disposing)
			{
				if (barManager != null)
				{
					barManager.Dispose();
					barManager = null;
				}
				if (repositoryItemCheckEdit1 != null)
				{
					repositoryItemCheckEdit1.Dispose();
					repositoryItemCheckEdit1 = null;
				}
				if (repositoryItemColorEdit1 != null)
				{
					repositoryItemColorEdit1.Dispose();
					repositoryItemColorEdit1 = null;
				}
			}
			base.Dispose(disposing);
		}

		public object SelectedObject
		{
			get { return this._propertyGrid.SelectedObject; }
			set
			{
				// Reassigning the same object does nothing, so the grid keeps its state and the
				// verbs panel is not re-evaluated.
				if (_propertyGrid.SelectedObject != value)
				{
					_propertyGrid.SelectedObject = value;
					System.ComponentModel.IComponent comp = value as System.ComponentModel.IComponent;
	                // Only components have a Site; any other object, or null, leaves the grid with
	                // no service provider.
	                _propertyGrid.ServiceProvider = comp == null ? null : comp.Site;
	                SetPropertyVerbsControl();
				}
			}
		}

		public object[] SelectedObjects
		{
			get { return _propertyGrid.SelectedObjects; }
			set
			{
				if (_propertyGrid.SelectedObjects != value)
				{
					_propertyGrid.SelectedObjects = value;
					// With several objects, the first one's Site supplies the service provider; a
					// null or empty array clears it.
					if (value != null && value.Length > 0)
					{
						System.ComponentModel.IComponent comp = value[0] as System.ComponentModel.IComponent;
						_propertyGrid.ServiceProvider = comp == null ? null : comp.Site;
					}
					else
					{
						_propertyGrid.ServiceProvider = null;
					}
					SetPropertyVerbsControl();
				}
			}
		}

        private void SetPropertyVerbsControl()
        {
            // Panel2 with the verbs is shown only when Init reports something to display;
            // otherwise the grid fills the whole split.
            this.splitter.PanelVisibility = this._propertyVerbsControl.Init() ? SplitPanelVisibility.Both : SplitPanelVisibility.Panel1;
            if (this.splitter.PanelVisibility == SplitPanelVisibility.Both && firstTime)
            {
                this.splitter.SplitterPosition = 60;
                firstTime = false;
            }

            // The one-pixel line under the grid separates it from the verbs panel, so it is
            // visible only while both panels are shown.
            lineSplitBottom.Visible = this.splitter.PanelVisibility == SplitPanelVisibility.Both;
        }

		public DevExpress.XtraBars.Bar Toolbar
		{
			get { return toolBar; }
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._propertyGrid = new DevExpress.XtraVerticalGrid.PropertyGridControl();
			this._propertyVerbsControl = new PropertyVerbsControl();
			this.splitter = new DevExpress.XtraEditors.SplitContainerControl();
			this.lineSplitBottom = new BorderControl();
			this.barManager = new DevExpress.XtraBars.BarManager();
			this.toolBar = new DevExpress.XtraBars.Bar();
			this.styledBarAndDockingController = new StyledBarAndDockingController();
			this.barDockControl4 = new DevExpress.XtraBars.BarDockControl();
			this.btCategorized = new DevExpress.XtraBars.BarCheckItem();
			this.btAlphabetical = new DevExpress.XtraBars.BarCheckItem();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.styledBarAndDockingController)).BeginInit();
			this.SuspendLayout();
			// 
			// splitter
			// 
			this.splitter.Name = "splitter";
			this.splitter.Dock = DockStyle.Fill;
			this.splitter.Horizontal = false;
			this.splitter.Panel1.Controls.Add(this._propertyGrid);
			this.splitter.Panel1.Controls.Add(this.lineSplitBottom);
			this.splitter.Panel2.Controls.Add(this._propertyVerbsControl);
			this.splitter.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.Panel2;
			this.splitter.PanelVisibility = SplitPanelVisibility.Panel1;
			// 
			// lineSplitBottom
			// 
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
			this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
																			this.toolBar});
			this.barManager.Controller = this.styledBarAndDockingController;
			this.barManager.DockControls.Add(this.barDockControl4);
			this.barManager.Form = this;
			this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
																				 this.btCategorized,
																				 this.btAlphabetical});
			this.barManager.MaxItemId = 6;
			this.barManager.MenuAnimationType = DevExpress.XtraBars.AnimationType.System;
			// 
			// toolBar
			// 
			this.toolBar.BarName = "toolBar";
			this.toolBar.DockCol = 0;
			this.toolBar.DockRow = 0;
			this.toolBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.toolBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
																								  new DevExpress.XtraBars.LinkPersistInfo(this.btCategorized, true),
																								  new DevExpress.XtraBars.LinkPersistInfo(this.btAlphabetical, false)});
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
			this.btCategorized.ButtonStyle = BarButtonStyle.Check;
			this.btCategorized.PaintStyle = BarItemPaintStyle.Standard;
			this.btCategorized.ItemClick += new ItemClickEventHandler(this.TBButtonClick);
			this.btCategorized.Hint = "Categorized";
			//
			// btAlphabetical
			// 
			this.btAlphabetical.GroupIndex = 1;
			this.btAlphabetical.Id = 4;
			this.btAlphabetical.Name = "btAlphabetical";
			this.btAlphabetical.Manager = this.barManager;
			this.btAlphabetical.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Default;
			this.btAlphabetical.PaintStyle = BarItemPaintStyle.Standard;
			this.btAlphabetical.ItemClick += new ItemClickEventHandler(this.TBButtonClick);
			this.btAlphabetical.Hint = "Alphabetical";
			// 
			// _propertyGrid
			// 
			this._propertyGrid.Dock = DockStyle.Fill;
			this._propertyGrid.Name = "propertyGrid1";
			this._propertyGrid.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this._propertyGrid.OptionsView.ShowRootCategories = false;
			this._propertyGrid.OptionsBehavior.ResizeHeaderPanel = true;
			this._propertyGrid.OptionsBehavior.ResizeRowHeaders = false;
			this._propertyGrid.OptionsBehavior.ResizeRowValues = false;
			this._propertyGrid.AutoGenerateRows = true;
			this._propertyGrid.OptionsBehavior.PropertySort = DevExpress.XtraVerticalGrid.PropertySort.Alphabetical;
			this._propertyGrid.OptionsBehavior.UseDefaultEditorsCollection = true;
			this._propertyGrid.CustomDrawRowHeaderCell += new DevExpress.XtraVerticalGrid.Events.CustomDrawRowHeaderCellEventHandler(this.OnCustomDrawRowHeaderCell);
			this._propertyGrid.CustomDrawRowValueCell += new DevExpress.XtraVerticalGrid.Events.CustomDrawRowValueCellEventHandler(this.OnCustomDrawRowValueCell);
			this._propertyGrid.TabIndex = 1;
			// 
			// _propertyVerbsControl
			// 
			this._propertyVerbsControl.Dock = DockStyle.Fill;
			this._propertyVerbsControl.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this._propertyVerbsControl.Name = "propertyVerbsControl";
			this._propertyVerbsControl.Size = new Size(527, 71);
			this._propertyVerbsControl.TabIndex = 3;
			this._propertyVerbsControl.TabStop = false;
			this._propertyVerbsControl.SetPropertyGridControl(this._propertyGrid);
			// 
			// CustomPropertyGrid
			// 
			this.Name = "CustomPropertyGrid";
			this.Controls.Add(this.splitter);
			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.styledBarAndDockingController)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void InitComponent()
		{
			this.btCategorized.Hint = ShellRes.CustomPropertyGrid_btCategorized_Hint;
			this.btAlphabetical.Hint = ShellRes.CustomPropertyGrid_btAlphabetical_Hint;
		}

		private void TBButtonClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// Both buttons share GroupIndex 1, so after a click exactly one is checked; categories
			// are shown whenever Alphabetical is not checked.
			_propertyGrid.OptionsView.ShowRootCategories = !btAlphabetical.Checked;
		}

		private void OnCustomDrawRowValueCell(object sender, CustomDrawRowValueCellEventArgs e)
		{
			e.Appearance.ForeColor = _propertyGrid.ForeColor;
		}

		private void OnCustomDrawRowHeaderCell(object sender, CustomDrawRowHeaderCellEventArgs e)
		{
			// Alpha 200 of 255 draws headers slightly faded against the value cells, which use the
			// full grid colour.
			e.Appearance.ForeColor = Color.FromArgb(200, _propertyGrid.ForeColor);
		}
	}
}
