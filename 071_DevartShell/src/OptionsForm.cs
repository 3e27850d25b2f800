/*
 * Hosts an options dialog with a tree of option nodes on the left and the selected node's page
 * control on the right. On load, the option service's node hierarchy is walked depth-first: a tree
 * node is appended for each node and a holder for it is added to nodesOrder. Ctrl+Tab cycling,
 * validation, apply, discard and restoring the last page all walk that list in the same order.
 * Focusing a tree node validates first; ShowPage then creates the page on first use through its
 * module's option provider and swaps it into pageArea. OK validates the pages, asks each one to
 * approve, then applies; any other close asks each page to approve discarding, then discards.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Devart.Common;
using Devart.Shell.Controls;
using Microsoft.Win32;
using Devart.Shell.Common;

namespace Devart.Shell
{
  /// <summary>
  /// Implements VisualStudio-like page options interface. 
  /// </summary>
  internal class OptionsForm : SizeableDialog
  {
    private IContainer components;
    private TableLayoutPanel tlpLayout;
    private FlowLayoutPanel pnButtons;
    private SimpleButton btOK;
    private SimpleButton btCancel;
    private SimpleButton btHelp;
    private LineControl lbFooterPan;
    private CustomRegularTreeList treeView;
    private Control pageArea;
    private LabelControl lbFailureMessage;
    private Devart.Shell.Controls.LinkLabel llNotice;
    private SimpleButton btResetDefaults;
    /// <summary>
    /// Last holder passed to ShowPage, which may be a folder, whereas activePage is the holder
    /// actually shown after a folder redirects to a child page.
    /// </summary>
    private OptionNodeHolder selectedNode;
    private OptionNodeHolder activePage;
    /// <summary>
    /// Holders in depth-first pre-order as built by BuildOptionsTree; each holder owns the page
    /// control created for it, which Dispose releases.
    /// </summary>
    private ArrayList nodesOrder = new ArrayList();
    /// <summary>
    /// Registry value of the form module GUID, colon, page id; RestoreActivePage uses it when
    /// NavigateTo gives no page.
    /// </summary>
    private string lastActivePage = string.Empty;
    /// <summary>
    /// Cleared after a successful OK so that OnClosing neither asks pages about discarding nor
    /// discards the changes just applied.
    /// </summary>
    private bool checkUnsavedChanges = true;
    /// <summary>
    /// Backslash-separated node names, matched level by level in RestoreActivePage; any unmatched
    /// tail is passed to the page as an item path.
    /// </summary>
    private string pathNavigateTo;
    private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn;

    [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
    public OptionsForm()
    {
      useRegistrySaving = true;
      InitializeComponent();
      InitializeStrings();

      // hide scrollbars
      UnsafeNativeMethods.ShowScrollBar(treeView.Handle, 3, false);
    }

    internal string NavigateTo
    {
      get { return pathNavigateTo; }
      set { pathNavigateTo = value; }
    }

    /// <summary>
    /// When set, pages load from this group instead of the defaults, and BuildOptionsTree keeps
    /// only the top-level node whose Name equals NavigateTo.
    /// </summary>
    internal IOptionGroup OptionsToEdit { get; set; }

    #region Overriden
    protected override void CreateHandle()
    {
      base.CreateHandle();
      Icon = ServiceManager.Shell.ProductInfo.Icon;
    }
 
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      if (!DesignMode)
      {
        treeView.BeginUnboundLoad();
        try
        {
          // A parent id of -1 appends the root's children at the top level; EndUnboundLoad sits in
          // finally so the tree never stays in loading mode if building throws.
          BuildOptionsTree(((OptionService)ServiceManager.Options).RootNode, -1);
        }
        finally
        {
          treeView.EndUnboundLoad();
        }
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
          components.Dispose();

        // Page controls are created on demand and parented to pageArea at run time, not added to
        // components, so they are disposed here and the holder references are cleared.
        foreach(OptionNodeHolder holder in nodesOrder)
          if (holder.PageControl != null)
          {
            holder.PageControl.Dispose();
            holder.PageControl = null;
            holder.OptionPage = null;
          }      
      }

      base.Dispose(disposing);
    }

    protected override string HelpKeyword
    {
      get 
      {
        // Empty when nothing is shown yet or the shown page failed to load and only the failure
        // label is visible.
        if (activePage == null || activePage.OptionPage == null)
          return string.Empty;
        else
          return activePage.OptionPage.HelpKeyword;
      }
    }

    #region Tab navigation to page
    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      if (Visible)
      {
        // Runs on every show, so a NavigateTo value set before the dialog is shown again takes
        // effect.
        RestoreActivePage();
        UnsafeNativeMethods.SendMessage(Handle, 296 /* win message */, 3, 0);
        Invalidate(true);
      }
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      if (checkUnsavedChanges)
      {
        // Each loaded page is asked to approve discarding; the first refusal brings that page
        // forward and cancels the close.
        bool canClose = CanApplyOrDiscardChanges(false);
        if (canClose)
          CancelChanges();
        e.Cancel = !canClose;
      }
      base.OnClosing(e);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      // KeyPreview is set, so Ctrl+Tab and Ctrl+Shift+Tab reach the form before the focused child
      // control can consume them.
      if (e.KeyCode == Keys.Tab && e.Control)
      {
        Control activeControl = ActiveControl;

        if (e.Shift)
          SelectPreviousPage();
        else
          SelectNextPage();
        e.Handled = true;

        // Atractive control change, should eq-l set on forcus change
        if (activeControl == treeView)
          ActiveControl = treeView;
        else
        {
          // After the page switch, focus goes to the first tab stop inside the newly shown page.
          ActiveControl = pageArea;
          pageArea.SelectNextControl(pageArea, true, true, true, false);
        }
      }
      else
        base.OnKeyDown(e);
    }

    private void SelectNextPage()
    {
      if (nodesOrder.Count == 0)
        return;

      int i;
      int count = nodesOrder.Count;
      // If no page is active, startPoint -1 makes the scan begin at index 0.
      int startPoint = nodesOrder.IndexOf(activePage);

      if (startPoint < 0)
        startPoint = -1;

      for (i = 0; i < count; i++)
      {
        // Wraps around the list; with 5 entries and the active page at index 3, indices 4, 0, 1,
        // 2, 3 are checked, so the active page itself comes last and folders are skipped.
        OptionNodeHolder holder = (OptionNodeHolder)nodesOrder[(startPoint + i + 1) % count];

        if (holder.HasPage)
        {
          SelectPage(holder);
          return;
        }
      }
    }

    private void SelectPreviousPage()
    {
      if (nodesOrder.Count == 0)
        return;

      int i;
      int count = nodesOrder.Count;
      int startPoint = nodesOrder.IndexOf(activePage);

      // If no page is active, startPoint equals count, so the scan starts at the last entry.
      if (startPoint < 0)
        startPoint = count;

      for (i = 0; i < count; i++)
      {
        // Adding count keeps the index non-negative; with 5 entries and the active page at 0,
        // indices 4, 3, 2, 1, 0 are checked.
        OptionNodeHolder holder = (OptionNodeHolder)nodesOrder[(count + startPoint - i - 1) % count];

        if (holder.HasPage)
        {
          SelectPage(holder);
          return;
        }
      }
    }

    /// <summary>
    /// Focusing a different tree node raises AfterFocusNode, which calls ShowPage; an already
    /// focused node raises no event, so ShowPage is called directly. A null holder falls back to
    /// the next page after the active one, which is the first page when none is active.
    /// </summary>
    private void SelectPage(OptionNodeHolder holder)
    {
      if (holder == null)
        SelectNextPage();
      else if (treeView.FocusedNode == holder.TreeNode)
        ShowPage(holder);
      else
        treeView.FocusedNode = holder.TreeNode;
    }
    #endregion
    #endregion

    #region private methods
    private void ShowPage(OptionNodeHolder holder)
    {
      OptionNodeHolder oldHolder = activePage;
      selectedNode = holder;

      // folder chosen
      if (!holder.HasPage)
      {
        // Choose first child
        for (int i = nodesOrder.IndexOf(holder) + 1; i < nodesOrder.Count; i++)
        {
          OptionNodeHolder nextPage = (OptionNodeHolder)nodesOrder[i];

          if (nextPage.Node.ParentNode != holder.Node)
            break;

          if (nextPage.HasPage)
          {
            holder = nextPage;
            break;
          }
        }
      }

      // Returning here avoids reloading or re-placing the page that is already displayed.
      if (holder == oldHolder)
        return;

      // Each page is created at most once; PageLoadingFailed stops repeated attempts for a page
      // that failed.
      if(holder.HasPage && holder.PageControl == null && !holder.PageLoadingFailed)
      {
        // create page
        IOptionProvider provider = null;
        try
        {
          // A module that is not an option provider leaves OptionPage null, so the page is marked
          // as failed below.
          provider = ServiceManager.Modules.LoadModule(holder.Node.ModuleId) as IOptionProvider;

          if (provider != null) // should never be happened
          {
            holder.OptionPage = provider.CreateOptionPage(holder.Node.PageId);
            // The node's container id replaces the page's own only when the node defines one.
            if (holder.Node.ContainerId != Guid.Empty)
              holder.OptionPage.ContainerId = holder.Node.ContainerId;
            holder.PageControl = holder.OptionPage as Control;
          }
        }
        catch(Exception ex)
        {
          ServiceManager.HandleException(provider, ex);
        }

        if (holder.OptionPage == null || holder.PageControl == null)
          holder.PageLoadingFailed = true;
      }

      Control pageControl = null;
      if (holder.PageLoadingFailed)
        pageControl = lbFailureMessage;
      else
      {
        pageControl = holder.PageControl;
        lbFailureMessage.Visible = false;
      }

      if(pageControl != null)
      {
        // Only the first display parents the control and loads values into it; later displays keep
        // any edits the user already made.
        if(pageControl.Parent != pageArea)
        {
          pageControl.Parent = pageArea;
          pageControl.Dock = DockStyle.Fill;

          try
          {
            if (holder.OptionPage != null)
            {
              if (OptionsToEdit != null)
                holder.OptionPage.LoadToControls(OptionsToEdit);
              else
              holder.OptionPage.LoadToControls();
            }
          }
          catch(Exception ex)
          {
            ServiceManager.HandleException(pageControl, ex);
          }
        }

        pageControl.BringToFront();

        pageControl.Visible = true;

        // A page that is not available stays visible but disabled, together with its reset button,
        // and may show a notice link instead.
        bool pageAvailable = holder.OptionPage != null && holder.OptionPage.IsPageAvailable;

        bool showNotice = false;

        if (!pageAvailable)
        {
          // if page unavailable, any actions on page is meaningless
          string text = holder.OptionPage.NotificationText;
          if (!string.IsNullOrEmpty(text))
          {
            llNotice.Text = text;
            showNotice = true;
          }
        }

        if (showNotice)
        {
          // llNotice is child of form, while pageArea could have another location.
          // This code compute llNotice location to place it over pageArea (center bottom).
          int left = pageArea.Left + pageArea.Width / 2 - llNotice.Width / 2;
          // With pageArea at Top 8, Height 300 and a 36-high notice, top is 8 + 300 - 36 - 20 =
          // 252, which is 20 pixels above pageArea's bottom edge.
          int top = pageArea.Top + pageArea.Height - llNotice.Height - 20;
          llNotice.Location = new Point(left, top);
          llNotice.BringToFront();
        }

        llNotice.Visible = showNotice;
        btResetDefaults.Visible = holder.OptionPage.CanResetPageDefaults;
        btResetDefaults.Enabled = pageAvailable;
        pageControl.Enabled = pageAvailable;
        
        // Scale visual
        ScalableControl scalableControl = pageControl as ScalableControl;
        if (scalableControl != null)
          scalableControl.PerformFontScaling();
      }

      // The old page is hidden only after the new one has been brought to front and shown.
      if (oldHolder != null && oldHolder.PageControl != null)
        oldHolder.PageControl.Visible = false;

      activePage = holder;
    }

    /// <summary>
    /// Validates every loaded page and keeps going after a failure; an exception is reported and
    /// counts as invalid.
    /// </summary>
    private bool ConfirmApplyChanges()
    {
      IOptionPage currentPage = null;
      try
      {
        bool valid = true;
        foreach (OptionNodeHolder holder in nodesOrder)
        {
          currentPage = holder.OptionPage;

          if (currentPage != null && !currentPage.ValidateControls())
            valid = false;
        }
        return valid;
      }
      catch (Exception ex)
      {
        ServiceManager.HandleException(currentPage, ex);
      }

      return false;
    }

    /// <summary>
    /// Each page is applied in its own try block, so one page that throws does not stop the others.
    /// </summary>
    private void ApplyChanges()
    {
      IOptionPage page = null;

      foreach (OptionNodeHolder holder in nodesOrder)
      {
        page = holder.OptionPage;

        if (page != null)
        {
          try
          {
            page.ApplyChanges();
          }
          catch (Exception ex)
          {
            ServiceManager.HandleException(page, ex);
          }
        }
      }
    }

    /// <summary>
    /// Discards each loaded page; exceptions are reported per page in the same way as in
    /// ApplyChanges.
    /// </summary>
    private void CancelChanges()
    {
      IOptionPage page = null;

      foreach (OptionNodeHolder holder in nodesOrder)
      {
        page = holder.OptionPage;

        if (page != null)
        {
          try
          {
            page.DiscardChanges();    
          }
          catch (Exception ex)
          {
            ServiceManager.HandleException(page, ex);
          }
        }
      }
    }

    /// <summary>
    /// Stops at the first loaded page that refuses and displays it. Any exception is shown as a
    /// warning and treated as a refusal.
    /// </summary>
    private bool CanApplyOrDiscardChanges(bool isApply)
    {
      try
      {
        foreach (OptionNodeHolder holder in nodesOrder)
        {
          IOptionPage page = holder.OptionPage;

          if (page == null)
            continue;

          bool canProceed = isApply ? page.BeforeApplyChanges(this) : page.BeforeDiscardChanges(this);
          if (!canProceed)
          {
            SelectPage(holder);
            // If SelectPage moved the focus, AfterFocusNode has already shown the page and this
            // call returns early; if BeforeFocusNode blocked the move, this call still shows the
            // page.
            ShowPage(holder);
            return false;
          }
        }
        return true;
      }
      catch (Exception ex)
      {
        ServiceManager.Messages.ShowWarning(this, ex.Message);
      }

      return false;
    }
    #endregion

    #region IRegistrySave Members
    protected override void LoadRegistryAdditionalInfo(RegistryKey key)
    {
      base.LoadRegistryAdditionalInfo(key);
      lastActivePage = (string)key.GetValue("ActivePage", string.Empty);
    }

    protected override void SaveRegistryAdditionalInfo(RegistryKey key)
    {
      base.SaveRegistryAdditionalInfo(key);

      // Stored as the module GUID in braced "B" format, a colon and the page id, which
      // RestoreActivePage splits on ':'.
      if(activePage != null)
        key.SetValue("ActivePage", 
          activePage.Node.ModuleId.ToString("B") + ":" + activePage.Node.PageId);
    }
    #endregion

    #region RestoreActivePage
    private void RestoreActivePage()
    {
      string pagePath = null;
      Guid pageModuleId = Guid.Empty;
      string itemPath = null;

      //Navigate to page
      if (!string.IsNullOrEmpty(pathNavigateTo))
      {
        OptionTreeNode pageNode = ((OptionService)ServiceManager.GetService<IOptionService>()).RootNode;

        int i;
        // For "A\\B\\C" where A and B match but C does not, the loop stops with i at "C", which
        // becomes the item path if B is a page.
        for (i = 0; i < pathNavigateTo.Length; )
        {
          int idx = pathNavigateTo.IndexOf('\\', i);

          if (idx < 0)
            idx = pathNavigateTo.Length;

          string name = pathNavigateTo.Substring(i, idx - i);

          OptionTreeNode nextPageNode = null;
          foreach (OptionTreeNode node in pageNode.SubNodes)
          {
            // Names match case-insensitively under the current culture, unlike the exact
            // comparison in BuildOptionsTree.
            if (node.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase))
            {
              nextPageNode = node;
              break;
            }
          }

          if (nextPageNode == null)
            break;

          pageNode = nextPageNode;
          i = idx + 1;
        }

        // Navigation succeeds only when the deepest matched node is a page; otherwise the stored
        // last page is used.
        if (pageNode.ModuleId != Guid.Empty && !string.IsNullOrEmpty(pageNode.PageId))
        {
          pagePath = pageNode.PageId;
          pageModuleId = pageNode.ModuleId;

          if (i < pathNavigateTo.Length)
            itemPath = pathNavigateTo.Substring(i);
        }
      }


      if (string.IsNullOrEmpty(pagePath))
      {
        string[] data = lastActivePage.Split(':');
        if (data.Length == 2)
        {
          try
          {
            // A malformed GUID is ignored and pageModuleId stays empty, so the lookup below finds
            // nothing.
            pageModuleId = new Guid(data[0]);
          }
          catch
          { }
          pagePath = data[1];
        }
      }

      // Select page
      OptionNodeHolder pageHolder = null;

      // Without a match pageHolder stays null, and SelectPage falls back to the next available
      // page.
      if (pagePath != null && pageModuleId != Guid.Empty)
      {
        foreach (OptionNodeHolder node in nodesOrder)
          if (node.Node.PageId == pagePath && node.Node.ModuleId == pageModuleId)
          {
            pageHolder = node;
            break;
          }
      }

      SelectPage(pageHolder);
      // Select item on page
      if (!string.IsNullOrEmpty(itemPath) && pageHolder != null && pageHolder.OptionPage != null)
        pageHolder.OptionPage.NavigateToItem(itemPath);
    }
    #endregion

    #region Working with option tree
    /// <summary>
    /// Recursion appends children right after their parent, which produces the depth-first order
    /// that nodesOrder and ShowPage's folder scan rely on.
    /// </summary>
    private void BuildOptionsTree(OptionTreeNode parentNode, int parentNodeId)
    {
      foreach (OptionTreeNode node in parentNode.SubNodes)
      {
        // parentNode.ParentNode == null means parentNode is the root, so this filter applies only
        // to top-level nodes.
        if (OptionsToEdit != null && !string.IsNullOrEmpty(NavigateTo) && parentNode.ParentNode == null && NavigateTo != node.Name)
          continue;
        TreeListNode tn = treeView.AppendNode(new object[] {node.DisplayName}, parentNodeId);
        OptionNodeHolder holder = new OptionNodeHolder(node, tn);
        // A node is a page only when it has both a page id and a module id; every other node is a
        // folder.
        holder.HasPage = !string.IsNullOrEmpty(node.PageId) && node.ModuleId != Guid.Empty;
        tn.Tag = holder; 
        nodesOrder.Add(holder);
        BuildOptionsTree(node, tn.Id);
      }
    }
    #endregion

    #region Event handlers
    private void llNotice_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      activePage.OptionPage.PerformLinkAction(ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.PurchaseUrl));
    }

    private void btOK_Click(object sender, EventArgs e)
    {
      // Takes focus away from the current editor before the pages are validated.
      ActiveControl = null;
      if (ConfirmApplyChanges())
      {
        try
        {
          if (!CanApplyOrDiscardChanges(true))
          {
            // btOK carries DialogResult.OK, so resetting it to None keeps the dialog open when a
            // page refuses.
            DialogResult = DialogResult.None;
            return;
          }
          ApplyChanges();
          DialogResult = DialogResult.OK;
          checkUnsavedChanges = false;
        }
        catch (Exception ex)
        {
          ServiceManager.HandleException(this, ex);
        }
      }
      else
        DialogResult = DialogResult.None;
    }

    private void btHelp_Click(object sender, EventArgs e)
    {
    }

    protected override void OnHelpButtonClicked(CancelEventArgs e)
    {
      base.OnHelpButtonClicked(e);
      ShowHelp();
    }

    private void treeView_BeforeFocusNode(object sender, BeforeFocusNodeEventArgs e)
    {
      // Validation covers all loaded pages, so an invalid value on any of them blocks moving to
      // another node.
      if (!ConfirmApplyChanges())
        e.CanFocus = false;
    }

    private void treeView_AfterFocusNode(object sender, DevExpress.XtraTreeList.NodeEventArgs e)
    {
      // Tag holds the OptionNodeHolder that BuildOptionsTree attached to the node.
      ShowPage(e.Node.Tag as OptionNodeHolder);
    }

    private void btResetDefaults_Click(object sender, EventArgs e)
    {
      IOptionPage page = activePage.OptionPage;
      string groupId = page.OptionGroupId;
      IEnumerable<string> pageOptions = page.PageOptions;

      // The page's own values are read first, but nothing changes unless the page allows resetting
      // and names its option group.
      if (!page.CanResetPageDefaults || string.IsNullOrEmpty(groupId))
        return;

      IOptionGroup group = ServiceManager.Options.StartEditGroup(groupId);
      // Listed options get their group default unless the page asks for a custom reset; the page
      // is then refreshed from the group before editing finishes.
      if (pageOptions != null && !page.CustomResetPageDefault)
      {
        foreach (string option in pageOptions)
          group.SetValue(option, group.GetDefaultValue(option));
      }
      else
        page.ResetPageToDefault(group);

      page.UpdateFromGroup(group);
      ServiceManager.Options.FinishEditGroup(groupId, false);
    }
    #endregion

    /// <summary>
    /// The layout gives the tree 30% and the page area 70% of the width in three rows. llNotice is
    /// added to the form rather than to pageArea, which is why ShowPage positions it by hand.
    /// </summary>
    private void InitializeComponent()
    {     
      components = new System.ComponentModel.Container();
      tlpLayout = new TableLayoutPanel();
      pnButtons = new FlowLayoutPanel();
      btOK = new SimpleButton();
      btCancel = new SimpleButton();
      treeView = new CustomRegularTreeList();
      lbFooterPan = new LineControl();
      btHelp = new SimpleButton();
      pageArea = new System.Windows.Forms.Control();
      lbFailureMessage = new LabelControl();
      llNotice = new Devart.Shell.Controls.LinkLabel();
      btResetDefaults = new SimpleButton();
      treeListColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
      tlpLayout.SuspendLayout();
      pnButtons.SuspendLayout();
      pageArea.SuspendLayout();
      SuspendLayout();
      // 
      // tlpLayout
      // 
      tlpLayout.ColumnCount = 2;
      tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30));
      tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 70));
      tlpLayout.Controls.Add(treeView, 0, 0);
      tlpLayout.Controls.Add(pageArea, 1, 0);
      tlpLayout.Controls.Add(lbFooterPan, 1, 1);
      tlpLayout.Controls.Add(btResetDefaults, 0, 2);
      tlpLayout.Controls.Add(pnButtons, 1, 2);
      tlpLayout.Dock = DockStyle.Fill;
      tlpLayout.Name = "tlpLayout";
      tlpLayout.RowCount = 3;
      tlpLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
      tlpLayout.RowStyles.Add(new RowStyle());
      tlpLayout.RowStyles.Add(new RowStyle());
      tlpLayout.TabIndex = 0;

      pnButtons.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
      pnButtons.AutoSize = true;
      pnButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      pnButtons.Controls.Add(btCancel);
      pnButtons.Controls.Add(btOK);
      pnButtons.FlowDirection = FlowDirection.RightToLeft;
      pnButtons.Margin = new Padding(4, 8, 8, 8);
      pnButtons.Name = "pnButtons";
      pnButtons.TabIndex = 50;
      // 
      // btOK
      // 
      btOK.Margin = new Padding(0, 0, 8, 0);
      btOK.DialogResult = DialogResult.OK;
      btOK.Name = "btOK";
      btOK.Size = new System.Drawing.Size(75, 25);
      btOK.TabIndex = 51;
      btOK.Click += new System.EventHandler(btOK_Click);
      btOK.Visible = true;
      btOK.Text = "&OK";
      // 
      // btCancel
      // 
      btCancel.Margin = new Padding(0);
      btCancel.DialogResult = DialogResult.Cancel;
      btCancel.Name = "btCancel";
      btCancel.Size = new System.Drawing.Size(75, 25);
      btCancel.TabIndex = 52;
      btCancel.Visible = true;
      btCancel.Text = "&Cancel";

      treeListColumn.FieldName = "treeListColumn";
      treeListColumn.Name = "treeListColumn";
      treeListColumn.Visible = true;
      treeListColumn.VisibleIndex = 0;

      // 
      // treeView
      // 
      treeView.Margin = new Padding(8, 8, 4, 0);
      treeView.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
      treeView.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] { treeListColumn});
      treeView.Name = "treeView";
      treeView.OptionsBehavior.Editable = false;
      treeView.OptionsSelection.MultiSelect = false;
      treeView.OptionsSelection.EnableAppearanceFocusedCell = false;
      treeView.OptionsSelection.EnableAppearanceFocusedRow = true;
      treeView.OptionsView.ShowCheckBoxes = false;
      treeView.OptionsView.ShowIndicator = false;
      treeView.OptionsView.ShowVertLines = false;
      treeView.OptionsView.ShowColumns = false;
      treeView.OptionsView.ShowHorzLines = false;
      treeView.TreeLineStyle = LineStyle.Percent50;
      treeView.TabIndex = 1;
      treeView.BeforeFocusNode += treeView_BeforeFocusNode;
      treeView.AfterFocusNode += treeView_AfterFocusNode;
      // 
      // lbFooterPan
      // 
      lbFooterPan.Margin = new Padding(4, 0, 8, 0);
      lbFooterPan.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
      lbFooterPan.Name = "lbFooterPan";
      lbFooterPan.Size = new Size(2, 2);
      // 
      // lbFailureMessage
      // 
      lbFailureMessage.AutoSizeMode = LabelAutoSizeMode.None;
      lbFailureMessage.Location = new System.Drawing.Point(0, 0);
      lbFailureMessage.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
      lbFailureMessage.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
      lbFailureMessage.Text = "An error occurred loading this property page";
      // 
      // pageArea
      // 
      pageArea.Margin = new Padding(4, 8, 8, 0);
      pageArea.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
      pageArea.Name = "pageArea";
      pageArea.TabIndex = 2;
      pageArea.TabStop = false;
      // 
      // llNotice
      // 
      llNotice.AutoSize = true;
      llNotice.BorderStyle = BorderStyle.FixedSingle;
      llNotice.Visible = false;
      llNotice.Name = "llNotice";
      llNotice.TextAlign = ContentAlignment.MiddleCenter;
      llNotice.Padding = new Padding(2);
      llNotice.Size = new Size(273, 36);
      llNotice.TabIndex = 6;
      llNotice.TabStop = true;
      llNotice.UseCompatibleTextRendering = true;
      llNotice.LinkClicked += llNotice_LinkClicked;
      // 
      // btResetDefaults
      // 
      btResetDefaults.Margin = new Padding(8);
      btResetDefaults.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left);
      btResetDefaults.Name = "btResetDefaults";
      btResetDefaults.Size = new Size(116, 25);
      btResetDefaults.TabIndex = 9;
      btResetDefaults.Text = "&Reset Page Defaults";
      btResetDefaults.Visible = false;
      btResetDefaults.Click += btResetDefaults_Click;

      // 
      // OptionsForm
      // 
      AcceptButton = btOK;
      CancelButton = btCancel;
      ClientSize = new System.Drawing.Size(690, 400);
      Controls.AddRange(new Control[] { tlpLayout, llNotice });
      FormBorderStyle = FormBorderStyle.FixedDialog;
      HelpButton = true;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "OptionsForm";
      Text = "Options";
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterScreen;

      KeyPreview = true;
      tlpLayout.ResumeLayout(false);
      tlpLayout.PerformLayout();
      pnButtons.ResumeLayout(false);
      pageArea.ResumeLayout(false);
      ResumeLayout(false);
    }

    /// <summary>
    /// Replaces the fixed texts set in InitializeComponent with resource strings, so it must run
    /// after it.
    /// </summary>
    private void InitializeStrings()
    {
      btOK.Text = ShellRes.OptionsForm_btOK_Text;
      btCancel.Text = ShellRes.OptionsForm_btCancel_Text;
      lbFailureMessage.Text = ShellRes.OptionsForm_lbFailureMessage_Text;
      Text = ShellRes.OptionsForm_this_Text;
      btResetDefaults.Text = ShellRes.OptionsForm_btResetDefaults_Text;
    }

    };

} // namespace Devart.Shell {
