/*
 * Hosts a tab control of clause editors for the statement designed in a query builder, showing
 * only the tabs that fit the current statement type. The constructor creates one StatementEditor
 * per tab page from the Type stored in the page's Tag, then trims the tabs to the SELECT set. When
 * the view reports a statement change, the tab set is rebuilt if the type has changed. The
 * selected editor is then synchronized at once, while the others are cleared and flagged so they
 * resync when their tab is next selected. Leaving a tab first asks its editor to apply changes and
 * is cancelled if it refuses, and per-tab help contexts, created once the builder raises
 * HelpContextCreated, have their priorities moved as focus, tabs and operand editing change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using DevExpress.XtraTab;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;

using Devart.SytaTor;
using Devart.SytaTor.Utils;
using Devart.SytaTor.Resources;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;

using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Summary description for TabbedQueryEditor.
	/// </summary>
	internal class TabbedQueryEditor: UserControl
	{
        private Devart.Shell.Controls.TabControl tabControl;
        
        /// <summary>
        /// All nine pages are added to the tab control at design time; each page's Tag later holds
        /// the Type of the editor built for it.
        /// </summary>
        private XtraTabPage tpSelection;
        private XtraTabPage tpJoins;
        private XtraTabPage tpWhere;
        private XtraTabPage tpGroupBy;
        private XtraTabPage tpHaving;
        private XtraTabPage tpOrderBy;
        private XtraTabPage tpUpdate;
        private XtraTabPage tpInsert;
        private XtraTabPage tpInsertResult;

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Panel pnMinimalWidth;
        private QueryBuilderControl _builder;
        /// <summary>
        /// One editor per page, built once in CreateEditorsControls; a page shared by several
        /// statement types keeps the same editor instance.
        /// </summary>
        private Dictionary<XtraTabPage, StatementEditor> Editors;
        /// <summary>
        /// Tab pages shown for each statement type, in display order; tpWhere appears in four of
        /// the five lists, so the same page object is removed and re-added as the type changes.
        /// </summary>
        private Dictionary<DesignStatementType, List<XtraTabPage>> statementTypePages;
        /// <summary>
        /// Statement type the current tab set was built for; it is compared with the builder's type
        /// to decide when to rebuild tabs and to ignore page-change events raised during a rebuild.
        /// </summary>
        private DesignStatementType lastStatementType;
        /// <summary>
        /// Holds the registration from DoWhenServiceCreated, whose second callback removes the
        /// StyleChanged handler; it is released in Dispose.
        /// </summary>
        IDisposable helpServiceCreatedHandler;
        
        /// <summary>
        /// Dictionary element is IHelpContext, key is QueryEditor's tab page
        /// </summary>
        private ListDictionary pageHelpContexts;

        public TabbedQueryEditor(QueryBuilderView editor)
        {
            InitializeComponent();
            InitLocalizedProperties();
            
            _builder = editor.QueryBuilder;
            // Help contexts for the pages are created only when the builder raises this event, so
            // pageHelpContexts stays null until then and every help handler checks for that.
            _builder.HelpContextCreated += TabbedQueryEditor_HelpContextCreated;
            editor.StatementChanged += new EventHandler<StatementChangedEventArgs>(TabbedQueryEditor_StatementChanged);

            this.Font = VisualStyleConstants.FontUI;

            helpServiceCreatedHandler = ServiceManager.DoWhenServiceCreated<IVisualStyleService>(
                service =>
                {
                    service.StyleChanged += OnVisualStyleChanged;
                },
                service =>
                {
                    service.StyleChanged -= OnVisualStyleChanged;
                });
            ApplyVisualStyle();
            ((XtraTabControl)tabControl).PaintStyleName = CustomPaintStyles.TopBorderTabPaintStyle;

            // create and fill editors dictionary
            Editors = new Dictionary<XtraTabPage, StatementEditor>();
            // Tags must be set before CreateEditorsControls, which creates each editor from its
            // page's Tag; Where and Having share WhereEditor, and GroupBy and OrderBy share
            // GroupByEditor, told apart by the EditorType argument.
            tpSelection.Tag = typeof(SelectionEditor);
            tpJoins.Tag = typeof(JoinEditor);
            tpWhere.Tag = typeof(WhereEditor);
            tpHaving.Tag = typeof(WhereEditor);
            tpGroupBy.Tag = typeof(GroupByEditor);
            tpOrderBy.Tag = typeof(GroupByEditor);
            tpInsert.Tag = typeof(InsertEditor);
            tpInsertResult.Tag = typeof(InsertResultsEditor);
            tpUpdate.Tag = typeof(UpdateEditor);

            statementTypePages = new Dictionary<DesignStatementType, List<XtraTabPage>>();
            statementTypePages.Add(DesignStatementType.Select, new List<XtraTabPage> { tpSelection, tpJoins, tpWhere, tpGroupBy, tpHaving, tpOrderBy });
            statementTypePages.Add(DesignStatementType.Delete, new List<XtraTabPage> { tpWhere });
            statementTypePages.Add(DesignStatementType.Update, new List<XtraTabPage> { tpUpdate, tpWhere });
            statementTypePages.Add(DesignStatementType.Insert, new List<XtraTabPage> { tpInsert });
            statementTypePages.Add(DesignStatementType.InsertSelect, new List<XtraTabPage> { tpInsertResult, tpJoins, tpWhere, tpGroupBy, tpHaving, tpOrderBy });

            // Runs while all nine pages are still in the tab control, so every page gets an
            // editor, including pages hidden below.
            CreateEditorsControls();

            // make Tabs for SELECT Statement as default
            var tabs = statementTypePages[DesignStatementType.Select];
            // Iterates backwards so RemoveAt does not shift the indexes still to be visited; pages
            // not in the SELECT list stay alive in statementTypePages.
            for (int i = tabControl.TabPages.Count - 1; i >= 0; i--)
            {
                if (!tabs.Contains(tabControl.TabPages[i]))
                {
                    tabControl.TabPages.RemoveAt(i);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                helpServiceCreatedHandler.TryDispose();
                if (components != null)
                {
                    components.Dispose();
                }

                // Pages removed from the tab control are no longer children of this control, so
                // they are disposed here from statementTypePages; a page listed under several
                // types is met more than once, and IsDisposed skips it after the first time.
                foreach (var pages in statementTypePages.Values)
                {
                    foreach (var page in pages)
                    {
                        if (!page.IsDisposed)
                        {
                            page.Dispose();
                        }
                    }
                }
            }

            base.Dispose(disposing);
        }

        #region Properties

        private StatementEditor currentEditor
        {
            get
            {
                // Looks up the editor of the selected page, so it relies on that page being one of
                // the nine keys in Editors.
                return Editors[tabControl.SelectedTabPage];
            }
        }

        #endregion

        #region Public Methods
        
        /// <summary>
        /// Selects the tab that edits the given expression. It returns true for each clause kind
        /// handled here.
        /// </summary>
        public bool NavigateTo(Expression item)
        {
            // Shows and focuses this control before switching tabs.
            Select();

            SelectClauseType clauseType = item.SelectClauseType;

            switch (clauseType)
            {
                case SelectClauseType.SelectList:
                case SelectClauseType.InsertColumnList:
                    switch (item.Statement.StatementType)
                    {
                        case DesignStatementType.Insert:
                            tabControl.SelectedTabPage = tpInsert;
                            break;
                        case DesignStatementType.Update:
                            tabControl.SelectedTabPage = tpUpdate;
                            break;
                        case DesignStatementType.InsertSelect:
                            tabControl.SelectedTabPage = tpInsertResult;
                            break;
                        case DesignStatementType.Select:
                            tabControl.SelectedTabPage = tpSelection;
                            break;
                    }

                    // The column position comes from the item's index in the statement's
                    // SelectList collection and is passed to the grid editor of whichever page was
                    // just selected.
                    int index = ((IExpressionCollection)item.Statement[SelectClauseType.SelectList]).IndexOf(item);
                    ((GridEditor)(object)Editors[tabControl.SelectedTabPage]).ActivateColumn(index);
                    return true;
                case SelectClauseType.Where:
                    tabControl.SelectedTabPage = tpWhere;
                    return true;
                case SelectClauseType.Having:
                    tabControl.SelectedTabPage = tpHaving;
                    return true;
                case SelectClauseType.FromList:
                    tabControl.SelectedTabPage = tpJoins;
                    ((JoinEditor)(object)Editors[tpJoins]).Navigate(item);
                    return true;
                case SelectClauseType.GroupBy:
                    tabControl.SelectedTabPage = tpGroupBy;
                    return true;
                case SelectClauseType.OrderBy:
                    tabControl.SelectedTabPage = tpOrderBy;
                    return true;
            }

            // Any clause type not listed above leaves the tabs as they were.
            return false;
        }

        public bool AcceptChanges()
        {
            // Called by tabControl_SelectedPageChanging, where a false result cancels the tab
            // switch.
            return currentEditor.ApplyChanges(); // true if all is OK
        }

        public void Select()
        {
            if (!Visible)
            {
                Show();
            }

            // roll focus to control
            base.Select();
            // Focus follows base.Select so that Enter fires and TabbedQueryEditor_Enter raises the
            // help priority of the selected page.
            Focus();
        }

        #endregion

        #region Private Methods

        private void InitLocalizedProperties()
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

        private void TabbedQueryEditor_Enter(object sender, EventArgs e)
        {
            // activate help context for last selected editor
            if (pageHelpContexts != null && tabControl.SelectedTabPage != null)
            {
                // ListDictionary returns null for a missing key, which happens when no help
                // service existed while the contexts were being set up, hence the null check.
                IHelpContext hc = (IHelpContext)pageHelpContexts[tabControl.SelectedTabPage];
                if (hc != null)
                    hc.Priority = HelpContextPriority.Focused;
            }
        }

        private void TabbedQueryEditor_Leave(object sender, EventArgs e)
        {
            // deactivate help context for last selected editor
            if (pageHelpContexts != null && tabControl.SelectedTabPage != null)
            {
                IHelpContext hc = (IHelpContext)pageHelpContexts[tabControl.SelectedTabPage];
                if (hc != null)
                    hc.Priority = HelpContextPriority.NotInitialized;
            }
        }

        private void StatementEditor_OperandEditActivated(object sender, EventArgs e)
        {
            if (pageHelpContexts != null)
            {
                // The editor's Parent is its tab page, because CreateEditorsControls adds each
                // editor to its page's Controls, so the page is the key into pageHelpContexts.
                IHelpContext hc = (IHelpContext)pageHelpContexts[((StatementEditor)sender).Parent];
                if (hc != null)
                {
                    // The first subcontext is the operand-edit context that SetupHelpContext adds
                    // only for OperandEditor pages; it is Activated while an operand is being
                    // edited and set back to General when editing closes.
                    IList<IHelpContext> helpSubcontext = hc.SubContexts;
                    if (helpSubcontext != null && helpSubcontext.Count > 0)
                        helpSubcontext[0].Priority = HelpContextPriority.Activated;
                }
            }
        }

        private void StatementEditor_OperandEditClosed(object sender, EventArgs e)
        {
            if (pageHelpContexts != null)
            {
                IHelpContext hc = (IHelpContext)pageHelpContexts[((StatementEditor)sender).Parent];
                if (hc != null)
                {
                    IList<IHelpContext> helpSubcontext = hc.SubContexts;
                    if (helpSubcontext != null && helpSubcontext.Count > 0)
                        helpSubcontext[0].Priority = HelpContextPriority.General;
                }
            }
        }

        private void InitHelpContexts()
        {
            // A new dictionary replaces any earlier one each time the builder raises
            // HelpContextCreated.
            pageHelpContexts = new ListDictionary();

            SetupHelpContext(tpSelection, DbHelpKeywords.QueryEditorSelectionTab);
            SetupHelpContext(tpJoins, DbHelpKeywords.QueryEditorJoinsTab);
            SetupHelpContext(tpWhere, DbHelpKeywords.QueryEditorWhereTab);
            SetupHelpContext(tpHaving, DbHelpKeywords.QueryEditorHavingTab);
            SetupHelpContext(tpGroupBy, DbHelpKeywords.QueryEditorGroupByTab);
            SetupHelpContext(tpOrderBy, DbHelpKeywords.QueryEditorOrderByTab);
            SetupHelpContext(tpInsert, DbHelpKeywords.QueryEditorInsertTab);
            SetupHelpContext(tpInsertResult, DbHelpKeywords.QueryEditorInsertResultsTab);
            SetupHelpContext(tpUpdate, DbHelpKeywords.QueryEditorUpdateTab);

            // If focus is already inside when contexts are created, the selected page's context is
            // raised at once, since no Enter event will come for it.
            if (this.ContainsFocus && pageHelpContexts[tabControl.SelectedTabPage] != null)
            {
                ((IHelpContext)pageHelpContexts[tabControl.SelectedTabPage]).Priority = HelpContextPriority.Focused;
            }
        }

        private void SetupHelpContext(XtraTabPage page, string keyword)
        {
            // Without a help service the page gets no entry, and every later lookup for it yields
            // null.
            IHelpService helpService = ServiceManager.Help;
            if (helpService != null)
            {
                IHelpContext context = helpService.CreateEmptyHelpContext();
                context.Keywords.Add(new HelpKeyword(keyword));
                pageHelpContexts.Add(page, context);

                // Each page context is attached under the builder's help context, so the two
                // priorities are handled together by the help service.
                _builder.HelpContext.SubContexts.Add(context);

                StatementEditor editor = Editors[page];
                OperandEditor operandEditor = editor as OperandEditor;
                if (operandEditor != null)
                {
                    IHelpContext childContext = helpService.CreateEmptyHelpContext();
                    childContext.Keywords.Add(new HelpKeyword(DbHelpKeywords.QueryEditorOperandEdit));
                    childContext.Priority = HelpContextPriority.General;
                    context.SubContexts.Add(childContext);
                }
            }
        }

        private void TabbedQueryEditor_HelpContextCreated(object sender, EventArgs e)
        {
            InitHelpContexts();
        }

        private void SetupEditorsTabOrder()
        {
            // Pages for the new type; this runs before lastStatementType is updated, so
            // page-change events raised here are ignored by tabControl_SelectedPageChanged.
            List<XtraTabPage> pages = statementTypePages[_builder.CurrentStatementType];

            int selIndex = tabControl.SelectedTabPageIndex;
            
            tabControl.SuspendLayout();
            tabControl.BeginUpdate();
            try
            {
                // Removes every page except the selected one, keeping the selected page until the
                // others are gone. Example: SELECT tabs with Where selected (index 2) switching to
                // UPDATE removes indexes 5, 4, 3, 1 and 0, leaving Where at index 0.
                for (int i = tabControl.TabPages.Count - 1; i >= 0; i--)
                {
                    if (selIndex != i)
                    {
                        tabControl.TabPages.RemoveAt(i);
                    }
                }
            }
            finally
            {
                tabControl.EndUpdate();
                tabControl.ResumeLayout(true);
            }

            // The one remaining page, the former selection, is now at index 0; after removing it
            // the new type's pages are added in list order, e.g. tpUpdate then tpWhere for UPDATE.
            tabControl.TabPages.RemoveAt(0);
            tabControl.TabPages.AddRange(pages.ToArray());
        }

        #endregion

        #region Event Handlers

        private void tabControl_SelectedPageChanged(object sender, TabPageChangedEventArgs e)
        {
            // update current tab
            if (e.Page == null || (_builder != null && lastStatementType != _builder.CurrentStatementType)) return;

            // Editors are synchronized lazily: StatementChanged only flags non-selected editors,
            // and the sync happens here on first selection, then the flag is cleared.
            if (e.Page.Tag != null && _builder.CurrentStatement != null && Editors[e.Page].NeedsUpdate)
            {
                Editors[e.Page].Synchronize();
                Editors[e.Page].NeedsUpdate = false;
            }

            // update help context's priorities
            if (this.ContainsFocus && pageHelpContexts != null)
            {
                // Help priorities move only while this control has focus: the page being left goes
                // back to NotInitialized and the new page becomes Focused.
                if (e.PrevPage != null && pageHelpContexts[e.PrevPage] != null)
                    ((IHelpContext)pageHelpContexts[e.PrevPage]).Priority = HelpContextPriority.NotInitialized;
                if (pageHelpContexts[e.Page] != null)
                    ((IHelpContext)pageHelpContexts[e.Page]).Priority = HelpContextPriority.Focused;
            }
        }

        private void tabControl_SelectedPageChanging(object sender, TabPageChangingEventArgs e)
        {
            // validate before change page
            if (e.Page == null) return;

            // currentEditor still refers to the page being left, so its pending edits are applied
            // before the switch and the switch is cancelled if they are rejected.
            if (e.PrevPage != null)
                e.Cancel = !this.AcceptChanges();
            
        }

        private void TabbedQueryEditor_StatementChanged(object sender, StatementChangedEventArgs e)
        {
            if (_builder.CurrentStatement == null) return;

            bool hasFromList = false;
            bool hasSelectList = false;
            bool isEmptyInsert = false;
            // For SELECT-shaped statements the lists come from the select statement, and
            // isEmptyInsert marks an INSERT ... SELECT that has no target table yet.
            if (_builder.CurrentStatementType == DesignStatementType.Select || _builder.CurrentStatementType == DesignStatementType.InsertSelect)
            {
                SelectStatement selectStatement = _builder.CurrentSelectStatement;
                hasFromList = selectStatement.FromList.Count > 0;
                hasSelectList = selectStatement.SelectList.Count > 0;
                isEmptyInsert = _builder.CurrentStatementType == DesignStatementType.InsertSelect && ((InsertStatement)_builder.CurrentStatement).TargetTable == null;
            }
            else
            {
                // For other types hasSelectList stands for an UPDATE or DELETE that has a target
                // table; for a plain INSERT it stays false.
                hasSelectList = _builder.CurrentStatement.StatementType == DesignStatementType.Update || _builder.CurrentStatement.StatementType == DesignStatementType.Delete;
                hasSelectList &= _builder.CurrentStatement[SelectClauseType.TargetTable] != null;
            }

            // lastStatementType is assigned in finally so it matches the builder even if
            // rebuilding the tabs throws, and the events it suppresses stop being ignored.
            if (lastStatementType != _builder.CurrentStatementType)
            {
                try
                {
                    SetupEditorsTabOrder();
                }
                finally
                {
                    lastStatementType = _builder.CurrentStatementType;
                }
            }

            // update current tab
            currentEditor.Synchronize();
            
            // Non-selected editors are cleared and flagged rather than synchronized now, so only
            // the visible editor pays the sync cost on each change.
            foreach (XtraTabPage page in tabControl.TabPages)
            {
                // check all editors that need update and clear them
                if (Editors[page] != currentEditor)
                {
                    Editors[page].NeedsUpdate = true;
                    Editors[page].Clear();
                }
                
                // make all editors available
                if (page == tpGroupBy || page == tpOrderBy || page == tpHaving)
                    UISynchronizer.MakeAvailable(page, hasFromList);
                else if (page == tpWhere)
                    UISynchronizer.MakeAvailable(page, hasFromList ? true : hasSelectList);
                else if (page == tpInsert)
                    UISynchronizer.MakeAvailable(page, !_builder.CurrentStatement.IsEmpty);
                else
                    UISynchronizer.MakeAvailable(page, !isEmptyInsert);
            }
        }

        #endregion

        #region Visual Style

        /// <summary>
        /// Registered through DoWhenServiceCreated in the constructor, so it runs on each style
        /// change of the visual style service.
        /// </summary>
        private void OnVisualStyleChanged(object sender, EventArgs e)
        {
            ApplyVisualStyle();
        }

        private void ApplyVisualStyle()
        {
        }

        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() 
        {
            this.tabControl = new Devart.Shell.Controls.TabControl();
            this.tpSelection = new DevExpress.XtraTab.XtraTabPage();
            this.tpJoins = new DevExpress.XtraTab.XtraTabPage();
            this.tpWhere = new DevExpress.XtraTab.XtraTabPage();
            this.tpGroupBy = new DevExpress.XtraTab.XtraTabPage();
            this.tpHaving = new DevExpress.XtraTab.XtraTabPage();
            this.tpOrderBy = new DevExpress.XtraTab.XtraTabPage();
            this.tpInsert = new DevExpress.XtraTab.XtraTabPage();
            this.tpInsertResult = new DevExpress.XtraTab.XtraTabPage();
            this.tpUpdate = new DevExpress.XtraTab.XtraTabPage();
            this.pnMinimalWidth = new System.Windows.Forms.Panel();
            this.tabControl.SuspendLayout();
            this.tpSelection.SuspendLayout();
            this.tpJoins.SuspendLayout();
            this.tpWhere.SuspendLayout();
            this.tpGroupBy.SuspendLayout();
            this.tpHaving.SuspendLayout();
            this.tpOrderBy.SuspendLayout();
            this.tpInsert.SuspendLayout();
            this.tpInsertResult.SuspendLayout();
            this.tpUpdate.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedTabPageIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(456, 185);
            this.tabControl.TabIndex = 2;
            this.tabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.tpSelection,
            this.tpJoins,
            this.tpWhere,
            this.tpGroupBy,
            this.tpHaving,
            this.tpOrderBy,
            this.tpInsert,
            this.tpInsertResult,
            this.tpUpdate});
            this.tabControl.SelectedPageChanging += new DevExpress.XtraTab.TabPageChangingEventHandler(this.tabControl_SelectedPageChanging);
            this.tabControl.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.tabControl_SelectedPageChanged);
            // 
            // tpSelection
            // 
            this.tpSelection.Location = new System.Drawing.Point(0, 25);
            this.tpSelection.Name = "tpSelection";
            this.tpSelection.Size = new System.Drawing.Size(456, 160);
            this.tpSelection.TabIndex = 0;
            this.tpSelection.Text = "&Selection";
            // 
            // tpJoins
            // 
            this.tpJoins.Location = new System.Drawing.Point(0, 25);
            this.tpJoins.Name = "tpJoins";
            this.tpJoins.Size = new System.Drawing.Size(456, 160);
            this.tpJoins.TabIndex = 2;
            this.tpJoins.Text = "&Joins";
            // 
            // tpWhere
            // 
            this.tpWhere.Location = new System.Drawing.Point(0, 25);
            this.tpWhere.Name = "tpWhere";
            this.tpWhere.Size = new System.Drawing.Size(456, 160);
            this.tpWhere.TabIndex = 1;
            this.tpWhere.Text = "&Where";
            // 
            // tpGroupBy
            // 
            this.tpGroupBy.Location = new System.Drawing.Point(0, 25);
            this.tpGroupBy.Name = "tpGroupBy";
            this.tpGroupBy.Size = new System.Drawing.Size(456, 160);
            this.tpGroupBy.TabIndex = 3;
            this.tpGroupBy.Text = "&Group By";
            // 
            // tpHaving
            // 
            this.tpHaving.Location = new System.Drawing.Point(0, 25);
            this.tpHaving.Name = "tpHaving";
            this.tpHaving.Size = new System.Drawing.Size(456, 160);
            this.tpHaving.TabIndex = 4;
            this.tpHaving.Text = "&Having";
            // 
            // tpOrderBy
            // 
            this.tpOrderBy.Location = new System.Drawing.Point(0, 25);
            this.tpOrderBy.Name = "tpOrderBy";
            this.tpOrderBy.Size = new System.Drawing.Size(456, 160);
            this.tpOrderBy.TabIndex = 5;
            this.tpOrderBy.Text = "&Order By";
            // 
            // tpInsert
            // 
            this.tpInsert.Location = new System.Drawing.Point(0, 25);
            this.tpInsert.Name = "tpInsert";
            this.tpInsert.Size = new System.Drawing.Size(456, 160);
            this.tpInsert.TabIndex = 10;
            this.tpInsert.Text = "&Insert";
            // 
            // tpInsertResult
            // 
            this.tpInsertResult.Location = new System.Drawing.Point(0, 25);
            this.tpInsertResult.Name = "tpInsertResult";
            this.tpInsertResult.Size = new System.Drawing.Size(456, 160);
            this.tpInsertResult.TabIndex = 10;
            this.tpInsertResult.Text = "&Select to";
            // 
            // tpUpdate
            // 
            this.tpUpdate.Location = new System.Drawing.Point(0, 25);
            this.tpUpdate.Name = "tpUpdate";
            this.tpUpdate.Size = new System.Drawing.Size(456, 160);
            this.tpUpdate.TabIndex = 0;
            this.tpUpdate.Text = "&Update";
            // 
            // pnMinimalWidth
            // 
            this.pnMinimalWidth.Name = "pnMinimalWidth";
            this.pnMinimalWidth.Size = new System.Drawing.Size(450, 2);
            this.pnMinimalWidth.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            this.pnMinimalWidth.Location = new System.Drawing.Point(0, 0);
            // 
            // TabbedQueryEditor
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.tabControl,
            this.pnMinimalWidth});
            this.Name = "TabbedQueryEditor";
            this.Size = new System.Drawing.Size(456, 185);
            this.AutoScroll = true;
            this.Enter += new EventHandler(TabbedQueryEditor_Enter);
            this.Leave += new EventHandler(TabbedQueryEditor_Leave);
            this.tabControl.ResumeLayout(false);
            this.tpSelection.ResumeLayout(false);
            this.tpJoins.ResumeLayout(false);
            this.tpWhere.ResumeLayout(false);
            this.tpGroupBy.ResumeLayout(false);
            this.tpHaving.ResumeLayout(false);
            this.tpOrderBy.ResumeLayout(false);
            this.tpInsert.ResumeLayout(false);
            this.tpInsertResult.ResumeLayout(false);
            this.tpUpdate.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private void CreateEditorsControls()
        {  
            // Runs once from the constructor, before the tab set is trimmed, so it visits all nine
            // pages.
            foreach (XtraTabPage page in tabControl.TabPages)
            {
                object[] parms;

                // Where/Having and GroupBy/OrderBy share an editor class, so the EditorType
                // argument tells each instance which clause it edits; other editors take only the
                // builder.
                if (page == tpHaving || page == tpWhere)
                    parms = new object[] { _builder, page == tpHaving ? EditorType.HavingEditor : EditorType.WhereEditor };
                else if (page == tpGroupBy || page == tpOrderBy)
                    parms = new object[] { _builder, page == tpOrderBy ? EditorType.OrderByEditor : EditorType.GroupByEditor };
                else
                    parms = new object[] { _builder };

                // The constructor is chosen by Activator from the Tag type and the argument list,
                // so each Tag type needs a constructor matching these arguments.
                StatementEditor editor = Activator.CreateInstance(page.Tag as Type, parms) as StatementEditor;
                Editors.Add(page, editor);
                editor.Dock = DockStyle.Fill;
                editor.Name = "selectionEditor";
                editor.TabIndex = 0;
                // Adding the editor to the page makes the page its Parent, which the operand-edit
                // help handlers rely on.
                page.Controls.Add(editor);
                // Pages start disabled when the builder has no current statement;
                // TabbedQueryEditor_StatementChanged later sets availability per page.
                UISynchronizer.MakeAvailable(page, _builder.CurrentStatement != null);

                OperandEditor operandEditor = editor as OperandEditor;
                if (operandEditor != null)
                {
                    // Only OperandEditor pages report operand editing, matching the child help
                    // context that SetupHelpContext creates for them.
                    operandEditor.OperandEditActivated += new EventHandler(StatementEditor_OperandEditActivated);
                    operandEditor.OperandEditClosed += new EventHandler(StatementEditor_OperandEditClosed);
                }
            }
        }
    }
}
