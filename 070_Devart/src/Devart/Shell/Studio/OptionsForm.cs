/*
 * Implements the options dialog: a filterable tree of option nodes on the left and the selected
 * node's page on the right, with OK applying and any other close discarding every page that was
 * created. OnLoad fills the tree and the parallel `_pageInfos` list from the option service's root
 * node, and each time the form becomes visible a start page is chosen from ModuleName or the page
 * saved in the registry. Focusing a tree node runs validation in BeforeFocusNode, then SelectPage
 * shows that node's page, creating it on first use. Typing a filter first gathers label and
 * check-box texts from every page on a background task, then filters the tree and outlines the
 * matching controls on the shown page.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Painter;
using DevExpress.XtraTreeList.ViewInfo;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.VisualEffects;
using Devart.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.UI.XtraEditors;
using DevExpress.XtraTreeList.Columns;

namespace Devart.Shell.Studio {
  internal class OptionsForm : SizeableDialog {

    #region Fields

    private IContainer components;
    private TableLayoutPanel _tlpLayout;
    private FlowLayoutPanel _pnButtons;
    private DSimpleButton btOK;
    private DSimpleButton btCancel;
    private DSimpleButton btHelp;
    private LineControl _lbFooterPan;
    private UserTreeList _treeView;
    private TableLayoutPanel _pageArea;
    private LabelControl _lbFailureMessage;
    private Devart.Shell.Controls.LinkLabel _llNotice;
    private DSimpleButton _btResetDefaults;
    private BreadCrumbEdit _breadCrumbEdit;
    private TreeListColumn _colDisplayName;
    private TreeListColumn _colPosition;
    private Devart.Shell.Controls.FilterControl _filterControl;
    private BorderControl _filterBorder;
    private DBarManager _barManager;
    private BarDockControl _barDockControlTop;
    private BarDockControl _barDockControlBottom;
    private BarDockControl _barDockControlLeft;
    private BarDockControl _barDockControlRight;

    /// <summary>
    /// Page of the node the user last focused in the tree; it can be a node without a page, and it
    /// is refocused after each filter pass.
    /// </summary>
    private PageInfo _focusedPageInfo;
    /// <summary>
    /// Page actually shown, which SelectPage may move down to a descendant of the focused node.
    /// </summary>
    private PageInfo _selectedPageInfo;
    /// <summary>
    /// Backslash-separated node path to open first; with OptionGroup also set, it limits the tree
    /// to the one top-level node of that name.
    /// </summary>
    private string _moduleName;
    /// <summary>
    /// Adorner manager that outlines the controls whose text matches the filter.
    /// </summary>
    private AdornerUIManager _validationController;
    private FilterState _filterState;
    private IVisualStyleService _visualStyleService;
    private IOptionGroup _optionGroup;

    /// <summary>
    /// One entry per tree node, in the depth-first pre-order of PopulateTreeNodes, so a node's
    /// first child comes right after it.
    /// </summary>
    private readonly List<PageInfo> _pageInfos = new List<PageInfo>();

    /// <summary>
    /// Node path read from the registry, used when ModuleName does not resolve to a node.
    /// </summary>
    private string _pageActivated = string.Empty;

    /// <summary>
    /// Cleared once OK has applied the changes, so OnClosing then skips the discard check.
    /// </summary>
    private bool _checkModifiedPages = true;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// InitializeLanguage must run after InitializeComponent to replace the designer texts, and the
    /// product-name prefix is added last so the localized title is not overwritten.
    /// </summary>
    public OptionsForm() {
      _filterState = new FilterState();
      useRegistrySaving = true;
      InitializeComponent();
      InitializeLanguage();

      // The indeterminate hint state is set to draw only a border: no hint, icon or background.
      _validationController = new AdornerUIManager(components);
      _validationController.Owner = this;
      _validationController.ValidationHintProperties.State = ValidationHintState.Indeterminate;
      _validationController.ValidationHintProperties.IndeterminateState.ShowBorder = true;
      _validationController.ValidationHintProperties.IndeterminateState.ShowHint = false;
      _validationController.ValidationHintProperties.IndeterminateState.ShowIcon = false;
      _validationController.ValidationHintProperties.IndeterminateState.ShowBackgroundMode = ValidationHintBackgroundMode.Never;

      // `_validationController` must already exist here because SetSearchColor writes into its
      // appearance.
      _visualStyleService = ServiceManager.GetService<IVisualStyleService>();
      _visualStyleService.StyleChanged += VisualStyleServiceOnStyleChanged;
      SetSearchColor();

      if (ServiceManager.Shell.IdeType == IdeType.VisualStudio ||
          ServiceManager.Shell.IdeType == IdeType.DevExpress) {
        Text = ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.ProductName) + ": " + Text;
      }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Backslash-separated node path tried first by FillAndActivateStartPage.
    /// </summary>
    internal string ModuleName {
      get { return _moduleName; }
      set { _moduleName = value; }
    }

    /// <summary>
    /// When set, pages load from this group and the tree is cut down to the ModuleName branch.
    /// </summary>
    internal IOptionGroup OptionGroup {
      get { return _optionGroup; }
      set { _optionGroup = value; }
    }

    #endregion

    #region Methods

    protected override void CreateHandle() {
      base.CreateHandle();

      Icon = ServiceManager.Shell.ProductInfo.Icon;
    }

    protected override void OnLoad(EventArgs e) {
      base.OnLoad(e);

      // BeginUpdate/EndUpdate keeps the tree from redrawing once per appended node; the root gets
      // -1 as its parent id so its children become top-level rows.
      if (!DesignMode) {
        _treeView.BeginUpdate();
        try {
          PopulateTreeNodes(((PackageOptionService)ServiceManager.Options).RootOptionNode, -1);
        } finally {
          _treeView.EndUpdate();
        }
      }
    }

    /// <summary>
    /// Cancels a background text-gathering pass that may still be running, so it can stop once the
    /// dialog has closed.
    /// </summary>
    protected override void OnClosed(EventArgs e) {
      if (_treeView.IsWaiting()) _treeView.EndWaiting();
      _filterState.Cancel();
      base.OnClosed(e);
    }

    protected override void Dispose(bool disposing) {
      if (disposing) {
        // Unsubscribes so the style service no longer holds a reference to this form.
        _visualStyleService.StyleChanged -= VisualStyleServiceOnStyleChanged;
        components?.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Empty when no page is shown or the shown page was not created.
    /// </summary>
    protected override string HelpKeyword {
      get { return _selectedPageInfo?.OptionsPage?.HelpKeyword ?? string.Empty; }
    }

    protected override void OnVisibleChanged(EventArgs e) {
      base.OnVisibleChanged(e);

      // Runs every time the form is shown, so the start page is chosen again on each display.
      if (Visible) {
        FillAndActivateStartPage();
        UnsafeNativeMethods.SendMessage(Handle, 0x128, 0x3, 0);
        Invalidate(true);
      }
    }

    protected override void OnClosing(CancelEventArgs e) {
      // On any close except the one after a successful OK, every created page is asked whether it
      // may drop its changes; one refusal cancels the close and brings that page forward.
      if (_checkModifiedPages) {
        var closingResult = CloseModifiedPages(false);
        if (closingResult) {
          DiscardPagesChanges();
        }
        e.Cancel = !closingResult;
      }

      base.OnClosing(e);
    }

    protected override void OnKeyDown(KeyEventArgs e) {
      // KeyPreview is on, so Ctrl+Tab and Ctrl+Shift+Tab reach the form before the focused control
      // and cycle through pages.
      if (e.KeyCode == Keys.Tab && e.Control) {
        Control saveActiveControl = ActiveControl;

        if (e.Shift) {
          ActivatePrevPageByKeys();
        } else {
          ActivateNextPageByKeys();
        }

        e.Handled = true;

        // When the tree had focus, focus goes back to it; otherwise it moves to the first tab stop
        // inside the newly shown page.
        if (ReferenceEquals(saveActiveControl, _treeView)) {
          //return focus after page load
          ActiveControl = _treeView;
        } else {
          ActiveControl = _pageArea;
          _pageArea.SelectNextControl(_pageArea, true, true, true, false);
        }

        return;
      }

      base.OnKeyDown(e);
    }

    /// <summary>
    /// Wraps around the list from the shown page and picks the next page with HasPage set. With 5
    /// pages and the shown one at index 4, the first candidate is (4 + 0 + 1) % 5 = 0; with no
    /// shown page the index is -1 and the search starts at 0.
    /// </summary>
    private void ActivateNextPageByKeys() {
      if (_pageInfos.Count == 0) {
        return;
      }

      int pageCount = _pageInfos.Count;
      int i, curPageIndex = _pageInfos.IndexOf(_selectedPageInfo);
      if (curPageIndex < 0) {
        curPageIndex = -1;
      }

      for (i = 0; i < pageCount; i++) {
        var pageInfo = _pageInfos[(curPageIndex + i + 1) % pageCount];
        if (pageInfo.IsVisible) {
          ActivatePageInfo(pageInfo);
          break;
        }
      }
    }

    /// <summary>
    /// Mirror of ActivateNextPageByKeys. With 5 pages and the shown one at index 0, the first
    /// candidate is (5 + 0 - 0 - 1) % 5 = 4; with no shown page the index is taken as pageCount, so
    /// the search starts at the last entry.
    /// </summary>
    private void ActivatePrevPageByKeys() {
      if (_pageInfos.Count == 0) {
        return;
      }

      int pageCount = _pageInfos.Count;
      int i, curPageIndex = _pageInfos.IndexOf(_selectedPageInfo);
      if (curPageIndex < 0) {
        curPageIndex = pageCount;
      }

      for (i = 0; i < pageCount; i++) {
        var pageInfo = _pageInfos[(pageCount + curPageIndex - i - 1) % pageCount];
        if (pageInfo.IsVisible) {
          ActivatePageInfo(pageInfo);
          break;
        }
      }
    }

    /// <summary>
    /// A null argument falls back to the first visible page. If the node already has focus,
    /// AfterFocusNode will not fire, so SelectPage is called directly; otherwise focusing the node
    /// runs BeforeFocusNode validation and then SelectPage through AfterFocusNode.
    /// </summary>
    private void ActivatePageInfo(PageInfo newPageInfo) {
      if (newPageInfo == null) {
        ActivateNextPageByKeys();
        return;
      }

      if (ReferenceEquals(_treeView.FocusedNode, newPageInfo.TreeViewNode))
        SelectPage(newPageInfo);
      else
        _treeView.FocusedNode = newPageInfo.TreeViewNode;
    }

    /// <summary>
    /// A node without its own page shows its first descendant that has one. Because `_pageInfos` is
    /// in pre-order, the entry right after a node is its first child if it has any. For example, a
    /// category with no page whose first child has a page shows that child; the walk stops at the
    /// end of the list or at an entry that is not a direct child.
    /// </summary>
    private void SelectPage(PageInfo pageInfo) {
      _focusedPageInfo = pageInfo;
      while (!pageInfo.IsVisible) {
        var nextIndex = _pageInfos.IndexOf(pageInfo) + 1;
        if (nextIndex >= _pageInfos.Count) {
          break;
        }
        var next = _pageInfos[nextIndex];
        if (!ReferenceEquals(next.Node.ParentNode, pageInfo.Node)) {
          break;
        }

        pageInfo = next;
      }

      // Re-selecting the page already shown changes nothing and skips reloading.
      if (ReferenceEquals(pageInfo, _selectedPageInfo)) {
        return;
      }

      _pageArea.SuspendLayout();
      try {
        Control oldControl = _selectedPageInfo?.OptionsPage as Control;
        if (oldControl != null) oldControl.Visible = false;

        var newPage = pageInfo.OptionsPage;
        Control newControl = newPage as Control;
        if (newControl != null) {
          _lbFailureMessage.Visible = false;
        } else {
          newControl = _lbFailureMessage;
          _filterState.CollectStrings(pageInfo);
        }

        // A page control is loaded and added to `_pageArea` only the first time it is shown; after
        // that it is only hidden or shown, so edits are kept while the user switches pages.
        if (!ReferenceEquals(newControl.Parent, _pageArea)) {
          if (newPage != null) {
            // Caches the live page's option texts so filtering can find them without making a
            // second instance.
            _filterState.CollectStrings(pageInfo);
            try {
              if (OptionGroup != null) {
                newPage.LoadToControls(OptionGroup);
              } else {
                newPage.LoadToControls();
              }
            } catch (Exception ex) {
              ServiceManager.HandleException(newControl, ex);
            }
            if (IsPanelLookLike(newControl)) {
              newControl.Margin = new Padding(4, 0, 0, 0);
            }
          }
          _pageArea.Controls.Add(newControl, 0, 0);
          newControl.Dock = DockStyle.Fill;
        }

        newControl.Visible = true;

        bool noticeVisible = false;
        bool pageAvailable = true;
        if (newPage != null) {
          pageAvailable = newPage.IsPageAvailable;
          // A page that is not available is shown disabled and can show a notice link with its
          // notification text.
          if (!pageAvailable) {
            string noticeMessage = newPage.NotificationText;
            if (!string.IsNullOrEmpty(noticeMessage)) {
              _llNotice.Text = noticeMessage;
              noticeVisible = true;
            }
          }
        }
        _llNotice.Visible = noticeVisible;

        _btResetDefaults.Visible = newPage != null ? newPage.CanResetPageDefaults : false;
        _btResetDefaults.Enabled = pageAvailable;
        newControl.Enabled = pageAvailable;

        if (newControl is ScalableControl scalable)
          scalable.PerformFontScaling();
      } finally {
        _pageArea.ResumeLayout();
      }

      _selectedPageInfo = pageInfo;

      // The breadcrumb shows the display texts of the shown node and its ancestors.
      _breadCrumbEdit.Properties.Nodes.Clear();
      _breadCrumbEdit.Path = TreeNodePath(_selectedPageInfo.TreeViewNode, _breadCrumbEdit.Properties.PathSeparator);

      // Reapplies the filter outlines to the newly shown page.
      RestoreFilteringState();
    }

    /// <summary>
    /// Returns true only when every created page validates. The `&amp;` in the loop condition stops
    /// at the first failure: with pages [valid, invalid, valid], result is still true after index
    /// 0, becomes false at index 1, and the loop ends. Pages never created count as valid; an
    /// exception is reported and gives false.
    /// </summary>
    private bool IsPageInfosModified() {
      bool result = true;
      PageInfo pageInfo = null;
      try {
        for (int i = 0; i < _pageInfos.Count & result; result &= _pageInfos[i].IsValid(), i++) ;
        return result;
      } catch (Exception e) {
        ServiceManager.HandleException(pageInfo, e);
      }
      return false;
    }

    private void ApplyPagesChanges() {
      foreach (var pageInfo in _pageInfos) {
        pageInfo.Apply();
      }
    }

    private void DiscardPagesChanges() {
      foreach (var pageInfo in _pageInfos) {
        pageInfo.Discard();
      }
    }

    protected override void LoadRegistryAdditionalInfo(Microsoft.Win32.RegistryKey key) {
      base.LoadRegistryAdditionalInfo(key);

      // Missing values read as an empty path, which resolves to the root and therefore activates
      // no saved page.
      _pageActivated = (string)key.GetValue("ActivePage", string.Empty);
    }

    protected override void SaveRegistryAdditionalInfo(Microsoft.Win32.RegistryKey key) {
      base.SaveRegistryAdditionalInfo(key);

      // Stored as node Names from the top level down, joined by backslashes, which
      // ActivateInitialPage can parse back.
      if (_selectedPageInfo != null)
        key.SetValue("ActivePage", GetNodePathFromRoot(_selectedPageInfo.Node));
    }

    /// <summary>
    /// A ModuleName path that resolves no further than the root falls back to the registry path; if
    /// neither finds a node, ActivatePageInfo(null) shows the first visible page. Any trailing path
    /// segments that matched no node are passed to the page's NavigateToItem.
    /// </summary>
    private void FillAndActivateStartPage() {
      string path = null;
      string pagePath = null;
      OptionNode rootNode = null;

      if (!string.IsNullOrEmpty(ModuleName)) {
        pagePath = ActivateInitialPage(ModuleName, out rootNode);
      }

      if (rootNode == null || string.IsNullOrEmpty(rootNode.Name)) {
        pagePath = ActivateInitialPage(_pageActivated, out rootNode);
      }

      if (rootNode != null && !string.IsNullOrEmpty(rootNode.Name)) {
        path = rootNode.Name;
      }

      PageInfo pageInfoForActivation = null;
      if (path != null) {
        foreach (var pageInfo in _pageInfos) {
          if (ReferenceEquals(pageInfo.Node, rootNode)) {
            pageInfoForActivation = pageInfo;
            break;
          }
        }
      }

      ActivatePageInfo(pageInfoForActivation);

      if (!string.IsNullOrEmpty(pagePath)) {
        IOptionPage optionsPage = pageInfoForActivation?.OptionsPage;
        optionsPage?.NavigateToItem(pagePath);
      }
    }

    /// <summary>
    /// Appends nodes depth-first, giving each TreeListNode a PageInfo as its Tag and adding the
    /// same PageInfo to `_pageInfos`; children are appended under the new node's Id.
    /// </summary>
    private void PopulateTreeNodes(OptionNode parent, int levelNumber) {
      foreach (OptionNode child in parent.ChildNodes) {
        // Only applies to top-level nodes (children of the root), keeping the one whose Name
        // equals ModuleName.
        if (OptionGroup != null && !string.IsNullOrEmpty(ModuleName) && parent.ParentNode == null && ModuleName != child.Name) {
          continue;
        }

        TreeListNode treeNode = _treeView.AppendNode(new object[] { child.DisplayName, child.Position }, levelNumber);
        PageInfo pageInfo = new PageInfo(child, treeNode);
        treeNode.Tag = pageInfo;
        _pageInfos.Add(pageInfo);

        PopulateTreeNodes(child, treeNode.Id);
      }
    }

    /// <summary>
    /// The root has an empty Name and returns null, so a top-level node yields just its own Name
    /// and deeper nodes join ancestors with backslashes.
    /// </summary>
    private string GetNodePathFromRoot(OptionNode node) {
      if (node == null || string.IsNullOrEmpty(node.Name))
        return null;

      string nodePath = GetNodePathFromRoot(node.ParentNode);
      if (nodePath == null) return node.Name;

      return string.Format(nodePath + "\\" + node.Name);
    }

    /// <summary>
    /// Walks the path one backslash-separated segment at a time, matching child Names without case.
    /// It returns the unmatched rest of the path, or null when every segment matched. For "A\B\C"
    /// where only A and its child B exist, node ends at B and the method returns "C"; if A itself
    /// is missing, node stays the root and the whole path comes back.
    /// </summary>
    private string ActivateInitialPage(string path, out OptionNode node) {
      int start = 0;
      PackageOptionService optionService = (PackageOptionService)ServiceManager.GetService<IOptionService>();
      node = optionService.RootOptionNode;
      while (start < path.Length) {
        int end = path.IndexOf('\\', start);
        if (end < 0)
          end = path.Length;
        string subPath = path.Substring(start, end - start);

        OptionNode child = null;
        foreach (OptionNode item in node.ChildNodes) {
          if (item.Name.Equals(subPath, StringComparison.CurrentCultureIgnoreCase)) {
            child = item;
            break;
          }
        }

        if (child == null) break;

        node = child;
        start = end + 1;
      }

      if (start < path.Length)
        return path.Substring(start);

      return null;
    }

    /// <summary>
    /// A five-row table: filter box and breadcrumb on top, tree and page area filling the middle, a
    /// footer line, then Reset Page Defaults and the OK/Cancel panel. The tree rows are sorted
    /// ascending by the Position column, which is not made visible, and the find filter searches
    /// the DisplayName column.
    /// </summary>
    private void InitializeComponent() {
      components = new Container();
      _tlpLayout = new TableLayoutPanel();
      _filterBorder = new BorderControl();
      _filterControl = new Devart.Shell.Controls.FilterControl();
      _barManager = new DBarManager(components);
      _barDockControlTop = new BarDockControl();
      _barDockControlBottom = new BarDockControl();
      _barDockControlLeft = new BarDockControl();
      _barDockControlRight = new BarDockControl();
      _breadCrumbEdit = new BreadCrumbEdit();
      _treeView = new UserTreeList();
      _colDisplayName = new TreeListColumn();
      _colPosition = new TreeListColumn();
      _pageArea = new TableLayoutPanel();
      _lbFailureMessage = new LabelControl();
      _llNotice = new Devart.Shell.Controls.LinkLabel();
      _lbFooterPan = new LineControl();
      _btResetDefaults = new DSimpleButton();
      _pnButtons = new FlowLayoutPanel();
      btCancel = new DSimpleButton();
      btOK = new DSimpleButton();
      btHelp = new DSimpleButton();
      _tlpLayout.SuspendLayout();
      _filterBorder.SuspendLayout();
      ((ISupportInitialize)_barManager).BeginInit();
      ((ISupportInitialize)_breadCrumbEdit).BeginInit();
      ((ISupportInitialize)_breadCrumbEdit.Properties).BeginInit();
      ((ISupportInitialize)_treeView).BeginInit();
      _pageArea.SuspendLayout();
      _pnButtons.SuspendLayout();
      SuspendLayout();
      //
      // _tlpLayout
      //
      _tlpLayout.ColumnCount = 2;
      _tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30F));
      _tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 70F));
      _tlpLayout.Controls.Add(_filterBorder, 0, 0);
      _tlpLayout.Controls.Add(_breadCrumbEdit, 1, 0);
      _tlpLayout.Controls.Add(_treeView, 0, 2);
      _tlpLayout.Controls.Add(_pageArea, 1, 2);
      _tlpLayout.Controls.Add(_lbFooterPan, 1, 3);
      _tlpLayout.Controls.Add(_btResetDefaults, 0, 4);
      _tlpLayout.Controls.Add(_pnButtons, 1, 4);
      _tlpLayout.Dock = DockStyle.Fill;
      _tlpLayout.Location = new Point(8, 8);
      _tlpLayout.Margin = new Padding(2);
      _tlpLayout.Name = "tlpLayout";
      _tlpLayout.RowCount = 5;
      _tlpLayout.RowStyles.Add(new RowStyle());
      _tlpLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 8F));
      _tlpLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
      _tlpLayout.RowStyles.Add(new RowStyle());
      _tlpLayout.RowStyles.Add(new RowStyle());
      _tlpLayout.Size = new Size(668, 427);
      _tlpLayout.TabIndex = 0;
      //
      // _filterBorder
      //
      _filterBorder.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      _filterBorder.Controls.Add(_filterControl);
      _filterBorder.Location = new Point(0, 0);
      _filterBorder.Margin = new Padding(0, 0, 8, 0);
      _filterBorder.Name = "filterBorder";
      _filterBorder.Padding = new Padding(1);
      _filterBorder.ScaleControls = true;
      _filterBorder.Size = new Size(192, 22);
      _filterBorder.TabIndex = 8;
      _filterBorder.UseCustomActiveControlTracking = false;
      //
      // _filterControl
      //
      _filterControl.BarManager = _barManager;
      _filterControl.Dock = DockStyle.Fill;
      _filterControl.EditorAutoHeight = false;
      _filterControl.EditorBorderStyle = BorderStyles.NoBorder;
      _filterControl.Location = new Point(1, 1);
      _filterControl.Margin = new Padding(0);
      _filterControl.Name = "filterControl";
      _filterControl.ReadOnly = false;
      _filterControl.ScaleControls = true;
      _filterControl.ShowCount = false;
      _filterControl.ShowImage = true;
      _filterControl.Size = new Size(190, 20);
      _filterControl.TabIndex = 7;
      _filterControl.ToolTip = "Type filter string here.";
      _filterControl.UseCustomActiveControlTracking = false;
      _filterControl.ApplyFilter += _filterControl_ApplyFilter;
      //
      // _barManager
      //
      _barManager.AllowCustomization = false;
      _barManager.AllowQuickCustomization = false;
      _barManager.AllowShowToolbarsPopup = false;
      _barManager.DockControls.Add(_barDockControlTop);
      _barManager.DockControls.Add(_barDockControlBottom);
      _barManager.DockControls.Add(_barDockControlLeft);
      _barManager.DockControls.Add(_barDockControlRight);
      _barManager.Form = this;
      _barManager.MaxItemId = 0;
      //
      // _barDockControlTop
      //
      _barDockControlTop.CausesValidation = false;
      _barDockControlTop.Dock = DockStyle.Top;
      _barDockControlTop.Location = new Point(8, 8);
      _barDockControlTop.Manager = _barManager;
      _barDockControlTop.Size = new Size(668, 0);
      //
      // _barDockControlBottom
      //
      _barDockControlBottom.CausesValidation = false;
      _barDockControlBottom.Dock = DockStyle.Bottom;
      _barDockControlBottom.Location = new Point(8, 435);
      _barDockControlBottom.Manager = _barManager;
      _barDockControlBottom.Size = new Size(668, 0);
      //
      // _barDockControlLeft
      //
      _barDockControlLeft.CausesValidation = false;
      _barDockControlLeft.Dock = DockStyle.Left;
      _barDockControlLeft.Location = new Point(8, 8);
      _barDockControlLeft.Manager = _barManager;
      _barDockControlLeft.Size = new Size(0, 427);
      //
      // _barDockControlRight
      //
      _barDockControlRight.CausesValidation = false;
      _barDockControlRight.Dock = DockStyle.Right;
      _barDockControlRight.Location = new Point(676, 8);
      _barDockControlRight.Manager = _barManager;
      _barDockControlRight.Size = new Size(0, 427);
      //
      // _breadCrumbEdit
      //
      _breadCrumbEdit.Dock = DockStyle.Fill;
      _breadCrumbEdit.Enabled = false;
      _breadCrumbEdit.Location = new Point(208, 0);
      _breadCrumbEdit.Margin = new Padding(8, 0, 0, 0);
      _breadCrumbEdit.Name = "breadCrumbEdit";
      _breadCrumbEdit.Size = new Size(460, 22);
      _breadCrumbEdit.TabIndex = 9;
      //
      // _treeView
      //
      _treeView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      _treeView.Columns.AddRange(new TreeListColumn[] { _colDisplayName, _colPosition });
      _treeView.Location = new Point(0, 30);
      _treeView.Margin = new Padding(0, 0, 8, 0);
      _treeView.Name = "treeView";
      _treeView.OptionsBehavior.Editable = false;
      _treeView.OptionsFilter.ExpandNodesOnFiltering = true;
      _treeView.OptionsFind.FindFilterColumns = "DisplayName";
      _treeView.OptionsSelection.EnableAppearanceFocusedCell = false;
      _treeView.OptionsView.ShowColumns = false;
      _treeView.OptionsView.ShowHorzLines = false;
      _treeView.OptionsView.ShowIndicator = false;
      _treeView.OptionsView.ShowVertLines = false;
      _treeView.OptionsView.TreeLineStyle = LineStyle.Percent50;
      _tlpLayout.SetRowSpan(_treeView, 2);
      _treeView.Size = new Size(192, 366);
      _treeView.TabIndex = 1;
      _treeView.FilterComplete += _treeView_FilterComplete;
      _treeView.BeforeFocusNode += _treeView_BeforeFocusNode;
      _treeView.AfterFocusNode += _treeView_AfterFocusNode;
      _treeView.CustomRowFilter += _treeView_CustomRowFilter;
      _treeView.KeyDown += _treeView_KeyDown;
      //
      // _colDisplayName
      //
      _colDisplayName.FieldName = "DisplayName";
      _colDisplayName.Name = "colDisplayName";
      _colDisplayName.Visible = true;
      _colDisplayName.VisibleIndex = 0;
      //
      // _colPosition
      //
      _colPosition.FieldName = "Position";
      _colPosition.Name = "colPosition";
      _colPosition.SortOrder = System.Windows.Forms.SortOrder.Ascending;
      _colPosition.Width = 24;
      //
      // _pageArea
      //
      _pageArea.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 460F));
      _pageArea.Controls.Add(_lbFailureMessage, 0, 0);
      _pageArea.Controls.Add(_llNotice, 0, 1);
      _pageArea.Dock = DockStyle.Fill;
      _pageArea.Location = new Point(208, 30);
      _pageArea.Margin = new Padding(8, 0, 0, 8);
      _pageArea.Name = "pageArea";
      _pageArea.RowCount = 2;
      _pageArea.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
      _pageArea.RowStyles.Add(new RowStyle());
      _pageArea.Size = new Size(460, 356);
      _pageArea.TabIndex = 2;
      //
      // _lbFailureMessage
      //
      _lbFailureMessage.Appearance.Options.UseTextOptions = true;
      _lbFailureMessage.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
      _lbFailureMessage.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
      _lbFailureMessage.AutoSizeMode = LabelAutoSizeMode.None;
      _lbFailureMessage.Dock = DockStyle.Fill;
      _lbFailureMessage.Location = new Point(3, 3);
      _lbFailureMessage.Name = "lbFailureMessage";
      _lbFailureMessage.Size = new Size(454, 320);
      _lbFailureMessage.TabIndex = 0;
      _lbFailureMessage.Text = "An error occurred loading this property page";
      //
      // _llNotice
      //
      _llNotice.AutoSize = true;
      _llNotice.BorderStyle = BorderStyle.FixedSingle;
      _llNotice.Dock = DockStyle.Fill;
      _llNotice.Location = new Point(2, 333);
      _llNotice.Margin = new Padding(2, 7, 2, 0);
      _llNotice.Name = "llNotice";
      _llNotice.Padding = new Padding(2);
      _llNotice.Size = new Size(456, 23);
      _llNotice.TabIndex = 6;
      _llNotice.TextAlign = ContentAlignment.MiddleCenter;
      _llNotice.UseCompatibleTextRendering = true;
      _llNotice.Visible = false;
      _llNotice.LinkClicked += _llNotice_LinkClicked;
      //
      // _lbFooterPan
      //
      _lbFooterPan.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      _lbFooterPan.AutoSizeMode = LabelAutoSizeMode.None;
      _lbFooterPan.LineLocation = LineLocation.Center;
      _lbFooterPan.LineVisible = true;
      _lbFooterPan.Location = new Point(208, 394);
      _lbFooterPan.Margin = new Padding(8, 0, 0, 0);
      _lbFooterPan.Name = "lbFooterPan";
      _lbFooterPan.Size = new Size(460, 2);
      _lbFooterPan.TabIndex = 3;
      //
      // _btResetDefaults
      //
      _btResetDefaults.Location = new Point(1, 403);
      _btResetDefaults.Margin = new Padding(0, 8, 0, 0);
      _btResetDefaults.Name = "btResetDefaults";
      _btResetDefaults.TabIndex = 9;
      _btResetDefaults.Text = "&Reset Page Defaults";
      _btResetDefaults.Visible = false;
      _btResetDefaults.Click += bResetDefaults_Click;
      //
      // _pnButtons
      //
      _pnButtons.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      _pnButtons.AutoSize = true;
      _pnButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      _pnButtons.Controls.Add(btCancel);
      _pnButtons.Controls.Add(btOK);
      _pnButtons.FlowDirection = FlowDirection.RightToLeft;
      _pnButtons.Location = new Point(200, 396);
      _pnButtons.Margin = new Padding(0);
      _pnButtons.Name = "pnButtons";
      _pnButtons.Size = new Size(468, 31);
      _pnButtons.TabIndex = 50;
      //
      // btCancel
      //
      btCancel.DialogResult = DialogResult.Cancel;
      btCancel.Location = new Point(393, 8);
      btCancel.Margin = new Padding(0, 8, 0, 0);
      btCancel.Name = "btCancel";
      btCancel.TabIndex = 52;
      btCancel.Text = "&Cancel";
      //
      // btOK
      //
      btOK.DialogResult = DialogResult.OK;
      btOK.Location = new Point(310, 8);
      btOK.Margin = new Padding(0, 8, 8, 0);
      btOK.Name = "btOK";
      btOK.TabIndex = 51;
      btOK.Text = "&OK";
      btOK.Click += btOK_Click;
      //
      // btHelp
      //
      btHelp.Location = new Point(0, 0);
      btHelp.Name = "btHelp";
      btHelp.TabIndex = 0;
      //
      // OptionsForm
      //
      AcceptButton = btOK;
      Appearance.Options.UseFont = true;
      AutoScaleDimensions = new SizeF(6F, 13F);
      CancelButton = btCancel;
      ClientSize = new Size(684, 443);
      Controls.Add(_tlpLayout);
      Controls.Add(_barDockControlLeft);
      Controls.Add(_barDockControlRight);
      Controls.Add(_barDockControlBottom);
      Controls.Add(_barDockControlTop);
      KeyPreview = true;
      MinimumSize = new Size(700, 482);
      Name = "OptionsForm";
      Padding = new Padding(8);
      StartPosition = FormStartPosition.CenterScreen;
      Text = "Options";
      _tlpLayout.ResumeLayout(false);
      _tlpLayout.PerformLayout();
      _filterBorder.ResumeLayout(false);
      ((ISupportInitialize)_barManager).EndInit();
      ((ISupportInitialize)_breadCrumbEdit.Properties).EndInit();
      ((ISupportInitialize)_breadCrumbEdit).EndInit();
      ((ISupportInitialize)_treeView).EndInit();
      _pageArea.ResumeLayout(false);
      _pageArea.PerformLayout();
      _pnButtons.ResumeLayout(false);
      ResumeLayout(false);
      PerformLayout();
    }

    /// <summary>
    /// Replaces the designer's literal texts with localized resources.
    /// </summary>
    private void InitializeLanguage() {
      btOK.Text = ShellRes.OptionsForm_btOK_Text;
      btCancel.Text = ShellRes.OptionsForm_btCancel_Text;
      _lbFailureMessage.Text = ShellRes.OptionsForm_lbFailureMessage_Text;
      Text = ShellRes.OptionsForm_this_Text;
      _btResetDefaults.Text = ShellRes.OptionsForm_btResetDefaults_Text;
      _filterControl.ToolTip  = ShellRes.OptionsForm_filterControl_ToolTip;
    }

    private void _llNotice_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
      // Falls back to the base page when no registration page string is provided.
      MiscUtils.OpenLinkNewWindow(ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.RegistrationPage) ??
          ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.BasePage));
    }

    private void btOK_Click(object sender, EventArgs e) {
      // Clearing ActiveControl moves focus off the current editor so its pending value is handled
      // before the pages are validated.
      ActiveControl = null;

      if (IsPageInfosModified()) {
        try {
          if (!CloseModifiedPages(true)) {
            // Setting DialogResult to None keeps the dialog open even though the OK button carries
            // DialogResult.OK.
            DialogResult = DialogResult.None;
            return;
          }

          ApplyPagesChanges();
          DialogResult = DialogResult.OK;
          // Prevents OnClosing from discarding the changes that were just applied.
          _checkModifiedPages = false;
        } catch (Exception ex) {
          ServiceManager.HandleException(this, ex);
        }
      } else {
        DialogResult = DialogResult.None;
      }
    }

    /// <summary>
    /// Asks each page in `_pageInfos` order whether it may apply (commitChanges true) or discard
    /// its changes; the first page that refuses is brought forward and false is returned. An
    /// exception is shown as a warning and also gives false.
    /// </summary>
    private bool CloseModifiedPages(bool commitChanges) {
      try {
        foreach (PageInfo pageInfo in _pageInfos) {
          if ((commitChanges && !pageInfo.BeforeApplyChanges(this)) ||
            !commitChanges && !pageInfo.BeforeDiscardChanges(this)) {
            // SelectPage is also called directly because a failing BeforeFocusNode check can block
            // the tree from focusing the page.
            ActivatePageInfo(pageInfo);
            SelectPage(pageInfo);
            return false;
          }
        }

        return true;
      } catch (Exception ex) {
        ServiceManager.Messages.ShowWarning(this, ex.Message);
      }
      return false;
    }

    protected override void OnHelpButtonClicked(CancelEventArgs e) {
      base.OnHelpButtonClicked(e);
      ShowHelp();
    }

    private void _treeView_BeforeFocusNode(object sender, BeforeFocusNodeEventArgs e) {
      // Blocks leaving the current node while any created page fails validation.
      if (!IsPageInfosModified()) {
        e.CanFocus = false;
      }
    }

    private void _treeView_AfterFocusNode(object sender, NodeEventArgs e) {
      if (e.Node?.Tag is PageInfo pageInfo) {
        SelectPage(pageInfo);
      }
    }

    /// <summary>
    /// Prepends each ancestor's display text with a separator after it, so A &gt; B &gt; C with
    /// separator "\" becomes "A\B\C\".
    /// </summary>
    private string TreeNodePath(TreeListNode node, string pathSeparator) {
      if (node == null) {
        return string.Empty;
      }

      var result = new StringBuilder();

      for (; node != null; node = node.ParentNode) {
        result.Insert(0, pathSeparator).Insert(0, node.GetDisplayText(0));
      }

      return result.ToString();
    }

    /// <summary>
    /// For a page bound to an option group, every option it lists is set to its group default
    /// inside an edit session, the page's own reset runs when CustomResetPageDefault is set, and
    /// the page then reloads from the group. A page with no group id gets only the custom reset,
    /// with a null group.
    /// </summary>
    private void bResetDefaults_Click(object sender, EventArgs e) {
      var optionsPage = _selectedPageInfo.OptionsPage;
      if (optionsPage != null) {
        if (!optionsPage.CanResetPageDefaults) {
          return;
        }
        string moduleName = optionsPage.OptionGroupId;
        if (!string.IsNullOrEmpty(moduleName)) {
          var group = ServiceManager.Options.StartEditGroup(moduleName);
          try {
            if (optionsPage.PageOptions != null) {
              foreach (var optionName in optionsPage.PageOptions)
                group.SetValue(optionName, group.GetDefaultValue(optionName));
            }
            if (optionsPage.CustomResetPageDefault)
              optionsPage.ResetPageToDefault(group);
          } finally {
            ServiceManager.Options.FinishEditGroup(moduleName, false);
          }
          optionsPage.UpdateFromGroup(group);
        } else if (optionsPage.CustomResetPageDefault)
          optionsPage.ResetPageToDefault(null);
      }
    }

    #endregion

    /// <summary>
    /// Right expands and Left collapses the focused node, without moving focus to a child or
    /// parent.
    /// </summary>
    private void _treeView_KeyDown(object sender, KeyEventArgs e) {
      TreeListNode n = _treeView.FocusedNode;
      if (n == null) {
        return;
      }
      if (e.KeyCode == Keys.Right) {
        if (!n.Expanded) {
          n.Expanded = true;
        }
      } else if (e.KeyCode == Keys.Left) {
        if (n.Expanded) {
          n.Expanded = false;
        }
      }
    }

    /// <summary>
    /// The first non-empty filter, before every page's texts are cached, shows the wait control and
    /// gathers texts on a background task; if that task is cancelled or reports false, the filter
    /// is not applied. The current FilterText is read again afterwards, because the user may have
    /// kept typing while waiting.
    /// </summary>
    private async void _filterControl_ApplyFilter(object sender, Devart.Shell.Controls.ApplyFilterEventArgs e) {
      var text = e.Value?.Trim();
      if (!string.IsNullOrEmpty(text) && !_filterState.IsFilled) {
        if (!_treeView.IsWaiting()) {
          _treeView.BeginWaiting();
        }
        try {
          if (!await _filterState.FilterAsync()) {
            return;
          }
        } catch (OperationCanceledException) {
          return;
        }
        text = _filterControl.FilterText;
      }
      if (_treeView.IsWaiting()) {
        _treeView.EndWaiting();
      }
      // Setting FindFilterText starts the tree's filtering, which calls CustomRowFilter for each
      // row and then raises FilterComplete.
      _treeView.FindFilterText = text;
    }

    private void _treeView_FilterComplete(object sender, EventArgs e) {
      // Filtering can change the focused node, so the node the user chose is focused again.
      _treeView.FocusedNode = _focusedPageInfo?.TreeViewNode;
      RestoreFilteringState();
    }

    /// <summary>
    /// A row stays visible if its display name fits the tree's own find filter or if any cached
    /// label or check-box text on its page contains the filter text.
    /// </summary>
    private void _treeView_CustomRowFilter(object sender, CustomRowFilterEventArgs e) {
      e.Visible = e.IsFitDefaultFilter;
      if (!string.IsNullOrEmpty(_treeView.FindFilterText)) {
        e.Visible |= (e.Node.Tag as PageInfo)?.ContainsText(_treeView.FindFilterText, _filterState) ?? false;
      }
      e.Handled = true;
    }

    private void VisualStyleServiceOnStyleChanged(object sender, EventArgs e) {
      SetSearchColor();
    }

    /// <summary>
    /// Refreshes the outline color from the current skin and shows the outlines again if the shown
    /// page has matches.
    /// </summary>
    private void SetSearchColor() {
      _validationController.ValidationHintAppearances.IndeterminateState.BorderColor = _visualStyleService.GetColor(SkinColors.TslIdeMainErrorMarkerBorder);
      if (_selectedPageInfo?.TargetElements(_filterState, _treeView.FindFilterText)?.Length > 0)
        _validationController.Show();
    }

    /// <summary>
    /// Outlines the controls on the shown page whose texts match the filter. Adorner elements are
    /// rebuilt only when the match set differs from the current Tags, either by count or by a new
    /// entry. Existing elements are reused by position: with 3 old elements and 2 matches, i =
    /// max(3, 2) = 3; elements 0 and 1 get the new matches, and element 2 has its Tag and target
    /// cleared.
    /// </summary>
    private void RestoreFilteringState() {
      var infos = _selectedPageInfo?.TargetElements(_filterState, _treeView.FindFilterText);
      if (infos == null || infos.Length == 0) {
        _validationController.Hide();
        return;
      }

      var prevHintSet = new HashSet<FilterOption>();

      foreach (AdornerElement ae in _validationController.Elements) {
        var info = ae.Tag as FilterOption;
        if (info != null) {
          prevHintSet.Add(info);
        }
      }

      bool needsJustification = infos.Length != prevHintSet.Count;
      for (int i = 0; i < infos.Length && !needsJustification; i++) {
        needsJustification |= prevHintSet.Add(infos[i]);
      }

      if (needsJustification) {
        for (int i = Math.Max(_validationController.Elements.Count, infos.Length), j = 0; j < i; j++) {
          if (_validationController.Elements.Count < j + 1) _validationController.Elements.Add(new ValidationHint() { Visible = true });
          if (infos.Length < j + 1) {
            _validationController.Elements[j].Tag = null;
            _validationController.Elements[j].TargetElement = null;
          } else {
            _validationController.Elements[j].Tag = infos[j];
            Control pageControl = _selectedPageInfo.OptionsPage as Control;
            _validationController.Elements[j].TargetElement = pageControl != null ? GetChildControl(pageControl, infos[j].Path) : null;
          }
        }
      }

      _validationController.Show();
    }

    /// <summary>
    /// Resolves a slash-separated chain of control Names below the container, such as
    /// "panel/group/check"; returns null as soon as a segment is not found.
    /// </summary>
    private static Control GetChildControl(Control container, string path) {
      string name = path;
      int index = path.IndexOf('/');
      if (index != -1) {
        name = path.Substring(0, index);

        path = path.Substring(index + 1, path.Length - (index + 1));


        Control result = container.Controls[name];
        if (result != null) { return GetChildControl(result, path); }

        return null;
      }

      return container.Controls[name];
    }

    /// <summary>
    /// Treats a page as panel-like when one of the first five children of its first child is a bold
    /// LabelControl with its line shown; such pages get a 4-pixel left margin.
    /// </summary>
    private static bool IsPanelLookLike(Control control) {
      if (control.Controls.Count == 0) return false;

      int end = Math.Min(5, control.Controls[0].Controls.Count);
      for (int i = 0; i < end; i++) {
        if (control.Controls[0].Controls[i] is DevExpress.XtraEditors.LabelControl label && label.Font.Bold && label.LineVisible) {
          return true;
        }
      }

      return false;
    }

    #region Nested type: TreeView

    /// <summary>
    /// Tree list that raises FilterComplete after each filtering pass, hosts a centered wait
    /// control, and draws a not-found message when filtering leaves no visible rows.
    /// </summary>
    private class UserTreeList : DevExpress.XtraTreeList.TreeList, IWaitContainer {
      private const int NotFoundMargin = 8;

      #region Methods

      protected override void OnResize(EventArgs e) {
        base.OnResize(e);

        UpdateWaitControlLocation();
      }

      protected override TreeListPainter CreatePainter() {
        return new UserTreeListPainter();
      }

      #endregion

      public override void FilterNodes() {
        base.FilterNodes();
        FilterComplete?.Invoke(this, EventArgs.Empty);
      }

      #region IWaitContainer Members

      /// <summary>
      /// The wait control is created on first request, added to the tree, and centered.
      /// </summary>
      WaitControl IWaitContainer.WaitControl {
        get {
          if (waitControl == null) {
            waitControl = new WaitControl {
              Text = string.Empty
            };

            Controls.Add(waitControl);
            UpdateWaitControlLocation();
          }

          return waitControl;
        }
      }

      bool IWaitContainer.Enabled {
        get { return Enabled; }
        set { Enabled = value; }
      }

      #endregion

      #region Fields

      public event EventHandler FilterComplete;

      private WaitControl waitControl;

      #endregion

      private void UpdateWaitControlLocation() {
        if (waitControl != null) {
          // Centers by halving: a 192-pixel-wide tree and a 32-pixel control give Left = 96 - 16 =
          // 80.
          waitControl.Left = Width / 2 - waitControl.Width / 2;
          waitControl.Top = Height / 2 - waitControl.Height / 2;
        }
      }

      #region UserTreeViewPainter

      private class UserTreeListPainter : TreeListPainter {
        #region Methods

        protected override void DoDraw(TreeListViewInfo viewInfo, GraphicsCache e) {
          base.DoDraw(viewInfo, e);

          // The message is drawn only when no node is visible and no wait is in progress.
          if (viewInfo.TreeList.VisibleNodesCount > 0 || ((UserTreeList)viewInfo.TreeList).IsWaiting()) {
            return;
          }
          // The client area is inset by the scaled margin on every side, then shifted below the
          // column panel and any auto-filter row.
          Rectangle viewInfoRect = viewInfo.ViewRects.Client;
          viewInfoRect.X += WinUtils.Scale(UserTreeList.NotFoundMargin);
          viewInfoRect.Y += WinUtils.Scale(UserTreeList.NotFoundMargin);
          viewInfoRect.Width -= WinUtils.Scale(UserTreeList.NotFoundMargin * 2);
          viewInfoRect.Height -= WinUtils.Scale(UserTreeList.NotFoundMargin * 2);
          {
            viewInfoRect.Y += viewInfo.ColumnPanelHeight;
            viewInfoRect.Height -= viewInfo.ColumnPanelHeight;
          }
          if (viewInfo.TreeList.OptionsView.ShowAutoFilterRow) {
            viewInfoRect.Y += viewInfo.AutoFilterRowInfo.Bounds.Height;
            viewInfoRect.Height -= viewInfo.AutoFilterRowInfo.Bounds.Height;
          }
          using (StringFormat strFormat = new StringFormat()) {
            strFormat.Alignment = StringAlignment.Center;
            strFormat.LineAlignment = StringAlignment.Near;
            strFormat.Trimming = StringTrimming.None;
            e.DrawString(ShellRes.OptionsForm_notFound_Message, viewInfo.PaintAppearance.Row.Font, e.GetSolidBrush(viewInfo.PaintAppearance.Row.ForeColor), viewInfoRect, strFormat);
          }
        }

        #endregion
      }

      #endregion
    }

    #endregion

    #region Nested type: FilterOption

    /// <summary>
    /// One searchable text from a page: the owning node, the text with mnemonic ampersands removed,
    /// and the control path from the page down to its control.
    /// </summary>
    [DebuggerDisplay("{Name} - {Path}")]
    private class FilterOption {
      public readonly OptionNode Node;

      public readonly string Name; // нижний регистр

      public readonly string Path;

      public FilterOption(OptionNode node, string name, string path) {
        Node = node;
        Name = name;
        Path = path;
      }

      #region Equality Members

      /// <summary>
      /// Hashes only Name, which agrees with Equals since equal options always have equal Names;
      /// the HashSet in RestoreFilteringState depends on this pair.
      /// </summary>
      public override int GetHashCode() {
        return Name.GetHashCode();
      }

      public override bool Equals(object obj) {
        FilterOption opt = obj as FilterOption;

        return opt != null &&
         ReferenceEquals(Node, opt.Node) &&
         string.Equals(Name, opt.Name) &&
         string.Equals(Path, opt.Path);
      }

      #endregion
      public static readonly FilterOption[] EmptyArray = new FilterOption[0];
    }

    #endregion

    #region Nested type: FilterState

    /// <summary>
    /// Cache of searchable texts per option node. The dictionary and the count of nodes that have
    /// pages are static, so texts gathered once are reused by later instances of the dialog.
    /// </summary>
    private class FilterState {
      #region Constructors and Destructors

      public FilterState() {
        // The count of nodes with pages is computed only by the first instance.
        if (_filledBranchCount < 0) {
          _filledBranchCount = 0;
          FindFilledBranches(((PackageOptionService)ServiceManager.Options).RootOptionNode, ref _filledBranchCount);
        }
      }

      #endregion

      #region Public properties

      /// <summary>
      /// True once every node with a page has a cache entry, counting the empty arrays stored for
      /// pages that failed.
      /// </summary>
      public bool IsFilled {
        get { return _filledBranchCount == _options.Count; }
      }

      #endregion

      #region Methods

      /// <summary>
      /// GetOrAdd keeps the first entry stored for a node, so texts cached earlier are not
      /// replaced.
      /// </summary>
      public void CollectStrings(PageInfo pageInfo) {
        if (pageInfo?.IsVisible != true) {
          return;
        }

        var page = pageInfo.OptionsPage;
        var control = page as Control;

        if (control == null) {
          _options.GetOrAdd(pageInfo.Node, key => FilterOption.EmptyArray);
          return;
        }

        _options.GetOrAdd(pageInfo.Node, key => GetFilterOptions(pageInfo.Node, control));
      }

      /// <summary>
      /// Each instance starts at most one background pass. Later calls, including ones made while
      /// that pass is still running, return the current IsFilled value instead of awaiting it.
      /// </summary>
      public Task<bool> FilterAsync() {
        if (!IsFilled && _cancellationTokenSource == null) {
          _cancellationTokenSource = new CancellationTokenSource();
          return Task.Factory.StartNew<bool>(Filtering);
        }
        return Task.FromResult(IsFilled);
      }

      public void Cancel() {
        _cancellationTokenSource?.Cancel();
      }

      public FilterOption[] GetStrings(OptionNode key) {
        FilterOption[] result;
        if (!_options.TryGetValue(key, out result)) {
          return FilterOption.EmptyArray;
        }
        return result;
      }

      /// <summary>
      /// Walks the whole option tree depth-first and checks for cancellation before each node.
      /// </summary>
      private static void MakeStrings(OptionNode key, CancellationToken token) {
        token.ThrowIfCancellationRequested();

        if (key.HasPage) {
          _options.GetOrAdd(key, GetFilterOptions);
        }

        foreach (OptionNode newKey in key.ChildNodes) {
          MakeStrings(newKey, token);
        }
      }

      /// <summary>
      /// Creates a temporary page only to read its texts, then disposes it; any failure yields an
      /// empty array, so the node still counts toward IsFilled.
      /// </summary>
      private static FilterOption[] GetFilterOptions(OptionNode key) {
        try {
          Control page = key.CreateOptionPage() as Control;
          if (page != null) {
            try {
              return GetFilterOptions(key, page);
            } finally {
              page.Dispose();
            }
          }
        } catch {}
        return FilterOption.EmptyArray;
      }

      private static FilterOption[] GetFilterOptions(OptionNode key, Control control) {
        var result = new List<FilterOption>();
        AddFilterOptions(key, result, control, null);
        return result.ToArray();
      }

      /// <summary>
      /// The page control itself gets an empty path, its direct children get their bare Name, and
      /// deeper controls get slash-joined Names, matching what GetChildControl expects. Only
      /// visible LabelControl and BaseCheckEdit texts are recorded, lowercased, but hidden
      /// containers are still searched.
      /// </summary>
      private static void AddFilterOptions(OptionNode key, List<FilterOption> options, Control control, string path) {
        if (path == null) {
          path = string.Empty;
        } else if (path.Length == 0) {
          path = control.Name;
        } else {
          path = string.Format("{0}/{1}", path, control.Name);
        }

        if (control.Visible) {
          if (control is DevExpress.XtraEditors.LabelControl || control is BaseCheckEdit) {
            string optionLabel = control.Text?.Replace("&", "").ToLower();
            if (!String.IsNullOrEmpty(optionLabel)) {
              options.Add(new FilterOption(key, optionLabel, path));
            }
          }
        }

        foreach (Control child in control.Controls) {
          AddFilterOptions(key, options, child, path);
        }
      }

      /// <summary>
      /// Counts every node with HasPage set, the target that IsFilled compares against.
      /// </summary>
      private static void FindFilledBranches(OptionNode optionNode, ref int filledBranchCount) {
        if (optionNode.HasPage)
          filledBranchCount++;

        foreach (OptionNode childNode in optionNode.ChildNodes) {
          FindFilledBranches(childNode, ref filledBranchCount);
        }
      }

      /// <summary>
      /// Always reports true once the walk finishes; a cancellation throws instead.
      /// </summary>
      private bool Filtering() {
        MakeStrings(((PackageOptionService)ServiceManager.Options).RootOptionNode, _cancellationTokenSource.Token);
        return true;
      }

      #endregion

      #region Static Fields

      private static readonly ConcurrentDictionary<OptionNode, FilterOption[]> _options = new ConcurrentDictionary<OptionNode, FilterOption[]>();

      private static int _filledBranchCount = -1;

      #endregion

      #region Fields

      private CancellationTokenSource _cancellationTokenSource;

      #endregion
    }

    #endregion

    #region Nested type: PageInfo

    [DebuggerDisplay("{Node}")]
    private class PageInfo {
      #region Fields

      private IOptionPage _optionsPage;
      private bool _pageLoadingFailed;
      private OptionNode _node;
      private TreeListNode _treeViewNode;

      #endregion

      #region Constructors and Destructors

      public PageInfo(OptionNode node, TreeListNode treeViewNode) {
        Node = node;
        TreeViewNode = treeViewNode;
      }

      #endregion

      #region Properties

      public OptionNode Node {
        get {
          return _node;
        }
        set { _node = value; }
      }

      public TreeListNode TreeViewNode {
        get { return _treeViewNode; }
        set { _treeViewNode = value; }
      }

      /// <summary>
      /// Creates the page on first access, only for nodes with HasPage set. A creation failure is
      /// reported once and remembered, so later accesses return null without retrying.
      /// </summary>
      public IOptionPage OptionsPage {
        get {
          if (IsVisible && _optionsPage == null && !_pageLoadingFailed) {
            try {
              _optionsPage = Node.CreateOptionPage();
            } catch (Exception ex) {
              ServiceManager.HandleException(this, ex);
              _pageLoadingFailed = true;
            }
          }

          return _optionsPage;
        }
      }

      public bool IsVisible {
        get {
          return Node.HasPage;
        }
      }

      #endregion

      #region Methods from Base

      public bool IsValid() {
        // A page that was never created has nothing to validate and counts as valid.
        return _optionsPage?.ValidateControls() ?? true;
      }

      /// <summary>
      /// Matches are substring tests against the lowercased filter; an empty filter yields none.
      /// </summary>
      public FilterOption[] TargetElements(FilterState filter, string filterString) {
        string searchValue = filterString?.ToLower();
        if (!string.IsNullOrEmpty(searchValue)) {
          return Array.FindAll(filter.GetStrings(Node), option => option.Name.Contains(searchValue));
        }
        return FilterOption.EmptyArray;
      }

      /// <summary>
      /// Unlike TargetElements, an empty filter counts as a match here.
      /// </summary>
      public bool ContainsText(string text, FilterState filter) {
        string searchValue = text?.ToLower();
        if (!string.IsNullOrEmpty(searchValue)) {
          foreach (var item in filter.GetStrings(Node)) {
            if (item.Name.Contains(searchValue)) {
              return true;
            }
          }
          return false;
        }

        return true;
      }

      /// <summary>
      /// Pages that were never created have no changes and always agree.
      /// </summary>
      public bool BeforeApplyChanges(IWin32Window window) {
        return _optionsPage?.BeforeApplyChanges(window) ?? true;
      }

      public bool BeforeDiscardChanges(IWin32Window window) {
        return _optionsPage?.BeforeDiscardChanges(window) ?? true;
      }

      /// <summary>
      /// Failures are reported per page, so one failing page does not stop the others from
      /// applying.
      /// </summary>
      public void Apply() {
        try {
          _optionsPage?.ApplyChanges();
        } catch (Exception ex) {
          ServiceManager.HandleException(_optionsPage, ex);
        }
      }

      public void Discard() {
        try {
          _optionsPage?.DiscardChanges();
        } catch (Exception ex) {
          ServiceManager.HandleException(_optionsPage, ex);
        }
      }

      #endregion
    }

    #endregion
  }
}
