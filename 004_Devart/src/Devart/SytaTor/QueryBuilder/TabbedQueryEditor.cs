/*
 * Hosts a tab control of statement editors for the query builder, showing only the tabs that fit
 * the current statement type (Select, Delete, Update, Insert or TargetSelect). The constructor
 * creates one editor per tab page by reflection. It then keeps only the Select tab set, and
 * rebuilds the set whenever the statement changes. Editors that are not in view are marked for
 * update and cleared, then synchronized lazily when their tab is selected. A tab switch is
 * cancelled if the active editor fails to apply its changes. Help contexts are built per tab once
 * the query builder's help context exists, and their priorities follow focus, the selected tab and
 * operand editing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.XtraTab;

using Devart.Shell;
using Devart.Shell.Controls;
using Devart.SytaTor.Utils;

using Control = System.Windows.Forms.Control;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// A user control with one tab page per clause editor, hosted inside the query builder of a
  /// statement control.
  /// </summary>
  internal class TabbedQueryEditor : System.Windows.Forms.UserControl
  {
    #region Designer Code

    private Devart.Windows.Forms.XtraTab.DXtraTabControl tabControl;
    private DevExpress.XtraTab.XtraTabPage tpSelection;
    private DevExpress.XtraTab.XtraTabPage tpWhere;
    private DevExpress.XtraTab.XtraTabPage tpJoins;
    private DevExpress.XtraTab.XtraTabPage tpGroupBy;
    private DevExpress.XtraTab.XtraTabPage tpHaving;
    private DevExpress.XtraTab.XtraTabPage tpOrderBy;
    private DevExpress.XtraTab.XtraTabPage tpInsert;
    private DevExpress.XtraTab.XtraTabPage tpInsertResult;
    private DevExpress.XtraTab.XtraTabPage tpUpdate;
    private System.Windows.Forms.Panel pnMinimalWidth;
    #endregion
    #region Fields

    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// The query builder of the statement control passed to the constructor; every editor is built
    /// with it and reads the current statement from it.
    /// </summary>
    private QueryBuilderControl qbControl;

    /// <summary>
    /// Maps each tab page to the editor placed on it; it holds all nine pages, including those
    /// currently removed from the tab control.
    /// </summary>
    private Dictionary<DevExpress.XtraTab.XtraTabPage, StatementEditor> statementEditors;
    /// <summary>
    /// Ordered tab pages to show for each statement type; tpWhere, tpJoins and others appear in
    /// several lists.
    /// </summary>
    private Dictionary<DesignStatementType, List<DevExpress.XtraTab.XtraTabPage>> statementEditorsVisiblePages;
    /// <summary>
    /// Tab page to help context, filled only when the help service exists; a missing key reads as
    /// null, which every reader checks.
    /// </summary>
    private System.Collections.Specialized.ListDictionary helpContexts;
    /// <summary>
    /// The statement type whose tab set is currently displayed; compared with the query builder's
    /// type to decide whether tabs must be rebuilt.
    /// </summary>
    private DesignStatementType currentSettedStatementType;
    /// <summary>
    /// Subscription to the visual style service, disposed in Dispose.
    /// </summary>
    private IDisposable serviceRegistration;
    #endregion
    #region IDisposable Members

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Pages removed from the tab control are no longer its children, so they are disposed here
        // through the visible-pages lists. A page listed for several statement types is skipped
        // once it is already disposed.
        serviceRegistration.TryDispose();

        if (components != null)
          components.Dispose();

        foreach (List<DevExpress.XtraTab.XtraTabPage> pages in statementEditorsVisiblePages.Values)
        {
          foreach (var page in pages)
          {
            if (!page.IsDisposed)
              page.Dispose();
          }
        }
      }

      base.Dispose(disposing);
    }

    #endregion
    #region Properties

    /// <summary>
    /// Looks up the editor by the selected page object, so it needs a selected page that has an
    /// editor.
    /// </summary>
    private StatementEditor activeEditor
    {
      get { return statementEditors[(tabControl.SelectedTabPage)]; 
  }
    }

    #endregion
    #region ctor
    public TabbedQueryEditor(StatementControl statementControl)
      : base()
    {
      // Designer texts are set first and then replaced by the resource strings.
      InitializeComponent();
      InitializeResources();

      qbControl = statementControl.QueryBuilder;
      qbControl.HelpContextCreated += this.qbControl_HelpContextCreated;
      statementControl.SelectStatementChanged += this.statementControl_SelectStatementChanged;
      this.Font = VisualStyleConstants.FontUI;
      // RegisterService and UnRegisterService hook and unhook the style-changed handler when the
      // service comes and goes.
      this.serviceRegistration = ServiceManager.DoWhenServiceCreated<IVisualStyleService>(RegisterService, UnRegisterService);
      UpdateStyle();

      (tabControl as DevExpress.XtraTab.XtraTabControl).PaintStyleName = CustomPaintStyles.TopBorderTabPaintStyle;

      // Must exist before InitializeEditors, which fills it.
      this.statementEditors = new Dictionary<DevExpress.XtraTab.XtraTabPage, StatementEditor>() { };

      // Each tag holds the editor type that InitializeEditors creates by reflection; Where and
      // Having share one type, and so do Group By and Order By.
      tpSelection.Tag = typeof(SelectionEditor);
      tpJoins.Tag = typeof(JoinEditor);
      tpWhere.Tag = typeof(WhereEditor);
      tpHaving.Tag = typeof(WhereEditor);
      tpGroupBy.Tag = typeof(GroupEditor);
      tpOrderBy.Tag = typeof(GroupEditor);
      tpInsert.Tag = typeof(InsertEditor);
      tpInsertResult.Tag = typeof(InsertResultsEditor);
      tpUpdate.Tag = typeof(UpdateEditor);

      statementEditorsVisiblePages = new Dictionary<DesignStatementType, List<DevExpress.XtraTab.XtraTabPage>>();
      statementEditorsVisiblePages.Add(DesignStatementType.Select, new List<DevExpress.XtraTab.XtraTabPage>(new DevExpress.XtraTab.XtraTabPage[] { tpSelection, tpJoins, tpWhere, tpGroupBy, tpHaving, tpOrderBy }));
      statementEditorsVisiblePages.Add(DesignStatementType.Delete, new List<DevExpress.XtraTab.XtraTabPage>(new DevExpress.XtraTab.XtraTabPage[] { tpWhere }));
      statementEditorsVisiblePages.Add(DesignStatementType.Update, new List<DevExpress.XtraTab.XtraTabPage>(new DevExpress.XtraTab.XtraTabPage[] { tpUpdate, tpWhere }));
      statementEditorsVisiblePages.Add(DesignStatementType.Insert, new List<DevExpress.XtraTab.XtraTabPage>(new DevExpress.XtraTab.XtraTabPage[] { tpInsert }));
      statementEditorsVisiblePages.Add(DesignStatementType.TargetSelect, new List<DevExpress.XtraTab.XtraTabPage>(new DevExpress.XtraTab.XtraTabPage[] { tpInsertResult, tpJoins, tpWhere, tpGroupBy, tpHaving, tpOrderBy }));

      // Runs while all nine pages are still in the tab control, so every page gets an editor
      // before any is removed.
      InitializeEditors();

      List<DevExpress.XtraTab.XtraTabPage> visiblePages = statementEditorsVisiblePages[DesignStatementType.Select];
      // Walks backwards so that RemoveAt does not shift indexes not yet visited. With nine pages
      // and six in the Select list, tpInsert, tpInsertResult and tpUpdate are removed.
      for (int currIndex = tabControl.TabPages.Count - 1; currIndex >= 0; currIndex--)
      {
        if (!visiblePages.Contains((DevExpress.XtraTab.XtraTabPage)tabControl.TabPages[currIndex]))
          tabControl.TabPages.RemoveAt(currIndex);
      }
    }
    #endregion

    #region private methods

    #region public bool Navigate(expression)
    /// <summary>
    /// Brings this panel forward and selects the tab that edits the clause holding the expression.
    /// For SelectList and SetList it also activates the expression's column in the grid editor.
    /// Every handled clause returns true.
    /// </summary>
    public bool Navigate(Devart.SytaTor.LanguageService.StatementExpressions.Expression expression)
    {
      SwitchTo();

      // Kept in a local because the Select case rewrites it before the index lookup.
      var selectClauseType = expression.SelectClauseType;

      switch (selectClauseType)
      {
        case Devart.SytaTor.LanguageService.StatementExpressions.SelectClauseType.SelectList:
        case Devart.SytaTor.LanguageService.StatementExpressions.SelectClauseType.SetList:
          switch (expression.Statement.StatementType)
          {
            case DesignStatementType.Insert:
              tabControl.SelectedTabPage = tpInsert;
              break;
            case DesignStatementType.Update:
              tabControl.SelectedTabPage = tpUpdate;
              break;
            case DesignStatementType.TargetSelect:
              tabControl.SelectedTabPage = tpInsertResult;
              break;
            case DesignStatementType.Select:
              tabControl.SelectedTabPage = tpSelection;
              // For a plain Select, the expression is looked up in the SelectList clause even when
              // it arrived as SetList.
              selectClauseType = Devart.SytaTor.LanguageService.StatementExpressions.SelectClauseType.SelectList;
              break;
          }

          // The expression's position in its clause is taken as the grid column to activate; the
          // selected page's editor is cast to GridEditor.
          int ind = expression.Statement[selectClauseType].IndexOf(expression);
          (statementEditors[tabControl.SelectedTabPage] as GridEditor).ActivateColumn(ind);
          return true;
        case Devart.SytaTor.LanguageService.StatementExpressions.SelectClauseType.Where:
          tabControl.SelectedTabPage = tpWhere;
          return true;
        case Devart.SytaTor.LanguageService.StatementExpressions.SelectClauseType.OrderBy:
          tabControl.SelectedTabPage = tpOrderBy;
          return true;
        case Devart.SytaTor.LanguageService.StatementExpressions.SelectClauseType.JoinList:
          tabControl.SelectedTabPage = tpJoins;
          (statementEditors[tpJoins] as JoinEditor).Navigate(expression);
          return true;
        case Devart.SytaTor.LanguageService.StatementExpressions.SelectClauseType.HavingList:
          tabControl.SelectedTabPage = tpHaving;
          return true;
        case Devart.SytaTor.LanguageService.StatementExpressions.SelectClauseType.GroupList:
          tabControl.SelectedTabPage = tpGroupBy;
          return true;
      }

      // Reached only for clause types not handled above.
      return false;
    }

    #endregion

    #region public bool ApplyChanges()
    public bool ApplyChanges()
    {
      // Delegates to the editor on the selected tab; tabControl_SelectedPageChanging uses the
      // result to allow or cancel a tab switch.
      return activeEditor.ApplyChanges();
    }

    #endregion

    #region public void SwitchTo()
    public void SwitchTo()
    {
      if (!Visible)
        this.Show();

      this.Select();
      this.Focus();
    }

    #endregion

    #region private void UpdateStyle()
    private void UpdateStyle()
    {
    }
    #endregion

    #region private void InitializeEditors()
    private void InitializeEditors()
    {
      foreach (DevExpress.XtraTab.XtraTabPage tp in tabControl.TabPages)
      {
        object[] ctorParameters;
        // Where and Having share WhereEditor and differ only by EditorType: tpWhere gets Filter
        // and tpHaving gets Having. Group By and Order By work the same way with GroupEditor.
        if (tp == tpWhere || tp == tpHaving)
        {
          ctorParameters = new object[] { qbControl, tp == tpWhere ? EditorType.Filter : EditorType.Having };
        }
        else if (tp == tpGroupBy || tp == tpOrderBy)
        {
          ctorParameters = new object[] { qbControl, tp == tpOrderBy ? EditorType.OrderBy : EditorType.GroupBy };
        }
        else
          ctorParameters = new object[] { qbControl };

        // Finds the constructor that matches the argument array, so each tag type must accept
        // these arguments.
        var editor = Activator.CreateInstance(tp.Tag as Type, ctorParameters) as StatementEditor;
        statementEditors.Add(tp, editor);
        editor.Dock = System.Windows.Forms.DockStyle.Fill;
        editor.Name = "selectionEditor";
        editor.TabIndex = 0;
        tp.Controls.Add(editor);

        // Tabs start disabled when the query builder has no current statement.
        tp.SetEnabled(qbControl.CurrentStatement != null);

        // Editors that report operand editing drive the priority of their tab's operand help
        // sub-context.
        IOperandEditNofifications operandEditNofifications = editor as IOperandEditNofifications;
        if (operandEditNofifications != null)
        {
          operandEditNofifications.OperandEditActivated += this.OnOperand_EditActivated;
          operandEditNofifications.OperandEditClosed += this.OnOperand_EditClosed;
        }        
      }
    }
    #endregion

    #region private void SetupHelpContexts()

    private void SetupHelpContexts()
    {
      // Rebuilt from scratch each time the query builder creates its help context.
      this.helpContexts = new System.Collections.Specialized.ListDictionary();
      this.SetEditorHelpContext(tpSelection, Devart.SytaTor.Utils.DbHelpKeywords.QueryEditorSelectionTab);
      this.SetEditorHelpContext(tpJoins, Devart.SytaTor.Utils.DbHelpKeywords.QueryEditorJoinsTab);
      this.SetEditorHelpContext(tpWhere, Devart.SytaTor.Utils.DbHelpKeywords.QueryEditorWhereTab);
      this.SetEditorHelpContext(tpHaving, Devart.SytaTor.Utils.DbHelpKeywords.QueryEditorHavingTab);
      this.SetEditorHelpContext(tpGroupBy, Devart.SytaTor.Utils.DbHelpKeywords.QueryEditorGroupByTab);
      this.SetEditorHelpContext(tpOrderBy, Devart.SytaTor.Utils.DbHelpKeywords.QueryEditorOrderByTab);
      this.SetEditorHelpContext(tpInsert, Devart.SytaTor.Utils.DbHelpKeywords.QueryEditorInsertTab);
      this.SetEditorHelpContext(tpInsertResult, Devart.SytaTor.Utils.DbHelpKeywords.QueryEditorInsertResultsTab);
      this.SetEditorHelpContext(tpUpdate, Devart.SytaTor.Utils.DbHelpKeywords.QueryEditorUpdateTab);

      // When focus is already inside, the selected tab's context is raised at once, because the
      // Enter event will not fire again.
      if (this.ContainsFocus && this.helpContexts[tabControl.SelectedTabPage] != null)
        ((Devart.Shell.IHelpContext)this.helpContexts[tabControl.SelectedTabPage]).Priority = Shell.HelpContextPriority.High;
    }

    private void SetEditorHelpContext(DevExpress.XtraTab.XtraTabPage owner, string keyword)
    {
      Devart.Shell.IHelpService helpSvc = Devart.Shell.ServiceManager.Help;
      // Without a help service nothing is added, and the dictionary stays empty.
      if (helpSvc != null)
      {
        Devart.Shell.IHelpContext ctx = helpSvc.CreateEmptyHelpContext();
        ctx.Keywords.Add(new Devart.Shell.HelpKeyword(keyword));

        this.helpContexts.Add(owner, ctx);
        qbControl.HelpContext.SubContexts.Add(ctx);

        // The operand context is the first sub-context of a new, empty context, which is why the
        // operand handlers read SubContexts[0].
        if (this.statementEditors[owner] is IOperandEditNofifications)
        {
          Devart.Shell.IHelpContext opCtx = helpSvc.CreateEmptyHelpContext();
          opCtx.Keywords.Add(new Devart.Shell.HelpKeyword(Devart.SytaTor.Utils.DbHelpKeywords.QueryEditorOperandEdit));
          opCtx.Priority = Shell.HelpContextPriority.Medium;

          ctx.SubContexts.Add(opCtx);
        }
      }
    }

    void qbControl_HelpContextCreated(object sender, EventArgs e)
    {
      SetupHelpContexts();
    }

    #endregion

    #region private void DisplayStatement()
    private void DisplayStatement()
    {
      // Throws if the current statement type has no entry in the visible-pages map.
      List<DevExpress.XtraTab.XtraTabPage> visiblePages = statementEditorsVisiblePages[qbControl.CurrentStatementType];
      int currSelectedPageIndex = tabControl.SelectedTabPageIndex;
      tabControl.SuspendLayout();

      tabControl.BeginUpdate();
      try
      {
        //When adding or removing tab pages, Windows Forms sets the SelectedIndex property to a new value.
        for (int currIndex = tabControl.TabPages.Count - 1; currIndex >= 0; currIndex--)
        {
          if (currSelectedPageIndex != currIndex)
            tabControl.TabPages.RemoveAt(currIndex);
        }
        
      }
      finally
      {
        tabControl.EndUpdate();
        tabControl.ResumeLayout(true);
      }
      // Removes the one page left, at index 0, before the new statement type's pages are added in
      // their listed order.
      tabControl.TabPages.RemoveAt(0);

      tabControl.TabPages.AddRange(visiblePages.ToArray());
    }
    #endregion

    #region private void InitializeComponent()
    /// <summary>
    /// Builds all nine tab pages with designer texts and hooks the page-changing/changed and focus
    /// Enter/Leave handlers.
    /// </summary>
    private void InitializeComponent()
    {
      tabControl = new Devart.Windows.Forms.XtraTab.DXtraTabControl();
      tpSelection = new DevExpress.XtraTab.XtraTabPage();
      tpJoins = new DevExpress.XtraTab.XtraTabPage();
      tpWhere = new DevExpress.XtraTab.XtraTabPage();
      tpGroupBy = new DevExpress.XtraTab.XtraTabPage();
      tpHaving = new DevExpress.XtraTab.XtraTabPage();
      tpOrderBy = new DevExpress.XtraTab.XtraTabPage();
      tpInsert = new DevExpress.XtraTab.XtraTabPage();
      tpInsertResult = new DevExpress.XtraTab.XtraTabPage();
      tpUpdate = new DevExpress.XtraTab.XtraTabPage();
      pnMinimalWidth = new System.Windows.Forms.Panel();
      tabControl.SuspendLayout();
      tpSelection.SuspendLayout();
      tpJoins.SuspendLayout();
      tpWhere.SuspendLayout();
      tpGroupBy.SuspendLayout();
      tpHaving.SuspendLayout();
      tpOrderBy.SuspendLayout();
      tpInsert.SuspendLayout();
      tpInsertResult.SuspendLayout();
      tpUpdate.SuspendLayout();
      SuspendLayout();
      // 
      // tabControl
      //
      tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
      tabControl.Name = "tabControl";
      tabControl.SelectedTabPageIndex = 0;
      tabControl.Size = new System.Drawing.Size(456, 185);
      tabControl.TabIndex = 2;
      tabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
          tpSelection,
          tpJoins,
          tpWhere,
          tpGroupBy,
          tpHaving,
          tpOrderBy,
          tpInsert,
          tpInsertResult,
          tpUpdate});
      tabControl.SelectedPageChanging += new DevExpress.XtraTab.TabPageChangingEventHandler(this.tabControl_SelectedPageChanging);
      tabControl.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.tabControl_SelectedPageChanged);
      // 
      // tpSelection
      //
      tpSelection.Location = new System.Drawing.Point(0, 25);
      tpSelection.Name = "tpSelection";
      tpSelection.Size = new System.Drawing.Size(456, 160);
      tpSelection.TabIndex = 0;
      tpSelection.Text = "&Selection";
      // 
      // tpJoins
      //
      tpJoins.Location = new System.Drawing.Point(0, 25);
      tpJoins.Name = "tpJoins";
      tpJoins.Size = new System.Drawing.Size(456, 160);
      tpJoins.TabIndex = 2;
      tpJoins.Text = "&Joins";
      // 
      // tpWhere
      //
      tpWhere.Location = new System.Drawing.Point(0, 25);
      tpWhere.Name = "tpWhere";
      tpWhere.Size = new System.Drawing.Size(456, 160);
      tpWhere.TabIndex = 1;
      tpWhere.Text = "&Where";
      // 
      // tpGroupBy
      //
      tpGroupBy.Location = new System.Drawing.Point(0, 25);
      tpGroupBy.Name = "tpGroupBy";
      tpGroupBy.Size = new System.Drawing.Size(456, 160);
      tpGroupBy.TabIndex = 3;
      tpGroupBy.Text = "&Group By";
      // 
      // tpHaving
      //
      tpHaving.Location = new System.Drawing.Point(0, 25);
      tpHaving.Name = "tpHaving";
      tpHaving.Size = new System.Drawing.Size(456, 160);
      tpHaving.TabIndex = 4;
      tpHaving.Text = "&Having";
      // 
      // tpOrderBy
      //
      tpOrderBy.Location = new System.Drawing.Point(0, 25);
      tpOrderBy.Name = "tpOrderBy";
      tpOrderBy.Size = new System.Drawing.Size(456, 160);
      tpOrderBy.TabIndex = 5;
      tpOrderBy.Text = "&Order By";
      // 
      // tpInsert
      //
      tpInsert.Location = new System.Drawing.Point(0, 25);
      tpInsert.Name = "tpInsert";
      tpInsert.Size = new System.Drawing.Size(456, 160);
      tpInsert.TabIndex = 10;
      tpInsert.Text = "&Insert";
      // 
      // tpInsertResult
      //
      tpInsertResult.Location = new System.Drawing.Point(0, 25);
      tpInsertResult.Name = "tpInsertResult";
      tpInsertResult.Size = new System.Drawing.Size(456, 160);
      tpInsertResult.TabIndex = 10;
      tpInsertResult.Text = "&Select to";
      // 
      // tpUpdate
      //
      tpUpdate.Location = new System.Drawing.Point(0, 25);
      tpUpdate.Name = "tpUpdate";
      tpUpdate.Size = new System.Drawing.Size(456, 160);
      tpUpdate.TabIndex = 0;
      tpUpdate.Text = "&Update";

      //
      // pnMinimalWidth
      //
      pnMinimalWidth.Name = "pnMinimalWidth";
      pnMinimalWidth.Size = new System.Drawing.Size(450, 2);
      pnMinimalWidth.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
      pnMinimalWidth.Location = new System.Drawing.Point(0, 0);
      // 
      // TabbedQueryEditor
      //
      this.Controls.AddRange(new Control[] { tabControl, pnMinimalWidth });
      this.Name = "TabbedQueryEditor";
      this.Size = new System.Drawing.Size(456, 185);
      this.AutoScroll = true;
      this.Enter += this.TabbedQueryEditor_Enter;
      this.Leave += this.TabbedQueryEditor_Leave;
      tabControl.ResumeLayout(false);
      tpSelection.ResumeLayout(false);
      tpJoins.ResumeLayout(false);
      tpWhere.ResumeLayout(false);
      tpGroupBy.ResumeLayout(false);
      tpHaving.ResumeLayout(false);
      tpOrderBy.ResumeLayout(false);
      tpInsert.ResumeLayout(false);
      tpInsertResult.ResumeLayout(false);
      tpUpdate.ResumeLayout(false);
      ResumeLayout(false);
    }
    #endregion

    #region private void InitializeResources()
    /// <summary>
    /// Overrides the designer tab captions with resource strings.
    /// </summary>
    void InitializeResources()
    {
        tpSelection.Text = QueryBuilderRes.TabbedQueryEditor_tpSelection_Text;
        tpJoins.Text = QueryBuilderRes.TabbedQueryEditor_tpJoins_Text;
        tpWhere.Text = QueryBuilderRes.TabbedQueryEditor_tpWhere_Text;
        tpGroupBy.Text = QueryBuilderRes.TabbedQueryEditor_tpGroupBy_Text;
        tpHaving.Text = QueryBuilderRes.TabbedQueryEditor_tpHaving_Text;
        tpOrderBy.Text = QueryBuilderRes.TabbedQueryEditor_tpOrderBy_Text;
        tpInsert.Text = QueryBuilderRes.TabbedQueryEditor_tpInsert_Text;
        tpUpdate.Text = QueryBuilderRes.TabbedQueryEditor_tpUpdate_Text;
        tpInsertResult.Text = QueryBuilderRes.TabbedQueryEditor_tpInsertResult_Text;
    }
    #endregion

    #region event handler TabbedQueryEditor_Enter
    /// <summary>
    /// Raises the selected tab's help context while focus is inside this control.
    /// </summary>
    private void TabbedQueryEditor_Enter(object sender, EventArgs e)
    {
      // we activate the help context
      if (this.helpContexts != null && tabControl.SelectedTabPage != null)
      {
        Shell.IHelpContext ctx = (Shell.IHelpContext)this.helpContexts[tabControl.SelectedTabPage];
        if (ctx != null)
          ctx.Priority = Shell.HelpContextPriority.High;
      }
    }
    #endregion
    #region event handler TabbedQueryEditor_Leave
    /// <summary>
    /// Drops the selected tab's help context priority to None when focus leaves.
    /// </summary>
    private void TabbedQueryEditor_Leave(object sender, EventArgs e)
    {
      // we deactivate the hc
      if (this.helpContexts != null && tabControl.SelectedTabPage != null)
      {
        Shell.IHelpContext ctx = (Shell.IHelpContext)this.helpContexts[tabControl.SelectedTabPage];
        if (ctx != null)
          ctx.Priority = Shell.HelpContextPriority.None;
      }
    }
    #endregion

    #region event handler OnOperand_EditActivated
    private void OnOperand_EditActivated(object sender, EventArgs e)
    {
      if (helpContexts != null)
      {
        // The sender's Parent is its tab page, since InitializeEditors added each editor to the
        // page's controls.
        Devart.Shell.IHelpContext ctx = (Devart.Shell.IHelpContext)this.helpContexts[((StatementEditor)sender).Parent];
        if (ctx != null)
        {
          IList<Devart.Shell.IHelpContext> opCtxs = ctx.SubContexts;
          if (opCtxs != null && opCtxs.Count > 0)
              opCtxs[0].Priority = Shell.HelpContextPriority.VeryHigh;
        }
      }
    }
    #endregion
    #region event handler OnOperand_EditClosed
    private void OnOperand_EditClosed(object sender, EventArgs e)
    {
      if (helpContexts != null)
      {
        Devart.Shell.IHelpContext ctx = (Devart.Shell.IHelpContext)this.helpContexts[((StatementEditor)sender).Parent];
        if (ctx != null)
        {
          IList<Devart.Shell.IHelpContext> opCtxs = ctx.SubContexts;
          if (opCtxs != null && opCtxs.Count > 0)
            opCtxs[0].Priority = Shell.HelpContextPriority.Medium;
        }
      }
    }
    #endregion

    #region event handler tabControl_SelectedTabPageChanged
    void tabControl_SelectedPageChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
    {
      // Ignores page changes made while DisplayStatement rebuilds tabs: currentSettedStatementType
      // is updated only in the finally block after the rebuild.
      if (e.Page == null || (qbControl != null && currentSettedStatementType != qbControl.CurrentStatementType))
        return;

      if(e.Page.Tag != null && qbControl.CurrentStatement != null)
      {
        // Lazy synchronization: statementControl_SelectStatementChanged marks hidden editors as
        // needing an update, and they synchronize only when first shown.
        if(statementEditors[e.Page].NeedsUpdate)
        {
          statementEditors[e.Page].Synchronize();
          statementEditors[e.Page].NeedsUpdate = false;
        }
      }

      //  we switch the help context priority
      if (this.ContainsFocus && helpContexts != null)
      {
        // Lowers the previous tab's help context and raises the new one, but only while focus is
        // inside this control.
        if(e.PrevPage != null && this.helpContexts[e.PrevPage] != null)
          (this.helpContexts[e.PrevPage] as Shell.IHelpContext).Priority = Shell.HelpContextPriority.None;
        if (this.helpContexts[e.Page] != null)
          (this.helpContexts[e.Page] as Shell.IHelpContext).Priority = Shell.HelpContextPriority.High;
      }
    }

    #endregion
    #region event handler OnTabPageSelecting
    void tabControl_SelectedPageChanging(object sender, DevExpress.XtraTab.TabPageChangingEventArgs e)
    {
      if (e.Page == null)
        return;

      // The first selection has no previous page and always goes through; later switches are
      // cancelled when the editor being left fails to apply its changes.
      if (e.PrevPage != null)
      {
        e.Cancel = !ApplyChanges();
        return;
      }
    }

    #endregion

    #region event handler OnStatementControl_SelectStatementChanged
    void statementControl_SelectStatementChanged(object sender, Devart.SytaTor.LanguageService.StatementExpressions.StatementChangedEventArgs e)
    {
      if (qbControl.CurrentStatement == null)
        return;

      bool fromListHasItems = false;
      bool whereReadOnly = false;
      bool haswhere = false;

      if (qbControl.CurrentStatementType == DesignStatementType.Select ||
        qbControl.CurrentStatementType == DesignStatementType.TargetSelect)
      {

        // For Select and TargetSelect, FROM items enable the grouping tabs, and the flag named
        // haswhere is set from the SelectList count.
        Devart.SytaTor.LanguageService.StatementExpressions.SelectStatement selectStatement = qbControl.CurrentSelectStatement;

        fromListHasItems = selectStatement.FromList.Count > 0;
        haswhere = selectStatement.SelectList.Count > 0;

        Devart.SytaTor.LanguageService.StatementExpressions.InsertStatement insertStatement = qbControl.CurrentStatement as Devart.SytaTor.LanguageService.StatementExpressions.InsertStatement;
        // True only for TargetSelect when the current statement is an InsertStatement with no
        // target table; it then disables the tabs in the final else branch.
        whereReadOnly =
          qbControl.CurrentStatementType == DesignStatementType.TargetSelect &&
          insertStatement != null && insertStatement.TargetTable == null;
      }
      else
      {
        // For Delete and Update the flag needs a WHERE clause; Insert always leaves it false.
        haswhere = qbControl.CurrentStatement.StatementType == DesignStatementType.Delete ||
          qbControl.CurrentStatement.StatementType == DesignStatementType.Update;

        haswhere &= qbControl.CurrentStatement[Devart.SytaTor.LanguageService.StatementExpressions.SelectClauseType.WhereClause] != null;
      }

      if (currentSettedStatementType != qbControl.CurrentStatementType)
      {
        try
        {
          // The finally block records the new type even if the rebuild throws, so it is not
          // retried on every change.
          this.DisplayStatement();
        }
        finally
        {
          currentSettedStatementType = qbControl.CurrentStatementType;
        }
      }
      
      // Only the selected editor is synchronized now. The others are cleared and flagged so
      // tabControl_SelectedPageChanged syncs them when shown.
      this.activeEditor.Synchronize();

      foreach (DevExpress.XtraTab.XtraTabPage tp in tabControl.TabPages)
      {
        if (statementEditors[tp] != activeEditor)
        {
          statementEditors[tp].NeedsUpdate = true;
          statementEditors[tp].Clear();
        }

        // Example: a Select with an empty FROM list but one select item disables Order By, Group
        // By and Having and enables Where.
        if (tp == tpOrderBy || tp == tpGroupBy || tp == tpHaving)
          tp.SetEnabled(fromListHasItems);
        else if (tp == tpWhere)
          tp.SetEnabled(fromListHasItems || haswhere);
        else if (tp == tpInsert)
          tp.SetEnabled(!qbControl.CurrentStatement.IsEmpty);
        else
          tp.SetEnabled(!whereReadOnly);
        
      }
    }
    #endregion
    #region event handler OnStyleChanged
    private void OnStyleChanged(object sender, EventArgs e)
    {
      UpdateStyle();
    }
    #endregion
    #region helper methods: RegisterService, UnRegisterService

    void RegisterService(IVisualStyleService visual)
    {
      visual.StyleChanged += OnStyleChanged;
    }
    void UnRegisterService(IVisualStyleService visual)
    {
      visual.StyleChanged -= OnStyleChanged;
    }
    #endregion
    #endregion
  }
}
