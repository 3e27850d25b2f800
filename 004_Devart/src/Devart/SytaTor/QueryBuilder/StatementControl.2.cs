/*
 * Hosts one query statement as a page of the query builder. A diagram of the statement's tables
 * sits in the upper split panel, a tabbed editor sits in the lower panel, and a label over the
 * diagram shows the statement kind and its target table. The constructor records the statement
 * and, for a sub-query, its parent SELECT; it then builds the controls, subscribes to option,
 * style, help and document events, and registers commands with a CommandTargetHelper that the
 * ICommandTarget members route through. Synchronize refreshes the label and applies a table layout
 * and viewport queued earlier, and GetCache produces such a layout from the live diagram. A new
 * sub-query inserts itself into its parent SELECT once it gains content.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Devart.Shell;
using CommandHandler = Devart.Shell.CommandHandler;
using Devart.Shell.Common;
using Devart.Diagram;
using Devart.SytaTor.Utils;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.Controls;
using Devart.SytaTor.UI;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.QueryBuilder
{
    /// <summary>
    /// Implements ICommandTarget by delegating to a CommandTargetHelper created on first
    /// registration. Implements IClipboardUser by delegating to the diagram adapter, with copy, cut
    /// and paste reported as possible only while the diagram control has focus.
    /// </summary>
    class StatementControl : UserControl, ICommandTarget, IClipboardUser
    {
        #region Fields
        private IContainer components;
        private TabbedQueryEditor tabbedEditor;
        private SplitContainerControl splitContainer;
        /// <summary>
        /// Created in Initialize after the diagram itself; most diagram queries, selection and
        /// clipboard work go through it.
        /// </summary>
        private DiagramAdapter diagramAdapter;
        private Devart.Diagram.Diagram diagram;
        private LabelControl lbTargetTable;
        /// <summary>
        /// Upper split panel; Initialize parents the diagram control here, and focus entering or
        /// leaving it changes the help context priority.
        /// </summary>
        private SplitGroupPanel contentPanel;
        /// <summary>
        /// Null until the query builder raises HelpContextCreated; the focus handlers change its
        /// priority only once it is set.
        /// </summary>
        private IHelpContext helpContext;
        private QueryBuilderControl queryBuilder;
        private CommandTargetHelper handler;
        private StatementBase statement;
        /// <summary>
        /// SELECT that owns this sub-query. For a new sub-query with no parent expression it is the
        /// builder's current select statement at construction time. It is used both to insert the
        /// sub-query and to navigate up.
        /// </summary>
        private SelectStatement parentSelectStatement;
        /// <summary>
        /// Pending table layout stored through LayoutCache; ApplyCache consumes it once and then
        /// sets it back to null.
        /// </summary>
        private IList<TableCacheItem> internalCache;
        private SelectClauseType selectClauseType;
        /// <summary>
        /// Pending viewport stored through ViewPort; Synchronize applies it when not empty and then
        /// resets it to Empty.
        /// </summary>
        private ViewBookmark viewPort = ViewBookmark.Empty;
        /// <summary>
        /// Parent whose SizeChanged event is currently subscribed, kept so the handler can be
        /// removed from it when the parent changes.
        /// </summary>
        private Control sizeParent;
        /// <summary>
        /// Raised at the start of Synchronize with the same sender and arguments, before the label
        /// and layout are refreshed.
        /// </summary>
        public event EventHandler<StatementChangedEventArgs> SelectStatementChanged;
        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance of the StatementControl class for the specified statement.
        /// </summary>
        /// <param name="queryBuilder">The owning query builder.</param>
        /// <param name="newStatement">New statement for the page.</param>
        /// <param name="selectClauseType">The clause type the page is opened for.</param>
        public StatementControl(QueryBuilderControl queryBuilder, StatementBase newStatement, SelectClauseType selectClauseType)
        {
            // The builder and statement are stored before the comparisons below, because the
            // Statement property reads the statement field.
            this.queryBuilder = queryBuilder;

            this.statement = newStatement;

            // The root statement has no owning SELECT; only sub-queries set parentSelectStatement.
            if (Statement != queryBuilder.RootStatement)
            {
                // A sub-query without a parent expression is not part of any statement yet. It
                // takes the builder's current SELECT as its parent and listens for changes, so it
                // can insert itself once it has content.
                if (Statement.ParentExpression == null)  //new added sub-query
                {
                    parentSelectStatement = queryBuilder.CurrentSelectStatement;
                    statement.Changed += new EventHandler<StatementChangedEventArgs>(NewSubQueryStatement_Changed);
                }
                else  //existing sub-query
                    parentSelectStatement = statement.ParentExpression.SelectStatement;
            }

            this.selectClauseType = selectClauseType;

            // InitComponent must run first: it creates splitContainer, tabbedEditor and
            // lbTargetTable, which the next lines and Initialize use.
            InitComponent();

            contentPanel = splitContainer.Panel1;

            Font = VisualStyleConstants.FontUI;

            // Initialize parents the diagram control into contentPanel, so contentPanel must be
            // assigned before this call.
            Initialize();


            // These subscriptions to shared services and to the query builder are removed again in
            // Dispose.
            ServiceManager.Options.OptionsChanged += new EventHandler<OptionsChangedEventArgs>(Options_OptionsChanged);
            ServiceManager.VisualStyle.StyleChanged += new EventHandler(VisualStyle_StyleChanged);

            queryBuilder.HelpContextCreated += new EventHandler(QueryBuilder_HelpContextCreated);
            queryBuilder.DocumentAssigned += new EventHandler(queryBuilder_DocumentAssigned);

            // The image list is attached only when the image service exists.
            if (ServiceManager.Images != null)
                lbTargetTable.Appearance.ImageList = ServiceManager.Images.ImageList;

            // Each command gets an execute handler and a status handler; SwitchTabbed below is
            // registered without a status handler.
            RegisterCommandHandlers(
                "GroupBy", "QueryBuilder",
                GroupBy_Exec, GroupBy_QueryStatus);

            RegisterCommandHandlers(
                "ShowTabbedEditor", "QueryBuilder",
                ShowTabbedEditor_Exec, ShowTabbedEditor_QueryStatus);

            RegisterCommandHandlers(
                "SwitchTabbed", "QueryBuilder",
                SwitchTabbed_Exec, null);

            // The subquery and wrap commands are registered only when the QueryBuilderSubQueries
            // feature is available; otherwise this page does not handle them.
            if (ServiceManager.Features.IsAvailable("QueryBuilderSubQueries"))
            {
                RegisterCommandHandlers(
                    "CreateSubquery", "QueryBuilder",
                    new CommandHandler(CreateSubquery_Exec), new CommandHandler(CreateSubquery_QueryStatus));

                RegisterCommandHandlers(
                    "WrapToSubQuery", "QueryBuilder",
                    new CommandHandler(WrapToSubQuery_Exec), new CommandHandler(WrapToSubQuery_QueryStatus));
                RegisterCommandHandlers(
                    "WrapToInsert", "QueryBuilder",
                    WrapToInsert_Exec, WrapToInsert_QueryStatus);
            }

            // ExecuteCurrent is registered in the Document group, unlike the QueryBuilder commands
            // around it.
            RegisterCommandHandlers(
                "ExecuteCurrent", "Document",
                ExecuteCurrent_Exec, ExecuteCurrent_QueryStatus);
            RegisterCommandHandlers(
                "InsertObjects", "QueryBuilder",
                            InsertObjects_Exec, InsertObjects_QueryStatus);
        }

        /// <summary>
        /// Replaces the diagram's IDocument service with the builder's current document. When the
        /// new document is null, the service is only removed.
        /// </summary>
        void queryBuilder_DocumentAssigned(object sender, EventArgs e)
        {
            diagram.RemoveService(typeof(IDocument));
            if (queryBuilder.Document != null)
                diagram.AddService(typeof(IDocument), queryBuilder.Document);
        }

        private void VisualStyle_StyleChanged(object sender, EventArgs e)
        {
            InitializeSkin();
        }

        /// <summary>
        /// Only changes to the QueryBuilder option group re-skin this page and refresh the
        /// builder's properties; other option groups are ignored.
        /// </summary>
        void Options_OptionsChanged(object sender, OptionsChangedEventArgs e)
        {
            if (e.OptionGroupId == "QueryBuilder")
            {
                InitializeSkin();
                this.QueryBuilder.UpdateProperties();
            }
        }
        #endregion

        #region Properties

        public DiagramAdapter DiagramAdapter
        {
            get { return diagramAdapter; }
        }

        public QueryBuilderControl QueryBuilder
        {
            get { return queryBuilder; }
        }

        public StatementBase Statement
        {
            get
            {
                return statement;
            }

            // Assigning a different statement drops the NewSubQueryStatement_Changed subscription
            // from the old statement; nothing is subscribed on the new value.
            internal set
            {
                if (statement == value)
                    return;

                if (statement != null)
                    statement.Changed -= NewSubQueryStatement_Changed;

                statement = value;
            }
        }

        /// <summary>
        /// Null whenever the statement is not a SelectStatement, so the command handlers check it
        /// before use.
        /// </summary>
        private SelectStatement SelectStatement
        {
            get
            {
                return statement as SelectStatement;
            }
        }

        public SelectClauseType SelectClauseType
        {
            get { return selectClauseType; }
        }

        internal IList<TableCacheItem> InternalCache
        {
            get { return internalCache; }
        }

        /// <summary>
        /// Reading captures the current diagram layout through GetCache. Writing only queues a
        /// layout that Synchronize applies later, so a read does not return a value that was just
        /// written.
        /// </summary>
        internal IList<TableCacheItem> LayoutCache
        {
            get { return GetCache(); }
            set { internalCache = value; }
        }

        /// <summary>
        /// Reading returns the adapter's live viewport, while writing only queues a value that
        /// Synchronize applies on the next change.
        /// </summary>
        internal ViewBookmark ViewPort
        {
            get { return this.DiagramAdapter.ViewPort; }
            set { viewPort = value; }
        }

        /// <summary>
        /// Root statement gets the root title. A null statement or one without a parent expression
        /// is a new sub-query. Otherwise the title is the alias of the owning FROM item, or the
        /// non-empty alias of the owning SELECT list item, or else the unnamed title.
        /// </summary>
        internal string Title
        {
            get
            {
                if (statement == queryBuilder.RootStatement)
                    return DbStringsRes.RootQuery;
                else if (statement == null || statement.ParentExpression == null)
                    return DbStringsRes.NewSubQuery;
                else
                {
                    // A FROM item's alias is returned as is, even when empty; only the SELECT list
                    // alias falls back to the unnamed title when empty.
                    FromListItem fromItem = statement.Parent as FromListItem;
                    if (fromItem != null)
                        return fromItem.Alias;

                    SelectListItem selectItem =
                        statement.Parent as SelectListItem;
                    if (selectItem != null && !string.IsNullOrEmpty(selectItem.Alias))
                        return selectItem.Alias;

                    return DbStringsRes.UnnamedQuery;
                }
            }
        }

        #endregion

        #region Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removing with a new delegate instance works because delegate equality compares
                // the target object and the method.
                ServiceManager.Options.OptionsChanged -= new EventHandler<OptionsChangedEventArgs>(Options_OptionsChanged);
                ServiceManager.VisualStyle.StyleChanged -= new EventHandler(VisualStyle_StyleChanged);
                queryBuilder.HelpContextCreated -= new EventHandler(QueryBuilder_HelpContextCreated);
                queryBuilder.DocumentAssigned -= new EventHandler(queryBuilder_DocumentAssigned);
                // The option and style handlers are removed here. The query builder handlers added
                // in the constructor are removed here as well.
                DiagramAdapter.Dispose();
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Draw

        /// <summary>
        /// Creates the diagram with the current document as a service and puts the target-table
        /// label onto the diagram control. It then binds a new DiagramAdapter to this page and the
        /// diagram, adds custom scroll bars, and docks the diagram control into the upper panel.
        /// </summary>
        void Initialize()
        {
            diagram = new Devart.Diagram.Diagram("DevartQueryBuilder1.0");
            if (queryBuilder.Document != null)
                diagram.AddService(typeof(IDocument), queryBuilder.Document);
            diagram.ControllerFactoryRegistry = DiagramAdapter.GetControllerFactoryRegistry();
            diagram.ViewService.DrawService.DiagramControl.Controls.Add(this.lbTargetTable);
            // Keeps the label drawn above the diagram surface it was added to.
            this.lbTargetTable.BringToFront();

            this.diagramAdapter = new DiagramAdapter();
            this.diagramAdapter.Initialize(this, diagram);

            diagram.ViewService.DrawService.DiagramControl.SetScrollBars(
                new HDiagramScrollBar(), new VDiagramScrollBar());

            diagram.ViewService.DrawService.DiagramControl.Dock = DockStyle.Fill;
            diagram.ViewService.DrawService.DiagramControl.Parent = contentPanel;

            // InitializeSkin uses DiagramAdapter, so it must run after the adapter is created.
            InitializeSkin();
        }


        /// <summary>
        /// Label colors come from the current visual style. This runs at setup, on style changes
        /// and on QueryBuilder option changes, and then asks the adapter to re-skin the diagram.
        /// </summary>
        void InitializeSkin()
        {
            IVisualStyleService styleService = ServiceManager.VisualStyle;
            lbTargetTable.BackColor = styleService.GetColor(SkinColors.Black);
            lbTargetTable.ForeColor = styleService.GetColor(SkinColors.White);

            DiagramAdapter.UpdateDiagramSkin();
        }

        /// <summary>
        /// Matches each cached item to a diagram table by identifier and restores its location,
        /// collapsed state and order index. Size is clamped to the table's MaxSize, so a cached
        /// 400x900 with a MaxSize of 300x600 becomes 300x600. Items with no matching table are
        /// skipped. The cache is cleared even when the diagram has no tables, so it is applied at
        /// most once.
        /// </summary>
        void ApplyCache()
        {
            if (statement == null || internalCache == null || internalCache.Count < 1)
                return;

            List<SimpleTableModel> tables = diagramAdapter.GetTables();

            if (tables != null && tables.Count > 0)
            {
                foreach (TableCacheItem item in internalCache)
                {
                    SimpleTableModel table = GetTable(tables, item.Name);
                    if (table != null)
                    {
                        table.Location = new PointD(item.Location, MeasurementUnits.PixelUnit);

                        SizeD size = new SizeD(item.Size, MeasurementUnits.PixelUnit);
                        if (size.Width > table.MaxSize.Width) size.Width = table.MaxSize.Width;
                        if (size.Height > table.MaxSize.Height) size.Height = table.MaxSize.Height;
                        table.Size = size;
                        table.IsCollapsed = item.Collapsed;
                        // The position in the cache becomes the table's Index, which restores the
                        // order GetCache saved by sorting on Index.
                        table.Index = internalCache.IndexOf(item);
                    }
                }
            }
            internalCache = null;
        }

        /// <summary>
        /// Linear search by exact, case-sensitive identifier; returns the first match, or null when
        /// there is none.
        /// </summary>
        private static SimpleTableModel GetTable(List<SimpleTableModel> tableModels, string identifier)
        {
            for (int i = 0; i < tableModels.Count; i++)
                if (tableModels[i].Identifier == identifier)
                    return tableModels[i];
            return null;
        }

        /// <summary>
        /// Snapshots each diagram table's identifier, pixel location, pixel size and collapsed
        /// state, sorted by Index so ApplyCache can rebuild the order from list positions. Returns
        /// null, never an empty list, when there is no statement or no tables.
        /// </summary>
        IList<TableCacheItem> GetCache()
        {
            if (statement == null)
                return null;
            System.Collections.Generic.List<TableCacheItem> items = new System.Collections.Generic.List<TableCacheItem>();
            List<SimpleTableModel> tables = diagramAdapter.GetTables();
            if (tables != null && tables.Count > 0)
            {
                tables.Sort(CompareByIndex);

                foreach (SimpleTableModel table in tables)
                {
                    items.Add(new TableCacheItem(
                        table.Identifier,
                        table.Location.ToPointF(MeasurementUnits.PixelUnit).X,
                        table.Location.ToPointF(MeasurementUnits.PixelUnit).Y,
                        table.Size.ToSizeF(MeasurementUnits.PixelUnit).Width,
                        table.Size.ToSizeF(MeasurementUnits.PixelUnit).Height,
                        table.IsCollapsed));
                }
                return items;
            }
            return null;
        }

        /// <summary>
        /// Sort comparison by Index through subtraction: indexes 2 and 5 give -3, so the table with
        /// index 2 sorts first.
        /// </summary>
        int CompareByIndex(SimpleTableModel t1, SimpleTableModel t2)
        {
            return t1.Index - t2.Index;
        }

        #endregion

        #region overriden operations

        /// <summary>
        /// Open in-place diagram editors are cancelled first, and the tabbed editor's result
        /// decides the return value.
        /// </summary>
        public bool ApplyChanges()
        {
            diagram.ControllerService.InteractionService.EditorsService.CancelEditors();
            return tabbedEditor.ApplyChanges();
        }

        /// <summary>
        /// Makes appropriate navigation of the control to the statement expression.
        /// </summary>
        /// <param name="expression">An expression to navigate to.</param>
        public bool Navigate(Expression expression)
        {
            // An expression from the statement that owns this sub-query counts as handled without
            // moving anything on this page.
            if (expression.Statement != this.Statement &&
                this.Statement.ParentExpression != null &&
                expression.Statement == this.Statement.ParentExpression.Statement)
                return true;

            // Expressions not attached to any statement cannot be navigated.
            if (expression.Statement == null)
                return false;

            // FROM clause expressions select their table in the diagram by full object name. When
            // the expression is not a FromListItem, null is passed as the identifier.
            if (expression.SelectClauseType == SelectClauseType.From)
            {
                FromListItem item = expression as FromListItem;
                diagramAdapter.SelectTable(item != null ? item.GetIdentifier(IdentifierOptions.DbObjectFullName) : null);
                return true;
            }
            else if (expression.SelectClauseType == SelectClauseType.TargetTable)
            {
                // Target table expressions are cast to ITableSourceInfo for their identifier; all
                // other clauses are handed to the tabbed editor.
                diagramAdapter.SelectTable(((ITableSourceInfo) expression).Identifier);
                return true;
            }
            else
                return tabbedEditor.Navigate(expression);

        }

        #endregion

        /// <summary>
        /// Forwards the change to SelectStatementChanged subscribers, then refreshes the label and
        /// applies any layout and viewport queued through LayoutCache and ViewPort.
        /// </summary>
        internal void Synchronize(object sender, StatementChangedEventArgs e)
        {
            if (SelectStatementChanged != null)
                SelectStatementChanged(sender, e);

            // ArgumentException and OverflowException from the refresh are swallowed; any other
            // exception is rethrown with its original stack.
            try
            {
                UpdateProperties();
                if (internalCache != null)
                    ApplyCache();

                if (!viewPort.IsEmpty)
                    this.diagramAdapter.ViewPort = viewPort;
                // Reset even when already empty, so a queued viewport is applied only once.
                viewPort = ViewBookmark.Empty;
            }
            catch (Exception ex)
            {
                if (!(ex is ArgumentException || ex is OverflowException))
                    throw;
            }
        }

        /// <summary>
        /// Opens the page of the statement that contains this one. When that statement's own parent
        /// expression is an InsertStatement, the page of the statement holding it is opened
        /// instead. A new sub-query without a parent expression goes back to parentSelectStatement;
        /// with neither set, nothing happens.
        /// </summary>
        internal void NavigateUpper()
        {
            if (statement.ParentExpression != null)
            {
                var selectStatement = statement.ParentExpression.Statement;
                if (selectStatement.ParentExpression != null &&
                    selectStatement.ParentExpression is InsertStatement)
                    selectStatement = selectStatement.ParentExpression.Statement;
                queryBuilder.OpenQueryPage(selectStatement, true);
            }
            else if (parentSelectStatement != null)
            {
                queryBuilder.OpenQueryPage(this.parentSelectStatement, true);
            }
        }

        /// <summary>
        /// Moves the focus between the diagram and the tabbed editor.
        /// </summary>
        void SwitchTabbed_Exec(ICommand cmd, ref CommandStatus status, object arg)
        {
            // When the editor is visible and it or the splitter holds focus, focus moves to the
            // first control of the upper panel, where Initialize placed the diagram control.
            // Otherwise the tabbed editor takes focus.
            if (tabbedEditor.Visible)
            {
                if (this.ActiveControl == tabbedEditor || this.ActiveControl == splitContainer)
                {
                    contentPanel.Controls[0].Select();
                    return;
                }
            }

            tabbedEditor.SwitchTo();
        }

        /// <summary>
        /// Responsible for collapsing and expanding the lower panel.
        /// </summary>
        void ShowTabbedEditor_Exec(ICommand cmd, ref CommandStatus status, object arg)
        {
            splitContainer.Collapsed = !splitContainer.Collapsed;
        }

        /// <summary>
        /// Updates the status of ShowTabbedEditor (collapse|expand) command
        /// </summary>
        void ShowTabbedEditor_QueryStatus(ICommand cmd, ref CommandStatus status, object arg)
        {
            // Always enabled; Checked shows whether the lower panel is currently expanded.
            cmd.Enabled = true;
            cmd.Checked = !splitContainer.Collapsed;
        }

        /// <summary>
        /// Updates the status of the GroupBy command. Enables this command, 
        /// if the select statement contains at least one table
        /// and contains at least one expression in the result set.
        /// </summary>
        void GroupBy_QueryStatus(ICommand cmd, ref CommandStatus status, object arg)
        {
            // A select list counts only when an item has a non-null Reference. For example, one
            // FROM table whose SELECT list items all lack a Reference leaves the command disabled.
            bool hasSelectList = false;
            if (SelectStatement != null && SelectStatement.FromList.Count > 0)
            {
                foreach (SelectListItem item in SelectStatement.SelectList)
                {
                    if (item.Reference != null)
                    {
                        hasSelectList = true;
                        break;
                    }
                }
            }
            cmd.Enabled = hasSelectList;
            // Checked only when the command is enabled and the statement is already grouped.
            cmd.Checked = hasSelectList && this.SelectStatement.Grouped;
        }

        /// <summary>
        /// Executes the GroupBy action, when the command is executed.
        /// </summary>
        void GroupBy_Exec(ICommand cmd, ref CommandStatus status, object arg)
        {
            // The new grouped value is the inverse of the checked state, so each execution toggles
            // grouping through the builder's action mechanism.
            Action<bool> action = new Action<bool>(
                ActionType.GroupBy,
                null,
                !cmd.Checked,
                string.Empty,
                queryBuilder);

                queryBuilder.DoAction(action);
        }

        /// <summary>
        /// Updates the QueryStatus of the CreateSubQuery command.
        /// Enables this command for the query statements.
        /// </summary>
        void CreateSubquery_QueryStatus(ICommand cmd, ref CommandStatus status, object arg)
        {
            // Enabled for the root SELECT or for any non-empty SELECT; pages whose statement is
            // not a SELECT are left as they are.
            if (this.SelectStatement != null)
            {
                if (this.SelectStatement == this.QueryBuilder.RootStatement || !SelectStatement.IsEmpty)
                    cmd.Enabled = true;
            }
        }

        /// <summary>
        /// Executes the CreateSubQuery action, when the command is executed.
        /// </summary>
        void CreateSubquery_Exec(ICommand cmd, ref CommandStatus status, object arg)
        {
            // The new SELECT has no parent. It gets its own SELECT analyzer but shares the root's
            // script state and connection support, and is then opened as a page.
            SelectStatement newStatement = new SelectStatement(
                queryBuilder.LanguageService,
                null);

            newStatement.Analyzer = (SelectStatementAnalyzer)
                ((LanguageServiceBase)queryBuilder.LanguageService).CreateStatementAnalyzer(
                DesignStatementType.Select,
                queryBuilder.ConnectionSupport);

            newStatement.Analyzer.ScriptState = queryBuilder.RootStatement.Analyzer.ScriptState;

            newStatement.ConnectionSupport = queryBuilder.RootStatement.ConnectionSupport;

            queryBuilder.OpenQueryPage(newStatement, true);
        }

        /// <summary>
        /// Updates the Query status of the Execute command.
        /// Enables this command for the query statements.
        /// </summary>
        void ExecuteCurrent_QueryStatus(ICommand cmd, ref CommandStatus status, object arg)
        {
            // The command applies only when the builder has a document or sits in a
            // QueryBuilderForm. There, Visible is raised when the command is enabled and otherwise
            // kept as it was. Outside those hosts, both Enabled and Visible are cleared.
            if ((queryBuilder.Document != null) ||
                (queryBuilder.Parent is QueryBuilderForm))
            {
                cmd.Enabled = this.SelectStatement != null && !SelectStatement.IsEmpty;
                cmd.Visible |= cmd.Enabled;
            }
            else
            {
                cmd.Enabled = false;
                cmd.Visible = false;
            }
        }

        /// <summary>
        /// Executes the Execute query command.
        /// </summary>
        void ExecuteCurrent_Exec(ICommand cmd, ref CommandStatus status, object arg)
        {
            // The page title is passed along with the statement.
            queryBuilder.ExecuteStatement(this.Statement, this.Title);
        }

        /// <summary>
        /// Updates the QueryStatus for the WrapToSubQuery command. 
        /// </summary>
        void WrapToSubQuery_QueryStatus(ICommand cmd, ref CommandStatus status, object arg)
        {
            cmd.Enabled = diagramAdapter.CanWrapToSubQuery;
        }

        /// <summary>
        /// Executes the WrapToSubQuery command action when the command is invoked.
        /// </summary>
        void WrapToSubQuery_Exec(ICommand cmd, ref CommandStatus status, object arg)
        {
            // With exactly one table selected in the diagram, that table's FROM item is wrapped;
            // the model must map to a FROM item by full name, or an exception is thrown. Otherwise
            // the FROM item owning this statement is used, or null when the statement has no
            // parent expression or its parent is not a FROM item.
            FromListItem item = null;
            if (diagramAdapter.DiagramSelectionType == DiagramSelectionType.Tables
                && diagramAdapter.Diagram.ControllerService.SelectionService.SelectionCount == 1)
            {
                SelectTableModel selectTable = (SelectTableModel)
                    diagramAdapter.Diagram.ControllerService.SelectionService.ModelSelections[0];

                item = SelectStatement.FromList.GetByIdentifier(
                    selectTable.Identifier, IdentifierOptions.DbObjectFullName);

                if (item == null)
                    throw new InvalidOperationException(
                        "Cannot find a from list item for the model");
            }
            else if (SelectStatement.ParentExpression != null)
                item = SelectStatement.ParentExpression as FromListItem;

            WrapStatementAction action =
                new WrapStatementAction(SelectStatement, item, queryBuilder);

            queryBuilder.DoAction(action);
        }

        /// <summary>
        /// Updates the QueryStatus for the WrapToInsert command.
        /// </summary>
        void WrapToInsert_QueryStatus(ICommand cmd, ref CommandStatus status, object arg)
        {
            // Without a language service the command is shown but disabled. With a service that
            // lacks DML expression support, the status is left untouched.
            if (queryBuilder.LanguageService == null)
            {
                cmd.Visible = true;
                cmd.Enabled = false;
                return;
            }

            if (((LanguageServiceBase)queryBuilder.LanguageService).SupportsDmlExpressions)
            {
                cmd.Visible = true;
                cmd.Enabled = diagramAdapter.CanWrapToInsert;
            }
        }

        /// <summary>
        /// Executes Wrap To Insert command.
        /// </summary>
        void WrapToInsert_Exec(ICommand cmd, ref CommandStatus status, object arg)
        {
            // Changes the builder's statement type to InsertSelect.
            queryBuilder.ChangeStatementType(DesignStatementType.InsertSelect);
        }

        /// <summary>
        /// Inserts table objects to the query statement.
        /// </summary>
        void InsertObjects_Exec(ICommand cmd, ref CommandStatus status, object arg)
        {
            // The argument must be a list of database objects, and anything else is ignored. One
            // InsertTable action is built per object by full name, and all of them are run in a
            // single ExecuteActions call.
            IList<IDbObject> objects = arg as IList<IDbObject>;

            if (objects == null)
                return;

            List<ISelectStatementUndoUnit> actions =
                new List<ISelectStatementUndoUnit>(objects.Count);

            foreach (IDbObject obj in objects)
            {
                ISelectStatementUndoUnit action = new Action<string>(
                    ActionType.InsertTable,
                    null,
                    obj.FullName,
                    string.Empty,
                    this.QueryBuilder);

                actions.Add(action);
            }

            queryBuilder.ExecuteActions(actions);
        }

        /// <summary>
        /// Updates the QueryStatus of InsertObjects
        /// </summary>
        void InsertObjects_QueryStatus(ICommand cmd, ref CommandStatus status, object arg)
        {
            // Only the first object's connection is checked. It must be the same ConnectionSupport
            // instance as the builder's, or have a connection string that is equal ignoring case.
            IList<IDbObject> objects = arg as IList<IDbObject>;
            cmd.Enabled = objects != null && objects.Count > 0 &&
                ((this.queryBuilder.ConnectionSupport == objects[0].ConnectionSupport) ||
                    string.Equals(this.queryBuilder.ConnectionSupport.ConnectionString,
                        objects[0].ConnectionSupport.ConnectionString, StringComparison.InvariantCultureIgnoreCase));
        }

        #endregion

        #region Design
        /// <summary>
        /// Builds the split layout, with the diagram area in Panel1 and the tabbed editor in
        /// Panel2, and wires the label and focus events.
        /// </summary>
        void InitComponent()
        {
            this.components = new Container();
            this.tabbedEditor = new TabbedQueryEditor(this);
            this.splitContainer = new SplitContainerControl();
            this.lbTargetTable = new LabelControl();
            this.SuspendLayout();
            this.tabbedEditor.Dock = DockStyle.Fill;
            this.tabbedEditor.Location = new System.Drawing.Point(0, 224);
            this.tabbedEditor.Name = "tabbedEditor";
            this.tabbedEditor.Size = new System.Drawing.Size(560, 200);
            this.tabbedEditor.TabIndex = 2;
            this.splitContainer.Size = new System.Drawing.Size(560, 424);
            this.splitContainer.MinimumSize = new System.Drawing.Size(0, 250);
            this.splitContainer.Dock = DockStyle.Fill;
            // Horizontal set to false stacks the two panels top and bottom.
            this.splitContainer.Horizontal = false;
            this.splitContainer.SplitterPosition = 220;
            this.splitContainer.Name = "splitContainer";
            // The lower panel keeps its size when the control resizes and is the panel that
            // ShowTabbedEditor collapses.
            this.splitContainer.FixedPanel = SplitFixedPanel.Panel2;
            this.splitContainer.TabStop = false;
            this.splitContainer.CollapsePanel = SplitCollapsePanel.Panel2;
            this.splitContainer.Panel2.Controls.Add(this.tabbedEditor);
            this.splitContainer.Panel2.DockPadding.Top = 1;
            this.splitContainer.Panel2.MinSize = 100;
            // Focus entering and leaving the upper panel raises and lowers the help context
            // priority.
            this.splitContainer.Panel1.Enter += new EventHandler(splitContainer_Panel1_Enter);
            this.splitContainer.Panel1.Leave += new EventHandler(splitContainerPanel1_Leave);
            this.splitContainer.Panel1.DockPadding.Bottom = 1;
            this.splitContainer.Panel1.MinSize = 70;
            // 
            // lbTargetTable
            // 
            this.lbTargetTable.AllowHtmlString = true;
            this.lbTargetTable.Appearance.Options.UseTextOptions = true;
            this.lbTargetTable.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.lbTargetTable.Name = "lbTargetTable";
            this.lbTargetTable.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.lbTargetTable.Padding = new System.Windows.Forms.Padding(2);
            this.lbTargetTable.Font = VisualStyleConstants.FontUI;
            // A click on the hyperlinked table name opens the table chooser.
            this.lbTargetTable.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(lbTargetTable_HyperlinkClick);
            this.lbTargetTable.MouseUp += new MouseEventHandler(lbTargetTable_MouseUp);
            this.lbTargetTable.MouseDown += new MouseEventHandler(lbTargetTable_MouseDown);
            this.lbTargetTable.Location = new System.Drawing.Point(4, 4);
            this.Controls.AddRange(
                    new System.Windows.Forms.Control[] { this.splitContainer });
            this.Name = "StatementControl";
            this.Size = new System.Drawing.Size(560, 424);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Builds the label from the statement type: SELECT when no case matches, otherwise a verb
        /// with the target table as a hyperlink plus a matching image id. The name is quoted, or
        /// shown as '...' when there is no target table or it has no database object; an UPDATE of
        /// table Orders gives UPDATE &lt;href&gt;'Orders'&lt;/href&gt;.
        /// </summary>
        void UpdateProperties()
        {
            string text = "SELECT";

            int imageId = 1903;

            switch (this.Statement.StatementType)
            {
                case DesignStatementType.Insert:
                    text = "INSERT INTO <href>{0}</href>";
                    imageId = 1904;
                    break;
                case DesignStatementType.InsertSelect:
                    text = "INSERT INTO <href>{0}</href>";
                    imageId = 1907;
                    break;
                case DesignStatementType.Update:
                    text = "UPDATE <href>{0}</href>";
                    imageId = 1905;
                    break;
                case DesignStatementType.Delete:
                    text = "DELETE FROM <href>{0}</href>";
                    imageId = 1906;
                    break;
            }

            lbTargetTable.Appearance.ImageIndex =
                ServiceManager.Images.GetImageIndex(imageId);

            string dbobjName = null;
            // Only templates with a placeholder are formatted; the plain SELECT text is left as
            // is.
            if (text.IndexOf('{') > -1)
            {
                dbobjName = Statement[SelectClauseType.TargetTable] != null && ((TableExpression)(Statement[SelectClauseType.TargetTable])).DbObject != null
                    ? string.Format(CultureInfo.CurrentCulture, "'{0}'", ((TableExpression)(Statement[SelectClauseType.TargetTable])).DbObject.Name)
                    : "'...'";
                text = string.Format(CultureInfo.CurrentCulture, text, dbobjName);
            }

            lbTargetTable.Text = text;
        }

        /// <summary>
        /// Adds a new query diagram sub-context to the builder's help context each time one is
        /// created. It gets the highest priority when the diagram panel already has focus.
        /// </summary>
        void QueryBuilder_HelpContextCreated(object sender, System.EventArgs e)
        {
            helpContext = ServiceManager.Help.CreateEmptyHelpContext();

            helpContext.Keywords.Add(new HelpKeyword(DbHelpKeywords.QueryDiagram));

            helpContext.Priority = contentPanel.ContainsFocus ?
                HelpContextPriority.Highest : HelpContextPriority.Control;

            queryBuilder.HelpContext.SubContexts.Add(helpContext);
        }

        /// <summary>
        /// Delete pressed while the target table label has the message runs the DeleteAction of the
        /// query builder's diagram. The key is still passed on to the base handler afterwards.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Delete &&
                System.Windows.Forms.Control.FromHandle(msg.HWnd).Equals(lbTargetTable))
            {
                queryBuilder.DiagramAdapter.Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(DeleteAction)).Execute();
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }


        void splitContainer_Panel1_Enter(object sender, System.EventArgs e)
        {
            if (helpContext != null)
                helpContext.Priority = HelpContextPriority.Highest;
        }

        /// <summary>
        /// Opens the table chooser, preselected with the current target table's object or else with
        /// the script's database. After OK, a ChangeInsertTable action runs only when a table was
        /// chosen and it differs from the current one.
        /// </summary>
        void lbTargetTable_HyperlinkClick(object sender, DevExpress.Utils.HyperlinkClickEventArgs e)
        {
            TableDestinationForm form = new TableDestinationForm(
                QueryBuilderSR.ChooseTable, this.QueryBuilder.ConnectionSupport, true);

            TableExpression oldTable = Statement[SelectClauseType.TargetTable] as TableExpression;

            if (oldTable != null && oldTable.DbObject != null)
                form.IDestination.SetProperty(DestinationProperty.SelectedObject, oldTable.DbObject);
            else if (!string.IsNullOrEmpty(Statement.Analyzer.ScriptState.Database))
                form.IDestination.SetProperty(DestinationProperty.Database, Statement.Analyzer.ScriptState.Database);

            if (form.ShowDialog() == DialogResult.OK)
            {
                IDbTable newTable = (IDbTable)form.IDestination.GetProperty(DestinationProperty.SelectedObject);

                // When nothing is chosen but an old table exists this condition holds, and the
                // inner null check then skips the action.
                if ((oldTable == null && newTable != null) ||
                    (oldTable != null && oldTable.DbObject != newTable))
                {
                    List<ISelectStatementUndoUnit> actions =
                        new List<ISelectStatementUndoUnit>(1);

                    if (newTable != null)
                    {
                        actions.Add(new Action<string>(
                            ActionType.ChangeInsertTable,
                            this.Statement,
                            newTable.FullName,
                            string.Empty,
                            this.QueryBuilder));

                        this.QueryBuilder.ExecuteActions(actions);
                    }
                }
            }
            // The chooser form is disposed whether or not the dialog was confirmed.
            form.Dispose();
        }

        /// <summary>
        /// A right-button release on the label moves focus to this page control.
        /// </summary>
        void lbTargetTable_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                this.Focus();
        }

        /// <summary>
        /// Any mouse press on the label moves focus to this page control.
        /// </summary>
        void lbTargetTable_MouseDown(object sender, MouseEventArgs e)
        {
            this.Focus();
        }

        #endregion

        #region ICommandTarget Members

        public string ShortcutContext
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Creates the helper on the first registration; every command of this page is registered
        /// with it.
        /// </summary>
        public void RegisterCommandHandlers(string commandName, string commandGroup,
            CommandHandler invoke, CommandHandler update)
        {
            if (handler == null)
                handler = new CommandTargetHelper();
            handler.RegisterCommandHandlers(commandName, commandGroup, invoke, update);
        }

        /// <summary>
        /// Returns NotSupported when no handler was ever registered, otherwise the helper's status
        /// for the command.
        /// </summary>
        public CommandStatus UpdateCommand(ICommand command, object instance)
        {
            CommandStatus result = CommandStatus.NotSupported;

            if ((handler != null) && (result != CommandStatus.Disabled))
                result = handler.UpdateCommand(command, instance);

            return result;
        }

        /// <summary>
        /// Returns NotSupported when no handler was ever registered, otherwise the helper's result
        /// of invoking the command.
        /// </summary>
        public CommandStatus InvokeCommand(ICommand command, object instance)
        {
            CommandStatus result = CommandStatus.NotSupported;

            if ((handler != null) && (result != CommandStatus.Disabled))
                result = handler.InvokeCommand(command, instance);

            return result;
        }

        #endregion

        #region IClipboardUser Members

        /// <summary>
        /// Copy is reported as possible only when the adapter allows it and the diagram control
        /// holds focus.
        /// </summary>
        public bool CanCopy
        {
            get
            {
                return diagramAdapter.CanCopy && diagram.ViewService.DrawService.DiagramControl.ContainsFocus;
            }
        }

        public bool CanCut
        {
            get
            {
                return diagramAdapter.CanCut && diagram.ViewService.DrawService.DiagramControl.ContainsFocus;
            }
        }

        public bool CanPaste
        {
            get
            {
                return diagramAdapter.CanPaste && diagram.ViewService.DrawService.DiagramControl.ContainsFocus;
            }
        }

        public void Copy()
        {
            diagramAdapter.Copy();
        }

        public void Cut()
        {
            diagramAdapter.Cut();
        }

        /// <summary>
        /// Pastes at Point.Empty, the origin point.
        /// </summary>
        public void Paste()
        {
            diagramAdapter.Paste(System.Drawing.Point.Empty);
        }

        #endregion

        void splitContainerPanel1_Leave(object sender, System.EventArgs e)
        {
            if (helpContext != null)
                helpContext.Priority = HelpContextPriority.Control;
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // Each new parent gets a size handler, so a resize of the host also resizes this page.
            // The handler is removed from the previous parent.
            if (sizeParent != null)
                sizeParent.SizeChanged -= new EventHandler(Parent_SizeChanged);
            sizeParent = Parent;
            if (Parent != null)
                Parent.SizeChanged += new EventHandler(Parent_SizeChanged);
        }

        /// <summary>
        /// Runs this control's resize handling whenever the parent resizes, even when this
        /// control's own size stays the same.
        /// </summary>
        void Parent_SizeChanged(object sender, EventArgs e)
        {
            OnResize(e);
        }

        /// <summary>
        /// Handles changes of a new sub-query. While it has no parent expression, or that
        /// expression has no statement, and it now has a FROM or SELECT list item, a
        /// SubQueryInsertAction run through the undo manager places it in parentSelectStatement.
        /// The parent's text then becomes the alias of its FROM item. Once a parent expression
        /// exists, no further insertion happens. The label is refreshed in every case.
        /// </summary>
        private void NewSubQueryStatement_Changed(object sender, StatementChangedEventArgs e)
        {
            // Empty means no FROM items and no SELECT list items; one FROM table with zero columns
            // already counts as not empty.
            bool isEmpty =
                SelectStatement.FromList.Count == 0 &&
                SelectStatement.SelectList.Count == 0;

            if (SelectStatement.ParentExpression == null ||
                SelectStatement.ParentExpression.Statement == null)
            {
                if (!isEmpty && parentSelectStatement != null)
                {
                    new SubQueryInsertAction(
                        parentSelectStatement,
                        SelectStatement,
                        queryBuilder).Do(
                        queryBuilder.UndoManager);

                    Parent.Text = ((FromListItem)statement.ParentExpression).Alias;
                }
            }

            UpdateProperties();
        }
    }

}
