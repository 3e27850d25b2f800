/*
 * A dockable tool window that lists test results in a grid with a check box, status icon, test
 * name, class name and error message for each row. It does not run tests itself: toolbar buttons,
 * the popup menu, Ctrl+R and double clicks only raise events (RunChecked, RunAll, RunSelected,
 * Stop, OpenTest, CheckedChanged, SelectionChanged) for a subscriber to act on. The constructor
 * builds the controls, fills the status editor, hands itself and a new TestResultsModel to a
 * TestResultsPresenter, and then binds the grid to whatever DataSource holds at that point. From
 * then on the model's PropertyChanged notifications drive the progress bar, the footer summary and
 * the enabled state of the buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

using Devart.Shell.Controls;
using Devart.Shell;
using Devart.SytaTor.TestSupport.SqlServer.UI.Models;
using TestResults.Presentation;
using Devart.SytaTor.Utils;
using Devart.SytaTor.SqlServer;
using TestStatusMapping;


namespace Devart.SytaTor.TestSupport.SqlServer.UI.Views
{
  [ComVisible(true)]
  public class TestResultsView : ToolWindowControl, ITestView<TestResultsModel>
  {
    /// <summary>
    /// The bound model. Its PropertyChanged handler keeps the toolbar, progress bar and footer in
    /// step with a test run, so assign it only through DataSource, which moves the subscription
    /// along with it.
    /// </summary>
    private TestResultsModel dataSource;
    #region Events

    public event EventHandler Stop;
    public event EventHandler RunAll;
    public event EventHandler RunSelected;
    public event EventHandler RunChecked;
    /// <summary>
    /// Carries the row object for the focused row (button or menu) or for the double-clicked row.
    /// </summary>
    public event EventHandler<EventArgs<TestViewModel>> OpenTest;
    public event EventHandler<EventArgs<TestViewModel>> CheckedChanged;
    /// <summary>
    /// Carries a snapshot array of the row objects selected at the moment of the change.
    /// </summary>
    public event EventHandler<EventArgs<IEnumerable<TestViewModel>>> SelectionChanged;

    #endregion

    #region Public methods

    /// <summary>
    /// InitializeComponent must come first because every later step uses the controls it creates.
    /// InitComboBoxItem measures text with testsGrid.Font and sets statusColumn width.
    /// </summary>
    public TestResultsView()
    {
      InitializeComponent();
      InitializeStrings();

      InitComboBoxItem();

      HelpKeyword = DbHelpKeywords.TestResultsWindow;

      gvMainView.AddCheckColumn(checkColumn);

      var imageRepository = ServiceManager.Images;

      // The ImageIndex values assigned below index into this list, so the list has to be attached
      // first.
      barManager.Images = imageRepository.ImageList;

      btRunCheckedTests.ImageIndex = imageRepository.GetImageIndex(4404);
      btRunAllTests.ImageIndex = imageRepository.GetImageIndex(4404);
      btRunSelected.ImageIndex = imageRepository.GetImageIndex(4403);
      btRunCheckedTests.ImageIndex = imageRepository.GetImageIndex(4411);
      btStopTests.ImageIndex = imageRepository.GetImageIndex(1307);
      btOpenTest.ImageIndex = imageRepository.GetImageIndex(4413);

      // The presenter gets this view and a fresh model, and no reference to it is kept here. The
      // grid binding on the next line reads DataSource afterwards, so it picks up any model
      // assigned during Initialize.
      new TestResultsPresenter().Initialize(this, new TestResultsModel());

      testsGrid.DataSource = DataSource;
    }

    /// <summary>
    /// The setter detaches the handler from the previous model before attaching it to the new one,
    /// so a replaced model stops updating this view. Setting it does not rebind testsGrid.
    /// </summary>
    public TestResultsModel DataSource
    {
      get { return dataSource; }
      set
      {
        if (dataSource != null)
        {
          dataSource.PropertyChanged -= dataSource_PropertyChanged;
        }
        if (!ReferenceEquals(dataSource, value))
        {
          dataSource = value;
          dataSource.PropertyChanged += dataSource_PropertyChanged;
        }
      }
    }

    #endregion

    /// <summary>
    /// SmallImages must be set before items are added, because each item's image index refers to
    /// that list. The order of the calls is the order of the items in the editor.
    /// </summary>
    private void InitComboBoxItem()
    {
      riImageComboBox.SmallImages = ServiceManager.Images.ImageList;
      AddComboBoxItem(TestStatus.None);
      AddComboBoxItem(TestStatus.Pending);
      AddComboBoxItem(TestStatus.Executing);
      AddComboBoxItem(TestStatus.Succeded);
      AddComboBoxItem(TestStatus.Failed);
      AddComboBoxItem(TestStatus.Aborted);
      AddComboBoxItem(TestStatus.Error);
      AddComboBoxItem(TestStatus.NotExecuted);
    }

    /// <summary>
    /// With DataSource.IsRunning false, Checked 0 and Count 5: Run Checked is disabled, Run All is
    /// enabled, Stop is disabled and the progress bar is hidden. When a run starts, the bar is
    /// reset to 0 of Count in steps of 1 and later advanced by Progress notifications.
    /// </summary>
    private void UpdateUI()
    {
      btRunCheckedTests.Enabled = (!this.DataSource.IsRunning && this.DataSource.Checked > 0);
      btRunAllTests.Enabled = !this.DataSource.IsRunning && this.DataSource.Count > 0;
      btStopTests.Enabled = this.DataSource.IsRunning;

      if (DataSource.IsRunning)
      {
        riProgress.Minimum = 0;
        riProgress.Maximum = DataSource.Count;
        riProgress.Step = 1;
        biProgress.EditValue = 0;
        biProgress.Visibility = BarItemVisibility.Always;
      }
      else
      {
        biProgress.Visibility = BarItemVisibility.Never;
      }

    }

    /// <summary>
    /// The icon index comes from the status's result code, so the Status cell shows an icon and
    /// text rather than the raw enum value.
    /// </summary>
    private void AddComboBoxItem(TestStatus status)
    {
      int imageIndex = ServiceManager.Images.GetImageIndex(status.ToResultCode());
      string description = status.GetStatusText();

      var comboBoxItem = new ImageComboBoxItem(description, status, imageIndex);
      riImageComboBox.Items.Add(comboBoxItem);

      // The Status column width is derived from this one label: for example, text 80 px wide gives
      // 80 + 25 = 105 px.
      if ((status == TestStatus.NotExecuted))
      {
        Size textSize = TextRenderer.MeasureText(description, testsGrid.Font);
        statusColumn.Width = textSize.Width + 25;
      }
    }

    #region Handle event

    /// <summary>
    /// Neither argument is read, which lets gvMainView_KeyDown call it with a null e.
    /// </summary>
    private void btRunTests_ItemClick(object sender, ItemClickEventArgs e)
    {
      if (RunChecked != null)
      {
        RunChecked(this, EventArgs.Empty);
      }
    }

    private void btRunSelected_ItemClick(object sender, ItemClickEventArgs e)
    {
      if (RunSelected != null)
      {
        RunSelected(this, EventArgs.Empty);
      }
    }

    private void btOpenTest_ItemClick(object sender, ItemClickEventArgs e)
    {
      // Negative row handles mean no data row is focused, and in that case nothing is raised.
      if (gvMainView.FocusedRowHandle >= 0 && OpenTest != null)
      {
        OpenTest(this, new EventArgs<TestViewModel>((TestViewModel)gvMainView.GetRow(gvMainView.FocusedRowHandle)));
      }
    }

    private void btRunAllTests_ItemClick(object sender, ItemClickEventArgs e)
    {
      if (RunAll != null)
      {
        RunAll(this, EventArgs.Empty);
      }
    }

    private void riCheckEdit_CheckedChanged(object sender, EventArgs e)
    {
      // Commits the check box value to the row immediately, so CellValueChanged fires on the click
      // itself rather than when focus leaves the cell.
      gvMainView.PostEditor();
    }

    private void testsGrid_DataSourceChanged(object sender, EventArgs e)
    {
      UpdateUI();
    }

    private void gvMainView_DoubleClick(object sender, EventArgs e)
    {
      Point cursorLocation = testsGrid.PointToClient(Control.MousePosition);
      GridHitInfo hitInfo = gvMainView.CalcHitInfo(cursorLocation);
      // A double click on the check column toggles the box and must not also open the test.
      if (hitInfo.Column == checkColumn)
        return;

      // Clicks on headers, the footer or empty space have no row and are ignored.
      if (!(hitInfo.InRow || hitInfo.InRowCell))
        return;

      var model = gvMainView.GetRow(hitInfo.RowHandle) as TestResultModel;
      if (model != null && OpenTest != null)
      {
        OpenTest(this, new EventArgs<TestViewModel>(model));
      }
    }

    private void gvMainView_CellValueChanged(object sender, CellValueChangedEventArgs e)
    {
      // Only check column edits are reported. UpdateUI runs for any cell change because the
      // checked count decides whether Run Checked is enabled.
      if (e.Column == checkColumn)
      {
        var testResult = gvMainView.GetRow(e.RowHandle) as TestResultModel;
        CheckedChanged(this, new EventArgs<TestViewModel>(testResult));
      }

      UpdateUI();
    }

    private void gvMainView_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
    {
      btOpenTest.Enabled = gvMainView.FocusedRowHandle >= 0;
      // The cast requires the bound source to implement IList. The menu appears only for a right
      // click on a cell of a non-empty list.
      if (testsGrid.DataSource != null && ((IList)testsGrid.DataSource).Count > 0)
      {
        if (e.HitInfo.HitTest == GridHitTest.RowCell)
          gridMenu.ShowPopup(barManager, testsGrid.PointToScreen(e.Point));
      }
    }

    private void gvMainView_KeyDown(object sender, KeyEventArgs e)
    {
      // The Ctrl+R shown on the button is only a display string. This handler performs the
      // shortcut, and only while Run Checked is enabled.
      if (btRunCheckedTests.Enabled)
      {
        if ((e.KeyCode == Keys.R) && e.Control)
          btRunTests_ItemClick(sender, null);
      }
    }

    /// <summary>
    /// InitializeComponent wires this to ItemPress, not ItemClick.
    /// </summary>
    private void btStopTests_ItemClick(object sender, ItemClickEventArgs e)
    {
      if (Stop != null)
        Stop(this, EventArgs.Empty);
    }

    private void gvMainView_CustomDrawFooter(object sender, RowObjectCustomDrawEventArgs e)
    {
      // The default footer is painted first so the summary text is drawn on top of it.
      e.Painter.DrawObject(e.Info);

      var bounds = e.Bounds;
      // Inflate with negative values shrinks the rectangle on every side: a 567x30 area at (0,0)
      // becomes 559x22 at (4,4) with -4, or 551x14 at (8,8) with -8.
      if (ServiceManager.VisualStyle.Style.IsOneOf(VisualStyle.Color, VisualStyle.ICQ, VisualStyle.MSN, VisualStyle.Native, VisualStyle.Office2003, VisualStyle.Office2007, VisualStyle.Office2010, VisualStyle.Toad, VisualStyle.VisualStudio2005))
        bounds.Inflate(-4, -4);
      else 
        bounds.Inflate(-8, -8);

      // The format receives Failed, Passed, Count and Checked as arguments {0} to {3}.
      string txt = string.Format(TestSupportSR.TestResultsSummary, DataSource.Failed, DataSource.Passed, DataSource.Count, DataSource.Checked);

      e.Graphics.DrawString(txt, e.Appearance.Font, e.Appearance.GetForeBrush(e.Cache), bounds);
      // Marking the event handled stops the grid from painting its own footer over this text.
      e.Handled = true;
    }

    private void gvMainView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
    {
      if (this.SelectionChanged != null)
      {
        this.SelectionChanged(this, new EventArgs<IEnumerable<TestViewModel>>(gvMainView.GetSelectedRows().Select((int f) => (TestResultModel)gvMainView.GetRow(f)).ToArray()));
      }
    }

    /// <summary>
    /// Progress moves the bar. Failed, Checked and Passed repaint the footer summary. IsRunning
    /// re-evaluates the buttons. Any other property, Count included, is ignored here.
    /// </summary>
    private void dataSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
          case nameof(TestResultsModel.Progress):
            biProgress.EditValue = DataSource.Progress;
              break;
          case nameof(TestResultsModel.Failed):
          case nameof(TestResultsModel.Checked):
          case nameof(TestResultsModel.Passed):
                gvMainView.UpdateSummary();
              break;
          case nameof(TestResultsModel.IsRunning):
                UpdateUI();
              break;
        }

    }

    #endregion

    /// <summary>
    /// Replaces the designer's literal captions and hints with resource strings, so it must run
    /// after InitializeComponent.
    /// </summary>
    private void InitializeStrings()
    {
      btRunCheckedTests.Caption = TestSupportRes.TestResultsView_btRunCheckedTests_Caption;
      statusColumn.Caption = TestSupportRes.TestResultsView_statusColumn_Caption;
      nameColumn.Caption = TestSupportRes.TestResultsView_nameColumn_Caption;
      errorColumn.Caption = TestSupportRes.TestResultsView_errorColumn_Caption;
      riCheckEdit.Caption = TestSupportRes.TestResultsView_riCheckEdit_Caption;
      btOpenTest.Caption = TestSupportRes.TestResultsView_btOpenTest_Caption;
      btRunSelected.Caption = TestSupportRes.TestResultsView_btRunSelected_Caption;
      toolBar.Text = TestSupportRes.TestResultsView_toolBar_Text;
      classColumn.Caption = TestSupportRes.TestResultsView_classColumn_Caption;
      btStopTests.Caption = TestSupportRes.TestResultsView_btStopTests_Caption;
      btRunAllTests.Caption = TestSupportRes.TestResultsView_btRunAllTests_Caption;
      btRunCheckedTests.Hint = TestSupportRes.TestResultsView_btRunCheckedTests_Hint;
      btRunAllTests.Hint = TestSupportRes.TestResultsView_btRunAllTests_Hint;
      btStopTests.Hint = TestSupportRes.TestResultsView_btStopTests_Hint;
      btRunCheckedTests.Description = TestSupportRes.TestResultsView_btRunCheckedTests_Description;
      toolTipTitleItem1.Text = TestSupportRes.TestResultsView_toolTipTitleItem1_Text;
    }

    #region Component Designer generated code

    private System.ComponentModel.IContainer components = null;
    private DevExpress.XtraBars.BarManager barManager;
    private DevExpress.XtraBars.Bar toolBar;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private DevExpress.XtraBars.BarAndDockingController barAndDockingController;
    private DevExpress.XtraBars.BarButtonItem btRunCheckedTests;
    private DevExpress.XtraBars.BarButtonItem btRunSelected;
    private DevExpress.XtraBars.BarButtonItem btOpenTest;
    private Devart.Shell.Controls.CustomGridControl testsGrid;
    private DevExpress.XtraGrid.Columns.GridColumn checkColumn;
    private DevExpress.XtraGrid.Columns.GridColumn statusColumn;
    private DevExpress.XtraGrid.Columns.GridColumn nameColumn;
    private DevExpress.XtraGrid.Columns.GridColumn errorColumn;
    private DevExpress.XtraBars.PopupMenu gridMenu;
    private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit riCheckEdit;
    private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit riPictureEdit;
    private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox riImageComboBox;
    private Devart.Shell.Controls.CheckColumnGridView gvMainView;
    private DevExpress.XtraGrid.Columns.GridColumn classColumn;
    private DevExpress.XtraBars.BarButtonItem btStopTests;
    private DevExpress.XtraBars.BarButtonItem btRunAllTests;
    private DevExpress.XtraBars.BarEditItem biProgress;
    private DevExpress.XtraEditors.Repository.RepositoryItemProgressBar riProgress;
    private DevExpress.Utils.ToolTipTitleItem toolTipTitleItem1;

    /// <summary>
    /// The container holds the bar manager, the docking controller and the popup menu. The grid and
    /// dock controls are disposed by the base class through Controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// BeginInit/EndInit and SuspendLayout batch the setup so that controls are not laid out or
    /// initialized half configured. The grid view allows multiple selection, sorts by Status
    /// ascending and shows the footer that CustomDrawFooter paints. All event handlers in this
    /// class are wired here.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      DevExpress.Utils.SuperToolTip superToolTip1 = new DevExpress.Utils.SuperToolTip();
      this.toolTipTitleItem1 = new DevExpress.Utils.ToolTipTitleItem();
      this.barManager = new DevExpress.XtraBars.BarManager(this.components);
      this.toolBar = new DevExpress.XtraBars.Bar();
      this.btRunCheckedTests = new DevExpress.XtraBars.BarButtonItem();
      this.btRunAllTests = new DevExpress.XtraBars.BarButtonItem();
      this.btStopTests = new DevExpress.XtraBars.BarButtonItem();
      this.biProgress = new DevExpress.XtraBars.BarEditItem();
      this.riProgress = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
      this.barAndDockingController = new DevExpress.XtraBars.BarAndDockingController(this.components);
      this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
      this.btOpenTest = new DevExpress.XtraBars.BarButtonItem();
      this.btRunSelected = new DevExpress.XtraBars.BarButtonItem();
      this.testsGrid = new Devart.Shell.Controls.CustomGridControl();
      this.gvMainView = new Devart.Shell.Controls.CheckColumnGridView();
      this.checkColumn = new DevExpress.XtraGrid.Columns.GridColumn();
      this.riCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
      this.statusColumn = new DevExpress.XtraGrid.Columns.GridColumn();
      this.riImageComboBox = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
      this.nameColumn = new DevExpress.XtraGrid.Columns.GridColumn();
      this.classColumn = new DevExpress.XtraGrid.Columns.GridColumn();
      this.errorColumn = new DevExpress.XtraGrid.Columns.GridColumn();
      this.riPictureEdit = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
      this.gridMenu = new DevExpress.XtraBars.PopupMenu(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.riProgress)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.testsGrid)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.gvMainView)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.riCheckEdit)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.riImageComboBox)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.riPictureEdit)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.gridMenu)).BeginInit();
      this.SuspendLayout();
      // 
      // barManager
      // 
      this.barManager.AllowCustomization = false;
      this.barManager.AllowQuickCustomization = false;
      this.barManager.AllowShowToolbarsPopup = false;
      this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.toolBar});
      this.barManager.Controller = this.barAndDockingController;
      this.barManager.DockControls.Add(this.barDockControlTop);
      this.barManager.DockControls.Add(this.barDockControlBottom);
      this.barManager.DockControls.Add(this.barDockControlLeft);
      this.barManager.DockControls.Add(this.barDockControlRight);
      this.barManager.Form = this;
      this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.btRunCheckedTests,
            this.btOpenTest,
            this.btRunSelected,
            this.btStopTests,
            this.btRunAllTests,
            this.biProgress});
      this.barManager.MaxItemId = 2;
      this.barManager.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.riProgress});
      // 
      // toolBar
      // 
      this.toolBar.BarName = "Tools";
      this.toolBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
      this.toolBar.DockCol = 0;
      this.toolBar.DockRow = 0;
      this.toolBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
      this.toolBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btRunCheckedTests),
            new DevExpress.XtraBars.LinkPersistInfo(this.btRunAllTests),
            new DevExpress.XtraBars.LinkPersistInfo(this.btStopTests),
            new DevExpress.XtraBars.LinkPersistInfo(this.biProgress)});
      this.toolBar.OptionsBar.AllowQuickCustomization = false;
      this.toolBar.OptionsBar.DisableClose = true;
      this.toolBar.OptionsBar.DisableCustomization = true;
      this.toolBar.OptionsBar.DrawDragBorder = false;
      this.toolBar.OptionsBar.UseWholeRow = true;
      this.toolBar.Text = "Tools";
      // 
      // btRunCheckedTests
      // 
      this.btRunCheckedTests.Caption = "&Run Checked Tests";
      this.btRunCheckedTests.Description = "Run Checked Tests";
      this.btRunCheckedTests.Hint = "Run Checked Tests (Ctrl+R)";
      this.btRunCheckedTests.Id = 0;
      this.btRunCheckedTests.Name = "btRunCheckedTests";
      this.btRunCheckedTests.ShortcutKeyDisplayString = "Ctrl+R";
      this.toolTipTitleItem1.Text = "Run Checked Tests (Ctrl+R)";
      superToolTip1.Items.Add(this.toolTipTitleItem1);
      this.btRunCheckedTests.SuperTip = superToolTip1;
      this.btRunCheckedTests.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btRunTests_ItemClick);
      // 
      // btRunAllTests
      // 
      this.btRunAllTests.Caption = "Run All Tests";
      this.btRunAllTests.Hint = "Run All Tests";
      this.btRunAllTests.Id = 1;
      this.btRunAllTests.Name = "btRunAllTests";
      this.btRunAllTests.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btRunAllTests_ItemClick);
      // 
      // btStopTests
      // 
      this.btStopTests.Caption = "Stop Tests";
      this.btStopTests.Hint = "Stop Tests";
      this.btStopTests.Id = 0;
      this.btStopTests.Name = "btStopTests";
      this.btStopTests.ItemPress += new DevExpress.XtraBars.ItemClickEventHandler(this.btStopTests_ItemClick);
      // 
      // biProgress
      // 
      this.biProgress.Edit = this.riProgress;
      this.biProgress.Id = 3;
      this.biProgress.Name = "biProgress";
      this.biProgress.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
      this.biProgress.Width = 100;
      // 
      // riProgress
      // 
      this.riProgress.Name = "riProgress";
      // 
      // barAndDockingController
      // 
      this.barAndDockingController.PropertiesBar.DefaultGlyphSize = new System.Drawing.Size(16, 16);
      this.barAndDockingController.PropertiesBar.DefaultLargeGlyphSize = new System.Drawing.Size(32, 32);
      // 
      // barDockControlTop
      // 
      this.barDockControlTop.CausesValidation = false;
      this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
      this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
      this.barDockControlTop.Size = new System.Drawing.Size(567, 29);
      // 
      // barDockControlBottom
      // 
      this.barDockControlBottom.CausesValidation = false;
      this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.barDockControlBottom.Location = new System.Drawing.Point(0, 234);
      this.barDockControlBottom.Size = new System.Drawing.Size(567, 0);
      // 
      // barDockControlLeft
      // 
      this.barDockControlLeft.CausesValidation = false;
      this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
      this.barDockControlLeft.Location = new System.Drawing.Point(0, 29);
      this.barDockControlLeft.Size = new System.Drawing.Size(0, 205);
      // 
      // barDockControlRight
      // 
      this.barDockControlRight.CausesValidation = false;
      this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
      this.barDockControlRight.Location = new System.Drawing.Point(567, 29);
      this.barDockControlRight.Size = new System.Drawing.Size(0, 205);
      // 
      // btOpenTest
      // 
      this.btOpenTest.Caption = "&Open Test";
      this.btOpenTest.Id = 1;
      this.btOpenTest.Name = "btOpenTest";
      this.btOpenTest.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btOpenTest_ItemClick);
      // 
      // btRunSelected
      // 
      this.btRunSelected.Caption = "Run &Selected Test(s)";
      this.btRunSelected.Id = 2;
      this.btRunSelected.Name = "btRunSelected";
      this.btRunSelected.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btRunSelected_ItemClick);
      // 
      // testsGrid
      // 
      this.testsGrid.CurrentPageOffset = 0;
      this.testsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
      this.testsGrid.EditImmediatelly = false;
      this.testsGrid.Location = new System.Drawing.Point(0, 29);
      this.testsGrid.MainView = this.gvMainView;
      this.testsGrid.MenuManager = this.barManager;
      this.testsGrid.Name = "testsGrid";
      this.testsGrid.PopupMenu = null;
      this.testsGrid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.riCheckEdit,
            this.riPictureEdit,
            this.riImageComboBox});
      this.testsGrid.Size = new System.Drawing.Size(567, 205);
      this.testsGrid.TabIndex = 4;
      this.testsGrid.UseDisabledStatePainter = false;
      this.testsGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvMainView});
      this.testsGrid.DataSourceChanged += new System.EventHandler(this.testsGrid_DataSourceChanged);
      // 
      // gvMainView
      // 
      this.gvMainView.AllowEditorNullInput = false;
      this.gvMainView.AllowReorderingDuringCustomization = false;
      this.gvMainView.AlwaysShowHint = true;
      this.gvMainView.BestFitMaxColumnsCount = ((ushort)(0));
      this.gvMainView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.checkColumn,
            this.statusColumn,
            this.nameColumn,
            this.classColumn,
            this.errorColumn});
      this.gvMainView.CustomizationHelpKeyword = "Devart.Shell.VisibleColumns";
      this.gvMainView.DoubleClickSupressesClick = false;
      this.gvMainView.GridControl = this.testsGrid;
      this.gvMainView.KeepSelection = false;
      this.gvMainView.Name = "gvMainView";
      this.gvMainView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
      this.gvMainView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
      this.gvMainView.OptionsBehavior.EditingMode = DevExpress.XtraGrid.Views.Grid.GridEditingMode.Inplace;
      this.gvMainView.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.Click;
      this.gvMainView.OptionsMenu.EnableColumnMenu = false;
      this.gvMainView.OptionsMenu.EnableFooterMenu = false;
      this.gvMainView.OptionsSelection.EnableAppearanceFocusedCell = false;
      this.gvMainView.OptionsSelection.MultiSelect = true;
      this.gvMainView.OptionsView.ShowFooter = true;
      this.gvMainView.OptionsView.ShowGroupPanel = false;
      this.gvMainView.OptionsView.ShowIndicator = false;
      this.gvMainView.SimulateMultiCheck = true;
      this.gvMainView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.statusColumn, DevExpress.Data.ColumnSortOrder.Ascending)});
      this.gvMainView.UseGdiPlusPainter = false;
      this.gvMainView.CustomDrawFooter += new DevExpress.XtraGrid.Views.Base.RowObjectCustomDrawEventHandler(this.gvMainView_CustomDrawFooter);
      this.gvMainView.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(this.gvMainView_PopupMenuShowing);
      this.gvMainView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.gvMainView_SelectionChanged);
      this.gvMainView.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gvMainView_CellValueChanged);
      this.gvMainView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gvMainView_KeyDown);
      this.gvMainView.DoubleClick += new System.EventHandler(this.gvMainView_DoubleClick);
      // 
      // checkColumn
      // 
      this.checkColumn.ColumnEdit = this.riCheckEdit;
      this.checkColumn.FieldName = "IsChecked";
      this.checkColumn.MaxWidth = 20;
      this.checkColumn.Name = "checkColumn";
      this.checkColumn.OptionsColumn.AllowSize = false;
      this.checkColumn.OptionsColumn.FixedWidth = true;
      this.checkColumn.OptionsColumn.ShowCaption = false;
      this.checkColumn.OptionsFilter.AllowAutoFilter = false;
      this.checkColumn.OptionsFilter.AllowFilter = false;
      this.checkColumn.Visible = true;
      this.checkColumn.VisibleIndex = 0;
      this.checkColumn.Width = 20;
      // 
      // riCheckEdit
      // 
      this.riCheckEdit.AutoHeight = false;
      this.riCheckEdit.AutoWidth = true;
      this.riCheckEdit.Caption = "Check";
      this.riCheckEdit.Name = "riCheckEdit";
      this.riCheckEdit.CheckedChanged += new System.EventHandler(this.riCheckEdit_CheckedChanged);
      // 
      // statusColumn
      // 
      this.statusColumn.Caption = "Status";
      this.statusColumn.ColumnEdit = this.riImageComboBox;
      this.statusColumn.FieldName = "Status";
      this.statusColumn.Name = "statusColumn";
      this.statusColumn.OptionsColumn.AllowEdit = false;
      this.statusColumn.OptionsColumn.FixedWidth = true;
      this.statusColumn.OptionsColumn.ReadOnly = true;
      this.statusColumn.OptionsFilter.AllowAutoFilter = false;
      this.statusColumn.OptionsFilter.AllowFilter = false;
      this.statusColumn.Visible = true;
      this.statusColumn.VisibleIndex = 1;
      // 
      // riImageComboBox
      // 
      this.riImageComboBox.Name = "riImageComboBox";
      // 
      // nameColumn
      // 
      this.nameColumn.Caption = "Test Name";
      this.nameColumn.FieldName = "Name";
      this.nameColumn.Name = "nameColumn";
      this.nameColumn.OptionsColumn.AllowEdit = false;
      this.nameColumn.OptionsColumn.FixedWidth = true;
      this.nameColumn.OptionsColumn.ReadOnly = true;
      this.nameColumn.OptionsFilter.AllowAutoFilter = false;
      this.nameColumn.OptionsFilter.AllowFilter = false;
      this.nameColumn.Visible = true;
      this.nameColumn.VisibleIndex = 2;
      this.nameColumn.Width = 200;
      // 
      // classColumn
      // 
      this.classColumn.Caption = "Class Name";
      this.classColumn.FieldName = "Class";
      this.classColumn.Name = "classColumn";
      this.classColumn.OptionsColumn.AllowEdit = false;
      this.classColumn.OptionsColumn.FixedWidth = true;
      this.classColumn.OptionsColumn.ReadOnly = true;
      this.classColumn.OptionsFilter.AllowAutoFilter = false;
      this.classColumn.OptionsFilter.AllowFilter = false;
      this.classColumn.Visible = true;
      this.classColumn.VisibleIndex = 3;
      this.classColumn.Width = 200;
      // 
      // errorColumn
      // 
      this.errorColumn.Caption = "Error Message";
      this.errorColumn.FieldName = "ErrorMessage";
      this.errorColumn.Name = "errorColumn";
      this.errorColumn.OptionsColumn.AllowEdit = false;
      this.errorColumn.OptionsColumn.ReadOnly = true;
      this.errorColumn.OptionsFilter.AllowAutoFilter = false;
      this.errorColumn.OptionsFilter.AllowFilter = false;
      this.errorColumn.Visible = true;
      this.errorColumn.VisibleIndex = 4;
      // 
      // riPictureEdit
      // 
      this.riPictureEdit.Name = "riPictureEdit";
      // 
      // gridMenu
      // 
      this.gridMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btRunSelected),
            new DevExpress.XtraBars.LinkPersistInfo(this.btOpenTest),
            new DevExpress.XtraBars.LinkPersistInfo(this.btRunCheckedTests)});
      this.gridMenu.Manager = this.barManager;
      this.gridMenu.Name = "gridMenu";
      // 
      // TestResultsView
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.testsGrid);
      this.Controls.Add(this.barDockControlLeft);
      this.Controls.Add(this.barDockControlRight);
      this.Controls.Add(this.barDockControlBottom);
      this.Controls.Add(this.barDockControlTop);
      this.Name = "TestResultsView";
      this.Size = new System.Drawing.Size(567, 234);
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.riProgress)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.testsGrid)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.gvMainView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.riCheckEdit)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.riImageComboBox)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.riPictureEdit)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.gridMenu)).EndInit();
      this.ResumeLayout(false);
    }

    #endregion
  }
}
