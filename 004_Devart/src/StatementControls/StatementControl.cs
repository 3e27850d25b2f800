/*
 * Hosts one query statement in a split view: a diagram of its tables in the upper panel and a
 * tabbed editor in the lower, collapsible panel. The constructor builds the layout, then the
 * diagram, then subscribes to options, help and document events and registers its command
 * handlers; Dispose undoes those subscriptions. Statement changes come in through
 * RaiseStatementChanged or OnStatementItemChanged, and both refresh the header label drawn over
 * the diagram. Table layout can be saved as TableCacheItem lists and reapplied after a reload.
 * Clipboard and command requests are passed to the diagram controller, the builder control or a
 * CommandTargetHelper.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTab;
using Devart.SytaTor;
using Devart.SytaTor.Controls;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;
using Devart.SytaTor.Utils;
using Devart.Diagram;
using Devart.Shell;
using Devart.Shell.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace StatementControls
{
    internal class StatementControl : UserControl, ICommandTarget, IClipboardUser
    {
        /// <summary>
        /// Container for design-time components; InitializeComponent creates it and Dispose
        /// releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private TabbedEditor tabbedEditor;
        private SplitContainerControl splitContainer;
        /// <summary>
        /// Controller bound to the diagram in InitializeDiagram. Most diagram work goes through it,
        /// including clipboard, bookmarks and the table model list. Dispose releases it.
        /// </summary>
        private QueryDiagramController tableDiagram;
        /// <summary>
        /// Diagram whose control is placed in the upper split panel. Its IDocument service follows
        /// the builder's document through OnDocumentAssigned.
        /// </summary>
        private Devart.Diagram.Diagram diagram;
        /// <summary>
        /// Header label that floats over the diagram. UpdateHeaderText rewrites it after each
        /// statement change, and its link part opens the target table dialog.
        /// </summary>
        private LinkLabel lbTargetTable;
        /// <summary>
        /// Upper panel of the split container, holding the diagram control. Its Enter and Leave
        /// events switch the help priority.
        /// </summary>
        private SplitGroupPanel splitGroupPanel;
        /// <summary>
        /// Null until the builder raises HelpContextCreated, so the focus handlers check it before
        /// use.
        /// </summary>
        private IHelpContext helpContext;
        private QueryBuilderControl builderControl;
        /// <summary>
        /// Created on the first registration, so UpdateCommand and InvokeCommand have to allow for
        /// it being null.
        /// </summary>
        private CommandTargetHelper commandHelper;
        #region private fields

        /// <summary>
        /// View position to apply on the next RaiseStatementChanged. SetViewBookmark stores it
        /// there, and it is reset to Empty after being applied.
        /// </summary>
        private ViewBookmark bookmarkToActivate = ViewBookmark.Empty;

        /// <summary>
        /// Kept in a field so that Dispose removes the same delegate instance it added to the
        /// options service.
        /// </summary>
        private EventHandler
            <Devart.Shell.OptionsChangedEventArgs> optionsChangedHandler;

        private StatementBase statementItem;
        /// <summary>
        /// Select statement taken as the parent when the control is built. ReloadStatement falls
        /// back to it, and OnStatementItemChanged inserts the subquery into it.
        /// </summary>
        private SelectStatement parentSelectStatement;

        /// <summary>
        /// Saved table layout waiting to be applied. SetTableCache sets it, and RestoreTablesCache
        /// applies it and then clears it.
        /// </summary>
        private IList<TableCacheItem> tableCache;

        /// <summary>
        /// Clause that this control was opened for. It is kept as given and only returned by
        /// GetSelectClauseType.
        /// </summary>
        private SelectClauseType clauseType;

        /// <summary>
        /// Parent whose SizeChanged event is currently handled, so OnParentChanged can detach from
        /// it when the control moves.
        /// </summary>
        private Control sizeChangedParent;

        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public StatementControl(
            QueryBuilderControl builderControl, StatementBase statement,
            SelectClauseType clauseType)
        {
            // The builder must be stored before the ornAZUtdaR comparison below and before
            // InitializeDiagram, because both use it.
            this.builderControl = builderControl;

            this.statementItem = statement;
            // The parent select is captured only for statements that differ from
            // builderControl.ornAZUtdaR(), which GetQueryTitle reports as the root query. For such
            // a statement it stays null.
            if (statementItem != builderControl.ornAZUtdaR())
            {
                // A statement with no parent expression is not yet attached. It takes the
                // builder's current select as its parent and listens for its own changes, so
                // OnStatementItemChanged can insert it once it has content.
                if (statementItem.ParentExpression == null)
                {
                    this.parentSelectStatement = builderControl.CurrentSelectStatement;
                    statementItem.Changed
                        += this.OnStatementItemChanged;
                }
                else
                {
                    this.parentSelectStatement =
                        statementItem.ParentExpression.SelectStatement;
                }
            }
            this.clauseType = clauseType;
            // Creates the split container, tabbed editor and header label. The steps below need
            // them, so this call must come first.
            InitializeComponent();

            // Must be set before InitializeDiagram, which docks the diagram control into this
            // panel.
            this.splitGroupPanel = splitContainer.Panel1;

            this.Font = VisualStyleConstants.FontUI;

            // Builds the diagram, moves lbTargetTable onto it and applies the current options. It
            // runs after InitializeComponent because it uses the label and the split panel.
            InitializeDiagram();
            optionsChangedHandler
                = OnOptionsChanged;
            // The stored delegate is the one added here, so Dispose can remove it again.
            ServiceManager.Options.OptionsChanged += optionsChangedHandler;

            builderControl.HelpContextCreated
                += this.OnHelpContextCreated;
            builderControl.DocumentAssigned
                += this.OnDocumentAssigned;

            #region Register command handlers

            RegisterCommandHandlers("GroupBy", "QueryBuilder",
                                    OnGroupBy, OnUpdateGroupBy);
            RegisterCommandHandlers("ShowTabbedEditor", "QueryBuilder",
                                    OnShowTabbedEditor, OnUpdateShowTabbedEditor);
            RegisterCommandHandlers("SwitchTabbed", "QueryBuilder",
                                    OnSwitchTabbed, null);
            // ExecuteCurrent is registered under the "Document" target, while the other commands
            // use "QueryBuilder".
            RegisterCommandHandlers("ExecuteCurrent", "Document",
                                    OnExecuteCurrent, OnUpdateExecuteCurrent);

            RegisterCommandHandlers("InsertObjects", "QueryBuilder",
                                    OnInsertObjects, OnUpdateInsertObjects);

            #endregion
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // Detaches from the options service, the builder and the statement, which can outlive
            // this control, so they keep no reference to it and send no callbacks after disposal.
            if (disposing)
            {

                ServiceManager.Options.OptionsChanged -= optionsChangedHandler;
                builderControl.HelpContextCreated -= this.OnHelpContextCreated;
                builderControl.DocumentAssigned -= this.OnDocumentAssigned;
                if (statementItem != null)
                {
                    statementItem.Changed -= this.OnStatementItemChanged;
                }

                // No null check here: the controller is always created by InitializeDiagram, which
                // the constructor calls.
                tableDiagram.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Data

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QueryDiagramController GetController()
        {
            return this.tableDiagram;
        }

        public QueryBuilderControl QueryBuilder
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.builderControl;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public StatementBase GetStatement()
        {
            return this.statementItem;
        }

        /// <summary>
        /// Returns at once when the value is unchanged. Otherwise it detaches
        /// OnStatementItemChanged from the old statement and stores the new one. Nothing here
        /// attaches a handler to the new value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void SetStatement(StatementBase value)
        {
            if (this.statementItem == value)
            {
                return;
            }
            if (this.statementItem != null)
            {
                statementItem.Changed
                    -= this.OnStatementItemChanged;
            }
            this.statementItem = value;
        }

        /// <summary>
        /// Returns null when the statement is an insert, update, delete or other non-select
        /// statement. Callers that need a select check for this.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private SelectStatement GetSelectStatement()
        {
            return this.statementItem as SelectStatement;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SelectClauseType GetSelectClauseType()
        {
            return this.clauseType;
        }


        /// <summary>
        /// Returns the pending layout set by SetTableCache, which may be null. It does not build a
        /// new one.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal IList<TableCacheItem> GetTableCache()
        {
            return this.tableCache;
        }

        /// <summary>
        /// Builds a fresh layout snapshot from the current diagram through CreateTablesCache. The
        /// result is null when there is no statement or no tables.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal IList<TableCacheItem> GetTableCacheItems()
        {
            return this.CreateTablesCache();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void SetTableCache(IList<TableCacheItem> value)
        {
            this.tableCache = value;
        }



        /// <summary>
        /// Reads the current view from the controller. SetViewBookmark does not set the view
        /// directly; it stores a bookmark for the next RaiseStatementChanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal ViewBookmark GetViewBookmark()
        {
            return this.GetController().coTsVp5xQH();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void SetViewBookmark(ViewBookmark value)
        {
            this.bookmarkToActivate = value;
        }

        /// <summary>
        /// Checks run in order: the root statement, then a statement with no parent (null or
        /// unattached) as a new subquery, then the alias of a FROM item parent even when empty,
        /// then a non-empty select list alias. Anything else is unnamed. For example, a subquery in
        /// a FROM item with alias "t1" gets the title "t1".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal string GetQueryTitle()
        {
            if (this.statementItem == builderControl.ornAZUtdaR())
            {
                return DbStringsRes.RootQuery;
            }
            if (statementItem == null || statementItem.ParentExpression == null)
            {
                return DbStringsRes.NewSubQuery;
            }
            FromListItem item = statementItem.Parent
                                              as FromListItem;
            if (item != null)
            {
                return item.Alias;
            }
            SelectListItem selectItem = statementItem.Parent
                                                      as SelectListItem;
            if (selectItem != null && !string.IsNullOrEmpty(selectItem.Alias))
            {
                return selectItem.Alias;
            }
            return DbStringsRes.UnnamedQuery;
        }
        #endregion

        #region Events

        public event EventHandler<StatementChangedEventArgs> StatementChanged;

        #endregion

        /// <summary>
        /// Diagram editors are cancelled first, always. The return value comes only from the tabbed
        /// editor's ohFidiu6lZ.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CancelEditors()
        {
            diagram.ControllerService.InteractionService.EditorsService.CancelEditors();
            return tabbedEditor.ohFidiu6lZ();
        }

        /// <summary>
        /// Checks run in order. An expression from the direct parent statement is accepted at once.
        /// Then one with no statement is refused. FROM and INTO expressions are handed to the
        /// diagram controller by identifier. Every other clause is decided by the tabbed editor.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CanShowExpression(Expression expr)
        {
            if (expr.Statement != GetStatement()
                && GetStatement().ParentExpression != null
                && expr.Statement == GetStatement().ParentExpression.Statement)
            {
                return true;
            }
            if (expr.Statement == null)
            {
                return false;
            }
            if (expr.SelectClauseType == SelectClauseType.From)
            {
                FromListItem fromItem = expr as FromListItem;
                // An expression whose clause is From but that is not a FromListItem passes null to
                // efIp2uvERt and still returns true.
                GetController().efIp2uvERt(fromItem != null
                                                          ? fromItem.GetIdentifier(
                                                                IdentifierOptions.IgnoreQuotas)
                                                          : null);
                return true;
            }
            if (expr.SelectClauseType == SelectClauseType.Into)
            {
                // The INTO expression is cast to ITableSourceInfo without a check, so an INTO
                // expression that does not implement it throws.
                GetController().efIp2uvERt(((ITableSourceInfo) expr).Identifier);
                return true;
            }

            return tabbedEditor.ciEi4X8ZZK(expr);
        }

        /// <summary>
        /// Subscribers run first, so the header, table layout and view bookmark are only applied
        /// after the statement has been reloaded.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void RaiseStatementChanged(object sender, StatementChangedEventArgs e)
        {
            if (StatementChanged != null)
            {
                StatementChanged(sender, e);
            }

            try
            {
                UpdateHeaderText();

                if (tableCache != null)
                {
                    // Reapplies the saved layout once and clears it, so later changes keep
                    // whatever positions the user sets.
                    RestoreTablesCache();
                }
                if (!bookmarkToActivate.IsEmpty)
                {
                    GetController().n6RsnsFFR0(bookmarkToActivate);
                }
                // Cleared even when it was empty, so a bookmark is applied at most once.
                bookmarkToActivate = ViewBookmark.Empty;
            }
            catch (Exception ex)
            {
                // Only argument and overflow errors are swallowed. If one occurs before the reset
                // above, the bookmark stays set for the next call. Any other exception is rethrown
                // with its stack trace kept.
                if (ex is ArgumentException || ex is OverflowException)
                {
                    return;
                }
                throw;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ReloadStatement()
        {
            // A nested statement reloads through the statement that owns its parent expression.
            // When that statement itself sits inside an InsertStatement, it climbs one more level
            // and reloads the insert's statement.
            if (statementItem.ParentExpression != null)
            {
                StatementBase parentStatement
                    = statementItem.ParentExpression.Statement;
                if (parentStatement.ParentExpression != null &&
                    parentStatement.ParentExpression is InsertStatement)
                {
                    parentStatement = parentStatement.ParentExpression.Statement;
                }
                builderControl.JHIqhtG0sN(parentStatement, true);
            }
            else if (this.parentSelectStatement != null)
            {
                builderControl.JHIqhtG0sN(parentSelectStatement, true);
            }
        }

        #region Helpers

        /// <summary>
        /// Linear search that returns the first model whose identifier is equal under ordinal
        /// string comparison, or null when none matches.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static SimpleTableModel GetModelById(
            List<SimpleTableModel> models, string identifier)
        {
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
        /// Builds the header from the statement type. For example "UPDATE {0}" with target table
        /// Orders becomes "UPDATE 'Orders'": openLink is 7, and the text after the last brace is
        /// one character long (10 - 9), so closeLink is 15 - 1 = 14. LinkArea(7, 8) then covers
        /// exactly "'Orders'". Select and other types show plain "SELECT" with no link.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateHeaderText()
        {
            string text = "SELECT"; // default text
            int imageIndex = 1323;
            switch (GetStatement().StatementType)
            {
                case DesignStatementType.Insert:
                    text = "INSERT INTO {0}";
                    imageIndex = 1324;
                    break;
                case DesignStatementType.MergeInsert:
                    text = "INSERT INTO {0}";
                    imageIndex = 1327;
                    break;
                case DesignStatementType.Update:
                    text = "UPDATE {0}";
                    imageIndex = 1325;
                    break;
                case DesignStatementType.Delete:
                    text = "DELETE FROM {0}";
                    imageIndex = 1326;
                    break;
            }
            int openLink = text.IndexOf('{');
            if (openLink > -1)
            {
                // Without an INTO expression or a resolved database object, the link shows
                // "'...'", which can still be clicked to choose a table.
                string startString = (GetStatement()[SelectClauseType.Into] != null && ((TableExpression)GetStatement()[SelectClauseType.Into]).DbObject != null) ?
                    string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    "'{0}'", ((TableExpression)GetStatement()[SelectClauseType.Into]).DbObject.Name) : "'...'";

                lbTargetTable.Text = string.Format(
                    System.Globalization.CultureInfo.CurrentCulture, text, startString);
         
                int closeLink = lbTargetTable.Text.Length
                                - (text.Length - text.LastIndexOf('}'));
                lbTargetTable.LinkArea
                    = new LinkArea(openLink, closeLink - openLink + 1);
            }
            else
            {
                lbTargetTable.Text = text;
                lbTargetTable.LinkArea = new LinkArea(0, 0);
            }

            // The label width follows the text so its border fits: the measured string, plus room
            // for the image, plus 6 pixels.
            using (Graphics graphic = lbTargetTable.CreateGraphics())
            {
                lbTargetTable.Width =
                    (int) graphic.MeasureString(lbTargetTable.Text, lbTargetTable.Font).Width
                    + ServiceManager.Images.ImageSize.Width + 6;
            }
            lbTargetTable.Image
                = ServiceManager.Images.GetImage(imageIndex);
        }
    
        /// <summary>
        /// Called each time the builder creates a help context. A new sub-context is added each
        /// time, and its priority starts from whether the diagram panel has focus at that moment.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnHelpContextCreated(object sender, EventArgs e)
        {
            helpContext = ServiceManager.Help.CreateEmptyHelpContext();
            helpContext.Keywords.Add(new HelpKeyword(DbHelpKeywords.QueryDiagram));
            helpContext.Priority = splitGroupPanel.ContainsFocus
                                       ? HelpContextPriority.QueryEditor
                                       : HelpContextPriority.None;
            builderControl.HelpContext.SubContexts.Add(helpContext);
        }

        /// <summary>
        /// Removes and re-adds the service so the diagram always sees the builder's current
        /// document. A null document leaves the service removed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnDocumentAssigned(object sender, EventArgs e)
        {
            diagram.RemoveService(typeof(IDocument));
            if (builderControl.Document != null)
            {
                diagram.AddService(
                    typeof(IDocument), builderControl.Document);
            }
        }

        /// <summary>
        /// The controller factory registry is set before the controller is created and bound to the
        /// diagram.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeDiagram()
        {
            this.diagram = new Devart.Diagram.Diagram("DevartQueryBuilder1.0");
            if (builderControl.Document != null)
            {
                diagram.AddService(
                    typeof(IDocument), builderControl.Document);
            }
            diagram.ControllerFactoryRegistry
                = QueryDiagramController.v61dlErarI();

            // The header label becomes a child of the diagram control and is brought to the front,
            // so it stays over the diagram at its top-left position.
            diagram.ViewService.DrawService.DiagramControl
                .Controls.Add(lbTargetTable);
            lbTargetTable.BringToFront();

            tableDiagram = new QueryDiagramController();
            tableDiagram.p9hdcHknwe(this, diagram);


            #region Setting scrollbars

            diagram.ViewService.DrawService.DiagramControl.SetScrollBars(
                new HorizontalScrollBar(),
                new VerticalScrollBar());

            #endregion

            diagram.ViewService.DrawService.DiagramControl.Dock
                = DockStyle.Fill;
            diagram.ViewService.DrawService.DiagramControl.Parent
                = this.splitGroupPanel;
            UpdateDiagramOptions();
        }

        /// <summary>
        /// Rendering is suspended while options are applied, and the finally block resumes it even
        /// when a read or cast fails. Every option value is cast straight to its type, so a value
        /// of another type throws InvalidCastException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateDiagramOptions()
        {
            diagram.ViewService.DrawService.BeginUpdate();

            try
            {
                IRootModel root = diagram.ModelService.RootModel;

                root.BackgroundColor
                    = (Color) ServiceManager.Options.GetValue("QueryBuilder", "BackgroundColor");
                root.GridEnabled
                    = (bool) ServiceManager.Options.GetValue("QueryBuilder", "EnableGrid");
                root.GridSize
                    = new Dimension((int) ServiceManager.Options.GetValue(
                                        "QueryBuilder", "GridSize"),
                                    MeasurementUnits.PixelUnit);
                root.BackgroundEnabled
                    = (bool) ServiceManager.Options.GetValue("QueryBuilder", "EnableBackground");

                diagram.Options.ViewOptions.EnableGridSnap
                    = (bool) ServiceManager.Options.GetValue("QueryBuilder", "EnableGridSnap");
                diagram.Options.ViewOptions.EnableShadows
                    = (bool) ServiceManager.Options.GetValue("QueryBuilder", "EnableShadows");


                // The Classic skin type selects igBevn7Tao, and any other value selects
                // TloeTlYf0w.
                QueryDiagramSkin renderer = (QBSkinType)ServiceManager.Options.GetValue("QueryBuilder",
                                        "SkinType") == QBSkinType.Classic
                    ? QueryDiagramSkin.igBevn7Tao()
                    : QueryDiagramSkin.TloeTlYf0w();

                QueryDiagramSkin oldRenderer
                    = diagram.ViewService.GetService<QueryDiagramSkin>();
                // Only a different skin causes a service swap. If the same skin is applied again,
                // the diagram is left as it is.
                if (renderer != oldRenderer)
                {
                    diagram.ViewService.RemoveService(typeof (QueryDiagramSkin));
                    diagram.ViewService.AddService(typeof(QueryDiagramSkin), renderer);

                    // With existing shapes, model binding is removed and each link's OutPort is
                    // cleared, and binding is then restored under the new skin. Builder actions
                    // are suspended during this and resumed in the finally block.
                    if (root.Children.Count > 0)
                    {
                        builderControl.SuspendActionExecution();
                        try
                        {
                            diagram.ModelService.RemoveModelBinding();
                            foreach (IModel child in root.Children)
                            {
                                ILinkModel link = child as ILinkModel;
                                if (link != null)
                                {
                                    link.OutPort = null;
                                }
                            }
                            diagram.ModelService.RestoreModelBinding();
                        }
                        finally
                        {
                            builderControl.ResumeActionExecution();
                        }
                    }
                    // When a previous skin was replaced, the undo history is cut with
                    // DiscardFrom(null). On the first application, with no old skin, it is left
                    // alone.
                    if (oldRenderer != null)
                    {
                        diagram.ModelService.UndoManager.DiscardFrom(null);
                    }
                }
            }
            finally
            {
                diagram.ViewService.DrawService.EndUpdate();
            }
        }

        /// <summary>
        /// Returns early without clearing the cache when there is no statement or the cache is null
        /// or empty. Otherwise it matches each cached item to a table model by name, applies its
        /// location, size, collapsed state and order, and then drops the cache.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RestoreTablesCache()
        {
            if (statementItem == null || tableCache == null || tableCache.Count < 1)
            {
                return;
            }

            List<SimpleTableModel> tables =
                GetController().qqmd8sxxTa();
            // When the diagram has no tables yet, nothing is applied, but the cache is still
            // cleared below.
            if (tables != null && tables.Count > 0)
            {
                foreach (TableCacheItem item in tableCache)
                {
                    SimpleTableModel model = GetModelById(tables, item.Name);
                    if (model != null)
                    {
                        model.Location = new PointD(item.Location, MeasurementUnits.PixelUnit);

                        SizeD size = new SizeD(item.Size, MeasurementUnits.PixelUnit);

                        // The saved size is capped by the model's maximum size. For example, a
                        // saved size of 500x300 with a maximum of 400x600 becomes 400x300.
                        if (size.Width > model.MaxSize.Width)
                        {
                            size.Width = model.MaxSize.Width;
                        }
                        if (size.Height > model.MaxSize.Height)
                        {
                            size.Height = model.MaxSize.Height;
                        }

                        model.Size = size;

                        model.IsCollapsed = item.Collapsed;
                        // The position in the cache list becomes the table's index, matching the
                        // order CreateTablesCache wrote it in.
                        model.Index = tableCache.IndexOf(item);
                    }
                }
            }
            tableCache = null;
        }

        /// <summary>
        /// Returns null rather than an empty list when there is no statement or no tables.
        /// Otherwise it lists every table's identifier, pixel location, size and collapsed flag.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IList<TableCacheItem> CreateTablesCache()
        {
            if (statementItem == null)
            {
                return null;
            }

            List<TableCacheItem> result = new List<TableCacheItem>();

            List<SimpleTableModel> tables = GetController().qqmd8sxxTa();

            if (tables != null && tables.Count > 0)
            {
                // Sorts the list from the controller in place by Index, so the cache order lets
                // RestoreTablesCache rebuild the indexes.
                tables.Sort(this.CompareByIndex);
                foreach (SimpleTableModel tableModel in tables)
                {
                    result.Add(new TableCacheItem(tableModel.Identifier,
                                                  tableModel.Location.ToPointF(MeasurementUnits.PixelUnit)
                                                         .X,
                                                  tableModel.Location.ToPointF(MeasurementUnits.PixelUnit)
                                                         .Y,
                                                  tableModel.Size.ToSizeF(MeasurementUnits.PixelUnit)
                                                            .Width,
                                                  tableModel.Size.ToSizeF(MeasurementUnits.PixelUnit)
                                                            .Height,
                                                  tableModel.IsCollapsed));
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Orders by ascending index through subtraction. For example, indexes 3 and 5 give -2, so
        /// 3 comes first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int CompareByIndex(
            SimpleTableModel x, SimpleTableModel y)
        {
            return x.Index - y.Index;
        }
        #endregion
       
        #region working with clipboard

        /// <summary>
        /// Clipboard actions are offered only when the controller allows them and focus is inside
        /// the diagram control, so focus in the tabbed editor leaves these false.
        /// </summary>
        public bool CanCopy
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return GetController().Kw3sZ8M7IS()
                    && diagram.ViewService.DrawService.DiagramControl.ContainsFocus;
            }
        }

        public bool CanCut
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return GetController().u8lsBNW5qP()
                    && diagram.ViewService.DrawService.DiagramControl.ContainsFocus;
            }
        }

        public bool CanPaste
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return GetController().d1csCsrsTb()
                    && diagram.ViewService.DrawService.DiagramControl.ContainsFocus;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Copy()
        {
            GetController().oqQpvAvw1a();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Cut()
        {
            GetController().c87p7CRkDQ();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Paste()
        {
            // Pastes at Point.Empty and leaves the placement to the controller.
            GetController().CeIpVeLIwQ(Point.Empty);
        }

        #endregion

        #region working with command handlers

        public string ShortcutContext
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Can be called before any handler exists. The helper is created on first use, and each
        /// registration pairs a command and target with its execute and update handlers.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RegisterCommandHandlers(string commandId, string targetId,
                                            CommandHandler handler,
                                            CommandHandler updateHandler)
        {
            if (commandHelper == null)
            {
                commandHelper = new CommandTargetHelper();
            }

            commandHelper.RegisterCommandHandlers(commandId, targetId, handler,
                                                  updateHandler);
        }

        /// <summary>
        /// Returns Supported when no helper exists. Otherwise it returns whatever status the helper
        /// reports for the command.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CommandStatus UpdateCommand(ICommand command, object defaultStatus)
        {
            CommandStatus status = CommandStatus.Supported;
            if (commandHelper != null && status != CommandStatus.NotSupported)
            {
                status = commandHelper.UpdateCommand(command,
                                                     defaultStatus);
            }
            return status;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CommandStatus InvokeCommand(ICommand command, object parameters)
        {
            CommandStatus status = CommandStatus.Supported;
            if (commandHelper != null && status != CommandStatus.NotSupported)
            {
                status = commandHelper.InvokeCommand(command, parameters);
            }
            return status;
        }

        #endregion

        #region command handler

        /// <summary>
        /// Toggles the collapse of the panel set as CollapsePanel in InitializeComponent, which is
        /// the one holding the tabbed editor.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnShowTabbedEditor(ICommand cmd, ref CommandStatus status, object parameters)
        {
            this.splitContainer.Collapsed = !splitContainer.Collapsed;
        }

        /// <summary>
        /// Always enabled. It shows as checked while the tabbed editor panel is expanded.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnUpdateShowTabbedEditor(ICommand cmd, ref CommandStatus status, object parameters)
        {
            cmd.Enabled = true;
            cmd.Checked = !splitContainer.Collapsed;
        }

        /// <summary>
        /// Enabled only for a select statement with at least one FROM item and at least one select
        /// list item that has a reference. Checked reflects Grouped only while enabled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnUpdateGroupBy(ICommand cmd, ref CommandStatus status, object parameters)
        {
            bool enableArg = false;
            if (GetSelectStatement() != null
                && GetSelectStatement().FromList.Count > 0)
            {
                foreach (SelectListItem item in GetSelectStatement().SelectList)
                {
                    if (item.Reference != null)
                    {
                        enableArg = true;
                        break;
                    }
                }
            }
            cmd.Enabled = enableArg;
            cmd.Checked = enableArg && this.GetSelectStatement().Grouped;
        }

        /// <summary>
        /// Uses the inverse of the checked state that the update handler set, so each invocation
        /// toggles grouping through an undoable builder action.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnGroupBy(ICommand cmd, ref CommandStatus status, object parameters)
        {
            Devart.SytaTor.QueryBuilder.Action<bool> changeAction
                = new Devart.SytaTor.QueryBuilder.Action<bool>(
                    ActionType.Group, null, !cmd.Checked, string.Empty, builderControl);
            builderControl.DoAction(changeAction);
        }

        /// <summary>
        /// When focus is in the visible tabbed editor or on the splitter, focus moves to the first
        /// control of the diagram panel, where InitializeDiagram placed the diagram control. In
        /// every other case the tabbed editor's XNPipeMeWY is called.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSwitchTabbed(ICommand cmd, ref CommandStatus status, object parameters)
        {
            if (tabbedEditor.Visible)
            {
                if (ActiveControl == tabbedEditor || ActiveControl == splitContainer)
                {
                    splitGroupPanel.Controls[0].Select();
                    return;
                }
            }
            this.tabbedEditor.XNPipeMeWY();
        }

        /// <summary>
        /// Runs this control's statement through the builder, using the same title that
        /// GetQueryTitle gives the query.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnExecuteCurrent(ICommand cmd, ref CommandStatus status, object parameters)
        {
            QueryBuilder.hgnq7Jo0nn(
                this.GetStatement(), this.GetQueryTitle());
        }

        /// <summary>
        /// When hosted in a document, it is enabled only for a non-empty select. OR-ing into
        /// Visible shows the command when it is enabled but never hides it. Outside a document the
        /// command itself is left untouched and only the status is set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnUpdateExecuteCurrent(ICommand cmd, ref CommandStatus status, object parameters)
        {
            if (builderControl.Document != null ||
                builderControl.Parent is DocumentHost)
            {
                cmd.Enabled = GetSelectStatement() != null
                              && !GetSelectStatement().IsEmpty;
                cmd.Visible |= cmd.Enabled;
            }
            else
            {
                status = CommandStatus.Supported;
            }
        }

        /// <summary>
        /// Ignores parameters that are not a list of database objects. It builds one SetTable
        /// action per object by full name and runs them together in a single ExecuteActions call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnInsertObjects(ICommand cmd, ref CommandStatus status, object parameters)
        {
            IList<IDbObject> objects = parameters as IList<IDbObject>;
            if (objects == null)
            {
                return;
            }

            List<ISelectStatementUndoUnit> actions = new List<ISelectStatementUndoUnit>(objects.Count);
            foreach (IDbObject item in objects)
            {
                ISelectStatementUndoUnit addAction = new Devart.SytaTor.QueryBuilder.Action<string>(
                    ActionType.SetTable, null, item.FullName, string.Empty, QueryBuilder);
                actions.Add(addAction);
            }
            builderControl.ExecuteActions(actions);
        }

        /// <summary>
        /// Enabled only for a non-empty list whose first object uses the builder's connection
        /// support. The remaining objects are not checked.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnUpdateInsertObjects(ICommand cmd, ref CommandStatus status, object parameters)
        {
            IList<IDbObject> objects = parameters as IList<IDbObject>;
            cmd.Enabled =
                objects != null && objects.Count > 0 && builderControl.ConnectionSupport ==
                                                        objects[0].ConnectionSupport;
        }

        /// <summary>
        /// Builds the vertical split: the diagram panel is above, and the tabbed editor sits in the
        /// lower, fixed and collapsible panel, starting 220 pixels down. It also hooks the diagram
        /// panel's focus events and the header label's mouse and link events. The label is created
        /// here but moved onto the diagram later by InitializeDiagram.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            this.tabbedEditor = new TabbedEditor(this);

            this.splitContainer = new SplitContainerControl();
            this.lbTargetTable = new LinkLabel();
            
            this.SuspendLayout();     

            #region Tabbed Editor
            // 
            // tabbedEditor1
            // 
            this.tabbedEditor.Dock = DockStyle.Fill;
            this.tabbedEditor.Location = new Point(0, 224);
            this.tabbedEditor.Name = "tabbedEditor";
            this.tabbedEditor.Size = new Size(560, 200);
            this.tabbedEditor.TabIndex = 2;

            #endregion

            #region Split Container

            this.splitContainer.Size = new Size(560, 424);
            this.splitContainer.MinimumSize = new Size(0, 250);
            this.splitContainer.Dock = DockStyle.Fill;
            this.splitContainer.Horizontal = false;
            this.splitContainer.SplitterPosition = 220;
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.FixedPanel = SplitFixedPanel.Panel2;
            this.splitContainer.TabStop = false;
            this.splitContainer.CollapsePanel = SplitCollapsePanel.Panel2;
            this.splitContainer.Panel2.Controls.Add(tabbedEditor);

            this.splitContainer.Panel1.Enter += new EventHandler( OnDiagramPanelEnter);

            this.splitContainer.Panel1.Leave += new EventHandler( OnDiagramPanelLeave);    
        
            this.splitContainer.Panel2.MinSize = 100;
            this.splitContainer.Panel2.DockPadding.Top = 1;
            this.splitContainer.Panel1.MinSize = 70;
            this.splitContainer.Panel1.DockPadding.Bottom = 1;

            #endregion

            #region Target Table

            this.lbTargetTable.Name = "lbTargetTable";
            this.lbTargetTable.BorderStyle = BorderStyle.FixedSingle;
            this.lbTargetTable.BackColor = Color.White;
            this.lbTargetTable.ForeColor = Color.Black;
            this.lbTargetTable.TextAlign = ContentAlignment.MiddleRight;
            this.lbTargetTable.ImageAlign = ContentAlignment.MiddleLeft;
            this.lbTargetTable.Padding = new Padding(3, 3, 3, 3);
            this.lbTargetTable.Font = VisualStyleConstants.FontUI;
            this.lbTargetTable.LinkClicked +=
                new LinkLabelLinkClickedEventHandler( OnTargetTableLinkClicked);
			
            this.lbTargetTable.MouseUp += new MouseEventHandler(OnTargetTableMouseUp);

            this.lbTargetTable.MouseDown += new MouseEventHandler( OnTargetTableMouseDown);
           

            this.lbTargetTable.Location = new Point(8, 8);
            #endregion

            // 
            // StatementControl
            // 
            this.Controls.AddRange(new Control[] {splitContainer});
            this.Name = "StatementControl";
            this.Size = new Size(560, 424);

            this.ResumeLayout(false);

        }

        /// <summary>
        /// Lowers the help priority when focus leaves the diagram panel. It does nothing before a
        /// help context exists.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnDiagramPanelLeave(object sender, EventArgs e)
        {
            if (helpContext != null)
            {
                helpContext.Priority = HelpContextPriority.None;
            }
        }

        /// <summary>
        /// Raises the help priority to the query editor while the diagram panel has focus, once a
        /// help context exists.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnDiagramPanelEnter(object sender, EventArgs e)
        {
            if (helpContext != null)
            {
                helpContext.Priority = HelpContextPriority.QueryEditor;
            }
        }

        /// <summary>
        /// Only a left click opens the table chooser. The dialog is preset with the current target
        /// table, or failing that with the script's current database when one is set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnTargetTableLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            TableDestinationForm dlg
                = new TableDestinationForm(QueryBuilderSR.ChooseTable,
                                           QueryBuilder.ConnectionSupport,
                                           true);
            TableExpression item = this.GetStatement()[SelectClauseType.Into] as TableExpression;
            if (item != null && item.DbObject != null)
            {
                dlg.IDestination.SetProperty(DestinationProperty.Table, item.DbObject);
            }
            else if (!string.IsNullOrEmpty(this.GetStatement().Analyzer.ScriptState.Database))
            {
                dlg.IDestination.SetProperty(
                    DestinationProperty.Database, GetStatement().Analyzer.ScriptState.Database);
            }
            
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                IDbTable table = dlg.IDestination.GetProperty(DestinationProperty.Table) as IDbTable;
                // An action is built only when the chosen table differs from the current one.
                // Choosing no table never clears an existing target.
                if ((item == null && table != null)
                    || (item != null && item.DbObject != table))
                {
                    List<ISelectStatementUndoUnit> actions
                        = new List<ISelectStatementUndoUnit>(1);

                    if (table != null)
                    {
                        actions.Add(new Devart.SytaTor.QueryBuilder.Action<string>(
                                        ActionType.TargetTable, GetStatement(), table.FullName, string.Empty, QueryBuilder));

                     QueryBuilder.ExecuteActions(actions);
                    }
                }
            }
            // Disposed after both the OK and cancel paths.
            dlg.Dispose();
        }

        /// <summary>
        /// Ignores option groups other than "QueryBuilder". For that group it reapplies the diagram
        /// options and then calls the builder's TNWq9bNErR.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnOptionsChanged(
            object sender, OptionsChangedEventArgs e)
        {
            if (e.OptionGroupId == "QueryBuilder")
            {
                UpdateDiagramOptions();
                QueryBuilder.TNWq9bNErR();
            }
        }

        /// <summary>
        /// Moves the SizeChanged subscription from the old parent to the new one. The field
        /// remembers the old parent because Parent already points to the new one here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (sizeChangedParent != null)
            {
                sizeChangedParent.SizeChanged -= this.OnParentSizeChanged;
            }
            sizeChangedParent = this.Parent;
            if (this.Parent != null)
            {
                this.Parent.SizeChanged += this.OnParentSizeChanged;
            }
        }

        /// <summary>
        /// Runs this control's resize logic whenever the parent resizes, even if this control's own
        /// size has not changed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnParentSizeChanged(object sender, EventArgs e)
        {
            this.OnResize(e);
        }

        /// <summary>
        /// Subscribed only for statements that had no parent expression when the control was built.
        /// The cast assumes the statement is a select.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnStatementItemChanged(
            object sender, StatementChangedEventArgs e)
        {
            bool queryIsEmpty = GetSelectStatement().FromList.Count == 0
                && GetSelectStatement().SelectList.Count == 0;
            // While the statement has no parent statement, the first change that gives it a FROM
            // or select list item inserts it into the captured parent select. The host control's
            // caption then takes the alias of the new FROM item.
            if (GetSelectStatement().ParentExpression == null
                || GetSelectStatement().ParentExpression.Statement == null)
            {
                // Statement is a root query
                if (!queryIsEmpty && parentSelectStatement != null)
                {
                    SubQueryInsertAction undoUnit
                        = new SubQueryInsertAction(
                            parentSelectStatement, GetSelectStatement(), builderControl);
                    // The action is run through builderControl.LCYgjbeiKd(). The cast below
                    // expects that the statement's parent expression is now a FromListItem.
                    undoUnit.Do(builderControl.LCYgjbeiKd());

                    ((Control) Parent).Text =
                        ((FromListItem) statementItem.ParentExpression).Alias;
                }
            }
            // Refreshed on every change, whether or not an insert happened.
            UpdateHeaderText();
        }

        #region Handlers
        /// <summary>
        /// A right-button release on the header moves focus to this control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnTargetTableMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                this.Focus();
            }
        }
        /// <summary>
        /// Any mouse press on the header moves focus to this control, whatever the button.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnTargetTableMouseDown(object sender, MouseEventArgs e)
        {
            this.Focus();
        }
#endregion
        #endregion
    }
}
