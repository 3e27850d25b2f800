/*
 * Keeps a diagram of tables, fields and join links in step with the statement designed in a query
 * builder view, and routes the diagram's menu and toolbar commands. Attach wires the diagram
 * control to the view, registers extra actions, the layout, the overview add-in and the watermark,
 * and picks a diagram builder for each statement type. Each StatementChanged event from the view
 * runs OnStatementChanged, which calls BuildDiagram to create or update table models from the FROM
 * list or DML target, sync join links, delete every model not collected in the strongModels list,
 * and then lay out the tables created in that pass. Commands arrive through UpdateCommand,
 * InvokeCommand and handlers registered on the host, and most act on the diagram's current
 * selection through diagram actions or undoable query builder actions. The update and suspend
 * counters, the building flag, pendingTable and newTables are state shared by these paths, and
 * Attach has to run before any member that touches diagram or host.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Devart.SytaTor.Controls;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.Diagram;
using Devart.Diagram.Overview;
using Devart.Ole.UndoManager;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.QueryBuilder
{
    using DiagramControl = Devart.Diagram.Diagram;
    using DiagramAction = Devart.Diagram.Action;

    /// <summary>
    /// Builds the query builder diagram from the designed statement and handles the diagram commands.
    /// </summary>
    internal class QueryBuilderDiagramProvider : PopupProvider, IDisposable
    {
        /// <summary>
        /// The view this provider serves; it supplies the current statement, the query builder
        /// control and the table cache, and it handles the commands listed in ownCommands.
        /// </summary>
        private QueryBuilderDiagramView host;
        private DiagramControl diagram;
        private AutoHideableOverviewAddIn overviewAddIn;
        /// <summary>
        /// True only while BuildDiagram runs for a change raised by a QueryBuilderControl. While it
        /// is set, AddChild attaches models directly instead of going through controller commands.
        /// </summary>
        private bool building;
        /// <summary>
        /// Nesting depth of BeginUpdate/EndUpdate pairs. In this class it only feeds IsIdle.
        /// </summary>
        private int updateCount;
        /// <summary>
        /// While this is above zero, BuildDiagram returns at once and leaves the diagram as it is.
        /// </summary>
        private int suspendCount;
        /// <summary>
        /// Table model prepared ahead of time (Paste gives it a drop location). BuildTable takes it
        /// for the next table it cannot find on the diagram and then clears the field, so it is
        /// used at most once.
        /// </summary>
        private SimpleTableModel pendingTable;
        /// <summary>
        /// Table models created by BuildTable in the current rebuild. OnStatementChanged clears the
        /// list before each rebuild, and LayoutNewTables prunes it and positions what is left.
        /// </summary>
        private List<SimpleTableModel> newTables;
        private DiagramWatermark watermark;
        /// <summary>
        /// Maps a statement type to the builder that creates table and field models for it. Attach
        /// fills five keys with three instances, so several types share one builder.
        /// </summary>
        private Dictionary<DesignStatementType, StatementDiagramBuilder> builders;
        /// <summary>
        /// Command names that UpdateCommand and InvokeCommand forward to the host view. The list is
        /// filled in Initialize and is null until then.
        /// </summary>
        private List<string> ownCommands;

        public QueryBuilderDiagramProvider()
        {
            // Puts the provider's commands in the "Standard" group by default.
            CommandGroup = "Standard";
        }

        /// <summary>
        /// Detaches the services and the overview add-in from the diagram before disposing it, then
        /// disposes the base provider. It depends on Attach having set diagram and overviewAddIn.
        /// </summary>
        public override void Dispose()
        {
            diagram.RemoveAllServices();
            diagram.UnregisterAddIn(overviewAddIn);
            diagram.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Raised at the end of BuildDiagram, and only when a rebuild ran: a suspended rebuild or a
        /// null statement returns before the event is raised.
        /// </summary>
        public event EventHandler DiagramRebuilt;

        public bool IsIdle
        {
            // Idle means no rebuild from the query builder is running and no BeginUpdate is still
            // open.
            get { return !building && updateCount == 0; }
        }

        public QueryBuilderControl QueryBuilder
        {
            get { return host.QueryBuilder; }
        }

        internal ViewBookmark ViewPort
        {
            // The getter reads the viewport the view service is showing now. The setter stores a
            // viewport on the root model, so a value just set is not necessarily read back at
            // once.
            get { return diagram.ViewService.CurrentViewPort; }
            set { diagram.ModelService.RootModel.ViewPort = value; }
        }

        internal DiagramControl Diagram
        {
            get { return diagram; }
        }

        internal bool IsEmpty
        {
            // Counts every direct child of the root model, join links included, not only tables.
            get { return diagram.ModelService.RootModel.Children.Count == 0; }
        }

        internal StatementBase CurrentStatement
        {
            get { return host.CurrentStatement; }
        }

        internal SelectStatement CurrentSelect
        {
            get
            {
                // For INSERT ... SELECT the designed select is the insert's subquery; other types
                // are cast straight to SelectStatement. Callers use this only for Select and
                // InsertResults, because a DML statement does not pass the cast.
                if (CurrentStatement.StatementType == DesignStatementType.InsertResults)
                    return ((InsertStatement)CurrentStatement).SubQuery;
                return (SelectStatement)host.CurrentStatement;
            }
        }

        internal StatementDiagramBuilder Builder
        {
            // Looks the builder up by the current statement type, so it changes when the design
            // type changes. An unregistered type makes the dictionary lookup throw.
            get { return builders[CurrentStatement.StatementType]; }
        }

        internal bool CanCopy
        {
            // Follows the enabled state of the diagram's own copy action, which depends on the
            // diagram selection.
            get { return diagram.ControllerService.InteractionService.ActionService.GetAction<CopyAction>().Enabled; }
        }

        internal bool CanPaste
        {
            get
            {
                // The diagram's paste action is checked first, for diagram content on the
                // clipboard. Otherwise the clipboard may hold database object ids, which
                // CanAcceptData checks against the current statement and connection.
                if (diagram.ControllerService.InteractionService.ActionService.GetAction<PasteAction>().Enabled)
                    return true;
                IDataObject data = MiscUtils.GetDataFromClipboard();
                return data != null && CanAcceptData(data);
            }
        }

        internal bool CanCut
        {
            // Cut is offered whenever copy is, since both work on the same selection.
            get { return CanCopy; }
        }

        internal bool CanWrapToSubQuery
        {
            get
            {
                // Wrapping applies only to a plain SELECT design that already has content.
                if (CurrentStatement == null || QueryBuilder.StatementType != DesignStatementType.Select)
                    return false;
                if (CurrentSelect.IsEmpty)
                    return false;
                // A FROM-less query that outputs one constant, such as SELECT 1, has nothing to
                // move into a subquery.
                if (CurrentSelect.FromList.Count == 0 && CurrentSelect.SelectList.Count == 1 &&
                    CurrentSelect.SelectList[0].ExpressionType == ExpressionType.Constant)
                    return false;

                bool result = false;
                int selectionCount = Diagram.ControllerService.SelectionService.SelectionCount;
                List<SimpleTableModel> tables = GetTableModels();
                // With exactly one selected item, that item has to be a table, which is then
                // wrapped alone.
                if (selectionCount == 1)
                {
                    SimpleTableModel table = Diagram.ControllerService.SelectionService.ModelSelections[0] as SimpleTableModel;
                    result = table != null;
                }
                else if (CurrentSelect.ParentExpression == null || CurrentSelect.ParentExpression is FromListItem)
                {
                    if (selectionCount >= tables.Count)
                    {
                        int selectedTables = 0;
                        IModel[] selection = Diagram.ControllerService.SelectionService.ModelSelections;
                        if (selection != null)
                        {
                            foreach (IModel model in selection)
                            {
                                if (model is SimpleTableModel)
                                    selectedTables++;
                            }
                        }
                        result = selectedTables == tables.Count;
                    }
                    else
                        result = selectionCount == 0;
                }
                return result;
            }
        }

        internal bool CanWrapToInsert
        {
            get
            {
                if (CurrentStatement == null || QueryBuilder.StatementType != DesignStatementType.Select)
                    return false;
                if (CurrentSelect.IsEmpty)
                    return false;
                // A select nested in another statement cannot be wrapped into an INSERT; only a
                // non-empty top-level SELECT qualifies.
                if (CurrentStatement.ParentExpression != null)
                    return false;
                return true;
            }
        }

        internal DiagramSelectionKind SelectionKind
        {
            get
            {
                IModel[] selection = diagram.ControllerService.SelectionService.ModelSelections;
                if (selection == null || selection.Length == 0)
                    return DiagramSelectionKind.None;

                // The type of the first selected model is the reference, and the first model whose
                // type differs decides the result. So MixedWithFields appears only when that first
                // mismatch involves a SelectFieldModel.
                Type type = selection[0].GetType();
                foreach (IModel model in selection)
                {
                    if (model.GetType() != type)
                    {
                        if (model.GetType() == typeof(SelectFieldModel) || type == typeof(SelectFieldModel))
                            return DiagramSelectionKind.MixedWithFields;
                        return DiagramSelectionKind.Mixed;
                    }
                }

                // Tables are matched with IsAssignableFrom, so subclasses such as SelectTableModel
                // count as tables, while links and fields need the exact type.
                if (typeof(SimpleTableModel).IsAssignableFrom(type))
                    return DiagramSelectionKind.Tables;
                if (type == typeof(JoinLinkModel))
                    return DiagramSelectionKind.Links;
                if (type == typeof(SelectFieldModel))
                    return DiagramSelectionKind.Fields;
                return DiagramSelectionKind.Mixed;
            }
        }

        internal bool IsMultipleSelection
        {
            get
            {
                IModel[] selection = diagram.ControllerService.SelectionService.ModelSelections;
                // True for two or more selected models; a null selection counts as none.
                return selection != null && selection.Length > 1;
            }
        }

        /// <summary>
        /// Binds this provider to a view and its diagram control and sets up everything the other
        /// members use. host and diagram are assigned before the event subscription, so
        /// OnStatementChanged can use them.
        /// </summary>
        public void Attach(QueryBuilderDiagramView view, DiagramControl diagramControl)
        {
            diagram = diagramControl;
            host = view;
            view.StatementChanged += new EventHandler<StatementChangedEventArgs>(OnStatementChanged);

            ActionService actionService = diagramControl.ControllerService.InteractionService.ActionService;
            // The query builder actions are added to the diagram's default action types. Without
            // them, the GetAction calls for sorting, output and join type in the command handlers
            // would find nothing.
            ActionCollection actions = DiagramControl.GetDefaultActionTypes();
            actions.Add(typeof(AddToOutputAction));
            actions.Add(typeof(RemoveFromOutputAction));
            actions.Add(typeof(SortAscAction));
            actions.Add(typeof(SortDescAction));
            actions.Add(typeof(SetJoinTypeAction));
            actions.Add(typeof(SetFieldAction));
            actions.Add(typeof(BestFitAction));
            actionService.ActionTypes = actions;

            // A focus change in the diagram tells the query builder to refresh its own selection.
            diagramControl.ControllerService.SelectionService.FocusChanged += new EventHandler(OnFocusChanged);
            // The custom layout is registered and made active, and links are routed as straight
            // lines. LayoutNewTables later runs the layout through LayoutAction or
            // IncrementalLayout.
            diagramControl.ControllerService.LayoutService.RegisterLayout(new QueryBuilderLayout(diagramControl.ControllerService));
            diagramControl.ControllerService.LayoutService.ActivateLayout<QueryBuilderLayout>();
            diagramControl.ControllerService.LayoutService.Router.ActivateRouteAlgorithm<StraightRouteAlgorithm>();
            diagramControl.ViewService.Palette.ButtonFaceColor = Color.FromArgb(40, 100, 230);

            overviewAddIn = new AutoHideableOverviewAddIn();
            diagramControl.RegisterAddIn(overviewAddIn);
            // Registers the query builder control as a model service so that diagram controllers
            // can look it up.
            diagramControl.ModelService.AddService(typeof(QueryBuilderControl), view.QueryBuilder);
            diagramControl.ControllerService.InteractionService.Popup += new DiagramPopupMenuEventHandler(OnDiagramPopup);
            diagramControl.ModelService.RootModel = new RootModel();
            // The diagram shares the query builder's undo manager, so diagram edits and statement
            // edits go on one undo stack.
            diagramControl.ModelService.UndoManager = view.QueryBuilder.UndoManager;
            diagramControl.Options.PageOptions.VerticalOverlap = 0f;
            diagramControl.Options.PageOptions.HorizontalOverlap = 0f;
            diagramControl.Options.PrintOptions.CenterImage = true;
            // The print grid follows the grid setting of the new root model, so this must come
            // after the root model is assigned.
            diagramControl.Options.PrintOptions.PrintGrid = ((ILayerModel)diagramControl.ModelService.RootModel).GridEnabled;

            // RegisterHandlers uses host and diagram, so it can only run after both are set.
            RegisterHandlers();
            newTables = new List<SimpleTableModel>();

            watermark = new DiagramWatermark(diagramControl);
            watermark.ForeColor = SystemColors.ControlText;
            watermark.ShowOnEmptyDiagram = true;
            // In a modal query builder the watermark shows only the drag hint text, with no links.
            // Otherwise the text gets links whose click activates the database explorer through
            // OnWatermarkLinkClicked.
            if (view.QueryBuilder.IsModal)
            {
                watermark.Text = QueryBuilderSR.DragFromModalExplorer;
                watermark.Links.Clear();
            }
            else
                SytaTorUtils.InitializeLinkLabel(watermark, QueryBuilderSR.DragFromExplorer, new string[0]);
            watermark.Dock = DockStyle.Fill;
            watermark.BackColor = Color.Transparent;
            watermark.TextAlign = ContentAlignment.MiddleCenter;
            watermark.LinkClicked += new LinkLabelLinkClickedEventHandler(OnWatermarkLinkClicked);
            ((Control)diagramControl.ViewService.DrawService.DiagramControl).Controls.Add(watermark);

            diagramControl.ControllerService.InteractionService.ViewPortService.PerformZoom(false);

            // Select and InsertResults share one select builder, Update and Delete share one DML
            // builder, and InsertValues gets the base builder. Builder and FindTableModel depend
            // on these entries.
            builders = new Dictionary<DesignStatementType, StatementDiagramBuilder>(3);
            builders[DesignStatementType.InsertResults] = builders[DesignStatementType.Select] = new SelectDiagramBuilder(this);
            builders[DesignStatementType.InsertValues] = new StatementDiagramBuilder(this);
            builders[DesignStatementType.Update] = builders[DesignStatementType.Delete] = new DmlDiagramBuilder(this);
        }

        /// <summary>
        /// Builds the registry that tells the diagram which controller class to create for each
        /// model type, starting from the defaults and replacing the root controller. BuildTable
        /// casts table controllers to SimpleTableController, which works only for a diagram built
        /// with this registry.
        /// </summary>
        public static ControllerFactoryRegistry CreateControllerFactoryRegistry()
        {
            ControllerFactoryRegistry registry = DiagramControl.GetDefaultControllerFactoryRegistry();
            registry[typeof(RootModel)] = typeof(QBRootController);
            registry.Add(typeof(SimpleTableModel), typeof(SimpleTableController));
            registry.Add(typeof(SelectTableModel), typeof(SelectTableController));
            registry.Add(typeof(DmlFieldModel), typeof(DmlFieldController));
            registry.Add(typeof(SelectFieldModel), typeof(SelectFieldController));
            registry.Add(typeof(FieldsModel), typeof(FieldsController));
            registry.Add(typeof(JoinLinkModel), typeof(JoinLinkController));
            return registry;
        }

        /// <summary>
        /// Positions tables that the last rebuild created. A new table whose identifier matches an
        /// entry in the host's table cache is dropped from the list and not laid out here.
        /// </summary>
        public void LayoutNewTables(bool fullLayout)
        {
            if (host.TableCache != null)
            {
                // The list is walked backwards so RemoveAt does not shift entries that have not
                // been checked yet.
                for (int i = newTables.Count - 1; i >= 0; i--)
                {
                    foreach (TableCacheItem item in host.TableCache)
                    {
                        if (item.Name == newTables[i].Identifier)
                        {
                            newTables.RemoveAt(i);
                            break;
                        }
                    }
                }
            }

            if (newTables.Count > 0)
            {
                // A full layout runs when asked, or when every table on the diagram is new;
                // otherwise only the new tables are placed around the existing ones. Example: an
                // empty diagram that gains three tables has 3 == 3 and gets a full layout, while
                // one table added to two existing ones is placed incrementally.
                if (fullLayout || GetTableModels().Count == newTables.Count)
                {
                    diagram.ControllerService.InteractionService.ActionService.ExecuteAction<LayoutAction>();
                    return;
                }
                diagram.ControllerService.LayoutService.IncrementalLayout(newTables.ToArray());
            }
        }

        public void LayoutNewTables()
        {
            LayoutNewTables(false);
        }

        public void BeginSelectionUpdate()
        {
            // Brackets a batch of selection changes in the diagram's selection service;
            // OnStatementChanged wraps every rebuild in this pair.
            diagram.ControllerService.SelectionService.BeginUpdate();
        }

        public void EndSelectionUpdate()
        {
            diagram.ControllerService.SelectionService.EndUpdate();
        }

        /// <summary>
        /// Counter-based, so calls may nest. EndUpdate never drops below zero, so an extra
        /// EndUpdate does not make the count negative.
        /// </summary>
        public void BeginUpdate()
        {
            updateCount++;
        }

        public void EndUpdate()
        {
            if (updateCount > 0)
                updateCount--;
        }

        /// <summary>
        /// While suspended, every rebuild is skipped. ResumeRebuild only lowers the count and does
        /// not rebuild, so a caller that needs the skipped changes calls Rebuild afterwards.
        /// </summary>
        public void SuspendRebuild()
        {
            suspendCount++;
        }

        public void ResumeRebuild()
        {
            if (suspendCount > 0)
                suspendCount--;
        }

        /// <summary>
        /// Decides whether dragged or pasted data can become tables in the current design. The
        /// checks run in order and the first one that fails rejects the data.
        /// </summary>
        internal bool CanAcceptData(IDataObject data)
        {
            // A DML statement whose target table is already set takes no more tables.
            if (CurrentStatement != null && CurrentStatement.StatementType != DesignStatementType.Select &&
                CurrentStatement.StatementType != DesignStatementType.InsertResults &&
                ((DmlStatement)CurrentStatement).TargetTable != null)
                return false;

            // A metadata object from another database provider is rejected when the query builder
            // has a connection.
            if (QueryBuilder.ConnectionSupport != null && data.GetDataPresent("CF_META_DATA_OBJECT"))
            {
                IDbObject dbObject = data.GetData("CF_META_DATA_OBJECT") as IDbObject;
                if (dbObject != null && dbObject.ConnectionSupport.Provider != QueryBuilder.ConnectionSupport.Provider)
                    return false;
            }

            // A single object id only needs its connection name to fit the current connection.
            if (data.GetDataPresent("CF_DATA_OBJECT_ID"))
                return IsSameConnection(GetConnectionName((string)data.GetData("CF_DATA_OBJECT_ID")));

            IList<string> ids;
            // A list of ids comes either directly or from a list of data objects, each holding one
            // id. Data with neither format is rejected.
            if (data.GetDataPresent("CF_DATA_OBJECT_IDS"))
                ids = data.GetData("CF_DATA_OBJECT_IDS") as IList<string>;
            else if (data.GetDataPresent("CF_DATA_OBJECTS"))
            {
                ids = new List<string>();
                foreach (IDataObject item in data.GetData("CF_DATA_OBJECTS") as IList<IDataObject>)
                    ids.Add((string)item.GetData("CF_DATA_OBJECT_ID"));
            }
            else
                return false;

            if (ids.Count < 1)
                return false;

            // Only SELECT-style designs take several objects at once; DML designs accept one.
            if (CurrentStatement != null && CurrentStatement.StatementType != DesignStatementType.Select &&
                CurrentStatement.StatementType != DesignStatementType.InsertResults && ids.Count > 1)
                return false;

            // The first id's connection has to fit the query builder, and every other id has to
            // name the same connection as the first.
            string connectionName = GetConnectionName(ids[0]);
            if (!IsSameConnection(connectionName))
                return false;

            foreach (string id in ids)
            {
                if (GetConnectionName(id) != connectionName)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Gives BuildTable a ready model for the next new table, for example one already placed
        /// where the user dropped it.
        /// </summary>
        internal void SetPendingTable(SimpleTableModel table)
        {
            pendingTable = table;
        }

        internal Expression GetFieldExpression(IFieldModel field)
        {
            return Builder.GetFieldExpression(field);
        }

        /// <summary>
        /// Collects only the direct children of the root model that are table models, subclasses
        /// included; links and other models are skipped.
        /// </summary>
        public List<SimpleTableModel> GetTableModels()
        {
            List<SimpleTableModel> tables = new List<SimpleTableModel>();
            foreach (IModel model in diagram.ModelService.RootModel.Children)
            {
                SimpleTableModel table = model as SimpleTableModel;
                if (table != null)
                    tables.Add(table);
            }
            return tables;
        }

        /// <summary>
        /// Builds an equality condition between two field models. A field's grandparent is its
        /// table model, whose identifier is the alias looked up in the FROM list. Example: field id
        /// under table t1 and field user_id under t2 give the operands t1.id and t2.user_id, quoted
        /// only where the name converter needs it and with case kept.
        /// </summary>
        internal MultiOperation CreateJoinCondition(SelectFieldModel left, SelectFieldModel right)
        {
            FromListItem leftItem = QueryBuilder.CurrentSelectStatement.FromList.GetByAlias((left.Parent.Parent as SelectTableModel).Identifier);
            FromListItem rightItem = QueryBuilder.CurrentSelectStatement.FromList.GetByAlias((right.Parent.Parent as SelectTableModel).Identifier);

            MultiOperation condition = new MultiOperation();
            condition.Operators.Add("Equality");

            Expression operand = new Expression();
            operand.Text = leftItem.GetIdentifier(IdentifierOptions.Alias | IdentifierOptions.Quoted) + "." +
                           QueryBuilder.CurrentStatement.NameConverter.Validate(left.Name, ValidateOptions.QuoteIfNeeded | ValidateOptions.KeepCase);
            condition.Add(operand);

            operand = new Expression();
            operand.Text = rightItem.GetIdentifier(IdentifierOptions.Alias | IdentifierOptions.Quoted) + "." +
                           QueryBuilder.CurrentStatement.NameConverter.Validate(right.Name, ValidateOptions.QuoteIfNeeded | ValidateOptions.KeepCase);
            condition.Add(operand);

            return condition;
        }

        /// <summary>
        /// Maps a diagram model to the statement object behind it. A field becomes its column,
        /// found by name in its table's source info, or null when the table has no source info. A
        /// table becomes its source, or stays the model when no info is found. Any other model is
        /// returned unchanged.
        /// </summary>
        internal object GetSourceObject(IModel model)
        {
            IFieldModel field = model as IFieldModel;
            SimpleTableModel table;
            if (field != null)
            {
                table = ((IModel)field).Parent.Parent as SimpleTableModel;
                ITableSourceInfo info = GetTableSourceInfo(table);
                if (info == null)
                    return null;
                return StatementManipulations.FindColumn(field.Name, CurrentStatement.NameConverter, info.Columns, CurrentStatement);
            }

            table = model as SimpleTableModel;
            if (table != null)
            {
                ITableSourceInfo info = GetTableSourceInfo(table);
                if (info != null)
                    return info.Source;
            }
            return model;
        }

        internal ITableSourceInfo GetTableSourceInfo(SimpleTableModel table)
        {
            // In SELECT-style designs a table is found by alias in the FROM list; an alias that is
            // not there gives null.
            if (CurrentStatement.StatementType == DesignStatementType.Select ||
                CurrentStatement.StatementType == DesignStatementType.InsertResults)
            {
                FromListItem item = CurrentSelect.FromList.GetByAlias(table.Identifier);
                if (item != null)
                    return item.TableInfo;
                return null;
            }

            // For DML designs a subquery table stands for the insert's subquery, and every other
            // table is the statement's target table.
            if (table.TableType == TableSourceType.Subquery)
                return new SimpleSubquerySourceInfo(((InsertStatement)CurrentStatement).SubQuery);

            return ((DmlStatement)CurrentStatement).TargetTable;
        }

        /// <summary>
        /// First looks for a join drawn as one link whose ends match the link in the same
        /// direction. If none matches, the condition the link stands for is found and the join that
        /// owns it is looked up from that condition.
        /// </summary>
        internal JoinItem FindJoin(JoinLinkModel link)
        {
            foreach (JoinItem join in CurrentSelect.JoinList)
            {
                ILinkableModel left = FindTableModel(join.LeftJoinItem.GetIdentifier(IdentifierOptions.Alias));
                ILinkableModel right = FindTableModel(join.RightJoinItem.GetIdentifier(IdentifierOptions.Alias));
                if (HasSingleLink(join) && link.OutModel == left && link.InModel == right)
                    return join;
            }

            Expression condition = FindJoinCondition(link);
            return StatementManipulations.FindJoinByCondition(condition);
        }

        /// <summary>
        /// Finds the condition that a link stands for. A join drawn as one link gives its whole
        /// condition when the ends match in the same direction.
        /// </summary>
        internal Expression FindJoinCondition(JoinLinkModel link)
        {
            foreach (JoinItem join in CurrentSelect.JoinList)
            {
                ILinkableModel left = FindTableModel(join.LeftJoinItem.GetIdentifier(IdentifierOptions.Alias));
                ILinkableModel right = FindTableModel(join.RightJoinItem.GetIdentifier(IdentifierOptions.Alias));
                if (HasSingleLink(join) && link.OutModel == left && link.InModel == right)
                    return join.Condition;

                // A join drawn as several links is checked one condition at a time. The ends of a
                // two-operand condition are resolved to fields, and a link matches in either
                // direction.
                foreach (Expression condition in join.Conditions)
                {
                    ILinkableModel outModel = left;
                    ILinkableModel inModel = right;
                    MultiOperation operation = condition as MultiOperation;
                    if (operation != null && operation.Count == 2)
                        ResolveLinkEnds(join, operation, ref outModel, ref inModel);

                    if (link.OutModel == outModel && link.InModel == inModel ||
                        link.OutModel == inModel && link.InModel == outModel)
                        return condition;
                }
            }
            return null;
        }

        /// <summary>
        /// Tells whether a join is drawn as a single link rather than one link per condition. Joins
        /// that need no condition, or whose optional condition is absent, give true. Otherwise it
        /// gives true only when IsComplexCondition accepts the condition, and any other join gets
        /// one link for each entry in join.Conditions.
        /// </summary>
        internal bool HasSingleLink(JoinItem join)
        {
            JoinCondition condition = CurrentStatement.Analyzer.StatementSupport.GetJoinCondition(join.JoinType);
            if (condition != JoinCondition.None)
            {
                if (condition != JoinCondition.Optional || join.Condition != null)
                    return IsComplexCondition(join.Condition);
            }
            return true;
        }

        /// <summary>
        /// Focuses and selects the table with this identifier, or the root model when none matches.
        /// The view scrolls only when a real identifier was given, so focusing the root leaves the
        /// viewport alone.
        /// </summary>
        internal void FocusTable(string identifier)
        {
            IModel model = FindTableModel(identifier);
            if (model == null)
                model = diagram.ModelService.RootModel;

            diagram.ControllerService.GetControllerForModel(model).Execute(new FocusCommand());
            Controller controller = diagram.ControllerService.GetControllerForModel(model);
            diagram.ControllerService.SelectionService.FocusedController = controller;
            diagram.ControllerService.SelectionService.ModelSelections = new IModel[] { model };
            if (controller != null && identifier != null)
                diagram.ControllerService.EnsureControllerVisibility(controller, false);
        }

        /// <summary>
        /// Turns the ends of a two-operand join condition from tables into the fields the operands
        /// name. Operands that are not columns keep the table passed in and get position -1.
        /// </summary>
        internal void ResolveLinkEnds(JoinItem join, MultiOperation operation, ref ILinkableModel outModel, ref ILinkableModel inModel)
        {
            IList<JoinItem> group = CurrentSelect.FindFirstJoinGroup(join);
            ILinkableModel leftField = outModel;
            ILinkableModel rightField = inModel;
            int leftPosition = FindOperandField(group, operation[0], ref leftField);
            int rightPosition = FindOperandField(group, operation[1], ref rightField);

            // If both ends share a parent, both sit in the same fields container or both stayed
            // tables, so the link falls back to the join's left and right tables.
            if (((ITreeItem<IModel>)leftField).Parent == ((ITreeItem<IModel>)rightField).Parent)
            {
                outModel = FindTableModel(join.LeftJoinItem.GetIdentifier(IdentifierOptions.Alias));
                inModel = FindTableModel(join.RightJoinItem.GetIdentifier(IdentifierOptions.Alias));
                return;
            }

            // Positions come from GetJoinPosition, and the end found earlier in the join group
            // becomes the out end. Example: operand 0 on the right of join 0 (position 1) and
            // operand 1 on its left (position 0) gives 0 >= 0 and 1 > 0, so the ends swap and
            // operand 1's field becomes outModel.
            if (rightPosition >= 0 && leftPosition > rightPosition)
            {
                outModel = rightField;
                inModel = leftField;
                return;
            }

            outModel = leftField;
            inModel = rightField;
        }

        /// <summary>
        /// Replays the state stored on field models as query builder actions. Filters are applied
        /// while the fields are scanned, then output, GROUP BY and ORDER BY entries are added in
        /// their saved index order. Every table in the list has to be a SelectTableModel, because
        /// the loop casts to it.
        /// </summary>
        internal bool RestoreFields(IList<SimpleTableModel> tables)
        {
            List<SelectFieldModel> selected = new List<SelectFieldModel>();
            List<SelectFieldModel> grouped = new List<SelectFieldModel>();
            List<SelectFieldModel> sorted = new List<SelectFieldModel>();
            bool result = true;

            foreach (SelectTableModel table in tables)
            {
                foreach (SelectFieldModel field in table.Children[0].Children)
                {
                    if (field.Selected)
                        selected.Add(field);
                    // Only plain grouped fields are re-added to GROUP BY; fields with an aggregate
                    // are left out.
                    if (field.Grouped && string.IsNullOrEmpty(field.Aggregate))
                        grouped.Add(field);
                    if (field.SortType != OrderType.None)
                        sorted.Add(field);
                    if (!string.IsNullOrEmpty(field.Filter))
                        result &= new Action<string>(ActionType.SetFilter, null, field.Filter, string.Empty, QueryBuilder)
                            .Do(QueryBuilder.UndoManager) == 0;
                }
            }

            // Ascending order by saved index keeps the original output, grouping and sort order.
            // An action counts as successful when Do returns 0, and one failure makes the result
            // false while the rest still run.
            selected.Sort((x, y) => x.OutIndex - y.OutIndex);
            grouped.Sort((x, y) => x.GroupIndex - y.GroupIndex);
            sorted.Sort((x, y) => x.OrderIndex - y.OrderIndex);

            foreach (SelectFieldModel field in selected)
                result &= RestoreSelected(field);
            foreach (SelectFieldModel field in grouped)
                result &= RestoreGrouped(field);
            foreach (SelectFieldModel field in sorted)
                result &= RestoreOrder(field);

            return result;
        }

        /// <summary>
        /// Runs the same path as a real change, with a null sender and no undo unit. The building
        /// flag therefore stays false, and there is no alias or join-condition special case.
        /// </summary>
        internal void Rebuild()
        {
            OnStatementChanged(null, new StatementChangedEventArgs((IOleUndoUnit)null));
        }

        /// <summary>
        /// Copies display data from the source info onto a table model. Select table models keep
        /// their identifier and take the alias separately; other table models take the identifier
        /// from the info.
        /// </summary>
        private void UpdateTableModel(SimpleTableModel table, ITableSourceInfo info)
        {
            table.Hint = info.Hint;
            table.Source = info.GetSourceText(QueryBuilder.SqlGenerator);
            table.TableName = info.ObjectName;
            SelectTableModel selectTable = table as SelectTableModel;
            if (selectTable == null)
                table.Identifier = info.Identifier;
            else
            {
                TableSourceInfo tableSource = info as TableSourceInfo;
                if (tableSource != null)
                    selectTable.Alias = tableSource.Alias;
            }
            table.TableType = info.Type;
            table.IsSynonym = info.IsSynonym;
            table.DisplayText = info.DisplayText;
        }

        /// <summary>
        /// Encodes where an item sits in a join group: the left item of join i gives 2i and the
        /// right item gives 2i+1. Example: the right item of the join at index 1 gives 3. An item
        /// that is not in the group gives -1.
        /// </summary>
        private static int GetJoinPosition(FromListItem item, IList<JoinItem> group)
        {
            for (int i = 0; i < group.Count; i++)
            {
                if (group[i].LeftJoinItem == item)
                    return i * 2;
                if (group[i].RightJoinItem == item)
                    return i * 2 + 1;
            }
            return -1;
        }

        /// <summary>
        /// Without connection support nothing matches. A different connection name is still
        /// accepted when the query is empty and the document allows its connection to change;
        /// AddObject then switches through SwitchConnection.
        /// </summary>
        private bool IsSameConnection(string connectionName)
        {
            if (QueryBuilder.ConnectionSupport == null)
                return false;

            bool same = QueryBuilder.ConnectionSupport.DataConnection.Name == connectionName;
            if (!same)
            {
                IConnectable connectable = QueryBuilder.Document as IConnectable;
                same = QueryBuilder.IsEmpty && connectable != null && connectable.AllowChangeConnection;
            }
            return same;
        }

        /// <summary>
        /// Rebuilds the diagram from a statement: tables and links are created or updated, and each
        /// model still needed is added to strongModels.
        /// </summary>
        private void BuildDiagram(StatementBase statement, bool fromQueryBuilder, bool joinChanged)
        {
            if (suspendCount != 0)
                return;

            // The building flag is cleared and the update count released in finally, so an
            // exception or the early return for a null statement cannot leave the provider looking
            // busy.
            building = fromQueryBuilder;
            BeginUpdate();
            try
            {
                List<IModel> strongModels = new List<IModel>(50);
                if (statement == null)
                    return;

                // The choice uses the query builder's current statement type, not the type of the
                // statement passed in.
                if (QueryBuilder.CurrentStatementType == DesignStatementType.Select ||
                    QueryBuilder.CurrentStatementType == DesignStatementType.InsertResults)
                    BuildSelectDiagram(CurrentSelect, strongModels, joinChanged);
                else
                    BuildDmlDiagram(statement, strongModels, joinChanged);

                // Anything not marked as needed, such as a table removed from the FROM list or a
                // stale link, is deleted here.
                RemoveUnusedModels(diagram.ModelService.RootModel, strongModels);
            }
            finally
            {
                building = false;
                EndUpdate();
            }

            if (DiagramRebuilt != null)
                DiagramRebuilt(this, new EventArgs());
        }

        /// <summary>
        /// A DML design shows its target table and, for INSERT ... SELECT, the subquery as a second
        /// table. A statement with no target table shows nothing.
        /// </summary>
        private void BuildDmlDiagram(StatementBase statement, List<IModel> strongModels, bool joinChanged)
        {
            DmlStatement dml = statement as DmlStatement;
            if (dml != null && dml.TargetTable != null)
            {
                BuildTable(dml.TargetTable, strongModels);
                InsertStatement insert = statement as InsertStatement;
                if (insert != null && insert.SubQuery != null)
                    BuildTable(new SimpleSubquerySourceInfo(insert.SubQuery), strongModels);
            }
        }

        /// <summary>
        /// Tables are built before links, because AddJoinLinks looks up table models by alias.
        /// </summary>
        private void BuildSelectDiagram(SelectStatement select, List<IModel> strongModels, bool joinChanged)
        {
            foreach (FromListItem item in select.FromList)
                BuildTable(item.TableInfo, strongModels);

            LinkedList<JoinLinkModel> builtLinks = new LinkedList<JoinLinkModel>();
            foreach (JoinItem join in select.JoinList)
                AddJoinLinks(join, builtLinks);
            SyncLinks(builtLinks, strongModels, joinChanged);
        }

        /// <summary>
        /// Matches links already on the diagram with freshly built ones by their ends in either
        /// direction. Matches are updated in place and kept; existing links without a match are not
        /// kept and are deleted later by RemoveUnusedModels.
        /// </summary>
        private void SyncLinks(ICollection<JoinLinkModel> builtLinks, IList<IModel> strongModels, bool joinChanged)
        {
            List<JoinLinkModel> unmatched = new List<JoinLinkModel>();
            foreach (IModel model in diagram.ModelService.RootModel.Children)
            {
                bool matched = false;
                JoinLinkModel link = model as JoinLinkModel;
                if (link != null)
                {
                    foreach (JoinLinkModel built in builtLinks)
                    {
                        if (link.InModel == built.InModel && link.OutModel == built.OutModel ||
                            link.OutModel == built.InModel && link.InModel == built.OutModel)
                        {
                            UpdateLink(link, built.JoinType, built.Condition, built.OutModel, built.InModel);
                            strongModels.Add(link);
                            // Removing from the collection inside its foreach is followed at once
                            // by break, so the enumeration does not go on after the change.
                            builtLinks.Remove(built);
                            matched = true;
                            break;
                        }
                    }
                    if (!matched)
                        unmatched.Add(link);
                }
            }

            // After a join condition edit, one leftover old link and one leftover new link are
            // taken as the same link and reused in place, instead of one being deleted and the
            // other added.
            if (joinChanged && builtLinks.Count == 1 && unmatched.Count == 1)
            {
                foreach (JoinLinkModel built in builtLinks)
                {
                    JoinLinkModel link = unmatched[0];
                    UpdateLink(link, built.JoinType, built.Condition, built.OutModel, built.InModel);
                    strongModels.Add(link);
                    builtLinks.Remove(built);
                    break;
                }
            }

            // Built links left without a match are added to the diagram as new links.
            foreach (JoinLinkModel built in builtLinks)
            {
                AddChild(diagram.ModelService.RootModel, built);
                strongModels.Add(built);
            }
        }

        private void DeleteModel(IModel model)
        {
            DeleteCommand command = new DeleteCommand();
            diagram.ControllerService.GetControllerForModel(model).Execute(command);
        }

        /// <summary>
        /// Walks the tree backwards so deletions do not shift children not yet visited. Field
        /// containers are never deleted, and kept models are searched further so their stale fields
        /// go as well.
        /// </summary>
        private void RemoveUnusedModels(IModel parent, IList<IModel> strongModels)
        {
            for (int i = parent.Children.Count - 1; i >= 0; i--)
            {
                if (!strongModels.Contains(parent.Children[i]) && !(parent.Children[i] is FieldsModel))
                    DeleteModel(parent.Children[i]);
                else
                    RemoveUnusedModels(parent.Children[i], strongModels);
            }
        }

        /// <summary>
        /// Attaches a child model. It is added directly while building from the query builder, when
        /// the parent is detached and not the root, when the parent is a fields container of a
        /// table not yet on the diagram, or when the child is a field; any other case goes through
        /// an AddChildCommand on the parent's controller.
        /// </summary>
        internal void AddChild(IModel parent, IModel child)
        {
            if (building || parent.Parent == null && parent != diagram.ModelService.RootModel ||
                parent.Parent is SimpleTableModel && parent.Parent.Parent == null || child is IFieldModel)
            {
                parent.AddChild(child);
                return;
            }

            Controller controller = diagram.ControllerService.GetControllerForModel(parent);
            controller.Execute(new AddChildCommand(child, true));
        }

        /// <summary>
        /// Fills a table's field list. The builder's special field, when it returns one, goes
        /// first, and the columns follow in source order at the next indices; every field is marked
        /// as needed.
        /// </summary>
        private void BuildFields(SimpleTableModel table, ITableSourceInfo info, IList<IModel> strongModels)
        {
            IFieldModel field;
            int index = 0;
            field = Builder.CreateSpecialField(table, info);
            if (field != null)
            {
                strongModels.Add((IModel)field);
                index++;
            }

            ICollection columns = info.Columns;
            foreach (object column in columns)
            {
                field = Builder.CreateFieldModel();
                Builder.FillFieldModel(column, info, field);
                strongModels.Add(Builder.AddFieldModel(field, table, index++));
            }
        }

        /// <summary>
        /// Finds or creates the table model for a source and refreshes it. A table is reused by
        /// identifier; otherwise the pending table is taken, and only when there is none is a new
        /// model created and recorded in newTables for layout.
        /// </summary>
        private void BuildTable(ITableSourceInfo info, IList<IModel> strongModels)
        {
            SimpleTableModel table = FindTableModel(info.Identifier);
            if (table == null)
            {
                if (pendingTable != null)
                {
                    table = pendingTable;
                    pendingTable = null;
                }
                else
                {
                    table = Builder.CreateTableModel();
                    newTables.Add(table);
                }
            }

            table.Identifier = info.Identifier;
            // Checked before UpdateTableModel overwrites the display text, so the resize below can
            // react to the change.
            bool displayTextChanged = table.DisplayText != info.DisplayText;
            UpdateTableModel(table, info);

            // The field count before the rebuild; a table that is new to the diagram counts as
            // having no fields.
            int fieldCount = table.Children[0].Children.Count;
            if (table.Parent == null)
            {
                AddChild(diagram.ModelService.RootModel, table);
                fieldCount = 0;
            }

            BuildFields(table, info, strongModels);

            // A table that had at most seven fields and gained some is resized to fit; otherwise
            // only a changed display text sets a new maximum size. Example: 5 fields growing to 6
            // resizes, while 10 growing to 12 keeps its size unless the text changed.
            if (fieldCount <= 7 && fieldCount < table.Children[0].Children.Count)
                ((SimpleTableController)diagram.ControllerService.GetControllerForModel(table)).AdjustSize(false);
            else if (displayTextChanged)
                ((SimpleTableController)diagram.ControllerService.GetControllerForModel(table)).AdjustMaxSize();

            strongModels.Add(table);
        }

        /// <summary>
        /// Finds a table model by identifier, but only one of the exact type the current builder
        /// creates, so select and DML table models with the same identifier are kept apart. A
        /// throwaway model is made on each call just to get that type.
        /// </summary>
        private SimpleTableModel FindTableModel(string identifier)
        {
            SimpleTableModel prototype = Builder.CreateTableModel();
            foreach (SimpleTableModel table in GetTableModels())
            {
                if (table.Identifier == identifier && table.GetType() == prototype.GetType())
                    return table;
            }
            return null;
        }

        /// <summary>
        /// Brings a link's join type and ends into line. A change of join type clears the shape's
        /// hint text, and different ends reconnect the existing link through a LinkCommand instead
        /// of replacing it.
        /// </summary>
        private void UpdateLink(JoinLinkModel link, JoinType joinType, Expression condition, ILinkableModel outModel, ILinkableModel inModel)
        {
            if (link.JoinType != joinType)
            {
                Controller controller = diagram.ControllerService.GetControllerForModel(link);
                if (controller != null)
                    controller.Shape.HintText = null;
                link.JoinType = joinType;
            }

            if (link.OutModel != outModel || link.InModel != inModel)
            {
                LinkCommand command = new LinkCommand(LinkCommandType.Reconnect, link, outModel, (Port)null, inModel, (Port)null);
                diagram.ControllerService.GetControllerForModel(link).Execute(command);
            }
        }

        /// <summary>
        /// Adds a field to the output list. Stored select text is tried first, and its success ends
        /// the method. If it fails, the field is added as table.column with any aggregate, for
        /// example SUM around t.amount, but the result stays false because the first attempt
        /// failed.
        /// </summary>
        private bool RestoreSelected(SelectFieldModel field)
        {
            Action<string> action;
            bool result = true;
            if (!string.IsNullOrEmpty(field.MetaSelect))
            {
                action = new Action<string>(ActionType.AddSelectListItem, null, field.MetaSelect, string.Empty, QueryBuilder);
                if (action.Do(QueryBuilder.UndoManager) == 0)
                    return true;
                result = false;
            }

            string text = GetFieldText(field);
            if (!string.IsNullOrEmpty(field.Aggregate))
                text = string.Format("{0}({1})", field.Aggregate, text);

            action = new Action<string>(ActionType.AddSelectListItem, null, text, string.Empty, QueryBuilder);
            result &= action.Do(QueryBuilder.UndoManager) == 0;
            return result;
        }

        /// <summary>
        /// Adds the field to GROUP BY as table-qualified text; success is a return value of 0.
        /// </summary>
        private bool RestoreGrouped(SelectFieldModel field)
        {
            return new Action<string>(ActionType.AddGroupByItem, null, GetFieldText(field), string.Empty, QueryBuilder)
                .Do(QueryBuilder.UndoManager) == 0;
        }

        /// <summary>
        /// Builds a reference to the field's source column, with the table's FROM item as parent,
        /// and sets the field's saved sort direction on it.
        /// </summary>
        private bool RestoreOrder(SelectFieldModel field)
        {
            object source = GetSourceObject(field);
            Expression reference = new Expression();
            reference.Reference = source;
            reference.ParentExpression = QueryBuilder.CurrentSelectStatement.FromList.GetByAlias(((SelectTableModel)field.Parent.Parent).Identifier);
            return new Action<OrderType>(ActionType.SetOrderType, reference, field.SortType, string.Empty, QueryBuilder)
                .Do(QueryBuilder.UndoManager) == 0;
        }

        /// <summary>
        /// Builds table-qualified text for a field through the root statement's name converter. The
        /// column is * for the asterisk field; otherwise it and the table identifier are quoted
        /// only when needed, with case kept.
        /// </summary>
        private string GetFieldText(SelectFieldModel field)
        {
            SimpleTableModel table = field.Parent.Parent as SimpleTableModel;
            string column = field.IsAsterisk
                ? "*"
                : QueryBuilder.RootStatement.NameConverter.Validate(field.Name, ValidateOptions.QuoteIfNeeded | ValidateOptions.KeepCase);
            return QueryBuilder.RootStatement.NameConverter.Build(new string[]
            {
                QueryBuilder.RootStatement.NameConverter.Validate(table.Identifier, ValidateOptions.QuoteIfNeeded | ValidateOptions.KeepCase),
                column
            });
        }

        /// <summary>
        /// Resolves a join operand to the field model of the column it names and returns that
        /// column's position in the join group. An expression with one element is unwrapped first.
        /// Anything that is not a resolvable column gives -1 and leaves field unchanged.
        /// </summary>
        private int FindOperandField(IList<JoinItem> group, Expression operand, ref ILinkableModel field)
        {
            Guard.ArgumentNotNull(operand, "operand");
            if (operand.ExpressionType == ExpressionType.Expression)
            {
                IExpressionCollection collection = operand as IExpressionCollection;
                if (collection != null && ((ICollection)collection).Count == 1)
                    operand = collection[0] as Expression;
            }

            if (operand.ExpressionType == ExpressionType.Column)
            {
                FromListItem from = CurrentSelect.FindFromListItem(operand);
                // A column whose FROM item or table model cannot be found makes the guards throw
                // instead of returning -1.
                Guard.ArgumentNotNull(from, "from");
                SelectTableModel table = (SelectTableModel)FindTableModel(from.GetIdentifier(IdentifierOptions.Alias));
                Guard.ArgumentNotNull(table, "table");
                foreach (SelectFieldModel candidate in table.FieldsModel.Children)
                {
                    if (candidate.Name == operand.GetIdentifier(IdentifierOptions.None))
                    {
                        field = candidate;
                        return GetJoinPosition(from, group);
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Creates a link for one join condition, or for the whole join when condition is null.
        /// Two-operand conditions connect field to field; other conditions connect the two tables.
        /// </summary>
        private void AddLink(Expression condition, SelectTableModel left, SelectTableModel right, JoinItem join, ICollection<JoinLinkModel> builtLinks)
        {
            ILinkableModel outModel = left;
            ILinkableModel inModel = right;
            MultiOperation operation = condition as MultiOperation;
            if (operation != null && operation.Count == 2)
                ResolveLinkEnds(join, operation, ref outModel, ref inModel);

            JoinLinkModel link = new JoinLinkModel(outModel, inModel, this);
            UpdateLink(link, join.JoinType, condition, outModel, inModel);
            builtLinks.Add(link);
        }

        /// <summary>
        /// A join drawn as one link gets a single link with no specific condition; any other join
        /// gets one link for each of its conditions.
        /// </summary>
        private void AddJoinLinks(JoinItem join, ICollection<JoinLinkModel> builtLinks)
        {
            SelectTableModel left = (SelectTableModel)FindTableModel(join.LeftJoinItem.GetIdentifier(IdentifierOptions.Alias));
            SelectTableModel right = (SelectTableModel)FindTableModel(join.RightJoinItem.GetIdentifier(IdentifierOptions.Alias));
            if (HasSingleLink(join))
            {
                AddLink(null, left, right, join, builtLinks);
                return;
            }

            foreach (Expression condition in join.Conditions)
                AddLink(condition, left, right, join, builtLinks);
        }

        /// <summary>
        /// A condition counts as complex when it negates a condition group, when it is a group with
        /// more than one item whose first operator is not And, or when any member of a group is
        /// complex. Example: a AND (b OR c) is complex because of the nested OR group, while a AND
        /// b with plain comparisons is not.
        /// </summary>
        private bool IsComplexCondition(Expression condition)
        {
            if (condition == null)
                return false;

            UnaryOperation unary = condition as UnaryOperation;
            if (unary != null && StatementManipulations.IsConditionGroup(unary.Operand))
                return true;

            if (StatementManipulations.IsConditionGroup(condition))
            {
                MultiOperation group = condition as MultiOperation;
                if (group.Operators[0] != "And" && group.Count > 1)
                    return true;

                foreach (Expression item in group)
                {
                    if (IsComplexCondition(item))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Splits an object moniker using the dialect's identifier quotes. The third part is the
        /// connection name; the first and second parts are the database and object name that
        /// AddObjects uses. Null is returned when there is no root statement.
        /// </summary>
        private string GetConnectionName(string moniker)
        {
            if (QueryBuilder.RootStatement == null)
                return null;

            ISchemaObjectNameConverter converter = QueryBuilder.RootStatement.NameConverter;
            string[] parts = DocumentUtils.SplitMoniker(moniker, converter.IdentQuoteBegin, converter.IdentQuoteEnd);
            return parts[2];
        }

        /// <summary>
        /// After an alias rename, the table models whose identifier no longer resolves in the FROM
        /// list take the new alias as hint and the item's display text. The hint is prefixed with
        /// the item's identifier and " as " when the item has a reference.
        /// </summary>
        private void UpdateTableHints(FromListItem item, string hint)
        {
            foreach (SelectTableModel table in GetTableModels())
            {
                if (CurrentSelect.FromList.GetByAlias(table.Identifier) == null)
                {
                    table.Hint = hint;
                    table.DisplayText = item.TableInfo.DisplayText;
                    if (item.Reference != null)
                        table.Hint = item.GetIdentifier(IdentifierOptions.None) + " as " + table.Hint;
                }
            }
        }

        /// <summary>
        /// Rebuilds the diagram after a statement change, with updates, drawing and selection
        /// changes held back until the rebuild and layout are done. The finally block releases them
        /// even if the rebuild throws.
        /// </summary>
        private void OnStatementChanged(object sender, StatementChangedEventArgs e)
        {
            BeginUpdate();
            diagram.ViewService.DrawService.BeginUpdate();
            BeginSelectionUpdate();
            try
            {
                bool joinChanged = false;
                Action<string> stringAction = e.Action as Action<string>;
                // An alias rename updates the affected table hints before the rebuild.
                if (stringAction != null && stringAction.ActionType == ActionType.SetTableAlias)
                    UpdateTableHints(stringAction.Target as FromListItem, stringAction.Value);

                Action<Expression> expressionAction = e.Action as Action<Expression>;
                // A join condition edit is passed on to SyncLinks so that it can reuse the edited
                // link.
                if (expressionAction != null && expressionAction.ActionType == ActionType.SetJoinCondition)
                    joinChanged = true;

                // Only tables created by this rebuild should be laid out, so the list starts
                // empty. A change raised by the query builder control itself sets the building
                // flag.
                newTables.Clear();
                BuildDiagram(CurrentStatement, sender is QueryBuilderControl, joinChanged);
                LayoutNewTables();
            }
            finally
            {
                EndSelectionUpdate();
                EndUpdate();
                diagram.ViewService.DrawService.EndUpdate();
            }
        }

        private void OnWatermarkLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The watermark's link brings up the database explorer tool window if one exists.
            IToolWindow window = ServiceManager.Windows.FindToolWindow(Devart.SytaTor.ToolWindows.Explorer);
            if (window != null)
                ((IWindow)window).Activate();
        }

        internal void Copy()
        {
            CopyAction action = (CopyAction)diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(CopyAction));
            action.Execute();
        }

        /// <summary>
        /// Pastes at a screen point, or at the default place when the point is empty. Diagram
        /// content goes through the diagram's paste action; otherwise database object ids on the
        /// clipboard are added to the query.
        /// </summary>
        internal void Paste(Point location)
        {
            PasteAction action = (PasteAction)diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(PasteAction));
            if (action.Enabled)
            {
                if (location.IsEmpty)
                {
                    action.Execute();
                    return;
                }
                action.Execute(diagram.ViewService.ViewUtils.ScreenToWorldPoint(location));
                return;
            }

            IList<string> monikers = null;
            string moniker = null;
            IDataObject data = MiscUtils.GetDataFromClipboard();
            if (data != null)
            {
                if (data.GetDataPresent("CF_DATA_OBJECT_IDS"))
                    monikers = data.GetData("CF_DATA_OBJECT_IDS") as IList<string>;
                else if (data.GetDataPresent("CF_DATA_OBJECT_ID"))
                    moniker = data.GetData("CF_DATA_OBJECT_ID") as string;
            }

            if (monikers != null)
            {
                // Several ids are added together and the location is not used.
                AddObjects(monikers, false);
                return;
            }

            if (!string.IsNullOrEmpty(moniker))
            {
                // A single id gets a table model placed at the drop point first, which BuildTable
                // takes as pendingTable when the table appears.
                pendingTable = Builder.CreateTableModel();
                pendingTable.Location = diagram.ViewService.ViewUtils.ScreenToWorldPoint(location);
                AddObject(moniker, false);
            }
        }

        /// <summary>
        /// Fetches metadata for all monikers and then adds each one as a table. Consecutive
        /// monikers with the same database are described in one batch; example: db1.a, db1.b, db2.c
        /// describe {a, b} for db1 and then {c} for db2. It returns false as soon as an addition is
        /// cancelled, and the remaining monikers are not added.
        /// </summary>
        internal bool AddObjects(IList<string> dbObjectMonikers, bool deferred)
        {
            ISchemaObjectNameConverter converter = QueryBuilder.RootStatement.NameConverter;
            IDbObjectDescriber describer = IocContainerExtentions.Resolve<IDbObjectDescriber>(
                ServiceManager.GetContainer(QueryBuilder.ConnectionSupport.Provider), new object[0]);
            describer.ForceRefresh = false;
            describer.ConnectionSupport = QueryBuilder.ConnectionSupport;
            describer.DatabaseName = QueryBuilder.ConnectionSupport.Database;

            List<IDbObject> objects = new List<IDbObject>();
            string database = null;
            for (int i = 0; i < dbObjectMonikers.Count; i++)
            {
                string[] parts = DocumentUtils.SplitMoniker(dbObjectMonikers[i], converter.IdentQuoteBegin, converter.IdentQuoteEnd);
                if (database != parts[0])
                {
                    if (objects.Count > 0)
                    {
                        DescribeObjects(describer, objects.ToArray(),
                            QueryBuilder.RootStatement.Analyzer.StatementSupport.GetGroupsToDescribe(database), database);
                        objects.Clear();
                    }
                    database = parts[0];
                }
                objects.Add(QueryBuilder.ConnectionSupport.CreateObjectByType(parts[1], true, false, true, null, new string[] { database }));
            }
            // The last batch is described after the loop, because the loop describes a batch only
            // when the database changes.
            DescribeObjects(describer, objects.ToArray(),
                QueryBuilder.RootStatement.Analyzer.StatementSupport.GetGroupsToDescribe(database), database);

            foreach (string moniker in dbObjectMonikers)
            {
                if (AddObject(moniker, deferred) == null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the actions that add one object as a table, switching connection first when the
        /// query is still empty. Deferred calls return the actions without running them. A
        /// cancelled target table prompt returns null.
        /// </summary>
        internal IList<ISelectStatementUndoUnit> AddObject(string moniker, bool deferred)
        {
            ISchemaObjectNameConverter converter = QueryBuilder.RootStatement.NameConverter;
            string[] parts = DocumentUtils.SplitMoniker(moniker, converter.IdentQuoteBegin, converter.IdentQuoteEnd);
            SwitchConnection(parts[2]);

            List<ISelectStatementUndoUnit> actions = new List<ISelectStatementUndoUnit>(2);
            // May add a SetTargetTable action before AddTable, so the list holds up to two
            // actions.
            CheckInsertResults(actions);
            ISelectStatementUndoUnit addTable = new Action<string>(ActionType.AddTable, null, parts[1], string.Empty, QueryBuilder);
            actions.Add(addTable);
            if (deferred)
                return actions;

            try
            {
                QueryBuilder.ExecuteActions(actions);
            }
            catch (OperationCanceledException)
            {
                return null;
            }
            return actions;
        }

        internal void Cut()
        {
            CutAction action = (CutAction)diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(CutAction));
            action.Execute();
        }

        /// <summary>
        /// For an empty INSERT ... SELECT design, asks the user for the target table, with the
        /// script's current database filled in first. Cancelling throws OperationCanceledException,
        /// which AddObject catches; confirming without a table adds no action.
        /// </summary>
        private void CheckInsertResults(List<ISelectStatementUndoUnit> actions)
        {
            if (QueryBuilder.IsEmpty && QueryBuilder.StatementType == DesignStatementType.InsertResults)
            {
                using (TableDestinationForm form = new TableDestinationForm(QueryBuilderSR.ChooseTable, QueryBuilder.ConnectionSupport, true))
                {
                    if (!string.IsNullOrEmpty(QueryBuilder.RootStatement.Analyzer.ScriptState.Database))
                        ((IBindablePropertyProvider<DestinationProperty>)form.IDestination).SetProperty(
                            DestinationProperty.Database, QueryBuilder.RootStatement.Analyzer.ScriptState.Database);

                    if (form.ShowDialog() != DialogResult.OK)
                        throw new OperationCanceledException();

                    IDbTable table = (IDbTable)((IBindablePropertyProvider<DestinationProperty>)form.IDestination).GetProperty(DestinationProperty.Table);
                    if (table != null)
                        actions.Add(new Action<string>(ActionType.SetTargetTable, CurrentStatement, table.FullName, string.Empty, QueryBuilder));
                }
            }
        }

        /// <summary>
        /// Runs the describer on the objects. Metadata groups not in the list are cancelled, and a
        /// null list lets every group through. The handler is removed in finally so handlers do not
        /// pile up when the describer is reused for the next batch.
        /// </summary>
        private static void DescribeObjects(IDbObjectDescriber describer, IDbObject[] objects, List<string> groups, string groupName)
        {
            EventHandler<GroupDescribingEventArgs> handler =
                (sender, e) => e.Cancel = groups != null && !groups.Contains(e.GroupName);
            describer.Criteria = objects;
            describer.GroupDescribing += handler;
            describer.GroupName = groupName;
            try
            {
                ((IAsyncOperation)describer).Invoke();
            }
            finally
            {
                describer.GroupDescribing -= handler;
            }
        }

        /// <summary>
        /// Moves an empty query to the named connection when the document's current connection
        /// differs. An unknown name leaves the connection as it is.
        /// </summary>
        private void SwitchConnection(string connectionName)
        {
            if (QueryBuilder.IsEmpty && QueryBuilder.Document != null &&
                ((IContainerObject)QueryBuilder.ConnectionSupport).Name != connectionName)
            {
                IDataConnection connection = null;
                foreach (IDataConnection item in (IEnumerable)ServiceManager.GetService<IDataConnectionService>())
                {
                    if (item.Name == connectionName)
                    {
                        connection = item;
                        break;
                    }
                }
                if (connection != null)
                    ((IConnectable)QueryBuilder.Document).ConnectionSupport = connection.ConnectionSupport;
            }
        }

        /// <summary>
        /// Shows the context menu for the selection. The target controller climbs to the nearest
        /// selectable ancestor. The root, or no selection, sends the root model plus the click
        /// position; other selections send each model's source object, or the model itself when
        /// there is none.
        /// </summary>
        private void OnDiagramPopup(object sender, DiagramPopupMenuEventArgs e)
        {
            ControllerService service = diagram.ControllerService;
            Point location = host.PointToScreen(e.Position);
            Controller controller = service.SelectionService.PrimarySelection ?? service.RootController;
            while (!controller.CanSelect() && controller.Parent != null)
                controller = controller.Parent;

            IModel[] selection = service.SelectionService.ModelSelections;
            object[] items;
            if (controller == service.RootController || selection == null)
                items = new object[] { diagram.ModelService.RootModel, e.Position };
            else
            {
                items = new object[selection.Length];
                for (int i = 0; i < selection.Length; i++)
                {
                    items[i] = GetSourceObject(selection[i]);
                    if (items[i] == null)
                        items[i] = selection[i];
                }
            }

            ((IPopupService)ServiceManager.CommandBars).ShowPopup(location, items, this);
        }

        /// <summary>
        /// Puts a table name in the join command text. Exactly one selected link gives its left or
        /// right table. A second link resets the table to null, so the generic placeholder is used.
        /// </summary>
        private void UpdateJoinCommandText(ICommand command)
        {
            IModel[] selection = diagram.ControllerService.SelectionService.ModelSelections;
            SelectTableModel table = null;
            if (selection != null && selection.Length > 0)
            {
                for (int i = 0; i < selection.Length; i++)
                {
                    JoinLinkModel link = selection[i] as JoinLinkModel;
                    if (link != null)
                    {
                        if (table != null)
                        {
                            table = null;
                            break;
                        }
                        if (command.Name == "LeftJoin")
                            table = link.LeftTable;
                        else if (command.Name == "RightJoin")
                            table = link.RightTable;
                    }
                }
            }

            string tableName = table != null
                ? table.Identifier
                : command.Name == "LeftJoin" ? QueryBuilderSR.TableInBracketsLeft : QueryBuilderSR.TableInBracketsRight;
            command.Text = command.ToolTip = string.Format(CultureInfo.CurrentCulture, QueryBuilderSR.SelectAllRows, tableName);
        }

        /// <summary>
        /// Own commands go to the host view, with join commands also getting their text. Design
        /// type commands go to the query builder, and the rest go to the base provider. ownCommands
        /// has to be filled by Initialize first.
        /// </summary>
        public override CommandStatus UpdateCommand(ICommand command, object target)
        {
            if (ownCommands.Contains(command.Name))
            {
                CommandStatus status = host.UpdateCommand(command, target);
                if (command.Name == "LeftJoin" || command.Name == "RightJoin")
                    UpdateJoinCommandText(command);
                return status;
            }
            if (command.Name.StartsWith("DesignType", StringComparison.Ordinal))
                return QueryBuilder.UpdateCommand(command, target);
            return base.UpdateCommand(command, target);
        }

        public override CommandStatus InvokeCommand(ICommand command, object target)
        {
            if (ownCommands.Contains(command.Name))
                return host.InvokeCommand(command, target);
            if (command.Name.StartsWith("DesignType", StringComparison.Ordinal))
                return QueryBuilder.InvokeCommand(command, target);
            return base.InvokeCommand(command, target);
        }

        /// <summary>
        /// Database objects count when their type is one the query builder supports; any other
        /// object counts only if it is a select statement.
        /// </summary>
        private bool IsSupportedObject(object item)
        {
            IDbObject dbObject = item as IDbObject;
            if (dbObject == null)
                return item is SelectStatement;
            return Array.FindIndex(QueryBuilder.GetSupportedObjectTypes(), objectType => objectType == dbObject.ObjectType) >= 0;
        }

        /// <summary>
        /// Checks a command against the items it targets. A given command object is always valid. A
        /// target that is not a list is treated as a one-item list, and Point entries from the
        /// popup are skipped.
        /// </summary>
        protected override bool IsCommandInfoValid(CommandInfo info, object target, ICommand command)
        {
            if (command != null)
                return true;

            IList items = target as IList;
            if (items == null)
                items = new object[] { target };

            bool valid = true;
            int subQueryCount = 0;
            // The subquery count is taken first, because the subquery commands have to reject a
            // target with more than one subquery.
            foreach (object item in items)
            {
                if (item is SelectStatement ||
                    item is SimpleTableModel && (item as SimpleTableModel).TableType == TableSourceType.Subquery)
                    subQueryCount++;
            }

            foreach (object item in items)
            {
                if (item is Point)
                    continue;

                bool isSelect = item is SelectStatement;
                bool isSupported = IsSupportedObject(item);
                bool isColumn = item is IDbColumn || item is SelectListItem;
                IFieldModel field = item as IFieldModel;
                SimpleTableModel table = item as SimpleTableModel;
                string name = info.Command.Name;

                // Some rules AND their result into valid, so any failing item makes the command
                // invalid. Others assign it, so the last item checked decides.
                if (name == "BringToFront" || name == "SendToBack")
                    valid = isSupported || table != null;
                else if (name == "SelectAllColumns" || name == "UnselectAllColumns")
                    valid &= isSupported || table != null;
                else if (name == "WrapToSubQuery")
                    valid &= CanWrapToSubQuery;
                else if (name == "EditSubQuery" || name == "ExecuteSubQuery")
                {
                    // Executing a subquery of an INSERT ... SELECT design is not offered for
                    // database objects.
                    if (name == "ExecuteSubQuery" && QueryBuilder.CurrentStatementType == DesignStatementType.InsertResults)
                        valid &= !(item is IDbObject);
                    if (valid)
                    {
                        if (subQueryCount > 1)
                            valid = false;
                        else
                        {
                            bool isSubQuery = isSelect || table != null && table.TableType == TableSourceType.Subquery;
                            if (!isSubQuery)
                                valid = false;
                        }
                    }
                }
                else if (name == "WrapToInsert")
                    valid &= CanWrapToInsert;
                else if (name == "SortAsc" || name == "SortDesc")
                    valid &= isColumn;
                else if (name == "AddToOutput")
                    valid &= isColumn || field != null;
                else if (name == "LeftJoin" || name == "RightJoin")
                    valid &= item is JoinLinkModel;
                else if (name == "Execute" || name == "GroupBy" || name == "ShowTabbedEditor" ||
                         name == "ExecuteCurrent" || name == "CreateSubquery")
                    valid &= item is RootModel;
                else if (name == "LayoutDiagram")
                    valid = !isColumn && !(item is JoinLinkModel);
                else if (name == "ShowProperties")
                    valid = field == null || !(field.Name == DbStringsRes.AllColumns) || items.Count == 1;
                else if (name == "SyncDocOutline")
                    valid = items.Count == 1 || items.Count == 2 && items[0] is RootModel && items[1] is Point;
            }
            return valid;
        }

        /// <summary>
        /// Fills ownCommands and registers each command with its group and an ordering number for
        /// menus and toolbars. The design type popup and WrapToInsert are registered only when the
        /// language service supports DML expressions.
        /// </summary>
        protected override void Initialize(string name, string category)
        {
            base.Initialize(name, category);

            ownCommands = new List<string>(new string[]
            {
                "ShowProperties", "SyncDocOutline", "LayoutDiagram", "RemoveFromDiagram", "SelectAllColumns",
                "UnselectAllColumns", "BringToFront", "SendToBack", "AlignToGrid", "SortAsc", "SortDesc",
                "AddToOutput", "LeftJoin", "RightJoin", "Execute", "ExecuteCurrent", "GroupBy", "ShowTabbedEditor",
                "RemoveFilter", "ShowOptions", "CreateSubquery", "EditSubQuery", "ExecuteSubQuery", "WrapToSubQuery",
                "WrapToInsert"
            });

            base.RegisterCommandInfo("ShowProperties", "Standard", 5020, CommandBarControlType.Button);
            base.RegisterCommandInfo("ExportToImage", "Diagram", 5015, CommandBarControlType.Button);
            base.RegisterCommandInfo("LayoutDiagram", "Diagram", 220, CommandBarControlType.Button);
            base.RegisterCommandInfo("RemoveFromDiagram", "Diagram", 5010, CommandBarControlType.Button);
            base.RegisterCommandInfo("ShowOptions", "QueryBuilder", 5110, CommandBarControlType.Button);
            base.RegisterCommandInfo("SyncDocOutline", "Standard", 5019, CommandBarControlType.Button);
            base.RegisterCommandInfo("SelectAllColumns", "QueryBuilder", 410, CommandBarControlType.Button);
            base.RegisterCommandInfo("UnselectAllColumns", "QueryBuilder", 420, CommandBarControlType.Button);
            base.RegisterCommandInfo("BringToFront", "Diagram", 200, CommandBarControlType.Button);
            base.RegisterCommandInfo("SendToBack", "Diagram", 210, CommandBarControlType.Button);
            base.RegisterCommandInfo("AlignToGrid", "Diagram", 310, CommandBarControlType.Button);

            if (QueryBuilder.LanguageService != null &&
                ((Devart.SytaTor.LanguageService.LanguageServiceBase)QueryBuilder.LanguageService).SupportsDmlExpressions)
            {
                base.RegisterCommandInfo("DesignType", "QueryBuilder", 105, CommandBarControlType.Popup);
                base.RegisterCommandInfo("DesignTypeSelect", "QueryBuilder", "DesignType", "QueryBuilder", 10, CommandBarControlType.Button);
                base.RegisterCommandInfo("DesignTypeInsertResults", "QueryBuilder", "DesignType", "QueryBuilder", 20, CommandBarControlType.Button);
                base.RegisterCommandInfo("DesignTypeInsertValues", "QueryBuilder", "DesignType", "QueryBuilder", 30, CommandBarControlType.Button);
                base.RegisterCommandInfo("DesignTypeUpdate", "QueryBuilder", "DesignType", "QueryBuilder", 40, CommandBarControlType.Button);
                base.RegisterCommandInfo("DesignTypeDelete", "QueryBuilder", "DesignType", "QueryBuilder", 50, CommandBarControlType.Button);
            }

            base.RegisterCommandInfo("EditSubQuery", "QueryBuilder", 110, CommandBarControlType.Button);
            base.RegisterCommandInfo("ExecuteSubQuery", "QueryBuilder", 115, CommandBarControlType.Button);
            base.RegisterCommandInfo("WrapToSubQuery", "QueryBuilder", 430, CommandBarControlType.Button);

            if (QueryBuilder.LanguageService != null &&
                ((Devart.SytaTor.LanguageService.LanguageServiceBase)QueryBuilder.LanguageService).SupportsDmlExpressions)
                base.RegisterCommandInfo("WrapToInsert", "QueryBuilder", 440, CommandBarControlType.Button);

            base.RegisterCommandInfo("SortAsc", "QueryBuilder", 110, CommandBarControlType.Button);
            base.RegisterCommandInfo("SortDesc", "QueryBuilder", 120, CommandBarControlType.Button);
            base.RegisterCommandInfo("AddToOutput", "QueryBuilder", 130, CommandBarControlType.Button);
            base.RegisterCommandInfo("RemoveFilter", "QueryBuilder", 140, CommandBarControlType.Button);
            base.RegisterCommandInfo("LeftJoin", "QueryBuilder", 310, CommandBarControlType.Button);
            base.RegisterCommandInfo("RightJoin", "QueryBuilder", 320, CommandBarControlType.Button);
            base.RegisterCommandInfo("Execute", "Document", 110, CommandBarControlType.Button);
            base.RegisterCommandInfo("ExecuteCurrent", "Document", 110, CommandBarControlType.Button);
            base.RegisterCommandInfo("ExecuteSubQuery", "QueryBuilder", 115, CommandBarControlType.Button);
            base.RegisterCommandInfo("GroupBy", "QueryBuilder", 120, CommandBarControlType.Button);
            base.RegisterCommandInfo("ShowTabbedEditor", "QueryBuilder", 130, CommandBarControlType.Button);
            base.RegisterCommandInfo("CreateSubquery", "QueryBuilder", 140, CommandBarControlType.Button);
            base.RegisterCommandInfo("Cut", "Standard", 4960, CommandBarControlType.Button);
            base.RegisterCommandInfo("Copy", "Standard", 4970, CommandBarControlType.Button);
            base.RegisterCommandInfo("Paste", "Standard", 4980, CommandBarControlType.Button);
        }

        /// <summary>
        /// Walks up from the focused controller to the first one that has a model; null when
        /// nothing is focused.
        /// </summary>
        internal IModel GetFocusedModel()
        {
            Controller controller = diagram.ControllerService.SelectionService.FocusedController;
            while (controller != null && controller.Model == null)
                controller = controller.Parent;

            if (controller == null)
                return null;
            return controller.Model;
        }

        /// <summary>
        /// Creating DiagramCommandHandlers is enough to hook up the diagram's command handlers; the
        /// instance is not kept. Selection and edit commands are registered on the host view, the
        /// clipboard commands on this provider, and SyncDocOutline on both.
        /// </summary>
        private void RegisterHandlers()
        {
            new DiagramCommandHandlers(diagram, host, this);

            ICommandTarget target = host;
            target.RegisterCommandHandlers("SelectAll", "Standard", OnSelectAll, OnUpdateSelectAll);
            target.RegisterCommandHandlers("SortAsc", "QueryBuilder", OnSortAsc, OnUpdateSort);
            target.RegisterCommandHandlers("SortDesc", "QueryBuilder", OnSortDesc, OnUpdateSort);
            target.RegisterCommandHandlers("AddToOutput", "QueryBuilder", OnAddToOutput, OnUpdateAddToOutput);
            target.RegisterCommandHandlers("LeftJoin", "QueryBuilder", OnLeftJoin, OnUpdateLeftJoin);
            target.RegisterCommandHandlers("RightJoin", "QueryBuilder", OnRightJoin, OnUpdateRightJoin);
            target.RegisterCommandHandlers("SelectAllColumns", "QueryBuilder", OnSelectAllColumns, OnUpdateSelectAllColumns);
            target.RegisterCommandHandlers("UnselectAllColumns", "QueryBuilder", OnUnselectAllColumns, OnUpdateUnselectAllColumns);
            target.RegisterCommandHandlers("RemoveFromDiagram", "Diagram", OnDelete, OnUpdateDelete);
            target.RegisterCommandHandlers("Delete", "Standard", OnDelete, OnUpdateDelete);
            target.RegisterCommandHandlers("ParentQuery", "QueryBuilder", OnParentQuery, OnUpdateParentQuery);
            target.RegisterCommandHandlers("EditSubQuery", "QueryBuilder", OnEditSubQuery, null);
            target.RegisterCommandHandlers("ExecuteSubQuery", "QueryBuilder", OnExecuteSubQuery, null);
            target.RegisterCommandHandlers("RemoveFilter", "QueryBuilder", OnRemoveFilter, OnUpdateRemoveFilter);
            target.RegisterCommandHandlers("ShowOptions", "QueryBuilder", OnShowOptions, null);
            target.RegisterCommandHandlers("ShowProperties", "Standard", OnShowProperties, OnUpdateShowProperties);
            target.RegisterCommandHandlers("SyncDocOutline", "Standard", OnSyncDocOutline, OnUpdateSyncDocOutline);

            base.RegisterCommandHandlers("Cut", "Standard", OnCut, OnUpdateCut);
            base.RegisterCommandHandlers("Copy", "Standard", OnCopy, OnUpdateCopy);
            base.RegisterCommandHandlers("Paste", "Standard", OnPaste, OnUpdatePaste);
            base.RegisterCommandHandlers("SyncDocOutline", "Standard", OnSyncDocOutline, OnUpdateSyncDocOutline);
        }

        /// <summary>
        /// True when every selected field has the given sort type. The scan stops at the first
        /// model that is not a field and treats the rest as matching. Callers check for a non-null
        /// selection first.
        /// </summary>
        private bool AllSorted(OrderType orderType)
        {
            IModel[] selection = diagram.ControllerService.SelectionService.ModelSelections;
            bool result = true;
            foreach (IModel model in selection)
            {
                SelectFieldModel field = model as SelectFieldModel;
                if (field == null)
                    break;
                if (field.SortType != orderType)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// True when each selected link is already of the join type, up to the first model that is
        /// not a link. A null selection gives false.
        /// </summary>
        private bool AllJoinsOfType(JoinType joinType)
        {
            IModel[] selection = diagram.ControllerService.SelectionService.ModelSelections;
            if (selection == null)
                return false;

            bool result = true;
            foreach (IModel model in selection)
            {
                JoinLinkModel link = model as JoinLinkModel;
                if (link == null)
                    break;
                if (!JoinTypeHelper.IsJoinType(link.JoinType, joinType))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// A join type can be set when the links are not all of that type already and each selected
        /// link's current join type takes some condition.
        /// </summary>
        private bool CanSetJoinType(JoinType joinType)
        {
            if (AllJoinsOfType(joinType))
                return false;

            IModel[] selection = diagram.ControllerService.SelectionService.ModelSelections;
            if (selection == null)
                return false;

            bool result = true;
            foreach (IModel model in selection)
            {
                JoinLinkModel link = model as JoinLinkModel;
                if (link == null)
                    break;
                if (CurrentStatement.Analyzer.StatementSupport.GetJoinCondition(link.JoinType) == JoinCondition.None)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Compares the selected state of every field but the first in each selected table, since
        /// index 0 holds the special field when the builder creates one. The scan stops at the
        /// first model that is not a table.
        /// </summary>
        private bool AllFieldsSelected(bool selected)
        {
            IModel[] selection = diagram.ControllerService.SelectionService.ModelSelections;
            foreach (IModel model in selection)
            {
                SimpleTableModel table = model as SimpleTableModel;
                if (table == null)
                    break;
                for (int i = 1; i < table.Children[0].Children.Count; i++)
                {
                    if ((table.Children[0].Children[i] as IFieldModel).Selected != selected)
                        return false;
                }
            }
            return true;
        }

        private void OnFocusChanged(object sender, EventArgs e)
        {
            QueryBuilder.RefreshSelection();
        }

        private void OnShowOptions(ICommand command, ref CommandStatus status, object parameter)
        {
            ServiceManager.Options.EditOptions("QueryBuilder\\General");
        }

        private void OnSelectAll(ICommand command, ref CommandStatus status, object parameter)
        {
            // When a text box has focus, Select All is left unhandled so the text box selects its
            // own text.
            Control focused = Control.FromHandle(Devart.Common.UnsafeNativeMethods.GetFocus());
            if (focused is TextBoxBase)
            {
                status = CommandStatus.Unhandled;
                return;
            }

            DiagramAction action = diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SelectAllAction));
            action.Execute();
            status = CommandStatus.Handled;
        }

        private void OnUpdateSelectAll(ICommand command, ref CommandStatus status, object parameter)
        {
            command.Visible = true;
            command.Enabled = true;
            status = CommandStatus.Handled;
        }

        private void OnUpdateSelectAllColumns(ICommand command, ref CommandStatus status, object parameter)
        {
            // Enabled only for a selection of tables outside INSERT ... VALUES designs, and only
            // while some field is not yet selected.
            command.Enabled = CurrentStatement != null && CurrentStatement.StatementType != DesignStatementType.InsertValues &&
                              SelectionKind == DiagramSelectionKind.Tables && !AllFieldsSelected(true);
            command.Visible = true;
        }

        /// <summary>
        /// Collects one select action for each unselected, non-special field of the selected tables
        /// and runs them all in one call. Each selected model is cast to a table, which the update
        /// handler guarantees by enabling the command only for table selections.
        /// </summary>
        private void OnSelectAllColumns(ICommand command, ref CommandStatus status, object parameter)
        {
            List<ISelectStatementUndoUnit> actions = new List<ISelectStatementUndoUnit>();
            foreach (IModel model in diagram.ControllerService.SelectionService.ModelSelections)
            {
                SimpleTableModel table = (SimpleTableModel)model;
                for (int i = 0; i < table.Children[0].Children.Count; i++)
                {
                    IFieldModel field = table.Children[0].Children[i] as IFieldModel;
                    if (!field.Selected && !field.IsSpecial)
                        actions.Add(Builder.CreateSelectFieldAction(field, true));
                }
            }
            QueryBuilder.ExecuteActions(actions);
        }

        private void OnUpdateUnselectAllColumns(ICommand command, ref CommandStatus status, object parameter)
        {
            // Enabled only for table selections, and only while some field is still selected.
            command.Enabled = CurrentStatement != null && CurrentStatement.StatementType != DesignStatementType.InsertValues &&
                              SelectionKind == DiagramSelectionKind.Tables && !AllFieldsSelected(false);
            command.Visible = true;
        }

        private void OnUnselectAllColumns(ICommand command, ref CommandStatus status, object parameter)
        {
            List<ISelectStatementUndoUnit> actions = new List<ISelectStatementUndoUnit>();
            foreach (IModel model in diagram.ControllerService.SelectionService.ModelSelections)
            {
                SimpleTableModel table = (SimpleTableModel)model;
                for (int i = 0; i < table.Children[0].Children.Count; i++)
                {
                    IFieldModel field = table.Children[0].Children[i] as IFieldModel;
                    if (field.Selected && !field.IsSpecial)
                        actions.Add(Builder.CreateSelectFieldAction(field, false));
                }
            }
            QueryBuilder.ExecuteActions(actions);
        }

        /// <summary>
        /// When the diagram does not have focus, the command is left unhandled so another view can
        /// take Delete. Fields cannot be deleted, so any selection with fields disables it, and
        /// RemoveFromDiagram is hidden whenever it is disabled.
        /// </summary>
        private void OnUpdateDelete(ICommand command, ref CommandStatus status, object parameter)
        {
            DiagramAction action = diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(DeleteAction));
            if (!((Control)diagram.ViewService.DrawService.DiagramControl).ContainsFocus)
                status = CommandStatus.Unhandled;

            command.Enabled = status == CommandStatus.Handled && action.Visible && action.Enabled &&
                              SelectionKind != DiagramSelectionKind.Fields &&
                              !(SelectionKind == DiagramSelectionKind.MixedWithFields);
            if (command.Name == "RemoveFromDiagram")
                command.Visible = command.Enabled;
        }

        private void OnDelete(ICommand command, ref CommandStatus status, object parameter)
        {
            DiagramAction action = diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(DeleteAction));
            action.Execute();
        }

        /// <summary>
        /// Enabled for exactly one selected link that can become, or already is, a right outer
        /// join; the check mark shows that it is one already.
        /// </summary>
        private void OnUpdateRightJoin(ICommand command, ref CommandStatus status, object parameter)
        {
            bool canSet = CanSetJoinType(JoinType.RightOuter);
            bool isSet = AllJoinsOfType(JoinType.RightOuter);
            UpdateJoinCommandText(command);
            IModel[] selection = diagram.ControllerService.SelectionService.ModelSelections;
            bool single = selection != null && selection.Length == 1;
            command.Enabled = single && SelectionKind == DiagramSelectionKind.Links && (canSet || isSet);
            command.Checked = command.Enabled && isSet;
        }

        /// <summary>
        /// A link without a condition gives an invalid join, so the user confirms first. A checked
        /// command removes the right outer type, an unchecked one sets it, and the dialect's
        /// supported joins are passed to the action.
        /// </summary>
        private void OnRightJoin(ICommand command, ref CommandStatus status, object parameter)
        {
            IList items = parameter as IList;
            JoinLinkModel link = items != null ? (JoinLinkModel)items[0] : null;
            if (link != null && link.Condition == null &&
                !ServiceManager.Messages.AskQuestion((IWin32Window)null, QueryBuilderSR.AskCreateInvalidJoin))
                return;

            SetJoinTypeAction action = (SetJoinTypeAction)diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SetJoinTypeAction));
            action.Set = !command.Checked;
            action.JoinType = JoinType.RightOuter;
            action.SupportedJoins = (((Devart.Shell.LanguageService.ILanguageService)QueryBuilder.LanguageService).SyntaxSchema
                as Devart.SytaTor.LanguageService.SqlSyntaxSchema).Joins as IList<JoinType>;
            action.Execute();
        }

        /// <summary>
        /// Same rules as the right join update, for left outer joins.
        /// </summary>
        private void OnUpdateLeftJoin(ICommand command, ref CommandStatus status, object parameter)
        {
            bool canSet = CanSetJoinType(JoinType.LeftOuter);
            bool isSet = AllJoinsOfType(JoinType.LeftOuter);
            UpdateJoinCommandText(command);
            IModel[] selection = diagram.ControllerService.SelectionService.ModelSelections;
            bool single = selection != null && selection.Length == 1;
            command.Enabled = single && SelectionKind == DiagramSelectionKind.Links && (canSet || isSet);
            command.Checked = command.Enabled && isSet;
        }

        /// <summary>
        /// Toggles left outer on the selected link after the same confirmation for a link without a
        /// condition, with the dialect's supported joins passed to the action.
        /// </summary>
        private void OnLeftJoin(ICommand command, ref CommandStatus status, object parameter)
        {
            IList items = parameter as IList;
            JoinLinkModel link = items != null ? (JoinLinkModel)items[0] : null;
            if (link != null && link.Condition == null &&
                !ServiceManager.Messages.AskQuestion((IWin32Window)null, QueryBuilderSR.AskCreateInvalidJoin))
                return;

            SetJoinTypeAction action = (SetJoinTypeAction)diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SetJoinTypeAction));
            action.Set = !command.Checked;
            action.JoinType = JoinType.LeftOuter;
            action.SupportedJoins = (((Devart.Shell.LanguageService.ILanguageService)QueryBuilder.LanguageService).SyntaxSchema
                as Devart.SytaTor.LanguageService.SqlSyntaxSchema).Joins as IList<JoinType>;
            action.Execute();
        }

        private void OnUpdateSort(ICommand command, ref CommandStatus status, object parameter)
        {
            // Sorting is hidden outside SELECT-style designs.
            if (CurrentStatement == null ||
                CurrentStatement.StatementType != DesignStatementType.Select &&
                CurrentStatement.StatementType != DesignStatementType.InsertResults)
            {
                command.Visible = false;
                return;
            }

            bool hasAsterisk = false;
            IModel[] selection = diagram.ControllerService.SelectionService.ModelSelections;
            if (selection != null)
            {
                for (int i = 0; i < selection.Length; i++)
                {
                    SelectFieldModel field = selection[i] as SelectFieldModel;
                    if (field != null && field.IsAsterisk)
                    {
                        hasAsterisk = true;
                        break;
                    }
                }
            }

            // Only field selections without the asterisk field can be sorted, and the check mark
            // shows that every selected field already has this direction.
            command.Enabled = SelectionKind == DiagramSelectionKind.Fields && !hasAsterisk;
            command.Checked = command.Enabled && AllSorted(command.Name == "SortAsc" ? OrderType.Asc : OrderType.Desc);
        }

        private void OnSortAsc(ICommand command, ref CommandStatus status, object parameter)
        {
            SortAscAction action = (SortAscAction)diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SortAscAction));
            // Toggles: the direction is set unless every selected field already has it, in which
            // case it is cleared.
            action.Set = !AllSorted(OrderType.Asc);
            action.Execute();
        }

        private void OnSortDesc(ICommand command, ref CommandStatus status, object parameter)
        {
            SortDescAction action = (SortDescAction)diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SortDescAction));
            action.Set = !AllSorted(OrderType.Desc);
            action.Execute();
        }

        private void OnUpdateAddToOutput(ICommand command, ref CommandStatus status, object parameter)
        {
            DiagramAction addAction = diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(AddToOutputAction));
            DiagramAction removeAction = diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(RemoveFromOutputAction));
            // Enabled when adding or removing output is possible. The command starts checked and
            // is unchecked when some selected field is not in the output; a model that is not a
            // field ends the scan with the current state.
            command.Enabled = command.Visible = addAction.Enabled && addAction.Visible || removeAction.Enabled && removeAction.Visible;
            command.Checked = command.Enabled;
            if (!command.Enabled)
                return;

            IModel[] selection = diagram.ControllerService.SelectionService.ModelSelections;
            foreach (IModel model in selection)
            {
                IFieldModel field = model as IFieldModel;
                if (field == null)
                    return;
                if (!field.Selected)
                {
                    command.Checked = false;
                    return;
                }
            }
        }

        private void OnAddToOutput(ICommand command, ref CommandStatus status, object parameter)
        {
            DiagramAction action;
            // A checked command removes the selected fields from the output, an unchecked one adds
            // them.
            if (command.Checked)
                action = diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(RemoveFromOutputAction));
            else
                action = diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(AddToOutputAction));
            action.Execute();
        }

        private void OnUpdateParentQuery(ICommand command, ref CommandStatus status, object parameter)
        {
            // Going to the parent query is possible only inside a nested statement.
            command.Enabled = QueryBuilder.CurrentStatement != QueryBuilder.RootStatement && QueryBuilder.RootStatement != null;
        }

        private void OnParentQuery(ICommand command, ref CommandStatus status, object parameter)
        {
            host.GoToParentQuery();
        }

        private void OnEditSubQuery(ICommand command, ref CommandStatus status, object parameter)
        {
            // The popup passes a list whose first item is the statement to edit.
            SelectStatement select = ((IList)parameter)[0] as SelectStatement;
            QueryBuilder.EditSubQuery(select, true);
        }

        private void OnExecuteSubQuery(ICommand command, ref CommandStatus status, object parameter)
        {
            QueryBuilder.ExecuteSubQuery((StatementBase)((IList)parameter)[0]);
        }

        /// <summary>
        /// Each selected field with a filter gets its own remove action, run separately; fields for
        /// which the builder returns no action are skipped.
        /// </summary>
        private void OnRemoveFilter(ICommand command, ref CommandStatus status, object parameter)
        {
            IModel[] selection = diagram.ControllerService.SelectionService.ModelSelections;
            foreach (IModel model in selection)
            {
                IFieldModel field = model as IFieldModel;
                if (field != null && !string.IsNullOrEmpty(field.Filter))
                {
                    ISelectStatementUndoUnit action = Builder.CreateRemoveFilterAction(field);
                    if (action != null)
                        QueryBuilder.DoAction(action);
                }
            }
        }

        private void OnUpdateRemoveFilter(ICommand command, ref CommandStatus status, object parameter)
        {
            // Shown only for field selections. The state is then worked out again: enabled if any
            // field has a filter, visible if any field is not the all-columns entry.
            command.Visible = SelectionKind == DiagramSelectionKind.Fields;
            if (!command.Visible)
                return;

            command.Enabled = false;
            command.Visible = false;
            IModel[] selection = diagram.ControllerService.SelectionService.ModelSelections;
            foreach (IModel model in selection)
            {
                IFieldModel field = model as IFieldModel;
                if (field != null)
                {
                    if (!string.IsNullOrEmpty(field.Filter))
                        command.Enabled = true;
                    if (field.Name != DbStringsRes.AllColumns)
                        command.Visible = true;
                }
            }
        }

        private void OnUpdateShowProperties(ICommand command, ref CommandStatus status, object parameter)
        {
            command.Text = DbStringsRes.PropertiesCaption;
            // Properties are offered only when the query builder belongs to a document.
            command.Enabled = command.Visible = QueryBuilder.Document != null;
        }

        private void OnShowProperties(ICommand command, ref CommandStatus status, object parameter)
        {
            ServiceManager.PropertyBrowser.Window.Activate();
        }

        private void OnUpdateSyncDocOutline(ICommand command, ref CommandStatus status, object parameter)
        {
            // Available only for a query builder with a document and a root statement; the
            // document then sets the final state.
            command.Enabled = command.Visible = QueryBuilder != null && QueryBuilder.Document != null && QueryBuilder.RootStatement != null;
            if (command.Enabled)
                ((ICommandTarget)QueryBuilder.Document).UpdateCommand(command, parameter);
        }

        private void OnSyncDocOutline(ICommand command, ref CommandStatus status, object parameter)
        {
            ((ICommandTarget)QueryBuilder.Document).InvokeCommand(command, parameter);
        }

        private void OnCopy(ICommand command, ref CommandStatus status, object parameter)
        {
            Copy();
        }

        private void OnUpdateCopy(ICommand command, ref CommandStatus status, object parameter)
        {
            command.Enabled = CanCopy;
        }

        private void OnCut(ICommand command, ref CommandStatus status, object parameter)
        {
            Cut();
        }

        private void OnUpdateCut(ICommand command, ref CommandStatus status, object parameter)
        {
            command.Enabled = CanCut;
        }

        private void OnPaste(ICommand command, ref CommandStatus status, object parameter)
        {
            Point location = Point.Empty;
            object[] items = parameter as object[];
            // The popup puts the click position as the last parameter item, and that point becomes
            // the paste location; otherwise the location stays empty and the default paste runs.
            if (items != null && items[items.Length - 1] is Point)
                location = (Point)items[items.Length - 1];
            Paste(location);
        }

        private void OnUpdatePaste(ICommand command, ref CommandStatus status, object parameter)
        {
            command.Enabled = CanPaste;
        }
    }
}
