/*
 * Keeps a query designer's diagram in step with the SQL statement being designed, and turns
 * diagram gestures back into statement edits. Attach wires the diagram's actions, layout, add-in,
 * root model, undo manager and watermark, and maps each statement type to a model adapter. Each
 * StatementChanged event then runs Synchronize, which reuses, creates, updates or deletes table,
 * field and join-link models to match the statement, and lays out the tables it created. Drops,
 * pastes, column toggles, sorts and join changes go the other way, as query builder actions whose
 * statement changes start the next synchronization. As a popup provider it sends commands listed
 * in viewCommands to the view, names starting with "DesignType" to the query builder, and the rest
 * to the base provider. Attach must run before members that read the view or Diagram, and
 * Initialize before UpdateCommand or InvokeCommand, which read viewCommands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Devart;
using Devart.Common;
using Devart.Common.UI;
using Devart.Common.UI.ActiveFind;
using Devart.Data;
using Devart.SytaTor;
using Devart.SytaTor.Controls;
using Devart.SytaTor.Diagramming;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;
using Devart.Diagram;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.UI;
using Devart.Shell.Common.Utils;
using Devart.Shell.Core.Interfaces.Services.Command;
using Devart.Shell.IntegrationUtils;
using Devart.Shell.Scripting;
using System.Linq;
using ListExtensions = Devart.SytaTor.ListExtensions;
using Devart.SytaTor.Common;

namespace Devart.SytaTor.QueryBuilder.Designers
{
    /// <summary>
    /// <para>Represents <b>DiagramController</b> class that has Controller role of <see cref="QueryBuilderControl"/></para>
    /// </summary>
    /// <seealso cref="T:System.IDisposable"/>
    internal class DiagramController : PopupProvider, IDisposable
    {

        /// <summary>
        /// The view that supplies the query builder, the current statement, the table cache,
        /// command handling and parent-query navigation; set once in Attach.
        /// </summary>
        private IQueryDiagramView view;
        /// <summary>
        /// Created and registered in Attach, restyled by ApplyVisualStyle and unregistered in
        /// Dispose.
        /// </summary>
        private QueryDiagramAddIn addIn;
        /// <summary>
        /// True only while Synchronize runs for a change whose sender was the QueryBuilderControl;
        /// AddChildModel then adds children directly, and IsIdle reports false.
        /// </summary>
        private bool changedByControl;
        /// <summary>
        /// Nesting depth of BeginUpdate and EndUpdate pairs; EndUpdate never takes it below zero,
        /// and IsIdle needs it at zero.
        /// </summary>
        private int updateCount;
        /// <summary>
        /// Nesting depth of SuspendSynchronization; while it is above zero Synchronize does
        /// nothing, not even raise the synchronized event.
        /// </summary>
        private int lockCount;


        /// <summary>
        /// A table model made ahead of time, for example with a paste location, that the next
        /// SyncTable takes for a table that has no model yet; SyncTable clears it once it is used.
        /// </summary>
        private SimpleTableModel pendingTableModel;
        /// <summary>
        /// Table models SyncTable created during the current round; OnStatementChanged clears it
        /// before synchronizing and LayoutNewTables lays out what remains.
        /// </summary>
        private List<SimpleTableModel> newTables;
        /// <summary>
        /// Overlay that shows a drag hint while the diagram is empty; its hyperlink opens the
        /// Explorer tool window.
        /// </summary>
        private DiagramWatermarkDX watermark;
        /// <summary>
        /// Keyed by statement type and filled in Attach; GetAdapter indexes it directly, so a
        /// statement type outside the five keys throws KeyNotFoundException.
        /// </summary>
        private Dictionary<DesignStatementType, DiagramModelAdapter> adapters;
        private Devart.Diagram.Diagram diagram;

        /// <summary>
        /// Subscribers called after each completed synchronization; changed only through the
        /// compare-and-swap loops of AddSynchronized and RemoveSynchronized.
        /// </summary>
        private EventHandler synchronizedHandler;



        /// <summary>
        /// Command names answered by the view; null until Initialize fills it.
        /// </summary>
        private List<string> viewCommands = null;

        #region public methods

        /// <summary>
        /// <para>Initial constructor of <see cref="DiagramController"/></para>
        /// </summary>
        public DiagramController()
        {
            base.CommandGroup = "Standard";
        }

        /// <summary>
        /// Tears down what Attach set up: diagram services, then the add-in, then the diagram
        /// itself, then the base provider, so Diagram must already be set.
        /// </summary>
        public override void Dispose()
        {
            Diagram.RemoveAllServices();
            Diagram.UnregisterAddIn(addIn);
            Diagram.Dispose();
            base.Dispose();
        }

        #endregion

        #region Main

        /// <summary>
        /// True only when no update bracket is open and no control-raised change is being
        /// synchronized; OnStatementChanged opens a bracket for its whole run, so this is false
        /// throughout it.
        /// </summary>
        public bool IsIdle()
        {
            return !changedByControl && updateCount == 0;
        }
        /// <summary>
        /// Provides access to the current QueryBuilder.
        /// </summary>
        /// <value>QueryBuilder control.</value>
        public QueryBuilderControl QueryBuilder
        {
            get { return view.QueryBuilder; }
        }

        /// <summary>
        /// Reads the view service's current viewport so a caller can later hand it back to
        /// SetViewPort.
        /// </summary>
        internal ViewBookmark GetViewPort()
        {
            return Diagram.ViewService.CurrentViewPort;
        }

        /// <summary>
        /// Writes the viewport onto the root model rather than the view service, restoring a region
        /// taken from GetViewPort.
        /// </summary>
        internal void SetViewPort(ViewBookmark c)
        {
            Diagram.ModelService.RootModel.ViewPort = c;
        }

        internal Devart.Diagram.Diagram Diagram
        {
            get { return diagram; }
            private set { diagram = value; }
        }

        /// <summary>
        /// Counts every child of the root model, join links included, so one table or link makes
        /// the diagram non-empty.
        /// </summary>
        internal bool IsEmpty()
        {
            return Diagram.ModelService.RootModel.Children.Count == 0;
        }

        internal StatementBase GetStatement()
        {
            return view.GetCurrentStatement();
        }

        /// <summary>
        /// For an Insert statement this returns its subquery; for other types it casts with "as",
        /// so statements that are not a SelectStatement yield null. GetStatement must not return
        /// null here.
        /// </summary>
        internal SelectStatement GetSelectStatement()
        {
            if (GetStatement().StatementType != DesignStatementType.Insert)
            {
                return GetStatement() as SelectStatement;
            }
            return ((InsertStatement)GetStatement()).SubQuery;
        }


        /// <summary>
        /// Select and Insert share one adapter instance, as do Update and Delete, so the lookup
        /// picks behaviour by statement type rather than by statement.
        /// </summary>
        internal DiagramModelAdapter GetAdapter()
        {
            return adapters[GetStatement().StatementType];
        }

        /// <summary>
        /// Binds this controller to a view and a diagram; the steps below read the fields set
        /// first, so their order matters.
        /// </summary>
        public void Attach(IQueryDiagramView c, Devart.Diagram.Diagram e)
        {

            Diagram = e;
            view = c;

            // From here on every statement edit reaches OnStatementChanged and resynchronizes the
            // diagram.
            view.StatementChanged += OnStatementChanged;

            // Starts from the diagram's default action types and appends the query-specific
            // actions before assigning the combined list back to the action service.
            var p = e.ControllerService.InteractionService.ActionService;
            var f = Devart.Diagram.Diagram.GetDefaultActionTypes();

            f.Add(typeof(AddToOutputAction));
            f.Add(typeof(RemoveFromOutputAction));

            f.Add(typeof(SortAscendingAction));
            f.Add(typeof(SortDescendingAction));

            f.Add(typeof(SetJoinTypeAction));

            f.Add(typeof(EditFieldAction));
            f.Add(typeof(BestFitAction));

            p.ActionTypes = f;

            // Every focus change in the diagram is passed on to the query builder's selection
            // through OnFocusChanged.
            e.ControllerService.SelectionService.FocusChanged += new EventHandler(OnFocusChanged);

            // Registers the query layout, makes it the active one and routes links as straight
            // lines; LayoutNewTables and OnLayout use whatever layout is active.
            e.ControllerService.LayoutService.RegisterLayout(new QueryDiagramLayout(e.ControllerService));
            e.ControllerService.LayoutService.ActivateLayout<QueryDiagramLayout>();
            e.ControllerService.LayoutService.Router.ActivateRouteAlgorithm<StraightRouteAlgorithm>();


            addIn = new QueryDiagramAddIn();
            e.RegisterAddIn(addIn);


            // Puts the query builder into the model service under its own type, alongside the
            // fresh root model set next.
            e.ModelService.AddService(typeof(QueryBuilderControl), c.QueryBuilder);
            e.ControllerService.InteractionService.Popup += OnPopup;
            e.ModelService.RootModel = new RootModel();

            // Diagram operations share the query builder's undo manager object, so diagram and
            // statement changes go to one manager.
            e.ModelService.UndoManager = c.QueryBuilder.GetUndoManager();

            e.Options.PageOptions.VerticalOverlap = 0;
            e.Options.PageOptions.HorizontalOverlap = 0;
            e.Options.PrintOptions.CenterImage = true;
            // PrintGrid copies the new root model's GridEnabled once, here; ApplyVisualStyle later
            // changes GridEnabled without touching PrintGrid.
            e.Options.PrintOptions.PrintGrid = e.ModelService.RootModel.GridEnabled;
            // Grid snap and shadows come from the "QueryBuilder" options; a stored value that is
            // not a Boolean would make these casts throw.
            Diagram.Options.ViewOptions.EnableGridSnap = (Boolean)ServiceManager.Options.GetValue("QueryBuilder", "EnableGridSnap");
            Diagram.Options.ViewOptions.EnableShadows = (Boolean)ServiceManager.Options.GetValue("QueryBuilder", "EnableShadows");

            // RegisterHandlers builds command handlers from the view and Diagram, so it has to
            // come after both are set.
            RegisterHandlers();

            // SyncTable and LayoutNewTables both use this list, so no synchronization can run
            // before Attach creates it.
            newTables = new List<SimpleTableModel>();



            watermark = new Devart.SytaTor.Diagramming.DiagramWatermarkDX(e);

            watermark.ShowOnEmptyDiagram = true;
            // A modal query builder shows a different hint text from a non-modal one.
            watermark.Text = c.QueryBuilder.IsModal ? QueryBuilderSR.DragFromModalExplorer : QueryBuilderSR.DragFromExplorer;

            watermark.Dock = DockStyle.Fill;
            watermark.BackColor = Color.Transparent;
            watermark.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            watermark.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;

            watermark.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(OnWatermarkHyperlinkClick);
            // The watermark is docked with a transparent background inside the diagram control,
            // covering its whole area.
            e.ViewService.DrawService.DiagramControl.Controls.Add(watermark);

            // Maps five statement types to three adapters: Select and Insert share the select
            // adapter, Delete and Update share the DML adapter, and Execute gets the plain base
            // adapter.
            adapters = new Dictionary<DesignStatementType, DiagramModelAdapter>(3);
            DiagramModelAdapter selectAdapter = new SelectDiagramModelAdapter(this);
            adapters[DesignStatementType.Select] = selectAdapter;
            adapters[DesignStatementType.Insert] = selectAdapter;
            adapters[DesignStatementType.Execute] = new DiagramModelAdapter(this);
            DiagramModelAdapter dmlAdapter = new DmlDiagramModelAdapter(this);
            adapters[DesignStatementType.Delete] = dmlAdapter;
            adapters[DesignStatementType.Update] = dmlAdapter;
        }
        #endregion

        #region Events

        /// <summary>
        /// Adds a handler without a lock: it combines the handler with the value last read and
        /// swaps it in only if the field still holds that value; otherwise CompareExchange returns
        /// the newer value and the loop retries with it.
        /// </summary>
        public void AddSynchronized(EventHandler c)
        {
            EventHandler e = synchronizedHandler;
            EventHandler f;
            do
            {
                f = e;
                EventHandler m = (EventHandler)Delegate.Combine(f, c);
                e = Interlocked.CompareExchange(ref synchronizedHandler, m, f);
            }
            while ((object)e != f);
        }

        /// <summary>
        /// Same compare-and-swap retry as AddSynchronized, using Delegate.Remove; removing a
        /// handler that is not subscribed leaves the delegate as it was.
        /// </summary>
        public void RemoveSynchronized(EventHandler c)
        {
            EventHandler e = synchronizedHandler;
            EventHandler f;
            do
            {
                f = e;
                EventHandler m = (EventHandler)Delegate.Remove(f, c);
                e = Interlocked.CompareExchange(ref synchronizedHandler, m, f);
            }
            while ((object)e != f);
        }


        #endregion Events

        #region Public methods

        /// <summary>
        /// <para>Creates registry for diagram original controllers and default controllers of <see cref="Devart.SytaTor.QueryBuilder"/> model</para>
        /// </summary>
        public static ControllerFactoryRegistry CreateControllerRegistry()
        {
            // Starts from the diagram's default registry; the RootModel entry is set through the
            // indexer, replacing the default mapping, while each query model type is added with
            // Add.
            ControllerFactoryRegistry c = Devart.Diagram.Diagram.GetDefaultControllerFactoryRegistry();
            c[typeof(RootModel)] = typeof(QBRootController);
            c.Add(typeof(SimpleTableModel), typeof(SimpleTableController));
            c.Add(typeof(SelectTableModel), typeof(SelectTableController));
            c.Add(typeof(DmlFieldModel), typeof(DmlFieldController));
            c.Add(typeof(SelectFieldModel), typeof(SelectFieldController));
            c.Add(typeof(FieldsModel), typeof(FieldsController));
            c.Add(typeof(JoinLinkModel), typeof(JoinLinkController));
            return c;
        }


        /// <summary>
        /// Lays out the tables created by the last synchronization, after dropping those named in
        /// the view's table cache. A full LayoutAction runs when the argument is true or when every
        /// table on the diagram is new; otherwise only the new tables are placed incrementally.
        /// Example: 3 tables, all new, gives a full layout; 5 tables with 2 new lays out just those
        /// 2.
        /// </summary>
        public void LayoutNewTables(bool c)
        {
            if (view.GetTableCache() != null)
            {
                // Drops new tables whose identifier is already in the view's table cache. The loop
                // runs down to index 0, so every entry is checked against the cache.
                for (int num = newTables.Count - 1; num >= 0; num--)
                {
                    foreach (TableCacheItem cacheItem in view.GetTableCache())
                    {
                        if (cacheItem.Name == newTables[num].Identifier)
                        {
                            newTables.RemoveAt(num);
                            break;
                        }
                    }
                }
            }
            if (newTables.Count > 0)
            {
                // The full layout also covers the first synchronization, where GetTableModels and
                // newTables hold the same number of tables.
                if (c || GetTableModels().Count == newTables.Count)
                {
                    Diagram.ControllerService.InteractionService.ActionService.ExecuteAction<Devart.Diagram.LayoutAction>();
                    return;
                }
                Diagram.ControllerService.LayoutService.IncrementalLayout(newTables.ToArray());
            }
        }

        /// <summary>
        /// Incremental unless every table on the diagram is new.
        /// </summary>
        public void LayoutNewTables()
        {
            LayoutNewTables(false);
        }

        /// <summary>
        /// Forwards to the selection service; OnStatementChanged pairs it with EndSelectionUpdate
        /// in a finally block.
        /// </summary>
        public void BeginSelectionUpdate()
        {
            Diagram.ControllerService.SelectionService.BeginUpdate();
        }

        public void EndSelectionUpdate()
        {
            Diagram.ControllerService.SelectionService.EndUpdate();
        }

        public void BeginUpdate()
        {
            updateCount++;
        }

        /// <summary>
        /// An unmatched EndUpdate leaves the count at zero instead of going negative.
        /// </summary>
        public void EndUpdate()
        {
            if (updateCount > 0)
            {
                updateCount--;
            }
        }

        public void SuspendSynchronization()
        {
            lockCount++;
        }

        /// <summary>
        /// Clamped at zero like EndUpdate, so an extra resume cannot leave the count negative.
        /// </summary>
        public void ResumeSynchronization()
        {
            if (lockCount > 0)
            {
                lockCount--;
            }
        }

        /// <summary>
        /// Decides whether dragged data can become tables on the diagram. In order: a DML statement
        /// that already has a target table takes nothing; a metadata object from another provider
        /// is refused; a single object id goes to IsObjectAllowed alone; otherwise the id list must
        /// be non-empty, hold one id for non-select statements, have an allowed first id, and share
        /// that id's server name throughout.
        /// </summary>
        internal bool CanDrop(IDataObject c)
        {
            // Any statement type other than Select and Insert is cast to DmlStatement here, so
            // only its TargetTable decides this first rejection.
            if (GetStatement() != null && GetStatement().StatementType != DesignStatementType.Select && GetStatement().StatementType != DesignStatementType.Insert && ((DmlStatement)GetStatement()).TargetTable != null)
            {
                return false;
            }
            IList<string> list;
            // The provider check runs only when the query builder has a connection and the data
            // carries a metadata object.
            if (QueryBuilder.ConnectionSupport != null && c.GetDataPresent("CF_META_DATA_OBJECT"))
            {
                var dbObject = c.GetData("CF_META_DATA_OBJECT") as Devart.SytaTor.IDbObject;
                if (dbObject != null && QueryBuilder.ConnectionSupport.Provider != ((Devart.SytaTor.IConnectionProvider)dbObject).ConnectionSupport.DataConnectionModel.Provider)
                {
                    return false;
                }
            }
            // The single-id format is checked before the list formats and returns at once, so it
            // skips the count and server-name checks below.
            if (c.GetDataPresent("CF_DATA_OBJECT_ID"))
            {
                return IsObjectAllowed((string)c.GetData("CF_DATA_OBJECT_ID"));
            }
            if (c.GetDataPresent("CF_DATA_OBJECT_IDS"))
            {
                list = c.GetData("CF_DATA_OBJECT_IDS") as IList<string>;
            }
            else if (c.GetDataPresent("CF_DATA_OBJECTS"))
            {
                list = new List<string>();
                // For a list of data objects, the single id of each nested data object is
                // collected into one list.
                foreach (IDataObject dataObject in (c.GetData("CF_DATA_OBJECTS") as IList<IDataObject>))
                {
                    list.Add((string)dataObject.GetData("CF_DATA_OBJECT_ID"));
                }
            }
            else
            {
                return false;
            }
            if (list.Count < 1)
            {
                return false;
            }
            // Statements other than Select and Insert accept one dropped table at a time.
            if (GetStatement() != null && GetStatement().StatementType != DesignStatementType.Select && GetStatement().StatementType != DesignStatementType.Insert && list.Count > 1)
            {
                return false;
            }
            string monikerName = list[0];
            // Only the first id goes through IsObjectAllowed; the rest only have to match its
            // server name.
            if (!IsObjectAllowed(list[0]))
            {
                return false;
            }
            // GetServerName gives null when there is no root statement, so every id then matches.
            string m = GetServerName(monikerName);
            foreach (string moniker in list)
            {
                if (GetServerName(moniker) != m)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The next SyncTable that finds no model for a table uses this one, so a location set on
        /// it before the add is kept.
        /// </summary>
        internal void SetPendingTable(SimpleTableModel c)
        {
            pendingTableModel = c;
        }

        /// <summary>
        /// The field's expression depends on the statement type, so the adapter for the current
        /// statement builds it.
        /// </summary>
        internal Expression GetFieldExpression(IFieldModel c)
        {
            return GetAdapter().GetFieldExpression(c);
        }

        /// <summary>
        /// Reapplies skin colours and grid and shadow options to the diagram inside one draw-update
        /// bracket, which is closed in finally even if a step throws.
        /// </summary>
        internal void ApplyVisualStyle()
        {
            Diagram.ViewService.DrawService.BeginUpdate();
            try
            {
                IVisualStyleService visualStyle = ServiceManager.VisualStyle;
                this.addIn.UpdateVisualStyle(visualStyle);
                Diagram.ViewService.Palette.OverviewResponsePen.Color = visualStyle.GetColor(SkinColors.OutlineDarkBorderColor);
                // Alpha 51 of 255 gives the overview highlight about 20 percent opacity over the
                // dark outline background.
                Diagram.ViewService.Palette.OverviewResponseColor = Color.FromArgb(51, visualStyle.GetColor(SkinColors.OutlineDarkBackColor));
                Diagram.ViewService.Palette.GridColor = visualStyle.GetColor(SkinColors.OutlineBorderColor);
                Diagram.ViewService.Palette.ResizePen.Color = visualStyle.GetColor(SkinColors.OutlineDarkBorderColor);
                Diagram.ViewService.Palette.PrimaryResizePen.Color = visualStyle.GetColor(SkinColors.OutlineHighBorderColor);
                // The chained assignment gives the resize brush and the background focus pen the
                // same outline background colour.
                Diagram.ViewService.Palette.ResizeBrush.Color = Diagram.ViewService.Palette.BackgroundFocusPen.Color = visualStyle.GetColor(SkinColors.OutlineBackColor);
                Pen defaultPen = Diagram.ViewService.Palette.DefaultPen;
                SolidBrush focusedPortBrush = Diagram.ViewService.Palette.FocusedPortBrush;
                Color selectedColor;
                // One chain hands the selected-background colour to the centred pen, focus pen,
                // default pen and focused port brush.
                Diagram.ViewService.Palette.CenteredPen.Color = selectedColor = Diagram.ViewService.Palette.FocusPen.Color = visualStyle.GetColor(SkinColors.OutlineSelectedBackColor);
                defaultPen.Color = (focusedPortBrush.Color = selectedColor);

                Diagram.Options.ViewOptions.EnableShadows = (Boolean)ServiceManager.Options.GetValue("QueryBuilder", "EnableShadows");
                IRootModel rootModel = Diagram.ModelService.RootModel;
                rootModel.GridEnabled = (Boolean)ServiceManager.Options.GetValue("QueryBuilder", "EnableGrid");
                // The grid size option is an Int32 count of pixels, wrapped in a pixel-unit
                // Dimension.
                rootModel.GridSize = new Dimension((Int32)(ServiceManager.Options.GetValue("QueryBuilder", "GridSize")), MeasurementUnits.PixelUnit);
                rootModel.BackgroundColor = Devart.Shell.ServiceManager.VisualStyle.GetColor(SkinColors.OutlineBackColor);
                rootModel.BackgroundEnabled = true;
                QueryDiagramSkin skin = new QueryDiagramSkin();
                skin.LoadColors();
                DiagramAppearance.Reset();
                // The old skin is removed before the new one is added, so the view service holds
                // one IDiagramSkin.
                Diagram.ViewService.RemoveService(typeof(IDiagramSkin));
                Diagram.ViewService.AddService(typeof(IDiagramSkin), skin);
                // With models present, the model binding is removed and restored so existing
                // shapes take up the new skin; query builder action execution stays suspended
                // meanwhile and is resumed in finally.
                if (rootModel.Children.Count > 0)
                {
                    QueryBuilder.SuspendActionExecution();
                    try
                    {
                        Diagram.ModelService.RemoveModelBinding();
                        Diagram.ModelService.RestoreModelBinding();
                    }
                    finally
                    {
                        QueryBuilder.ResumeActionExecution();
                    }

                }
            }
            finally
            {
                Diagram.ViewService.DrawService.EndUpdate();
            }
        }

        /// <summary>
        /// Collects the direct children of the root model that are SimpleTableModel or a subclass,
        /// in child order; join links and other models are left out.
        /// </summary>
        public List<SimpleTableModel> GetTableModels()
        {
            List<SimpleTableModel> list = new List<SimpleTableModel>();
            foreach (IModel item in Diagram.ModelService.RootModel.Children)
            {
                SimpleTableModel simpleTableModel = item as SimpleTableModel;
                if (simpleTableModel != null)
                {
                    list.Add(simpleTableModel);
                }
            }
            return list;
        }

        /// <summary>
        /// Builds an equality condition between two fields, each written as its FROM item's
        /// identifier, a dot and its validated column name, for example t1.ID = t2.ID. Both fields
        /// must sit two levels under a SelectTableModel, and a table whose alias is missing from
        /// the current FROM list throws TableNotFoundException.
        /// </summary>
        internal MultiOperation CreateJoinCondition(SelectFieldModel c, SelectFieldModel e)
        {
            string identifier = ((SelectTableModel)c.Parent.Parent).Identifier;
            string identifier2 = ((SelectTableModel)e.Parent.Parent).Identifier;
            FromListItem byAlias = QueryBuilder.CurrentSelectStatement.FromList.GetByAlias(identifier);
            if (byAlias == null)
            {
                throw new TableNotFoundException(identifier);
            }
            FromListItem byAlias2 = QueryBuilder.CurrentSelectStatement.FromList.GetByAlias(identifier2);
            if (byAlias2 == null)
            {
                throw new TableNotFoundException(identifier2);
            }
            // The result has no parent expression, so it is not part of any statement until a
            // caller puts it there.
            MultiOperation multiOperation = new MultiOperation(null) { Operators = {"Equality"} };
            Expression expression = new Expression(null)
            {
                Text = byAlias.GetIdentifier(IdentifierOptions.None) + "." + QueryBuilder.CurrentStatement.NameConverter.Validate(c.Name, ValidateOptions.RAW, null)
            };
            multiOperation.Add(expression);
            expression = new Expression(null)
            {
                Text = byAlias2.GetIdentifier(IdentifierOptions.None) + "." + QueryBuilder.CurrentStatement.NameConverter.Validate(e.Name, ValidateOptions.RAW, null)
            };
            multiOperation.Add(expression);
            return multiOperation;
        }

        /// <summary>
        /// Maps a diagram model to its statement-side object: a field to the column FindColumn
        /// locates in its table's source columns, or null if that table has no source info; a table
        /// to its source object; anything else, or a table without source info, to the model
        /// itself.
        /// </summary>
        internal object GetModelObject(IModel c)
        {
            IFieldModel iFieldModel = c as IFieldModel;
            if (iFieldModel != null)
            {
                SimpleTableModel simpleTableModel = c.Parent.Parent as SimpleTableModel;
                ITableSourceInfo iTableSourceInfo = GetTableSourceInfo(simpleTableModel);
                if (iTableSourceInfo == null)
                {
                    return null;
                }
                return StatementManipulations.FindColumn(iFieldModel.Name, GetStatement().NameConverter, iTableSourceInfo.Columns, GetStatement());
            }
            SimpleTableModel simpleTableModel2 = c as SimpleTableModel;
            if (simpleTableModel2 != null)
            {
                ITableSourceInfo iTableSourceInfo2 = GetTableSourceInfo(simpleTableModel2);
                if (iTableSourceInfo2 != null)
                {
                    return iTableSourceInfo2.Source;
                }
            }
            return c;
        }

        /// <summary>
        /// For Select and Insert the table is found in the FROM list by its identifier used as
        /// alias, giving null if absent. For other statements an inner-select table wraps the
        /// Insert statement's subquery and any other table gets the DML target table.
        /// </summary>
        internal ITableSourceInfo GetTableSourceInfo(SimpleTableModel c)
        {
            if (GetStatement().StatementType == DesignStatementType.Select || GetStatement().StatementType == DesignStatementType.Insert)
            {
                FromListItem byAlias = GetSelectStatement().FromList.GetByAlias(c.Identifier);
                if (byAlias != null)
                {
                    return byAlias.TableInfo;
                }
                return null;
            }
            if (c.TableType == TableSourceType.InnerSelect)
            {
                return new SimpleSubquerySourceInfo(((InsertStatement)GetStatement()).SubQuery);
            }
            return ((DmlStatement)GetStatement()).TargetTable;
        }

        /// <summary>
        /// First looks for a join drawn as one link whose left and right tables are the link's out
        /// and in ends, in that direction. Otherwise it takes the link's condition from
        /// FindJoinCondition and asks StatementManipulations for the join that holds it.
        /// </summary>
        internal JoinItem FindJoin(JoinLinkModel c)
        {
            foreach (JoinItem item in GetSelectStatement().JoinList)
            {
                ILinkableModel iLinkableModel = FindTableModel(item.LeftJoinItem.GetIdentifier());
                ILinkableModel iLinkableModel2 = FindTableModel(item.RightJoinItem.GetIdentifier());
                if (IsSingleLinkJoin(item) && c.OutModel == iLinkableModel && c.InModel == iLinkableModel2)
                {
                    return item;
                }
            }
            return StatementManipulations.FindJoinByCondition(FindJoinCondition(c));
        }

        /// <summary>
        /// Finds the expression a link stands for. A single-link join with matching ends gives its
        /// whole condition; otherwise each separate condition is tried, with two-operand operations
        /// resolved to field ends by ResolveLinkEnds and other conditions using the join's tables,
        /// matching in either direction. Null when nothing matches.
        /// </summary>
        internal Expression FindJoinCondition(JoinLinkModel c)
        {
            foreach (JoinItem item in GetSelectStatement().JoinList)
            {
                ILinkableModel iLinkableModel = FindTableModel(item.LeftJoinItem.GetIdentifier());
                ILinkableModel iLinkableModel2 = FindTableModel(item.RightJoinItem.GetIdentifier());
                if (IsSingleLinkJoin(item) && c.OutModel == iLinkableModel && c.InModel == iLinkableModel2)
                {
                    return item.Condition;
                }
                foreach (Expression conditionExpr in item.Conditions)
                {
                    ILinkableModel iLinkableModel3 = iLinkableModel;
                    ILinkableModel iLinkableModel4 = iLinkableModel2;
                    MultiOperation multiOperation = conditionExpr as MultiOperation;
                    if (multiOperation != null && multiOperation.Count == 2)
                    {
                        ResolveLinkEnds(item, multiOperation, ref iLinkableModel3, ref iLinkableModel4);
                    }
                    if ((c.OutModel == iLinkableModel3 && c.InModel == iLinkableModel4) || (c.OutModel == iLinkableModel4 && c.InModel == iLinkableModel3))
                    {
                        return conditionExpr;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True when the join is drawn as one table-to-table link for its whole condition, false
        /// when each condition gets its own link. Required joins are always single; None joins are
        /// single when they have no condition or a complex one; other joins only when their
        /// condition is complex.
        /// </summary>
        internal bool IsSingleLinkJoin(JoinItem c)
        {
            JoinCondition joinCondition = GetStatement().Analyzer.StatementSupport.GetJoinCondition(c.JoinType);
            switch (joinCondition)
            {
                case JoinCondition.Required:
                    return true;
                case JoinCondition.None:
                    if (c.Condition == null)
                    {
                        return true;
                    }
                    return HasComplexCondition(c.Condition);
                default:
                    return HasComplexCondition(c.Condition);
            }
        }

        /// <summary>
        /// Focuses and selects the named table's model, or the root model when no table has that
        /// identifier, and scrolls it into view only when a name was given and a controller exists.
        /// </summary>
        internal void FocusTable(string c)
        {
            IModel iModel = FindTableModel(c);
            if (iModel == null)
            {
                iModel = Diagram.ModelService.RootModel;
            }
            Diagram.ControllerService.GetControllerForModel(iModel).Execute(new FocusCommand());
            Devart.Diagram.Controller controllerForModel = Diagram.ControllerService.GetControllerForModel(iModel);
            Diagram.ControllerService.SelectionService.FocusedController = controllerForModel;
            Diagram.ControllerService.SelectionService.ModelSelections = new IModel[] { iModel };
            if (controllerForModel != null && c != null)
            {
                Diagram.ControllerService.EnsureControllerVisibility(controllerForModel, false);
            }
        }

        /// <summary>
        /// Picks which ends of a two-operand join condition the link runs between. Each operand is
        /// looked up as a field in the join group; when both land under the same parent, including
        /// both unresolved, the join's left and right tables are used. Otherwise the operand found
        /// later in the join group becomes the in end. Example: "b.id = a.id" with a at position 0
        /// and b at 1 gives 1 &gt; 0, so the swap makes a's field the out end.
        /// </summary>
        internal void ResolveLinkEnds(JoinItem c, Devart.SytaTor.LanguageService.StatementExpressions.MultiOperation e, ref ILinkableModel f, ref ILinkableModel m)
        {
            IList<JoinItem> p = GetSelectStatement().FindFirstJoinGroup(c);
            ILinkableModel iLinkableModel = f;
            ILinkableModel iLinkableModel2 = m;
            // An operand that does not resolve leaves its local copy at the end passed in, and its
            // position is -1.
            int num = FindOperandField(p, e[0], ref iLinkableModel);
            int num2 = FindOperandField(p, e[1], ref iLinkableModel2);
            if (((iLinkableModel != null) ? iLinkableModel.Parent : null) == ((iLinkableModel2 != null) ? iLinkableModel2.Parent : null))
            {
                f = FindTableModel(c.LeftJoinItem.GetIdentifier());
                m = FindTableModel(c.RightJoinItem.GetIdentifier());
                return;
            }
            // A second operand at -1 never causes a swap, so the operands keep their written
            // order.
            if (num2 >= 0 && num > num2)
            {
                f = iLinkableModel2;
                m = iLinkableModel;
                return;
            }
            f = iLinkableModel;
            m = iLinkableModel2;
        }

        /// <summary>
        /// Replays the stored settings of the given table models onto the statement: selected
        /// fields sorted by OutIndex, then grouped fields without an aggregate by GroupIndex, then
        /// sorted fields by OrderIndex. Every action is attempted, and the result is true only if
        /// all of them succeed.
        /// </summary>
        internal bool RestoreFields(IList<SimpleTableModel> c)
        {
            List<SelectFieldModel> list = new List<SelectFieldModel>();
            List<SelectFieldModel> list2 = new List<SelectFieldModel>();
            List<SelectFieldModel> list3 = new List<SelectFieldModel>();
            bool flag = true;
            foreach (SimpleTableModel item in c)
            {
                // Each table is cast to SelectTableModel and its first child is taken as the
                // fields container.
                foreach (SelectFieldModel child in ((SelectTableModel)item).Children[0].Children)
                {
                    if (child.Selected)
                    {
                        list.Add(child);
                    }
                    if (child.Grouped && string.IsNullOrEmpty(child.Aggregate))
                    {
                        list2.Add(child);
                    }
                    if (child.SortType != OrderType.None)
                    {
                        list3.Add(child);
                    }
                    new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.UpdateField, null, child.Filter, String.Empty, QueryBuilder);
                }
            }
            // Sorting by subtracting indexes puts smaller indexes first, so OutIndex 3 and 1 are
            // restored as 1 then 3.
            list.Sort((SelectFieldModel x, SelectFieldModel y) => x.OutIndex - y.OutIndex);
            list2.Sort((SelectFieldModel x, SelectFieldModel y) => x.GroupIndex - y.GroupIndex);
            list3.Sort((SelectFieldModel x, SelectFieldModel y) => x.OrderIndex - y.OrderIndex);
            foreach (SelectFieldModel c2 in list)
            {
                flag &= RestoreSelectedField(c2);
            }
            foreach (SelectFieldModel c3 in list2)
            {
                flag &= RestoreGroupedField(c3);
            }
            foreach (SelectFieldModel c4 in list3)
            {
                flag &= RestoreSortedField(c4);
            }
            return flag;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Copies hint, source text, object name, type, synonym flag and display text from the
        /// source info into the model. Only a non-select model takes the identifier here; a select
        /// model instead takes the alias when the source is a TableSourceInfo.
        /// </summary>
        private void UpdateTableModel(SimpleTableModel c, ITableSourceInfo e)
        {
            c.Hint = e.Hint;
            c.Source = e.GetSourceText(QueryBuilder.SqlGenerator);
            c.TableName = e.ObjectName;
            SelectTableModel selectTableModel = c as SelectTableModel;
            if (selectTableModel == null)
            {
                c.Identifier = e.Identifier;
            }
            else
            {
                TableSourceInfo tableSourceInfo = e as TableSourceInfo;
                if (tableSourceInfo != null)
                {
                    selectTableModel.Alias = tableSourceInfo.Alias;
                }
            }

            c.TableType = e.Type;
            c.IsSynonym = e.IsSynonym;
            c.DisplayText = e.DisplayText;
        }

        /// <summary>
        /// Gives a FROM item's position in the join list: left item of join i is 2i, right item is
        /// 2i+1, and -1 when absent. Example: the right item of the second join is 3. The first
        /// match wins, so an item used in several joins gets its earliest position.
        /// </summary>
        private static int GetJoinPosition(FromListItem c, IList<JoinItem> e)
        {
            for (int i = 0; i < e.Count; i++)
            {
                if (e[i].LeftJoinItem == c)
                {
                    return i * 2;
                }
                if (e[i].RightJoinItem == c)
                {
                    return i * 2 + 1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Allows a moniker only when a connection exists. An empty server part is allowed at once
        /// and skips the suitability check too. A named connection on another server, as judged by
        /// the provider's comparer, is allowed only when the query builder is empty and its
        /// document allows changing connection; then the statement support, when present, must
        /// accept the object for the current statement type.
        /// </summary>
        private bool IsObjectAllowed(string c)
        {
            if (QueryBuilder.ConnectionSupport == null)
            {
                return false;
            }
            string serverName = GetServerName(c);
            if (String.IsNullOrEmpty(serverName))
            {
                return true;
            }
            var firstOrDefault = ServiceManager.GetService<IDataConnectionService>().GetConnections().FirstOrDefault(delegate (Devart.SytaTor.IDataConnection p)
            {
                return p.Name == serverName;
            });

            // The comparer is resolved from the container of the query builder's own provider, not
            // the dropped object's.
            var iconnectionModelComparer = ServiceManager.GetContainer(QueryBuilder.ConnectionSupport.Provider).Resolve<IConnectionModelComparer>(new object[0]);
            bool flag;
            if (firstOrDefault != null && !iconnectionModelComparer.CompareServer(QueryBuilder.ConnectionSupport.DataConnectionModel, firstOrDefault.ConnectionSupport.DataConnectionModel))
            {
                flag = (QueryBuilder.IsEmpty && QueryBuilder.Document is Devart.SytaTor.IConnectable && ((Devart.SytaTor.IConnectable)QueryBuilder.Document).AllowChangeConnection);
            }
            else
            {
                flag = true;
            }
            return flag && (((QueryBuilder.CurrentStatement != null) ? QueryBuilder.CurrentStatement.Analyzer.StatementSupport : null) == null || QueryBuilder.CurrentStatement.Analyzer.StatementSupport.IsObjectSuitable(c, QueryBuilder.CurrentStatementType));
        }

        /// <summary>
        /// Rebuilds the diagram from a statement while synchronization is not suspended. Every
        /// model that should stay is collected in a list and RemoveObsoleteModels deletes the rest.
        /// The second argument sets changedByControl for the run; the third lets SynchronizeLinks
        /// reuse one unmatched link.
        /// </summary>
        private void Synchronize(StatementBase c, bool e, bool f)
        {
            if (lockCount == 0)
            {
                changedByControl = e;
                BeginUpdate();
                try
                {
                    List<IModel> list = new List<IModel>(50);
                    if (c == null)
                    {
                        // A null statement returns from inside the try: the finally still resets
                        // the flag and closes the update bracket, but no models are removed and
                        // the synchronized event is not raised.
                        return;
                    }
                    if (QueryBuilder.CurrentStatementType == DesignStatementType.Select || QueryBuilder.CurrentStatementType == DesignStatementType.Insert)
                    {
                        SynchronizeSelect(GetSelectStatement(), list, f);
                    }
                    else
                    {
                        SynchronizeDml(c, list, f);
                    }
                    // Runs after the table and link passes so that every model they kept or
                    // created is already in the list.
                    RemoveObsoleteModels(Diagram.ModelService.RootModel, list);
                }
                finally
                {
                    changedByControl = false;
                    EndUpdate();
                }
                // Reading the field into a local first means a handler removed on another thread
                // between the null check and the call cannot null out the delegate being invoked.
                EventHandler handler = synchronizedHandler;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// With a DML statement that has a target table, syncs that table and, for an Insert with a
        /// subquery, a second table for the subquery; with no target table nothing is kept and all
        /// models are removed.
        /// </summary>
        private void SynchronizeDml(StatementBase c, List<IModel> e, bool f)
        {
            DmlStatement dmlStatement = c as DmlStatement;
            if (dmlStatement != null && dmlStatement.TargetTable != null)
            {
                SyncTable(dmlStatement.TargetTable, e);
                InsertStatement insertStatement = c as InsertStatement;
                if (insertStatement != null && insertStatement.SubQuery != null)
                {
                    SyncTable(new SimpleSubquerySourceInfo(insertStatement.SubQuery), e);
                }
            }
        }

        /// <summary>
        /// Tables are synced before joins because AddJoinLinks finds its end tables through
        /// FindTableModel, which only sees models already on the diagram.
        /// </summary>
        private void SynchronizeSelect(SelectStatement c, List<IModel> e, bool f)
        {
            foreach (FromListItem fromListItem in c.FromList)
            {
                SyncTable(fromListItem.TableInfo, e);
            }
            // Candidate links are collected first, and SynchronizeLinks removes each one it
            // matches to an existing link.
            LinkedList<JoinLinkModel> linkedList = new LinkedList<JoinLinkModel>();
            foreach (JoinItem c2 in c.JoinList)
            {
                AddJoinLinks(c2, linkedList);
            }
            SynchronizeLinks(linkedList, e, f);
        }

        /// <summary>
        /// Matches existing links to candidates by their two ends in either direction: a match
        /// updates the existing link, keeps it, and drops the candidate. When reuse is allowed and
        /// exactly one existing link and one candidate are left, the old link takes the new join.
        /// Remaining candidates are added as new links; unmatched old links stay out of the keep
        /// list and are deleted later.
        /// </summary>
        private void SynchronizeLinks(ICollection<JoinLinkModel> c, IList<IModel> e, bool f)
        {
            List<JoinLinkModel> list = new List<JoinLinkModel>();
            foreach (IModel item in Diagram.ModelService.RootModel.Children)
            {
                bool flag = false;
                JoinLinkModel joinLinkModel = item as JoinLinkModel;
                if (joinLinkModel != null)
                {
                    foreach (JoinLinkModel joinLinkModel2 in c)
                    {
                        if ((joinLinkModel.InModel == joinLinkModel2.InModel && joinLinkModel.OutModel == joinLinkModel2.OutModel) || (joinLinkModel.OutModel == joinLinkModel2.InModel && joinLinkModel.InModel == joinLinkModel2.OutModel))
                        {
                            UpdateLink(joinLinkModel, joinLinkModel2.JoinType, joinLinkModel2.Condition, joinLinkModel2.OutModel, joinLinkModel2.InModel);
                            e.Add(joinLinkModel);
                            // Removing from the collection being enumerated is done just before
                            // the break, so the inner loop never moves on after the change.
                            c.Remove(joinLinkModel2);
                            flag = true;
                            break;
                        }
                    }
                    if (!flag)
                    {
                        list.Add(joinLinkModel);
                    }
                }
            }
            // Only a one-to-one leftover can be reused, so a replaced expression that changes two
            // joins gets new links instead.
            if (f && c.Count == 1 && list.Count == 1)
            {
                foreach (JoinLinkModel joinLinkModel3 in c)
                {
                    JoinLinkModel joinLinkModel4 = list[0];
                    UpdateLink(joinLinkModel4, joinLinkModel3.JoinType, joinLinkModel3.Condition, joinLinkModel3.OutModel, joinLinkModel3.InModel);
                    e.Add(joinLinkModel4);
                    c.Remove(joinLinkModel3);
                    break;
                }
            }
            foreach (JoinLinkModel joinLinkModel5 in c)
            {
                AddChildModel(Diagram.ModelService.RootModel, joinLinkModel5);
                e.Add(joinLinkModel5);
            }
        }

        /// <summary>
        /// Deletes through the model service's operation service rather than removing the child
        /// from its parent directly.
        /// </summary>
        private void DeleteModel(IModel c)
        {
            DeleteOperation operation = new DeleteOperation(c);
            Diagram.ModelService.OperationService.Execute(operation);
        }

        /// <summary>
        /// Walks the model tree depth first, from the last child backwards, so a deletion never
        /// shifts a child not yet visited. Fields containers are never deleted themselves but are
        /// always searched, so their fields not kept this round are removed.
        /// </summary>
        private void RemoveObsoleteModels(IModel c, IList<IModel> e)
        {
            for (int i = c.Children.Count - 1; i >= 0; i--)
            {
                if (!e.Contains(c.Children[i]) && !(c.Children[i] is FieldsModel))
                {
                    DeleteModel(c.Children[i]);
                }
                else
                {
                    RemoveObsoleteModels(c.Children[i], e);
                }
            }
        }

        /// <summary>
        /// Adds a child without a controller command when the change came from the control, when
        /// the parent is detached and not the root, when the parent is the fields container of a
        /// table not yet on the diagram, or when the child is a field; otherwise the parent's
        /// controller runs an AddChildCommand.
        /// </summary>
        internal void AddChildModel(IModel c, IModel e)
        {
            if (changedByControl || (c.Parent == null && c != Diagram.ModelService.RootModel) || (c.Parent is SimpleTableModel && ((SimpleTableModel)c.Parent).Parent == null) || e is IFieldModel)
            {
                c.AddChild(e);
                return;
            }
            Diagram.ControllerService.GetControllerForModel(c).Execute(new AddChildCommand(e, true));
        }

        /// <summary>
        /// Puts the adapter's special field, if any, at index 0 and one field per source column at
        /// the following indexes, and adds each to the keep list. Example: a special field and
        /// three columns give indexes 0 to 3.
        /// </summary>
        private void AddFields(SimpleTableModel c, ITableSourceInfo e, IList<IModel> f)
        {
            int num = 0;
            IFieldModel iFieldModel = GetAdapter().CreateSpecialField(c, e);
            if (iFieldModel != null)
            {
                f.Add(iFieldModel);
                num++;
            }
            foreach (object current in e.Columns)
            {
                iFieldModel = GetAdapter().CreateField();
                GetAdapter().FillField(current, e, iFieldModel);
                // The model AddField returns, not necessarily the one just created, goes into the
                // keep list.
                f.Add(GetAdapter().AddField(iFieldModel, c, num++));
            }
        }

        /// <summary>
        /// Finds or creates the table's model, refreshes it, adds it to the diagram when new, adds
        /// its fields and keeps it. A pending model is used before a new one is made, and only
        /// newly made models go into newTables for layout.
        /// </summary>
        private void SyncTable(ITableSourceInfo c, IList<IModel> e)
        {
            SimpleTableModel simpleTableModel = FindTableModel(c.Identifier);
            if (simpleTableModel == null)
            {
                if (pendingTableModel != null)
                {
                    simpleTableModel = pendingTableModel;
                    pendingTableModel = null;
                }
                else
                {
                    simpleTableModel = GetAdapter().CreateTableModel();
                    newTables.Add(simpleTableModel);
                }
            }
            simpleTableModel.Identifier = c.Identifier;
            // Whether the display text changed is read before UpdateTableModel overwrites it, so
            // AdjustMaxSize can react to it below.
            bool flag = simpleTableModel.DisplayText != c.DisplayText;
            UpdateTableModel(simpleTableModel, c);
            int num = simpleTableModel.Children[0].Children.Count;
            if (simpleTableModel.Parent == null)
            {
                AddChildModel(Diagram.ModelService.RootModel, simpleTableModel);
                // A table just added to the diagram counts as having had no fields, so it gets its
                // size adjusted.
                num = 0;
            }
            AddFields(simpleTableModel, c, e);
            // Size is adjusted when the table had at most 7 fields and gained more; otherwise a
            // display-text change resizes it to its maximum. Example: a new table with 12 fields
            // gives 0 <= 7 and 0 < 12, so AdjustSize runs; a table going from 10 to 12 fields gets
            // AdjustMaxSize only if its text changed.
            if (num <= 7 && num < simpleTableModel.Children[0].Children.Count)
            {
                ((SimpleTableController)Diagram.ControllerService.GetControllerForModel(simpleTableModel)).AdjustSize(false);
            }
            else if (flag)
            {
                ((SimpleTableController)Diagram.ControllerService.GetControllerForModel(simpleTableModel)).AdjustMaxSize();
            }
            e.Add(simpleTableModel);
        }

        /// <summary>
        /// Creates a throwaway model from the current adapter only to learn its type, so a match
        /// needs both the same identifier and exactly that type; the first match is returned, or
        /// null.
        /// </summary>
        private SimpleTableModel FindTableModel(string c)
        {
            SimpleTableModel simpleTableModel = GetAdapter().CreateTableModel();
            foreach (SimpleTableModel item in GetTableModels())
            {
                if (item.Identifier == c && item.GetType() == simpleTableModel.GetType())
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// A join type change clears the link shape's hint text, when it has a controller, before
        /// storing the new type; differing ends are reconnected through a Reconnect command on the
        /// link's controller.
        /// </summary>
        private void UpdateLink(JoinLinkModel c, JoinType e, Expression f, ILinkableModel m, ILinkableModel p)
        {
            if (c.JoinType != e)
            {
                Devart.Diagram.Controller controllerForModel = Diagram.ControllerService.GetControllerForModel(c);
                if (controllerForModel != null)
                {
                    controllerForModel.Shape.HintText = null;
                }
                c.JoinType = e;
            }
            if (c.OutModel != m || c.InModel != p)
            {
                LinkCommand command = new LinkCommand(LinkCommandType.Reconnect, c, m, null, p, null);
                Diagram.ControllerService.GetControllerForModel(c).Execute(command);
            }
        }

        /// <summary>
        /// Adds a selected field to the output. A stored MetaSelect text is tried first and ends
        /// the work when its action returns 0; if it fails the plain reference is added and the
        /// result stays false even if that succeeds. An aggregate wraps the reference, for example
        /// "SUM" with "t.col" gives "SUM(t.col)".
        /// </summary>
        private bool RestoreSelectedField(SelectFieldModel c)
        {
            bool result = true;
            if (!String.IsNullOrEmpty(c.MetaSelect))
            {
                var action = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.SetSelectColumns, null, c.MetaSelect, String.Empty, QueryBuilder);
                if (action.Do(QueryBuilder.GetUndoManager()) == 0)
                {
                    return true;
                }
                result = false;
            }
            string text = GetFieldReference(c);
            if (!String.IsNullOrEmpty(c.Aggregate))
            {
                text = string.Format("{0}({1})", c.Aggregate, text);
            }
            var action2 = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.SetSelectColumns, null, text, String.Empty, QueryBuilder);
            result &= (action2.Do(QueryBuilder.GetUndoManager()) == 0);
            return result;
        }

        /// <summary>
        /// Adds the field's qualified reference to GROUP BY; true when the action returns 0.
        /// </summary>
        private bool RestoreGroupedField(SelectFieldModel c)
        {
            return new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.GroupBy, null, GetFieldReference(c), String.Empty, QueryBuilder).Do(QueryBuilder.GetUndoManager()) == 0;
        }

        /// <summary>
        /// Orders by the field through an expression that points at its column object and is
        /// parented to its table's FROM item, so the sort applies to that table's column.
        /// </summary>
        private bool RestoreSortedField(SelectFieldModel c)
        {
            object objColumn = GetModelObject(c);
            var findColumn = new Expression(null) { Reference = objColumn };
            findColumn.ParentExpression = QueryBuilder.CurrentSelectStatement.FromList.GetByAlias(((SelectTableModel)c.Parent.Parent).Identifier);
            return new Devart.SytaTor.QueryBuilder.Action<OrderType>(ActionType.SetOrder, findColumn, c.SortType, String.Empty, QueryBuilder).Do(QueryBuilder.GetUndoManager()) == 0;
        }

        /// <summary>
        /// Builds the reference from the table identifier and either "*" for the asterisk field or
        /// the validated field name, joined by the root statement's name converter; the field must
        /// sit two levels under a SimpleTableModel.
        /// </summary>
        private string GetFieldReference(SelectFieldModel c)
        {
            SimpleTableModel simpleTableModel = c.Parent.Parent as SimpleTableModel;
            string str = c.IsAsterisk ? "*" : QueryBuilder.GetRootStatement().NameConverter.Validate(c.Name, ValidateOptions.RAW, null);
            return QueryBuilder.GetRootStatement().NameConverter.Build(new string[] { QueryBuilder.GetRootStatement().NameConverter.Validate(simpleTableModel.Identifier, ValidateOptions.RAW, null), str });
        }

        /// <summary>
        /// Resolves a join operand to a field model. One level of single-element brackets is
        /// unwrapped, so "((a.x))" still holds a bracket after it; only a column reference
        /// continues, and it must belong to a FROM item or the guard throws. A found field is
        /// written through the ref argument and its FROM item's join position returned; otherwise
        /// -1 with the argument untouched.
        /// </summary>
        private int FindOperandField(IList<JoinItem> c, Expression e, ref ILinkableModel f)
        {
            Devart.Guard.ArgumentNotNull(e, "operand");
            if (e.ExpressionType == ExpressionType.Bracket)
            {
                IExpressionCollection expressionCollection = e as IExpressionCollection;
                if (expressionCollection != null && expressionCollection.Count == 1)
                {
                    e = (expressionCollection[0] as Expression);
                }
            }
            if (e.ExpressionType == ExpressionType.ColumnReference)
            {
                FromListItem fromListItem = GetSelectStatement().FindFromListItem(e);
                Devart.Guard.ArgumentNotNull(fromListItem, "from");
                string identifier = fromListItem.GetIdentifier();
                SelectTableModel selectTableModel = FindTableModel(identifier) as SelectTableModel;
                if (selectTableModel == null)
                {
                    return -1;
                }
                foreach (SelectFieldModel selectFieldModel in selectTableModel.FieldsModel.Children)
                {
                    if (selectFieldModel.Name == e.GetIdentifier(IdentifierOptions.Name))
                    {
                        f = selectFieldModel;
                        return GetJoinPosition(fromListItem, c);
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Builds candidate links for one join condition. A two-operand operation is oriented by
        /// ResolveLinkEnds; a collection of several expressions yields one link per element through
        /// recursion; anything else, including the null passed for single-link joins, links the two
        /// tables.
        /// </summary>
        private void AddLinks(Expression c, SelectTableModel e, SelectTableModel f, JoinItem m, ICollection<JoinLinkModel> p)
        {
            ILinkableModel oModel = e;
            ILinkableModel iModel = f;
            MultiOperation multiOperation = c as MultiOperation;
            if (multiOperation != null && multiOperation.Count == 2)
            {
                ResolveLinkEnds(m, multiOperation, ref oModel, ref iModel);
            }
            else
            {
                ExpressionCollection<Expression> expressionCollection = c as ExpressionCollection<Expression>;
                if (expressionCollection != null && expressionCollection.Count > 1)
                {
                    foreach (Expression c2 in expressionCollection)
                    {
                        AddLinks(c2, e, f, m, p);
                    }
                    return;
                }
            }
            JoinLinkModel c3 = new JoinLinkModel(oModel, iModel, this);
            UpdateLink(c3, m.JoinType, c, oModel, iModel);
            p.Add(c3);
        }

        /// <summary>
        /// Looks up both join ends as select tables; the "as" casts leave an end null when its
        /// model is missing or of another type. A single-link join gives one link with no
        /// expression; otherwise each condition gives its own links.
        /// </summary>
        private void AddJoinLinks(JoinItem c, ICollection<JoinLinkModel> e)
        {
            SelectTableModel selectTableModel = null;
            SelectTableModel selectTableModel2 = null;
            selectTableModel = (FindTableModel(c.LeftJoinItem.GetIdentifier()) as SelectTableModel);
            selectTableModel2 = (FindTableModel(c.RightJoinItem.GetIdentifier()) as SelectTableModel);
            if (IsSingleLinkJoin(c))
            {
                AddLinks(null, selectTableModel, selectTableModel2, c, e);
                return;
            }
            foreach (Expression c2 in c.Conditions)
            {
                AddLinks(c2, selectTableModel, selectTableModel2, c, e);
            }
        }

        /// <summary>
        /// True for a negated condition group, for a group whose first operator is not "And" with
        /// more than one operand, or for an "And" group holding any such part. If IsConditionGroup
        /// reports "x = 1 OR y = 2" as a group, its first operator is not "And" and Count is 2, so
        /// it is complex; a null condition is not.
        /// </summary>
        private bool HasComplexCondition(Expression c)
        {
            if (c == null)
            {
                return false;
            }
            UnaryOperation unaryOperation = c as UnaryOperation;
            if (unaryOperation != null && StatementManipulations.IsConditionGroup(unaryOperation.Operand))
            {
                return true;
            }
            if (StatementManipulations.IsConditionGroup(c))
            {
                MultiOperation multiOperation = c as MultiOperation;
                if (multiOperation.Operators[0] != "And" && multiOperation.Count > 1)
                {
                    return true;
                }
                foreach (Expression c2 in multiOperation)
                {
                    if (HasComplexCondition(c2))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns segment 2 of the split moniker, the part CanDrop compares between ids and
        /// IsObjectAllowed matches against connection names; null when there is no root statement.
        /// </summary>
        private string GetServerName(string c)
        {
            if (QueryBuilder.GetRootStatement() == null)
            {
                return null;
            }
            string[] moniker = DocumentUtils.SplitMoniker(c);
            return moniker[2];
        }

        /// <summary>
        /// After an alias change, every table model whose identifier is no longer an alias in the
        /// FROM list gets the new alias as hint and the FROM item's display text; a FROM item with
        /// a Reference shows its name, " as ", then the alias.
        /// </summary>
        private void UpdateTableAliases(FromListItem c, string e)
        {
            foreach (SelectTableModel selectTableModel in GetTableModels())
            {
                if (GetSelectStatement().FromList.GetByAlias(selectTableModel.Identifier) == null)
                {
                    selectTableModel.Hint = e;
                    selectTableModel.DisplayText = c.TableInfo.DisplayText;
                    if (c.Reference != null)
                    {
                        selectTableModel.Hint = c.GetIdentifier(IdentifierOptions.Name) + " as " + selectTableModel.Hint;
                    }
                }
            }
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Handles each statement change inside update, draw and selection brackets that are closed
        /// in finally. An alias change relabels tables first; a replaced expression lets one link
        /// be reused. newTables is cleared so layout only sees tables created this round, and a
        /// sender that is the QueryBuilderControl marks the run as control-driven.
        /// </summary>
        private void OnStatementChanged(object c, StatementChangedEventArgs e)
        {
            BeginUpdate();
            Diagram.ViewService.DrawService.BeginUpdate();
            BeginSelectionUpdate();
            try
            {
                bool flag = false;
                var action = e.Action as Devart.SytaTor.QueryBuilder.Action<string>;
                if (action != null && action.ActionType == ActionType.SetAlias)
                {
                    this.UpdateTableAliases(action.Target as FromListItem, action.Value);
                }
                var action2 = e.Action as Devart.SytaTor.QueryBuilder.Action<Expression>;
                if (action2 != null && action2.ActionType == ActionType.ReplaceExpression)
                {
                    flag = true;
                }
                this.newTables.Clear();
                this.Synchronize(this.GetStatement(), c is QueryBuilderControl, flag);
                this.LayoutNewTables();
            }
            finally
            {
                this.EndSelectionUpdate();
                this.EndUpdate();
                Diagram.ViewService.DrawService.EndUpdate();
            }
        }

        private void OnWatermarkHyperlinkClick(object c, DevExpress.Utils.HyperlinkClickEventArgs e)
        {
            // Shows the Explorer tool window when it can be found; otherwise the click does
            // nothing.
            IToolWindow toolWindow = ServiceManager.Windows.FindToolWindow(ToolWindows.Explorer);
            if (toolWindow != null)
            {
                toolWindow.Show();
            }
        }

        #endregion Event handlers



        #region Internal methods


        /// <summary>
        /// Copy stays visible unless every selected model is a join link.
        /// </summary>
        internal bool IsCopyVisible()
        {
            return GetSelectionType() != DiagramSelectionType.JoinLinksModel;
        }


        /// <summary>
        /// Follows the diagram's own copy action, so its rules decide what can be copied.
        /// </summary>
        internal bool CanCopy()
        {
            return Diagram.ControllerService.InteractionService.ActionService.GetAction<CopyAction>().Enabled;
        }

        internal bool IsPasteVisible()
        {
            return GetSelectionType() != DiagramSelectionType.JoinLinksModel;
        }


        internal bool CanDelete()
        {
            return Diagram.ControllerService.InteractionService.ActionService.GetAction<DeleteAction>().Enabled;

        }

        /// <summary>
        /// The diagram's own paste wins; otherwise clipboard data is accepted when CanDrop would
        /// accept it as a drop.
        /// </summary>
        internal bool CanPaste()
        {
            if (Diagram.ControllerService.InteractionService.ActionService.GetAction<PasteAction>().Enabled)
            {
                return true;
            }
            IDataObject dataFromClipboard = ClipboardUtils.GetDataFromClipboard();
            return dataFromClipboard != null && CanDrop(dataFromClipboard);
        }

        /// <summary>
        /// Cut is allowed exactly when copy is.
        /// </summary>
        internal bool CanCut()
        {
            return CanCopy();
        }

        /// <summary>
        /// Wrapping needs a non-empty Select that is not a bare "*" with no FROM. One selected
        /// model must be a table. With none or several selected, the statement must be top level or
        /// inside a FROM item and either all tables are selected or nothing is. Example: 3 tables
        /// with 2 selected fails; all 3 tables plus a link passes.
        /// </summary>
        internal bool CanWrapToSubQuery()
        {
            if (GetStatement() == null || QueryBuilder.StatementType != DesignStatementType.Select)
            {
                return false;
            }
            if (GetSelectStatement() == null || GetSelectStatement().IsEmpty)
            {
                return false;
            }
            if (GetSelectStatement().FromList.Count == 0 && GetSelectStatement().SelectList.Count == 1 && GetSelectStatement().SelectList[0].ExpressionType == ExpressionType.Asterisk)
            {
                return false;
            }
            bool flag = false;
            int num = Diagram.ControllerService.SelectionService.SelectionCount;
            var lis = GetTableModels();
            if (num == 1)
            {
                flag = (Diagram.ControllerService.SelectionService.ModelSelections[0] is SimpleTableModel);
            }
            else if (GetSelectStatement().ParentExpression == null || GetSelectStatement().ParentExpression is FromListItem)
            {
                // With at least as many selections as tables, only the tables among them are
                // counted, and they must cover every table.
                if (num >= lis.Count)
                {
                    int num2 = 0;
                    IModel[] modelSelections = Diagram.ControllerService.SelectionService.ModelSelections;
                    if (modelSelections != null)
                    {
                        foreach (IModel iModel in modelSelections)
                        {
                            if (iModel is SimpleTableModel)
                            {
                                num2++;
                            }
                        }
                    }
                    flag = (num2 == lis.Count);
                }
                else
                {
                    flag = (num == 0);
                }
            }
            return flag;
        }


        /// <summary>
        /// Wrapping into an Insert needs a non-empty top-level Select and a query builder that
        /// allows changing the statement type.
        /// </summary>
        internal bool CanWrapToInsert()
        {
            if (GetStatement() == null || QueryBuilder.StatementType != DesignStatementType.Select || !QueryBuilder.IsChangeStatementTypeAllowed)
            {
                return false;
            }
            if (GetSelectStatement() == null || GetSelectStatement().IsEmpty)
            {
                return false;
            }
            if (GetStatement().ParentExpression != null)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Classifies the selection by comparing each model's exact type with the first one's.
        /// Mixed types give Mixed if either of the two compared is SelectFieldModel, else Other,
        /// and the scan stops at the first difference. Example: table, link, field gives Other at
        /// the link before the field is seen. One type maps to its category, with any
        /// SimpleTableModel subclass counting as tables.
        /// </summary>
        internal DiagramSelectionType GetSelectionType()
        {
            IModel[] modelSelections = Diagram.ControllerService.SelectionService.ModelSelections;
            if (modelSelections == null || modelSelections.Length == 0)
            {
                return DiagramSelectionType.Invalid;
            }
            Type type = modelSelections[0].GetType();
            IModel[] array = modelSelections;
            for (int i = 0; i < array.Length; i++)
            {
                IModel type2 = array[i];
                if (type2.GetType() != type)
                {
                    if (type2.GetType() == typeof(SelectFieldModel) || type == typeof(SelectFieldModel))
                    {
                        return DiagramSelectionType.Mixed;
                    }
                    return DiagramSelectionType.Other;
                }
            }
            if (typeof(SimpleTableModel).IsAssignableFrom(type))
            {
                return DiagramSelectionType.SimpleTableModels;
            }
            if (type == typeof(JoinLinkModel))
            {
                return DiagramSelectionType.JoinLinksModel;
            }
            if (type == typeof(SelectFieldModel))
            {
                return DiagramSelectionType.SelectFieldModels;
            }
            return DiagramSelectionType.Other;
        }

        /// <summary>
        /// True for two or more selected models; false for none or one.
        /// </summary>
        internal bool HasMultipleSelection()
        {
            IModel[] modelSelections = Diagram.ControllerService.SelectionService.ModelSelections;
            return (modelSelections != null) && (modelSelections.Length > 1);
        }

        #endregion


        #region Internal operations (for command handlers)

        /// <summary>
        /// Runs the diagram's copy action without checking Enabled; callers check through CanCopy.
        /// </summary>
        internal void Copy()
        {
            CopyAction copyAction = (CopyAction)this.Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(CopyAction));
            copyAction.Execute();
        }

        /// <summary>
        /// Uses the diagram's paste when it is enabled, at the given point converted to world
        /// coordinates or at its default place for Point.Empty. Otherwise clipboard object ids
        /// become tables: a list is added without a position, while a single id first gets a
        /// pending model placed at the point.
        /// </summary>
        internal void Paste(Point to)
        {
            PasteAction pasteAction = (PasteAction)this.Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(PasteAction));
            if (pasteAction.Enabled)
            {
                if (to.IsEmpty)
                    pasteAction.Execute();
                else
                    pasteAction.Execute(Diagram.ViewService.ViewUtils.ScreenToWorldPoint(to));
            }
            else
            {
                IList<string> monikers = null;
                string moniker = null;
                IDataObject data = ClipboardUtils.GetDataFromClipboard();
                if (data != null)
                {
                    if (data.GetDataPresent("CF_DATA_OBJECT_IDS"))
                    {
                        monikers = data.GetData("CF_DATA_OBJECT_IDS") as IList<string>;
                    }
                    else if (data.GetDataPresent("CF_DATA_OBJECT_ID"))
                    {
                        moniker = data.GetData("CF_DATA_OBJECT_ID") as string;
                    }
                }
                if (monikers != null)
                {
                    this.AddTables(monikers);
                    return;
                }
                else if (!String.IsNullOrEmpty(moniker))
                {
                    // The pending model exists before AddTable runs, so the synchronization
                    // started by the add action takes it, with its location, for the new table.
                    pendingTableModel = GetAdapter().CreateTableModel();
                    pendingTableModel.Location = Diagram.ViewService.ViewUtils.ScreenToWorldPoint(to);
                    this.AddTable(moniker);
                }
            }
        }

        /// <summary>
        /// Checks room for all new tables at once, then adds them in order and stops at the first
        /// failure, leaving earlier ones added. Example: 2 tables in FROM and 3 ids ask
        /// CanAddTables for 5.
        /// </summary>
        internal bool AddTables(IList<string> c)
        {
            if ((GetSelectStatement() != null) && (!QueryBuilder.CanAddTables(GetSelectStatement().FromList.Count + c.Count)))
            {
                return false;
            }

            // DescribeObjects returns one object per id in input order, so index i pairs each
            // object with its moniker.
            IList<IDbObject> dbObject = this.DescribeObjects(c.ToArray());

            for (int i = 0; i < dbObject.Count; i++)
            {
                if (!this.AddDbObject(dbObject[i], c[i]))
                {
                    return false;
                }
            }

            return true;
        }

        internal bool AddTable(string c)
        {
            // Without a select statement the capacity check is skipped and only the add has to
            // succeed.
            return ((GetSelectStatement() == null) || (QueryBuilder.CanAddTables(GetSelectStatement().FromList.Count + 1))) && AddDbObject(DescribeObjects(new string[] { c }).First(), c);
        }

        /// <summary>
        /// Adds one described object as a table: it must suit the current statement, the document's
        /// connection and database are aligned with the moniker, and then an optional
        /// destination-table action and the AddTable action run as one batch. Cancelling the
        /// destination dialog returns false.
        /// </summary>
        private bool AddDbObject(IDbObject c, string e)
        {
            StatementSupport support = ((QueryBuilder.CurrentStatement != null) ? QueryBuilder.CurrentStatement.Analyzer.StatementSupport : null);
            if ((support != null) && (!support.IsObjectSuitable(c, QueryBuilder.CurrentStatementType)))
                return false;

            // Segment 2 is matched against connection names, segment 1 is the object name used for
            // the table, and segment 0 is passed on as the group name.
            string[] strArr = DocumentUtils.SplitMoniker(e);

            this.SelectConnection(strArr[2], strArr[1], strArr[0]);

            List<ISelectStatementUndoUnit> list = new List<ISelectStatementUndoUnit>(2);
            this.AddDestinationTable(list);
            ISelectStatementUndoUnit item = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.AddTable, null, strArr[1], String.Empty, QueryBuilder);
            list.Add(item);
            try
            {
                QueryBuilder.ExecuteActions(list);
            }
            catch (OperationCanceledException)
            {
                return false;
            }
            return true;
        }

        internal void Cut()
        {
            CutAction cutAction = (CutAction)this.Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(CutAction));
            cutAction.Execute();
        }

        /// <summary>
        /// Resolves the object cache and describer for the current provider, then, for each
        /// moniker, creates the object from its name and group segments and describes only the
        /// groups the root statement's support names for that group. The describer is set to force
        /// a refresh.
        /// </summary>
        private IList<IDbObject> DescribeObjects(params string[] dbObjectMonikers)
        {
            IDataConnectionSupport connectionSupport = QueryBuilder.ConnectionSupport;
            IIocContainer container = ServiceManager.GetContainer(connectionSupport.Provider);
            IDbObjectManager manager = container.Resolve<IDbObjectCache>(new object[0]).GetManager(connectionSupport);
            IDbObjectDescriber describer = container.Resolve<IDbObjectDescriber>(new object[0]);
            describer.ForceRefresh = true;
            describer.ConnectionSupport = connectionSupport;
            describer.DatabaseName = connectionSupport.Database;
            IList<IDbObject> list = new List<IDbObject>(dbObjectMonikers.Length);
            for (var i = 0; i < dbObjectMonikers.Length; i++)
            {
                string[] strArr = DocumentUtils.SplitMoniker(dbObjectMonikers[i]);
                IDbObject description = manager.CreateObjectByType(strArr[1], true, false, true, null, new string[] { strArr[0] });
                string groupName = strArr[0];
                Describe(describer, new IDbObject[] { description }, QueryBuilder.GetRootStatement().Analyzer.StatementSupport.GetGroupsToDescribe(groupName), groupName);
                list.Add(description);
            }
            return list;
        }

        /// <summary>
        /// Applies only to an empty query builder designing an Insert: a dialog picks the
        /// destination table, a result other than OK throws OperationCanceledException for
        /// AddDbObject to catch, and a chosen table puts a CreateSubquery action ahead of the
        /// AddTable action.
        /// </summary>
        private void AddDestinationTable(List<ISelectStatementUndoUnit> c)
        {
            if (QueryBuilder.IsEmpty && QueryBuilder.StatementType == DesignStatementType.Insert)
            {
                var destinationTableForm = new DestinationTableForm(QueryBuilderSR.ChooseTable, this.QueryBuilder.ConnectionSupport.Provider);
                destinationTableForm.BeginInit();
                destinationTableForm.ConnectionSupport = QueryBuilder.ConnectionSupport;
                if (!String.IsNullOrEmpty(QueryBuilder.GetRootStatement().Analyzer.ScriptState.Database))
                {
                    destinationTableForm.Database = QueryBuilder.GetRootStatement().Analyzer.ScriptState.Database;
                }
                destinationTableForm.EndInit();
                if ((destinationTableForm.ShowDialog() != DialogResult.OK))
                {
                    throw new OperationCanceledException();
                }
                IDbTable selectedObject = (IDbTable)destinationTableForm.SelectedObject;
                if (selectedObject != null)
                {
                    c.Add(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.CreateSubquery, GetStatement(), selectedObject.FullName, String.Empty, QueryBuilder));
                }
            }
        }

        /// <summary>
        /// Cancels every group not in the list while describing, with no filtering when the list is
        /// null; the handler is detached in finally so repeated calls on the same describer do not
        /// stack filters.
        /// </summary>
        private static void Describe(IDbObjectDescriber c, IDbObject[] e, List<string> f, string m)
        {
            EventHandler<GroupDescribingEventArgs> value = delegate (object sender, GroupDescribingEventArgs args)
            {
                args.Cancel = f != null && !f.Contains(args.GroupName);
            };
            c.Criteria = e;
            c.GroupDescribing += value;
            c.GroupName = m;
            try
            {
                c.Invoke();
            }
            finally
            {
                c.GroupDescribing -= value;
            }
        }

        /// <summary>
        /// Only for an empty query builder whose document can switch connections: switches to the
        /// connection with the given name unless the current login is equivalent, then, if the
        /// database selector command is enabled and visible, selects the owner of the described
        /// object in it.
        /// </summary>
        private void SelectConnection(string c, string e, string f)
        {
            if (QueryBuilder.IsEmpty)
            {
                IConnectable connectable = QueryBuilder.Document as IConnectable;
                if (connectable != null)
                {
                    IDataConnection dataConnection = null;
                    foreach (IDataConnection dataConnection2 in ServiceManager.GetService<IDataConnectionService>().GetConnections())
                    {
                        if (dataConnection2.Name == c)
                        {
                            dataConnection = dataConnection2;
                            break;
                        }
                    }
                    if (dataConnection != null && !QueryBuilder.ConnectionSupport.LoginEquivalentTo(dataConnection.ConnectionSupport.DataConnectionModel, Array.Empty<String>()))
                    {
                        connectable.ConnectionSupport = dataConnection.ConnectionSupport;
                    }
                    IListCommand listCommand = ServiceManager.Commands.FindCommand("DatabaseSelector_V2", "Document") as IListCommand;
                    if (listCommand != null)
                    {
                        ICommandTarget commandTarget = QueryBuilder.Document as ICommandTarget;
                        commandTarget.UpdateCommand(listCommand, null);
                        if (listCommand.Enabled && listCommand.Visible)
                        {
                            IDbObject dbObject = ServiceManager.GetContainer(QueryBuilder.ConnectionSupport.Provider).Resolve<IDbObjectCache>(new object[0]).GetManager(QueryBuilder.ConnectionSupport)
                                .CreateObjectByType(e, true, false, false, null, new String[] { f });
                            if (dbObject != null)
                            {
                                listCommand.SelectedItem = dbObject.Owner;
                                commandTarget.InvokeCommand(listCommand, dbObject.Owner);
                            }
                        }
                    }
                }
            }
        }

        #endregion


        #region Shortcut menu

        /// <summary>
        /// Opens the shortcut menu at the mouse point in screen coordinates. The primary selection,
        /// or the root controller, is walked up to one that can be selected. The menu gets the root
        /// model and position when that is the root or nothing is selected; otherwise each selected
        /// model mapped through GetModelObject, falling back to the model itself. These parameters
        /// reach IsCommandInfoValid and the command handlers.
        /// </summary>
        private void OnPopup(object c, DiagramPopupMenuEventArgs e)
        {
            ControllerService controllerService = this.Diagram.ControllerService;
            Point screenPoint = ((Control)this.view).PointToScreen(e.Position);
            Controller controller = controllerService.SelectionService.PrimarySelection;
            if (controller == null)
            {
                controller = controllerService.RootController;
            }
            while (!controller.CanSelect() && controller.Parent != null)
            {
                controller = controller.Parent;
            }
            IModel[] modelSelections = controllerService.SelectionService.ModelSelections;
            object[] parameter;

            if ((controller == controllerService.RootController) || (modelSelections == null))
            {
                parameter = new object[] { this.Diagram.ModelService.RootModel, e.Position };
            }
            else
            {
                parameter = new object[modelSelections.Length];
                for (int f = 0; f < modelSelections.Length; f++)
                {
                    parameter[f] = GetModelObject(modelSelections[f]);
                    if (parameter[f] == null)
                    {
                        parameter[f] = modelSelections[f];
                    }
                }

            }

            ServiceManager.CommandBars.ShowPopup(screenPoint, parameter, this);
        }

        /// <summary>
        /// Names the table in the join command text when the selection holds exactly one join link:
        /// its left table for "LeftJoin", its right table for "RightJoin". A second link resets the
        /// choice and ends the scan, so none or several links fall back to the generic placeholder
        /// text.
        /// </summary>
        private void UpdateJoinCommandText(ICommand c)
        {
            IModel[] modelSelections = this.Diagram.ControllerService.SelectionService.ModelSelections;
            SelectTableModel selectTableModel = null;
            if (modelSelections != null && modelSelections.Length != 0)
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
                        if (c.Name == "LeftJoin")
                        {
                            selectTableModel = joinLinkModel.GetLeftTable();
                        }
                        else if (c.Name == "RightJoin")
                        {
                            selectTableModel = joinLinkModel.RightTable;
                        }
                    }
                }
            }
            string str = (selectTableModel != null) ? selectTableModel.Identifier :
                (c.Name == "LeftJoin" ? QueryBuilderSR.TableInBracketsLeft : QueryBuilderSR.TableInBracketsRight);
            c.Text = c.ToolTip = string.Format(CultureInfo.CurrentCulture, QueryBuilderSR.SelectAllRows, str);
        }

        /// <summary>
        /// Commands outside viewCommands go to the query builder when their name starts with
        /// "DesignType" and to the base provider otherwise; the view answers the rest, and join
        /// commands then get their text adjusted.
        /// </summary>
        public override CommandStatus UpdateCommand(ICommand c, object e)
        {
            if (!viewCommands.Contains(c.Name))
            {
                if (c.Name.StartsWith("DesignType", StringComparison.Ordinal))
                {
                    return this.QueryBuilder.UpdateCommand(c, e);
                }
                else
                {
                    return base.UpdateCommand(c, e);
                }
            }
            CommandStatus result = view.UpdateCommand(c, e);
            if (c.Name == "LeftJoin" || c.Name == "RightJoin")
            {
                this.UpdateJoinCommandText(c);
            }
            return result;
        }
        /// <summary>
        /// Routes the same way as UpdateCommand, checking viewCommands before the "DesignType"
        /// prefix.
        /// </summary>
        public override CommandStatus InvokeCommand(ICommand c, object e)
        {
            if (viewCommands.Contains(c.Name))
            {
                return this.view.InvokeCommand(c, e);
            }
            else if (c.Name.StartsWith("DesignType", StringComparison.Ordinal))
            {
                return this.QueryBuilder.InvokeCommand(c, e);
            }
            else
            {
                return base.InvokeCommand(c, e);
            }
        }

        /// <summary>
        /// A database object is supported when its type is among the query builder's supported
        /// object types; anything else only if it is a SelectStatement.
        /// </summary>
        private bool IsSupportedObject(object c)
        {
            IDbObject dbObject = c as IDbObject;
            if (dbObject == null)
            {
                return c is SelectStatement;
            }
            return Array.FindIndex(QueryBuilder.GetSupportedObjectTypes(), objectType => objectType == dbObject.ObjectType) >= 0;
        }

        /// <summary>
        /// Decides whether a menu command applies to the popup parameters. A given command instance
        /// is always valid; otherwise each non-Point item is checked. Cases using "&amp;=" need
        /// every item to pass, while cases using "=" let the last item decide; for example
        /// BringToFront on a table then a link ends false. Command names not listed stay valid.
        /// </summary>
        protected override bool IsCommandInfoValid(CommandInfo c, object e, ICommand f)
        {
            if (f != null)
            {
                return true;
            }
            IList items = e as IList;
            if (items == null)
            {
                items = new object[] { e };
            }
            bool result = true;
            int subQueryCount = 0;
            foreach (object item in items)
            {
                // Counts subqueries first, because EditSubQuery and ExecuteSubQuery refuse a
                // selection with more than one, whichever item is being checked.
                if (item is SelectStatement || (item is SimpleTableModel && ((SimpleTableModel)item).TableType == TableSourceType.InnerSelect))
                {
                    subQueryCount++;
                }
            }
            foreach (object item in items)
            {
                if (item is Point)
                {
                    continue;
                }
                bool isStatement = item is SelectStatement;
                bool isSupported = IsSupportedObject(item);
                bool isColumn = item is IDbColumn || item is SelectListItem;
                IFieldModel fieldModel = item as IFieldModel;
                SimpleTableModel tableModel = item as SimpleTableModel;
                bool isSubQuery = isStatement || (tableModel != null && tableModel.TableType == TableSourceType.InnerSelect);
                switch (c.Command.Name)
                {
                    case "BringToFront":
                    case "SendToBack":
                        result = isSupported || tableModel != null;
                        break;
                    case "SelectAllColumns":
                    case "UnselectAllColumns":
                        result &= isSupported || tableModel != null;
                        break;
                    case "WrapToSubQuery":
                        result &= CanWrapToSubQuery();
                        break;
                    case "EditSubQuery":
                        if (result && (subQueryCount > 1 || !isSubQuery))
                        {
                            result = false;
                        }
                        break;
                    case "ExecuteSubQuery":
                        if (QueryBuilder.CurrentStatementType == DesignStatementType.Insert)
                        {
                            result &= !(item is IDbObject);
                        }
                        if (result && (subQueryCount > 1 || !isSubQuery))
                        {
                            result = false;
                        }
                        break;
                    case "WrapToInsert":
                        result &= CanWrapToInsert();
                        break;
                    case "SortAsc":
                    case "SortDesc":
                        result &= isColumn;
                        break;
                    case "AddToOutput":
                        result = result & (isColumn || fieldModel != null);
                        break;
                    case "LeftJoin":
                    case "RightJoin":
                        result &= item is JoinLinkModel;
                        break;
                    case "Execute":
                    case "GroupBy":
                    case "ShowTabbedEditor":
                    case "ExecuteCurrent":
                    case "CreateSubquery":
                        result &= item is RootModel;
                        break;
                    case "LayoutDiagram":
                        // Layout is refused for column items and links, and for the field named by
                        // DbStringsRes.AllColumns.
                        result = !(isColumn || item is JoinLinkModel) && (fieldModel == null || fieldModel.Name != DbStringsRes.AllColumns);
                        break;
                    case "ShowProperties":
                        // The all-columns field allows properties only when it is the single item.
                        result = fieldModel == null || fieldModel.Name != DbStringsRes.AllColumns || items.Count == 1;
                        break;
                    case "SyncDocOutline":
                        // Valid for a single item, or for the root model and point pair OnPopup
                        // builds for an empty-space click.
                        result = items.Count == 1 || (items.Count == 2 && items[0] is RootModel && items[1] is Point);
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Registers the provider's commands after the base initialization. viewCommands lists the
        /// names the view answers; the subquery names join it only when that feature is available.
        /// Design-type commands and WrapToInsert are registered only when the language service
        /// supports DML expressions, and SyncDocOutline only with the document outline feature.
        /// </summary>
        protected override void Initialize(string strText, string strFile)
        {

            base.Initialize(strText, strFile);
            viewCommands = new List<string>(new string[]{
                "ShowProperties",
                "SyncDocOutline",
                "LayoutDiagram",
                "RemoveFromDiagram",
                "SelectAllColumns",
                "UnselectAllColumns",
                "BringToFront",
                "SendToBack",
                "AlignToGrid",
                "SortAsc",
                "SortDesc",
                "AddToOutput",
                "LeftJoin",
                "RightJoin",
                "Execute",
                "ExecuteCurrent",
                "GroupBy",
                "ShowTabbedEditor",
                "RemoveFilter",
                "ShowOptions",
            });
            if (ServiceManager.Features.IsAvailable("QueryBuilderSubQueries"))
            {
                ListExtensions.AddRange(viewCommands, new string[]{
                    "CreateSubquery",
                "EditSubQuery",
                "ExecuteSubQuery",
                "WrapToSubQuery",
                "WrapToInsert"
                });
            }
            base.RegisterCommandInfo("ShowProperties" ,"Standard", 5020, CommandBarControlType.Button);
            base.RegisterCommandInfo("ExportToImage", "Diagram", 5015, CommandBarControlType.Button);
            base.RegisterCommandInfo("LayoutDiagram", "Diagram", 220, CommandBarControlType.Button);
            base.RegisterCommandInfo("RemoveFromDiagram", "Diagram", 5010, CommandBarControlType.Button);
            base.RegisterCommandInfo("ShowOptions", "QueryBuilder", 5110, CommandBarControlType.Button);
            if (ServiceManager.Features.IsAvailable("DocumentOutline"))
            {
                base.RegisterCommandInfo("SyncDocOutline", "SytaTor", 5019, CommandBarControlType.Button);
            }
            base.RegisterCommandInfo("SelectAllColumns", "QueryBuilder", 410, CommandBarControlType.Button);
            base.RegisterCommandInfo("UnselectAllColumns", "QueryBuilder", 420, CommandBarControlType.Button);
            base.RegisterCommandInfo("BringToFront", "Diagram", 200, CommandBarControlType.Button);
            base.RegisterCommandInfo("SendToBack", "Diagram", 210, CommandBarControlType.Button);
            base.RegisterCommandInfo("AlignToGrid", "Diagram", 310, CommandBarControlType.Button);
            if ((QueryBuilder.GetLanguageService() != null) && ((LanguageServiceBase)QueryBuilder.GetLanguageService()).SupportsDmlExpressions)
            {
                base.RegisterCommandInfo("DesignType", "QueryBuilder", 105, CommandBarControlType.ComboBox);
                base.RegisterCommandInfo("DesignTypeSelect", "QueryBuilder", "DesignType", "QueryBuilder", 10, CommandBarControlType.Button);
                base.RegisterCommandInfo("DesignTypeInsertResults", "QueryBuilder", "DesignType", "QueryBuilder", 20, CommandBarControlType.Button);
                base.RegisterCommandInfo("DesignTypeInsertValues", "QueryBuilder", "DesignType", "QueryBuilder", 30, CommandBarControlType.Button);
                base.RegisterCommandInfo("DesignTypeUpdate", "QueryBuilder", "DesignType", "QueryBuilder", 40, CommandBarControlType.Button);
                base.RegisterCommandInfo("DesignTypeDelete", "QueryBuilder", "DesignType", "QueryBuilder", 50, CommandBarControlType.Button);
            }
            if (ServiceManager.Features.IsAvailable("QueryBuilderSubQueries"))
            {
                base.RegisterCommandInfo("EditSubQuery", "QueryBuilder", 110, CommandBarControlType.Button);
                base.RegisterCommandInfo("ExecuteSubQuery", "QueryBuilder", 115, CommandBarControlType.Button);
                base.RegisterCommandInfo("CreateSubquery", "QueryBuilder", 140, CommandBarControlType.Button);
                base.RegisterCommandInfo("WrapToSubQuery", "QueryBuilder", 430, CommandBarControlType.Button);
                if ((QueryBuilder.GetLanguageService() != null) && ((LanguageServiceBase)QueryBuilder.GetLanguageService()).SupportsDmlExpressions)
                {
                    base.RegisterCommandInfo("WrapToInsert", "QueryBuilder", 440, CommandBarControlType.Button);
                }
            }
            base.RegisterCommandInfo("SortAsc", "QueryBuilder", 110, CommandBarControlType.Button);
            base.RegisterCommandInfo("SortDesc", "QueryBuilder", 120, CommandBarControlType.Button);
            base.RegisterCommandInfo("AddToOutput", "QueryBuilder", 130, CommandBarControlType.Button);
            base.RegisterCommandInfo("RemoveFilter", "QueryBuilder", 140, CommandBarControlType.Button);
            base.RegisterCommandInfo("LeftJoin", "QueryBuilder", 310, CommandBarControlType.Button);
            base.RegisterCommandInfo("RightJoin", "QueryBuilder", 320, CommandBarControlType.Button);
            base.RegisterCommandInfo("Execute", "Document", 110, CommandBarControlType.Button);
            base.RegisterCommandInfo("ExecuteCurrent", "Document", 110, CommandBarControlType.Button);
            base.RegisterCommandInfo("GroupBy", "QueryBuilder", 120, CommandBarControlType.Button);
            base.RegisterCommandInfo("ShowTabbedEditor", "QueryBuilder", 130, CommandBarControlType.Button);
            base.RegisterCommandInfo("Cut", "Standard", 4960, CommandBarControlType.Button);
            base.RegisterCommandInfo("Copy", "Standard", 4970, CommandBarControlType.Button);
            base.RegisterCommandInfo("Paste", "Standard", 4980, CommandBarControlType.Button);
        }



        #endregion

        /// <summary>
        /// Walks up from the focused controller to the first one with a model; null when there is
        /// no focused controller or none on the path has a model.
        /// </summary>
        internal IModel GetFocusedModel()
        {
            Controller controller;
            for (controller = Diagram.ControllerService.SelectionService.FocusedController; controller != null && controller.Model == null; controller = controller.Parent)
            {

            }
            if (controller == null)
            {
                return null;
            }
            return controller.Model;
        }

        #region Command handlers


        /// <summary>
        /// Wires handlers: a DiagramCommandHandlers is built from the diagram, view and this
        /// controller and not stored; Rename gets only an update handler on this provider; most
        /// commands are registered on the view; Cut, Copy and Paste go on this provider. Subquery
        /// and outline commands depend on feature flags.
        /// </summary>
        private void RegisterHandlers()
        {
            new DiagramCommandHandlers((Devart.Diagram.Diagram)Diagram, view, this);
            var c = view;
            base.RegisterCommandHandlers("Rename", "Standard", null, new CommandHandler(OnUpdateRename));
            c.RegisterCommandHandlers("SelectAll", "Standard", new CommandHandler(OnSelectAll), new CommandHandler(OnUpdateSelectAll));
            c.RegisterCommandHandlers("SortAsc", "QueryBuilder", new CommandHandler(OnSortAsc), new CommandHandler(OnUpdateSort));
            c.RegisterCommandHandlers("SortDesc", "QueryBuilder", new CommandHandler(OnSortDesc), new CommandHandler(OnUpdateSort));
            c.RegisterCommandHandlers("AddToOutput", "QueryBuilder", new CommandHandler(OnAddToOutput), new CommandHandler(OnUpdateAddToOutput));
            c.RegisterCommandHandlers("LeftJoin", "QueryBuilder", new CommandHandler(OnLeftJoin), new CommandHandler(OnUpdateLeftJoin));
            c.RegisterCommandHandlers("RightJoin", "QueryBuilder", new CommandHandler(OnRightJoin), new CommandHandler(OnUpdateRightJoin));
            c.RegisterCommandHandlers("SelectAllColumns", "QueryBuilder", new CommandHandler(OnSelectAllColumns), new CommandHandler(OnUpdateSelectAllColumns));
            c.RegisterCommandHandlers("UnselectAllColumns", "QueryBuilder", new CommandHandler(OnUnselectAllColumns), new CommandHandler(OnUpdateUnselectAllColumns));
            c.RegisterCommandHandlers("RemoveFromDiagram", "Diagram", new CommandHandler(OnRemoveFromDiagram), new CommandHandler(OnUpdateRemoveFromDiagram));
            if (ServiceManager.Features.IsAvailable("QueryBuilderSubQueries"))
            {
                c.RegisterCommandHandlers("ParentQuery", "QueryBuilder", new CommandHandler(OnParentQuery), new CommandHandler(OnUpdateParentQuery));
                c.RegisterCommandHandlers("EditSubQuery", "QueryBuilder", new CommandHandler(OnEditSubQuery), null);
                c.RegisterCommandHandlers("ExecuteSubQuery", "QueryBuilder", new CommandHandler(OnExecuteSubQuery), null);
            }
            c.RegisterCommandHandlers("RemoveFilter", "QueryBuilder", new CommandHandler(OnRemoveFilter), new CommandHandler(OnUpdateRemoveFilter));
            c.RegisterCommandHandlers("ShowOptions", "QueryBuilder", new CommandHandler(OnShowOptions), null);
            if (ServiceManager.Features.IsAvailable("DocumentOutline"))
            {
                c.RegisterCommandHandlers("ShowProperties", "Standard", new CommandHandler(OnShowProperties), new CommandHandler(OnUpdateShowProperties));
                c.RegisterCommandHandlers("SyncDocOutline", "SytaTor", new CommandHandler(OnSyncDocOutline), new CommandHandler(OnUpdateSyncDocOutline));
            }
            RegisterCommandHandlers("Cut", "Standard", new CommandHandler(OnCut), new CommandHandler(OnUpdateCut));
            RegisterCommandHandlers("Copy", "Standard", new CommandHandler(OnCopy), new CommandHandler(OnUpdateCopy));
            RegisterCommandHandlers("Paste", "Standard", new CommandHandler(OnPaste), new CommandHandler(OnUpdatePaste));
        }

        /// <summary>
        /// True when every selected model up to the first non-field has the given sort order; a
        /// leading non-field ends the scan, so a table selection gives true. The selection array
        /// must not be null.
        /// </summary>
        private bool IsSortType(OrderType c)
        {
            IModel[] modelSelections = Diagram.ControllerService.SelectionService.ModelSelections;
            bool result = true;
            foreach (IModel iModel in modelSelections)
            {
                SelectFieldModel selectFieldModel = iModel as SelectFieldModel;
                if (selectFieldModel == null)
                {
                    break;
                }
                if (selectFieldModel.SortType != c)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Like IsSortType for join links, using JoinTypes.Matches, but a null selection gives
        /// false.
        /// </summary>
        private bool IsJoinType(JoinType c)
        {
            IModel[] modelSelections = Diagram.ControllerService.SelectionService.ModelSelections;
            if (modelSelections == null)
            {
                return false;
            }
            bool result = true;
            foreach (IModel iModel in modelSelections)
            {
                JoinLinkModel joinLinkModel = iModel as JoinLinkModel;
                if (joinLinkModel == null)
                {
                    break;
                }
                if (!JoinTypes.Matches(joinLinkModel.JoinType, c))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Allowed only when the links do not already all have the type and no leading selected
        /// link has a join type whose join condition is Required.
        /// </summary>
        private bool CanSetJoinType(JoinType c)
        {
            if (IsJoinType(c))
            {
                return false;
            }
            IModel[] modelSelections = Diagram.ControllerService.SelectionService.ModelSelections;
            if (modelSelections == null)
            {
                return false;
            }
            bool result = true;
            foreach (IModel iModel in modelSelections)
            {
                JoinLinkModel joinLinkModel = iModel as JoinLinkModel;
                if (joinLinkModel == null)
                {
                    break;
                }
                if (this.GetStatement().Analyzer.StatementSupport.GetJoinCondition(joinLinkModel.JoinType) == JoinCondition.Required)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Checks that every field of each leading selected table, from index 1, has the wanted
        /// selected state; index 0 is skipped, the slot AddFields gives the adapter's special field
        /// when it creates one.
        /// </summary>
        private bool AreAllColumnsSelected(bool c)
        {
            IModel[] modelSelections = Diagram.ControllerService.SelectionService.ModelSelections;
            for (int i = 0; i < modelSelections.Length; i++)
            {
                SimpleTableModel simpleTableModel = modelSelections[i] as SimpleTableModel;
                if (simpleTableModel == null)
                {
                    break;
                }
                for (int j = 1; j < simpleTableModel.Children[0].Children.Count; j++)
                {
                    if ((simpleTableModel.Children[0].Children[j] as IFieldModel).Selected != c)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private void OnFocusChanged(object c, EventArgs e)
        {
            // Pushes each diagram focus change to the query builder's selection.
            QueryBuilder.UpdateSelection();
        }

        #region Commands


        private void OnShowOptions(ICommand c, ref CommandStatus e, object f)
        {
            ServiceManager.Options.EditOptions("QueryBuilder\\General");
        }

        /// <summary>
        /// When a text box has keyboard focus the command reports Default and does nothing else;
        /// otherwise the diagram's SelectAllAction runs and the status is Disabled.
        /// </summary>
        private void OnSelectAll(ICommand c, ref CommandStatus e, object f)
        {
            if (Control.FromHandle(UnsafeNativeMethods.GetFocus()) is TextBoxBase)
            {
                e = CommandStatus.Default;
                return;
            }
            this.Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SelectAllAction)).Execute();
            e = CommandStatus.Disabled;
        }

        /// <summary>
        /// Hides Rename in the diagram.
        /// </summary>
        private void OnUpdateRename(ICommand c, ref CommandStatus e, object f)
        {
            c.Visible = false;
            e = CommandStatus.Disabled;
        }

        private void OnUpdateSelectAll(ICommand c, ref CommandStatus e, object f)
        {
            c.Visible = true;
            c.Enabled = true;
            e = CommandStatus.Disabled;
        }

        private void OnUpdateSelectAllColumns(ICommand c, ref CommandStatus e, object f)
        {
            // Enabled only for a non-Execute statement with a selection made only of tables, not
            // all of whose non-first fields are already selected.
            c.Enabled = (this.GetStatement() != null && this.GetStatement().StatementType != DesignStatementType.Execute && this.GetSelectionType() == DiagramSelectionType.SimpleTableModels && !this.AreAllColumnsSelected(true));
            c.Visible = true;
        }

        /// <summary>
        /// Turns every unselected, non-special field of the selected tables into one select action
        /// and runs them as one batch; the cast relies on the update handler having enabled it only
        /// for table selections.
        /// </summary>
        private void OnSelectAllColumns(ICommand c, ref CommandStatus e, object f)
        {
            List<ISelectStatementUndoUnit> list = new List<ISelectStatementUndoUnit>();
            IModel[] modelSelections = Diagram.ControllerService.SelectionService.ModelSelections;
            for (int i = 0; i < modelSelections.Length; i++)
            {
                SimpleTableModel simpleTableModel = (SimpleTableModel)modelSelections[i];
                for (int j = 0; j < simpleTableModel.Children[0].Children.Count; j++)
                {
                    IFieldModel iFieldModel = simpleTableModel.Children[0].Children[j] as IFieldModel;
                    if (!iFieldModel.Selected && !iFieldModel.IsSpecial)
                    {
                        list.Add(this.GetAdapter().CreateSelectFieldAction(iFieldModel, true));
                    }
                }
            }
            this.QueryBuilder.ExecuteActions(list);
        }

        private void OnUpdateUnselectAllColumns(ICommand c, ref CommandStatus e, object f)
        {
            c.Enabled = (this.GetStatement() != null && this.GetStatement().StatementType != DesignStatementType.Execute && this.GetSelectionType() == DiagramSelectionType.SimpleTableModels && !this.AreAllColumnsSelected(false));
            c.Visible = true;
        }

        /// <summary>
        /// Mirrors OnSelectAllColumns, batching deselect actions for selected non-special fields.
        /// </summary>
        private void OnUnselectAllColumns(ICommand c, ref CommandStatus e, object f)
        {
            List<ISelectStatementUndoUnit> list = new List<ISelectStatementUndoUnit>();
            IModel[] modelSelections = Diagram.ControllerService.SelectionService.ModelSelections;
            for (int i = 0; i < modelSelections.Length; i++)
            {
                SimpleTableModel simpleTableModel = (SimpleTableModel)modelSelections[i];
                for (int j = 0; j < simpleTableModel.Children[0].Children.Count; j++)
                {
                    IFieldModel iFieldModel = simpleTableModel.Children[0].Children[j] as IFieldModel;
                    if (iFieldModel.Selected && !iFieldModel.IsSpecial)
                    {
                        list.Add(this.GetAdapter().CreateSelectFieldAction(iFieldModel, false));
                    }
                }
            }
            this.QueryBuilder.ExecuteActions(list);
        }

        private void OnUpdateRemoveFromDiagram(ICommand c, ref CommandStatus e, object f)
        {
            Devart.Diagram.Action action = Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(DeleteAction));
            // Without focus in the diagram control the status becomes Default, which fails the
            // Disabled test below and so disables the command.
            if (!Diagram.ViewService.DrawService.DiagramControl.ContainsFocus)
            {
                e = CommandStatus.Default;
            }
            // Needs a visible and enabled delete action and a selection that is neither only
            // fields nor fields mixed with other models; RemoveFromDiagram is also hidden whenever
            // disabled.
            c.Enabled = (e == CommandStatus.Disabled && action.Visible && action.Enabled && this.GetSelectionType() != DiagramSelectionType.SelectFieldModels && GetSelectionType() != DiagramSelectionType.Mixed);
            if (c.Name == "RemoveFromDiagram")
            {
                c.Visible = c.Enabled;
            }
        }

        private void OnRemoveFromDiagram(ICommand c, ref CommandStatus e, object f)
        {
            Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(DeleteAction)).Execute();
        }

        /// <summary>
        /// Enabled for exactly one selected join link that is already a right join or can be made
        /// one; Checked when enabled and already right.
        /// </summary>
        private void OnUpdateRightJoin(ICommand c, ref CommandStatus e, object f)
        {
            bool flag = CanSetJoinType(JoinType.Right);
            bool flag2 = IsJoinType(JoinType.Right);
            UpdateJoinCommandText(c);
            IModel[] modelSelections = Diagram.ControllerService.SelectionService.ModelSelections;
            bool flag3 = modelSelections != null && modelSelections.Length == 1;
            c.Enabled = (flag3 && GetSelectionType() == DiagramSelectionType.JoinLinksModel && (flag || flag2));
            c.Checked = (c.Enabled & flag2);
        }

        /// <summary>
        /// A link from the parameters with no condition needs the user's confirmation before going
        /// on. The action then toggles: Set is the opposite of Checked, so a checked command
        /// removes the right join, limited to the joins the syntax schema supports.
        /// </summary>
        private void OnRightJoin(ICommand c, ref CommandStatus e, object f)
        {
            IList list = f as IList;
            var link = list != null ? (JoinLinkModel) list[0] : null;
            if (link != null && link.Condition == null)
				if (!ServiceManager.Messages.AskQuestion(null, QueryBuilderSR.AskCreateInvalidJoin))
                {
                    return;
                }
            SetJoinTypeAction setJoinTypeAction = (SetJoinTypeAction)this.Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SetJoinTypeAction));
            setJoinTypeAction.Set = !c.Checked;
            setJoinTypeAction.JoinType = JoinType.Right;
            setJoinTypeAction.SupportedJoins = (QueryBuilder.GetLanguageService().SyntaxSchema as SqlSyntaxSchema).Joins as IList<JoinType>;
            setJoinTypeAction.Execute();
        }

        /// <summary>
        /// Same rules as OnUpdateRightJoin for left joins.
        /// </summary>
        private void OnUpdateLeftJoin(ICommand c, ref CommandStatus e, object f)
        {
            bool flag = CanSetJoinType(JoinType.Left);
            bool flag2 = IsJoinType(JoinType.Left);
            UpdateJoinCommandText(c);
            IModel[] modelSelections = Diagram.ControllerService.SelectionService.ModelSelections;
            bool flag3 = modelSelections != null && modelSelections.Length == 1;
            c.Enabled = (flag3 && GetSelectionType() == DiagramSelectionType.JoinLinksModel && (flag || flag2));
            c.Checked = (c.Enabled & flag2);
        }

        /// <summary>
        /// Same flow as OnRightJoin for left joins.
        /// </summary>
        private void OnLeftJoin(ICommand c, ref CommandStatus e, object f)
        {
            IList list = f as IList;
            var link = list != null ? (JoinLinkModel)list[0] : null;
            if (link != null && link.Condition == null)
                if (!ServiceManager.Messages.AskQuestion(null, QueryBuilderSR.AskCreateInvalidJoin))
                {
                    return;
                }
            SetJoinTypeAction setJoinTypeAction = (SetJoinTypeAction)this.Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SetJoinTypeAction));
            setJoinTypeAction.Set = !c.Checked;
            setJoinTypeAction.JoinType = JoinType.Left;
            setJoinTypeAction.SupportedJoins = (QueryBuilder.GetLanguageService().SyntaxSchema as SqlSyntaxSchema).Joins as IList<JoinType>;
            setJoinTypeAction.Execute();
        }

        /// <summary>
        /// Hidden unless the statement is a Select or Insert; enabled only for a selection made
        /// only of fields with no asterisk field; Checked when all selected fields already have the
        /// command's order.
        /// </summary>
        private void OnUpdateSort(ICommand c, ref CommandStatus e, object f)
        {
            if (this.GetStatement() == null || (this.GetStatement().StatementType != DesignStatementType.Select && this.GetStatement().StatementType != DesignStatementType.Insert))
            {
                c.Visible = false;
                return;
            }
            bool flag = false;
            IModel[] modelSelections = Diagram.ControllerService.SelectionService.ModelSelections;
            if (modelSelections != null)
            {
                for (int i = 0; i < modelSelections.Length; i++)
                {
                    var selectFieldModel = modelSelections[i] as SelectFieldModel;
                    if (selectFieldModel != null && selectFieldModel.IsAsterisk)
                    {
                        flag = true;
                        break;
                    }
                }
            }
            c.Enabled = (this.GetSelectionType() == DiagramSelectionType.SelectFieldModels && !flag);
            c.Checked = (c.Enabled && this.IsSortType((c.Name == "SortAsc") ? OrderType.Asc : OrderType.Desc));
        }

        private void OnSortAsc(ICommand c, ref CommandStatus e, object f)
        {
            var sortAction = (SortAscendingAction)this.Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SortAscendingAction));
            // Applies ascending order unless all selected fields already have it, in which case it
            // removes it.
            sortAction.SetApply(!this.IsSortType(OrderType.Asc));
            sortAction.Execute();
        }

        private void OnSortDesc(ICommand c, ref CommandStatus e, object f)
        {
            var sortAction = (SortDescendingAction)this.Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SortDescendingAction));
            // Same toggle as OnSortAsc for descending order, set through the Apply property.
            sortAction.Apply = !this.IsSortType(OrderType.Desc);
            sortAction.Execute();
        }

        /// <summary>
        /// Enabled and visible follow AddToOutputAction. Checked when every leading selected field
        /// is already in the output; the scan stops at the first non-field model.
        /// </summary>
        private void OnUpdateAddToOutput(ICommand c, ref CommandStatus e, object f)
        {
            Devart.Diagram.Action action = Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(AddToOutputAction));
            Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(RemoveFromOutputAction));
            c.Enabled = (c.Visible = (action.Enabled && action.Visible || action.Enabled && action.Visible));
            c.Checked = c.Enabled;
            if (!c.Enabled)
            {
                return;
            }
            IModel[] modelSelections = Diagram.ControllerService.SelectionService.ModelSelections;
            for (int i = 0; i < modelSelections.Length; i++)
            {
                IFieldModel iFieldModel = modelSelections[i] as IFieldModel;
                if (iFieldModel == null)
                {
                    break;
                }
                if (!iFieldModel.Selected)
                {
                    c.Checked = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Toggles on the checked state: a checked command removes the fields from the output,
        /// otherwise they are added.
        /// </summary>
        private void OnAddToOutput(ICommand c, ref CommandStatus e, object f)
        {
            Devart.Diagram.Action action;
            if (c.Checked)
            {
                action = this.Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(RemoveFromOutputAction));
            }
            else
            {
                action = this.Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(AddToOutputAction));
            }
            action.Execute();
        }

        private void OnUpdateTableCommand(ICommand c, ref CommandStatus e, object f)
        {
            // Visible and enabled for any non-empty selection other than one made only of fields.
            c.Visible = (c.Enabled = (this.GetSelectionType() != DiagramSelectionType.SelectFieldModels && this.GetSelectionType() != DiagramSelectionType.Invalid));
        }

        private void OnUpdateAlwaysEnabled(ICommand c, ref CommandStatus e, object f)
        {
            c.Visible = (c.Enabled = true);
        }

        private void OnUpdateLayout(ICommand c, ref CommandStatus e, object f)
        {
            // Shown and enabled only when the root model has at least one child.
            bool flag = Diagram.ModelService.RootModel.Children.Count > 0;
            c.Enabled = flag;
            c.Visible = flag;
        }

        private void OnLayout(ICommand c, ref CommandStatus e, object f)
        {
            this.Diagram.ControllerService.LayoutService.Layout();
        }

        private void OnUpdateJoinProperties(ICommand c, ref CommandStatus e, object f)
        {
            c.Visible = (c.Enabled = (this.GetSelectionType() == DiagramSelectionType.JoinLinksModel));
        }

        private void OnJoinProperties(ICommand c, ref CommandStatus e, object f)
        {

        }

        private void OnUpdateDeleteJoin(ICommand c, ref CommandStatus e, object f)
        {
            c.Visible = (c.Enabled = (this.GetSelectionType() == DiagramSelectionType.JoinLinksModel));
        }

        private void OnDeleteJoin(ICommand c, ref CommandStatus e, object f)
        {

        }

        /// <summary>
        /// Enabled while a root statement exists and the statement being edited is not it.
        /// </summary>
        private void OnUpdateParentQuery(ICommand c, ref CommandStatus e, object f)
        {
            c.Enabled = (this.QueryBuilder.CurrentStatement != this.QueryBuilder.GetRootStatement() && this.QueryBuilder.GetRootStatement() != null);
        }

        private void OnParentQuery(ICommand c, ref CommandStatus e, object f)
        {
            this.view.ShowParentQuery();
        }

        private void OnEditSubQuery(ICommand c, ref CommandStatus e, object f)
        {
            // Takes the first parameter as the subquery; an item that is not a SelectStatement
            // becomes null here.
            SelectStatement statement = ((IList)f)[0] as SelectStatement;
            QueryBuilder.EditSubQuery(statement, true);
        }

        private void OnExecuteSubQuery(ICommand c, ref CommandStatus e, object f)
        {
            // Executes the first parameter, cast to StatementBase.
            QueryBuilder.ExecuteStatement((StatementBase)((IList)f)[0], null);
        }

        /// <summary>
        /// Removes filters from selected fields that have one, running each adapter action
        /// separately through DoAction rather than as a batch; a null action is skipped.
        /// </summary>
        private void OnRemoveFilter(ICommand c, ref CommandStatus e, object f)
        {
            IModel[] modelSelections = Diagram.ControllerService.SelectionService.ModelSelections;
            for (int i = 0; i < modelSelections.Length; i++)
            {
                IFieldModel iFieldModel = modelSelections[i] as IFieldModel;
                if (iFieldModel != null && !string.IsNullOrEmpty(iFieldModel.Filter))
                {
                    ISelectStatementUndoUnit item = this.GetAdapter().CreateRemoveFilterAction(iFieldModel);
                    if (item != null)
                    {
                        this.QueryBuilder.DoAction(item);
                    }
                }
            }
        }

        /// <summary>
        /// Only for selections made only of fields: enabled when any field has a filter, visible
        /// when any field is not the all-columns field, so the all-columns field alone hides the
        /// command.
        /// </summary>
        private void OnUpdateRemoveFilter(ICommand c, ref CommandStatus e, object f)
        {
            c.Visible = (this.GetSelectionType() == DiagramSelectionType.SelectFieldModels);
            if (c.Visible)
            {
                c.Enabled = (c.Visible = false);
                foreach (IModel iModel in Diagram.ControllerService.SelectionService.ModelSelections)
                {
                    IFieldModel iFieldModel = iModel as IFieldModel;
                    if (iFieldModel != null)
                    {
                        if (!string.IsNullOrEmpty(iFieldModel.Filter))
                        {
                            c.Enabled = true;
                        }
                        if (iFieldModel.Name != DbStringsRes.AllColumns)
                        {
                            c.Visible = true;
                        }
                    }
                }
            }
        }

        private bool IsVirtualTable(SimpleTableModel c)
        {
            // True when the table's model object is not a database object, for example a table
            // without source info or one whose source is not an IDbObject.
            return c != null && (this.GetModelObject(c) as IDbObject == null);
        }

        private void OnUpdateShowProperties(ICommand c, ref CommandStatus e, object f)
        {
            c.Text = DbStringsRes.PropertiesCaption;
            // Enabled and visible whenever the query builder has a document.
            c.Enabled = (c.Visible = (QueryBuilder.Document != null));
        }

        private void OnShowProperties(ICommand c, ref CommandStatus e, object f)
        {
            IToolWindow window = ServiceManager.Windows.FindToolWindow(ShellToolWindows.PropertyBrowser);
            if (window != null)
            {
                ((IWindow)window).Show();
            }
        }


        private void OnUpdateSyncDocOutline(ICommand c, ref CommandStatus e, object f)
        {
            c.Enabled = c.Visible = true;
        }

        private void OnSyncDocOutline(ICommand c, ref CommandStatus e, object f)
        {
            IToolWindow window = ServiceManager.Windows.FindToolWindow(ToolWindows.Outline);
            if (window != null)
            {
                ((IWindow)window).Show();
            }
        }

        /// <summary>
        /// Copy, Cut and Paste are handled on this provider, each through the matching internal
        /// operation.
        /// </summary>
        private void OnCopy(ICommand c, ref CommandStatus e, object f)
        {
            Copy();
        }

        private void OnUpdateCopy(ICommand c, ref CommandStatus e, object f)
        {
            c.Visible = IsCopyVisible();
            c.Enabled = CanCopy();
        }

        private void OnCut(ICommand c, ref CommandStatus e, object f)
        {
            Cut();
        }

        private void OnUpdateCut(ICommand c, ref CommandStatus e, object f)
        {
            c.Visible = IsCopyVisible();
            c.Enabled = CanCut();
        }

        private void OnPaste(ICommand c, ref CommandStatus e, object f)
        {
            Point to = Point.Empty;

            // A trailing Point in the parameter array, as OnPopup supplies for an empty-space
            // click, becomes the paste location; otherwise Point.Empty leaves placement to the
            // default.
            var parameters = f as object[];
            if (parameters != null && parameters[parameters.Length - 1] is Point)
            {
                to = (Point)parameters[parameters.Length - 1];
            }

            this.Paste(to);
        }

        private void OnUpdatePaste(ICommand c, ref CommandStatus e, object f)
        {
            c.Visible = IsPasteVisible();
            c.Enabled = CanPaste();
        }

        #endregion Commands

        #endregion Command handlers
    }

}
