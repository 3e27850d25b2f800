/*
 * Shows a resizable options dialog. A tree on the left lists the nodes of the option service, and
 * the area on the right hosts the page control of the focused node, which is created only when
 * first needed. A focus change in the tree is blocked while any page that has been created fails
 * validation. OK validates every page, asks each one whether its changes may be applied, and then
 * applies them all; any other close asks each page whether discarding is allowed and then
 * discards. A filter box matches label and check-box captions against a static caption cache,
 * which a background pass can fill for every page. The tree filter and the highlight adorners on
 * the current page both read that cache. The last active page is stored in the registry and,
 * together with an optional navigation path, decides which page opens first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils.VisualEffects;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.UI.Forms;
using Devart.Shell.UI.Data;
using Devart.Shell.UI.XtraEditors;
using Devart.Shell.UI.XtraTreeList;
using Microsoft.Win32;

namespace Devart.Shell.Studio.Forms {
  /// <summary>
  /// Dialog built entirely in code. It uses a two-column grid: the filter box sits above the tree,
  /// and the breadcrumb path sits above the page area, followed by a separator and a row of
  /// buttons.
  /// </summary>
  internal class OptionsForm : SizeableDialog {
    private readonly System.ComponentModel.IContainer components;
    private readonly AdornerUIManager auiManager;
    private readonly Devart.Shell.Controls.FilterEdit edFilter;
    private readonly Devart.Shell.UI.XtraTreeList.DTreeList tlOptions;
    private readonly DBreadCrumbEdit edPath;
    private readonly DTableLayoutPanel tlpPageArea;
    private readonly DLabelControl lbFailureMessage;
    private readonly Devart.Shell.Controls.LinkLabel llNotice;
    private readonly DSimpleButton btResetDefaults;
    /// <summary>
    /// Gives access to the static caption cache and owns the cancellation of the background caption
    /// scan.
    /// </summary>
    private readonly FilterManager _filterManager;
    /// <summary>
    /// Node most recently passed to OpenPage, before it steps down to a child that has a page. It
    /// is refocused after the tree is filtered.
    /// </summary>
    private OptionsForm.DOptionNode _lastVisibleOptionNode;
    /// <summary>
    /// Flat list filled in depth-first order by AddOptions, so the descendants of a node follow it
    /// directly. It drives Ctrl+Tab cycling, validation, apply and discard.
    /// </summary>
    private readonly List<OptionsForm.DOptionNode> _allOptions = new List<OptionsForm.DOptionNode>();
    /// <summary>
    /// Node whose page is shown now. It stays null until the first page opens.
    /// </summary>
    private DOptionNode _currentOptionNode;
    private string _initialNavigationPath;
    /// <summary>
    /// Backslash-joined node path read from the "ActivePage" registry value. It is used when no
    /// navigation path resolves.
    /// </summary>
    private string _registryLastPageId = string.Empty;
    /// <summary>
    /// Cleared after OK has applied all changes, so that OnClosing does not then ask the pages to
    /// discard.
    /// </summary>
    private bool _isValid = true;
    /// <summary>
    /// Optional group. When it is set, pages load from it, and AddOptions may limit the top-level
    /// nodes.
    /// </summary>
    private IOptionGroup _group;

    public OptionsForm() {
      this.Name = nameof (OptionsForm);
      this.KeyPreview = true;
      this.ClientSize = new Size(688, 516);
      this.MinimumSize = this.Size;
      this.components = new System.ComponentModel.Container();
      this._filterManager = new FilterManager();
      this.useRegistrySaving = true;
      // Only the SQL Server Management Studio and Visual Studio hosts get the product name as a
      // title prefix.
      if (ServiceManager.Shell.IdeType == IdeType.SqlServerManagementStudio || ServiceManager.Shell.IdeType == IdeType.VisualStudio)
        this.Text = ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.ProductName) + ": " + ShellRes.OptionsForm_this_Text;
      else
        this.Text = ShellRes.OptionsForm_this_Text;
      // Column 0 takes 30% and column 1 takes 70%. Rows: the top row and the last two rows size to
      // their content, and the second row takes all remaining height.
      DTableLayoutPanel tlpViewport = new DTableLayoutPanel();
      tlpViewport.Name = "tlpViewport";
      tlpViewport.Padding = Paddings.DefaultPadding;
      tlpViewport.SuspendLayout();
      tlpViewport.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30f));
      tlpViewport.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 70f));
      tlpViewport.RowStyles.Add(new RowStyle(SizeType.AutoSize));
      tlpViewport.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
      tlpViewport.RowStyles.Add(new RowStyle(SizeType.AutoSize));
      tlpViewport.RowStyles.Add(new RowStyle(SizeType.AutoSize));
      tlpViewport.ColumnCount = 2;
      tlpViewport.RowCount = 4;
      Devart.Shell.Controls.FilterEdit filterEdit = new Devart.Shell.Controls.FilterEdit();
      filterEdit.Name = "edFilter";
      filterEdit.EditorAutoHeight = false;
      filterEdit.TabStop = false;
      filterEdit.ToolTip = ShellRes.OptionsForm_edFilter_ToolTip;
      this.edFilter = filterEdit;
      tlpViewport.Controls.Add((Control) this.edFilter, 0, 0);
      this.edPath = new DBreadCrumbEdit();
      this.edPath.Name = "edPath";
      // Display only: OpenPage rebuilds the breadcrumb each time a page is shown.
      this.edPath.Enabled = false;
      // Keeps the filter box the same height as the breadcrumb beside it.
      this.edPath.SizeChanged += new EventHandler(this.edPath_SizeChanged);
      this.edPath.Properties.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.Never;
      this.edPath.Properties.Buttons.Clear();
      tlpViewport.Controls.Add((Control) Paddings.Indent((Control) this.edPath, AnchorStyles.Left, 1), 1, 0);
      this.tlOptions = new Devart.Shell.UI.XtraTreeList.DTreeList();
      this.tlOptions.Name = "tlOptions";
      this.tlOptions.Columns.Add(new TreeListColumn()
      {
        FieldName = "DisplayName",
        Name = "colDisplayName",
        Visible = true
      });
      // The ascending sort on Position orders siblings by each child's Position value rather than
      // by insertion order.
      this.tlOptions.Columns.Add(new TreeListColumn()
      {
        FieldName = "Position",
        Name = "colPosition",
        Width = 24,
        SortOrder = SortOrder.Ascending
      });
      // The built-in find only searches display names. tlOptionsCustomRowFilter adds matches on
      // the captions inside pages.
      this.tlOptions.OptionsFind.FindFilterColumns = this.tlOptions.Columns[0].FieldName;
      this.tlOptions.EmptyViewMessageProvider = (IEmptyViewMessageProvider) new OptionsForm.OptionsEmptyViewMessageProvider();
      // The tree spans the page row and the separator row, so it runs down beside both.
      tlpViewport.SetRowSpan((Control) this.tlOptions, 2);
      tlpViewport.Controls.Add((Control) this.tlOptions, 0, 1);
      this.tlpPageArea = new DTableLayoutPanel();
      this.tlpPageArea.Name = "tlpPageArea";
      Paddings.Indent((Control) this.tlpPageArea, AnchorStyles.Left, 1);
      this.tlpPageArea.SuspendLayout();
      this.tlpPageArea.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
      this.tlpPageArea.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
      this.tlpPageArea.RowStyles.Add(new RowStyle(SizeType.AutoSize));
      this.tlpPageArea.ColumnCount = 1;
      this.tlpPageArea.RowCount = 2;
      // Shared placeholder shown in place of any page that is not a Control. It is added to the
      // page area here, so OpenPage never adds it again.
      this.lbFailureMessage = new DLabelControl();
      this.lbFailureMessage.Name = "lbFailureMessage";
      this.lbFailureMessage.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
      this.lbFailureMessage.Dock = DockStyle.Fill;
      this.lbFailureMessage.Text = ShellRes.OptionsForm_lbFailureMessage_Text;
      this.lbFailureMessage.Visible = false;
      this.lbFailureMessage.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
      this.lbFailureMessage.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
      this.tlpPageArea.Controls.Add((Control) this.lbFailureMessage, 0, 0);
      // Notice link under the page. OpenPage shows it only when the page has notification text to
      // show.
      this.tlpPageArea.Controls.Add((Control) (this.llNotice = new Devart.Shell.Controls.LinkLabel()
      {
        Name = "llNotice",
        AutoSize = true,
        Anchor = AnchorStyles.Left | AnchorStyles.Right,
        BorderStyle = BorderStyle.FixedSingle,
        TextAlign = ContentAlignment.MiddleCenter,
        UseCompatibleTextRendering = true,
        Padding = new Padding(2),
        Visible = false
      }), 0, 1);
      this.tlpPageArea.ResumeLayout();
      tlpViewport.Controls.Add((Control) this.tlpPageArea, 1, 1);
      tlpViewport.Controls.Add((Control) Paddings.Indent((Control) new Devart.Shell.UI.XtraEditors.DSeparator(DevExpress.XtraEditors.LabelLineOrientation.Horizontal), AnchorStyles.Left, 1), 1, 2);
      DTableLayoutPanel tlpButtons = new DTableLayoutPanel();
      tlpButtons.Name = "tlpButtons";
      tlpButtons.SuspendLayout();
      tlpButtons.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
      tlpButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
      tlpButtons.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
      tlpButtons.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
      tlpButtons.RowStyles.Add(new RowStyle(SizeType.AutoSize));
      tlpButtons.ColumnCount = 4;
      tlpButtons.RowCount = 1;
      DSimpleButton dsimpleButton1 = new DSimpleButton();
      dsimpleButton1.Name = "btResetDefaults";
      dsimpleButton1.Text = ShellRes.OptionsForm_btResetDefaults_Text;
      DSimpleButton dsimpleButton2 = dsimpleButton1;
      tlpButtons.Controls.Add((Control) dsimpleButton2, 0, 0);
      DSimpleButton dsimpleButton3 = new DSimpleButton();
      dsimpleButton3.Name = "btOK";
      dsimpleButton3.Text = GlossaryRes.OkButton;
      dsimpleButton3.DialogResult = DialogResult.OK;
      DSimpleButton dsimpleButton4 = dsimpleButton3;
      tlpButtons.Controls.Add((Control) dsimpleButton4, 2, 0);
      DSimpleButton dsimpleButton5 = new DSimpleButton();
      dsimpleButton5.Name = "btCancel";
      dsimpleButton5.Text = GlossaryRes.CancelButton;
      dsimpleButton5.DialogResult = DialogResult.Cancel;
      DSimpleButton dsimpleButton6 = dsimpleButton5;
      tlpButtons.Controls.Add((Control) dsimpleButton6, 3, 0);
      // OK closes with DialogResult.OK unless btOk_Click resets the result to None to keep the
      // dialog open.
      this.AcceptButton = (IButtonControl) dsimpleButton4;
      this.CancelButton = (IButtonControl) dsimpleButton6;
      this.btResetDefaults = dsimpleButton2;
      tlpButtons.ResumeLayout();
      tlpViewport.SetColumnSpan((Control) tlpButtons, 2);
      tlpViewport.Controls.Add((Control) tlpButtons, 0, 3);
      tlpViewport.ResumeLayout();
      this.Controls.Add((Control) tlpViewport);
      // Adorners draw border-only validation hints, with no hint text or icon. They are used to
      // highlight controls whose captions match the filter.
      this.auiManager = new AdornerUIManager(this.components);
      this.auiManager.Owner = (ContainerControl) this;
      this.auiManager.ValidationHintProperties.State = ValidationHintState.Indeterminate;
      this.auiManager.ValidationHintProperties.IndeterminateState.ShowBorder = true;
      this.auiManager.ValidationHintProperties.IndeterminateState.ShowHint = false;
      this.auiManager.ValidationHintProperties.IndeterminateState.ShowIcon = false;
      this.auiManager.ValidationHintProperties.IndeterminateState.ShowBackgroundMode = ValidationHintBackgroundMode.Default;
      this.UpdateAuiColors();
      dsimpleButton4.Click += new EventHandler(this.btOk_Click);
      this.btResetDefaults.Click += new EventHandler(this.btResetDefaults_Click);
      // BeforeFocusNode can veto the move when validation fails. AfterFocusNode opens the page of
      // the newly focused node.
      this.tlOptions.BeforeFocusNode += new BeforeFocusNodeEventHandler(this.tlOptions_BeforeFocusNode);
      this.tlOptions.AfterFocusNode += new NodeEventHandler(this.tlOptions_AfterFocusNode);
      this.tlOptions.CustomRowFilter += new CustomRowFilterEventHandler(this.tlOptionsCustomRowFilter);
      this.tlOptions.KeyDown += new KeyEventHandler(this.tlOptions_KeyDown);
      this.edFilter.ApplyFilter += new EventHandler<ApplyFilterEventArgs>(this.FilterChanged);
      this.llNotice.LinkClicked += new LinkLabelLinkClickedEventHandler(this.LinkLabel_OnLinkClicked);
    }

    protected override void Dispose(bool disposing) {
      if (disposing)
        this.components?.Dispose();
      base.Dispose(disposing);
    }

    internal string InitialNavigationPath {
      get {
        return this._initialNavigationPath;
      }
      set {
        this._initialNavigationPath = value;
      }
    }

    internal IOptionGroup OptionGroup {
      get {
        return this._group;
      }
      set {
        this._group = value;
      }
    }

    /// <summary>
    /// The icon is assigned once the window handle exists.
    /// </summary>
    protected override void CreateHandle() {
      base.CreateHandle();
      this.Icon = ServiceManager.Shell.ProductInfo.Icon;
    }

    protected override void OnLoad(EventArgs e) {
      base.OnLoad(e);
      if (this.DesignMode)
        return;
      // The tree is built and the initial page opened inside one update batch.
      this.tlOptions.BeginUpdate();
      try {
        // A parent id of -1 appends the top-level children at the root of the tree.
        this.AddOptions(((OptionService) ServiceManager.Options).RootNode, -1);
        this.OpenInitialPage();
      } finally {
        this.tlOptions.EndUpdate();
      }
    }

    protected override void OnShown(EventArgs e) {
      base.OnShown(e);
      // If OpenInitialPage found nothing, the null node makes SetActivePage pick the first valid
      // node in _allOptions.
      this.SetActivePage(this._currentOptionNode);
      this.tlOptions.NodesFiltered += new EventHandler(this.tlOptionsNodesFiltered);
    }

    protected override void OnClosed(EventArgs e) {
      // Stops a background caption scan that may still be running.
      this._filterManager.Cancel();
      base.OnClosed(e);
    }

    /// <summary>
    /// Help follows the page that is open now, and is empty when there is no page.
    /// </summary>
    protected override string HelpKeyword {
      get {
        return this._currentOptionNode?.OptionPage?.HelpKeyword ?? string.Empty;
      }
    }

    /// <summary>
    /// Unless OK already applied the changes, every page must agree to discard before the dialog
    /// closes. If one refuses, the close is cancelled and CheckChanges shows that page.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e) {
      if (this._isValid) {
        bool storeChanges = this.CheckChanges(false);
        if (storeChanges)
          this.EndEditWithoutSaveSettings();
        e.Cancel = !storeChanges;
      }
      base.OnClosing(e);
    }

    /// <summary>
    /// Ctrl+Tab and Ctrl+Shift+Tab cycle through pages. KeyPreview lets the form see the key first.
    /// Focus stays in the tree if it was there; otherwise it moves to the first tab stop in the
    /// page area.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e) {
      if (e.KeyCode == Keys.Tab && e.Control) {
        Control activeControl = this.ActiveControl;
        if (e.Shift)
          this.SelectPreviousPageNode();
        else
          this.SelectNextPageNode();
        e.Handled = true;
        if (activeControl == this.tlOptions)
          this.ActiveControl = (Control) this.tlOptions;
        else {
          this.ActiveControl = (Control) this.tlpPageArea;
          this.tlpPageArea.SelectNextControl((Control) this.tlpPageArea, true, true, true, false);
        }
      } else
        base.OnKeyDown(e);
    }

    /// <summary>
    /// Steps forward with wrap-around to the next valid node. For example, with 5 nodes and the
    /// current node at index 3, it tries 4, 0, 1, 2 and then 3. When there is no current node, it
    /// starts at index 0.
    /// </summary>
    private void SelectNextPageNode() {
      if (this._allOptions.Count == 0)
        return;
      int num1 = this._allOptions.Count;
      int num2 = this._allOptions.IndexOf(this._currentOptionNode);
      if (num2 < 0)
        num2 = -1;
      for (int index = 0; index < num1; ++index) {
        OptionsForm.DOptionNode allOption = this._allOptions[(num2 + index + 1) % num1];
        if (allOption.IsValid) {
          this.SetActivePage(allOption);
          break;
        }
      }
    }

    /// <summary>
    /// Mirror of SelectNextPageNode. With 5 nodes and the current node at index 1, the formula
    /// (5+1-i-1)%5 tries 0, 4, 3, 2 and then 1. When there is no current node, it starts at the
    /// last entry.
    /// </summary>
    private void SelectPreviousPageNode() {
      if (this._allOptions.Count == 0)
        return;
      int num1 = this._allOptions.Count;
      int num2 = this._allOptions.IndexOf(this._currentOptionNode);
      if (num2 < 0)
        num2 = num1;
      for (int index = 0; index < num1; ++index) {
        OptionsForm.DOptionNode allOption = this._allOptions[(num1 + num2 - index - 1) % num1];
        if (allOption.IsValid) {
          this.SetActivePage(allOption);
          break;
        }
      }
    }

    /// <summary>
    /// Focusing an already focused node raises no focus events, so that case opens the page
    /// directly. Any other node goes through BeforeFocusNode validation and then AfterFocusNode.
    /// </summary>
    private void SetActivePage(OptionsForm.DOptionNode node) {
      if (node == null) {
        this.SelectNextPageNode();
      } else {
        if (this.tlOptions.FocusedNode == node.TreeNode)
          this.OpenPage(node);
        else
          this.tlOptions.FocusedNode = node.TreeNode;
      }
    }

    /// <summary>
    /// A node with no page of its own shows the first of its direct children, stepping down as long
    /// as the next entry in _allOptions is a child. The depth-first order of _allOptions is what
    /// makes this work.
    /// </summary>
    private void OpenPage(OptionsForm.DOptionNode node) {
      this._lastVisibleOptionNode = node;
      while (!node.IsValid) {
        int index = this._allOptions.IndexOf(node) + 1;
        // An invalid node that is last in _allOptions has no child to show.
        if (index >= this._allOptions.Count)
          break;
        OptionsForm.DOptionNode allOption = this._allOptions[index];
        // The next entry in the list is not a child of the current node, so the descent stops
        // here.
        if (allOption.Source.Parent != node.Source)
          break;
        node = allOption;
      }
      // Reopening the current page does nothing, so focus round-trips do not reload it.
      if (node == this._currentOptionNode)
        return;
      this.tlpPageArea.SuspendLayout();
      try {
        (this._currentOptionNode?.OptionPage as Control)?.Hide();
        IOptionPage optionPage = node.OptionPage;
        Control control1 = optionPage as Control;
        // When the page is null or not a Control, the failure label is shown instead, and
        // InitOptions records empty captions for the node.
        if (control1 != null)
          this.lbFailureMessage.Hide();
        else {
          control1 = (Control) this.lbFailureMessage;
          this._filterManager.InitOptions(node);
        }
        // Runs only the first time a page control is shown. It caches the page's captions and
        // loads its values, from the group if one was given. A load exception is reported, but the
        // page is still added.
        if (control1.Parent != this.tlpPageArea) {
          if (optionPage != null) {
            this._filterManager.InitOptions(node);
            try {
              if (this._group != null)
                optionPage.LoadToControls(this._group);
              else
                optionPage.LoadToControls();
            } catch (Exception ex) {
              ServiceManager.HandleException((object) control1, ex);
            }
          }
          if (control1 is ContainerControl containerControl) {
            containerControl.SuspendLayout();
            try {
              // Page controls scale by font from a 6×13 base.
              containerControl.AutoScaleDimensions = new SizeF(6f, 13f);
              containerControl.AutoScaleMode = AutoScaleMode.Font;
            } finally {
              containerControl.ResumeLayout();
            }
          }
          this.tlpPageArea.Controls.Add(control1, 0, 0);
          control1.Dock = DockStyle.Fill;
        }
        control1.Show();
        bool isNoteVisible = false;
        bool flag = true;
        // Adds a left inset of 4 scaled pixels only for a BaseOptionsControl that has a bold,
        // lined group label near its top.
        this.tlpPageArea.Padding = !(control1 is BaseOptionsControl) || !OptionsForm.HasBoldGroupLabel(control1) ? Padding.Empty : new Padding(WinUtils.Scale(4), 0, 0, 0);
        if (optionPage != null) {
          flag = optionPage.IsPageAvailable;
          // The assignment sets the notice text even when the notice stays hidden. The notice
          // shows only if the page is unavailable or restricted and that text is not empty.
          isNoteVisible = (!flag || optionPage.HasRestrictions) && !string.IsNullOrEmpty(this.llNotice.Text = optionPage.NotificationText);
        }
        this.llNotice.Visible = isNoteVisible;
        this.btResetDefaults.Visible = optionPage != null && optionPage.CanResetPageDefaults;
        // An unavailable page is shown disabled, and its reset button is disabled too.
        this.btResetDefaults.Enabled = flag;
        control1.Enabled = flag;
      } finally {
        this.tlpPageArea.ResumeLayout();
      }
      // Set after layout resumes. The breadcrumb and the highlight adorners then follow the new
      // page.
      this._currentOptionNode = node;
      this.edPath.Properties.Nodes.Clear();
      this.edPath.Path = this.GetNodeFullName(this._currentOptionNode.TreeNode, this.edPath.Properties.PathSeparator);
      this.ApplyFilter();
    }

    /// <summary>
    /// Stops at the first page that fails. Nodes whose page was never created count as valid. Any
    /// exception is reported and gives false.
    /// </summary>
    private bool ValidateControls() {
      bool flag = true;
      IOptionPage control1 = (IOptionPage) null;
      try {
        for (int index = 0; index < this._allOptions.Count && flag; ++index) {
          OptionsForm.DOptionNode allOption = this._allOptions[index];
          flag &= allOption.ValidateControls();
        }
        return flag;
      } catch (Exception ex) {
        ServiceManager.HandleException((object) control1, ex);
      }
      return false;
    }

    /// <summary>
    /// Each node catches its own exception, so one failing page does not stop the others from
    /// applying.
    /// </summary>
    private void EndEditSettings() {
      foreach (OptionsForm.DOptionNode allOption in this._allOptions) {
        allOption.ApplyChanges();
      }
    }

    private void EndEditWithoutSaveSettings() {
      foreach (OptionsForm.DOptionNode allOption in this._allOptions) {
        allOption.DiscardChanges();
      }
    }

    /// <summary>
    /// Reads the last page path saved by SaveRegistryAdditionalInfo. A missing value gives an empty
    /// string.
    /// </summary>
    protected override void LoadRegistryAdditionalInfo(RegistryKey registryKey) {
      base.LoadRegistryAdditionalInfo(registryKey);
      this._registryLastPageId = (string) registryKey.GetValue("ActivePage", (object) string.Empty);
    }

    /// <summary>
    /// Saves the backslash-joined name path of the current node, for example "Text\General".
    /// </summary>
    protected override void SaveRegistryAdditionalInfo(RegistryKey registryKey) {
      base.SaveRegistryAdditionalInfo(registryKey);
      if (this._currentOptionNode == null)
        return;
      registryKey.SetValue("ActivePage", (object) this.GetNodePath(this._currentOptionNode.Source));
    }

    /// <summary>
    /// Resolves the navigation path first, and falls back to the saved registry path if that does
    /// not reach a named node. Leftover segments after the deepest matched node are passed to the
    /// page's NavigateToItem. For example, "Text\General\Font", where only "Text" and "General"
    /// match node names, opens General and navigates to "Font".
    /// </summary>
    private void OpenInitialPage() {
      string navigationPath = (string) null;
      string itemPath = (string) null;
      OptionNode optionNode1 = (OptionNode) null;
      if (!string.IsNullOrEmpty(this._initialNavigationPath))
        itemPath = this.GetFullPath(this._initialNavigationPath, out optionNode1);
      if (optionNode1 == null || string.IsNullOrEmpty(optionNode1.Name))
        itemPath = this.GetFullPath(this._registryLastPageId, out optionNode1);
      if (optionNode1 != null && !string.IsNullOrEmpty(optionNode1.Name))
        navigationPath = optionNode1.Name;
      OptionsForm.DOptionNode node = (OptionsForm.DOptionNode) null;
      // Matches by the source node's reference. A node left out of the tree by AddOptions is not
      // found, and OnShown then opens the first valid node instead.
      if (navigationPath != null) {
        foreach (OptionsForm.DOptionNode allOption in this._allOptions) {
          if (allOption.Source == optionNode1) {
            node = allOption;
            break;
          }
        }
      }
      if (node == null)
        return;
      this.OpenPage(node);
      if (string.IsNullOrEmpty(itemPath))
        return;
      IOptionPage nodePage = node?.OptionPage;
      if (nodePage == null)
        return;
      nodePage.NavigateToItem(itemPath);
    }

    /// <summary>
    /// Recursive and depth-first. Each tree row is appended and recorded in _allOptions before its
    /// children, which gives the order OpenPage and the Ctrl+Tab cycling rely on.
    /// </summary>
    private void AddOptions(OptionNode node, int parentNodeId) {
      foreach (OptionNode child in node.Children) {
        // With a group and a navigation path, only the top-level child whose Name equals the path
        // exactly is kept, together with its subtree. Deeper levels are never filtered.
        if (this._group == null || string.IsNullOrEmpty(this._initialNavigationPath) || node.Parent != null || !(this._initialNavigationPath != child.Name)) {
          TreeListNode parentNode = this.tlOptions.AppendNode((object) new object[2]
          {
            (object) child.DisplayName,
            (object) child.Position
          }, parentNodeId);
          OptionsForm.DOptionNode optionNode = new OptionsForm.DOptionNode(child, parentNode);
          parentNode.Tag = (object) optionNode;
          this._allOptions.Add(optionNode);
          this.AddOptions(child, parentNode.Id);
        }
      }
    }

    /// <summary>
    /// Climbs through the parents and stops at a null or unnamed node, so such a node adds nothing
    /// to the path. For example, General under Text gives "Text\General".
    /// </summary>
    private string GetNodePath(OptionNode node) {
      if (node == null || string.IsNullOrEmpty(node.Name))
        return (string) null;
      string nodePath = this.GetNodePath(node.Parent);
      if (nodePath == null)
        return node.Name;
      return string.Format(nodePath + "\\" + node.Name);
    }

    /// <summary>
    /// Walks the backslash-separated segments from the root, matching child names
    /// case-insensitively under the current culture, and stops at the first segment with no match.
    /// The out value is the deepest node matched. The result is the unmatched remainder, or null
    /// when every segment matched. For example, "A\B\x", with x unmatched, returns "x".
    /// </summary>
    private string GetFullPath(string id, out OptionNode node) {
      int num1 = 0;
      OptionService optionService = (OptionService) ServiceManager.GetService<IOptionService>();
      node = optionService.RootNode;
      while (num1 < id.Length) {
        int num2 = id.IndexOf('\\', num1);
        if (num2 < 0)
          num2 = id.Length;
        string str = id.Substring(num1, num2 - num1);
        OptionNode optionNode = (OptionNode) null;
        foreach (OptionNode child in node.Children) {
          if (child.Name.Equals(str, StringComparison.CurrentCultureIgnoreCase)) {
            optionNode = child;
            break;
          }
        }
        if (optionNode == null)
          break;
        node = optionNode;
        num1 = num2 + 1;
      }
      if (num1 >= id.Length)
        return (string) null;
      return id.Substring(num1);
    }

    /// <summary>
    /// Opens the edition comparison URL, or the product URL when the comparison URL is null.
    /// </summary>
    private void LinkLabel_OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
      MiscUtils.OpenLinkNewWindow(ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.EditionComparisonUrl) ?? ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.ProductUrl));
    }

    /// <summary>
    /// Setting DialogResult to None keeps the dialog open after a failed validation or a refused
    /// apply. Clearing _isValid after a successful apply makes OnClosing skip the discard check.
    /// </summary>
    private void btOk_Click(object sender, EventArgs e) {
      this.ActiveControl = (Control) null;
      if (this.ValidateControls()) {
        try {
          if (this.CheckChanges(true)) {
            this.EndEditSettings();
            this.DialogResult = DialogResult.OK;
            this._isValid = false;
          } else
            this.DialogResult = DialogResult.None;
        } catch (Exception ex) {
          ServiceManager.HandleException((object) this, ex);
        }
      } else
        this.DialogResult = DialogResult.None;
    }

    /// <summary>
    /// With true it asks each page whether its changes may be applied, and with false whether they
    /// may be discarded. The first refusal shows that page and returns false. An exception shows
    /// its message as a warning and also returns false.
    /// </summary>
    private bool CheckChanges(bool isCheckValidate) {
      try {
        foreach (OptionsForm.DOptionNode allOption in this._allOptions) {
          if (isCheckValidate && !allOption.BeforeApplyChanges((IWin32Window) this) || !isCheckValidate && !allOption.BeforeDiscardChanges((IWin32Window) this)) {
            this.SetActivePage(allOption);
            this.OpenPage(allOption);
            return false;
          }
        }
        return true;
      } catch (Exception ex) {
        ServiceManager.Messages.ShowWarning((IWin32Window) this, ex.Message);
      }
      return false;
    }

    protected override void OnHelpButtonClicked(CancelEventArgs e) {
      base.OnHelpButtonClicked(e);
      this.ShowHelp();
    }

    protected override void OnLookAndFeelChangedCore() => this.UpdateAuiColors();

    /// <summary>
    /// Any invalid created page blocks the focus change, so the user stays on the page that needs
    /// correcting.
    /// </summary>
    private void tlOptions_BeforeFocusNode(object sender, BeforeFocusNodeEventArgs e) {
      if (this.ValidateControls())
        return;
      e.CanFocus = false;
    }

    /// <summary>
    /// Rows whose tag is not a DOptionNode open nothing.
    /// </summary>
    private void tlOptions_AfterFocusNode(object sender, NodeEventArgs e) {
      if (!(e.Node?.Tag is OptionsForm.DOptionNode node))
        return;
      this.OpenPage(node);
    }

    /// <summary>
    /// Prepends the column-0 text of each ancestor followed by the separator, so the result ends
    /// with a separator. For example, Environment &gt; Fonts with "\" gives "Environment\Fonts\".
    /// </summary>
    private string GetNodeFullName(TreeListNode node, string separator) {
      if (node == null)
        return string.Empty;
      StringBuilder stringBuilder = new StringBuilder();
      while (node != null) {
        stringBuilder.Insert(0, separator).Insert(0, node.GetDisplayText((object) 0));
        node = node.ParentNode;
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// With a group id, sets every listed page option to its default inside an edit group, runs any
    /// custom reset, finishes the group, and then refreshes the page controls from the group.
    /// Without a group id, only a custom reset runs, and it is given a null group.
    /// </summary>
    private void btResetDefaults_Click(object sender, EventArgs e) {
      IOptionPage optionPage = this._currentOptionNode.OptionPage;
      if (optionPage == null || !optionPage.CanResetPageDefaults)
        return;
      string optionGroupId = optionPage.OptionGroupId;
      if (!string.IsNullOrEmpty(optionGroupId)) {
        IOptionGroup group = ServiceManager.Options.StartEditGroup(optionGroupId);
        try {
          IEnumerable<string> pageOptions = optionPage.PageOptions;
          if (pageOptions != null) {
            foreach (string str in pageOptions)
              group.SetValue(str, group.GetDefaultValue(str));
          }
          if (optionPage.CustomResetPageDefault)
            optionPage.ResetPageToDefault(group);
        } finally {
          ServiceManager.Options.FinishEditGroup(optionGroupId, false);
        }
        optionPage.UpdateFromGroup(group);
      } else {
        if (!optionPage.CustomResetPageDefault)
          return;
        optionPage.ResetPageToDefault((IOptionGroup) null);
      }
    }

    /// <summary>
    /// Right expands a collapsed node and Left collapses an expanded one. All other keys are left
    /// to the tree.
    /// </summary>
    private void tlOptions_KeyDown(object sender, KeyEventArgs e) {
      TreeListNode focusedNode = this.tlOptions.FocusedNode;
      if (focusedNode == null)
        return;
      if (e.KeyCode == Keys.Right && !focusedNode.Expanded)
        focusedNode.Expanded = true;
      else {
        if (e.KeyCode != Keys.Left || !focusedNode.Expanded)
          return;
        focusedNode.Expanded = false;
      }
    }

    /// <summary>
    /// Non-empty text with an incomplete cache first shows the tree's wait indicator and awaits the
    /// background scan. A declined or cancelled scan returns without filtering. Empty text clears
    /// the filter at once.
    /// </summary>
    private async void FilterChanged(object sender, ApplyFilterEventArgs args) {
      string searchText = args.Value?.Trim();
      if (!string.IsNullOrEmpty(searchText) && !this._filterManager.IsInitialized) {
        if (!this.tlOptions.IsWaiting)
          this.tlOptions.BeginWait();
        try {
          if (!await this._filterManager.TryInitialize())
            return;
        } catch (OperationCanceledException) {
          return;
        }
        // Reads the box again after the await, because the user may have typed more while the scan
        // ran.
        searchText = ((Control) this.edFilter).Text;
      }
      if (this.tlOptions.IsWaiting)
        this.tlOptions.EndWait();
      this.tlOptions.FindFilterText = searchText;
    }

    /// <summary>
    /// Refocuses the node last asked for and refreshes the highlights for the filtered view.
    /// </summary>
    private void tlOptionsNodesFiltered(object sender, EventArgs e) {
      this.tlOptions.FocusedNode = this._lastVisibleOptionNode?.TreeNode;
      this.ApplyFilter();
    }

    /// <summary>
    /// A row stays visible if the default find matches its display name, or if any cached caption
    /// of its page contains the filter text. With no filter, only the default result applies and
    /// the event is not marked handled.
    /// </summary>
    private void tlOptionsCustomRowFilter(object sender, CustomRowFilterEventArgs e) {
      e.Visible = e.IsFitDefaultFilter;
      if (string.IsNullOrEmpty(this.tlOptions.FindFilterText))
        return;
      e.Visible |= (e.Node.Tag as OptionsForm.DOptionNode)?.CheckFilterText(this._filterManager, this.tlOptions.FindFilterText) ?? false;
      e.Handled = true;
    }

    /// <summary>
    /// Colours the hint borders with the skin's search highlight colour, and shows the adorners
    /// when the current page has captions matching the filter. It runs from the constructor and on
    /// every look-and-feel change.
    /// </summary>
    private void UpdateAuiColors() {
      IVisualStyleService service = ServiceManager.GetService<IVisualStyleService>();
      ((ValidationHintAppearances) this.auiManager.ValidationHintAppearances).IndeterminateState.BorderColor = service.GetColor(SkinColors.SearchHighlight);
      int num = this._currentOptionNode?.GetOptionsForFilter(this._filterManager, this.tlOptions.FindFilterText)?.Length ?? 0;
      if (num > 0)
        this.auiManager.Show();
    }

    /// <summary>
    /// Highlights the controls on the current page whose captions match the filter, and hides all
    /// adorners when there are none. The hints are rebuilt only when the set of matches differs
    /// from the descriptions already tagged on them.
    /// </summary>
    private void ApplyFilter() {
      OptionsForm.OptionsDescription[] optionsForFilter = this._currentOptionNode?.GetOptionsForFilter(this._filterManager, this.tlOptions.FindFilterText);
      if (optionsForFilter != null && optionsForFilter.Length != 0) {
        HashSet<OptionsForm.OptionsDescription> descriptionSet = new HashSet<OptionsForm.OptionsDescription>();
        foreach (AdornerElement element in this.auiManager.Elements) {
          if (element is ValidationHint validationHint)
          {
            if (validationHint.Tag is OptionsForm.OptionsDescription tag)
              descriptionSet.Add(tag);
          }
        }
        // A different count forces a rebuild. Otherwise any match that is new to the set does. For
        // example, tagged {a,b} and matches [a,c] have the same count, but adding c succeeds, so
        // the hints are rebuilt.
        bool flag = optionsForFilter.Length != descriptionSet.Count;
        for (int index = 0; index < optionsForFilter.Length && !flag; ++index)
          flag |= descriptionSet.Add(optionsForFilter[index]);
        if (flag) {
          // Hint elements are reused and never removed. The list grows to fit the matches, and
          // surplus hints are detached by clearing their Tag and TargetElement.
          int count = Math.Max(this.auiManager.Elements.Count, optionsForFilter.Length);
          for (int index = 0; index < count; ++index) {
            if (this.auiManager.Elements.Count < index + 1)
              this.auiManager.Elements.Add((AdornerElement) new ValidationHint()
              {
                Visible = true
              });
            if (optionsForFilter.Length < index + 1)
            {
              this.auiManager.Elements[index].Tag = (object) null;
              this.auiManager.Elements[index].TargetElement = (object) null;
            }
            else
            {
              this.auiManager.Elements[index].Tag = (object) optionsForFilter[index];
              Control pageControl = this._currentOptionNode.OptionPage as Control;
              // The target is looked up by the caption's control path inside the page. It is null
              // when the page is not a Control or the path is not found.
              this.auiManager.Elements[index].TargetElement = (object) (pageControl != null ? OptionsForm.FindControlByName(pageControl, optionsForFilter[index].ControlPath) : null);
            }
          }
        }
        this.auiManager.Show();
      } else
        this.auiManager.Hide();
    }

    /// <summary>
    /// Follows a slash-separated path of control names below the parent, looking up each segment in
    /// the Controls collection by key. For example, "grp/cbWrap" finds cbWrap inside grp. It
    /// returns null as soon as a segment is missing.
    /// </summary>
    private static Control FindControlByName(Control parent, string path) {
      string name = path;
      int index = path.IndexOf('/');
      if (index != -1) {
        name = path.Substring(0, index);
        path = path.Substring(index + 1, path.Length - index - 1);
        Control child = parent.Controls[name];
        if (child != null)
          return OptionsForm.FindControlByName(child, path);
        return null;
      }
      return parent.Controls[name];
    }

    /// <summary>
    /// Looks only at the first five children of the page's first child, searching for a bold
    /// LabelControl that shows its line.
    /// </summary>
    private static bool HasBoldGroupLabel(Control control) {
      if (control.Controls.Count == 0)
        return false;
      int count = Math.Min(5, control.Controls[0].Controls.Count);
      for (int index = 0; index < count; ++index) {
        DevExpress.XtraEditors.LabelControl label = control.Controls[0].Controls[index] as DevExpress.XtraEditors.LabelControl;
        if (label != null && label.Font.Bold && label.LineVisible)
          return true;
      }
      return false;
    }

    private void edPath_SizeChanged(object sender, EventArgs e) {
      int height = this.edPath.Height;
      this.edFilter.Height = height;
    }

    /// <summary>
    /// One searchable caption: its lower-cased text with '&amp;' removed, the node that owns it,
    /// and the slash path of its control within the page. Equality needs the same owner reference,
    /// name and path. The hash uses only the name, so equal items always hash alike.
    /// </summary>
    [DebuggerDisplay("{Name} - {Path}")]
    private sealed class OptionsDescription
    {
      public readonly OptionNode Owner;
      public readonly string Name;
      public readonly string ControlPath;
      /// <summary>
      /// Shared empty result for nodes with no captions and for an empty filter.
      /// </summary>
      public static readonly OptionsForm.OptionsDescription[] EmptyDescriptions = new OptionsForm.OptionsDescription[0];

      public OptionsDescription(OptionNode owner, string name, string controlPath)
      {
        this.Owner = owner;
        this.Name = name;
        this.ControlPath = controlPath;
      }

      public override int GetHashCode() => this.Name.GetHashCode();

      public override bool Equals(object obj)
      {
        return obj is OptionsForm.OptionsDescription optionsDescription && (object) this.Owner == (object) optionsDescription.Owner && string.Equals(this.Name, optionsDescription.Name) && string.Equals(this.ControlPath, optionsDescription.ControlPath);
      }
    }

    /// <summary>
    /// Caption cache is static and keyed by option node, so it outlives each dialog. Entries come
    /// from pages the user opens and from one background scan of all valid nodes. The cache counts
    /// as complete when it holds an entry for every valid node counted at first construction.
    /// </summary>
    private class FilterManager
    {
      private static readonly ConcurrentDictionary<OptionNode, OptionsForm.OptionsDescription[]> _initOptionsFilterText = new ConcurrentDictionary<OptionNode, OptionsForm.OptionsDescription[]>();
      private static int _totalOptionCount = -1;
      private CancellationTokenSource _cts;

      public FilterManager()
      {
        // The valid nodes are counted only once, by the first instance. Later dialogs reuse that
        // count.
        if (OptionsForm.FilterManager._totalOptionCount >= 0)
          return;
        OptionsForm.FilterManager._totalOptionCount = 0;
        OptionsForm.FilterManager.CountOptionsRecursive(((OptionService) ServiceManager.Options).RootNode, ref OptionsForm.FilterManager._totalOptionCount);
      }

      public bool IsInitialized => OptionsForm.FilterManager._totalOptionCount == OptionsForm.FilterManager._initOptionsFilterText.Count;

      /// <summary>
      /// Takes captions from the live page control that is already shown. GetOrAdd keeps any
      /// existing entry, for example one from the background scan.
      /// </summary>
      public void InitOptions(OptionsForm.DOptionNode node)
      {
        if (!node.IsValid)
          return;
        IOptionPage optionPage = node.OptionPage;
        Control control = optionPage as Control;
        if (control != null)
          OptionsForm.FilterManager._initOptionsFilterText.GetOrAdd(node.Source, key => OptionsForm.FilterManager.GetOptions(node.Source, control));
        else
          OptionsForm.FilterManager._initOptionsFilterText.GetOrAdd(node.Source, key => OptionsForm.OptionsDescription.EmptyDescriptions);
      }

      /// <summary>
      /// Returns the current state as a completed task when the cache is complete or this instance
      /// has already started a scan, so each form scans at most once. Otherwise it starts
      /// InternalInitialize as a task.
      /// </summary>
      public Task<bool> TryInitialize()
      {
        if (this.IsInitialized || this._cts != null)
          return Task.FromResult<bool>(this.IsInitialized);
        this._cts = new CancellationTokenSource();
        return Task.Factory.StartNew<bool>(new Func<bool>(this.InternalInitialize));
      }

      /// <summary>
      /// Signals the token. The scan checks it before each node and throws
      /// OperationCanceledException, which FilterChanged catches.
      /// </summary>
      public void Cancel()
      {
        CancellationTokenSource cts = this._cts;
        if (cts == null)
          return;
        cts.Cancel();
      }

      /// <summary>
      /// Nodes not scanned yet have no entry and report no captions.
      /// </summary>
      public OptionsForm.OptionsDescription[] GetOptionInfo(OptionNode optionNode)
      {
        OptionsForm.OptionsDescription[] initOptionsHelp;
        if (!OptionsForm.FilterManager._initOptionsFilterText.TryGetValue(optionNode, out initOptionsHelp))
          initOptionsHelp = OptionsForm.OptionsDescription.EmptyDescriptions;
        return initOptionsHelp;
      }

      /// <summary>
      /// For each valid node without an entry, creates a temporary page, scans it and disposes it.
      /// Creation or scan failures store empty captions. Children are always visited, including
      /// those of invalid nodes.
      /// </summary>
      private static void InitOptionsRecursive(
        OptionNode node,
        CancellationToken cancellationToken)
      {
        cancellationToken.ThrowIfCancellationRequested();
        if (node.IsValid)
          OptionsForm.FilterManager._initOptionsFilterText.GetOrAdd(node, key =>
          {
            try
            {
              if (node.CreateOptionPage() is Control control)
              {
                try
                {
                  return OptionsForm.FilterManager.GetOptions(node, control);
                }
                finally
                {
                  control.Dispose();
                }
              }
            }
            catch
            {
            }
            return OptionsForm.OptionsDescription.EmptyDescriptions;
          });
        foreach (OptionNode child in node.Children)
          OptionsForm.FilterManager.InitOptionsRecursive(child, cancellationToken);
      }

      private static OptionsForm.OptionsDescription[] GetOptions(
        OptionNode node,
        Control control)
      {
        List<OptionsForm.OptionsDescription> descriptionList = new List<OptionsForm.OptionsDescription>();
        OptionsForm.FilterManager.ScanControl(node, descriptionList, control, (string) null);
        return descriptionList.ToArray();
      }

      /// <summary>
      /// The path starts empty for the page itself, gets the child's name one level down, and
      /// becomes "a/b" deeper, which matches FindControlByName. For example, "&amp;Word wrap" on
      /// cbWrap inside grp gives "word wrap" at "grp/cbWrap".
      /// </summary>
      private static void ScanControl(
        OptionNode node,
        List<OptionsForm.OptionsDescription> optionsDescriptions,
        Control control,
        string path)
      {
        path = path != null ? (path.Length != 0 ? string.Format("{0}/{1}", (object) path, (object) control.Name) : control.Name) : string.Empty;
        // Only visible labels and check edits count, and controls whose names start with "lbNote_"
        // are skipped. The recursion still visits every child.
        if (control.Visible && !control.Name.StartsWith("lbNote_") && (control is DevExpress.XtraEditors.LabelControl || control is DevExpress.XtraEditors.BaseCheckEdit))
        {
          string lower = control.Text?.Replace("&", "").ToLower();
          if (!string.IsNullOrEmpty(lower))
            optionsDescriptions.Add(new OptionsForm.OptionsDescription(node, lower, path));
        }
        foreach (Control control1 in control.Controls)
          OptionsForm.FilterManager.ScanControl(node, optionsDescriptions, control1, path);
      }

      /// <summary>
      /// Counts the same valid nodes the scan caches, so IsInitialized can compare the two totals.
      /// </summary>
      private static void CountOptionsRecursive(OptionNode node, ref int totalOptionCount)
      {
        if (node.IsValid)
          ++totalOptionCount;
        foreach (OptionNode child in node.Children)
          OptionsForm.FilterManager.CountOptionsRecursive(child, ref totalOptionCount);
      }

      private bool InternalInitialize()
      {
        OptionsForm.FilterManager.InitOptionsRecursive(((OptionService) ServiceManager.Options).RootNode, this._cts.Token);
        return true;
      }
    }

    /// <summary>
    /// Pairs an option node with its tree row and creates its page the first time the page is
    /// requested.
    /// </summary>
    [DebuggerDisplay("{Node}")]
    private class DOptionNode
    {
      private IOptionPage _optionPage;
      /// <summary>
      /// Set when creating the page threw, so creation is not retried and OptionPage stays null.
      /// </summary>
      private bool _disposedOptionPage;
      private OptionNode _source;
      private TreeListNode _treeNode;

      public OptionNode Source
      {
        get { return this._source; }
        set { this._source = value; }
      }

      public TreeListNode TreeNode
      {
        get { return this._treeNode; }
        set { this._treeNode = value; }
      }

      public IOptionPage OptionPage
      {
        get
        {
          // Only valid nodes get a page. An invalid node returns null.
          if (this.IsValid && this._optionPage == null && !this._disposedOptionPage)
          {
            try
            {
              this._optionPage = this.Source.CreateOptionPage();
            }
            catch (Exception ex)
            {
              ServiceManager.HandleException((object) this, ex);
              this._disposedOptionPage = true;
            }
          }
          return this._optionPage;
        }
      }

      public bool IsValid => this.Source.IsValid;

      public DOptionNode(OptionNode source, TreeListNode parentNode)
      {
        this.Source = source;
        this.TreeNode = parentNode;
      }

      /// <summary>
      /// Case-insensitive substring match against the cached captions. A null or empty filter
      /// matches every node.
      /// </summary>
      public bool CheckFilterText(FilterManager manager, string filterText)
      {
        string lower = filterText?.ToLower();
        if (!string.IsNullOrEmpty(lower))
        {
          foreach (OptionsForm.OptionsDescription description in manager.GetOptionInfo(this._source))
          {
            if (description.Name.Contains(lower))
              return true;
          }
          return false;
        }
        return true;
      }

      public OptionsForm.OptionsDescription[] GetOptionsForFilter(
        FilterManager manager,
        string filterText)
      {
        string lowerCaseFilterText = filterText?.ToLower();
        if (!string.IsNullOrEmpty(lowerCaseFilterText))
          return Array.FindAll<OptionsForm.OptionsDescription>(manager.GetOptionInfo(this._source), option => option.Name.Contains(lowerCaseFilterText));
        return OptionsForm.OptionsDescription.EmptyDescriptions;
      }

      /// <summary>
      /// These members use the field, not OptionPage, so pages that were never created are not
      /// created here and count as valid, agreeing and unchanged.
      /// </summary>
      public bool ValidateControls() => this._optionPage?.ValidateControls() ?? true;

      public bool BeforeApplyChanges(IWin32Window owner)
      {
        return this._optionPage?.BeforeApplyChanges(owner) ?? true;
      }

      public bool BeforeDiscardChanges(IWin32Window owner)
      {
        return this._optionPage?.BeforeDiscardChanges(owner) ?? true;
      }

      /// <summary>
      /// Exceptions are reported per page so that EndEditSettings can continue with the next node.
      /// </summary>
      public void ApplyChanges()
      {
        try
        {
          this._optionPage?.ApplyChanges();
        }
        catch (Exception ex)
        {
          ServiceManager.HandleException((object) this._optionPage, ex);
        }
      }

      public void DiscardChanges()
      {
        try
        {
          this._optionPage?.DiscardChanges();
        }
        catch (Exception ex)
        {
          ServiceManager.HandleException((object) this._optionPage, ex);
        }
      }
    }

    /// <summary>
    /// Message shown when the filter leaves the tree empty.
    /// </summary>
    private class OptionsEmptyViewMessageProvider : IEmptyViewMessageProvider
    {
      public string GetEmptyViewMessage(IDataView dataView) => ShellRes.OptionsForm_notFound_Message;
    }
  }
}
