/*
 * Shows a dialog with a tree of option categories on the left and the chosen category's option
 * page on the right. OnLoad fills the tree from the root option category and records every node,
 * depth-first, in `nodes`. Focusing a tree node calls ActivateTreeNode, which creates that node's
 * page on first use, places it in the page panel and loads its values. OK validates every created
 * page, asks each whether it may apply, then applies them all; any other close asks each page
 * whether it may discard, then discards. The active page's category path is saved to the registry
 * and, together with StyleName, picks the page shown when the form appears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.Common;
using Devart.Shell.Resources;
using Devart.Shell.Controls;
using Devart.Shell;
using Devart.Shell.UI;

namespace Devart.Shell.UI {
  internal class OptionsForm : SizeableDialog {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TableLayoutPanel mainPan;
    private System.Windows.Forms.FlowLayoutPanel pnButtons;
    private DevExpress.XtraEditors.SimpleButton btOK;
    private DevExpress.XtraEditors.SimpleButton btCancel;
    private DevExpress.XtraEditors.SimpleButton btHelp;
    private Devart.Shell.Controls.LineControl lbFooterPan;
    private OptionsTreeList treeView;
    private System.Windows.Forms.TableLayoutPanel pagePan;
    private DevExpress.XtraEditors.LabelControl lbFailureMessage;
    private Devart.Shell.Controls.LinkLabel llNotice;
    private DevExpress.XtraEditors.SimpleButton btResetDefaults;
    private DevExpress.XtraEditors.BreadCrumbEdit breadCrumbEdit;
    /// <summary>
    /// Holds the node passed to ActivateTreeNode. activeNode holds the node whose page is actually
    /// shown, which can be a descendant of this one.
    /// </summary>
    private TreeListNodeData selectedNodeData;
    private TreeListNodeData activeNode;
    private DevExpress.XtraTreeList.Columns.TreeListColumn colDisplayName;
    private DevExpress.XtraTreeList.Columns.TreeListColumn colPosition;
    private Devart.Shell.Controls.FilterEdit filterControl;
    private Devart.Shell.Controls.BorderControl filterBorder;
    private ShellBarManager barManger;
    private DevExpress.XtraBars.BarDockControl barTopDock;
    private DevExpress.XtraBars.BarDockControl barBottomDock;
    private DevExpress.XtraBars.BarDockControl barLeftDock;
    private DevExpress.XtraBars.BarDockControl barRightDock;
    /// <summary>
    /// Holds every TreeListNodeData in depth-first order. That order drives Ctrl+Tab cycling and
    /// the parent-to-first-child lookup in ActivateTreeNode. Dispose walks this list to dispose the
    /// pages.
    /// </summary>
    private ArrayList nodes = new ArrayList();
    /// <summary>
    /// Holds a backslash-separated category path read from the registry. It is empty when nothing
    /// was saved.
    /// </summary>
    private string activePage = string.Empty;

    public OptionsForm() {
      this.useRegistrySaving = true;

      InitializeComponent();
      SetResourceStrings();

      // Only these two IDE types get the product page title as a prefix, giving "<page title>:
      // <localized title>".
      if (ServiceManager.Shell.IdeType == IdeType.VisualStudio || ServiceManager.Shell.IdeType == IdeType.CodeWarrior)
        Text = ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.PageTitle) + ": " + Text;
    }

    /// <summary>
    /// Holds a category path that ExpandOptions tries before activePage. When OptionGroup is also
    /// set, FillTreeNodes uses it to limit the top-level categories.
    /// </summary>
    private string styleName;
    internal string StyleName { get => styleName; set => styleName = value; }

    private Devart.Shell.IOptionGroup optionGroup;
    internal Devart.Shell.IOptionGroup OptionGroup { get => optionGroup; set => optionGroup = value; }

    protected override void CreateHandle() {
      base.CreateHandle();
      Icon = ServiceManager.Shell.ProductInfo.Icon;
    }

    protected override void OnLoad(EventArgs args) {
      base.OnLoad(args);

      if (!DesignMode) {
        treeView.BeginUpdate();
        try {
          // A parent id of -1 makes the root's children top-level nodes. EndUpdate sits in finally
          // so repainting resumes even if filling throws.
          FillTreeNodes(((OptionService)ServiceManager.Options).RootOptionCategory, -1);
        } finally {
          treeView.EndUpdate();
        }
      }
    }

    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null)
          components.Dispose();

        // Pages are created lazily and owned by the form, so only the ones actually created are
        // disposed here.
        foreach (TreeListNodeData nodeData in nodes) {
          if (nodeData.OptionPage != null) {
            ((IDisposable)nodeData.OptionPage).Dispose();
            nodeData.OptionPage = null;
          }
        }
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Returns an empty keyword when no page is active or the active node's page failed to load.
    /// </summary>
    protected override string HelpKeyword { get => activeNode == null || activeNode.OptionPage == null ? string.Empty : activeNode.OptionPage.HelpKeyword; }

    protected override void OnVisibleChanged(EventArgs args) {
      base.OnVisibleChanged(args);
      if (Visible) {
        // Runs each time the form becomes visible, so the initial page is re-chosen on every show.
        ExpandOptions();
        UnsafeNativeMethods.SendMessage(this.Handle, 296, 3, 0);
        Invalidate(true);
      }
    }

    /// <summary>
    /// Stays true until OK succeeds. Clearing it makes OnClosing skip the discard pass after
    /// changes have already been applied.
    /// </summary>
    private bool closeFlag = true;
    protected override void OnClosing(CancelEventArgs args) {
      if (closeFlag) {
        // Asks each created page whether it may discard. If any refuses, that page is shown and
        // the close is cancelled.
        bool save = DiscardChanges(false);
        if (save)
          DiscardPageChanges();

        args.Cancel = !save;
      }

      base.OnClosing(args);
    }

    protected override void OnKeyDown(KeyEventArgs args) {
      // Ctrl+Tab moves forward and Ctrl+Shift+Tab moves back. KeyPreview lets the form see these
      // keys before the child controls. Focus stays in the tree if it was there; otherwise it
      // moves to the first tab stop inside the page panel.
      if ((args.KeyCode == Keys.Tab) && args.Control) {
        Control ctrl = ActiveControl;
        if (args.Shift)
          SelectPrevTreeNode();
        else
          SelectNextTreeNode();

        args.Handled = true;
        if (ctrl == treeView)
          ActiveControl = treeView;
        else {
          ActiveControl = pagePan;
          pagePan.SelectNextControl(pagePan, true, true, true, false);
        }
      } else
        base.OnKeyDown(args);
    }

    private void SelectNextTreeNode() {
      if (nodes.Count == 0) return;
      int count = nodes.Count;
      // When activeNode is not in the list, index -1 makes the scan start at entry 0.
      int index = nodes.IndexOf(activeNode);
      if (index < 0)
        index = -1;

      for (int i = 0; i < count; i++) {
        // Each entry after the current one is checked once, wrapping around. With count 5 and
        // index 3, entries 4, 0, 1, 2, 3 are checked. Categories without a page are skipped; if
        // none has a page, nothing changes.
        TreeListNodeData node = (TreeListNodeData)nodes[(index + i + 1) % count];
        if (node.IsPageAvailable) {
          SelectTreeNode(node);
          return;
        }
      }
    }

    private void SelectPrevTreeNode() {
      if (nodes.Count == 0) return;
      int count = nodes.Count;
      int index = nodes.IndexOf(activeNode);
      if (index < 0)
        index = count;

      for (int i = 0; i < count; i++) {
        // With count 5 and index 3, entries 2, 1, 0, 4, 3 are checked. Adding count keeps the left
        // operand of % non-negative. When activeNode is not found, index = count makes the scan
        // start at the last entry.
        TreeListNodeData node = (TreeListNodeData)nodes[(count + index - i - 1) % count];
        if (node.IsPageAvailable) {
          SelectTreeNode(node);
          return;
        }
      }
    }

    private void SelectTreeNode(TreeListNodeData node) {
      // A null node falls through to the next available page, which is how ExpandOptions picks a
      // default.
      if (node == null) {
        SelectNextTreeNode();
        return;
      }

      // Focusing a node that already has focus raises no AfterFocusNode, so it is activated
      // directly. Otherwise setting focus raises BeforeFocusNode (validation) and then
      // AfterFocusNode, which activates the node.
      if (treeView.FocusedNode == node.Node)
        ActivateTreeNode(node);
      else
        treeView.FocusedNode = node.Node;
    }

    private void ActivateTreeNode(TreeListNodeData node) {
      TreeListNodeData activeNodePrev = activeNode;
      selectedNodeData = node;

      // A category without its own page hands activation to its first child, repeating down the
      // tree. The child is the next entry in nodes because FillTreeNodes adds depth-first. When
      // the node is the last entry, the loop stops on it.
      while (!node.IsPageAvailable) {
        int indx = nodes.IndexOf(node) + 1;
        if (indx >= nodes.Count)
          break;
        TreeListNodeData child = (TreeListNodeData)nodes[indx];

        if (child.OptionCategory.ParentOptionCategory != node.OptionCategory)
          break;

        node = child;
      }

      // Returns early when the resolved node is already active, so re-clicking a category that
      // resolves to the same child does nothing.
      if (node == activeNodePrev)
        return;

      // Each node gets one creation attempt. LoadFailed stops retries after an exception. The page
      // class is created by name, with the category guid.
      if (node.IsPageAvailable && node.OptionPage == null && !node.LoadFailed) {
        try {
          node.OptionPage = (IOptionPage)Devart.Shell.Common.Utils.MiscUtils.CreateInstanceWithContainer(node.PageClassName, node.PageGuid);
        } catch (Exception ex) {
          ServiceManager.HandleException(this, ex);
          node.LoadFailed = true;
        }
      }

      Control control = null;
      // The failure label takes the page's place in the panel.
      if (node.LoadFailed) {
        control = lbFailureMessage;
      } else {
        control = (Control)node.OptionPage;
        lbFailureMessage.Visible = false;
      }

      if(control != null) {
        // Runs only the first time a control is placed. The page goes in row 0 and the notice link
        // in row 1. LoadToControls also runs only then, so edits survive switching pages. When
        // OptionGroup is set, values load from that group instead.
        if (control.Parent != pagePan) {
          pagePan.SuspendLayout();
          try {
            pagePan.Controls.Add(control, 0, 0);
            pagePan.Controls.Add(llNotice, 0, 1);
          } finally {
            pagePan.ResumeLayout();
          }

          control.Dock = DockStyle.Fill;
          try {
            if (node.OptionPage != null) {
              if (OptionGroup != null)
                node.OptionPage.LoadToControls(OptionGroup);
              else
                node.OptionPage.LoadToControls();
            }
          } catch (Exception ex) {
            ServiceManager.HandleException(control, ex);
          }
        }

        if(activeNodePrev != null && activeNodePrev.OptionPage != null)
          ((Control)activeNodePrev.OptionPage).Visible = false;
        // Adds 4 pixels of left padding when the page starts with a bold label that has a visible
        // line.
        pagePan.Padding = ExtendsBoldLabelVisible(control) ? new Padding(4, 0, 0, 0) : new Padding(0);
        control.BringToFront();
        control.Visible = true;

        // The failure label counts as showable. A page that reports itself unavailable is disabled
        // along with the reset button. Its notification text is shown only when that text is
        // non-empty.
        bool canShow = node.OptionPage == null || node.OptionPage.IsPageAvailable;
        bool notify = false;
        if (!canShow) {
          string msg = node.OptionPage.NotificationText;
          if (!string.IsNullOrEmpty(msg)) {
            llNotice.Text = msg;
            notify = true;
          }
        }

        if (notify) {
          // Centres the notice horizontally and places it 20 pixels above the panel bottom. With
          // Left 209, Width 458 and a notice 100 wide, the left edge is 209 + 229 - 50 = 388.
          int noticeLeft = pagePan.Left + pagePan.Width / 2 - llNotice.Width / 2;
          int noticeTop = pagePan.Top + pagePan.Height - llNotice.Height - 20;
          llNotice.Margin = new Padding(llNotice.Margin.Left - pagePan.Padding.Left, llNotice.Margin.Top, 4, llNotice.Margin.Bottom);
          llNotice.Location = new Point(noticeLeft, noticeTop);
          llNotice.BringToFront();
        }

        llNotice.Visible = notify;
        btResetDefaults.Visible = node.OptionPage != null && node.OptionPage.CanResetPageDefaults;
        btResetDefaults.Enabled = canShow;
        control.Enabled = canShow;
      }

      activeNode = node;
      // The breadcrumb is rebuilt from the tree's display texts on every activation.
      breadCrumbEdit.Properties.Nodes.Clear();
      breadCrumbEdit.Path = GetNodePath(activeNode.Node, breadCrumbEdit.Properties.PathSeparator);
    }

    private bool ExtendsBoldLabelVisible(Control control) {
      if (control.Controls.Count == 0) return false;
      // Looks at no more than the first five children of the page's first child control. A page
      // with no children returns false.
      int count = Math.Min(5, control.Controls[0].Controls.Count);
      for (int i = 0; i < count; i++) {
        LabelControl ctrl = control.Controls[0].Controls[i] as LabelControl;
        if (ctrl != null && ctrl.Font.Bold && ctrl.LineVisible)
          return true;
      }

      return false;
    }

    private bool ValidatePages() {
      bool valid = true;
      IOptionPage page = null;
      try {
        // Every created page is validated, not only the visible one. &= keeps calling the
        // remaining pages after a failure. An exception is reported against the page that threw,
        // and the method returns false.
        foreach (TreeListNodeData nodeData in nodes) {
          page = nodeData.OptionPage;
          if (page != null)
            valid &= page.ValidateControls();
        }

        return valid;
      } catch (Exception e) {
        ServiceManager.HandleException(page, e);
      }

      return false;
    }

    private void ApplyPageChanges() {
      foreach (TreeListNodeData nodeData in nodes) {
        if (nodeData.OptionPage != null) {
          try {
            // Each page applies inside its own try, so one failing page does not stop the others.
            nodeData.OptionPage.ApplyChanges();
          }
          catch (Exception e) {
            ServiceManager.HandleException(nodeData.OptionPage, e);
          }
        }
      }
    }

    private void DiscardPageChanges() {
      foreach (TreeListNodeData nodeData in nodes) {
        if (nodeData.OptionPage != null) {
          try {
            nodeData.OptionPage.DiscardChanges();
          }
          catch (Exception e) {
            ServiceManager.HandleException(nodeData.OptionPage, e);
          }
        }
      }
    }

    protected override void LoadRegistryAdditionalInfo(Microsoft.Win32.RegistryKey key) {
      base.LoadRegistryAdditionalInfo(key);
      this.activePage = (string)key.GetValue("ActivePage", string.Empty);
    }

    protected override void SaveRegistryAdditionalInfo(Microsoft.Win32.RegistryKey key) {
      base.SaveRegistryAdditionalInfo(key);
      // Writes the same backslash-separated Name path that FindChildOptionCategory parses. Nothing
      // is written when no page is active.
      if (activeNode != null)
        key.SetValue("ActivePage", GetCategoryPath(activeNode.OptionCategory));
    }

    private void ExpandOptions() {
      string pageName = null;
      string optionChildName = null;

      ScOptionCategory category = null;
      // StyleName is tried first. If it does not resolve to a category with a non-empty name, the
      // saved activePage is used. Any unmatched tail of the path is later passed to the page's
      // NavigateToItem.
      if (!string.IsNullOrEmpty(StyleName))
        optionChildName = FindChildOptionCategory(StyleName, out category);

      if (category == null || string.IsNullOrEmpty(category.Name))
        optionChildName = FindChildOptionCategory(activePage, out category);

      if (category != null && !string.IsNullOrEmpty(category.Name))
        pageName = category.Name;

      TreeListNodeData nodeData = null;
      if (pageName != null) {
        foreach (TreeListNodeData item in nodes) {
          if (item.OptionCategory == category) {
            nodeData = item;
            break;
          }
        }
      }

      // When nothing matched, nodeData is null and SelectTreeNode falls back to the first
      // available page.
      SelectTreeNode(nodeData);

      // Navigation happens only if the selection above has already created the node's page.
      if (!string.IsNullOrEmpty(optionChildName) && nodeData != null && nodeData.OptionPage != null)
        nodeData.OptionPage.NavigateToItem(optionChildName);
    }

    private void FillTreeNodes(ScOptionCategory parentOptionCategory, int parentId) {
      // Appends each category and then recurses into it, which gives `nodes` its depth-first
      // order. The Position column sorts siblings in ascending order.
      foreach (ScOptionCategory category in parentOptionCategory.OptionCategories) {
        // When both OptionGroup and StyleName are set, children of a category that has no parent
        // are kept only if their Name equals StyleName. Deeper levels are never filtered.
        if (!(OptionGroup == null || String.IsNullOrEmpty(StyleName) || parentOptionCategory.ParentOptionCategory != null ||
          StyleName == category.Name)) {
          continue;
        }

        DevExpress.XtraTreeList.Nodes.TreeListNode node = treeView.AppendNode(new object[] { category.DisplayName, category.Position }, parentId);
        TreeListNodeData data = new TreeListNodeData(category, node);
        node.Tag = data;
        nodes.Add(data);

        FillTreeNodes(category, node.Id);
      }
    }

    private string GetCategoryPath(ScOptionCategory category) {
      // Recursion stops at a null or unnamed ancestor. Category C under B under A under an unnamed
      // root yields "A\B\C".
      if (category == null || string.IsNullOrEmpty(category.Name))
        return null;

      string path = GetCategoryPath(category.ParentOptionCategory);
      if (path == null)
        return category.Name;

      return String.Format(path + "\\" + category.Name, new object[0]);
    }

    private string FindChildOptionCategory(string pathCategory, out ScOptionCategory category) {
      int start = 0;
      OptionService service = (OptionService)ServiceManager.GetService<Devart.Shell.IOptionService>();
      category = service.RootOptionCategory;
      // Walks down from the root one backslash-separated segment at a time, matching Name
      // case-insensitively, and stops at the first unmatched segment. For "A\B\x\y" where only A
      // and B exist, category becomes B and "x\y" is returned. An empty or fully matched path
      // returns null.
      while (start < pathCategory.Length) {
        int end = pathCategory.IndexOf('\\', start);
        if (end < 0)
          end = pathCategory.Length;

        string name = pathCategory.Substring(start, end - start);
        ScOptionCategory child = null;
        foreach (ScOptionCategory item in category.OptionCategories) {
          if (item.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
            child = item;
            break;
          }
        }

        if (child == null)
          break;

        category = child;
        start = end + 1;
      }

      if (start >= pathCategory.Length)
        return null;
      else
        return  pathCategory.Substring(start);
    }

    #region Constructor

    /// <summary>
    /// The main table has columns split 30/70. Its rows are: filter and breadcrumb; an 8-pixel gap;
    /// the tree (spanning two rows) and page panel; the footer line; and the reset button with
    /// OK/Cancel. Texts set here are replaced by SetResourceStrings.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.mainPan = new System.Windows.Forms.TableLayoutPanel();
      this.filterBorder = new Devart.Shell.Controls.BorderControl();
      this.filterControl = new Devart.Shell.Controls.FilterEdit();
      this.breadCrumbEdit = new DevExpress.XtraEditors.BreadCrumbEdit();
      this.treeView = new OptionsTreeList();
      this.colDisplayName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
      this.colPosition = new DevExpress.XtraTreeList.Columns.TreeListColumn();
      this.pagePan = new System.Windows.Forms.TableLayoutPanel();
      this.lbFooterPan = new Devart.Shell.Controls.LineControl();
      this.btResetDefaults = new DevExpress.XtraEditors.SimpleButton();
      this.pnButtons = new System.Windows.Forms.FlowLayoutPanel();
      this.btCancel = new DevExpress.XtraEditors.SimpleButton();
      this.btOK = new DevExpress.XtraEditors.SimpleButton();
      this.btHelp = new DevExpress.XtraEditors.SimpleButton();
      this.lbFailureMessage = new DevExpress.XtraEditors.LabelControl();
      this.llNotice = new Devart.Shell.Controls.LinkLabel();
      this.barManger = new ShellBarManager(this.components);
      this.barTopDock = new DevExpress.XtraBars.BarDockControl();
      this.barBottomDock = new DevExpress.XtraBars.BarDockControl();
      this.barLeftDock = new DevExpress.XtraBars.BarDockControl();
      this.barRightDock = new DevExpress.XtraBars.BarDockControl();
      this.mainPan.SuspendLayout();
      this.filterBorder.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.breadCrumbEdit)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.breadCrumbEdit.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.treeView)).BeginInit();
      this.pnButtons.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.barManger)).BeginInit();
      this.SuspendLayout();
      // 
      // mainPan
      // 
      this.mainPan.ColumnCount = 2;
      this.mainPan.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.Percent, 30F));
      this.mainPan.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.Percent, 70F));
      this.mainPan.Controls.Add(this.filterBorder, 0, 0);
      this.mainPan.Controls.Add(this.breadCrumbEdit, 1, 0);
      this.mainPan.Controls.Add(this.treeView, 0, 2);
      this.mainPan.Controls.Add(this.pagePan, 1, 2);
      this.mainPan.Controls.Add(this.lbFooterPan, 1, 3);
      this.mainPan.Controls.Add(this.btResetDefaults, 0, 4);
      this.mainPan.Controls.Add(this.pnButtons, 1, 4);
      this.mainPan.Dock = System.Windows.Forms.DockStyle.Fill;
      this.mainPan.Location = new System.Drawing.Point(8, 8);
      this.mainPan.Margin = new System.Windows.Forms.Padding(2);
      this.mainPan.Name = "tlpLayout";
      this.mainPan.RowCount = 5;
      this.mainPan.RowStyles.Add(new RowStyle());
      this.mainPan.RowStyles.Add(new RowStyle(SizeType.Absolute, 8F));
      this.mainPan.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
      this.mainPan.RowStyles.Add(new RowStyle());
      this.mainPan.RowStyles.Add(new RowStyle());
      this.mainPan.Size = new System.Drawing.Size(668, 427);
      this.mainPan.TabIndex = 0;
      // 
      // filterBorder
      // 
      this.filterBorder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.filterBorder.Controls.Add(this.filterControl);
      this.filterBorder.Location = new System.Drawing.Point(1, 1);
      this.filterBorder.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
      this.filterBorder.Name = "filterBorder";
      this.filterBorder.Padding = new System.Windows.Forms.Padding(1);
      this.filterBorder.Size = new System.Drawing.Size(191, 22);
      this.filterBorder.TabIndex = 8;
      this.filterBorder.UseCustomActiveControlTracking = false;
      // 
      // filterControl
      // 
      this.filterControl.MenuManager = this.barManger;
      this.filterControl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.filterControl.EditorAutoHeight = false;
      this.filterControl.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.filterControl.Location = new System.Drawing.Point(1, 1);
      this.filterControl.Margin = new System.Windows.Forms.Padding(0);
      this.filterControl.Name = "filterControl";
      this.filterControl.ReadOnly = false;
      this.filterControl.ShowCount = false;
      this.filterControl.ShowImage = true;
      this.filterControl.Size = new System.Drawing.Size(189, 20);
      this.filterControl.TabIndex = 7;
      this.filterControl.ToolTip = "Type filter string here.";
      this.filterControl.ApplyFilter += new System.EventHandler<ApplyFilterEventArgs>(this.filterControl_ApplyFilter);
      // 
      // breadCrumbEdit
      // 
      this.breadCrumbEdit.Dock = System.Windows.Forms.DockStyle.Fill;
      this.breadCrumbEdit.Enabled = false;
      this.breadCrumbEdit.Location = new System.Drawing.Point(209, 1);
      this.breadCrumbEdit.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
      this.breadCrumbEdit.Name = "breadCrumbEdit";
      this.breadCrumbEdit.Size = new System.Drawing.Size(458, 22);
      this.breadCrumbEdit.TabIndex = 9;
      // 
      // treeView
      // 
      this.treeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.treeView.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.colDisplayName,
            this.colPosition});
      this.treeView.Location = new System.Drawing.Point(1, 33);
      this.treeView.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
      this.treeView.Name = "treeView";
      this.treeView.OptionsBehavior.Editable = false;
      this.treeView.OptionsFind.FindFilterColumns = "DisplayName";
      this.treeView.OptionsSelection.EnableAppearanceFocusedCell = false;
      this.treeView.OptionsView.ShowColumns = false;
      this.treeView.OptionsView.ShowHorzLines = false;
      this.treeView.OptionsView.ShowIndicator = false;
      this.treeView.OptionsView.ShowVertLines = false;
      this.mainPan.SetRowSpan(this.treeView, 2);
      this.treeView.Size = new System.Drawing.Size(191, 361);
      this.treeView.TabIndex = 1;
      this.treeView.TreeLineStyle = DevExpress.XtraTreeList.LineStyle.Percent50;
      this.treeView.BeforeFocusNode += new DevExpress.XtraTreeList.BeforeFocusNodeEventHandler(this.treeView_BeforeFocusNode);
      this.treeView.AfterFocusNode += new DevExpress.XtraTreeList.NodeEventHandler(this.treeView_AfterFocusNode);
      this.treeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeView_KeyDown);
      // 
      // colDisplayName
      // 
      this.colDisplayName.FieldName = "DisplayName";
      this.colDisplayName.Name = "colDisplayName";
      this.colDisplayName.Visible = true;
      this.colDisplayName.VisibleIndex = 0;
      // 
      // colPosition
      // 
      this.colPosition.FieldName = "Position";
      this.colPosition.Name = "colPosition";
      this.colPosition.SortOrder = System.Windows.Forms.SortOrder.Ascending;
      this.colPosition.Width = 24;
      // 
      // pagePan
      // 
      this.pagePan.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 457F));
      this.pagePan.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pagePan.Location = new System.Drawing.Point(209, 33);
      this.pagePan.Margin = new System.Windows.Forms.Padding(8, 0, 0, 8);
      this.pagePan.Name = "pageArea";
      this.pagePan.RowCount = 2;
      this.pagePan.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
      this.pagePan.RowStyles.Add(new RowStyle());
      this.pagePan.Size = new System.Drawing.Size(458, 350);
      this.pagePan.TabIndex = 2;
      // 
      // lbFooterPan
      // 
      this.lbFooterPan.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.lbFooterPan.AutoSizeMode = LabelAutoSizeMode.None;
      this.lbFooterPan.LineLocation = DevExpress.XtraEditors.LineLocation.Bottom;
      this.lbFooterPan.LineVisible = true;
      this.lbFooterPan.Location = new System.Drawing.Point(209, 392);
      this.lbFooterPan.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
      this.lbFooterPan.Name = "lbFooterPan";
      this.lbFooterPan.Size = new System.Drawing.Size(458, 2);
      this.lbFooterPan.TabIndex = 3;
      // 
      // btResetDefaults
      // 
      this.btResetDefaults.Location = new System.Drawing.Point(1, 403);
      this.btResetDefaults.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
      this.btResetDefaults.Name = "btResetDefaults";
      this.btResetDefaults.Size = new System.Drawing.Size(110, 23);
      this.btResetDefaults.TabIndex = 9;
      this.btResetDefaults.Text = "&Reset Page Defaults";
      this.btResetDefaults.Visible = false;
      this.btResetDefaults.Click += new System.EventHandler(this.btResetDefaults_Click);
      // 
      // pnButtons
      // 
      this.pnButtons.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.pnButtons.AutoSize = true;
      this.pnButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.pnButtons.Controls.Add(this.btCancel);
      this.pnButtons.Controls.Add(this.btOK);
      this.pnButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
      this.pnButtons.Location = new System.Drawing.Point(201, 395);
      this.pnButtons.Margin = new System.Windows.Forms.Padding(0);
      this.pnButtons.Name = "pnButtons";
      this.pnButtons.Size = new System.Drawing.Size(466, 31);
      this.pnButtons.TabIndex = 50;
      // 
      // btCancel
      // 
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.Location = new System.Drawing.Point(391, 8);
      this.btCancel.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size(75, 23);
      this.btCancel.TabIndex = 52;
      this.btCancel.Text = "&Cancel";
      // 
      // btOK
      // 
      this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btOK.Location = new System.Drawing.Point(308, 8);
      this.btOK.Margin = new System.Windows.Forms.Padding(0, 8, 8, 0);
      this.btOK.Name = "btOK";
      this.btOK.Size = new System.Drawing.Size(75, 23);
      this.btOK.TabIndex = 51;
      this.btOK.Text = "&OK";
      this.btOK.Click += new System.EventHandler(this.btnOK_Click);
      // 
      // btHelp
      // 
      this.btHelp.Location = new System.Drawing.Point(0, 0);
      this.btHelp.Name = "btHelp";
      this.btHelp.Size = new System.Drawing.Size(75, 23);
      this.btHelp.TabIndex = 0;
      // 
      // lbFailureMessage
      // 
      this.lbFailureMessage.Appearance.Options.UseTextOptions = true;
      this.lbFailureMessage.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
      this.lbFailureMessage.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
      this.lbFailureMessage.AutoSizeMode = LabelAutoSizeMode.None;
      this.lbFailureMessage.Location = new System.Drawing.Point(0, 0);
      this.lbFailureMessage.Name = "lbFailureMessage";
      this.lbFailureMessage.Size = new System.Drawing.Size(75, 14);
      this.lbFailureMessage.TabIndex = 0;
      this.lbFailureMessage.Text = "An error occurred loading this property page";
      // 
      // llNotice
      // 
      this.llNotice.AutoSize = true;
      this.llNotice.Dock = this.pagePan.Dock;
      this.llNotice.BorderStyle = BorderStyle.FixedSingle;
      this.llNotice.Location = new System.Drawing.Point(0, 0);
      this.llNotice.Margin = new System.Windows.Forms.Padding(2, 7, 2, 0);
      this.llNotice.Name = "llNotice";
      this.llNotice.Padding = new System.Windows.Forms.Padding(2);
      this.llNotice.Size = new System.Drawing.Size(6, 23);
      this.llNotice.TabIndex = 6;
      this.llNotice.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.llNotice.UseCompatibleTextRendering = true;
      this.llNotice.Visible = false;
      this.llNotice.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llUpgradeNotice_LinkClicked);
      // 
      // barManger
      // 
      this.barManger.AllowCustomization = false;
      this.barManger.AllowQuickCustomization = false;
      this.barManger.AllowShowToolbarsPopup = false;
      this.barManger.DockControls.Add(this.barTopDock);
      this.barManger.DockControls.Add(this.barBottomDock);
      this.barManger.DockControls.Add(this.barLeftDock);
      this.barManger.DockControls.Add(this.barRightDock);
      this.barManger.Form = this;
      this.barManger.MaxItemId = 0;
      // 
      // barTopDock
      // 
      this.barTopDock.CausesValidation = false;
      this.barTopDock.Dock = System.Windows.Forms.DockStyle.Top;
      this.barTopDock.Location = new System.Drawing.Point(8, 8);
      this.barTopDock.Manager = this.barManger;
      this.barTopDock.Size = new System.Drawing.Size(668, 0);
      // 
      // barBottomDock
      // 
      this.barBottomDock.CausesValidation = false;
      this.barBottomDock.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.barBottomDock.Location = new System.Drawing.Point(8, 435);
      this.barBottomDock.Manager = this.barManger;
      this.barBottomDock.Size = new System.Drawing.Size(668, 0);
      // 
      // barLeftDock
      // 
      this.barLeftDock.CausesValidation = false;
      this.barLeftDock.Dock = System.Windows.Forms.DockStyle.Left;
      this.barLeftDock.Location = new System.Drawing.Point(8, 8);
      this.barLeftDock.Manager = this.barManger;
      this.barLeftDock.Size = new System.Drawing.Size(0, 427);
      // 
      // barRightDock
      // 
      this.barRightDock.CausesValidation = false;
      this.barRightDock.Dock = System.Windows.Forms.DockStyle.Right;
      this.barRightDock.Location = new System.Drawing.Point(676, 8);
      this.barRightDock.Manager = this.barManger;
      this.barRightDock.Size = new System.Drawing.Size(0, 427);
      // 
      // OptionsForm
      // 
      this.Appearance.Options.UseFont = true;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AcceptButton = this.btOK;
      this.CancelButton = this.btCancel;
      this.ClientSize = new System.Drawing.Size(684, 443);
      this.Controls.Add(this.mainPan);
      this.Controls.Add(this.barLeftDock);
      this.Controls.Add(this.barRightDock);
      this.Controls.Add(this.barBottomDock);
      this.Controls.Add(this.barTopDock);
      this.KeyPreview = true;
      this.MinimumSize = new System.Drawing.Size(700, 482);
      this.Name = "OptionsForm";
      this.Padding = new System.Windows.Forms.Padding(8);
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Options";
      this.mainPan.ResumeLayout(false);
      this.mainPan.PerformLayout();
      this.filterBorder.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.breadCrumbEdit.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.breadCrumbEdit)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.treeView)).EndInit();
      this.pnButtons.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.barManger)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Runs after InitializeComponent and overwrites the designer texts with localized ones.
    /// </summary>
    private void SetResourceStrings() {
      btOK.Text = ShellRes.OptionsForm_btOK_Text;
      btCancel.Text = ShellRes.OptionsForm_btCancel_Text;
      lbFailureMessage.Text = ShellRes.OptionsForm_lbFailureMessage_Text;

      Text = ShellRes.OptionsForm_this_Text;
      btResetDefaults.Text = ShellRes.OptionsForm_btResetDefaults_Text;

      filterControl.ToolTip = ShellRes.OptionsForm_filterControl_ToolTip;
    }

    #endregion

    #region simple button clicks
    void llUpgradeNotice_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
      // Hands the product's web page string to the active page. The notice is visible only while
      // that page reports itself unavailable.
      activeNode.OptionPage.PerformLinkAction(ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.WebPage));
    }

    private void btnOK_Click(object sender, EventArgs e) {
      // Clearing ActiveControl takes focus off the page editor before pages are validated.
      ActiveControl = null;
      if (ValidatePages()) {
        try {
          // DialogResult.None keeps the dialog open when a page refuses. On success, closeFlag is
          // cleared so OnClosing skips the discard pass.
          if (!DiscardChanges(true))
            DialogResult = DialogResult.None;
          else {
            ApplyPageChanges();
            DialogResult = DialogResult.OK;
            this.closeFlag = false;
          }
        }
        catch (Exception exc) {
          ServiceManager.HandleException(this, exc);
        }
      }
      else
        DialogResult = DialogResult.None;
    }

    /// <summary>
    /// checkOnly true asks BeforeApplyChanges and false asks BeforeDiscardChanges. The pass stops
    /// at the first page that refuses, shows that page and returns false. Pages never created are
    /// skipped. An exception shows its message as a warning and yields false.
    /// </summary>
    private bool DiscardChanges(bool checkOnly) {
      try {
        foreach (TreeListNodeData nodeData in nodes) {
          if (nodeData.OptionPage != null) {
            if (checkOnly) {
              if (!nodeData.OptionPage.BeforeApplyChanges(this)) {
                // Page contains invalid data and should not be closed
                SelectTreeNode(nodeData);
                ActivateTreeNode(nodeData);
                return false;
              }
            } else {
              if (!nodeData.OptionPage.BeforeDiscardChanges(this)) {
                // Page contains invalid data and should not be closed
                SelectTreeNode(nodeData);
                ActivateTreeNode(nodeData);
                return false;
              }
            }
          }
        }

        return true;
      } catch (Exception e) {
        ServiceManager.Messages.ShowWarning(this, e.Message);
      }

      return false;
    }

    protected override void OnHelpButtonClicked(CancelEventArgs e) {
      base.OnHelpButtonClicked(e);
      ShowHelp();
    }
    #endregion

    #region Common TreeNode functions
    [System.Diagnostics.DebuggerDisplay("{Node}")]
    private class TreeListNodeData {
      private ScOptionCategory optionCategory;
      public ScOptionCategory OptionCategory { get => optionCategory; set => optionCategory = value; }

      private DevExpress.XtraTreeList.Nodes.TreeListNode node;
      public DevExpress.XtraTreeList.Nodes.TreeListNode Node { get => node; set => node = value; }

      public TreeListNodeData(ScOptionCategory optionCategory, DevExpress.XtraTreeList.Nodes.TreeListNode node) {
        OptionCategory = optionCategory;
        this.Node = node;
      }

      private IOptionPage optionPage;
      public IOptionPage OptionPage { get => optionPage; set => optionPage = value; }

      public Guid PageGuid => OptionCategory.CategoryGuid;

      public string PageClassName => OptionCategory.ClassName;

      /// <summary>
      /// A category needs both a Name and a ClassName to own a page. Others act as containers that
      /// ActivateTreeNode descends through.
      /// </summary>
      public bool IsPageAvailable => !string.IsNullOrEmpty(OptionCategory.Name) && !string.IsNullOrEmpty(OptionCategory.ClassName);

      private bool loadFailed = false;
      public bool LoadFailed { get => loadFailed; set => loadFailed = value; }
    }

    #endregion

    #region TreeList white magic

    /// <summary>
    /// Replaces each row's accessible name with the full display-name path of its category.
    /// </summary>
    internal class OptionsTreeList : DevExpress.XtraTreeList.TreeList {
      public class OptionsAccessibleTreeList : DevExpress.XtraTreeList.Accessibility.TreeListAccessibleDataRow {

        public OptionsAccessibleTreeList(DevExpress.XtraTreeList.TreeList parentGrid, int rowHandle) : base(parentGrid, rowHandle) { }

        protected override string GetAccessibleRowName() {
          // Builds the path upward, e.g. "A/B/C", stopping at a category with an empty
          // DisplayName. It falls back to the base name when there is no node, no data or no path.
          DevExpress.XtraTreeList.Nodes.TreeListNode node = this.TreeList.GetNodeAt(this.Bounds.X, this.Bounds.Y);
          if (node != null) {
            TreeListNodeData data = node.Tag as TreeListNodeData;
            if (data != null) {
              ScOptionCategory optionCategory = data.OptionCategory;
              StringBuilder path = new StringBuilder();
              while (optionCategory != null && !string.IsNullOrEmpty(optionCategory.DisplayName)) {
                if (path.Length > 0)
                  path.Insert(0, "/");
                path.Insert(0, optionCategory.DisplayName);
                optionCategory = optionCategory.ParentOptionCategory;
              }

              if (path.Length > 0)
                return path.ToString();
            }
          }
          return base.GetAccessibleRowName();
        }
      }
      protected override DevExpress.Accessibility.IAccessibleGridRow CreateAccessibleDataRow(int rowHandle) {
        return new OptionsAccessibleTreeList(this, rowHandle);
      }
    }

    #endregion

    private void treeView_BeforeFocusNode(object sender, DevExpress.XtraTreeList.BeforeFocusNodeEventArgs e) {
      // Any invalid created page blocks moving focus to another node.
      if (!ValidatePages())
        e.CanFocus = false;
    }

    private void treeView_AfterFocusNode(object sender, DevExpress.XtraTreeList.NodeEventArgs e) {
      ActivateTreeNode(e.Node.Tag as TreeListNodeData);
    }

    private string GetNodePath(DevExpress.XtraTreeList.Nodes.TreeListNode node, string delim) {
    if (node == null)
    return string.Empty;

    StringBuilder path = new StringBuilder();
    while (node != null) {
        // Each ancestor's first-column text is put in front, followed by the delimiter. Node C
        // under B under A with "\" gives "A\B\C\".
        path.Insert(0, delim).Insert(0, node.GetDisplayText(0));
        node = node.ParentNode;
      }

      return path.ToString();
    }

    private void btResetDefaults_Click(object sender, EventArgs e) {
      if (!activeNode.OptionPage.CanResetPageDefaults)
        return;

      // With a group id, every listed option is set to its default inside an edit group, then the
      // optional custom reset runs. The group edit is finished in finally, and the page then
      // refreshes from the group. Without a group id, only the custom reset runs.
      string groupId = activeNode.OptionPage.OptionGroupId;

      if (!string.IsNullOrEmpty(groupId)) {
        Devart.Shell.IOptionGroup group = (Devart.Shell.IOptionGroup)ServiceManager.Options.StartEditGroup(groupId);
        try {
          IEnumerable<string> options = activeNode.OptionPage.PageOptions;
          if (options != null) {
            foreach (string item in options)
              group.SetValue(item, ((Devart.Shell.IOptionGroup)group).GetDefaultValue(item));
          }

          if (activeNode.OptionPage.CustomResetPageDefault)
            activeNode.OptionPage.ResetPageToDefault(group);
        } finally {
          ServiceManager.Options.FinishEditGroup(groupId, false);
        }

        activeNode.OptionPage.UpdateFromGroup(group);
      } else {
        if (activeNode.OptionPage.CustomResetPageDefault)
          activeNode.OptionPage.ResetPageToDefault(null);
      }
    }

    private void treeView_KeyDown(object sender, KeyEventArgs e) {
      DevExpress.XtraTreeList.Nodes.TreeListNode node = treeView.FocusedNode;
      // Right expands the focused node if collapsed; Left collapses it if expanded.
      if (e.KeyCode == Keys.Right && !node.Expanded) {
        node.Expanded = true;
      } else if (e.KeyCode == Keys.Left && node.Expanded) {
        node.Expanded = false;
      }
    }

    private void filterControl_ApplyFilter(object sender, ApplyFilterEventArgs e) {
      // The text filters the tree on DisplayName. ExpandAll makes matches inside collapsed
      // branches visible.
      treeView.FindFilterText = e.Value;
      treeView.ExpandAll();
    }
  }
}
