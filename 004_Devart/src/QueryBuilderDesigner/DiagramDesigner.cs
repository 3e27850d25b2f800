/*
 * Keeps a diagram of table, field and join-link models in step with the query builder's current
 * SQL statement, and turns diagram gestures, clipboard pastes and menu commands back into
 * statement actions. Statement changes arrive through the host event wired in AttachDiagram and
 * reach OnStatementChanged, which rebuilds the models, deletes those no longer backed by the
 * statement, and lays out tables created in that pass. Edits flow the other way as StringAction,
 * ExpressionAction and OrderTypeAction units run against the same undo manager the diagram uses.
 * The suspend counters and addChildrenDirectly gate IsUpdateAllowed and the rebuild, pendingTable
 * hands a pasted model's position to the next table build, and newTables feeds RefreshLayout.
 * AttachDiagram sets host and diagram, which almost every other member dereferences, so it has to
 * run before the rest.
 */
using StringAction = Devart.SytaTor.QueryBuilder.Action<string>;
using ExpressionAction = Devart.SytaTor.QueryBuilder.Action<Devart.SytaTor.LanguageService.StatementExpressions.Expression>;
using OrderTypeAction = Devart.SytaTor.QueryBuilder.Action<Devart.SytaTor.OrderType>;
using DiagramAction = Devart.Diagram.Action;

namespace QueryBuilderDesigner
{
    using Devart;
    using Devart.Common;
    using Devart.SytaTor;
    using Devart.SytaTor.Controls;
    using Devart.SytaTor.LanguageService;
    using Devart.SytaTor.LanguageService.StatementExpressions;
    using Devart.SytaTor.QueryBuilder;
    using Devart.Diagram;
    using Devart.Diagram.Overview;
    using Devart.Ole.UndoManager;
    using Devart.Shell;
    using Devart.Shell.Common;
    using Devart.Shell.Common.Utils;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;

    /// <summary>
    /// Acts as a popup and command provider for the diagram. It also holds the two-way mapping
    /// between diagram models and the statement's FROM list, join list and DML target table.
    /// </summary>
    internal class DiagramDesigner : PopupProvider, IDisposable
    {
        private QueryBuilderHost host;
        private Diagram diagram;
        /// <summary>
        /// Registered with the diagram in AttachDiagram and unregistered in Dispose, so the same
        /// instance must be kept between the two calls.
        /// </summary>
        private AutoHideableOverviewAddIn overviewAddIn;
        /// <summary>
        /// True only while RebuildModel runs for a change raised by the QueryBuilderControl itself.
        /// While it is set, AddModelChild calls AddChild directly instead of running an
        /// AddChildCommand through a controller.
        /// </summary>
        private bool addChildrenDirectly;
        /// <summary>
        /// Nesting depth of BeginSuspend and EndSuspend. Any value above zero makes IsUpdateAllowed
        /// return false.
        /// </summary>
        private int suspendCount;
        /// <summary>
        /// While this is above zero, RebuildModel returns at once. Statement changes made in that
        /// window are not shown until a later change or a call to NotifyStatementChanged.
        /// </summary>
        private int refreshSuspendCount;
        /// <summary>
        /// Model set by PasteAtPoint or SetPendingTable. The next BuildTableModel that finds no
        /// existing table uses it instead of a fresh model, then clears it.
        /// </summary>
        private SimpleTableModel pendingTable;
        /// <summary>
        /// Tables created by the current rebuild pass. OnStatementChanged clears it before each
        /// rebuild, and RefreshLayout uses it to choose what to lay out.
        /// </summary>
        private List<SimpleTableModel> newTables;
        private DiagramWatermark watermark;
        /// <summary>
        /// Maps each statement type to the handler that creates and updates field and table models
        /// for it. Types missing from the map make GetStatementHandler throw.
        /// </summary>
        private Dictionary<DesignStatementType, StatementHandlerBase> statementHandlers;
        /// <summary>
        /// Names of commands that UpdateCommand and InvokeCommand forward to the host. It is filled
        /// in Initialize and stays null until then.
        /// </summary>
        private List<string> hostCommands;

        /// <summary>
        /// Raised at the end of RebuildModel, after suspension has ended. It is not raised when the
        /// rebuild is skipped or when the statement is null.
        /// </summary>
        public event EventHandler ModelRefreshed;

        public DiagramDesigner()
        {
            base.CommandGroup = "Standard";
        }

        /// <summary>
        /// Tears down in a fixed order: services, then the overview add-in, then the diagram, then
        /// the base provider. It relies on AttachDiagram having set diagram and overviewAddIn.
        /// </summary>
        public override void Dispose()
        {
            ((ServiceProviderBase)diagram).RemoveAllServices();
            diagram.UnregisterAddIn(overviewAddIn);
            ((ServiceProviderBase)diagram).Dispose();
            base.Dispose();
        }

        /// <summary>
        /// False while a rebuild adds children directly, and false while any BeginSuspend call is
        /// still unmatched.
        /// </summary>
        public bool IsUpdateAllowed()
        {
            return !addChildrenDirectly && suspendCount == 0;
        }

        public QueryBuilderControl QueryBuilder
        {
            get { return host.QueryBuilder; }
        }

        internal ViewBookmark GetViewPort()
        {
            return diagram.ViewService.CurrentViewPort;
        }

        internal void SetViewPort(ViewBookmark viewPort)
        {
            diagram.ModelService.RootModel.ViewPort = viewPort;
        }

        internal Diagram Diagram
        {
            get { return diagram; }
        }

        internal bool IsDiagramEmpty()
        {
            return diagram.ModelService.RootModel.Children.Count == 0;
        }

        /// <summary>
        /// Every call asks the host again, so methods that call it several times in a row each get
        /// the host's current answer.
        /// </summary>
        internal StatementBase GetCurrentStatement()
        {
            return host.V52ByqYL9a();
        }

        /// <summary>
        /// For INSERT ... SELECT this yields the embedded subquery. For Select it yields the
        /// statement itself, and for other DML types it yields null. The current statement must be
        /// non-null, because its StatementType is read first.
        /// </summary>
        internal SelectStatement GetCurrentSelectStatement()
        {
            if (GetCurrentStatement().StatementType == DesignStatementType.InsertResults)
            {
                return ((InsertStatement)GetCurrentStatement()).SubQuery;
            }
            return GetCurrentStatement() as SelectStatement;
        }

        /// <summary>
        /// Dictionary lookup by the current statement type. Types not registered in AttachDiagram
        /// make the indexer throw KeyNotFoundException.
        /// </summary>
        internal StatementHandlerBase GetStatementHandler()
        {
            return statementHandlers[GetCurrentStatement().StatementType];
        }

        /// <summary>
        /// Wires this designer to a host and a diagram. Later members depend on what is set up
        /// here: the custom action types, the layout, the model-service entry for
        /// QueryBuilderControl, the shared undo manager, the watermark and the statement handler
        /// map.
        /// </summary>
        public void AttachDiagram(QueryBuilderHost host, Diagram diagram)
        {
            this.diagram = diagram;
            this.host = host;
            // From now on, every statement change reported by the host triggers OnStatementChanged
            // and a model rebuild.
            host.a4oBhsQn0N += OnStatementChanged;
            ActionService actionService = diagram.ControllerService.InteractionService.ActionService;
            // The custom action types are added to the default set so that later
            // GetAction(typeof(...)) lookups, such as the casts in OnSortAsc and OnLeftJoin, find
            // them.
            ActionCollection actionCollection = Diagram.GetDefaultActionTypes();
            actionCollection.Add(typeof(AddToOutputAction));
            actionCollection.Add(typeof(RemoveFromOutputAction));
            actionCollection.Add(typeof(SortAscendingAction));
            actionCollection.Add(typeof(SortDescendingAction));
            actionCollection.Add(typeof(SetJoinTypeAction));
            actionCollection.Add(typeof(GroupByAction));
            actionCollection.Add(typeof(BestFitAction));
            actionService.ActionTypes = actionCollection;
            diagram.ControllerService.SelectionService.FocusChanged += OnFocusChanged;
            diagram.ControllerService.LayoutService.RegisterLayout(new DiagramLayout(diagram.ControllerService));
            diagram.ControllerService.LayoutService.ActivateLayout<DiagramLayout>();
            diagram.ControllerService.LayoutService.Router.ActivateRouteAlgorithm<StraightRouteAlgorithm>();
            diagram.ViewService.Palette.ButtonFaceColor = Color.FromArgb(40, 100, 230);
            overviewAddIn = new AutoHideableOverviewAddIn();
            diagram.RegisterAddIn(overviewAddIn);
            ((ServiceProviderBase)diagram.ModelService).AddService(typeof(QueryBuilderControl), host.QueryBuilder);
            diagram.ControllerService.InteractionService.Popup += OnDiagramPopup;
            // The root model has to exist before the next lines, because PrintGrid below is read
            // from RootModel.GridEnabled.
            diagram.ModelService.RootModel = new RootModel();
            // The diagram and the statement actions built in this class both use the object
            // returned by Vv6T4W8BkM as their undo manager.
            diagram.ModelService.UndoManager = (IOleUndoManager)host.QueryBuilder.Vv6T4W8BkM();
            diagram.Options.PageOptions.VerticalOverlap = 0.0f;
            diagram.Options.PageOptions.HorizontalOverlap = 0.0f;
            diagram.Options.PrintOptions.CenterImage = true;
            diagram.Options.PrintOptions.PrintGrid = diagram.ModelService.RootModel.GridEnabled;
            InitializeCommandHandlers();
            newTables = new List<SimpleTableModel>();
            watermark = new DiagramWatermark(diagram);
            watermark.ForeColor = SystemColors.ControlText;
            watermark.ShowOnEmptyDiagram = true;
            // In a modal query builder the watermark shows plain text with its links removed.
            // Otherwise it is set up as a link label, and clicking the link activates the Explorer
            // tool window.
            if (host.QueryBuilder.IsModal)
            {
                watermark.Text = QueryBuilderSR.DragFromModalExplorer;
                ((LinkLabel)watermark).Links.Clear();
            }
            else
            {
                SytaTorUtils.InitializeLinkLabel((LinkLabel)watermark, QueryBuilderSR.DragFromExplorer, new string[0]);
            }
            watermark.Dock = DockStyle.Fill;
            watermark.BackColor = Color.Transparent;
            watermark.TextAlign = ContentAlignment.MiddleCenter;
            ((LinkLabel)watermark).LinkClicked += OnWatermarkLinkClicked;
            diagram.ViewService.DrawService.DiagramControl.Controls.Add(watermark);
            diagram.ControllerService.InteractionService.ViewPortService.PerformZoom(false);
            // Select and InsertResults share one SelectAndInsertHandler, and Delete and Update
            // share one UpdateAndDeleteHandler. InsertValues gets the plain base handler. The 3 is
            // only the initial capacity; five keys are registered.
            statementHandlers = new Dictionary<DesignStatementType, StatementHandlerBase>(3);
            StatementHandlerBase selectHandler = new SelectAndInsertHandler(this);
            statementHandlers[DesignStatementType.Select] = selectHandler;
            statementHandlers[DesignStatementType.InsertResults] = selectHandler;
            statementHandlers[DesignStatementType.InsertValues] = new StatementHandlerBase(this);
            StatementHandlerBase dmlHandler = new UpdateAndDeleteHandler(this);
            statementHandlers[DesignStatementType.Delete] = dmlHandler;
            statementHandlers[DesignStatementType.Update] = dmlHandler;
        }

        /// <summary>
        /// Starts from the default registry, replaces the controller used for RootModel through the
        /// indexer, and adds controllers for each query-builder model type.
        /// </summary>
        public static ControllerFactoryRegistry CreateControllerFactoryRegistry()
        {
            ControllerFactoryRegistry defaultControllerFactoryRegistry = Diagram.GetDefaultControllerFactoryRegistry();
            defaultControllerFactoryRegistry[typeof(RootModel)] = typeof(QBRootController);
            defaultControllerFactoryRegistry.Add(typeof(SimpleTableModel), typeof(SimpleTableController));
            defaultControllerFactoryRegistry.Add(typeof(SelectTableModel), typeof(SelectTableController));
            defaultControllerFactoryRegistry.Add(typeof(DmlFieldModel), typeof(DmlFieldController));
            defaultControllerFactoryRegistry.Add(typeof(SelectFieldModel), typeof(SelectFieldController));
            defaultControllerFactoryRegistry.Add(typeof(FieldsModel), typeof(FieldsController));
            defaultControllerFactoryRegistry.Add(typeof(JoinLinkModel), typeof(JoinLinkController));
            return defaultControllerFactoryRegistry;
        }

