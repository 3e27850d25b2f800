/*
 * Keeps a query-builder diagram in step with the SQL statement being designed, and turns diagram
 * gestures into statement edits. oBL wires the diagram's actions, layout, style add-in, services
 * and statement handlers; it must run before any other member, since nearly all of them read
 * Diagram, host or the handler dictionary. When the host reports a statement change,
 * OnStatementChanged rebuilds the table, field and join-link models and deletes any model no
 * longer backed by the statement. Drag-drop, paste, sorting, join-type and column-selection
 * commands go the other way, as query-builder actions. The counters updateCount and suspendCount
 * and the flag isStatementChanged gate rebuilds, and sjj reports them to callers.
 */
using System;
using System.Linq;
using System.Threading;
using DevExpress.XtraBars;
using System.Windows.Forms;
using System.Drawing;
using Devart.Ole.UndoManager;
using Devart.Diagram;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Core.Interfaces.Services.Command;
using Devart.Shell.Services;
using Devart.Common;
using Devart.ComponentModel;
using Devart.Shell.Interface.DocumentOutline;
using Devart.Shell.Interface;
using System.Collections.Generic;
using Devart.SytaTor.Controls;
using Devart.SytaTor.Data;
using Devart.SytaTor.Diagram;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using Devart.SytaTor;
using Devart.Shell.Services.Features;
using Devart.SytaTor.Resources;
namespace QueryBuilderSupport
{
    /// <summary>
    /// Popup provider for the diagram surface. Commands named in hostCommands are forwarded to
    /// host, names starting with "DesignType" go to the QueryBuilder control, and all others go to
    /// the base provider.
    /// </summary>
    internal class mBg : Devart.Shell.Common.PopupProvider, IDisposable
    {
        /// <summary>
        /// Set once in oBL. It supplies the QueryBuilder control, the current statement (Vcj) and
        /// the table cache (BcP), takes forwarded commands, and serves as the command-handler
        /// registrator.
        /// </summary>
        private bWL host;
        /// <summary>
        /// Created and registered in oBL, restyled by DBI and unregistered in Dispose.
        /// </summary>
        private arW styleAddIn;
        /// <summary>
        /// True only while RebuildModels runs for a change whose sender is the QueryBuilderControl.
        /// D6b then adds children directly instead of through controller commands, and sjj reports
        /// the diagram as busy.
        /// </summary>
        private bool isStatementChanged;
        /// <summary>
        /// Nesting depth of xBv/eBV brackets. Any value above zero means a rebuild is under way.
        /// </summary>
        private int updateCount;
        /// <summary>
        /// While nonzero, RebuildModels returns at once, so statement changes leave the diagram
        /// untouched and raise no statementChanged event.
        /// </summary>
        private int suspendCount;
        /// <summary>
        /// Model prepared ahead, for example by Paste at a screen point or by hBx. The next
        /// AddTableModel that finds no existing model takes it once and clears it. It is not added
        /// to newTables, so it keeps its preset location instead of being laid out.
        /// </summary>
        private SimpleTableModel pendingTable;
        /// <summary>
        /// Table models created during the current rebuild. OnStatementChanged clears the list
        /// before each rebuild, and WB1 lays out what is left after pruning.
        /// </summary>
        private List<SimpleTableModel> newTables;
        /// <summary>
        /// One handler per statement type, filled at the end of oBL. Select and Insert share one
        /// uyS, InsertValues and Update share one iye, and Delete has a plain dyH. A type with no
        /// entry makes XjN throw KeyNotFoundException.
        /// </summary>
        private Dictionary<DesignStatementType, dyH> statementHandlers;
        private sbq diagram;
        /// <summary>
        /// Multicast handler list changed without locks by DjU/ejJ and raised at the end of a
        /// completed RebuildModels.
        /// </summary>
        private EventHandler statementChanged;
        /// <summary>
        /// Command names routed to host by UpdateCommand and InvokeCommand; filled in Initialize.
        /// </summary>
        private List<string> hostCommands;
        /// <summary>
        /// The base constructor runs first; afterwards the provider's commands default to the
        /// "Standard" group.
        /// </summary>
        public mBg()
          : base()
        {
            CommandGroup = "Standard";
        }

