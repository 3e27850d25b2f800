/*
 * Hosts one query statement inside the query builder as a vertical split: the top panel holds a
 * table diagram, with a label over it naming the statement kind and its target table, and the
 * bottom panel holds a tabbed editor. The constructor builds the layout and creates a controller
 * factory bound to the diagram. It also subscribes to options, help-context and document events on
 * the builder and registers command handlers through a CommandTargetHelper that UpdateCommand and
 * InvokeCommand delegate to. Diagram layout can be read as a TableCacheItem list and handed back
 * through SetTableCache and SetBookmark. The next OnStatementChanged then applies that cache and
 * the bookmark once and clears them. A statement with no parent expression watches its own
 * changes, and once it has content it inserts itself as a subquery into the builder's current
 * select statement.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using Devart.Shell.Core.Interfaces.Services.Command;
using Devart.Diagram;
using DevExpress.XtraEditors.DXErrorProvider;
using Devart.Ole.UndoManager;
using Devart.SytaTor.Controls;
using System.Globalization;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
    /// <summary>
    /// Hidden from the toolbox. It is created in code with a query builder, the statement to show
    /// and that statement's clause type.
    /// </summary>
    [ToolboxItem(false)]
    internal class StatementControl : ScalableControl, ICommandTarget, ICommandHandlerRegistrator, IClipboardUser
    {
        #region members

        /// <summary>
        /// Vertical split. Panel1 (topPanel) receives the diagram control and Panel2 holds the
        /// tabbed editor; Panel2 keeps a fixed size and is the panel that collapses.
        /// </summary>
        DevExpress.XtraEditors.SplitContainerControl splitContainer;

        /// <summary>
        /// Created as a QueryBuilderDiagram in CreateComponents and given the builder's document as
        /// its IDocument service.
        /// </summary>
        private QueryDiagram tables;

        /// <summary>
        /// HTML-enabled label added inside the diagram control; for DML statements its text carries
        /// a hyperlink that opens the target table chooser.
        /// </summary>
        private DevExpress.XtraEditors.LabelControl lbTargetTable;
        private TabbedEditor tabbedEditor;

        private readonly DevExpress.XtraEditors.SplitGroupPanel topPanel;

        /// <summary>
        /// Added to the builder's help context when that context is created; its priority then
        /// follows focus entering and leaving the top panel.
        /// </summary>
        private IHelpContext helpContext;
        /// <summary>
        /// Bookmark waiting to be restored. OnStatementChanged restores it once and then resets it
        /// to Empty.
        /// </summary>
        private ViewBookmark savedBookmark = ViewBookmark.Empty;

        /// <summary>
        /// Created on first use by EnsureCommandHelper, so the constructor's first registration
        /// creates it.
        /// </summary>
        private CommandTargetHelper commandHelper;

        StatementBase statement;
        /// <summary>
        /// Set only for a non-root statement. A statement with no parent expression uses the
        /// builder's current select statement; otherwise it is the select statement of its parent
        /// expression.
        /// </summary>
        readonly SelectStatement parentStatement;
        MyControllerFactory controllerFactory;
        readonly QueryBuilderControl qb;
        readonly SelectClauseType exprType;
        /// <summary>
        /// Pending diagram layout. ApplyTableCache consumes it and sets it back to null.
        /// </summary>
        IList<TableCacheItem> tableCache;

        /// <summary>
        /// Backing delegate for StatementChanged; OnStatementChanged raises it before any refresh
        /// work.
        /// </summary>
        EventHandler<StatementChangedEventArgs> statementChanged;
        #endregion

        #region Constructor, destructor

        /// <summary>
        /// Only a non-root statement without a parent expression gets a Changed handler, so
        /// statement_Changed can insert it into parentStatement once it has content. The root
        /// statement gets neither a handler nor a parentStatement.
        /// </summary>
        public StatementControl(QueryBuilderControl qb, StatementBase expression, SelectClauseType exprType)
        {
            this.qb = qb;

            statement = expression;
            if (statement != qb.RootStatement)
            {
                if (statement.ParentExpression == null)
                {
                    parentStatement = qb.CurrentSelectStatement;
                    statement.Changed += new EventHandler<StatementChangedEventArgs>(statement_Changed);
                }
                else
                {
                    this.parentStatement = statement.ParentExpression.SelectStatement;
                }
            }
            this.exprType = exprType;
            // Must run before topPanel is read and before CreateComponents, which parents the
            // diagram into topPanel and places lbTargetTable inside the diagram.
            InitializeComponent();

            this.topPanel = this.splitContainer.Panel1;
            this.Font = VisualStyleConstants.FontUI;

            CreateComponents();
            // Removed again in Dispose, together with the two builder handlers below.
            ServiceManager.Options.OptionsChanged += new EventHandler<OptionsChangedEventArgs>(OptionsChanging);

            qb.HelpContextCreated += new EventHandler(qb_HelpContextCreated);
            qb.DocumentAssigned += new EventHandler(qb_DocumentAssigned);

            if (ServiceManager.Images != null)
            {
                lbTargetTable.Appearance.ImageList = ServiceManager.Images.ImageList;
            }

            // Each registration pairs an execute handler with a status handler; SwitchTabbed is
            // registered without a status handler.
            RegisterCommandHandlers("GroupBy", "QueryBuilder", new CommandHandler(OnGroupBy), new CommandHandler(OnGroupByStatus));

            RegisterCommandHandlers("ShowTabbedEditor", "QueryBuilder", new CommandHandler(OnShowTabbedEditor), new CommandHandler(OnShowTabbedEditorStatus));
            RegisterCommandHandlers("SwitchTabbed", "QueryBuilder", new CommandHandler(OnSwitchTabbed), null);

            // Subquery creation and the two wrap commands exist only when the
            // QueryBuilderSubQueries feature is available.
            if (ServiceManager.Features.IsAvailable("QueryBuilderSubQueries"))
            {
                RegisterCommandHandlers("CreateSubquery", "QueryBuilder", new CommandHandler(OnCreateSubquery), new CommandHandler(OnCreateSubqueryStatus));
                RegisterCommandHandlers("WrapToSubQuery", "QueryBuilder", new CommandHandler(OnWrapToSubquery), new CommandHandler(OnWrapToSubqueryStatus));
                RegisterCommandHandlers("WrapToInsert", "QueryBuilder", new CommandHandler(OnWrapToInsert), new CommandHandler(OnWrapToInsertStatus));
            }

            // Registered in the Document command group rather than QueryBuilder.
            RegisterCommandHandlers("ExecuteCurrent",
                "Document", new CommandHandler(OnExecuteCurrentScript), new CommandHandler(OnExecuteCurrentScriptStatus));
        }

        /// <summary>
        /// Handlers and the command helper are released only on explicit disposal; a finalizer call
        /// passes straight to the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The options handler is removed because the options service outlives this
                // control. The handlers on qb are removed as well.
                ServiceManager.Options.OptionsChanged -= new EventHandler<OptionsChangedEventArgs>(OptionsChanging);
                qb.HelpContextCreated -= new EventHandler(qb_HelpContextCreated);
                qb.DocumentAssigned -= new EventHandler(qb_DocumentAssigned);
                commandHelper.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Set once in CreateComponents. It owns the diagram models, the selection, the clipboard
        /// operations and the bookmark that most commands here rely on.
        /// </summary>
        public MyControllerFactory ControllerFactory
        {
            get
            {
                return this.controllerFactory;
            }
            private set
            {
                this.controllerFactory = value;
            }
        }

        public QueryBuilderControl QueryBuilder
        {
            get
            {
                return qb;
            }
        }

        public StatementBase Statement
        {
            get
            {
                return statement;
            }
        }

        /// <summary>
        /// Detaches the Changed handler from the old statement before replacing it and attaches
        /// none to the new one. Passing the current instance does nothing.
        /// </summary>
        internal void SetStatement(StatementBase value)
        {
            if (statement == value) return;
            if (statement != null)
                statement.Changed -= new EventHandler<StatementChangedEventArgs>(statement_Changed);
            statement = value;
        }

        /// <summary>
        /// Despite its name this is the shown statement itself cast to SelectStatement, or null for
        /// any other statement type, so the commands that read it are disabled for non-select
        /// statements.
        /// </summary>
        SelectStatement ParentExpression
        {
            get
            {
                return statement as SelectStatement; ;
            }
        }

        public SelectClauseType ExprType
        {
            get
            {
                return exprType;
            }
        }

        internal IList<TableCacheItem> TableCache
        {
            get
            {
                return tableCache;
            }
            private set
            {
                tableCache = value;
            }
        }

        /// <summary>
        /// Builds a new snapshot on every read. The model list is sorted by Index in place as a
        /// side effect, and the result is null when there is no statement or no models.
        /// </summary>
        internal IList<TableCacheItem> TableCacheForInitialize
        {
            get
            {
                return CreateTableTraceCache();
            }
        }

        internal void SetTableCache(IList<TableCacheItem> tableCache)
        {
            this.tableCache = tableCache;
        }

        /// <summary>
        /// Read from the controller factory's current bookmark, not from savedBookmark, which only
        /// holds a bookmark waiting to be restored.
        /// </summary>
        internal ViewBookmark SavedBookmark
        {
            get
            {
                return controllerFactory.Bookmark;
            }
        }
        internal void SetBookmark(ViewBookmark viewBookmark)
        {
            this.savedBookmark = viewBookmark;
        }
        /// <summary>
        /// Checks in order: root query, then new subquery when there is no statement or no parent,
        /// then the alias of an owning FROM item, then a non-empty alias of an owning select-list
        /// item, and falls back to unnamed.
        /// </summary>
        internal string StatementTitle
        {
            get
            {
                if (statement == qb.RootStatement)
                    return DbStringsRes.RootQuery;
                if (statement == null || ((Expression)statement).ParentExpression == null)
                    return DbStringsRes.NewSubQuery;
                FromListItem fli = ((Expression)statement).Parent as FromListItem;
                if (fli != null)
                    return fli.Alias;
                SelectListItem sli = ((Expression)statement).Parent as SelectListItem;
                if (sli != null && !String.IsNullOrEmpty(sli.Alias))
                    return sli.Alias;
                return DbStringsRes.UnnamedQuery;
            }
        }
        #endregion

        #region Events

        public event EventHandler<StatementChangedEventArgs> StatementChanged
        {
            add { statementChanged += value; }
            remove { statementChanged -= value; }
        }

        #endregion

        #region Work with Diagram
        /// <summary>
        /// Cancels diagram editors and sets focus to the editor control
        /// </summary>
        public bool SetFocusToDiagram()
        {
            tables.ControllerService.InteractionService.EditorsService.CancelEditors();
            return tabbedEditor.SetFocusToEditorControl();
        }

        /// <summary>
        /// Returns true without acting when the expression belongs to the statement that contains
        /// this one. FROM-list items are found in the diagram by alias and target tables by
        /// identifier; every other expression goes to the tabbed editor.
        /// </summary>
        public bool SetFocus(Expression expr)
        {
            if (expr.Statement != this.Statement && ((Expression)this.Statement).ParentExpression != null && expr.Statement == ((Expression)this.Statement).ParentExpression.Statement)
            {
                return true;
            }
            if (expr.Statement == null)
                return false;

            if (expr.SelectClauseType == SelectClauseType.FromList)
            {
                FromListItem fli = expr as FromListItem;
                // An expression in the FROM list that is not a FromListItem is looked up with a
                // null identifier.
                this.controllerFactory.FindModelByIdentifier(fli == null ? null : fli.GetIdentifier(IdentifierOptions.UseAlias));
                return true;
            }

            if (expr.SelectClauseType == SelectClauseType.TargetTable)
            {
                this.controllerFactory.FindModelByIdentifier(((ITableSourceInfo)expr).Identifier);
                return true;
            }
            return tabbedEditor.SetFocus(expr);
        }

        /// <summary>
        /// Raises StatementChanged, then refreshes the label, applies any pending table cache and
        /// restores any pending bookmark. ArgumentException and OverflowException are swallowed; if
        /// one is thrown before the reset, the bookmark stays pending for the next call.
        /// </summary>
        internal void OnStatementChanged(object sender, StatementChangedEventArgs e)
        {
            if (statementChanged != null)
                statementChanged(sender, e);
            try
            {
                EnsureLbTable();
                if (tableCache != null)
                    ApplyTableCache();
                if (!savedBookmark.IsEmpty)
                    controllerFactory.Restore(savedBookmark);
                savedBookmark = ViewBookmark.Empty;
            }
            catch (System.ArgumentException) { }
            catch (System.OverflowException) { }
        }

        /// <summary>
        /// Switches the builder to the statement containing this one. When that container's own
        /// parent is an InsertStatement, it goes one level higher to the insert's statement. A
        /// detached statement returns to parentStatement, and the root does nothing.
        /// </summary>
        internal void UpdateStatement()
        {
            if (this.statement.ParentExpression != null)
            {
                StatementBase p = this.statement.ParentExpression.Statement;

                if (p.ParentExpression != null && p.ParentExpression is InsertStatement)
                {
                    p = p.ParentExpression.Statement;
                }

                QueryBuilder.ChangeStatement(p, true);
            }
            else if (parentStatement != null)
            {
                QueryBuilder.ChangeStatement(parentStatement, true);
            }
        }

        /// <summary>
        /// Gets a table model by its identifier
        /// </summary>
        private static SimpleTableModel FindTable(List<SimpleTableModel> models, string identifier)
        {
            // Linear search by exact identifier; the first match wins and null means no model.
            for (int i = 0; i < models.Count; i++)
            {
                if (models[i].Identifier == identifier)
                {
                    return models[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Select and any type not listed keep plain "SELECT" with no link. The DML types get a
        /// format whose placeholder becomes the quoted target table name, or '...' when there is no
        /// target table or database object. For example, an Update whose target is named Orders
        /// gives "UPDATE &lt;href&gt;'Orders'&lt;/href&gt;".
        /// </summary>
        private void EnsureLbTable()
        {
            string targetText = "SELECT";
            int iconIndex = 1903;
            switch (Statement.StatementType)
            {
                case DesignStatementType.Insert:
                    targetText = "INSERT INTO <href>{0}</href>";
                    iconIndex = 1904;
                    break;
                case DesignStatementType.InsertSelect:
                    targetText = "INSERT INTO <href>{0}</href>";
                    iconIndex = 1907;
                    break;
                case DesignStatementType.Update:
                    targetText = "UPDATE <href>{0}</href>";
                    iconIndex = 1905;
                    break;
                case DesignStatementType.Delete:
                    targetText = "DELETE FROM <href>{0}</href>";
                    iconIndex = 1906;
                    break;
            }

            lbTargetTable.Appearance.ImageIndex = ServiceManager.Images.GetImageIndex(iconIndex);

            // Only the DML formats contain a placeholder, so the target table is looked up only
            // for them.
            if (targetText.IndexOf('{') > -1)
            {
                string targetObjectName = Statement[SelectClauseType.TargetTable] != null && ((TableExpression)Statement[SelectClauseType.TargetTable]).DbObject != null ? string.Format(CultureInfo.CurrentCulture, "'{0}'", ((TableExpression)Statement[SelectClauseType.TargetTable]).DbObject.Name) : "'...'";

                targetText = string.Format(CultureInfo.CurrentCulture, targetText, targetObjectName);
            }

            lbTargetTable.Text = targetText;
        }

        /// <summary>
        /// The initial priority reflects whether the top panel already has focus; topPanel_Enter
        /// and topPanel_Leave keep it up to date afterwards.
        /// </summary>
        private void qb_HelpContextCreated(object sender, EventArgs e)
        {
            helpContext = ServiceManager.Help.CreateEmptyHelpContext();
            helpContext.Keywords.Add(new HelpKeyword(Utils.DbHelpKeywords.QueryDiagram));
            helpContext.Priority = topPanel.ContainsFocus ? HelpContextPriority.UserControlFocused : HelpContextPriority.None;
            QueryBuilder.HelpContext.SubContexts.Add(helpContext);
        }

        /// <summary>
        /// Removes the diagram's IDocument service first and adds the builder's document back only
        /// when there is one.
        /// </summary>
        private void qb_DocumentAssigned(object sender, EventArgs e)
        {
            tables.RemoveService(typeof(IDocument));
            if (QueryBuilder.Document != null)
            {
                tables.AddService(typeof(IDocument), QueryBuilder.Document);
            }
        }

        /// <summary>
        /// Order matters: the diagram gets the document and controller registry, the label is
        /// placed on top of its control, a new controller factory is bound to it, and only then is
        /// the control docked into topPanel.
        /// </summary>
        private void CreateComponents()
        {
            this.tables = new QueryBuilderDiagram();
            if (QueryBuilder.Document != null)
            {
                tables.AddService(typeof(IDocument), QueryBuilder.Document);
            }
            tables.ControllerFactoryRegistry = MyControllerFactory.CreateRegistry();
            this.tables.ViewService.DrawService.DiagramControl.Controls.Add(lbTargetTable);
            this.lbTargetTable.BringToFront();
            MyControllerFactory cf = this.ControllerFactory = new MyControllerFactory();
            cf.AddQueryBuilderControl(this, tables);
            this.tables.ViewService.DrawService.DiagramControl.Dock = DockStyle.Fill;
            this.tables.ViewService.DrawService.DiagramControl.Parent = this.topPanel;
            tables.VisualStyleChanged += new EventHandler(tables_VisualStyleChanged);
        }

        /// <summary>
        /// Called when the diagram's visual style changes; label colours come from the current skin
        /// and the factory recolours its models.
        /// </summary>
        private void ApplyThemeColorSettings()
        {
            IVisualStyleService vs = ServiceManager.VisualStyle;
            this.lbTargetTable.BackColor = vs.GetColor(SkinColors.Form);
            this.lbTargetTable.ForeColor = vs.GetColor(SkinColors.FormText);
            this.controllerFactory.ApplyThemeColorSettings(vs);
        }

        /// <summary>
        /// Returns early, keeping the cache, when there is no statement or the cache is empty.
        /// Otherwise cached names are matched to model identifiers and unmatched items are ignored;
        /// the cache is cleared even when there are no models.
        /// </summary>
        private void ApplyTableCache()
        {
            if (this.statement == null || tableCache == null || tableCache.Count < 1) return;
            List<SimpleTableModel> models = this.controllerFactory.Models;
            if (models != null && models.Count > 0)
            {
                foreach (TableCacheItem cacheItem in tableCache)
                {
                    SimpleTableModel targetModel = FindTable(models, cacheItem.Name);
                    if (targetModel != null)
                    {
                        // Position is taken as cached. Size is clamped to MaxSize per dimension,
                        // so a cached 500x300 with MaxSize 400x600 becomes 400x300.
                        targetModel.Location = new PointD(cacheItem.Location, MeasurementUnits.PixelUnit);
                        SizeD desiredSize = new SizeD(cacheItem.Size, MeasurementUnits.PixelUnit);
                        if (desiredSize.Width > targetModel.MaxSize.Width)
                        {
                            desiredSize.Width = targetModel.MaxSize.Width;
                        }
                        if (desiredSize.Height > targetModel.MaxSize.Height)
                        {
                            desiredSize.Height = targetModel.MaxSize.Height;
                        }
                        targetModel.Size = desiredSize;
                        targetModel.IsCollapsed = cacheItem.Collapsed;
                        // The item's position in the cache becomes the model's Index, reproducing
                        // the Index order that CreateTableTraceCache sorted by.
                        targetModel.Index = tableCache.IndexOf(cacheItem);
                    }
                }
            }
            this.tableCache = null;
        }

        /// <summary>
        /// Sorts the factory's model list in place by Index, so the cache is in Index order.
        /// Location and size are stored in pixel units.
        /// </summary>
        private IList<TableCacheItem> CreateTableTraceCache()
        {
            if (this.statement == null)
                return null;
            List<TableCacheItem> result = new List<TableCacheItem>();

            List<SimpleTableModel> models = this.controllerFactory.Models;
            if (models != null && models.Count > 0)
            {
                models.Sort(new Comparison<SimpleTableModel>(CompareModels));
                foreach (SimpleTableModel model in models)
                {
                    result.Add(new TableCacheItem(model.Identifier,
                        model.Location.ToPointF(MeasurementUnits.PixelUnit).X,
                        model.Location.ToPointF(MeasurementUnits.PixelUnit).Y,
                        model.Size.ToSizeF(MeasurementUnits.PixelUnit).Width,
                        model.Size.ToSizeF(MeasurementUnits.PixelUnit).Height,
                        model.IsCollapsed));
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Orders models by ascending Index.
        /// </summary>
        private int CompareModels(SimpleTableModel x, SimpleTableModel y)
        {
            return x.Index - y.Index;
        }
        #endregion

        #region ICommandTarget Members

        /// <summary>
        /// Clipboard commands are offered only while the diagram control contains focus and has no
        /// active child control.
        /// </summary>
        public bool CanCopy
        {
            get
            {
                return this.controllerFactory.CanCopy() && tables.ViewService.DrawService.DiagramControl.ContainsFocus && tables.ViewService.DrawService.DiagramControl.ActiveControl == null;
            }
        }

        public bool CanCut
        {
            get
            {
                return this.controllerFactory.CanCut() && tables.ViewService.DrawService.DiagramControl.ContainsFocus && tables.ViewService.DrawService.DiagramControl.ActiveControl == null;
            }
        }

        public bool CanPaste
        {
            get
            {
                return this.controllerFactory.CanPaste() && tables.ViewService.DrawService.DiagramControl.ContainsFocus && tables.ViewService.DrawService.DiagramControl.ActiveControl == null;
            }
        }

        public void Copy()
        {
            this.controllerFactory.Copy();
        }

        public void Cut()
        {
            this.controllerFactory.Cut();
        }

        public void Paste()
        {
            this.controllerFactory.Paste(null);
        }

        #endregion

        #region ICommandRegistrator Members

        public void RegisterCommandHandlers(string commandId, string commandGroup, CommandHandler onExec, CommandHandler onQueryStatus)
        {
            EnsureCommandHelper();
            this.commandHelper.RegisterCommandHandlers(commandId, commandGroup, onExec, onQueryStatus);
        }

        public void RegisterCommandHandler(string commandId, string commandGroup, Devart.Shell.Core.Interfaces.Services.Command.ICommandHandler commandHandler)
        {
            EnsureCommandHelper();
            this.commandHelper.RegisterCommandHandler(commandId, commandGroup, commandHandler);
        }

        public void UnregisterCommandHandlers(string commandId, string commandGroup)
        {
            EnsureCommandHelper();
            this.commandHelper.UnregisterCommandHandlers(commandId, commandGroup);
        }

        private void EnsureCommandHelper()
        {
            commandHelper = commandHelper ?? new CommandTargetHelper();
        }

        #endregion

        #region ICommandTarget Handlers

        /// <summary>
        /// Status queries and invocations both go to the command helper; the result stays
        /// NotSupported only when no helper exists.
        /// </summary>
        public CommandStatus UpdateCommand(ICommand command, object commandArgs)
        {
            CommandStatus result = CommandStatus.NotSupported;

            if (this.commandHelper != null && result == CommandStatus.NotSupported)
            {
                result = commandHelper.UpdateCommand(command, commandArgs);
            }

            return result;
        }

        public CommandStatus InvokeCommand(ICommand command, object commandArgs)
        {
            CommandStatus result = CommandStatus.NotSupported;

            if (this.commandHelper != null && result == CommandStatus.NotSupported)
            {
                result = commandHelper.InvokeCommand(command, commandArgs);
            }

            return result;
        }

        /// <summary>
        /// Toggles collapse of the editor panel, which is the split's collapse panel.
        /// </summary>
        private void OnShowTabbedEditor(ICommand iCommand, ref CommandStatus status, Object args)
        {
            this.splitContainer.Collapsed = !this.splitContainer.Collapsed;
        }

        private void OnShowTabbedEditorStatus(ICommand iCommand, ref CommandStatus status, Object args)
        {
            iCommand.Enabled = true;
            iCommand.Checked = !this.splitContainer.Collapsed;
        }

        /// <summary>
        /// Enabled only for a select statement with at least one FROM item and at least one
        /// select-list item that has a Reference; Checked mirrors the statement's Grouped flag.
        /// </summary>
        private void OnGroupByStatus(ICommand iCommand, ref CommandStatus status, Object args)
        {
            bool enabled = false;

            if (ParentExpression != null)
            {
                if (ParentExpression.FromList.Count > 0)
                {
                    foreach (SelectListItem selectListItem in ParentExpression.SelectList)
                    {
                        if (selectListItem.Reference != null)
                        {
                            enabled = true;
                            break;
                        }
                    }
                }
            }

            iCommand.Enabled = enabled;
            iCommand.Checked = enabled && ParentExpression.Grouped;
        }

        /// <summary>
        /// Asks for the opposite of the current checked state, issuing a Group action through the
        /// builder's DoAction.
        /// </summary>
        private void OnGroupBy(ICommand iCommand, ref CommandStatus status, Object args)
        {
            Action<bool> action =
                new Action<bool>(ActionType.Group, null, !iCommand.Checked, QueryBuilder);

            QueryBuilder.DoAction(action);
        }

        /// <summary>
        /// When the editor is visible and focus is in the editor or the split container, focus
        /// moves to the first control of the top panel, where CreateComponents places the diagram.
        /// Otherwise the editor is activated.
        /// </summary>
        private void OnSwitchTabbed(ICommand iCommand, ref CommandStatus status, Object args)
        {
            if (this.tabbedEditor.Visible)
            {
                if (this.ActiveControl == this.tabbedEditor || this.ActiveControl == this.splitContainer)
                {
                    this.topPanel.Controls[0].Select();
                    return;
                }
            }
            this.tabbedEditor.ActivateEditor();
        }

        /// <summary>
        /// Builds an empty SelectStatement with no parent, sharing the root statement's script
        /// state and connection support, and switches the builder to it.
        /// </summary>
        private void OnCreateSubquery(ICommand iCommand, ref CommandStatus status, Object args)
        {
            LanguageServiceBase ls = (LanguageServiceBase)QueryBuilder.LanguageService;
            SelectStatement stm = new SelectStatement(ls, null);
            stm.Analyzer = (SelectStatementAnalyzer)ls.CreateStatementAnalyzer(DesignStatementType.Select, QueryBuilder.ConnectionSupport);
            stm.Analyzer.ScriptState = QueryBuilder.RootStatement.Analyzer.ScriptState;
            stm.ConnectionSupport = QueryBuilder.RootStatement.ConnectionSupport;
            QueryBuilder.ChangeStatement(stm, true);
        }

        /// <summary>
        /// Only ever enables: a select statement that is the root or is non-empty; otherwise
        /// Enabled is left as it was.
        /// </summary>
        private void OnCreateSubqueryStatus(ICommand iCommand, ref CommandStatus status, Object args)
        {
            if (this.ParentExpression != null)
            {
                if (this.ParentExpression == this.qb.RootStatement || !this.ParentExpression.IsEmpty)
                {
                    iCommand.Enabled = true;
                }
            }
        }

        private void OnExecuteCurrentScript(ICommand iCommand, ref CommandStatus status, Object args)
        {
            QueryBuilder.ShowExecuteScriptDlg(this.statement, this.StatementTitle);
        }

        /// <summary>
        /// Enabled only for a non-empty select statement and, when the document is a connection
        /// source, only while its connection is not acquired.
        /// </summary>
        private void OnExecuteCurrentScriptStatus(ICommand iCommand, ref CommandStatus status, Object args)
        {
            iCommand.Visible = true;
            iCommand.Enabled = this.ParentExpression != null && !this.ParentExpression.IsEmpty && ((QueryBuilder.Document as IDbConnectionSource) == null || ((IDbConnectionSource)QueryBuilder.Document).IsConnectionAcquired == false);
        }

        /// <summary>
        /// With no action in progress and exactly one selected table, the FROM item with that
        /// table's alias is wrapped, and a missing item throws MessageException. Otherwise the
        /// wrapped item is this statement's owning FROM item, or null when there is none.
        /// </summary>
        private void OnWrapToSubquery(ICommand iCommand, ref CommandStatus status, Object args)
        {
            FromListItem fli = null;
            if (controllerFactory.ActionsInProgress == 0 && controllerFactory.Diagram.ControllerService.SelectionService.SelectionCount == 1)
            {

                SelectTableModel table = (SelectTableModel)this.controllerFactory.Diagram.ControllerService.SelectionService.ModelSelections[0];
                fli = this.ParentExpression.FromList.GetByIdentifier(table.Identifier, IdentifierOptions.UseAlias);
                if (fli == null)
                    throw new MessageException(string.Format(DbErrorsRes.ObjectNotExists, table.Identifier));
            }
            else if (this.ParentExpression.ParentExpression != null)
            {
                fli = this.ParentExpression.ParentExpression as FromListItem;
            }

            WrapStatementAction action = new WrapStatementAction(this.ParentExpression, fli, QueryBuilder);

            QueryBuilder.DoAction(action);
        }

        private void OnWrapToSubqueryStatus(ICommand iCommand, ref CommandStatus status, Object args)
        {
            iCommand.Enabled = controllerFactory.CanWrapToSubQuery();
        }

        private void OnWrapToInsert(ICommand iCommand, ref CommandStatus status, Object args)
        {
            QueryBuilder.CreateStatement(DesignStatementType.InsertSelect);
        }

        /// <summary>
        /// Without a language service the command is shown disabled. With DML support, the factory
        /// decides; otherwise the command state is left untouched.
        /// </summary>
        private void OnWrapToInsertStatus(ICommand iCommand, ref CommandStatus status, Object args)
        {
            if (QueryBuilder.LanguageService == null)
            {
                iCommand.Visible = true;
                iCommand.Enabled = false;
                return;
            }
            if (((LanguageServiceBase)QueryBuilder.LanguageService).SupportsDmlExpressions)
            {
                iCommand.Visible = true;
                iCommand.Enabled = this.controllerFactory.CanWrapToInsert();
            }
        }

        #endregion

        #region ComponentDesigner generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Panel1 keeps at least 70 pixels and the fixed Panel2 at least 100; the split itself
        /// needs at least 250 in height.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabbedEditor = new TabbedEditor(this);

            this.splitContainer = new DevExpress.XtraEditors.SplitContainerControl();
            this.lbTargetTable = new DevExpress.XtraEditors.LabelControl();

            this.SuspendLayout();
            this.tabbedEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabbedEditor.Location = new System.Drawing.Point(0, 224);
            this.tabbedEditor.Name = "tabbedEditor";
            this.tabbedEditor.Size = new System.Drawing.Size(560, 200);
            this.tabbedEditor.TabIndex = 2;

            this.splitContainer.Size = new System.Drawing.Size(560, 424);
            this.splitContainer.MinimumSize = new Size(0, 250);
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Horizontal = false;                                                               
            this.splitContainer.SplitterPosition = 220;
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.Panel2;
            this.splitContainer.TabStop = false;
            this.splitContainer.CollapsePanel = DevExpress.XtraEditors.SplitCollapsePanel.Panel2;
            this.splitContainer.Panel2.Controls.Add(this.tabbedEditor);
            this.splitContainer.Panel2.DockPadding.Top = 1;
            this.splitContainer.Panel2.MinSize = 100;
            this.splitContainer.Panel1.Enter += new EventHandler(topPanel_Enter);
            
            this.splitContainer.Panel1.Leave += new EventHandler(topPanel_Leave);
            
            this.splitContainer.Panel1.DockPadding.Bottom = 1;

            this.splitContainer.Panel1.MinSize = 70;
           
            this.lbTargetTable.AllowHtmlString = true;
            this.lbTargetTable.Appearance.Options.UseTextOptions = true;
            this.lbTargetTable.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.lbTargetTable.Name = "lbTargetTable";
            this.lbTargetTable.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.lbTargetTable.Padding = new System.Windows.Forms.Padding(2);
            this.lbTargetTable.Font = VisualStyleConstants.FontUI;
            this.lbTargetTable.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(lbTargetTable_HyperlinkClick);
            this.lbTargetTable.MouseUp += new MouseEventHandler(lbTargetTable_MouseUp);
            this.lbTargetTable.MouseDown += new MouseEventHandler(lbTargetTable_MouseDown);
            this.lbTargetTable.Location = new Point(4, 4);
            
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.splitContainer });
            this.Name = "StatementControl";
            this.Size = new System.Drawing.Size(560, 424);

            this.ResumeLayout(false);
        } 
        #endregion

        #region Events stuff
        /// <summary>
        /// Drops this control's help priority when focus leaves the diagram panel.
        /// </summary>
        private void topPanel_Leave(object sender, EventArgs e)
        {
            if (helpContext != null)
                helpContext.Priority = HelpContextPriority.None;
        }

        /// <summary>
        /// Delete while the label has focus runs the DeleteAction of the builder's current
        /// controller factory, and the key still goes on to the base handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Delete && Control.FromHandle(msg.HWnd).Equals(lbTargetTable))
                QueryBuilder.CurrentControllerFactory.Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(Devart.Diagram.DeleteAction)).Execute();

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void topPanel_Enter(object sender, EventArgs e)
        {
            if (helpContext != null)
                helpContext.Priority = HelpContextPriority.UserControlFocused;
        }

        /// <summary>
        /// The chooser starts on the current target table or, failing that, the script state's
        /// database. On OK, a different non-null table is set as target via a Target action with
        /// its full name; choosing nothing changes nothing.
        /// </summary>
        private void lbTargetTable_HyperlinkClick(object sender, DevExpress.Utils.HyperlinkClickEventArgs e)
        {
            using (DestinationTableForm f = new DestinationTableForm(QueryBuilderSR.ChooseTable, QueryBuilder.ConnectionSupport.Provider))
            {
                TableExpression tbl = Statement[SelectClauseType.TargetTable] as TableExpression;
                
                f.BeginInit();
                f.ConnectionSupport = QueryBuilder.ConnectionSupport;
                if (tbl != null && tbl.DbObject != null)
                    f.SelectedObject = tbl.DbObject;
                else if (!String.IsNullOrEmpty(Statement.Analyzer.ScriptState.Database))
                    f.Database = Statement.Analyzer.ScriptState.Database;
                f.EndInit();

                if (f.ShowDialog() == DialogResult.OK)
                {
                    IDbTable selectedTable = (IDbTable)f.SelectedObject;
                    if ((tbl == null && selectedTable != null) || (tbl != null && tbl.DbObject != selectedTable))
                    {
                        List<ISelectStatementUndoUnit> actions = new List<ISelectStatementUndoUnit>(1);
                        if (selectedTable != null)
                        {
                            actions.Add(new Action<string>(ActionType.Target, this.Statement, ((IDbObject)selectedTable).FullName, this.QueryBuilder));
                            QueryBuilder.ExecuteActions(actions);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only changes to the QueryBuilder option group are applied, first to the diagram and then
        /// to the builder.
        /// </summary>
        private void OptionsChanging(object sender, OptionsChangedEventArgs e)
        {
            if (e.OptionGroupId == "QueryBuilder")
            {
                this.controllerFactory.ApplyOptions((QueryBuilderOptionGroup)e.OptionGroup);
                QueryBuilder.UpdateOptions();
            }
        }

        /// <summary>
        /// The parent whose SizeChanged is watched, kept so the handler can be removed on the next
        /// parent change.
        /// </summary>
        private Control sizeParent;

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // A handler is added on every parent change and removed from the old parent, so
            // only the current parent is watched.
            if (sizeParent != null)
                sizeParent.SizeChanged -= new EventHandler(Parent_SizeChanged);
            sizeParent = this.Parent;
            if (this.Parent != null)
                this.Parent.SizeChanged += new EventHandler(Parent_SizeChanged);
        }

        /// <summary>
        /// Resizing the parent raises this control's own resize.
        /// </summary>
        void Parent_SizeChanged(object sender, EventArgs e)
        {
            
            this.OnResize(e);
            
        }
        #endregion

        void tables_VisualStyleChanged(object sender, EventArgs e)
        {
            ApplyThemeColorSettings();
        }

        /// <summary>
        /// Runs only for a statement that had no parent expression when this control was built.
        /// Once it has a FROM or select-list entry and a parentStatement, it is inserted through
        /// the undo manager. The cast to FromListItem relies on that insert giving the statement a
        /// FROM item parent. The label is refreshed on every change.
        /// </summary>
        private void statement_Changed(object sender, StatementChangedEventArgs e)
        {
            bool empty = ParentExpression.FromList.Count == 0 && ParentExpression.SelectList.Count == 0;
            
            if (this.ParentExpression.ParentExpression == null || this.ParentExpression.ParentExpression.Statement == null)
            {
              
                if (!empty && parentStatement != null)
                {
                    new SubQueryInsertAction(parentStatement, this.ParentExpression, QueryBuilder).Do(QueryBuilder.UndoManager);
                    this.Parent.Text = ((FromListItem)this.statement.ParentExpression).Alias;
                    
                }
                
            }
            EnsureLbTable();
        }

        /// <summary>
        /// A right-button release focuses the control, as does any button press in the MouseDown
        /// handler below.
        /// </summary>
        private void lbTargetTable_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Focus();
            }
        }

        private void lbTargetTable_MouseDown(object sender, MouseEventArgs e)
        {
            Focus();
        }
    }
}