        /// <summary>
        /// Lays out only tables that this rebuild created and that the host's table cache does not
        /// already know by name. If every table on the diagram is new, or fullLayout is set, the
        /// whole diagram is laid out. Otherwise only the new tables are placed incrementally. For
        /// example, 2 tables dropped onto an empty diagram get a full layout, while 1 new table
        /// next to 3 existing ones is placed incrementally.
        /// </summary>
        public void RefreshLayout(bool fullLayout)
        {
            if (host.W9dBaULQqT() != null)
            {
                // Walks backwards so that RemoveAt does not shift the indexes that are still to be
                // visited.
                for (int i = newTables.Count - 1; i >= 0; i--)
                {
                    foreach (TableCacheItem item in host.W9dBaULQqT())
                    {
                        if (item.Name == newTables[i].Identifier)
                        {
                            newTables.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
            if (0 < newTables.Count)
            {
                if (fullLayout || GetTableModels().Count == newTables.Count)
                {
                    diagram.ControllerService.InteractionService.ActionService.ExecuteAction<LayoutAction>();
                }
                else
                {
                    diagram.ControllerService.LayoutService.IncrementalLayout(newTables.ToArray());
                }
            }
        }

        /// <summary>
        /// Always passes false, so a full layout happens only when every table on the diagram is
        /// new.
        /// </summary>
        public void RefreshLayoutNow()
        {
            RefreshLayout(false);
        }

        /// <summary>
        /// Must be paired with EndSelectionUpdate. OnStatementChanged brackets each rebuild with
        /// the pair, in a try/finally.
        /// </summary>
        public void BeginSelectionUpdate()
        {
            diagram.ControllerService.SelectionService.BeginUpdate();
        }

        public void EndSelectionUpdate()
        {
            diagram.ControllerService.SelectionService.EndUpdate();
        }

        public void BeginSuspend()
        {
            suspendCount++;
        }

        /// <summary>
        /// Clamps at zero, so an extra EndSuspend leaves the counter at 0 instead of going
        /// negative.
        /// </summary>
        public void EndSuspend()
        {
            if (suspendCount > 0)
            {
                suspendCount--;
            }
        }

        public void BeginRefreshSuspend()
        {
            refreshSuspendCount++;
        }

        public void EndRefreshSuspend()
        {
            if (refreshSuspendCount > 0)
            {
                refreshSuspendCount--;
            }
        }

        /// <summary>
        /// Decides whether clipboard or drag data can become tables. The checks run in this order:
        /// a DML statement that already has a target table rejects everything; meta-data objects
        /// from another provider are rejected; a single id is checked only for its connection; id
        /// lists must be non-empty, must hold exactly one id for DML statements, and must all share
        /// the first id's connection, which must itself be acceptable.
        /// </summary>
        internal bool CanPasteFromData(IDataObject data)
        {
            if (GetCurrentStatement() != null && GetCurrentStatement().StatementType != DesignStatementType.Select && GetCurrentStatement().StatementType != DesignStatementType.InsertResults && ((DmlStatement)GetCurrentStatement()).TargetTable != null)
            {
                return false;
            }
            if (QueryBuilder.ConnectionSupport != null && data.GetDataPresent("CF_META_DATA_OBJECT"))
            {
                IDbObject dbObject = data.GetData("CF_META_DATA_OBJECT") as IDbObject;
                if (dbObject != null && dbObject.ConnectionSupport.Provider != QueryBuilder.ConnectionSupport.Provider)
                {
                    return false;
                }
            }
            IList<string> list;
            if (data.GetDataPresent("CF_DATA_OBJECT_ID"))
            {
                return IsConnectionAcceptable(GetConnectionName((string)data.GetData("CF_DATA_OBJECT_ID")));
            }
            // Ids come either from a ready-made list or from the CF_DATA_OBJECT_ID of each object
            // in CF_DATA_OBJECTS. Data that has neither format is rejected.
            if (data.GetDataPresent("CF_DATA_OBJECT_IDS"))
            {
                list = data.GetData("CF_DATA_OBJECT_IDS") as IList<string>;
            }
            else
            {
                if (!data.GetDataPresent("CF_DATA_OBJECTS"))
                {
                    return false;
                }
                list = new List<string>();
                foreach (IDataObject item in data.GetData("CF_DATA_OBJECTS") as IList<IDataObject>)
                {
                    list.Add((string)item.GetData("CF_DATA_OBJECT_ID"));
                }
            }
            if (list.Count < 1)
            {
                return false;
            }
            if (GetCurrentStatement() != null && GetCurrentStatement().StatementType != DesignStatementType.Select && GetCurrentStatement().StatementType != DesignStatementType.InsertResults && list.Count > 1)
            {
                return false;
            }
            // For example, ids on connections A, A and B fail at the third id, even when A itself
            // is acceptable.
            string text = GetConnectionName(list[0]);
            if (!IsConnectionAcceptable(text))
            {
                return false;
            }
            foreach (string item2 in list)
            {
                if (GetConnectionName(item2) != text)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The model is consumed by the next BuildTableModel that needs a new table, not by a
        /// particular table.
        /// </summary>
        internal void SetPendingTable(SimpleTableModel table)
        {
            pendingTable = table;
        }

        internal Expression GetFieldExpression(IFieldModel field)
        {
            return GetStatementHandler().gKHBqK0CPv(field);
        }

        /// <summary>
        /// Collects only the direct children of the root that are SimpleTableModel or a subclass of
        /// it, so join links and nested models are left out. A new list is built on every call.
        /// </summary>
        public List<SimpleTableModel> GetTableModels()
        {
            List<SimpleTableModel> list = new List<SimpleTableModel>();
            foreach (IModel child in diagram.ModelService.RootModel.Children)
            {
                SimpleTableModel simpleTableModel = child as SimpleTableModel;
                if (simpleTableModel != null)
                {
                    list.Add(simpleTableModel);
                }
            }
            return list;
        }

        /// <summary>
        /// Builds a two-operand condition under the "Equality" operator. Each operand's text is the
        /// table's FROM identifier, without alias or arguments, plus "." plus the field name,
        /// quoted only if needed. A field's table is found through Parent.Parent, which goes from
        /// the field to its fields container to the table, and the table's Identifier is used as
        /// the FROM alias.
        /// </summary>
        internal MultiOperation CreateJoinCondition(SelectFieldModel leftField, SelectFieldModel rightField)
        {
            FromListItem leftFrom = QueryBuilder.CurrentSelectStatement.FromList.GetByAlias((leftField.Parent.Parent as SelectTableModel).Identifier);
            FromListItem rightFrom = QueryBuilder.CurrentSelectStatement.FromList.GetByAlias((rightField.Parent.Parent as SelectTableModel).Identifier);
            MultiOperation multiOperation = new MultiOperation { Operators = { "Equality" } };
            Expression expression = new Expression();
            expression.Text = leftFrom.GetIdentifier(IdentifierOptions.NoAlias | IdentifierOptions.NoArgs) + "." + QueryBuilder.CurrentStatement.NameConverter.Validate(leftField.Name, ValidateOptions.QuoteIfNeeded | ValidateOptions.AllowKeywords);
            multiOperation.Add(expression);
            expression = new Expression();
            expression.Text = rightFrom.GetIdentifier(IdentifierOptions.NoAlias | IdentifierOptions.NoArgs) + "." + QueryBuilder.CurrentStatement.NameConverter.Validate(rightField.Name, ValidateOptions.QuoteIfNeeded | ValidateOptions.AllowKeywords);
            multiOperation.Add(expression);
            return multiOperation;
        }

        /// <summary>
        /// Returns the statement-side object behind a model, for popups. A field gives the matching
        /// column from its table's source columns, or null if the table is not in the statement. A
        /// table gives its source object. Anything else, including a table with no source info,
        /// gives the model itself.
        /// </summary>
        internal object ResolveModelSource(IModel model)
        {
            IFieldModel fieldModel = model as IFieldModel;
            if (fieldModel != null)
            {
                SimpleTableModel simpleTableModel = fieldModel.Parent.Parent as SimpleTableModel;
                ITableSourceInfo tableSourceInfo = GetTableSourceInfo(simpleTableModel);
                if (tableSourceInfo == null)
                {
                    return null;
                }
                return StatementManipulations.FindColumn(fieldModel.Name, GetCurrentStatement().NameConverter, tableSourceInfo.Columns, GetCurrentStatement());
            }
            SimpleTableModel simpleTableModel2 = model as SimpleTableModel;
            if (simpleTableModel2 != null)
            {
                ITableSourceInfo tableSourceInfo2 = GetTableSourceInfo(simpleTableModel2);
                if (tableSourceInfo2 != null)
                {
                    return tableSourceInfo2.Source;
                }
            }
            return model;
        }

        /// <summary>
        /// For Select and InsertResults, the table's Identifier is looked up as a FROM alias, and
        /// null is returned when it is absent. For other DML statements, a subquery table gets a
        /// new SimpleSubquerySourceInfo around the INSERT's subquery on every call, and any other
        /// table gets the statement's target table.
        /// </summary>
        internal ITableSourceInfo GetTableSourceInfo(SimpleTableModel table)
        {
            if (GetCurrentStatement().StatementType == DesignStatementType.Select || GetCurrentStatement().StatementType == DesignStatementType.InsertResults)
            {
                FromListItem byAlias = GetCurrentSelectStatement().FromList.GetByAlias(table.Identifier);
                if (byAlias != null)
                {
                    return byAlias.TableInfo;
                }
                return null;
            }
            if (table.TableType == TableSourceType.Subquery)
            {
                return new SimpleSubquerySourceInfo(((InsertStatement)GetCurrentStatement()).SubQuery);
            }
            return ((DmlStatement)GetCurrentStatement()).TargetTable;
        }

        /// <summary>
        /// Looks for the statement condition that a diagram link stands for. A whole-item link
        /// matches only in the item's own direction (left to out, right to in) and returns the
        /// item's full Condition. Per-condition links match in either direction, after two-operand
        /// conditions are resolved to field endpoints the same way CreateJoinLink resolves them.
        /// Returns null when nothing matches.
        /// </summary>
        internal Expression FindJoinCondition(JoinLinkModel link)
        {
            foreach (JoinItem item in GetCurrentSelectStatement().JoinList)
            {
                ILinkableModel leftModel = FindTableModel(item.LeftJoinItem.GetIdentifier(IdentifierOptions.NoAlias));
                ILinkableModel rightModel = FindTableModel(item.RightJoinItem.GetIdentifier(IdentifierOptions.NoAlias));
                if (IsJoinItemValid(item) && link.OutModel == leftModel && link.InModel == rightModel)
                {
                    return item.Condition;
                }
                foreach (Expression condition in item.Conditions)
                {
                    ILinkableModel outModel = leftModel;
                    ILinkableModel inModel = rightModel;
                    MultiOperation multiOperation = condition as MultiOperation;
                    if (null != multiOperation && 2 == multiOperation.Count)
                    {
                        ResolveJoinModels(item, multiOperation, ref outModel, ref inModel);
                    }
                    if ((link.OutModel == outModel && link.InModel == inModel) || (link.OutModel == inModel && link.InModel == outModel))
                    {
                        return condition;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True means the join item is drawn as one table-to-table link instead of one link per
        /// condition. That happens when the join type takes no condition, when an optional
        /// condition is missing, or when HasComplexCondition finds OR-style or negated groups. A
        /// required condition "a.x = b.x AND a.y = b.y" with simple operands yields false, so
        /// BuildJoinLinks draws two links.
        /// </summary>
        internal bool IsJoinItemValid(JoinItem joinItem)
        {
            JoinCondition joinCondition = GetCurrentStatement().Analyzer.StatementSupport.GetJoinCondition(joinItem.JoinType);
            if (joinCondition != JoinCondition.None)
            {
                if (joinCondition != JoinCondition.Optional || joinItem.Condition != null)
                {
                    return HasComplexCondition(joinItem.Condition);
                }
            }
            return true;
        }

        /// <summary>
        /// Focuses and selects the table with this identifier. When no table matches, including
        /// when the identifier is null, the root is focused instead. The view scrolls to the
        /// controller only when an identifier was given and a controller exists.
        /// </summary>
        internal void FocusModel(string identifier)
        {
            IModel model = FindTableModel(identifier) ?? diagram.ModelService.RootModel;
            diagram.ControllerService.GetControllerForModel(model).Execute(new FocusCommand());
            Controller controllerForModel = diagram.ControllerService.GetControllerForModel(model);
            diagram.ControllerService.SelectionService.FocusedController = controllerForModel;
            diagram.ControllerService.SelectionService.ModelSelections = new IModel[] { model };
            if (controllerForModel != null && identifier != null)
            {
                diagram.ControllerService.EnsureControllerVisibility(controllerForModel, false);
            }
        }

        /// <summary>
        /// Turns a two-operand join condition into field-to-field endpoints. When both operands
        /// resolve under the same parent, the link falls back to the join item's left and right
        /// tables. Otherwise the field whose FROM item comes later in the join group becomes the in
        /// end. For example, in "b.id = a.id", a is the left of item 0 (position 0) and b is its
        /// right (position 1); since 1 &gt; 0 the ends are swapped, so the link runs from a.id to
        /// b.id.
        /// </summary>
        internal void ResolveJoinModels(JoinItem joinItem, MultiOperation condition, ref ILinkableModel outModel, ref ILinkableModel inModel)
        {
            IList<JoinItem> group = GetCurrentSelectStatement().FindFirstJoinGroup(joinItem);
            ILinkableModel operand = outModel;
            ILinkableModel operand2 = inModel;
            int position = FindOperandField(group, condition[0], ref operand);
            int position2 = FindOperandField(group, condition[1], ref operand2);
            // An operand that FindOperandField cannot resolve keeps the table model passed in, so
            // these comparisons can involve table models as well as field models.
            if (operand.Parent == operand2.Parent)
            {
                outModel = FindTableModel(joinItem.LeftJoinItem.GetIdentifier(IdentifierOptions.NoAlias));
                inModel = FindTableModel(joinItem.RightJoinItem.GetIdentifier(IdentifierOptions.NoAlias));
            }
            else if (0 <= position2 && position > position2)
            {
                outModel = operand2;
                inModel = operand;
            }
            else
            {
                outModel = operand;
                inModel = operand2;
            }
        }

        /// <summary>
        /// Writes the diagram's field state into the current statement in four passes. Filters are
        /// added while scanning. Then select items are added in OutIndex order, GROUP BY items in
        /// GroupIndex order, and ORDER BY items in OrderIndex order. A field with OutIndex values
        /// 2, 0, 1 across three tables is added as 0, 1, 2. Failed actions set the result to false
        /// but do not stop the later ones.
        /// </summary>
        internal bool ApplySelectListChanges(IList<SimpleTableModel> tables)
        {
            List<SelectFieldModel> selectedFields = new List<SelectFieldModel>();
            List<SelectFieldModel> groupedFields = new List<SelectFieldModel>();
            List<SelectFieldModel> sortedFields = new List<SelectFieldModel>();
            bool result = true;
            foreach (SimpleTableModel table in tables)
            {
                // Children[0] of each table is the container holding its field models. The cast to
                // SelectTableModel means only select-style tables may be passed in.
                foreach (SelectFieldModel child in ((SelectTableModel)table).Children[0].Children)
                {
                    if (child.Selected)
                    {
                        selectedFields.Add(child);
                    }
                    // Aggregated fields are not added to GROUP BY; only plain grouped columns are.
                    if (child.Grouped && string.IsNullOrEmpty(child.Aggregate))
                    {
                        groupedFields.Add(child);
                    }
                    if (child.SortType != OrderType.None)
                    {
                        sortedFields.Add(child);
                    }
                    if (!string.IsNullOrEmpty(child.Filter))
                    {
                        // Do returns 0 on success, so each step ANDs in "result code is 0".
                        result &= 0 == new StringAction(ActionType.AddFilter, null, child.Filter, string.Empty, QueryBuilder).Do((IOleUndoManager)QueryBuilder.Vv6T4W8BkM());
                    }
                }
            }
            selectedFields.Sort((SelectFieldModel x, SelectFieldModel y) => x.OutIndex - y.OutIndex);
            groupedFields.Sort((SelectFieldModel x, SelectFieldModel y) => x.GroupIndex - y.GroupIndex);
            sortedFields.Sort((SelectFieldModel x, SelectFieldModel y) => x.OrderIndex - y.OrderIndex);
            foreach (SelectFieldModel field in selectedFields)
            {
                result &= AddToSelectList(field);
            }
            foreach (SelectFieldModel field in groupedFields)
            {
                result &= AddToGroupBy(field);
            }
            foreach (SelectFieldModel field in sortedFields)
            {
                result &= AddToOrderBy(field);
            }
            return result;
        }

        /// <summary>
        /// Passes a null sender, so the rebuild goes through controller commands rather than direct
        /// AddChild. The null undo unit means no hint update and no rename handling take place.
        /// </summary>
        internal void NotifyStatementChanged()
        {
            OnStatementChanged(null, new StatementChangedEventArgs((IOleUndoUnit)null));
        }

        /// <summary>
        /// Copies source details onto a table model. Only non-select tables take the source
        /// Identifier here. Select tables keep their identifier, which BuildTableModel set from the
        /// same source, and take the alias when the source is a TableSourceInfo.
        /// </summary>
        private void ApplyTableSourceInfo(SimpleTableModel table, ITableSourceInfo sourceInfo)
        {
            table.Hint = sourceInfo.Hint;
            table.Source = sourceInfo.GetSourceText(QueryBuilder.SqlGenerator);
            table.TableName = sourceInfo.ObjectName;
            SelectTableModel selectTableModel = table as SelectTableModel;
            if (selectTableModel == null)
            {
                table.Identifier = sourceInfo.Identifier;
            }
            else
            {
                TableSourceInfo tableSourceInfo = sourceInfo as TableSourceInfo;
                if (tableSourceInfo != null)
                {
                    selectTableModel.Alias = tableSourceInfo.Alias;
                }
            }
            table.TableType = sourceInfo.Type;
            table.IsSynonym = sourceInfo.IsSynonym;
            table.DisplayText = sourceInfo.DisplayText;
        }

        /// <summary>
        /// Gives each FROM item a position in the join group by comparing references. The left side
        /// of item i gets 2i and the right side gets 2i+1; an item not in the group gets -1. For
        /// the group [a JOIN b, b JOIN c], a is 0, b is 1 (found first as the right of item 0) and
        /// c is 3.
        /// </summary>
        private static int GetJoinGroupPosition(FromListItem fromItem, IList<JoinItem> group)
        {
            for (int i = 0; i < group.Count; i++)
            {
                if (group[i].LeftJoinItem == fromItem)
                {
                    return i * 2;
                }
                if (group[i].RightJoinItem == fromItem)
                {
                    return i * 2 + 1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Without connection support the answer is false. A matching connection name is accepted.
        /// A different name is accepted only when the query builder is empty and its document is
        /// IConnectable and allows changing connections, which is the case SwitchConnection later
        /// handles.
        /// </summary>
        private bool IsConnectionAcceptable(string connectionName)
        {
            if (QueryBuilder.ConnectionSupport == null)
            {
                return false;
            }
            bool result = QueryBuilder.ConnectionSupport.DataConnection.Name == connectionName;
            if (!result)
            {
                IConnectable connectable = QueryBuilder.Document as IConnectable;
                result = QueryBuilder.IsEmpty && connectable != null && connectable.AllowChangeConnection;
            }
            return result;
        }

        /// <summary>
        /// Rebuilds models from the statement. Every model built or matched is collected in a list
        /// of models to keep, and RemoveStaleModels deletes the rest. The type test reads
        /// QueryBuilder.CurrentStatementType, and for select-like statements
        /// GetCurrentSelectStatement supplies the statement, so for InsertResults the subquery is
        /// drawn instead of the INSERT.
        /// </summary>
        private void RebuildModel(StatementBase statement, bool fromQueryBuilder, bool isRename)
        {
            if (refreshSuspendCount != 0)
            {
                return;
            }
            addChildrenDirectly = fromQueryBuilder;
            BeginSuspend();
            try
            {
                List<IModel> list = new List<IModel>(50);
                if (statement == null)
                {
                    // Returning inside the try still runs the finally block, which resets
                    // addChildrenDirectly and the suspend count. ModelRefreshed is not raised in
                    // this case.
                    return;
                }
                if (QueryBuilder.CurrentStatementType == DesignStatementType.Select || QueryBuilder.CurrentStatementType == DesignStatementType.InsertResults)
                {
                    BuildSelectModels(GetCurrentSelectStatement(), list, isRename);
                }
                else
                {
                    BuildDmlModels(statement, list, isRename);
                }
                RemoveStaleModels(diagram.ModelService.RootModel, list);
            }
            finally
            {
                addChildrenDirectly = false;
                EndSuspend();
            }
            if (ModelRefreshed != null)
            {
                ModelRefreshed(this, new EventArgs());
            }
        }

        /// <summary>
        /// Draws the target table and, for an INSERT with a subquery, a table for the subquery.
        /// Nothing is drawn until a target table exists, so every model is then treated as stale
        /// and removed.
        /// </summary>
        private void BuildDmlModels(StatementBase statement, List<IModel> strongModels, bool isRename)
        {
            DmlStatement dmlStatement = statement as DmlStatement;
            if (dmlStatement != null && dmlStatement.TargetTable != null)
            {
                BuildTableModel(dmlStatement.TargetTable, strongModels);
                InsertStatement insertStatement = statement as InsertStatement;
                if (insertStatement != null && insertStatement.SubQuery != null)
                {
                    BuildTableModel(new SimpleSubquerySourceInfo(insertStatement.SubQuery), strongModels);
                }
            }
        }

        /// <summary>
        /// Tables are built first because BuildJoinLinks finds link endpoints with FindTableModel,
        /// which searches only tables already on the diagram.
        /// </summary>
        private void BuildSelectModels(SelectStatement statement, List<IModel> strongModels, bool isRename)
        {
            foreach (FromListItem item in statement.FromList)
            {
                BuildTableModel(item.TableInfo, strongModels);
            }
            LinkedList<JoinLinkModel> linkedList = new LinkedList<JoinLinkModel>();
            foreach (JoinItem item2 in statement.JoinList)
            {
                BuildJoinLinks(item2, linkedList);
            }
            MergeJoinLinks(linkedList, strongModels, isRename);
        }

        /// <summary>
        /// Reuses existing link models whose two tables or fields match a built link in either
        /// direction, and updates their join type and direction. Unmatched built links are added as
        /// new children. Unmatched existing links are not kept, so RemoveStaleModels deletes them.
        /// </summary>
        private void MergeJoinLinks(ICollection<JoinLinkModel> builtLinks, IList<IModel> strongModels, bool isRename)
        {
            List<JoinLinkModel> unmatchedLinks = new List<JoinLinkModel>();
            foreach (IModel child in diagram.ModelService.RootModel.Children)
            {
                bool matched = false;
                JoinLinkModel joinLinkModel = child as JoinLinkModel;
                if (joinLinkModel != null)
                {
                    foreach (JoinLinkModel item in builtLinks)
                    {
                        if ((joinLinkModel.InModel == item.InModel && joinLinkModel.OutModel == item.OutModel) || (joinLinkModel.OutModel == item.InModel && joinLinkModel.InModel == item.OutModel))
                        {
                            UpdateJoinLink(joinLinkModel, item.JoinType, item.Condition, item.OutModel, item.InModel);
                            strongModels.Add(joinLinkModel);
                            // Removing from the collection inside the foreach is followed at once
                            // by break, so the enumerator never advances over the changed
                            // collection.
                            builtLinks.Remove(item);
                            matched = true;
                            break;
                        }
                    }
                    if (!matched)
                    {
                        unmatchedLinks.Add(joinLinkModel);
                    }
                }
            }
            // After a rename, endpoint identities can change so nothing matches. When exactly one
            // old link and one new link are left over, the old one is reconnected to the new
            // endpoints instead of being replaced.
            if (isRename && 1 == builtLinks.Count && 1 == unmatchedLinks.Count)
            {
                foreach (JoinLinkModel item2 in builtLinks)
                {
                    JoinLinkModel joinLinkModel2 = unmatchedLinks[0];
                    UpdateJoinLink(joinLinkModel2, item2.JoinType, item2.Condition, item2.OutModel, item2.InModel);
                    strongModels.Add(joinLinkModel2);
                    builtLinks.Remove(item2);
                    break;
                }
            }
            foreach (JoinLinkModel item3 in builtLinks)
            {
                AddModelChild(diagram.ModelService.RootModel, item3);
                strongModels.Add(item3);
            }
        }

        private void DeleteModel(IModel model)
        {
            DeleteOperation operation = new DeleteOperation(model);
            diagram.ModelService.OperationService.Execute(operation);
        }

        /// <summary>
        /// Walks children backwards because DeleteModel shrinks the collection. FieldsModel
        /// containers are never in the keep list, so they are exempt from deletion but still
        /// recursed into, which removes stale fields inside them.
        /// </summary>
        private void RemoveStaleModels(IModel parent, IList<IModel> strongModels)
        {
            for (int i = parent.Children.Count - 1; 0 <= i; i--)
            {
                if (!strongModels.Contains(parent.Children[i]) && !(parent.Children[i] is FieldsModel))
                {
                    DeleteModel(parent.Children[i]);
                    continue;
                }
                RemoveStaleModels(parent.Children[i], strongModels);
            }
        }

        /// <summary>
        /// Adds a child directly when rebuilding from the query builder, when the parent is
        /// detached (no parent and not the root), when the parent is the fields container of a
        /// detached table, or when the child is a field. Other adds run an AddChildCommand through
        /// the parent's controller; for example, a new table added to the root during a rebuild
        /// triggered by NotifyStatementChanged goes that way.
        /// </summary>
        internal void AddModelChild(IModel parent, IModel child)
        {
            if (addChildrenDirectly || (parent.Parent == null && parent != diagram.ModelService.RootModel) || (parent.Parent is SimpleTableModel && parent.Parent.Parent == null) || child is IFieldModel)
            {
                parent.AddChild(child);
            }
            else
            {
                diagram.ControllerService.GetControllerForModel(parent).Execute(new AddChildCommand(child, true));
            }
        }

        /// <summary>
        /// Field order is fixed: an optional extra field from HWVBBobJON takes index 0, then one
        /// field per source column follows. With that extra field and three columns, the columns
        /// get indexes 1, 2 and 3. Without it they get 0, 1 and 2.
        /// </summary>
        private void BuildFieldModels(SimpleTableModel table, ITableSourceInfo sourceInfo, IList<IModel> strongModels)
        {
            int index = 0;
            IFieldModel fieldModel = GetStatementHandler().HWVBBobJON(table, sourceInfo);
            if (fieldModel != null)
            {
                strongModels.Add(fieldModel);
                index++;
            }
            foreach (object column in sourceInfo.Columns)
            {
                fieldModel = GetStatementHandler().TLRBsMulFp();
                GetStatementHandler().ikDB60V8Lo(column, sourceInfo, fieldModel);
                strongModels.Add(GetStatementHandler().fVYcqZ7HGn(fieldModel, table, index++));
            }
        }

        /// <summary>
        /// Reuses a table with the same identifier and model type. Failing that, it takes the
        /// pending table or creates one through Xe6B1XW5fx. Only models created through Xe6B1XW5fx
        /// go into newTables, so RefreshLayout does not reposition a pasted pending table.
        /// </summary>
        private void BuildTableModel(ITableSourceInfo sourceInfo, IList<IModel> strongModels)
        {
            SimpleTableModel simpleTableModel = FindTableModel(sourceInfo.Identifier);
            if (simpleTableModel == null)
            {
                if (pendingTable != null)
                {
                    simpleTableModel = pendingTable;
                    pendingTable = null;
                }
                else
                {
                    simpleTableModel = GetStatementHandler().Xe6B1XW5fx();
                    newTables.Add(simpleTableModel);
                }
            }
            simpleTableModel.Identifier = sourceInfo.Identifier;
            // Must be computed before ApplyTableSourceInfo overwrites DisplayText.
            bool displayTextChanged = simpleTableModel.DisplayText != sourceInfo.DisplayText;
            ApplyTableSourceInfo(simpleTableModel, sourceInfo);
            // Field count before this rebuild. It is reset to 0 for a table just added to the
            // diagram, so a new table always counts as having grown.
            int fieldCount = simpleTableModel.Children[0].Children.Count;
            if (simpleTableModel.Parent == null)
            {
                AddModelChild(diagram.ModelService.RootModel, simpleTableModel);
                fieldCount = 0;
            }
            BuildFieldModels(simpleTableModel, sourceInfo, strongModels);
            // Resizes a table that had at most seven fields and gained some; for example, 5 fields
            // growing to 7 is resized. A larger table that only gains fields is left alone, and
            // when its display text changed it gets AdjustMaxSize instead.
            if (fieldCount <= 7 && fieldCount < simpleTableModel.Children[0].Children.Count)
            {
                ((SimpleTableController)diagram.ControllerService.GetControllerForModel(simpleTableModel)).AdjustSize(false);
            }
            else if (displayTextChanged)
            {
                ((SimpleTableController)diagram.ControllerService.GetControllerForModel(simpleTableModel)).AdjustMaxSize();
            }
            strongModels.Add(simpleTableModel);
        }

        /// <summary>
        /// The prototype from Xe6B1XW5fx is created only to compare runtime types, so a table model
        /// of another type with the same identifier is never returned. A new prototype is created
        /// on every call.
        /// </summary>
        private SimpleTableModel FindTableModel(string identifier)
        {
            SimpleTableModel prototype = GetStatementHandler().Xe6B1XW5fx();
            foreach (SimpleTableModel item in GetTableModels())
            {
                if (item.Identifier == identifier && item.GetType() == prototype.GetType())
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Clears the shape's hint text when the join type changes, and reconnects the link only
        /// when its out or in end differs from the requested one.
        /// </summary>
        private void UpdateJoinLink(JoinLinkModel link, JoinType joinType, Expression condition, ILinkableModel outModel, ILinkableModel inModel)
        {
            if (link.JoinType != joinType)
            {
                Controller controllerForModel = diagram.ControllerService.GetControllerForModel(link);
                if (controllerForModel != null)
                {
                    controllerForModel.Shape.HintText = null;
                }
                link.JoinType = joinType;
            }
            if (link.OutModel != outModel || link.InModel != inModel)
            {
                LinkCommand command = new LinkCommand(LinkCommandType.Reconnect, link, outModel, null, inModel, null);
                diagram.ControllerService.GetControllerForModel(link).Execute(command);
            }
        }

        /// <summary>
        /// Tries the field's MetaSelect text first and returns true if that succeeds. Otherwise it
        /// adds the qualified name, wrapped in the aggregate when one is set; a field Amount with
        /// aggregate SUM on table t becomes SUM(t.Amount), with quoting applied as needed. A failed
        /// MetaSelect keeps the result false even when the fallback succeeds.
        /// </summary>
        private bool AddToSelectList(SelectFieldModel field)
        {
            StringAction action;
            bool result = true;
            if (!string.IsNullOrEmpty(field.MetaSelect))
            {
                action = new StringAction(ActionType.AddSelectItem, null, field.MetaSelect, string.Empty, QueryBuilder);
                if (0 == action.Do((IOleUndoManager)QueryBuilder.Vv6T4W8BkM()))
                {
                    return true;
                }
                result = false;
            }
            string text = GetQualifiedFieldName(field);
            if (!string.IsNullOrEmpty(field.Aggregate))
            {
                text = $"{field.Aggregate}({text})";
            }
            action = new StringAction(ActionType.AddSelectItem, null, text, string.Empty, QueryBuilder);
            result &= 0 == action.Do((IOleUndoManager)QueryBuilder.Vv6T4W8BkM());
            return result;
        }

        private bool AddToGroupBy(SelectFieldModel field)
        {
            return 0 == new StringAction(ActionType.AddGroupBy, null, GetQualifiedFieldName(field), string.Empty, QueryBuilder).Do((IOleUndoManager)QueryBuilder.Vv6T4W8BkM());
        }

        /// <summary>
        /// ORDER BY is set through a target expression whose Reference is the resolved column and
        /// whose ParentExpression is the field's FROM item, found by the table's alias.
        /// </summary>
        private bool AddToOrderBy(SelectFieldModel field)
        {
            object reference = ResolveModelSource(field);
            Expression target = new Expression
            {
                Reference = reference,
                ParentExpression = QueryBuilder.CurrentSelectStatement.FromList.GetByAlias(((SelectTableModel)field.Parent.Parent).Identifier)
            };
            return 0 == new OrderTypeAction(ActionType.SetOrder, target, field.SortType, string.Empty, QueryBuilder).Do((IOleUndoManager)QueryBuilder.Vv6T4W8BkM());
        }

        /// <summary>
        /// Builds the table identifier plus the field name through the name converter, quoting each
        /// part only if needed. Asterisk fields use "*" unquoted.
        /// </summary>
        private string GetQualifiedFieldName(SelectFieldModel field)
        {
            SimpleTableModel simpleTableModel = field.Parent.Parent as SimpleTableModel;
            ISchemaObjectNameConverter nameConverter = QueryBuilder.vqyTVPGl67().NameConverter;
            string name = field.IsAsterisk ? "*" : nameConverter.Validate(field.Name, ValidateOptions.QuoteIfNeeded | ValidateOptions.AllowKeywords);
            return nameConverter.Build(new string[] { nameConverter.Validate(simpleTableModel.Identifier, ValidateOptions.QuoteIfNeeded | ValidateOptions.AllowKeywords), name });
        }

        /// <summary>
        /// Resolves a join operand to a field model and returns the join-group position of its FROM
        /// item. A single-element MultiOperation is unwrapped first. Only Reference operands are
        /// resolved. Guard throws when the FROM item or its table model is missing. When the
        /// operand is not a reference or no field name matches, -1 is returned and field keeps its
        /// incoming value.
        /// </summary>
        private int FindOperandField(IList<JoinItem> group, Expression operand, ref ILinkableModel field)
        {
            Guard.ArgumentNotNull(operand, "operand");
            if (operand.ExpressionType == ExpressionType.MultiOperation)
            {
                IExpressionCollection collection = operand as IExpressionCollection;
                if (collection != null && ((ICollection)collection).Count == 1)
                {
                    operand = collection[0] as Expression;
                }
            }
            if (operand.ExpressionType == ExpressionType.Reference)
            {
                FromListItem from = GetCurrentSelectStatement().FindFromListItem(operand);
                Guard.ArgumentNotNull(from, "from");
                SelectTableModel table = (SelectTableModel)FindTableModel(from.GetIdentifier(IdentifierOptions.NoAlias));
                Guard.ArgumentNotNull(table, "table");
                foreach (SelectFieldModel item in table.FieldsModel.Children)
                {
                    if (item.Name == operand.GetIdentifier(IdentifierOptions.None))
                    {
                        field = item;
                        return GetJoinGroupPosition(from, group);
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// The link starts at table level. Only a MultiOperation with exactly two operands is
        /// narrowed to field endpoints by ResolveJoinModels. A null condition, as used for
        /// whole-item links, stays table-to-table.
        /// </summary>
        private void CreateJoinLink(Expression condition, SelectTableModel leftTable, SelectTableModel rightTable, JoinItem joinItem, ICollection<JoinLinkModel> builtLinks)
        {
            ILinkableModel outModel = leftTable;
            ILinkableModel inModel = rightTable;
            MultiOperation multiOperation = condition as MultiOperation;
            if (null != multiOperation && 2 == multiOperation.Count)
            {
                ResolveJoinModels(joinItem, multiOperation, ref outModel, ref inModel);
            }
            JoinLinkModel joinLinkModel = new JoinLinkModel(outModel, inModel, this);
            UpdateJoinLink(joinLinkModel, joinItem.JoinType, condition, outModel, inModel);
            builtLinks.Add(joinLinkModel);
        }

        /// <summary>
        /// A join item that IsJoinItemValid accepts becomes a single link. Otherwise each of its
        /// conditions becomes its own link between the same two tables.
        /// </summary>
        private void BuildJoinLinks(JoinItem joinItem, ICollection<JoinLinkModel> builtLinks)
        {
            SelectTableModel leftTable = null;
            SelectTableModel rightTable = null;
            leftTable = (SelectTableModel)FindTableModel(joinItem.LeftJoinItem.GetIdentifier(IdentifierOptions.NoAlias));
            rightTable = (SelectTableModel)FindTableModel(joinItem.RightJoinItem.GetIdentifier(IdentifierOptions.NoAlias));
            if (IsJoinItemValid(joinItem))
            {
                CreateJoinLink(null, leftTable, rightTable, joinItem, builtLinks);
                return;
            }
            foreach (Expression condition in joinItem.Conditions)
            {
                CreateJoinLink(condition, leftTable, rightTable, joinItem, builtLinks);
            }
        }

        /// <summary>
        /// Null gives false. A unary operation over a condition group, such as a negated group,
        /// gives true. A group whose first operator is not "And" and that has more than one operand
        /// gives true. Otherwise each operand of the group is checked recursively, so an OR nested
        /// inside an AND still counts as complex.
        /// </summary>
        private bool HasComplexCondition(Expression condition)
        {
            if (condition == null)
            {
                return false;
            }
            UnaryOperation unaryOperation = condition as UnaryOperation;
            if (unaryOperation != null && StatementManipulations.IsConditionGroup(unaryOperation.Operand))
            {
                return true;
            }
            if (StatementManipulations.IsConditionGroup(condition))
            {
                MultiOperation multiOperation = condition as MultiOperation;
                if ("And" != multiOperation.Operators[0] && multiOperation.Count > 1)
                {
                    return true;
                }
                foreach (Expression item in multiOperation)
                {
                    if (HasComplexCondition(item))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The connection name is the third part of the split moniker. Null comes back when
        /// vqyTVPGl67() returns null.
        /// </summary>
        private string GetConnectionName(string moniker)
        {
            if (QueryBuilder.vqyTVPGl67() == null)
            {
                return null;
            }
            ISchemaObjectNameConverter nameConverter = QueryBuilder.vqyTVPGl67().NameConverter;
            return DocumentUtils.SplitMoniker(moniker, nameConverter.IdentQuoteBegin, nameConverter.IdentQuoteEnd)[2];
        }

        /// <summary>
        /// Only table models whose Identifier is no longer found as an alias in the current FROM
        /// list take the new hint and display text. When the FROM item has a Reference, the hint
        /// becomes the item's identifier plus " as " plus the hint.
        /// </summary>
        private void UpdateTableHints(FromListItem fromItem, string hint)
        {
            foreach (SelectTableModel item in GetTableModels())
            {
                if (GetCurrentSelectStatement().FromList.GetByAlias(item.Identifier) == null)
                {
                    item.Hint = hint;
                    item.DisplayText = fromItem.TableInfo.DisplayText;
                    if (fromItem.Reference != null)
                    {
                        item.Hint = fromItem.GetIdentifier(IdentifierOptions.None) + " as " + item.Hint;
                    }
                }
            }
        }

        /// <summary>
        /// Brackets the rebuild with suspend, draw and selection updates. The finally block undoes
        /// all three even if the rebuild throws. A SetHint action updates hints before the rebuild.
        /// A NameChange action enables the single-link rename reuse in MergeJoinLinks. A sender
        /// that is the QueryBuilderControl makes the rebuild add children directly.
        /// </summary>
        private void OnStatementChanged(object sender, StatementChangedEventArgs args)
        {
            BeginSuspend();
            diagram.ViewService.DrawService.BeginUpdate();
            BeginSelectionUpdate();
            try
            {
                bool isRename = false;
                StringAction action = args.Action as StringAction;
                if (action != null && action.ActionType == ActionType.SetHint)
                {
                    UpdateTableHints(action.Target as FromListItem, action.Value);
                }
                ExpressionAction expressionAction = args.Action as ExpressionAction;
                if (expressionAction != null && expressionAction.ActionType == ActionType.NameChange)
                {
                    isRename = true;
                }
                // Cleared here so that RefreshLayoutNow sees only tables created by this rebuild.
                newTables.Clear();
                RebuildModel(GetCurrentStatement(), sender is QueryBuilderControl, isRename);
                RefreshLayoutNow();
            }
            finally
            {
                EndSelectionUpdate();
                EndSuspend();
                diagram.ViewService.DrawService.EndUpdate();
            }
        }

        private void OnWatermarkLinkClicked(object sender, LinkLabelLinkClickedEventArgs args)
        {
            IToolWindow toolWindow = ServiceManager.Windows.FindToolWindow(ToolWindows.Explorer);
            if (toolWindow != null)
            {
                toolWindow.Activate();
            }
        }

        /// <summary>
        /// Copy, cut and paste are hidden while the selection consists of join links.
        /// </summary>
        internal bool IsClipboardVisible()
        {
            return GetSelectionKind() != SelectionKind.JoinLink;
        }

        internal bool IsCopyEnabled()
        {
            return diagram.ControllerService.InteractionService.ActionService.GetAction<CopyAction>().Enabled;
        }

        internal bool IsPasteVisible()
        {
            return GetSelectionKind() != SelectionKind.JoinLink;
        }

        /// <summary>
        /// The diagram's own paste comes first. Otherwise external clipboard data is accepted if
        /// CanPasteFromData would accept it for a drop.
        /// </summary>
        internal bool IsPasteEnabled()
        {
            if (diagram.ControllerService.InteractionService.ActionService.GetAction<PasteAction>().Enabled)
            {
                return true;
            }
            IDataObject dataFromClipboard = MiscUtils.GetDataFromClipboard();
            return dataFromClipboard != null && CanPasteFromData(dataFromClipboard);
        }

        internal bool IsCutEnabled()
        {
            return IsCopyEnabled();
        }

        /// <summary>
        /// Allowed only for a non-empty Select that is more than a bare "*" with no FROM. A single
        /// selection must be a table. Otherwise the select must be top-level or nested in FROM, and
        /// either every table is selected or nothing is. With 3 tables, selecting 2 gives false (2
        /// &lt; 3 and 2 != 0), selecting all 3 plus a link gives true (4 &gt;= 3 and 3 tables
        /// counted), and selecting nothing gives true.
        /// </summary>
        internal bool CanWrapToSubQuery()
        {
            if (GetCurrentStatement() == null || QueryBuilder.StatementType != DesignStatementType.Select)
            {
                return false;
            }
            if (GetCurrentSelectStatement() == null || GetCurrentSelectStatement().IsEmpty)
            {
                return false;
            }
            if (0 == GetCurrentSelectStatement().FromList.Count && 1 == GetCurrentSelectStatement().SelectList.Count && ExpressionType.WildCard == GetCurrentSelectStatement().SelectList[0].ExpressionType)
            {
                return false;
            }
            bool result = false;
            int selectionCount = Diagram.ControllerService.SelectionService.SelectionCount;
            List<SimpleTableModel> list = GetTableModels();
            if (1 == selectionCount)
            {
                result = Diagram.ControllerService.SelectionService.ModelSelections[0] is SimpleTableModel;
            }
            else if (GetCurrentSelectStatement().ParentExpression == null || GetCurrentSelectStatement().ParentExpression is FromListItem)
            {
                if (selectionCount >= list.Count)
                {
                    int count = 0;
                    IModel[] modelSelections = Diagram.ControllerService.SelectionService.ModelSelections;
                    if (modelSelections != null)
                    {
                        for (int i = 0; i < modelSelections.Length; i++)
                        {
                            if (modelSelections[i] is SimpleTableModel)
                            {
                                count++;
                            }
                        }
                    }
                    result = count == list.Count;
                }
                else
                {
                    result = 0 == selectionCount;
                }
            }
            return result;
        }

        /// <summary>
        /// Allowed only for a non-empty top-level Select, and only when the query builder permits
        /// changing the statement type.
        /// </summary>
        internal bool CanWrapToInsert()
        {
            if (GetCurrentStatement() == null || QueryBuilder.StatementType != DesignStatementType.Select || !QueryBuilder.IsChangeStatementTypeAllowed)
            {
                return false;
            }
            if (GetCurrentSelectStatement() == null || GetCurrentSelectStatement().IsEmpty)
            {
                return false;
            }
            if (GetCurrentStatement().ParentExpression != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The first selected model's type is the reference. Any other type gives MixedFields if
        /// either type is SelectFieldModel, and Other if not; for example, a table plus a field is
        /// MixedFields and a table plus a link is Other. Uniform selections map tables (including
        /// subclasses) to Table, links to JoinLink and exact SelectFieldModel to Field.
        /// </summary>
        internal SelectionKind GetSelectionKind()
        {
            IModel[] modelSelections = diagram.ControllerService.SelectionService.ModelSelections;
            if (modelSelections == null || 0 == modelSelections.Length)
            {
                return SelectionKind.Empty;
            }
            Type type = modelSelections[0].GetType();
            foreach (IModel model in modelSelections)
            {
                if (model.GetType() != type)
                {
                    if (model.GetType() == typeof(SelectFieldModel) || type == typeof(SelectFieldModel))
                    {
                        return SelectionKind.MixedFields;
                    }
                    return SelectionKind.Other;
                }
            }
            if (typeof(SimpleTableModel).IsAssignableFrom(type))
            {
                return SelectionKind.Table;
            }
            if (type == typeof(JoinLinkModel))
            {
                return SelectionKind.JoinLink;
            }
            if (type == typeof(SelectFieldModel))
            {
                return SelectionKind.Field;
            }
            return SelectionKind.Other;
        }

        internal bool HasMultipleModelsSelected()
        {
            IModel[] modelSelections = diagram.ControllerService.SelectionService.ModelSelections;
            return modelSelections != null && 1 < modelSelections.Length;
        }

        internal void CopySelection()
        {
            diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(CopyAction)).Execute();
        }

        /// <summary>
        /// The diagram's own paste runs first, at the given point or at its default place when the
        /// point is empty. Otherwise clipboard ids are added: a list is added without position, and
        /// a single id first gets a pending table placed at the converted point, which the rebuild
        /// caused by the add then takes over.
        /// </summary>
        internal void PasteAtPoint(Point point)
        {
            PasteAction pasteAction = (PasteAction)diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(PasteAction));
            if (((DiagramAction)pasteAction).Enabled)
            {
                if (point.IsEmpty)
                {
                    ((DiagramAction)pasteAction).Execute();
                }
                else
                {
                    pasteAction.Execute(diagram.ViewService.ViewUtils.ScreenToWorldPoint(point));
                }
                return;
            }
            IList<string> list = null;
            string text = null;
            IDataObject dataFromClipboard = MiscUtils.GetDataFromClipboard();
            if (dataFromClipboard != null)
            {
                if (dataFromClipboard.GetDataPresent("CF_DATA_OBJECT_IDS"))
                {
                    list = dataFromClipboard.GetData("CF_DATA_OBJECT_IDS") as IList<string>;
                }
                else if (dataFromClipboard.GetDataPresent("CF_DATA_OBJECT_ID"))
                {
                    text = dataFromClipboard.GetData("CF_DATA_OBJECT_ID") as string;
                }
            }
            if (list != null)
            {
                AddDbObjectsFromMonikers(list, false);
                return;
            }
            if (!string.IsNullOrEmpty(text))
            {
                pendingTable = new SimpleTableModel();
                ((Model)pendingTable).Location = diagram.ViewService.ViewUtils.ScreenToWorldPoint(point);
                AddDbObjectFromMoniker(text, false);
            }
        }

        /// <summary>
        /// Describes objects in batches of consecutive monikers that share a first part, the group.
        /// Groups A, A, B give two describe calls, while A, B, A give three. Each moniker is then
        /// added in order, stopping with false at the first cancelled add; the earlier adds stay in
        /// place. An empty list still makes one describe call with a null group and no objects.
        /// </summary>
        internal bool AddDbObjectsFromMonikers(IList<string> dbObjectMonikers, bool collectOnly)
        {
            ISchemaObjectNameConverter nameConverter = QueryBuilder.vqyTVPGl67().NameConverter;
            IDbObjectDescriber describer = ServiceManager.GetContainer(QueryBuilder.ConnectionSupport.Provider).Resolve<IDbObjectDescriber>(new object[0]);
            describer.ForceRefresh = false;
            describer.ConnectionSupport = QueryBuilder.ConnectionSupport;
            describer.DatabaseName = QueryBuilder.ConnectionSupport.Database;
            List<IDbObject> list = new List<IDbObject>();
            string groupName = null;
            for (int i = 0; i < dbObjectMonikers.Count; i++)
            {
                string[] parts = DocumentUtils.SplitMoniker(dbObjectMonikers[i], nameConverter.IdentQuoteBegin, nameConverter.IdentQuoteEnd);
                if (groupName != parts[0])
                {
                    if (0 < list.Count)
                    {
                        DescribeObjects(describer, list.ToArray(), QueryBuilder.vqyTVPGl67().Analyzer.StatementSupport.GetGroupsToDescribe(groupName), groupName);
                        list.Clear();
                    }
                    groupName = parts[0];
                }
                list.Add(QueryBuilder.ConnectionSupport.CreateObjectByType(parts[1], true, false, true, null, new string[] { groupName }));
            }
            DescribeObjects(describer, list.ToArray(), QueryBuilder.vqyTVPGl67().Analyzer.StatementSupport.GetGroupsToDescribe(groupName), groupName);
            foreach (string moniker in dbObjectMonikers)
            {
                if (AddDbObjectFromMoniker(moniker, collectOnly) == null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Splits the moniker into group, object name and connection. It switches the connection
        /// first, so an empty query builder can adopt the moniker's connection. It queues an
        /// optional target-table action and then the AddTable action. With collectOnly the list is
        /// returned unexecuted. A cancelled ExecuteActions yields null, but a cancellation thrown
        /// by AddTargetTableAction, which runs before the try, reaches the caller.
        /// </summary>
        internal IList<ISelectStatementUndoUnit> AddDbObjectFromMoniker(string moniker, bool collectOnly)
        {
            ISchemaObjectNameConverter nameConverter = QueryBuilder.vqyTVPGl67().NameConverter;
            string[] parts = DocumentUtils.SplitMoniker(moniker, nameConverter.IdentQuoteBegin, nameConverter.IdentQuoteEnd);
            SwitchConnection(parts[2]);
            List<ISelectStatementUndoUnit> list = new List<ISelectStatementUndoUnit>(2);
            AddTargetTableAction(list);
            ISelectStatementUndoUnit item = new StringAction(ActionType.AddTable, null, parts[1], string.Empty, QueryBuilder);
            list.Add(item);
            if (collectOnly)
            {
                return list;
            }
            try
            {
                QueryBuilder.ExecuteActions(list);
            }
            catch (OperationCanceledException)
            {
                return null;
            }
            return list;
        }

        internal void CutSelection()
        {
            diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(CutAction)).Execute();
        }

        /// <summary>
        /// Only for an empty INSERT ... SELECT: the user is asked for the target table, with the
        /// script's database preselected when one is set. Cancelling the dialog throws
        /// OperationCanceledException. Confirming without a table adds no action.
        /// </summary>
        private void AddTargetTableAction(List<ISelectStatementUndoUnit> actions)
        {
            if (QueryBuilder.IsEmpty && QueryBuilder.StatementType == DesignStatementType.InsertResults)
            {
                TableDestinationForm tableDestinationForm = new TableDestinationForm(QueryBuilderSR.ChooseTable, QueryBuilder.ConnectionSupport, true);
                if (!string.IsNullOrEmpty(QueryBuilder.vqyTVPGl67().Analyzer.ScriptState.Database))
                {
                    ((IBindablePropertyProvider<DestinationProperty>)tableDestinationForm.IDestination).SetProperty(DestinationProperty.Database, QueryBuilder.vqyTVPGl67().Analyzer.ScriptState.Database);
                }
                if (tableDestinationForm.ShowDialog() != DialogResult.OK)
                {
                    throw new OperationCanceledException();
                }
                IDbTable dbTable = (IDbTable)((IBindablePropertyProvider<DestinationProperty>)tableDestinationForm.IDestination).GetProperty(DestinationProperty.Table);
                if (dbTable != null)
                {
                    actions.Add(new StringAction(ActionType.SetTargetTable, GetCurrentStatement(), ((IDbObject)dbTable).FullName, string.Empty, QueryBuilder));
                }
            }
        }

        /// <summary>
        /// The temporary handler cancels each group not in the given list, and a null list lets
        /// every group through. It is removed in finally because AddDbObjectsFromMonikers reuses
        /// one describer across batches, and leftover handlers would otherwise pile up.
        /// </summary>
        private static void DescribeObjects(IDbObjectDescriber describer, IDbObject[] objects, List<string> groups, string groupName)
        {
            EventHandler<GroupDescribingEventArgs> eventHandler = delegate (object sender, GroupDescribingEventArgs args)
            {
                args.Cancel = groups != null && !groups.Contains(args.GroupName);
            };
            describer.Criteria = objects;
            describer.GroupDescribing += eventHandler;
            describer.GroupName = groupName;
            try
            {
                ((IAsyncOperation)describer).Invoke();
            }
            finally
            {
                describer.GroupDescribing -= eventHandler;
            }
        }

        /// <summary>
        /// Only an empty query builder with a document whose connection name differs is switched.
        /// The connection is searched by name in the connection service. When none matches, the
        /// document keeps its current connection.
        /// </summary>
        private void SwitchConnection(string connectionName)
        {
            if (QueryBuilder.IsEmpty && QueryBuilder.Document != null && ((IContainerObject)QueryBuilder.ConnectionSupport).Name != connectionName)
            {
                IDataConnection dataConnection = null;
                foreach (IDataConnection current in (IEnumerable)ServiceManager.GetService<IDataConnectionService>())
                {
                    if (current.Name == connectionName)
                    {
                        dataConnection = current;
                        break;
                    }
                }
                if (dataConnection != null)
                {
                    ((IConnectable)QueryBuilder.Document).ConnectionSupport = dataConnection.ConnectionSupport;
                }
            }
        }

        /// <summary>
        /// Starts from the primary selection, or the root, and climbs to the first selectable
        /// controller. On the root, or with no selection, the popup gets the root model plus the
        /// click position in host coordinates. IsCommandInfoValid's SyncDocOutline rule and OnPaste
        /// rely on that pair. Otherwise each selected model is replaced by its statement source,
        /// falling back to the model when that is null.
        /// </summary>
        private void OnDiagramPopup(object sender, DiagramPopupMenuEventArgs args)
        {
            ControllerService controllerService = diagram.ControllerService;
            Point screen = host.PointToScreen(args.Position);
            Controller controller = controllerService.SelectionService.PrimarySelection ?? controllerService.RootController;
            while (!controller.CanSelect() && controller.Parent != null)
            {
                controller = controller.Parent;
            }
            IModel[] modelSelections = controllerService.SelectionService.ModelSelections;
            object[] selected;
            if (controller == controllerService.RootController || modelSelections == null)
            {
                selected = new object[] { diagram.ModelService.RootModel, args.Position };
            }
            else
            {
                selected = new object[modelSelections.Length];
                for (int i = 0; i < modelSelections.Length; i++)
                {
                    selected[i] = ResolveModelSource(modelSelections[i]);
                    if (selected[i] == null)
                    {
                        selected[i] = modelSelections[i];
                    }
                }
            }
            ((IPopupService)ServiceManager.CommandBars).ShowPopup(screen, (ICollection)selected, this);
        }

        /// <summary>
        /// Names a table in the join command text only when exactly one join link is selected.
        /// LeftJoin takes the table from iPMXbtgtWD() and RightJoin takes RightTable. A second link
        /// resets the choice, so a generic placeholder is shown instead. The same text is used for
        /// the caption and the tooltip.
        /// </summary>
        private void UpdateJoinCommandText(ICommand command)
        {
            IModel[] modelSelections = diagram.ControllerService.SelectionService.ModelSelections;
            SelectTableModel selectTableModel = null;
            if (modelSelections != null && 0 != modelSelections.Length)
            {
                for (int i = 0; i < modelSelections.Length; i++)
                {
                    JoinLinkModel joinLinkModel = modelSelections[i] as JoinLinkModel;
                    if (joinLinkModel != null)
                    {
                        if (selectTableModel != null)
                        {
                            selectTableModel = null;
                            break;
                        }
                        if (command.Name == "LeftJoin")
                        {
                            selectTableModel = joinLinkModel.iPMXbtgtWD();
                        }
                        else if (command.Name == "RightJoin")
                        {
                            selectTableModel = joinLinkModel.RightTable;
                        }
                    }
                }
            }
            string text = (selectTableModel != null) ? selectTableModel.Identifier : ((command.Name == "LeftJoin") ? QueryBuilderSR.TableInBracketsLeft : QueryBuilderSR.TableInBracketsRight);
            command.Text = command.ToolTip = string.Format(CultureInfo.CurrentCulture, QueryBuilderSR.SelectAllRows, new object[] { text });
        }

        /// <summary>
        /// Routing order: commands listed in hostCommands go to the host, with join captions
        /// refreshed afterwards; names starting with "DesignType" go to the query builder;
        /// everything else goes to the base provider. InvokeCommand below uses the same order.
        /// </summary>
        public override CommandStatus UpdateCommand(ICommand command, object parameter)
        {
            if (hostCommands.Contains(command.Name))
            {
                CommandStatus commandStatus = host.UpdateCommand(command, parameter);
                if (command.Name == "LeftJoin" || command.Name == "RightJoin")
                {
                    UpdateJoinCommandText(command);
                }
                return commandStatus;
            }
            if (command.Name.StartsWith("DesignType", StringComparison.Ordinal))
            {
                return QueryBuilder.UpdateCommand(command, parameter);
            }
            return base.UpdateCommand(command, parameter);
        }

        public override CommandStatus InvokeCommand(ICommand command, object parameter)
        {
            if (hostCommands.Contains(command.Name))
            {
                return host.InvokeCommand(command, parameter);
            }
            if (command.Name.StartsWith("DesignType", StringComparison.Ordinal))
            {
                return QueryBuilder.InvokeCommand(command, parameter);
            }
            return base.InvokeCommand(command, parameter);
        }

        /// <summary>
        /// Non-database objects count only when they are a SelectStatement. Database objects count
        /// when their ObjectType appears in the list returned by mGSTBIcybI().
        /// </summary>
        private bool IsSupportedDbObject(object item)
        {
            IDbObject dbObject = item as IDbObject;
            if (dbObject == null)
            {
                return item is SelectStatement;
            }
            return 0 <= Array.FindIndex(QueryBuilder.mGSTBIcybI(), (string objectType) => objectType == dbObject.ObjectType);
        }

        /// <summary>
        /// With a concrete command instance the check passes at once. Otherwise the parameter is
        /// treated as a list, and a single value is wrapped in one. Point entries, such as the
        /// position in OnDiagramPopup's root payload, are skipped. Branches that use &amp;= need
        /// every remaining item to pass, while branches that assign with = let the last non-Point
        /// item decide.
        /// </summary>
        protected override bool IsCommandInfoValid(CommandInfo commandInfo, object parameter, ICommand command)
        {
            if (command != null)
            {
                return true;
            }
            IList list = parameter as IList;
            if (list == null)
            {
                list = new object[] { parameter };
            }
            bool result = true;
            int subQueryCount = 0;
            // Counts select statements and subquery tables up front, so EditSubQuery and
            // ExecuteSubQuery can reject parameters that carry more than one subquery.
            foreach (object item in list)
            {
                if (item is SelectStatement || (item is SimpleTableModel && (item as SimpleTableModel).TableType == TableSourceType.Subquery))
                {
                    subQueryCount++;
                }
            }
            foreach (object item2 in list)
            {
                if (!(item2 is Point))
                {
                    bool isSelect = item2 is SelectStatement;
                    bool isDbObject = IsSupportedDbObject(item2);
                    bool isColumn = item2 is IDbColumn || item2 is SelectListItem;
                    IFieldModel fieldModel = item2 as IFieldModel;
                    SimpleTableModel simpleTableModel = item2 as SimpleTableModel;
                    string name = commandInfo.Command.Name;
                    if (name == "BringToFront" || name == "SendToBack")
                    {
                        result = isDbObject || simpleTableModel != null;
                    }
                    else if (name == "SelectAllColumns" || name == "UnselectAllColumns")
                    {
                        result &= isDbObject || simpleTableModel != null;
                    }
                    else if ("WrapToSubQuery" == name)
                    {
                        result &= CanWrapToSubQuery();
                    }
                    else if ("EditSubQuery" == name || "ExecuteSubQuery" == name)
                    {
                        // In an INSERT ... SELECT, ExecuteSubQuery is refused for database
                        // objects. Then exactly this item must be a select statement or a subquery
                        // table, and the whole list may hold at most one of those.
                        if ("ExecuteSubQuery" == name && QueryBuilder.CurrentStatementType == DesignStatementType.InsertResults)
                        {
                            result &= !(item2 is IDbObject);
                        }
                        if (result)
                        {
                            if (1 < subQueryCount)
                            {
                                result = false;
                            }
                            else if (!(isSelect || (null != simpleTableModel && simpleTableModel.TableType == TableSourceType.Subquery)))
                            {
                                result = false;
                            }
                        }
                    }
                    else if ("WrapToInsert" == name)
                    {
                        result &= CanWrapToInsert();
                    }
                    else if ("SortAsc" == name || "SortDesc" == name)
                    {
                        result &= isColumn;
                    }
                    else if ("AddToOutput" == name)
                    {
                        result &= isColumn || null != fieldModel;
                    }
                    else if ("LeftJoin" == name || "RightJoin" == name)
                    {
                        result &= item2 is JoinLinkModel;
                    }
                    else if ("Execute" == name || "GroupBy" == name || "ShowTabbedEditor" == name || "ExecuteCurrent" == name || "CreateSubquery" == name)
                    {
                        result &= item2 is RootModel;
                    }
                    else if ("LayoutDiagram" == name)
                    {
                        result = !isColumn && !(item2 is JoinLinkModel);
                    }
                    else if ("AlignToGrid" == name)
                    {
                        result = null == fieldModel || !(fieldModel.Name == DbStringsRes.AllColumns);
                    }
                    else if ("ShowProperties" == name)
                    {
                        result = null == fieldModel || !(fieldModel.Name == DbStringsRes.AllColumns) || 1 == list.Count;
                    }
                    else if ("SyncDocOutline" == name)
                    {
                        // Passes for a single item, or for the [RootModel, Point] pair built by
                        // OnDiagramPopup when the background is right-clicked.
                        result = 1 == list.Count || (2 == list.Count && list[0] is RootModel && list[1] is Point);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Fills hostCommands and registers each command's group, id and control type. QueryBuilder
        /// is read through host, so AttachDiagram must already have run. The DesignType combo, its
        /// entries and WrapToInsert are registered only when the language service supports DML
        /// expressions.
        /// </summary>
        protected override void Initialize(string componentName, string registeredComponent)
        {
            base.Initialize(componentName, registeredComponent);
            hostCommands = new List<string>(new string[] { "ShowProperties", "SyncDocOutline", "LayoutDiagram", "RemoveFromDiagram", "SelectAllColumns", "UnselectAllColumns", "BringToFront", "SendToBack", "AlignToGrid", "SortAsc", "SortDesc", "AddToOutput", "LeftJoin", "RightJoin", "Execute", "ExecuteCurrent", "GroupBy", "ShowTabbedEditor", "RemoveFilter", "ShowOptions", "CreateSubquery", "EditSubQuery", "ExecuteSubQuery", "WrapToSubQuery", "WrapToInsert" });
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
            if (QueryBuilder.HeZTFIrl06() != null && ((LanguageServiceBase)QueryBuilder.HeZTFIrl06()).SupportsDmlExpressions)
            {
                base.RegisterCommandInfo("DesignType", "QueryBuilder", 105, CommandBarControlType.ComboBox);
                base.RegisterCommandInfo("DesignTypeSelect", "QueryBuilder", "DesignType", "QueryBuilder", 10, CommandBarControlType.Button);
                base.RegisterCommandInfo("DesignTypeInsertResults", "QueryBuilder", "DesignType", "QueryBuilder", 20, CommandBarControlType.Button);
                base.RegisterCommandInfo("DesignTypeInsertValues", "QueryBuilder", "DesignType", "QueryBuilder", 30, CommandBarControlType.Button);
                base.RegisterCommandInfo("DesignTypeUpdate", "QueryBuilder", "DesignType", "QueryBuilder", 40, CommandBarControlType.Button);
                base.RegisterCommandInfo("DesignTypeDelete", "QueryBuilder", "DesignType", "QueryBuilder", 50, CommandBarControlType.Button);
            }
            base.RegisterCommandInfo("EditSubQuery", "QueryBuilder", 110, CommandBarControlType.Button);
            base.RegisterCommandInfo("ExecuteSubQuery", "QueryBuilder", 115, CommandBarControlType.Button);
            base.RegisterCommandInfo("WrapToSubQuery", "QueryBuilder", 430, CommandBarControlType.Button);
            if (QueryBuilder.HeZTFIrl06() != null && ((LanguageServiceBase)QueryBuilder.HeZTFIrl06()).SupportsDmlExpressions)
            {
                base.RegisterCommandInfo("WrapToInsert", "QueryBuilder", 440, CommandBarControlType.Button);
            }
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
        /// Most handlers are registered on the host as an ICommandTarget, while Cut, Copy and Paste
        /// are registered on this provider itself. AttachDiagram calls this, so host and diagram
        /// are already set.
        /// </summary>
        private void InitializeCommandHandlers()
        {
            new DiagramCommandHandlers(diagram, host, this);
            ICommandTarget commandTarget = (ICommandTarget)host;
            commandTarget.RegisterCommandHandlers("SelectAll", "Standard", OnSelectAll, OnUpdateSelectAll);
            commandTarget.RegisterCommandHandlers("SortAsc", "QueryBuilder", OnSortAsc, OnUpdateSort);
            commandTarget.RegisterCommandHandlers("SortDesc", "QueryBuilder", OnSortDesc, OnUpdateSort);
            commandTarget.RegisterCommandHandlers("AddToOutput", "QueryBuilder", OnAddToOutput, OnUpdateAddToOutput);
            commandTarget.RegisterCommandHandlers("LeftJoin", "QueryBuilder", OnLeftJoin, OnUpdateLeftJoin);
            commandTarget.RegisterCommandHandlers("RightJoin", "QueryBuilder", OnRightJoin, OnUpdateRightJoin);
            commandTarget.RegisterCommandHandlers("SelectAllColumns", "QueryBuilder", OnSelectAllColumns, OnUpdateSelectAllColumns);
            commandTarget.RegisterCommandHandlers("UnselectAllColumns", "QueryBuilder", OnUnselectAllColumns, OnUpdateUnselectAllColumns);
            commandTarget.RegisterCommandHandlers("RemoveFromDiagram", "Diagram", OnRemoveFromDiagram, OnUpdateRemoveFromDiagram);
            commandTarget.RegisterCommandHandlers("ParentQuery", "QueryBuilder", OnParentQuery, OnUpdateParentQuery);
            commandTarget.RegisterCommandHandlers("EditSubQuery", "QueryBuilder", OnEditSubQuery, null);
            commandTarget.RegisterCommandHandlers("ExecuteSubQuery", "QueryBuilder", OnExecuteSubQuery, null);
            commandTarget.RegisterCommandHandlers("RemoveFilter", "QueryBuilder", OnRemoveFilter, OnUpdateRemoveFilter);
            commandTarget.RegisterCommandHandlers("ShowOptions", "QueryBuilder", OnShowOptions, null);
            commandTarget.RegisterCommandHandlers("ShowProperties", "Standard", OnShowProperties, OnUpdateShowProperties);
            commandTarget.RegisterCommandHandlers("SyncDocOutline", "Standard", OnSyncDocOutline, OnUpdateSyncDocOutline);
            base.RegisterCommandHandlers("Cut", "Standard", OnCut, OnUpdateCut);
            base.RegisterCommandHandlers("Copy", "Standard", OnCopy, OnUpdateCopy);
            base.RegisterCommandHandlers("Paste", "Standard", OnPaste, OnUpdatePaste);
        }

        /// <summary>
        /// Checks the selected fields in order and stops quietly at the first model that is not a
        /// field, so only the leading fields decide. An empty selection counts as sorted.
        /// </summary>
        private bool AreSelectedFieldsSorted(OrderType orderType)
        {
            IModel[] modelSelections = diagram.ControllerService.SelectionService.ModelSelections;
            bool result = true;
            foreach (IModel model in modelSelections)
            {
                SelectFieldModel selectFieldModel = model as SelectFieldModel;
                if (selectFieldModel == null)
                {
                    break;
                }
                if (selectFieldModel.SortType != orderType)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// A null selection gives false and an empty one gives true. Comparison goes through
        /// JoinTypeComparer.wIK9vtpMk1 rather than ==, and only the leading join links are checked.
        /// </summary>
        private bool AreSelectedJoinsOfType(JoinType joinType)
        {
            IModel[] modelSelections = diagram.ControllerService.SelectionService.ModelSelections;
            if (modelSelections == null)
            {
                return false;
            }
            bool result = true;
            foreach (IModel model in modelSelections)
            {
                JoinLinkModel joinLinkModel = model as JoinLinkModel;
                if (joinLinkModel == null)
                {
                    break;
                }
                if (!JoinTypeComparer.wIK9vtpMk1(joinLinkModel.JoinType, joinType))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Refuses when the leading links already have this type, or when any of them has a join
        /// type that the statement support says takes no condition.
        /// </summary>
        private bool CanChangeSelectedJoins(JoinType joinType)
        {
            if (AreSelectedJoinsOfType(joinType))
            {
                return false;
            }
            IModel[] modelSelections = diagram.ControllerService.SelectionService.ModelSelections;
            if (modelSelections == null)
            {
                return false;
            }
            bool result = true;
            foreach (IModel model in modelSelections)
            {
                JoinLinkModel joinLinkModel = model as JoinLinkModel;
                if (joinLinkModel == null)
                {
                    break;
                }
                if (GetCurrentStatement().Analyzer.StatementSupport.GetJoinCondition(joinLinkModel.JoinType) == JoinCondition.None)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Starts at index 1, so the first field model of each table is never compared. Checking
        /// stops at the first selected model that is not a table.
        /// </summary>
        private bool AreAllColumnsSelected(bool selected)
        {
            IModel[] modelSelections = diagram.ControllerService.SelectionService.ModelSelections;
            foreach (IModel model in modelSelections)
            {
                SimpleTableModel simpleTableModel = model as SimpleTableModel;
                if (simpleTableModel == null)
                {
                    break;
                }
                for (int j = 1; j < simpleTableModel.Children[0].Children.Count; j++)
                {
                    if ((simpleTableModel.Children[0].Children[j] as IFieldModel).Selected != selected)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private void OnFocusChanged(object sender, EventArgs args)
        {
            QueryBuilder.t2WkXJpXWx();
        }

        private void OnShowOptions(ICommand command, ref CommandStatus status, object parameter)
        {
            ServiceManager.Options.EditOptions("QueryBuilder\\General");
        }

        /// <summary>
        /// When a text box has focus, the command is reported as unhandled instead of selecting
        /// diagram items.
        /// </summary>
        private void OnSelectAll(ICommand command, ref CommandStatus status, object parameter)
        {
            if (Control.FromHandle(UnsafeNativeMethods.GetFocus()) is TextBoxBase)
            {
                status = CommandStatus.Unhandled;
                return;
            }
            diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SelectAllAction)).Execute();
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
            // Enabled only for a table-only selection outside INSERT ... VALUES, and only while
            // some compared column is still unselected.
            command.Enabled = GetCurrentStatement() != null && GetCurrentStatement().StatementType != DesignStatementType.InsertValues && GetSelectionKind() == SelectionKind.Table && !AreAllColumnsSelected(true);
            command.Visible = true;
        }

        /// <summary>
        /// Casts every selected model to SimpleTableModel, relying on the update handler enabling
        /// the command only for table selections. Special fields are skipped, and all changes go
        /// into a single ExecuteActions call.
        /// </summary>
        private void OnSelectAllColumns(ICommand command, ref CommandStatus status, object parameter)
        {
            List<ISelectStatementUndoUnit> actions = new List<ISelectStatementUndoUnit>();
            foreach (SimpleTableModel simpleTableModel in diagram.ControllerService.SelectionService.ModelSelections)
            {
                for (int j = 0; j < simpleTableModel.Children[0].Children.Count; j++)
                {
                    IFieldModel fieldModel = simpleTableModel.Children[0].Children[j] as IFieldModel;
                    if (!fieldModel.Selected && !fieldModel.IsSpecial)
                    {
                        actions.Add(GetStatementHandler().CIOB2GS9Um(fieldModel, true));
                    }
                }
            }
            QueryBuilder.ExecuteActions(actions);
        }

        private void OnUpdateUnselectAllColumns(ICommand command, ref CommandStatus status, object parameter)
        {
            command.Enabled = GetCurrentStatement() != null && GetCurrentStatement().StatementType != DesignStatementType.InsertValues && GetSelectionKind() == SelectionKind.Table && !AreAllColumnsSelected(false);
            command.Visible = true;
        }

        private void OnUnselectAllColumns(ICommand command, ref CommandStatus status, object parameter)
        {
            List<ISelectStatementUndoUnit> actions = new List<ISelectStatementUndoUnit>();
            foreach (SimpleTableModel simpleTableModel in diagram.ControllerService.SelectionService.ModelSelections)
            {
                for (int j = 0; j < simpleTableModel.Children[0].Children.Count; j++)
                {
                    IFieldModel fieldModel = simpleTableModel.Children[0].Children[j] as IFieldModel;
                    if (fieldModel.Selected && !fieldModel.IsSpecial)
                    {
                        actions.Add(GetStatementHandler().CIOB2GS9Um(fieldModel, false));
                    }
                }
            }
            QueryBuilder.ExecuteActions(actions);
        }

        /// <summary>
        /// When the diagram control lacks focus, status becomes Unhandled, which also forces
        /// Enabled to false. Selections involving fields cannot be removed from the diagram, and
        /// for RemoveFromDiagram visibility follows enablement.
        /// </summary>
        private void OnUpdateRemoveFromDiagram(ICommand command, ref CommandStatus status, object parameter)
        {
            DiagramAction action = diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(DeleteAction));
            if (!diagram.ViewService.DrawService.DiagramControl.ContainsFocus)
            {
                status = CommandStatus.Unhandled;
            }
            command.Enabled = CommandStatus.Handled == status && action.Visible && action.Enabled && GetSelectionKind() != SelectionKind.Field && GetSelectionKind() != SelectionKind.MixedFields;
            if (command.Name == "RemoveFromDiagram")
            {
                command.Visible = command.Enabled;
            }
        }

        private void OnRemoveFromDiagram(ICommand command, ref CommandStatus status, object parameter)
        {
            diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(DeleteAction)).Execute();
        }

        private void OnUpdateRightJoin(ICommand command, ref CommandStatus status, object parameter)
        {
            bool canChange = CanChangeSelectedJoins(JoinType.RightJoin);
            bool isSame = AreSelectedJoinsOfType(JoinType.RightJoin);
            UpdateJoinCommandText(command);
            IModel[] modelSelections = diagram.ControllerService.SelectionService.ModelSelections;
            bool singleSelection = null != modelSelections && 1 == modelSelections.Length;
            // Needs exactly one selected join link that either can switch to a right join or
            // already is one. Checked marks the second case, so OnRightJoin then clears the type
            // instead of setting it.
            command.Enabled = singleSelection && GetSelectionKind() == SelectionKind.JoinLink && (canChange || isSame);
            command.Checked = command.Enabled && isSame;
        }

        /// <summary>
        /// For a link with no condition, the user is asked to confirm first. Set is the opposite of
        /// Checked, so the same command both applies and removes the right join, limited to the
        /// joins the syntax schema supports.
        /// </summary>
        private void OnRightJoin(ICommand command, ref CommandStatus status, object parameter)
        {
            IList list = parameter as IList;
            JoinLinkModel joinLinkModel = (list != null) ? ((JoinLinkModel)list[0]) : null;
            if (joinLinkModel != null && joinLinkModel.Condition == null && !ServiceManager.Messages.AskQuestion((IWin32Window)null, QueryBuilderSR.AskCreateInvalidJoin))
            {
                return;
            }
            SetJoinTypeAction setJoinTypeAction = (SetJoinTypeAction)diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SetJoinTypeAction));
            setJoinTypeAction.Set = !command.Checked;
            setJoinTypeAction.JoinType = JoinType.RightJoin;
            setJoinTypeAction.SupportedJoins = (QueryBuilder.HeZTFIrl06().SyntaxSchema as SqlSyntaxSchema).Joins as IList<JoinType>;
            ((DiagramAction)setJoinTypeAction).Execute();
        }

        private void OnUpdateLeftJoin(ICommand command, ref CommandStatus status, object parameter)
        {
            bool canChange = CanChangeSelectedJoins(JoinType.LeftJoin);
            bool isSame = AreSelectedJoinsOfType(JoinType.LeftJoin);
            UpdateJoinCommandText(command);
            IModel[] modelSelections = diagram.ControllerService.SelectionService.ModelSelections;
            bool singleSelection = null != modelSelections && 1 == modelSelections.Length;
            // Same rules as OnUpdateRightJoin, applied to left joins.
            command.Enabled = singleSelection && GetSelectionKind() == SelectionKind.JoinLink && (canChange || isSame);
            command.Checked = command.Enabled && isSame;
        }

        /// <summary>
        /// Mirrors OnRightJoin for left joins, including the confirmation for links that have no
        /// condition.
        /// </summary>
        private void OnLeftJoin(ICommand command, ref CommandStatus status, object parameter)
        {
            IList list = parameter as IList;
            JoinLinkModel joinLinkModel = (list != null) ? ((JoinLinkModel)list[0]) : null;
            if (joinLinkModel != null && joinLinkModel.Condition == null && !ServiceManager.Messages.AskQuestion((IWin32Window)null, QueryBuilderSR.AskCreateInvalidJoin))
            {
                return;
            }
            SetJoinTypeAction setJoinTypeAction = (SetJoinTypeAction)diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SetJoinTypeAction));
            setJoinTypeAction.Set = !command.Checked;
            setJoinTypeAction.JoinType = JoinType.LeftJoin;
            setJoinTypeAction.SupportedJoins = (QueryBuilder.HeZTFIrl06().SyntaxSchema as SqlSyntaxSchema).Joins as IList<JoinType>;
            ((DiagramAction)setJoinTypeAction).Execute();
        }

        /// <summary>
        /// Hidden outside Select and INSERT ... SELECT. Disabled when the selection is not purely
        /// fields or contains an asterisk field. Checked when all leading selected fields already
        /// have this sort order.
        /// </summary>
        private void OnUpdateSort(ICommand command, ref CommandStatus status, object parameter)
        {
            if (GetCurrentStatement() == null || GetCurrentStatement().StatementType != DesignStatementType.Select && GetCurrentStatement().StatementType != DesignStatementType.InsertResults)
            {
                command.Visible = false;
                return;
            }
            bool hasAsterisk = false;
            IModel[] modelSelections = diagram.ControllerService.SelectionService.ModelSelections;
            if (modelSelections != null)
            {
                for (int i = 0; i < modelSelections.Length; i++)
                {
                    SelectFieldModel selectFieldModel = modelSelections[i] as SelectFieldModel;
                    if (selectFieldModel != null && selectFieldModel.IsAsterisk)
                    {
                        hasAsterisk = true;
                        break;
                    }
                }
            }
            command.Enabled = GetSelectionKind() == SelectionKind.Field && !hasAsterisk;
            command.Checked = command.Enabled && AreSelectedFieldsSorted("SortAsc" == command.Name ? OrderType.Ascending : OrderType.Descending);
        }

        /// <summary>
        /// Passes false to VxwE2ZwiIo when every selected field is already ascending and true
        /// otherwise, so repeating the command toggles the sort.
        /// </summary>
        private void OnSortAsc(ICommand command, ref CommandStatus status, object parameter)
        {
            SortAscendingAction sortAscendingAction = (SortAscendingAction)diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SortAscendingAction));
            sortAscendingAction.VxwE2ZwiIo(!AreSelectedFieldsSorted(OrderType.Ascending));
            ((DiagramAction)sortAscendingAction).Execute();
        }

        /// <summary>
        /// Same toggle as OnSortAsc, using aDmEpyfUZo and descending order.
        /// </summary>
        private void OnSortDesc(ICommand command, ref CommandStatus status, object parameter)
        {
            SortDescendingAction sortDescendingAction = (SortDescendingAction)diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SortDescendingAction));
            sortDescendingAction.aDmEpyfUZo = !AreSelectedFieldsSorted(OrderType.Descending);
            ((DiagramAction)sortDescendingAction).Execute();
        }

        /// <summary>
        /// Enabled when either the add or the remove action is available. Checked only when every
        /// leading selected field is already in the output, and that decides which action
        /// OnAddToOutput runs.
        /// </summary>
        private void OnUpdateAddToOutput(ICommand command, ref CommandStatus status, object parameter)
        {
            DiagramAction addAction = diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(AddToOutputAction));
            DiagramAction removeAction = diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(RemoveFromOutputAction));
            command.Enabled = command.Visible = (addAction.Enabled && addAction.Visible) || (removeAction.Enabled && removeAction.Visible);
            command.Checked = command.Enabled;
            if (!command.Enabled)
            {
                return;
            }
            IModel[] modelSelections = diagram.ControllerService.SelectionService.ModelSelections;
            foreach (IModel model in modelSelections)
            {
                IFieldModel fieldModel = model as IFieldModel;
                if (fieldModel == null)
                {
                    break;
                }
                if (!fieldModel.Selected)
                {
                    command.Checked = false;
                    break;
                }
            }
        }

        private void OnAddToOutput(ICommand command, ref CommandStatus status, object parameter)
        {
            DiagramAction action;
            if (command.Checked)
            {
                action = diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(RemoveFromOutputAction));
            }
            else
            {
                action = diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(AddToOutputAction));
            }
            action.Execute();
        }

        /// <summary>
        /// Enabled only when a statement other than the one returned by vqyTVPGl67() is current,
        /// and that statement exists.
        /// </summary>
        private void OnUpdateParentQuery(ICommand command, ref CommandStatus status, object parameter)
        {
            command.Enabled = QueryBuilder.CurrentStatement != QueryBuilder.vqyTVPGl67() && QueryBuilder.vqyTVPGl67() != null;
        }

        private void OnParentQuery(ICommand command, ref CommandStatus status, object parameter)
        {
            host.S0chji7Gjl();
        }

        private void OnEditSubQuery(ICommand command, ref CommandStatus status, object parameter)
        {
            // The first parameter entry is expected to be the subquery. IsCommandInfoValid's
            // EditSubQuery rule checks this against the parameter list.
            SelectStatement selectStatement = ((IList)parameter)[0] as SelectStatement;
            QueryBuilder.LJmkkiFM0x(selectStatement, true);
        }

        private void OnExecuteSubQuery(ICommand command, ref CommandStatus status, object parameter)
        {
            QueryBuilder.a1VkESOGwK((StatementBase)((IList)parameter)[0], null);
        }

        /// <summary>
        /// Each selected field that has a filter gets its own removal action from GuVB9x3qF5, run
        /// separately. Fields without a filter, and non-field models, are skipped.
        /// </summary>
        private void OnRemoveFilter(ICommand command, ref CommandStatus status, object parameter)
        {
            IModel[] modelSelections = diagram.ControllerService.SelectionService.ModelSelections;
            foreach (IModel model in modelSelections)
            {
                IFieldModel fieldModel = model as IFieldModel;
                if (fieldModel == null || string.IsNullOrEmpty(fieldModel.Filter))
                {
                    continue;
                }
                ISelectStatementUndoUnit selectStatementUndoUnit = GetStatementHandler().GuVB9x3qF5(fieldModel);
                if (selectStatementUndoUnit != null)
                {
                    QueryBuilder.DoAction(selectStatementUndoUnit);
                }
            }
        }

        /// <summary>
        /// After the first selection-kind check, visibility and enablement are worked out again
        /// from the fields. The command is enabled if any field has a filter, and visible if any
        /// field is not the all-columns entry. A selection holding only the all-columns field hides
        /// the command.
        /// </summary>
        private void OnUpdateRemoveFilter(ICommand command, ref CommandStatus status, object parameter)
        {
            command.Visible = GetSelectionKind() == SelectionKind.Field;
            if (!command.Visible)
            {
                return;
            }
            command.Enabled = false;
            command.Visible = false;
            IModel[] modelSelections = diagram.ControllerService.SelectionService.ModelSelections;
            foreach (IModel model in modelSelections)
            {
                IFieldModel fieldModel = model as IFieldModel;
                if (fieldModel != null)
                {
                    if (!string.IsNullOrEmpty(fieldModel.Filter))
                    {
                        command.Enabled = true;
                    }
                    if (fieldModel.Name != DbStringsRes.AllColumns)
                    {
                        command.Visible = true;
                    }
                }
            }
        }

        private void OnUpdateShowProperties(ICommand command, ref CommandStatus status, object parameter)
        {
            command.Text = DbStringsRes.PropertiesCaption;
            command.Enabled = command.Visible = QueryBuilder.Document != null;
        }

        private void OnShowProperties(ICommand command, ref CommandStatus status, object parameter)
        {
            ServiceManager.PropertyBrowser.Window.Activate();
        }

        private void OnUpdateSyncDocOutline(ICommand command, ref CommandStatus status, object parameter)
        {
            command.Enabled = command.Visible = true;
        }

        private void OnSyncDocOutline(ICommand command, ref CommandStatus status, object parameter)
        {
            IToolWindow toolWindow = ServiceManager.Windows.FindToolWindow(ShellToolWindows.Outline);
            if (toolWindow != null)
            {
                toolWindow.Activate();
            }
        }

        private void OnCopy(ICommand command, ref CommandStatus status, object parameter)
        {
            CopySelection();
        }

        private void OnUpdateCopy(ICommand command, ref CommandStatus status, object parameter)
        {
            command.Visible = IsClipboardVisible();
            command.Enabled = IsCopyEnabled();
        }

        private void OnCut(ICommand command, ref CommandStatus status, object parameter)
        {
            CutSelection();
        }

        private void OnUpdateCut(ICommand command, ref CommandStatus status, object parameter)
        {
            command.Visible = IsClipboardVisible();
            command.Enabled = IsCutEnabled();
        }

        /// <summary>
        /// The trailing Point comes from OnDiagramPopup's root payload. Without one, Point.Empty
        /// makes the diagram paste at its default place, and a single-id clipboard paste places its
        /// pending table at the converted (0, 0) point.
        /// </summary>
        private void OnPaste(ICommand command, ref CommandStatus status, object parameter)
        {
            Point point = Point.Empty;
            object[] array = parameter as object[];
            if (array != null && array[array.Length - 1] is Point)
            {
                point = (Point)array[array.Length - 1];
            }
            PasteAtPoint(point);
        }

        private void OnUpdatePaste(ICommand command, ref CommandStatus status, object parameter)
        {
            command.Visible = IsPasteVisible();
            command.Enabled = IsPasteEnabled();
        }
    }
}