        /// <summary>
        /// Tears down in the reverse order of oBL (services, style add-in, the diagram itself),
        /// then disposes the base. It requires oBL to have set Diagram.
        /// </summary>
        public override void Dispose()
        {
            Diagram.RemoveAllServices();
            Diagram.UnregisterAddIn(styleAddIn);
            Diagram.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// True only when no rebuild is running (updateCount is zero) and no statement-driven
        /// rebuild is in progress. Callers use it to tell whether the diagram is idle.
        /// </summary>
        public bool sjj()
        {
            return !isStatementChanged && updateCount == 0;
        }

        /// <summary>
        /// Goes through host, so it can only be read after oBL.
        /// </summary>
        public QueryBuilderControl QueryBuilder => host.QueryBuilder;

        /// <summary>
        /// Paired with djy: the bookmark taken here can be assigned back through the root model to
        /// restore the scroll position and zoom.
        /// </summary>
        internal Devart.Diagram.ViewBookmark KjG()
        {
            return Diagram.ViewService.CurrentViewPort;
        }

        internal void djy(Devart.Diagram.ViewBookmark c)
        {
            Diagram.ModelService.RootModel.ViewPort = c;
        }

        /// <summary>
        /// Only oBL assigns the diagram, through the private setter.
        /// </summary>
        internal sbq Diagram
        {
            get
            {
                return diagram;
            }

            private set
            {
                diagram = value;
            }
        }

        /// <summary>
        /// The root's children are both table models and join links, so this is true only when the
        /// diagram is fully empty.
        /// </summary>
        internal bool ajq()
        {
            return Diagram.ModelService.RootModel.Children.Count == 0;
        }

        /// <summary>
        /// Every call asks host again, so the many repeated rjm() calls in this class always see
        /// the host's current statement.
        /// </summary>
        internal StatementBase rjm()
        {
            return host.Vcj();
        }

        /// <summary>
        /// For an INSERT the designable part is its SubQuery. Otherwise the statement itself is
        /// returned when it is a SELECT, and null when it is another DML statement. A current
        /// statement is required.
        /// </summary>
        internal SelectStatement jjc()
        {
            return rjm().StatementType == DesignStatementType.Insert ? ((InsertStatement)rjm()).SubQuery : rjm() as SelectStatement;
        }

        /// <summary>
        /// Picks the handler for the current statement type. FindTableModel, AddFieldModels, qBa
        /// and the column commands all go through it.
        /// </summary>
        internal dyH XjN()
        {
            return statementHandlers[rjm().StatementType];
        }

        /// <summary>
        /// Order matters. Diagram and host are set before InitializeCommandHandlers, which uses
        /// both. The new RootModel is created before kBF writes grid settings to it. The statement
        /// handlers are built last.
        /// </summary>
        public void oBL(bWL p, sbq d)
        {
            Diagram = d;
            // The drag hint text depends on whether the query builder runs as a modal dialog.
            d.WbN(p.QueryBuilder.IsModal ? Devart.SytaTor.QueryBuilderSR.DragFromModalExplorer : Devart.SytaTor.QueryBuilderSR.DragFromExplorer);
            host = p;
            // From now on each host statement change reaches OnStatementChanged, which rebuilds
            // the models.
            p.tcR(OnStatementChanged);
            Devart.Diagram.ActionService a = d.ControllerService.InteractionService.ActionService;
            // Starts from the diagram's default action types and adds the custom ones. Later
            // GetAction(typeof(zij)), typeof(ciY) and similar lookups in the command handlers rely
            // on these being registered.
            Devart.Diagram.ActionCollection wlistAction = Devart.Diagram.Diagram.GetDefaultActionTypes();
            wlistAction.Add(typeof(zij));
            wlistAction.Add(typeof(qi9));
            wlistAction.Add(typeof(ciY));
            wlistAction.Add(typeof(riA));
            wlistAction.Add(typeof(SetJoinTypeAction));
            wlistAction.Add(typeof(Devart.SytaTor.Diagram.Actions.ExportToImageAction));
            wlistAction.Add(typeof(BestFitAction));
            a.ActionTypes = wlistAction;
            d.ControllerService.SelectionService.FocusChanged += OnFocusChanged;
            // Registers and activates the pbX layout, and straight-line routing for links. WB1's
            // LayoutAction and IncrementalLayout use them.
            d.ControllerService.LayoutService.RegisterLayout(new pbX(d.ControllerService));
            d.ControllerService.LayoutService.ActivateLayout<pbX>();
            d.ControllerService.LayoutService.Router.ActivateRouteAlgorithm<StraightRouteAlgorithm>();
            styleAddIn = new arW();
            d.RegisterAddIn(styleAddIn);
            // Exposes the QueryBuilder control as a model service, so code that holds only the
            // diagram can resolve it.
            d.ModelService.AddService(typeof(QueryBuilderControl), p.QueryBuilder);
            d.ControllerService.InteractionService.Popup += OnDiagramPopup;
            d.ModelService.RootModel = new Devart.Diagram.RootModel();
            // The diagram uses the same object from XZM() that every Action.Do in this class
            // receives, so diagram operations and statement actions are recorded together.
            d.ModelService.UndoManager = p.QueryBuilder.XZM();
            d.Options.PageOptions.VerticalOverlap = 0.0F;
            d.Options.PageOptions.HorizontalOverlap = 0.0F;
            d.Options.PrintOptions.CenterImage = true;
            // Applies the stored "QueryBuilder" option group (shadows, grid, grid size) to the
            // freshly created root model.
            kBF((QueryBuilderOptionGroup)ServiceManager.Options.GetOptionGroup("QueryBuilder"));
            InitializeCommandHandlers();
            newTables = new List<SimpleTableModel>();
            statementHandlers = new Dictionary<DesignStatementType, dyH>(3);
            // Chained assignment puts one shared handler instance under both keys, so Select and
            // Insert, and also InsertValues and Update, behave alike.
            statementHandlers[DesignStatementType.Insert] = statementHandlers[DesignStatementType.Select] = new uyS(this);
            statementHandlers[DesignStatementType.Delete] = new dyH(this);
            statementHandlers[DesignStatementType.InsertValues] = statementHandlers[DesignStatementType.Update] = new iye(this);
        }

        /// <summary>
        /// Adds a handler without locking. It reads the field, combines, and swaps in the result
        /// only if the field still holds what was read; otherwise it retries with the newer value.
        /// This is the same pattern as field-like event accessors.
        /// </summary>
        public void DjU(EventHandler value)
        {
            EventHandler ye;
            EventHandler p = statementChanged;
            do
            {
                ye = p;
                var ab = (EventHandler)Delegate.Combine(ye, value);
                p = Interlocked.CompareExchange(ref statementChanged, ab, ye);
            }
            while (p != ye);
        }

        /// <summary>
        /// Removal counterpart of DjU with the same retry loop. Removing a handler that is not in
        /// the list leaves the field unchanged.
        /// </summary>
        public void ejJ(EventHandler value)
        {
            EventHandler ye;
            EventHandler p = statementChanged;
            do
            {
                ye = p;
                var ab = (EventHandler)Delegate.Remove(ye, value);
                p = Interlocked.CompareExchange(ref statementChanged, ab, ye);
            }
            while (p != ye);
        }

        /// <summary>
        /// Maps each model type to the controller the diagram creates for it. The indexer replaces
        /// the default RootModel entry, while the other pairs are added to the default registry.
        /// </summary>
        public static Devart.Diagram.ControllerFactoryRegistry
          sBo()
        {
            var xab = Devart.Diagram.Diagram.GetDefaultControllerFactoryRegistry();
            xab[typeof(RootModel)] = typeof(QBRootController);
            xab.Add(typeof(SimpleTableModel), typeof(SimpleTableController));
            xab.Add(typeof(SelectTableModel), typeof(SelectTableController));
            xab.Add(typeof(DmlFieldModel), typeof(zid));
            xab.Add(typeof(SelectFieldModel), typeof(M9E));
            xab.Add(typeof(FieldsModel), typeof(l9j));
            xab.Add(typeof(JoinLinkModel), typeof(JoinLinkController));
            return xab;
        }

        /// <summary>
        /// Lays out only tables created by the latest rebuild. Tables whose identifier matches an
        /// item name in host.BcP() are first dropped from newTables, so they keep their positions.
        /// </summary>
        public void WB1(bool rebuildAll)
        {
            if (host.BcP() != null)
            {
                // Iterates backwards so RemoveAt does not shift entries that have not been visited
                // yet.
                for (int i = newTables.Count - 1; i >= 0; i--)
                {
                    foreach (TableCacheItem item in host.BcP())
                    {
                        if (item.Name == newTables[i].Identifier)
                        {
                            newTables.RemoveAt(i);
                            break;
                        }
                    }
                }
            }

            // Skipped when nothing is new or the control has no client area yet, so layout never
            // runs against a zero-sized view.
            if (newTables.Count != 0 && Diagram.ViewService.DrawService.DiagramControl.ClientSize != Size.Empty)
            {
                // A full layout runs when asked, or when every table on the diagram is new. For
                // example, if two tables are dropped on an empty diagram, 2 equals 2 and the full
                // layout runs. With three tables of which one is new, only that one is placed
                // incrementally.
                if (rebuildAll || wB5().Count == newTables.Count)
                {
                    Diagram.ControllerService.InteractionService.ActionService.ExecuteAction<LayoutAction>();
                }
                else
                {
                    Diagram.ControllerService.LayoutService.IncrementalLayout(newTables.ToArray());
                }
            }
        }

        /// <summary>
        /// The default call after a rebuild, which prefers incremental layout.
        /// </summary>
        public void RBD()
        {
            WB1(false);
        }

        /// <summary>
        /// Begins a batch of selection changes. CBC must follow, as OnStatementChanged does in its
        /// finally block.
        /// </summary>
        public void KBt()
        {
            Diagram.ControllerService.SelectionService.BeginUpdate();
        }

        public void CBC()
        {
            Diagram.ControllerService.SelectionService.EndUpdate();
        }

        /// <summary>
        /// Marks a rebuild in progress for sjj. Each call must be matched by eBV.
        /// </summary>
        public void xBv()
        {
            updateCount++;
        }

        /// <summary>
        /// Never goes below zero, so an extra eBV is harmless.
        /// </summary>
        public void eBV()
        {
            if (updateCount > 0)
            {
                updateCount--;
            }
        }

        /// <summary>
        /// While suspended, RebuildModels ignores statement changes. Pair it with aB0.
        /// </summary>
        public void zBh()
        {
            suspendCount++;
        }

        public void aB0()
        {
            if (suspendCount > 0)
            {
                suspendCount--;
            }
        }

        /// <summary>
        /// Decides whether dragged or clipboard data can be added to the diagram. It accepts a
        /// single object ID, a list of IDs, or a list of data objects that each carry an ID. All of
        /// them must pass CanAddObject's connection and suitability checks and come from one
        /// connection.
        /// </summary>
        internal bool oBK(IDataObject data)
        {
            // For UPDATE, DELETE or INSERT VALUES, a statement that already has a target table
            // cannot take another object.
            if (rjm() != null && rjm().StatementType != DesignStatementType.Select && rjm().StatementType != DesignStatementType.Insert && (((DmlStatement)rjm()).TargetTable != null))
            {
                return false;
            }

            // Metadata from a different provider than the builder's connection is rejected before
            // any moniker is examined.
            if (QueryBuilder.ConnectionSupport != null && data.GetDataPresent("CF_META_DATA_OBJECT"))
            {
                IDbObject objectFromData = data.GetData("CF_META_DATA_OBJECT") as IDbObject;
                if (objectFromData != null && QueryBuilder.ConnectionSupport.Provider != objectFromData.ConnectionSupport.DataConnectionModel.Provider)
                {
                    return false;
                }
            }

            // A single ID needs only the CanAddObject check.
            if (data.GetDataPresent("CF_DATA_OBJECT_ID"))
            {
                return CanAddObject((string)data.GetData("CF_DATA_OBJECT_ID"));
            }

            IList<string> monikers;

            if (data.GetDataPresent("CF_DATA_OBJECT_IDS"))
            {
                monikers = data.GetData("CF_DATA_OBJECT_IDS") as IList<string>;
            }
            else
              if (data.GetDataPresent("CF_DATA_OBJECTS"))
            {
                monikers = new List<string>();
                IList<IDataObject> dataObjects = data.GetData("CF_DATA_OBJECTS") as IList<IDataObject>;
                foreach (IDataObject dataObject in dataObjects)
                {
                    monikers.Add((string)dataObject.GetData("CF_DATA_OBJECT_ID"));
                }
            }
            else
            {
                return false;
            }

            // An empty list accepts nothing.
            if (monikers.Count < 1)
            {
                return false;
            }

            // Only SELECT and INSERT ... SELECT can take several objects at once; other statement
            // types accept exactly one.
            if ((rjm() != null) && (rjm().StatementType != DesignStatementType.Select && rjm().StatementType != DesignStatementType.Insert && monikers.Count > 1))
            {
                return false;
            }

            // Only the first moniker goes through CanAddObject. The rest only need the same
            // connection name, which is the third part of the moniker. Monikers from two
            // connections make the result false.
            string dbObjectMoniker = monikers[0];
            if (!CanAddObject(monikers[0]))
            {
                return false;
            }

            string dbName = GetConnectionName(dbObjectMoniker);
            foreach (string dBObjectMoniker in monikers)
            {
                if (GetConnectionName(dBObjectMoniker) != dbName)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Stored for AddTableModel to use on the next new table.
        /// </summary>
        internal void hBx(SimpleTableModel p)
        {
            pendingTable = p;
        }

        /// <summary>
        /// The statement handler for the current statement type builds the expression.
        /// </summary>
        internal Expression qBa(IFieldModel p)
        {
            return XjN().aRB(p);
        }

        /// <summary>
        /// Copies the option group onto the diagram: shadows, whether the grid is printed and
        /// shown, and grid size in pixels.
        /// </summary>
        internal void kBF(QueryBuilderOptionGroup wQueryBuilderOptionGroup)
        {
            Diagram.Options.ViewOptions.EnableShadows = wQueryBuilderOptionGroup.EnableShadows;
            Diagram.Options.PrintOptions.PrintGrid = wQueryBuilderOptionGroup.EnableGrid;
            var wIRootModel1 = Diagram.ModelService.RootModel;
            wIRootModel1.GridEnabled = wQueryBuilderOptionGroup.EnableGrid;
            wIRootModel1.GridSize = new Dimension(wQueryBuilderOptionGroup.GridSize, MeasurementUnits.PixelUnit);
        }

        /// <summary>
        /// Drawing is suspended while the style is swapped, so the diagram repaints once. The
        /// finally block ensures EndUpdate even if restyling throws.
        /// </summary>
        internal void DBI(IVisualStyleService visualStyleService)
        {
            Diagram.ViewService.DrawService.BeginUpdate();
            try
            {
                styleAddIn.UpdateVisualStyle(visualStyleService);
                T8I.z85();
            }
            finally
            {
                Diagram.ViewService.DrawService.EndUpdate();
            }
        }

        /// <summary>
        /// Only direct children of the root are examined. Field models sit inside the tables and
        /// links are skipped, so the list holds just the table models, in child order.
        /// </summary>
        public List<SimpleTableModel> wB5()
        {
            List<SimpleTableModel> tableModels = new List<SimpleTableModel>();
            foreach (Devart.Diagram.IModel item in Diagram.ModelService.RootModel.Children)
            {
                SimpleTableModel wsimpletablemodel = item as SimpleTableModel;
                if (wsimpletablemodel != null)
                    tableModels.Add(wsimpletablemodel);
            }
            return tableModels;
        }

        /// <summary>
        /// Builds an equality condition between two field models. Each field's grandparent (field,
        /// then FieldsModel, then table) gives the table alias used to find its FROM item. For
        /// field id in table a and field id in table b, the operands get the text "a.id" and "b.id"
        /// under the "Equality" operator. rGZ is thrown when either alias is not in the current
        /// FROM list.
        /// </summary>
        internal MultiOperation mBU(SelectFieldModel c, SelectFieldModel wsel2)
        {
            string firstTableName = ((SelectTableModel)c.Parent.Parent).Identifier;
            string secondTableName = ((SelectTableModel)wsel2.Parent.Parent).Identifier;

            FromListItem firstFromListItem = (FromListItem)(QueryBuilder.CurrentSelectStatement.FromList.GetByAlias(firstTableName));
            if (firstFromListItem == null)
                throw new rGZ(firstTableName);

            FromListItem secondFromListItem = (FromListItem)(QueryBuilder.CurrentSelectStatement.FromList.GetByAlias(secondTableName));
            if (secondFromListItem == null)
                throw new rGZ(secondTableName);

            MultiOperation joinCondition = new MultiOperation(null)
            {
                Operators =
                  {
                    "Equality"
                  }
            };

            Expression firstExpr = new Expression(null)
            {
                Text = firstFromListItem.GetIdentifier(IdentifierOptions.Short) + "." + QueryBuilder.CurrentStatement.NameConverter.Validate(c.Name, ValidateOptions.Unquoted, null)
            };
            joinCondition.Add(firstExpr);

            Expression secondExpr = new Expression(null)
            {
                Text = secondFromListItem.GetIdentifier(IdentifierOptions.Short) + "." + QueryBuilder.CurrentStatement.NameConverter.Validate(wsel2.Name, ValidateOptions.Unquoted, null)
            };
            joinCondition.Add(secondExpr);
            return joinCondition;
        }

        /// <summary>
        /// Maps a diagram model to the statement object behind it. A field gives the matching
        /// column from its table's source columns (null if the table has no source info). A table
        /// gives its source. Anything else comes back as itself. OnDiagramPopup and
        /// AddToOrderByList use the result.
        /// </summary>
        internal object NBJ(IModel p)
        {
            IFieldModel wifieldmodel = p as IFieldModel;
            if (wifieldmodel != null)
            {
                SimpleTableModel wsimpletable = wifieldmodel.Parent.Parent as SimpleTableModel;
                ITableSourceInfo witablesourceinfo = RBw(wsimpletable);
                if (witablesourceinfo == null)
                    return null;
                return StatementManipulations.FindColumn(wifieldmodel.Name, rjm().NameConverter, witablesourceinfo.Columns, rjm());
            }

            SimpleTableModel wsimpletable2 = p as SimpleTableModel;
            if (wsimpletable2 != null)
            {
                ITableSourceInfo witablesourceinfo = RBw(wsimpletable2);
                if (witablesourceinfo != null)
                    return witablesourceinfo.Source;
            }

            return p;
        }

        /// <summary>
        /// For SELECT and INSERT, the model's Identifier is looked up as a FROM alias, and null is
        /// returned if it is missing. For other statements a subquery table stands for the INSERT's
        /// SubQuery, wrapped fresh on each call; any other table stands for the DML target table.
        /// </summary>
        internal ITableSourceInfo RBw(SimpleTableModel p)
        {
            switch (rjm().StatementType)
            {
                case DesignStatementType.Insert:
                case DesignStatementType.Select:
                    FromListItem fromListItem = jjc().FromList.GetByAlias(p.Identifier);
                    return fromListItem == null ? null : fromListItem.TableInfo;
                default:
                    return p.TableType == TableSourceType.Subquery ? new SimpleSubquerySourceInfo(((InsertStatement)rjm()).SubQuery) : ((DmlStatement)rjm()).TargetTable;
            }
        }

        /// <summary>
        /// Joins drawn as a single table-to-table link (see MBf) are matched by their out and in
        /// tables in stored direction. All other links are resolved through the condition
        /// expression that fBp finds for them.
        /// </summary>
        internal JoinItem LBu(JoinLinkModel p)
        {
            foreach (JoinItem joinItem in jjc().JoinList)
            {
                var pWLinkableModel1 = FindTableModel((joinItem.LeftJoinItem.GetIdentifier(IdentifierOptions.WithAlias)));
                var pWLinkableModel0 = FindTableModel((joinItem.RightJoinItem.GetIdentifier(IdentifierOptions.WithAlias)));
                if (MBf(joinItem))
                {

                    if (p.OutModel == pWLinkableModel1 && p.InModel == pWLinkableModel0)
                        return joinItem;
                }
            }

            return StatementManipulations.FindJoinByCondition(fBp(p));
        }

        /// <summary>
        /// Finds the expression a link stands for. For single-link joins it is the whole join
        /// condition. Otherwise each condition of each join is drawn as its own link, whose
        /// endpoints are narrowed to fields by nBQ; these match in either direction. Returns null
        /// when nothing matches.
        /// </summary>
        internal Expression fBp(JoinLinkModel p)
        {
            foreach (JoinItem joinItem in jjc().JoinList)
            {
                var pWLinkableModel1 = FindTableModel((joinItem.LeftJoinItem.GetIdentifier(IdentifierOptions.WithAlias)));
                var pWLinkableModel0 = FindTableModel((joinItem.RightJoinItem.GetIdentifier(IdentifierOptions.WithAlias)));
                if (MBf(joinItem) && p.OutModel == pWLinkableModel1 && p.InModel == pWLinkableModel0)
                    return joinItem.Condition;

                foreach (Expression expr in joinItem.Conditions)
                {
                    // Fresh copies are made for each condition because nBQ overwrites its ref
                    // arguments.
                    ILinkableModel w = pWLinkableModel1;
                    ILinkableModel xe = pWLinkableModel0;
                    MultiOperation mo = expr as MultiOperation;
                    if (mo != null && mo.Count == 2)
                    {
                        nBQ(joinItem, mo, ref w, ref xe);
                    }

                    if ((p.OutModel == w && p.InModel == xe) || (p.OutModel == xe && p.InModel == w))
                        return expr;
                }
            }

            return null;
        }

        /// <summary>
        /// True when the join is drawn as one link between tables rather than per condition: its
        /// type takes no condition, its condition is optional and absent, or its condition is
        /// complex as HasComplexCondition defines it.
        /// </summary>
        internal bool MBf(JoinItem w)
        {
            switch (rjm().Analyzer.StatementSupport.GetJoinCondition(w.JoinType))
            {
                case JoinCondition.None:
                    return true;
                case JoinCondition.Optional:
                    if (w.Condition == null)
                        return true;
                    break;
            }

            return HasComplexCondition(w.Condition);
        }

        /// <summary>
        /// Focuses, selects and scrolls to the table with the given identifier. An unknown or null
        /// identifier focuses the root instead, and then nothing is scrolled.
        /// </summary>
        internal void UBH(string w)
        {
            IModel models = FindTableModel(w);
            if (models == null)
                models = Diagram.ModelService.RootModel;
            Diagram.ControllerService.GetControllerForModel(models).Execute(new FocusCommand());
            var controllers = Diagram.ControllerService.GetControllerForModel(models);
            Diagram.ControllerService.SelectionService.FocusedController = controllers;
            Diagram.ControllerService.SelectionService.ModelSelections = new IModel[] { models };
            if (controllers != null && w != null)
            {
                Diagram.ControllerService.EnsureControllerVisibility(controllers, false);
            }
        }

        /// <summary>
        /// Narrows a binary condition's two endpoints to field models and orders them. If both
        /// resolve under the same parent (two fields of one table, or both left as table models
        /// under the root), the link falls back to the join's left and right tables. Otherwise the
        /// field from the earlier join position becomes the out end. For b.x = a.y, with a as the
        /// left item of join 0 (index 0) and b as its right item (index 1), leftIndex is 1 and
        /// rightFirst is 0, so they swap: out is a.y and in is b.x.
        /// </summary>
        internal void nBQ(JoinItem q, MultiOperation wMultiOperation, ref ILinkableModel w, ref ILinkableModel xe)
        {
            IList<JoinItem> joinGroup = jjc().FindFirstJoinGroup(q);
            int leftIndex;
            int rightFirst;
            ILinkableModel w2 = w;
            ILinkableModel xe2 = xe;
            leftIndex = FindJoinField(joinGroup, wMultiOperation[0], ref w2);
            rightFirst = FindJoinField(joinGroup, wMultiOperation[1], ref xe2);
            if (w2?.Parent == xe2?.Parent)
            {
                w = FindTableModel((q.LeftJoinItem.GetIdentifier(IdentifierOptions.WithAlias)));
                xe = FindTableModel((q.RightJoinItem.GetIdentifier(IdentifierOptions.WithAlias)));
                return;
            }

            if (rightFirst >= 0 && leftIndex > rightFirst)
            {
                w = xe2;
                xe = w2;
            }
            else
            {
                w = w2;
                xe = xe2;
            }
        }

        /// <summary>
        /// Replays the stored state of table models, such as pasted tables, into the statement.
        /// Filters are applied as they are met. Select, group and order entries are applied
        /// afterwards, sorted by their saved indices. Every action runs even after one fails,
        /// because &amp;= keeps evaluating. The result is false if any action returned non-zero.
        /// Each table is cast to SelectTableModel, so only select tables are accepted.
        /// </summary>
        internal bool hBd(IList<SimpleTableModel> p)
        {
            List<SelectFieldModel> selectFieldModels = new List<SelectFieldModel>();
            List<SelectFieldModel> groupByFieldModels = new List<SelectFieldModel>();
            List<SelectFieldModel> orderByFieldModels = new List<SelectFieldModel>();
            bool ok = true;
            foreach (SimpleTableModel item in p)
            {
                foreach (SelectFieldModel field in ((SelectTableModel)item).Children[0].Children)
                {
                    if (field.Selected)
                        selectFieldModels.Add(field);
                    // A grouped field that carries an aggregate is left out of GROUP BY; the
                    // aggregate goes into the select list instead.
                    if (field.Grouped && string.IsNullOrEmpty(field.Aggregate))
                        groupByFieldModels.Add(field);
                    if (field.SortType != OrderType.None)
                        orderByFieldModels.Add(field);
                    if (!string.IsNullOrEmpty(field.Filter))
                        ok &= new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.ChangeFilter, null, field.Filter, QueryBuilder).Do(QueryBuilder.XZM()) == 0;
                }
            }

            // Comparing by subtraction sorts ascending, so saved OutIndex values 2, 0, 1 are
            // replayed in the order 0, 1, 2, keeping the original column order.
            selectFieldModels.Sort((x, wSelectFieldModel) => x.OutIndex - wSelectFieldModel.OutIndex);
            groupByFieldModels.Sort((x, wSelectFieldModel) => x.GroupIndex - wSelectFieldModel.GroupIndex);
            orderByFieldModels.Sort((x, wSelectFieldModel) => x.OrderIndex - wSelectFieldModel.OrderIndex);

            foreach (SelectFieldModel selectField in selectFieldModels)
            {
                ok &= AddToSelectList(selectField);
            }
            foreach (SelectFieldModel groupByField in groupByFieldModels)
            {
                ok &= AddToGroupByList(groupByField);
            }
            foreach (SelectFieldModel orderByField in orderByFieldModels)
            {
                ok &= AddToOrderByList(orderByField);
            }
            return ok;
        }

        /// <summary>
        /// Copies the source description onto the model. Non-select models take the source
        /// Identifier. Select models keep theirs and instead take the Alias, when the source is a
        /// TableSourceInfo.
        /// </summary>
        private void FillTableModel(SimpleTableModel p, ITableSourceInfo witablesourceinfo)
        {
            p.Hint = witablesourceinfo.Hint;
            p.Source = witablesourceinfo.GetSourceText(QueryBuilder.SqlGenerator);
            p.TableName = witablesourceinfo.ObjectName;
            SelectTableModel wselectTable = p as SelectTableModel;
            if (wselectTable == null)
                p.Identifier = witablesourceinfo.Identifier;
            else if (witablesourceinfo is TableSourceInfo)
                wselectTable.Alias = ((TableSourceInfo)witablesourceinfo).Alias;

            p.TableType = witablesourceinfo.Type;
            p.IsSynonym = witablesourceinfo.IsSynonym;
            p.DisplayText = witablesourceinfo.DisplayText;
        }

        /// <summary>
        /// Encodes a FROM item's place in the join list. The left side of join i gives 2*i and the
        /// right side 2*i+1, so the right item of join 2 gives 5. Returns -1 when the item is in no
        /// join.
        /// </summary>
        private static int GetJoinIndex(FromListItem c, IList<JoinItem> wjoinitems)
        {
            for (int i = 0; i < wjoinitems.Count; i++)
            {
                if (wjoinitems[i].LeftJoinItem == c)
                    return (i * 2);
                if (wjoinitems[i].RightJoinItem == c)
                    return ((i * 2) + 1);
            }

            return -1;
        }

        /// <summary>
        /// Requires a connection and a non-empty moniker. A moniker without a connection name
        /// passes at once. Otherwise the object's connection must be on the same server as the
        /// builder's, or be unknown, or the builder must be empty in a document that allows a
        /// connection change. In every such case the statement must also accept the object; this
        /// holds when there is no statement. The non-short-circuit &amp; evaluates the suitability
        /// check even when the first part is false.
        /// </summary>
        private bool CanAddObject(string name)
        {
            if (QueryBuilder.ConnectionSupport == null || string.IsNullOrEmpty(name))
                return false;

            string dbName = GetConnectionName(name);
            if (string.IsNullOrEmpty(dbName))
                return true;

            var connection = ServiceManager
              .GetService<IDataConnectionService>()
              .GetConnections()
              .FirstOrDefault(conn => conn.Name == dbName);
            IConnectionModelComparer comparer = ServiceManager
                .GetContainer(QueryBuilder.ConnectionSupport.Provider)
                .Resolve<IConnectionModelComparer>();
            var isSameServer = connection == null
                || comparer.CompareServer(
                    QueryBuilder.ConnectionSupport.DataConnectionModel,
                    connection.ConnectionSupport.DataConnectionModel,
                    null);

            bool isCon = QueryBuilder.IsEmpty
                && (QueryBuilder.Document as IConnectable)?.AllowChangeConnection == true;

            return (isSameServer || isCon)
              & (QueryBuilder.CurrentStatement?.Analyzer.StatementSupport.IsObjectSuitable(name, QueryBuilder.CurrentStatementType) ?? true);
        }

        /// <summary>
        /// Rebuilds all diagram models from the statement. Every model still backed by the
        /// statement is collected in the list, and anything else is deleted afterwards. A null
        /// statement returns from inside the try, so the finally block still resets state but
        /// statementChanged is not raised.
        /// </summary>
        private void RebuildModels(StatementBase statement, bool isStatementChanged, bool rebuild)
        {
            if (suspendCount != 0)
                return;

            // The field shadows the parameter name; D6b reads it while models are added.
            this.isStatementChanged = isStatementChanged;
            xBv();
            try
            {
                List<IModel> models = new List<IModel>(50);
                if (statement == null)
                    return;

                // SELECT and INSERT ... SELECT are drawn from jjc(), which for an INSERT is its
                // subquery. Every other type is drawn from the DML statement itself.
                if ((QueryBuilder.CurrentStatementType == DesignStatementType.Select
                  || QueryBuilder.CurrentStatementType == DesignStatementType.Insert))
                {
                    BuildSelectModels(jjc(), models, rebuild);
                }
                else
                {
                    BuildDmlModels(statement, models);
                }

                // Runs after every builder has added its models, so only truly orphaned tables,
                // fields and links are removed.
                RemoveUnusedModels(Diagram.ModelService.RootModel, models);
            }
            finally
            {
                this.isStatementChanged = false;
                eBV();
            }

            // Copied to a local before invoking, so a concurrent ejJ cannot null the field between
            // the check and the call.
            EventHandler handler = statementChanged;
            handler?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Draws the target table, plus the subquery source for INSERT ... SELECT. A DML statement
        /// without a target draws nothing, so RemoveUnusedModels then clears the diagram.
        /// </summary>
        private void BuildDmlModels(StatementBase statement, List<IModel> models)
        {
            var c = statement as DmlStatement;
            if (c != null && c.TargetTable != null)
            {
                AddTableModel(c.TargetTable, models);
                InsertStatement insert = statement as InsertStatement;
                if (insert != null && insert.SubQuery != null)
                    AddTableModel(new SimpleSubquerySourceInfo(insert.SubQuery), models);
            }
        }

        /// <summary>
        /// Tables are added first because AddJoinLinks finds the link endpoints with
        /// FindTableModel.
        /// </summary>
        private void BuildSelectModels(SelectStatement statement, List<IModel> models, bool rebuild)
        {
            LinkedList<JoinLinkModel> links;
            foreach (FromListItem item in statement.FromList)
            {
                AddTableModel(item.TableInfo, models);
            }
            links = new LinkedList<JoinLinkModel>();
            foreach (JoinItem joinItem in statement.JoinList)
            {
                AddJoinLinks(joinItem, links);
            }

            MergeJoinLinks(links, models, rebuild);
        }

        /// <summary>
        /// Reuses existing link models whose endpoints match a new link in either direction, and
        /// updates their join type and endpoints. Stale links not collected here are later deleted
        /// by RemoveUnusedModels. The remaining new links are added to the root.
        /// </summary>
        private void MergeJoinLinks(ICollection<JoinLinkModel> links, IList<IModel> models, bool rebuild)
        {
            List<JoinLinkModel> unmatched = new List<JoinLinkModel>();
            foreach (IModel item in Diagram.ModelService.RootModel.Children)
            {
                bool matched = false;
                JoinLinkModel wexistingLink = item as JoinLinkModel;
                if (wexistingLink != null)
                {
                    foreach (JoinLinkModel wnewJoinLink in links)
                    {
                        if ((wexistingLink.InModel == wnewJoinLink.InModel && wexistingLink.OutModel == wnewJoinLink.OutModel) || (wexistingLink.OutModel == wnewJoinLink.InModel && wexistingLink.InModel == wnewJoinLink.OutModel))
                        {
                            UpdateJoinLink(wexistingLink, wnewJoinLink.JoinType, wnewJoinLink.OutModel, wnewJoinLink.InModel);
                            models.Add(wexistingLink);
                            // Removing from the collection being enumerated is followed at once by
                            // break, so the enumerator is never advanced after the change.
                            links.Remove(wnewJoinLink);
                            matched = true;
                            break;
                        }
                    }

                    if (!matched)
                        unmatched.Add(wexistingLink);
                }
            }

            // After a ReplaceExpression with exactly one unmatched old link and one new one, the
            // old link is retargeted instead of deleted and recreated, so it keeps its diagram
            // identity.
            if (rebuild && links.Count == 1 && unmatched.Count == 1)
            {
                foreach (JoinLinkModel lnewJoinLink in links)
                {
                    JoinLinkModel wlinkModel = unmatched[0];
                    UpdateJoinLink(wlinkModel, lnewJoinLink.JoinType, lnewJoinLink.OutModel, lnewJoinLink.InModel);
                    models.Add(wlinkModel);
                    links.Remove(lnewJoinLink);
                    break;
                }
            }

            foreach (JoinLinkModel litem in links)
            {
                D6b(Diagram.ModelService.RootModel, litem);
                models.Add(litem);
            }
        }

        /// <summary>
        /// Removal goes through the model's operation service rather than a direct child removal.
        /// </summary>
        private void DeleteModel(IModel p)
        {
            DeleteOperation wdo = new DeleteOperation(p);
            Diagram.ModelService.OperationService.Execute(wdo);
        }

        /// <summary>
        /// Walks children in reverse so deletions do not shift unvisited indices. FieldsModel
        /// containers are never deleted themselves but are searched recursively, and deleted
        /// children are not descended into.
        /// </summary>
        private void RemoveUnusedModels(IModel p, IList<IModel> usedModels)
        {
            for (int i = p.Children.Count - 1; i >= 0; i--)
            {
                if (!usedModels.Contains(p.Children[i]) && p.Children[i] as FieldsModel == null)
                    DeleteModel(p.Children[i]);
                else
                    RemoveUnusedModels(p.Children[i], usedModels);
            }
        }

        /// <summary>
        /// Adds a child directly when rebuilding from the control, when the parent is detached (no
        /// parent and not the root), when the parent belongs to a table not yet on the diagram, or
        /// when the child is a field. Otherwise the addition goes through the parent's controller
        /// as an AddChildCommand.
        /// </summary>
        internal void D6b(IModel q, IModel p)
        {
            if (isStatementChanged || (q.Parent == null && q != Diagram.ModelService.RootModel) || (q.Parent as SimpleTableModel != null && q.Parent.Parent == null || p as IFieldModel != null))
            {
                q.AddChild(p);
            }
            else
            {
                Diagram.ControllerService.GetControllerForModel(q).Execute(new AddChildCommand(p, true));
            }
        }

        /// <summary>
        /// The handler may supply a leading special field first. After that each source column gets
        /// a new field model at the next position, so with a leading field and three columns the
        /// positions are 0, 1, 2, 3.
        /// </summary>
        private void AddFieldModels(SimpleTableModel table, ITableSourceInfo witablesourceinfo, IList<IModel> models)
        {
            int columnCount = 0;
            IFieldModel idModel = XjN().VRr(table, witablesourceinfo);
            if (idModel != null)
            {
                models.Add(idModel);
                columnCount++;
            }

            foreach (object column in witablesourceinfo.Columns)
            {
                idModel = XjN().HR4();
                XjN().cRb(column, witablesourceinfo, idModel);
                models.Add(XjN().AyQ(idModel, table, columnCount++));
            }
        }

        /// <summary>
        /// Reuses the table model with the same identifier if one exists. Otherwise it takes
        /// pendingTable once, or creates a new model through the handler and records it in
        /// newTables for layout.
        /// </summary>
        private void AddTableModel(ITableSourceInfo p, IList<IModel> models)
        {
            SimpleTableModel tablemodel = FindTableModel(p.Identifier);
            if (tablemodel == null)
            {
                if (pendingTable != null)
                {
                    tablemodel = pendingTable;
                    pendingTable = null;
                }
                else
                {
                    tablemodel = XjN().cRE();
                    newTables.Add(tablemodel);
                }
            }

            tablemodel.Identifier = p.Identifier;
            // The display text is compared before FillTableModel overwrites it.
            bool isSqlSymbolsChanged = tablemodel.DisplayText != p.DisplayText;
            FillTableModel(tablemodel, p);
            // The field count before this rebuild. A table just added to the diagram counts as
            // having zero fields.
            int wcount = tablemodel.Children[0].Children.Count;
            if (tablemodel.Parent == null)
            {
                D6b(Diagram.ModelService.RootModel, tablemodel);
                wcount = 0;
            }

            AddFieldModels(tablemodel, p, models);
            // A table that had at most 7 fields and gained some is resized to fit. A new table
            // going from 0 to 5 fields is resized, while one going from 10 to 12 is not. In that
            // case only a display-text change triggers AdjustMaxSize.
            if (wcount <= 7 && wcount < tablemodel.Children[0].Children.Count)
            {
                ((SimpleTableController)Diagram.ControllerService.GetControllerForModel(tablemodel)).AdjustSize(false);
            }
            else if (isSqlSymbolsChanged)
            {
                ((SimpleTableController)Diagram.ControllerService.GetControllerForModel(tablemodel)).AdjustMaxSize();
            }

            models.Add(tablemodel);
        }

        /// <summary>
        /// A throwaway model from the current handler supplies the expected model class, so a table
        /// of another statement type's model class with the same identifier is not matched. Returns
        /// the first match or null.
        /// </summary>
        private SimpleTableModel FindTableModel(string c)
        {
            SimpleTableModel idModel = XjN().cRE();
            foreach (SimpleTableModel item in wB5())
            {
                if (item.Identifier == c && item.GetType() == idModel.GetType())
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Clears the link's hint text when the join type changes. Endpoints are reassigned only
        /// when they differ, and through the link's controller as a LinkCommand.
        /// </summary>
        private void UpdateJoinLink(JoinLinkModel w, JoinType joinType, ILinkableModel w2, ILinkableModel xe)
        {
            if (w.JoinType != joinType)
            {
                Devart.Diagram.Controller controller = Diagram.ControllerService.GetControllerForModel(w);
                if (controller != null)
                {
                    controller.Shape.HintText = null;
                }
                w.JoinType = joinType;
            }

            if (w.OutModel != w2 || w.InModel != xe)
            {
                LinkCommand ylink = new LinkCommand(LinkCommandType.Set, w, w2, null, xe, null);
                Diagram.ControllerService.GetControllerForModel(w).Execute(ylink);
            }
        }

        /// <summary>
        /// Tries MetaSelect first and stops on success. If it fails, the generated reference,
        /// wrapped in the aggregate if any, is inserted, and the result stays false even when this
        /// second attempt succeeds. With aggregate SUM on field amount of table t, the text is
        /// "SUM(t.amount)".
        /// </summary>
        private bool AddToSelectList(SelectFieldModel field)
        {
            Devart.SytaTor.QueryBuilder.Action<string> insert;
            bool flag = true;
            if (!string.IsNullOrEmpty(field.MetaSelect))
            {
                insert = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.InsertInSelectList, null, field.MetaSelect, QueryBuilder);
                if (insert.Do(QueryBuilder.XZM()) == 0)
                    return true;
                flag = false;
            }

            string text = GetFieldReference(field);
            if (!string.IsNullOrEmpty(field.Aggregate))
                text = string.Format("{0}({1})", field.Aggregate, text);

            insert = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.InsertInSelectList, null, text, QueryBuilder);
            flag &= insert.Do(QueryBuilder.XZM()) == 0;
            return flag;
        }

        /// <summary>
        /// GROUP BY uses the same table.column reference as the select list.
        /// </summary>
        private bool AddToGroupByList(SelectFieldModel selectFieldModel)
        {
            Devart.SytaTor.QueryBuilder.Action<string> add = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.InsertInGroupByList, null, GetFieldReference(selectFieldModel), QueryBuilder);
            return add.Do(QueryBuilder.XZM()) == 0;
        }

        /// <summary>
        /// ORDER BY references the column object from NBJ, and its parent is the FROM item found by
        /// the field's table alias.
        /// </summary>
        private bool AddToOrderByList(SelectFieldModel selectFieldModel)
        {
            Devart.SytaTor.QueryBuilder.Action<OrderType> order;
            object reference = NBJ(selectFieldModel);
            Expression e = new Expression(null)
            {
                Reference = reference,
                ParentExpression = QueryBuilder.CurrentSelectStatement.FromList.GetByAlias(((SelectTableModel)selectFieldModel.Parent.Parent).Identifier)
            };
            OrderType sortType = selectFieldModel.SortType;
            order = new Devart.SytaTor.QueryBuilder.Action<OrderType>(ActionType.InsertInOrderByList, e, sortType, QueryBuilder);
            return order.Do(QueryBuilder.XZM()) == 0;
        }

        /// <summary>
        /// Builds "table.column" through the NameConverter of the statement from KqJ(), using "*"
        /// for the asterisk field. Each part is validated unquoted before joining.
        /// </summary>
        private string GetFieldReference(SelectFieldModel selectFieldModel)
        {
            SimpleTableModel simpleTableModel = selectFieldModel.Parent.Parent as SimpleTableModel;
            string column = selectFieldModel.IsAsterisk ? "*" : QueryBuilder.KqJ().NameConverter.Validate(selectFieldModel.Name, ValidateOptions.Unquoted, null);

            return QueryBuilder.KqJ().NameConverter.Build(new string[]
            {
              QueryBuilder.KqJ().NameConverter.Validate(simpleTableModel.Identifier, ValidateOptions.Unquoted, null),
              column
            });
        }

        /// <summary>
        /// Resolves one operand of a join condition to a field model and returns that field's join
        /// position from GetJoinIndex. A single-item compound is unwrapped first. A function with
        /// one identifier argument resolves to that identifier. A function with several identifiers
        /// resolves only to the first identifier's table and returns -1. So UPPER(a.name) gives the
        /// field name of a, and CONCAT(a.x, b.y) gives table a. Unresolved operands leave iModel
        /// unchanged and return -1.
        /// </summary>
        private int FindJoinField(IList<JoinItem> joinItems, Expression expression, ref ILinkableModel iModel)
        {
            Argument.VerifyNotNull(expression, "operand");
            if (expression.ExpressionType == ExpressionType.Compound)
            {
                IExpressionCollection compoundExpression = expression as IExpressionCollection;
                FunctionOperation function = expression as FunctionOperation;
                if (compoundExpression != null && compoundExpression.Count == 1)
                {
                    expression = compoundExpression[0] as Expression;
                }
                else
                  if (function != null)
                {
                    IExpressionCollection funcExpression = function.Expression as IExpressionCollection;
                    if (funcExpression != null && funcExpression.Count > 0)
                    {
                        int num = 0;
                        foreach (Expression expr in (System.Collections.IEnumerable)funcExpression)
                        {
                            if (expr.ExpressionType == ExpressionType.Identifier)
                            {
                                // The break comes before the assignment, so expression keeps the
                                // first identifier even when more follow.
                                if (++num > 1)
                                    break;
                                expression = expr;
                            }
                        }

                        if (num > 1)
                        {
                            FromListItem wf = jjc().FindFromListItem(expression);
                            Argument.VerifyNotNull(wf, "from");
                            string wname = wf.GetIdentifier(IdentifierOptions.WithAlias);
                            SelectTableModel wmodel = (SelectTableModel)FindTableModel(wname);
                            iModel = wmodel ?? iModel;
                            return -1;
                        }
                    }
                }
            }

            if (expression.ExpressionType == ExpressionType.Identifier)
            {
                FromListItem sf = jjc().FindFromListItem(expression);
                // Throws when the identifier's table is not in the FROM list.
                Argument.VerifyNotNull(sf, "from");
                string name = sf.GetIdentifier(IdentifierOptions.WithAlias);
                SelectTableModel model = (SelectTableModel)FindTableModel(name);
                if (model == null)
                    return -1;

                foreach (SelectFieldModel field in model.FieldsModel.Children)
                {
                    if (field.Name == expression.GetIdentifier(IdentifierOptions.WithoutAlias))
                    {
                        iModel = field;
                        return GetJoinIndex(sf, joinItems);
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Endpoints default to the two tables. Only binary conditions are narrowed to fields by
        /// nBQ, so a null condition (a single-link join) stays table-to-table.
        /// </summary>
        private void AddJoinLink(Expression matchingCondition, SelectTableModel leftModel, SelectTableModel rightModel, JoinItem joinItem, ICollection<JoinLinkModel> links)
        {
            ILinkableModel leftTable = leftModel;
            ILinkableModel rightTable = rightModel;
            MultiOperation mo = matchingCondition as MultiOperation;
            if (mo != null && mo.Count == 2)
            {
                nBQ(joinItem, mo, ref leftTable, ref rightTable);
            }

            JoinLinkModel wjjoinlink = new JoinLinkModel(leftTable, rightTable, this);
            UpdateJoinLink(wjjoinlink, joinItem.JoinType, leftTable, rightTable);
            links.Add(wjjoinlink);
        }

        /// <summary>
        /// A single-link join gives one link. Any other join gives one link per condition.
        /// </summary>
        private void AddJoinLinks(JoinItem item, ICollection<JoinLinkModel> wjoinlinks)
        {
            SelectTableModel left = (SelectTableModel)FindTableModel((item.LeftJoinItem.GetIdentifier(IdentifierOptions.WithAlias)));
            SelectTableModel right = (SelectTableModel)FindTableModel((item.RightJoinItem.GetIdentifier(IdentifierOptions.WithAlias)));
            if (MBf(item))
            {
                AddJoinLink(null, left, right, item, wjoinlinks);
                return;
            }

            foreach (Expression condition in item.Conditions)
            {
                AddJoinLink(condition, left, right, item, wjoinlinks);
            }
        }

        /// <summary>
        /// Null is not complex. NOT applied to a condition group is complex, and so is a group of
        /// two or more operands whose first operator is not And. And-groups are checked
        /// recursively. So "a=b AND c=d" is simple, while "a=b AND (c=d OR e=f)" is complex.
        /// </summary>
        private bool HasComplexCondition(Expression w)
        {
            if (w == null)
                return false;
            UnaryOperation uo = w as UnaryOperation;
            if (uo != null && StatementManipulations.IsConditionGroup(uo.Operand))
                return true;

            if (StatementManipulations.IsConditionGroup(w))
            {
                MultiOperation wequal = w as MultiOperation;
                if (wequal.Operators[0] != "And" && wequal.Count > 1)
                    return true;

                foreach (Expression expression in wequal)
                {
                    if (HasComplexCondition(expression))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the third part of the moniker, or null when the control has no statement from
        /// KqJ().
        /// </summary>
        private string GetConnectionName(string name)
        {
            if (QueryBuilder.KqJ() == null)
                return null;

            return DocumentUtils.SplitMoniker(name)[2];
        }

        /// <summary>
        /// Tables whose identifier is no longer a FROM alias, for example after renaming the alias,
        /// take the new alias as hint and the item's display text. If the item has a reference, the
        /// hint is prefixed, as in "orders as o".
        /// </summary>
        private void UpdateTableHints(FromListItem fromListItem, string tableName)
        {
            foreach (SelectTableModel table in wB5())
            {
                if (jjc().FromList.GetByAlias(table.Identifier) == null)
                {
                    table.Hint = tableName;
                    table.DisplayText = fromListItem.TableInfo.DisplayText;
                    if (fromListItem.Reference != null)
                        table.Hint = fromListItem.GetIdentifier(IdentifierOptions.WithoutAlias) + " as " + table.Hint;
                }
            }
        }

        /// <summary>
        /// Brackets the rebuild with the update counter, suspended drawing and batched selection,
        /// and releases them in reverse order in finally. An Identification action refreshes hints
        /// first. A ReplaceExpression action lets MergeJoinLinks retarget a single stale link.
        /// </summary>
        private void OnStatementChanged(object sender, StatementChangedEventArgs e)
        {
            xBv();
            Diagram.ViewService.DrawService.BeginUpdate();
            KBt();
            try
            {
                bool flag = false;
                Devart.SytaTor.QueryBuilder.Action<string> insertAction = e.Action as Devart.SytaTor.QueryBuilder.Action<string>;
                if (insertAction != null && insertAction.ActionType == ActionType.Identification)
                    UpdateTableHints(insertAction.Target as FromListItem, insertAction.Value);

                Devart.SytaTor.QueryBuilder.Action<Expression> replaceAction = e.Action as Devart.SytaTor.QueryBuilder.Action<Expression>;
                if (replaceAction != null && replaceAction.ActionType == ActionType.ReplaceExpression)
                    flag = true;

                // Cleared before the rebuild so that RBD lays out only tables created by this
                // change.
                newTables.Clear();
                RebuildModels(rjm(), sender is QueryBuilderControl, flag);
                RBD();
            }
            finally
            {
                CBC();
                eBV();
                Diagram.ViewService.DrawService.EndUpdate();
            }
        }

        /// <summary>
        /// The same test as rjL: true unless every selected item is a join link.
        /// </summary>
        internal bool mjO()
        {
            return !(Dja() == Ci3.JoinSelected);
        }

        /// <summary>
        /// Follows the diagram's copy action. Ujv reuses this check for Cut.
        /// </summary>
        internal bool YjR()
        {
            return ((Devart.Diagram.Action) Diagram.ControllerService.InteractionService.ActionService.GetAction<Devart.Diagram.CopyAction>()).Enabled;
        }

        internal bool rjL()
        {
            return !(Dja() == Ci3.JoinSelected);
        }

        internal bool Lj1()
        {
            return ((Devart.Diagram.Action) Diagram.ControllerService.InteractionService.ActionService.GetAction<Devart.Diagram.DeleteAction>()).Enabled;
        }

        /// <summary>
        /// Diagram paste wins. Otherwise the clipboard must hold database objects that oBK accepts.
        /// </summary>
        internal bool Djt()
        {
            if (((Devart.Diagram.Action) Diagram.ControllerService.InteractionService.ActionService.GetAction<Devart.Diagram.PasteAction>()).Enabled)
                return true;

            IDataObject clipboardData = ClipboardUtils.GetDataFromClipboard();
            return clipboardData != null && oBK(clipboardData);
        }

        internal bool Ujv()
        {
            return YjR();
        }

        /// <summary>
        /// Whether the selection can be wrapped into a subquery. Only a non-empty SELECT qualifies,
        /// and not one whose FROM list is empty and whose only select item is a Matching
        /// expression. A single selected item must be a table. Otherwise, for a top-level or
        /// FROM-nested select, either nothing is selected or all tables are. With 3 tables, 0
        /// selected gives true and 2 gives false. 3 tables plus a link selected gives true, since
        /// only tables are counted there.
        /// </summary>
        internal bool tjh()
        {
            if (rjm() == null || QueryBuilder.StatementType != DesignStatementType.Select)
                return false;
            if (jjc() == null || jjc().IsEmpty)
                return false;
            if (jjc().FromList.Count == 0 && jjc().SelectList.Count == 1 && jjc().SelectList[0].ExpressionType == ExpressionType.Matching)
                return false;

            bool res = false;
            int num = Diagram.ControllerService.SelectionService.SelectionCount;
            List<SimpleTableModel> t = wB5();
            if (num == 1)
            {
                res = Diagram.ControllerService.SelectionService.ModelSelections[0] is SimpleTableModel;
            }
            else
              if ((jjc().ParentExpression == null) ||
                (jjc().ParentExpression is FromListItem))
            {
                if (num < t.Count)
                {
                    res = (num == 0);
                }
                else
                {
                    int modelSelections = 0;
                    Devart.Diagram.IModel[] selectedModels = Diagram.ControllerService.SelectionService.ModelSelections;
                    if (selectedModels != null)
                    {
                        foreach (IModel model in selectedModels)
                        {
                            if (model is SimpleTableModel)
                                modelSelections++;
                        }
                    }
                    res = (modelSelections == t.Count);
                }
            }

            return res;
        }

        /// <summary>
        /// Only a non-empty, top-level SELECT whose type may change can be wrapped into an INSERT.
        /// </summary>
        internal bool pjK()
        {
            if (rjm() == null || QueryBuilder.StatementType != DesignStatementType.Select || !QueryBuilder.IsChangeStatementTypeAllowed)
                return false;
            if (jjc() == null || jjc().IsEmpty)
                return false;
            return rjm().ParentExpression == null;
        }

        /// <summary>
        /// Classifies the selection against the first item's exact type. Any difference involving
        /// SelectFieldModel is Mixed, and any other difference is Illegal, so a SimpleTableModel
        /// together with a SelectTableModel counts as Illegal. A uniform selection of tables, links
        /// or fields gives TableSelected, JoinSelected or OneSelected; OneSelected is returned even
        /// for several fields.
        /// </summary>
        internal Ci3 Dja()
        {
            Devart.Diagram.IModel[] standPlace = Diagram.ControllerService.SelectionService.ModelSelections;
            if (standPlace == null || standPlace.Length == 0)
                return Ci3.NoSelection;

            Type firstType = standPlace[0].GetType();
            foreach (var triangle in standPlace)
            {
                if (triangle.GetType() != firstType)
                {
                    if (triangle.GetType() ==
                      typeof(SelectFieldModel) ||
                      firstType == typeof(SelectFieldModel))
                        return Ci3.MixedSelection;
                    return Ci3.IllegalSelection;
                }
            }

            if (typeof(SimpleTableModel).IsAssignableFrom(firstType))
                return Ci3.TableSelected;

            if (firstType == typeof(JoinLinkModel))
                return Ci3.JoinSelected;

            if (firstType == typeof(SelectFieldModel))
                return Ci3.OneSelected;

            return Ci3.IllegalSelection;
        }

        internal bool NjI()
        {
            Devart.Diagram.IModel[] standPlace = Diagram.ControllerService.SelectionService.ModelSelections;
            return standPlace != null && standPlace.Length > 1;
        }

        internal void Copy()
        {
            Devart.Diagram.Action action =
              Diagram.ControllerService.InteractionService.ActionService.GetAction(
                typeof(Devart.Diagram.CopyAction));
            action.Execute();
        }

        /// <summary>
        /// Uses the diagram's own paste when it is enabled; a given location is converted from
        /// screen to world coordinates. Otherwise it falls back to object monikers on the
        /// clipboard. A single moniker with a location gets a pendingTable placed there before it
        /// is added.
        /// </summary>
        internal void Paste(Point? location)
        {
            Devart.Diagram.Action action =
              Diagram.ControllerService.InteractionService.ActionService.GetAction(
                typeof(Devart.Diagram.PasteAction));
            if (action.Enabled)
            {
                if (location.HasValue)
                {
                    ((Devart.Diagram.PasteAction)action).Execute(
                      Diagram.ViewService.ViewUtils.ScreenToWorldPoint(location.Value));
                }
                else
                {
                    ((Devart.Diagram.Action)action).Execute();
                }
            }
            else
            {
                IList<string> monikers = null;
                string moniker = null;
                IDataObject iData = ClipboardUtils.GetDataFromClipboard();
                if (iData != null)
                {
                    if (iData.GetDataPresent("CF_DATA_OBJECT_IDS"))
                        monikers = iData.GetData("CF_DATA_OBJECT_IDS") as IList<string>;
                    else
                      if (iData.GetDataPresent("CF_DATA_OBJECT_ID"))
                        moniker = iData.GetData("CF_DATA_OBJECT_ID") as string;
                }

                if (monikers != null)
                {
                    w6q(monikers);
                }
                else
                  if (!string.IsNullOrEmpty(moniker))
                {
                    if (location.HasValue)
                    {
                        pendingTable = XjN().cRE();
                        pendingTable.Location = Diagram.ViewService.ViewUtils.ScreenToWorldPoint(location.Value);
                    }

                    z6Z(moniker);
                }
            }
        }

        /// <summary>
        /// Refuses when QueryBuilder.Iqh rejects the resulting FROM count. Objects are described in
        /// one pass, then added one by one. The first failure stops the loop, and objects already
        /// added stay. EndWait runs in finally even if describing throws.
        /// </summary>
        internal bool w6q(IList<string> p)
        {
            if (jjc() != null && !QueryBuilder.Iqh(jjc().FromList.Count + p.Count))
            {
                return false;
            }

            QueryBuilder.BeginWait();
            try
            {
                IList<IDbObject> dbObjects = DescribeObjects(p.ToArray());
                for (int n = 0; n < dbObjects.Count; n++)
                {
                    if (!AddDbObject(dbObjects[n], p[n]))
                    {
                        return false;
                    }
                }
            }
            finally
            {
                QueryBuilder.EndWait();
            }

            return true;
        }

        internal bool z6Z(string name)
        {
            return w6q(new string[1] { name });
        }

        /// <summary>
        /// Checks suitability, switches the empty builder to the moniker's connection and database,
        /// then runs the optional INSERT target action and the table insert as one batch. A
        /// cancelled destination dialog returns false.
        /// </summary>
        private bool AddDbObject(IDbObject dbObject, string moniker)
        {
            StatementSupport statementSupport = QueryBuilder.CurrentStatement?.Analyzer.StatementSupport;
            if (statementSupport != null && !statementSupport.IsObjectSuitable(dbObject, QueryBuilder.CurrentStatementType))
            {
                return false;
            }

            // Moniker parts are used as [0] object name, [1] object type and [2] connection name.
            string[] parts = DocumentUtils.SplitMoniker(moniker);
            SwitchConnection(parts[2], parts[1], parts[0]);

            List<ISelectStatementUndoUnit> actions = new List<ISelectStatementUndoUnit>(2);

            AddInsertTarget(actions);

            ISelectStatementUndoUnit addTable = new Devart.SytaTor.QueryBuilder.Action<IDbObject>(ActionType.Insert, null, dbObject, QueryBuilder);
            actions.Add(addTable);
            try
            {
                QueryBuilder.ExecuteActions(actions);
            }
            catch (OperationCanceledException)
            {
                return false;
            }

            return true;
        }

        internal void Cut()
        {
            Devart.Diagram.Action action =
              Diagram.ControllerService.InteractionService.ActionService.GetAction(
                typeof(Devart.Diagram.CutAction));
            ((Devart.Diagram.CutAction)action).Execute();
        }

        /// <summary>
        /// The connection is chosen by the first moniker's connection name, falling back to the
        /// builder's. Objects are created in input order, so w6q pairs dbObjects[n] with p[n]. They
        /// are then described per database and per object type. Objects already on the diagram are
        /// returned but not described.
        /// </summary>
        private IList<IDbObject> DescribeObjects(params string[] dbObjectMonikers)
        {
            if (dbObjectMonikers.Length == 0)
            {
                return Array.Empty<IDbObject>();
            }

            var connection = ServiceManager
              .GetService<IDataConnectionService>()
              .GetConnections()
              .Where(c => c.Name == DocumentUtils.SplitMoniker(dbObjectMonikers[0])[2])
              .FirstOrDefault();
            IDataConnectionSupport wsupport = connection?.ConnectionSupport ?? QueryBuilder.ConnectionSupport;

            IIocContainer container = ServiceManager.GetContainer(wsupport.Provider);
            IDbObjectManager manager = container.Resolve<IDbObjectCache>().GetManager(wsupport);
            IDbObjectDescriber describer = container.Resolve<IDbObjectDescriberFactory>().Create();
            describer.ForceRefresh = true;
            describer.ExternalCommand = wsupport.CreateCommand(string.Empty);

            IList<IDbObject> dbObjects = new List<IDbObject>(dbObjectMonikers.Length);

            for (int i = 0; i < dbObjectMonikers.Length; i++)
            {
                string[] parts = DocumentUtils.SplitMoniker(dbObjectMonikers[i]);
                IDbObject dbObject = manager.CreateObjectByType(parts[1], true, false, true, parts[0]);
                // Overwritten on each pass, so it ends holding the owner of the last object.
                describer.DatabaseName = dbObject.Owner;
                dbObjects.Add(dbObject);
            }

            if (wsupport == null)
            {
                wsupport = QueryBuilder.ConnectionSupport;
            }

            describer.ConnectionSupport = wsupport;

            foreach (var group in dbObjects.GroupBy(o => DbObjectUtils.GetDatabaseName(o)))
            {
                // A connection is locked per database group and released in finally, and the
                // command's connection is cleared, so no lock outlives its group.
                try
                {
                    ((System.Data.IDbCommand)describer.ExternalCommand).Connection =
                      wsupport.LockConnection(
                        container.Resolve<LockConnectionContext>(container)
                          .SetDatabase(group.Key)
                          .AddLockers(
                            "ReadUncommitedConnectionLocker",
                            "MetadataConnectionLocker"));
                    foreach (var typeGroup in group.GroupBy(o => o.ObjectType))
                    {
                        DescribeGroup(describer,
                          typeGroup.Where(IsNotOnDiagram).ToArray(),
                          QueryBuilder.KqJ().Analyzer.StatementSupport.GetGroupsToDescribe(typeGroup.Key),
                          typeGroup.Key);
                    }
                }
                finally
                {
                    wsupport.UnlockConnection((IDbConnectionExtension)((System.Data.IDbCommand)describer.ExternalCommand).Connection);
                    ((System.Data.IDbCommand)describer.ExternalCommand).Connection = null;
                }
            }

            return dbObjects;
        }

        /// <summary>
        /// A table whose Source equals the object's full name counts as already on the diagram. A
        /// null object is treated as present and skipped.
        /// </summary>
        private bool IsNotOnDiagram(IDbObject dbObject)
        {
            if (dbObject == null)
                return false;

            foreach (Devart.Diagram.IModel child in Diagram.ModelService.RootModel.Children)
            {
                SimpleTableModel wsimpletablemodel = child as SimpleTableModel;
                if ((wsimpletablemodel != null) && ((wsimpletablemodel.Source == dbObject.FullName)))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// For an empty INSERT the destination table is chosen in a dialog before anything is
        /// added. Cancelling throws OperationCanceledException, which AddDbObject turns into false.
        /// The SetInsertInto action goes first in the list, so it runs before the table insert.
        /// </summary>
        private void AddInsertTarget(List<ISelectStatementUndoUnit> actions)
        {
            if (QueryBuilder.IsEmpty && QueryBuilder.StatementType == DesignStatementType.Insert)
            {
                using (DestinationTableForm destinationTableForm = new DestinationTableForm(Devart.SytaTor.QueryBuilderSR.ChooseTable, QueryBuilder.ConnectionSupport.Provider))
                {
                    destinationTableForm.BeginInit();
                    destinationTableForm.ConnectionSupport = QueryBuilder.ConnectionSupport;
                    if (!string.IsNullOrEmpty(QueryBuilder.KqJ().Analyzer.ScriptState.Database))
                        destinationTableForm.Database = QueryBuilder.KqJ().Analyzer.ScriptState.Database;
                    destinationTableForm.EndInit();
                    if (destinationTableForm.ShowDialog() != DialogResult.OK)
                        throw new OperationCanceledException();

                    IDbTable wselectedTable = (IDbTable)destinationTableForm.SelectedObject;
                    if (wselectedTable != null)
                        actions.Add(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.SetInsertInto, rjm(), wselectedTable.FullName, QueryBuilder));
                }
            }
        }

        /// <summary>
        /// Cancels every group not listed in groupToDescribe. A null list cancels nothing, because
        /// null == false is false. The handler is detached in finally, so handlers do not pile up
        /// on the describer.
        /// </summary>
        private static void DescribeGroup(IDbObjectDescriber describer, IDbObject[] dbObjects, List<string> groupToDescribe, string groupName)
        {
            EventHandler<GroupDescribingEventArgs> groupDescribingHandler =
              (sender, e) => e.Cancel = groupToDescribe?.Contains(e.GroupName) == false;

            describer.Criteria = dbObjects;
            describer.GroupDescribing += groupDescribingHandler;
            describer.GroupName = groupName;
            try
            {
                describer.Invoke();
            }
            finally
            {
                describer.GroupDescribing -= groupDescribingHandler;
            }
        }

        /// <summary>
        /// Acts only on an empty builder. It switches the document to the named connection when the
        /// login differs. Then, if the document's database selector command is enabled and visible,
        /// it selects the owner of the object built from the moniker's type and name.
        /// </summary>
        private void SwitchConnection(string connectionName, string objectType, string objectName)
        {
            if (QueryBuilder.IsEmpty)
            {
                IConnectable connectable = QueryBuilder.Document as IConnectable;
                if (connectable != null)
                {
                    IDataConnectionSupport wsupp = ServiceManager.GetService<IDataConnectionService>().GetConnections().Where(c => c.Name == connectionName).FirstOrDefault()?.ConnectionSupport;
                    if (wsupp != null && !QueryBuilder.ConnectionSupport.LoginEquivalentTo(wsupp.DataConnectionModel))
                    {
                        connectable.ConnectionSupport = wsupp;
                    }

                    IListCommand changeConnectionCommand = (IListCommand)ServiceManager.Commands.FindCommand("DatabaseSelector_V2", "Document");
                    if (changeConnectionCommand != null)
                    {
                        ICommandTarget commandTarget = QueryBuilder.Document as ICommandTarget;
                        commandTarget.UpdateCommand((ICommand)changeConnectionCommand, null);
                        if (changeConnectionCommand.Enabled && changeConnectionCommand.Visible)
                        {
                            IDbObject databaseDbObject = ServiceManager.GetContainer(QueryBuilder.ConnectionSupport.Provider).Resolve<IDbObjectCache>().GetManager(QueryBuilder.ConnectionSupport).CreateObjectByType(objectType, true, false, false, objectName);
                            if (databaseDbObject != null)
                            {
                                changeConnectionCommand.SelectedItem = databaseDbObject.Owner;
                                commandTarget.InvokeCommand((ICommand)changeConnectionCommand, databaseDbObject.Owner);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks up from the primary selection (or the root) to the first selectable controller.
        /// The popup context is then either the root model and click position, or each selected
        /// model mapped through NBJ, with the model itself kept where NBJ returns null.
        /// </summary>
        private void OnDiagramPopup(object sender, DiagramPopupMenuEventArgs e)
        {
            Devart.Diagram.ControllerService cs = Diagram.ControllerService;
            Point screen = host.PointToScreen(e.Position);
            Devart.Diagram.Controller controller = cs.SelectionService.PrimarySelection ??
              cs.RootController;
            while (!controller.CanSelect() && controller.Parent != null)
                controller = controller.Parent;

            Devart.Diagram.IModel[] modelSelections = cs.SelectionService.ModelSelections;
            object[] ct;
            if (controller == cs.RootController || modelSelections == null)
            {
                ct = new object[2]
                  {
              Diagram.ModelService.RootModel,
              e.Position
                  };
            }
            else
            {
                ct = new object[modelSelections.Length];
                for (int i = 0; i < modelSelections.Length; i++)
                {
                    ct[i] = NBJ(modelSelections[i]);
                    if (ct[i] == null)
                        ct[i] = modelSelections[i];
                }
            }

            ServiceManager.CommandBars.ShowPopup(screen, ct, this);
        }

        /// <summary>
        /// Names the table on the affected side when exactly one join link is selected: vGM for
        /// LeftJoin, RightTable for RightJoin. A second link resets it to the bracketed
        /// placeholder. Text and tooltip are set to the same string.
        /// </summary>
        private void UpdateJoinCommandText(ICommand p)
        {
            Devart.Diagram.IModel[] modelSelections = Diagram.ControllerService.SelectionService.ModelSelections;
            SelectTableModel table = null;
            if (modelSelections != null && modelSelections.Length != 0)
            {
                for (int i = 0; i < modelSelections.Length; i++)
                {
                    if (modelSelections[i] is JoinLinkModel joinLink)
                    {
                        if (table != null)
                        {
                            table = null;
                            break;
                        }
                        if (p.Name == "LeftJoin")
                        {
                            table = joinLink.vGM();
                            continue;
                        }
                        if (p.Name == "RightJoin")
                        {
                            table = joinLink.RightTable;
                        }
                    }
                }
            }
            string tableName = (table != null) ? table.Identifier : (p.Name == "LeftJoin" ? Devart.SytaTor.QueryBuilderSR.TableInBracketsLeft : Devart.SytaTor.QueryBuilderSR.TableInBracketsRight);
            p.Text = p.ToolTip = table != null ? QueryBuilderUtils.GetJoinCmdText(tableName) : QueryBuilderUtils.GetJoinCmdText(tableName);
        }

        /// <summary>
        /// Host commands are answered by host, and the join commands' text is refreshed afterwards
        /// so the host cannot overwrite it.
        /// </summary>
        public override Devart.Shell.CommandStatus UpdateCommand(ICommand p, object data)
        {
            if (hostCommands.Contains(p.Name))
            {
                CommandStatus com = host.UpdateCommand(p, data);
                if (p.Name == "LeftJoin" || p.Name == "RightJoin")
                    UpdateJoinCommandText(p);

                return com;
            }

            if (p.Name.StartsWith("DesignType", StringComparison.Ordinal))
                return QueryBuilder.UpdateCommand(p, data);

            return base.UpdateCommand(p, data);
        }

        public override Devart.Shell.CommandStatus InvokeCommand(ICommand p, object data)
        {
            if (hostCommands.Contains(p.Name))
                return host.InvokeCommand(p, data);

            if (p.Name.StartsWith("DesignType", StringComparison.Ordinal))
                return QueryBuilder.InvokeCommand(p, data);

            return base.InvokeCommand(p, data);
        }

        /// <summary>
        /// A database object counts when its type is in QueryBuilder.hq5(); any other value counts
        /// only if it is a SelectStatement.
        /// </summary>
        private bool IsAliasableObject(object model)
        {
            IDbObject dbObject = model as IDbObject;
            if (dbObject == null)
            {
                return model is SelectStatement;
            }

            return Array.FindIndex(QueryBuilder.hq5(), objectType => objectType == dbObject.ObjectType) >= 0;
        }

        /// <summary>
        /// A context that is not a list is wrapped in one. Every model except Points is folded into
        /// isEnabled. Most commands use &amp;=, so all models must qualify. BringToFront,
        /// SendToBack, LayoutDiagram, ShowProperties and SyncDocOutline assign, so the last model
        /// decides. For SyncDocOutline, the popup context [root, position] gives true.
        /// </summary>
        protected override bool IsCommandInfoValid(CommandInfo commandInfo, object dataContext, ICommand iCommand)
        {
            if (iCommand != null)
            {
                return true;
            }

            var list = dataContext as System.Collections.IList;
            if (list == null)
            {
                list = new object[] { dataContext };
            }

            bool isEnabled = true;
            int statementCount = 0;
            // Statements and subquery tables are counted first, so the subquery commands can
            // refuse a context holding more than one.
            foreach (object model in list)
            {
                if (model is SelectStatement || model is SimpleTableModel && (model as SimpleTableModel).TableType == TableSourceType.Subquery)
                    statementCount += 1;
            }

            foreach (object model in list)
            {
                if (model is Point)
                    continue;

                var modelIsSelect = model is SelectStatement;
                var modelCanHaveAlias = IsAliasableObject(model);
                var type = model is IDbColumn || model is SelectListItem;
                IFieldModel wfieldmodel = model as IFieldModel;
                var simpleTable = model as SimpleTableModel;
                switch (commandInfo.Command.Name)
                {
                    case "BringToFront":
                    case "SendToBack":
                        isEnabled = modelCanHaveAlias || simpleTable != null;
                        break;
                    case "SelectAllColumns":
                    case "UnselectAllColumns":
                        isEnabled &= modelCanHaveAlias || simpleTable != null;
                        break;
                    case "WrapToSubQuery":
                        isEnabled &= tjh();
                        break;
                    case "EditSubQuery":
                        if (isEnabled)
                        {
                            if (statementCount > 1)
                            {
                                isEnabled = false;
                                // Inside the switch, continue moves on to the next model of the
                                // foreach.
                                continue;
                            }

                            if (modelIsSelect ||
                              simpleTable != null && simpleTable.TableType == TableSourceType.Subquery)
                            {
                                continue;
                            }

                            isEnabled = false;
                        }
                        break;
                    case "ExecuteSubQuery":
                        if (QueryBuilder.CurrentStatementType == DesignStatementType.Insert)
                        {
                            isEnabled &= !(model is IDbObject);
                        }

                        if (isEnabled)
                        {
                            if (statementCount > 1)
                            {
                                isEnabled = false;
                                continue;
                            }

                            if (modelIsSelect ||
                              simpleTable != null && simpleTable.TableType == TableSourceType.Subquery)
                            {
                                continue;
                            }

                            isEnabled = false;
                        }
                        break;
                    case "WrapToInsert":
                        isEnabled &= pjK();
                        break;
                    case "SortAsc":
                    case "SortDesc":
                        isEnabled &= type;
                        break;
                    case "AddToOutput":
                        isEnabled &= (type || wfieldmodel != null);
                        break;
                    case "LeftJoin":
                    case "RightJoin":
                        isEnabled &= (model is JoinLinkModel);
                        break;
                    case "ShowTabbedEditor":
                    case "ExecuteCurrent":
                    case "CreateSubquery":
                    case "Execute":
                    case "GroupBy":
                        isEnabled &= (model is RootModel);
                        break;
                    case "LayoutDiagram":
                        isEnabled = !type && !(model is JoinLinkModel) && (wfieldmodel == null || (wfieldmodel.Name != Devart.SytaTor.DbStringsRes.AllColumns));
                        break;
                    case "ShowProperties":
                        isEnabled = wfieldmodel == null || wfieldmodel.Name != Devart.SytaTor.DbStringsRes.AllColumns || list.Count == 1;
                        break;
                    case "SyncDocOutline":
                        isEnabled = list.Count == 1 || (list.Count == 2 && list[0] is RootModel && list[1] is Point);
                        break;
                }
            }

            return isEnabled;
        }

        /// <summary>
        /// The subquery commands are routed to host only when the subqueries feature is on. The
        /// DesignType menu is registered only when the language service supports DML expressions.
        /// </summary>
        protected override void Initialize(string mainGroup, string secondaryGroup)
        {
            base.Initialize(mainGroup, secondaryGroup);
            hostCommands = new List<string>(new[] {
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
              "ShowOptions"
            });
            if (ServiceManager.Features.IsAvailable("QueryBuilderSubQueries"))
            {
                hostCommands.AddRange(new[] {
                  "CreateSubquery",
                  "EditSubQuery",
                  "ExecuteSubQuery",
                  "WrapToSubQuery",
                  "WrapToInsert"
                });
            }

            RegisterCommandInfo("ShowProperties", "Standard", 5020, Devart.Shell.CommandBarControlType.Button);
            RegisterCommandInfo("ExportToImage", "Diagram", 5015, Devart.Shell.CommandBarControlType.Button);
            RegisterCommandInfo("LayoutDiagram", "Diagram", 220, Devart.Shell.CommandBarControlType.Button);
            RegisterCommandInfo("RemoveFromDiagram", "Diagram", 5010, Devart.Shell.CommandBarControlType.Button);
            RegisterCommandInfo("ShowOptions", "QueryBuilder", 5110, Devart.Shell.CommandBarControlType.Button);
            if (ServiceManager.Features.IsAvailable("DocumentOutline"))
                RegisterCommandInfo("SyncDocOutline", "SytaTor", 5019, Devart.Shell.CommandBarControlType.Button);
            RegisterCommandInfo("SelectAllColumns", "QueryBuilder", 410, Devart.Shell.CommandBarControlType.Button);
            RegisterCommandInfo("UnselectAllColumns", "QueryBuilder", 420, Devart.Shell.CommandBarControlType.Button);
            RegisterCommandInfo("BringToFront", "Diagram", 200, Devart.Shell.CommandBarControlType.Button);
            RegisterCommandInfo("SendToBack", "Diagram", 210, Devart.Shell.CommandBarControlType.Button);
            RegisterCommandInfo("AlignToGrid", "Diagram", 310, Devart.Shell.CommandBarControlType.Button);
            if (QueryBuilder.eqF() != null && ((LanguageServiceBase)QueryBuilder.eqF()).SupportsDmlExpressions)
            {
                RegisterCommandInfo("DesignType", "QueryBuilder", 105, Devart.Shell.CommandBarControlType.Menu);
                RegisterCommandInfo("DesignTypeSelect", "QueryBuilder", "DesignType", "QueryBuilder", 10, Devart.Shell.CommandBarControlType.Button);
                RegisterCommandInfo("DesignTypeInsertResults", "QueryBuilder", "DesignType", "QueryBuilder", 20, Devart.Shell.CommandBarControlType.Button);
                RegisterCommandInfo("DesignTypeInsertValues", "QueryBuilder", "DesignType", "QueryBuilder", 30, Devart.Shell.CommandBarControlType.Button);
                RegisterCommandInfo("DesignTypeUpdate", "QueryBuilder", "DesignType", "QueryBuilder", 40, Devart.Shell.CommandBarControlType.Button);
                RegisterCommandInfo("DesignTypeDelete", "QueryBuilder", "DesignType", "QueryBuilder", 50, Devart.Shell.CommandBarControlType.Button);
            }

            if (ServiceManager.Features.IsAvailable("QueryBuilderSubQueries"))
            {
                RegisterCommandInfo("EditSubQuery", "QueryBuilder", 110, Devart.Shell.CommandBarControlType.Button);
                RegisterCommandInfo("ExecuteSubQuery", "QueryBuilder", 115, Devart.Shell.CommandBarControlType.Button);
                RegisterCommandInfo("CreateSubquery", "QueryBuilder", 140, Devart.Shell.CommandBarControlType.Button);
                RegisterCommandInfo("WrapToSubQuery", "QueryBuilder", 430, Devart.Shell.CommandBarControlType.Button);
                if (QueryBuilder.eqF() != null && ((LanguageServiceBase)QueryBuilder.eqF()).SupportsDmlExpressions)
                {
                    RegisterCommandInfo("WrapToInsert", "QueryBuilder", 440, Devart.Shell.CommandBarControlType.Button);
                }
            }

            RegisterCommandInfo("SortAsc", "QueryBuilder", 110, Devart.Shell.CommandBarControlType.Button);
            RegisterCommandInfo("SortDesc", "QueryBuilder", 120, Devart.Shell.CommandBarControlType.Button);
            RegisterCommandInfo("AddToOutput", "QueryBuilder", 130, Devart.Shell.CommandBarControlType.Button);
            RegisterCommandInfo("RemoveFilter", "QueryBuilder", 140, Devart.Shell.CommandBarControlType.Button);
            RegisterCommandInfo("LeftJoin", "QueryBuilder", 310, Devart.Shell.CommandBarControlType.Button);
            RegisterCommandInfo("RightJoin", "QueryBuilder", 320, Devart.Shell.CommandBarControlType.Button);
            RegisterCommandInfo("Execute", "Document", 110, Devart.Shell.CommandBarControlType.Button);
            RegisterCommandInfo("ExecuteCurrent", "Document", 110, Devart.Shell.CommandBarControlType.Button);
            RegisterCommandInfo("GroupBy", "QueryBuilder", 120, Devart.Shell.CommandBarControlType.Button);
            RegisterCommandInfo("ShowTabbedEditor", "QueryBuilder", 130, Devart.Shell.CommandBarControlType.Button);
            RegisterCommandInfo("Cut", "Standard", 4960, Devart.Shell.CommandBarControlType.Button);
            RegisterCommandInfo("Copy", "Standard", 4970, Devart.Shell.CommandBarControlType.Button);
            RegisterCommandInfo("Paste", "Standard", 4980, Devart.Shell.CommandBarControlType.Button);
        }

        /// <summary>
        /// Walks up from the focused controller to the first one that has a model. Returns null
        /// when nothing is focused.
        /// </summary>
        internal IModel i6g()
        {
            Devart.Diagram.Controller controller = Diagram.ControllerService.SelectionService.FocusedController;
            while (controller != null && controller.Model == null)
                controller = controller.Parent;
            return controller != null ? controller.Model : null;
        }

        /// <summary>
        /// Most handlers are registered on host. Rename, Cut, Copy and Paste are registered on this
        /// provider, and UpdateRename hides Rename.
        /// </summary>
        private void InitializeCommandHandlers()
        {
            new DiagramCommandHandlers(Diagram, host, this);
            ICommandHandlerRegistrator commandRegistrator = host;
            RegisterCommandHandlers("Rename", "Standard", null, UpdateRename);
            commandRegistrator.RegisterCommandHandlers("SelectAll", "Standard", InvokeSelectAll, UpdateSelectAll);
            commandRegistrator.RegisterCommandHandlers("SortAsc", "QueryBuilder", InvokeSortAsc, UpdateSort);
            commandRegistrator.RegisterCommandHandlers("SortDesc", "QueryBuilder", InvokeSortDesc, UpdateSort);
            commandRegistrator.RegisterCommandHandlers("AddToOutput", "QueryBuilder", InvokeAddToOutput, UpdateAddToOutput);
            commandRegistrator.RegisterCommandHandlers("LeftJoin", "QueryBuilder", InvokeLeftJoin, UpdateLeftJoin);
            commandRegistrator.RegisterCommandHandlers("RightJoin", "QueryBuilder", InvokeRightJoin, UpdateRightJoin);
            commandRegistrator.RegisterCommandHandlers("SelectAllColumns", "QueryBuilder", InvokeSelectAllColumns, UpdateSelectAllColumns);
            commandRegistrator.RegisterCommandHandlers("UnselectAllColumns", "QueryBuilder", InvokeUnselectAllColumns, UpdateUnselectAllColumns);
            commandRegistrator.RegisterCommandHandlers("RemoveFromDiagram", "Diagram", InvokeRemoveFromDiagram, UpdateRemoveFromDiagram);
            if (ServiceManager.Features.IsAvailable("QueryBuilderSubQueries"))
            {
                commandRegistrator.RegisterCommandHandlers("ParentQuery", "QueryBuilder", InvokeParentQuery, UpdateParentQuery);
                commandRegistrator.RegisterCommandHandlers("EditSubQuery", "QueryBuilder", InvokeEditSubQuery, null);
                commandRegistrator.RegisterCommandHandlers("ExecuteSubQuery", "QueryBuilder", InvokeExecuteSubQuery, UpdateExecuteSubQuery);
            }

            commandRegistrator.RegisterCommandHandlers("RemoveFilter", "QueryBuilder", InvokeRemoveFilter, UpdateRemoveFilter);
            commandRegistrator.RegisterCommandHandlers("ShowOptions", "QueryBuilder", InvokeShowOptions, null);
            if (ServiceManager.Features.IsAvailable("DocumentOutline"))
            {
                commandRegistrator.RegisterCommandHandlers("ShowProperties", "Standard", InvokeShowProperties, UpdateShowProperties);
                commandRegistrator.RegisterCommandHandlers("SyncDocOutline", "SytaTor", InvokeSyncDocOutline, UpdateSyncDocOutline);
            }

            RegisterCommandHandlers("Cut", "Standard", InvokeCut, UpdateCut);
            RegisterCommandHandlers("Copy", "Standard", InvokeCopy, UpdateCopy);
            RegisterCommandHandlers("Paste", "Standard", InvokePaste, UpdatePaste);
        }

        /// <summary>
        /// Fields are checked in selection order until the first non-field item. An empty selection
        /// counts as all sorted.
        /// </summary>
        private bool AllSortedAs(OrderType sortType)
        {
            Devart.Diagram.IModel[] standPlace = Diagram.ControllerService.SelectionService.ModelSelections;
            bool res = true;
            foreach (Devart.Diagram.IModel item in standPlace)
            {
                SelectFieldModel model = item as SelectFieldModel;
                if (model == null)
                {
                    break;
                }

                if (model.SortType != sortType)
                {
                    res = false;
                    break;
                }
            }

            return res;
        }

        /// <summary>
        /// A null selection gives false. Links are compared with gsJ.jsw until the first non-link
        /// item.
        /// </summary>
        private bool AllJoinsOfType(JoinType joinType)
        {
            Devart.Diagram.IModel[] standPlace = Diagram.ControllerService.SelectionService.ModelSelections;
            if (standPlace == null)
                return false;
            bool res = true;
            foreach (Devart.Diagram.IModel item in standPlace)
            {
                JoinLinkModel link = item as JoinLinkModel;
                if (link == null)
                {
                    break;
                }

                if (!gsJ.jsw(link.JoinType, joinType))
                {
                    res = false;
                    break;
                }
            }

            return res;
        }

        /// <summary>
        /// False when all selected links already have the type. Also false when any selected link's
        /// current type takes no join condition.
        /// </summary>
        private bool CanSetJoinType(JoinType joinType)
        {
            if (AllJoinsOfType(joinType))
                return false;
            Devart.Diagram.IModel[] standPlace = Diagram.ControllerService.SelectionService.ModelSelections;
            if (standPlace == null)
                return false;

            bool res = true;
            foreach (Devart.Diagram.IModel item in standPlace)
            {
                JoinLinkModel link = item as JoinLinkModel;
                if (link == null)
                {
                    break;
                }

                if (rjm().Analyzer.StatementSupport.GetJoinCondition(link.JoinType) == JoinCondition.None)
                {
                    res = false;
                    break;
                }
            }

            return res;
        }

        /// <summary>
        /// Skips the first child of each table's field container and stops at the first non-table
        /// selection.
        /// </summary>
        private bool AllColumnsSelected(bool selected)
        {
            foreach (Devart.Diagram.IModel model in Diagram.ControllerService.SelectionService.ModelSelections)
            {
                SimpleTableModel table = model as SimpleTableModel;
                if (table == null)
                {
                    break;
                }

                for (int i = 1; i < table.Children[0].Children.Count; i++)
                {
                    if (((IFieldModel)table.Children[0].Children[i]).Selected != selected)
                        return false;
                }
            }

            return true;
        }

        private void OnFocusChanged(object sender, EventArgs e)
        {
            QueryBuilder.QPh();
        }

        private void InvokeShowOptions(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            ServiceManager.Options.EditOptions("QueryBuilder\\General");
        }

        /// <summary>
        /// When a text box has focus the command is returned Unhandled, leaving its text to that
        /// box. Otherwise every diagram element is selected.
        /// </summary>
        private void InvokeSelectAll(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            Control control = Control.FromHandle(UnsafeNativeMethods.GetFocus());
            if (control != null && control is TextBoxBase)
            {
                status = CommandStatus.Unhandled;
                return;
            }

            Diagram.ControllerService.InteractionService.ActionService.GetAction(
              typeof(SelectAllAction)).Execute();
            status = CommandStatus.OK;
        }

        private void UpdateRename(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            c.Visible = false;
            status = CommandStatus.OK;
        }

        private void UpdateSelectAll(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            c.Visible = true;
            c.Enabled = true;
            status = CommandStatus.OK;
        }

        /// <summary>
        /// Enabled for table-only selections outside DELETE, unless all their columns are already
        /// selected.
        /// </summary>
        private void UpdateSelectAllColumns(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            c.Enabled = rjm() != null
              && rjm().StatementType != DesignStatementType.Delete
              && Dja() == Ci3.TableSelected && !AllColumnsSelected(true);
            c.Visible = true;
        }

        /// <summary>
        /// Collects one handler action per unselected, non-special field of every selected table,
        /// and runs them as a single batch.
        /// </summary>
        private void InvokeSelectAllColumns(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            List<ISelectStatementUndoUnit> actions = new List<ISelectStatementUndoUnit>();
            foreach (SimpleTableModel table in Diagram.ControllerService.SelectionService.ModelSelections)
            {
                for (int i = 0; i < table.Children[0].Children.Count; i++)
                {
                    IFieldModel ifield = (IFieldModel)table.Children[0].Children[i];
                    if (!ifield.Selected && !ifield.IsSpecial)
                    {
                        actions.Add(XjN().URA(ifield, true));
                    }
                }
            }

            QueryBuilder.ExecuteActions(actions);
        }

        private void UpdateUnselectAllColumns(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            c.Enabled = rjm() != null
              && rjm().StatementType != DesignStatementType.Delete
              && Dja() == Ci3.TableSelected && !AllColumnsSelected(false);
            c.Visible = true;
        }

        private void InvokeUnselectAllColumns(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            List<ISelectStatementUndoUnit> actions = new List<ISelectStatementUndoUnit>();
            foreach (SimpleTableModel table in Diagram.ControllerService.SelectionService.ModelSelections)
            {
                for (int i = 0; i < table.Children[0].Children.Count; i++)
                {
                    IFieldModel ifield = (IFieldModel)table.Children[0].Children[i];
                    if (ifield.Selected && !ifield.IsSpecial)
                    {
                        actions.Add(XjN().URA(ifield, false));
                    }
                }
            }

            QueryBuilder.ExecuteActions(actions);
        }

        /// <summary>
        /// Unhandled unless the diagram holds focus. Selections of fields only or mixed with fields
        /// are excluded. Only the RemoveFromDiagram command hides itself when disabled.
        /// </summary>
        private void UpdateRemoveFromDiagram(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            Devart.Diagram.Action action = Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(Devart.Diagram.DeleteAction));
            if (!Diagram.ViewService.DrawService.DiagramControl.ContainsFocus)
                status = CommandStatus.Unhandled;

            c.Enabled = status == CommandStatus.OK && action.Visible && action.Enabled && Dja() != Ci3.OneSelected && Dja() != Ci3.MixedSelection;
            if (c.Name == "RemoveFromDiagram")
            {
                c.Visible = c.Enabled;
            }
        }

        private void InvokeRemoveFromDiagram(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            this.Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(Devart.Diagram.DeleteAction)).Execute();
        }

        /// <summary>
        /// Enabled for one selected link that can take the type or already has it, which lets the
        /// command toggle it off. It is checked when the link already has the type.
        /// </summary>
        private void UpdateRightJoin(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            bool isOuter = CanSetJoinType(JoinType.RightOuter);
            bool not = AllJoinsOfType(JoinType.RightOuter);
            UpdateJoinCommandText(c);
            Devart.Diagram.IModel[] standPlace = Diagram.ControllerService.SelectionService.ModelSelections;
            bool isEnabled = standPlace != null && standPlace.Length == 1;
            c.Enabled = isEnabled && Dja() == Ci3.JoinSelected && (isOuter | @not);
            c.Checked = c.Enabled && @not;
        }

        /// <summary>
        /// Asks for confirmation before joining a link with no condition. Set is the inverse of
        /// Checked, so invoking a checked command clears the join type.
        /// </summary>
        private void InvokeRightJoin(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            var list = data as System.Collections.IList;
            JoinLinkModel wJoinLinkModel = list != null ? ((JoinLinkModel)list[0]) : null;
            if (wJoinLinkModel != null && ((wJoinLinkModel).Condition == null) && !ServiceManager.Messages.AskQuestion(null, Devart.SytaTor.QueryBuilderSR.AskCreateInvalidJoin))
            {
                return;
            }

            SetJoinTypeAction wSetJoinTypeAction = (SetJoinTypeAction)this.Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SetJoinTypeAction));
            wSetJoinTypeAction.Set = !c.Checked;
            wSetJoinTypeAction.JoinType = JoinType.RightOuter;
            wSetJoinTypeAction.SupportedJoins = (QueryBuilder.eqF().SyntaxSchema as SqlSyntaxSchema).Joins as System.Collections.Generic.IList<JoinType>;
            wSetJoinTypeAction.Execute();
        }

        private void UpdateLeftJoin(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            bool isOuter = CanSetJoinType(JoinType.LeftOuter);
            bool not = AllJoinsOfType(JoinType.LeftOuter);
            UpdateJoinCommandText(c);
            Devart.Diagram.IModel[] standPlace = Diagram.ControllerService.SelectionService.ModelSelections;
            bool isEnabled = standPlace != null && standPlace.Length == 1;
            c.Enabled = isEnabled && Dja() == Ci3.JoinSelected && (isOuter | @not);
            c.Checked = c.Enabled && @not;
        }

        private void InvokeLeftJoin(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            var list = data as System.Collections.IList;
            JoinLinkModel wJoinLinkModel = list != null ? (JoinLinkModel)list[0] : null;
            if (wJoinLinkModel != null && ((wJoinLinkModel).Condition == null) && !ServiceManager.Messages.AskQuestion(null, Devart.SytaTor.QueryBuilderSR.AskCreateInvalidJoin))
            {
                return;
            }

            SetJoinTypeAction wSetJoinTypeAction = (SetJoinTypeAction)this.Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SetJoinTypeAction));
            wSetJoinTypeAction.Set = !c.Checked;
            wSetJoinTypeAction.JoinType = JoinType.LeftOuter;
            wSetJoinTypeAction.SupportedJoins = (QueryBuilder.eqF().SyntaxSchema as SqlSyntaxSchema).Joins as System.Collections.Generic.IList<JoinType>;
            wSetJoinTypeAction.Execute();
        }

        /// <summary>
        /// Hidden outside SELECT and INSERT. Enabled only for a field-only selection without the
        /// asterisk field, and checked when all fields already sort in this command's direction.
        /// </summary>
        private void UpdateSort(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            if ((rjm() == null) || (rjm().StatementType != DesignStatementType.Select && rjm().StatementType != DesignStatementType.Insert))
            {
                c.Visible = false;
                return;
            }

            bool hasAsterisk = false;
            Devart.Diagram.IModel[] selections = Diagram.ControllerService.SelectionService.ModelSelections;
            if (selections != null)
            {
                foreach (Devart.Diagram.IModel item in selections)
                {
                    SelectFieldModel wfield = (item as SelectFieldModel);
                    if (wfield != null && wfield.IsAsterisk)
                    {
                        hasAsterisk = true;
                        break;
                    }
                }
            }

            c.Enabled = Dja() == Ci3.OneSelected && !hasAsterisk;
            c.Checked = c.Enabled && AllSortedAs(c.Name == "SortAsc" ? OrderType.Asc : OrderType.Desc);
        }

        /// <summary>
        /// Passes whether not all selected fields are already ascending, then executes.
        /// InvokeSortDesc does the same for descending through Ni6.
        /// </summary>
        private void InvokeSortAsc(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            ciY act = (ciY)Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(ciY));
            act.Iik(!AllSortedAs(OrderType.Asc));
            act.Execute();
        }

        private void InvokeSortDesc(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            riA act = (riA)Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(riA));
            act.Ni6 = !AllSortedAs(OrderType.Desc);
            act.Execute();
        }

        /// <summary>
        /// Visible and enabled together, following the zij action. It is checked only if every
        /// selected field is selected; the check stops at the first non-field.
        /// </summary>
        private void UpdateAddToOutput(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            Devart.Diagram.Action inclModel = Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(zij));
            c.Enabled = c.Visible = (inclModel.Enabled && inclModel.Visible);
            c.Checked = c.Enabled;
            if (!c.Enabled)
                return;

            foreach (Devart.Diagram.IModel item in Diagram.ControllerService.SelectionService.ModelSelections)
            {
                IFieldModel qe = item as IFieldModel;
                if (qe == null)
                {
                    break;
                }

                if (!qe.Selected)
                {
                    c.Checked = false;
                    return;
                }
            }
        }

        /// <summary>
        /// A checked command runs qi9 and an unchecked one runs zij.
        /// </summary>
        private void InvokeAddToOutput(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            Devart.Diagram.Action act = c.Checked
              ? this.Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(qi9))
              : this.Diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(zij));
            act.Execute();
        }

        /// <summary>
        /// Enabled only when a statement from KqJ() exists and differs from the current one.
        /// </summary>
        private void UpdateParentQuery(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            c.Enabled = (QueryBuilder.CurrentStatement != QueryBuilder.KqJ() && QueryBuilder.KqJ() != null);
        }

        private void InvokeParentQuery(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            host.SWt();
        }

        private void InvokeEditSubQuery(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            SelectStatement s = ((System.Collections.IList)data)[0] as SelectStatement;
            QueryBuilder.gPa(s, true);
        }

        private void UpdateExecuteSubQuery(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            c.Enabled = (QueryBuilder.Document != null && !((IDbConnectionSource)QueryBuilder.Document).IsConnectionAcquired);
        }

        private void InvokeExecuteSubQuery(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            StatementBase val = (StatementBase)((System.Collections.IList)data)[0];
            QueryBuilder.iPv(val, null);
        }

        /// <summary>
        /// Each selected field with a filter gets the handler's removal action, if sR8 returns one.
        /// </summary>
        private void InvokeRemoveFilter(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            foreach (Devart.Diagram.IModel zmodel in Diagram.ControllerService.SelectionService.ModelSelections)
            {
                IFieldModel ifield = zmodel as IFieldModel;
                if (ifield != null && !string.IsNullOrEmpty(ifield.Filter))
                {
                    ISelectStatementUndoUnit action = XjN().sR8(ifield);
                    if (action != null)
                        QueryBuilder.DoAction(action);
                }
            }
        }

        /// <summary>
        /// Visible only for field selections. It is then reset and re-enabled if any field has a
        /// filter, and re-shown if any field is not the all-columns field.
        /// </summary>
        private void UpdateRemoveFilter(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            c.Visible = (Dja() == Ci3.OneSelected);
            if (!c.Visible)
                return;

            c.Enabled = false;
            c.Visible = false;
            foreach (Devart.Diagram.IModel model2 in Diagram.ControllerService.SelectionService.ModelSelections)
            {
                IFieldModel ifield = model2 as IFieldModel;
                if (ifield != null)
                {
                    if (!string.IsNullOrEmpty(ifield.Filter))
                        c.Enabled = true;
                    if (ifield.Name != Devart.SytaTor.DbStringsRes.AllColumns)
                        c.Visible = true;
                }
            }
        }

        private void UpdateShowProperties(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            c.Text = Devart.SytaTor.DbStringsRes.PropertiesCaption;
            c.Enabled = c.Visible = (QueryBuilder.Document != null);
        }

        private void InvokeShowProperties(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            ServiceManager.Windows.FindToolWindow(ShellToolWindows.PropertyBrowser)?.Show();
        }

        private void UpdateSyncDocOutline(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            c.Enabled = c.Visible = true;
        }

        private void InvokeSyncDocOutline(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            ServiceManager.Windows.FindToolWindow(ToolWindows.Outline)?.Show();
        }

        private void InvokeCopy(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            Copy();
        }

        private void UpdateCopy(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            c.Visible = mjO();
            c.Enabled = YjR();
        }

        private void InvokeCut(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            Cut();
        }

        private void UpdateCut(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            c.Visible = mjO();
            c.Enabled = Ujv();
        }

        /// <summary>
        /// The popup context puts the click position last, so it is taken from there. Without one
        /// Point.Empty is passed, which still counts as a location.
        /// </summary>
        private void InvokePaste(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            Point wpoint = Point.Empty;
            object[] arguments = data as object[];
            if (arguments != null)
            {
                var param = arguments[arguments.Length - 1];
                if (param is Point)
                {
                    wpoint = (Point)param;
                }
            }

            Paste(wpoint);
        }

        private void UpdatePaste(Devart.Shell.ICommand c, ref CommandStatus status, object data)
        {
            c.Visible = rjL();
            c.Enabled = Djt();
        }
    }
}
