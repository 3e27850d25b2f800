/*
 * Keeps the query builder's statement tree and its diagram in step, in both directions. Initialize
 * wires the diagram's actions, layout, overview, undo manager, hint label and per-statement-type
 * field adapters. After that, each statement change arrives in OnSelectStatementChanged, which
 * rebuilds table, field and join-link models from the FROM and JOIN lists and then deletes every
 * model the pass did not visit. Edits made on the diagram travel back as actions executed on the
 * query builder. Two lock counters and the _receivingStatement flag keep the two directions from
 * feeding each other. The rest routes context-menu and clipboard commands, deciding visibility and
 * enablement from the kind of models selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using Devart.Common;
using Devart.Diagram;
using Devart.Ole.UndoManager;
using Devart.Shell;
using CommandHandler = Devart.Shell.CommandHandler;
using Devart.Shell.TextEditor.Interfaces;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.SytaTor.Controls;
using Devart.SytaTor.Diagramming;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.UI.Common;
using Devart.SytaTor.Utils;
using Action = Devart.Diagram.Action;
using AutoRouteLayout = Devart.SytaTor.QueryBuilder.QueryOrthoLayout;

namespace Devart.SytaTor.QueryBuilder
{
	using ExpressionType = Devart.SytaTor.LanguageService.StatementExpressions.ExpressionType;
	/// <summary>
	/// Represent the class that performs interaction between Controller layer of
	/// Diagramming subsystem of SytaTor Core and Graphical part of Query Builder
	/// </summary>
	internal class DiagramAdapter : PopupProvider, IDisposable
	{
		private StatementControl _statementControl; // graphical builder part
		private Devart.Diagram.Diagram _diagram = null;	// diagram
		private AutoHideableOverview _overview; // overview widget
		/// <summary>
		/// True only while a synchronization pass started by a QueryBuilderControl is running. It
		/// makes CanTransmit false and makes AddChild attach models directly instead of through
		/// controller commands.
		/// </summary>
		private bool _receivingStatement = false;
		/// <summary>
		/// Nesting counter: CanTransmit stays false while it is above zero, and each
		/// LockTransmission must be matched by one UnlockTransmission.
		/// </summary>
		private int _lockTransmission;
		/// <summary>
		/// Nesting counter: while it is above zero, UpdateCurrentDesignerStatementAfterExecute
		/// returns at once, so statement changes are not mirrored into the diagram.
		/// </summary>
		private int _lockSyncronisation;
		/// <summary>
		/// Table model prepared by a paste or drop, with its location already set. The next
		/// SynchronizeTableModel that finds no model for its table adopts this one instead of
		/// creating a new one, then clears the field.
		/// </summary>
		private SimpleTableModel _dropTable = null;
		/// <summary>
		/// Table models created during the current synchronization pass. PerformLayout positions
		/// these, either incrementally or by a full layout when every table on the diagram is new.
		/// </summary>
		private List<SimpleTableModel> _layoutedModel;
		private QueryBuilderSupport.DiagramWatermarkLabel _dropTarget;
		/// <summary>
		/// One adapter per statement type: Select and Insert share a SelectFieldAdapter, Update and
		/// Delete share a DmlFieldAdapter, and RawInsert uses a plain FieldAdapter.
		/// </summary>
		private Dictionary<DesignStatementType, FieldAdapter> _fieldAdapters;
		/// <summary>
		/// Backing delegate for the Synchronized event; it is invoked at the end of a completed
		/// synchronization pass.
		/// </summary>
		private EventHandler _syncronized;
		/// <summary>
		/// Names of the context commands whose update and invoke calls are forwarded to the
		/// statement control; filled by the Initialize override.
		/// </summary>
		private List<string> _contextCommands;

		/// <summary>
		/// Create DiagramAdapter instance
		/// </summary>
		public DiagramAdapter()
		{
			CommandGroup = "Standard";
		}

		/// <summary>
		/// Releases all unmanaged resources
		/// </summary>
		public override void Dispose()
		{
			// Requires Initialize to have run, because _diagram is used without a check. Services
			// and the overview add-in are detached before the diagram itself is disposed, and the
			// base provider is disposed last.
			_diagram.RemoveAllServices();
			_diagram.UnregisterAddIn(_overview);
			_diagram.Dispose();

			base.Dispose();
		}

		/// <summary>
		/// Gets the value showing whether it is possible to send data
		/// to current statement now
		/// </summary>
		public bool CanTransmit
		{
			get
			{
				// Both conditions must hold: no statement is currently being received from the
				// query builder control, and no LockTransmission call is outstanding.
				return _receivingStatement == false &&
					 _lockTransmission == 0; 
			}
		}

		/// <summary>
		/// Gets the parent control of the diagram
		/// </summary>
		public QueryBuilderControl QueryBuilder
		{
			get { return _statementControl.QueryBuilder; }
		}

		/// <summary>
		/// Gets or sets the current view port bookmark
		/// </summary>
		internal ViewBookmark ViewPort
		{
			// The bookmark is read from the view service but written to the root model, so a value
			// that is set becomes visible through the getter only once the view applies it.
			get { return _diagram.ViewService.CurrentViewPort; }
			set { _diagram.ModelService.RootModel.ViewPort = value; }
		}

		/// <summary>
		/// Gets the parent diagram
		/// </summary>
		internal Devart.Diagram.Diagram Diagram
		{
			get { return _diagram; }
		}

		internal bool IsEmptyDiagram
		{
			// Counts every child of the root, join links included, so it is true only when there
			// are no tables and no links at all.
			get { return _diagram.ModelService.RootModel.Children.Count == 0;}
		}

		/// <summary>
		/// Gets the part of SQL expression tree that is connected to the diagram
		/// </summary>
		internal StatementBase Statement
		{
			get { return _statementControl.Statement; }
		}

		/// <summary>
		/// Gets the select expression that is connected to the diagram
		/// </summary>
		internal SelectStatement SelectStatement
		{
			get
			{
				// For an Insert design the SELECT is the insert's subquery. For Update, Delete or
				// RawInsert the cast yields null unless the statement is itself a SelectStatement.
				if (Statement.StatementType == DesignStatementType.Insert)
					return ((InsertStatement)Statement).SubQuery;
				return Statement as SelectStatement;
			}
		}

		internal FieldAdapter FieldAdapter
		{
			// Statement must not be null. Any statement type that Initialize did not register
			// throws KeyNotFoundException from the dictionary lookup.
			get { return _fieldAdapters[Statement.StatementType]; }
		}

		/// <summary>
		/// Initialize components used for diagram state calculation,
		/// implement Diagram Command Pattern to use Undo/Redo infrastructure,
		/// add content categories to Diagram,
		/// and store reference to the parent form
		/// </summary>
		/// <param name="selectStatementControl">The control that contains the diagram</param>
		/// <param name="diagram">The diagram</param>
		public void Initialize(StatementControl selectStatementControl, Devart.Diagram.Diagram diagram)
		{
			_diagram = diagram;
			_statementControl = selectStatementControl;
			// Subscribed first, so later statement changes drive OnSelectStatementChanged even
			// while the rest of the setup is still running.
			selectStatementControl.SelectStatementChanged += OnSelectStatementChanged;

			// Extend action filter to allow specific commands
			ActionService actionService = diagram.ControllerService.InteractionService.ActionService;
			// The default diagram actions are extended with the query builder's own actions, so
			// that ActionService.GetAction can later find them by type in the command handlers
			// below.
			ActionCollection actionTypes = Devart.Diagram.Diagram.GetDefaultActionTypes();
			actionTypes.Add(typeof(SelectFieldAction));
			actionTypes.Add(typeof(UnselectFieldAction));
			actionTypes.Add(typeof(OrderAscFieldAction));
			actionTypes.Add(typeof(OrderDescFieldAction));
			actionTypes.Add(typeof(SetJoinTypeAction));
			actionTypes.Add(typeof(ExportToImageAction));
			actionTypes.Add(typeof(BestFitAction));
			actionService.ActionTypes = actionTypes;

			// Every focus change on the diagram makes the query builder refresh its properties
			// view.
			diagram.ControllerService.SelectionService.FocusChanged += new EventHandler(SelectionService_FocusChanged);

			// setup layout
			diagram.ControllerService.LayoutService.RegisterLayout(new AutoRouteLayout(diagram.ControllerService));
			// AutoRouteLayout is an alias of QueryOrthoLayout, so that layout is the one
			// registered and activated, while the router draws links as straight routes.
			diagram.ControllerService.LayoutService.ActivateLayout<AutoRouteLayout>();
			diagram.ControllerService.LayoutService.Router.ActivateRouteAlgorithm<StraightRouteAlgorithm>();

			// Create Overview component initialized and register it
			_overview = new AutoHideableOverview();
			// The same overview instance is unregistered in Dispose and restyled in
			// UpdateDiagramSkin.
			diagram.RegisterAddIn(_overview);

			// Register additional services
			diagram.ModelService.AddService(typeof(QueryBuilderControl), selectStatementControl.QueryBuilder);

			// Right-clicks on the diagram go to FormPopup, which builds the object list handed to
			// the context menu.
			diagram.ControllerService.InteractionService.Popup += new DiagramPopupMenuEventHandler(FormPopup);

			// Create State root
			diagram.ModelService.RootModel = new RootModel();
			// Set up transactions for undo support
			diagram.ModelService.UndoManager = (IOleUndoManager)selectStatementControl.QueryBuilder.UndoManager;

			// Configure print options
			diagram.Options.PageOptions.VerticalOverlap = 0;
			diagram.Options.PageOptions.HorizontalOverlap = 0;
			diagram.Options.PrintOptions.CenterImage = true;
			// PrintGrid copies the grid flag of the new root model as it is at this moment.
			diagram.Options.PrintOptions.PrintGrid = diagram.ModelService.RootModel.GridEnabled;

			// Register command handling
			RegisterCommands();

			_layoutedModel = new List<SimpleTableModel>();

			// add hints panel
			_dropTarget = new QueryBuilderSupport.DiagramWatermarkLabel(diagram);
			_dropTarget.ShowOnEmptyDiagram = true;
			_dropTarget.Text = selectStatementControl.QueryBuilder.IsModal ? QueryBuilderSR.DragFromModalExplorer : QueryBuilderSR.DragFromExplorer;
			_dropTarget.Dock = DockStyle.Fill;
			_dropTarget.BackColor = Color.Transparent;
			_dropTarget.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
			_dropTarget.Appearance.TextOptions.VAlignment = VertAlignment.Center;
			_dropTarget.HyperlinkClick += (s, e) => {
				IToolWindow tw = ServiceManager.Windows.FindToolWindow(ToolWindows.Explorer);
				if (tw != null)
					tw.Activate();
			};
			// The label is hosted as a child control of the diagram's drawing control.
			diagram.ViewService.DrawService.DiagramControl.Controls.Add(_dropTarget);

			diagram.ControllerService.InteractionService.ViewPortService.PerformZoom(false);

			_fieldAdapters = new Dictionary<DesignStatementType, FieldAdapter>(3);
			// Chained assignment stores the same adapter instance under both keys, so Select and
			// Insert designs share one adapter's state, and so do Update and Delete.
			_fieldAdapters[DesignStatementType.Insert] = _fieldAdapters[DesignStatementType.Select] = new SelectFieldAdapter(this);
			_fieldAdapters[DesignStatementType.RawInsert] = new FieldAdapter(this);
			_fieldAdapters[DesignStatementType.Update] = _fieldAdapters[DesignStatementType.Delete] = new DmlFieldAdapter(this);
		}
		/// <summary>
		/// Sent immediately after the diagram was synchronized with the statement
		/// </summary>
		/// <remarks>
		/// This event is not sent when the synchronization has been initiated 
		/// from the statement control.
		/// </remarks>
		public event EventHandler Synchronized
		{
			// Raised after a synchronization pass that the synchronization lock did not skip and
			// whose statement was not null.
			add { _syncronized += value; }
			remove { _syncronized -= value; }
		}

		/// <summary>
		/// Return instance of Controller Factory Registry with mappings between
		/// Models and Controllers
		/// </summary>
		/// <returns>ControllerFactoryRegistry instance</returns>
		public static ControllerFactoryRegistry GetControllerFactoryRegistry()
		{
			// Starts from the default registry. The RootModel entry is overwritten through the
			// indexer, and each query-builder model type is mapped to its own controller.
			ControllerFactoryRegistry factoryRegistry = Devart.Diagram.Diagram.GetDefaultControllerFactoryRegistry();

			factoryRegistry[typeof(RootModel)] = typeof(QBRootController);
			factoryRegistry.Add(typeof(SimpleTableModel), typeof(SimpleTableController));
			factoryRegistry.Add(typeof(SelectTableModel), typeof(SelectTableController));
			factoryRegistry.Add(typeof(DmlFieldModel), typeof(FieldController));
			factoryRegistry.Add(typeof(SelectFieldModel), typeof(SelectFieldController));
			factoryRegistry.Add(typeof(FieldsModel), typeof(FieldsController));
			factoryRegistry.Add(typeof(JoinLinkModel), typeof(JoinLinkController));

			return factoryRegistry;
		}

		/// <summary>
		/// Rebuilds the layout of the tables on the diagram
		/// </summary>
		public void PerformLayout(bool allTables)
		{
			// Walks backwards so that RemoveAt does not shift entries not yet visited. Any new
			// table whose identifier matches a name in the statement control's cache is dropped
			// from the list and is not laid out.
			if (_statementControl.InternalCache != null)
			{
				for (int i = _layoutedModel.Count - 1; i >= 0; i--)
				{
					foreach (TableCacheItem item in _statementControl.InternalCache)
					{
						if (item.Name == _layoutedModel[i].Identifier)
						{
							_layoutedModel.RemoveAt(i);
							break;
						}
					}
				}
			}

			// Nothing is laid out when no new tables remain, even if allTables is true.
			if (_layoutedModel.Count > 0)
			{
				// A full LayoutAction runs when asked for, or when every table is new; otherwise
				// only the new tables are placed. Example: 1 new table among 3 gives an
				// incremental layout of that one; 2 new of 2 gives a full layout.
				if (allTables || GetTables().Count == _layoutedModel.Count)
					_diagram.ControllerService.InteractionService.ActionService.ExecuteAction<LayoutAction>();
				else
				{
					_diagram.ControllerService.LayoutService.IncrementalLayout(_layoutedModel.ToArray());
				}
			}
		}

		public void PerformLayout()
		{
			// Default form: new tables only, unless every table on the diagram is new.
			PerformLayout(false);
		}

		/// <summary>
		/// Turn off the events that are fired when the focus is changing on the diagram
		/// </summary>
		public void BeginUpdate()
		{
			// Must be paired with EndUpdate; OnSelectStatementChanged pairs them inside
			// try/finally.
			_diagram.ControllerService.SelectionService.BeginUpdate();
		}

		/// <summary>
		/// Turn on the events that are fired when the focus is changing on the diagram
		/// </summary>
		public void EndUpdate()
		{
			_diagram.ControllerService.SelectionService.EndUpdate();
		}

		/// <summary>
		/// Lock the flow of data from the states of the diagram to statement control
		/// </summary>
		public void LockTransmission()
		{
			// Calls may nest; transmission resumes only after an equal number of
			// UnlockTransmission calls.
			_lockTransmission++;
		}

		/// <summary>
		/// Unlock the flow of data from the states of the diagram to statement control
		/// </summary>
		public void UnlockTransmission()
		{
			// Extra unlock calls are ignored, so the counter never drops below zero.
			if (_lockTransmission > 0)
				_lockTransmission--;
		}

		/// <summary>
		/// Lock the flow of data from statement control to state of the diagram
		/// </summary>
		public void LockSynchronization()
		{
			// Calls may nest; each must be matched by UnlockSynchronization before statement
			// changes reach the diagram again.
			_lockSyncronisation++;
		}

		/// <summary>
		/// Unlock the flow of data from statement control to state of the diagram
		/// </summary>
		public void UnlockSynchronization()
		{
			// Extra unlock calls are ignored, so the counter never drops below zero.
			if (_lockSyncronisation > 0)
				_lockSyncronisation--;
		}


		/// <summary>
		/// Returns a value indicating whether current content of clipboard
		/// is acceptable for the diagram
		/// </summary>
		/// <returns></returns>
		internal bool CanAcceptDataObject(IDataObject dataObject)
		{
			// A DML design (not Select or Insert) that already has a target table accepts no more
			// objects.
			if (Statement != null && Statement.StatementType != DesignStatementType.Select &&
				Statement.StatementType != DesignStatementType.Insert && ((DmlStatement)Statement).TargetTable != null)
				return false;
			// A metadata object is accepted only when its provider matches the provider of the
			// query builder's connection.
			if (QueryBuilder.ConnectionSupport != null && dataObject.GetDataPresent("CF_META_DATA_OBJECT"))
			{
				IDbObject dbObject = dataObject.GetData("CF_META_DATA_OBJECT") as IDbObject;
				if (dbObject != null && dbObject.ConnectionSupport.Provider != QueryBuilder.ConnectionSupport.Provider)
					return false;
			}
			// A single object id is accepted when TestSource approves the connection named in its
			// moniker.
			if (dataObject.GetDataPresent("CF_DATA_OBJECT_ID"))
			{
				return TestSource(GetDataConnectionName((string)(dataObject.GetData("CF_DATA_OBJECT_ID"))));
			}

			IList<string> monikers;
			// Several ids arrive either as a list of strings or as a list of data objects, each
			// carrying one id; any other format is rejected.
			if (dataObject.GetDataPresent("CF_DATA_OBJECT_IDS"))
			{
				monikers = dataObject.GetData("CF_DATA_OBJECT_IDS") as IList<string>;
			}
			else if (dataObject.GetDataPresent("CF_DATA_OBJECTS"))
			{
				monikers = new List<string>();
				IList<IDataObject> objects = dataObject.GetData("CF_DATA_OBJECTS") as IList<IDataObject>;
				foreach (IDataObject obj in objects)
					monikers.Add((string)obj.GetData("CF_DATA_OBJECT_ID"));
			}
			else
				return false;

			// An empty id list is rejected.
			if (monikers.Count < 1)
				return false;

			// DML designs accept only one object at a time.
			if (Statement != null && Statement.StatementType != DesignStatementType.Select &&
				Statement.StatementType != DesignStatementType.Insert && monikers.Count > 1)
				return false; 

			// Every moniker must name the same connection as the first, and that connection must
			// pass TestSource. Example: two tables from connection A are accepted, while one from
			// A and one from B are rejected.
			string source = GetDataConnectionName(monikers[0]);
			if (!TestSource(source))
				return false;

			foreach (string moniker in monikers)
			{
				if (GetDataConnectionName(moniker) != source)
					return false;
			}

			return true;
		}


		/// <summary>
		/// Specify the model that currently should hold its mouse down state
		/// after the transition from external window to the diagram
		/// </summary>
		/// <param name="t">The table model</param>
		/// <remarks>
		/// Model ownership is transfered to the diagram after this action
		/// and can be accessed by calling <see cref="Controller.Model"/>
		/// when any event raised.
		/// </remarks>
		internal void SetDropTable(SimpleTableModel t)
		{
			// Replaces any pending drop table. The model is used by the next table synchronization
			// that finds no existing model.
			_dropTable = t;
		}

      /// <summary>
      /// Try to find data expression associated with specific model
      /// </summary>
      /// <param name="field">The model</param>
      /// <returns>quiery element</returns>
      internal Expression FindFieldExpression(IFieldModel field)
      {
          // Delegates to the adapter for the current statement type, so the lookup rules differ
          // between SELECT and DML designs.
          return FieldAdapter.FindFieldExpression(field);
      }

      /// <summary>
      /// Create new style scheme config from settings
      /// </summary>
      internal void UpdateDiagramSkin()
      {
          // Drawing is suspended while palette, grid, skin and theme are rebuilt, and the finally
          // block resumes it even if a step throws.
          _diagram.ViewService.DrawService.BeginUpdate();
          try
          {
              IVisualStyleService styleTree = ServiceManager.VisualStyle;
              _overview.UpdateVisualStyle(styleTree);

              _diagram.ViewService.Palette.OverviewResponsePen.Color = styleTree.GetColor(SkinColors.RingFocusedBorder);
              // Alpha 51 of 255 makes the overview's response area about 20% opaque over the
              // focused ring color.
              _diagram.ViewService.Palette.OverviewResponseColor = Color.FromArgb(51, styleTree.GetColor(SkinColors.RingFocusedBack));
              _diagram.ViewService.Palette.GridColor = styleTree.GetColor(SkinColors.RingBorder);
              _diagram.ViewService.Palette.ResizePen.Color = styleTree.GetColor(SkinColors.RingFocusedBorder);
              _diagram.ViewService.Palette.PrimaryResizePen.Color = styleTree.GetColor(SkinColors.InactiveSelHighlightText);
              _diagram.ViewService.Palette.ResizeBrush.Color= _diagram.ViewService.Palette.BackgroundFocusPen.Color = styleTree.GetColor(SkinColors.Back);
              _diagram.ViewService.Palette.FocusedPortBrush.Color = _diagram.ViewService.Palette.CenteredPen.Color = _diagram.ViewService.Palette.FocusPen.Color = styleTree.GetColor(SkinColors.ActiveSelBackHighlight);


              IRootModel diagram = _diagram.ModelService.RootModel;
              // Grid, grid size, snapping and shadows come from the QueryBuilder option page; the
              // casts unbox the stored option values.
              diagram.GridEnabled = (bool)ServiceManager.Options.GetValue("QueryBuilder", "EnableGrid");
              diagram.GridSize = new Dimension(((int)ServiceManager.Options.GetValue("QueryBuilder", "GridSize")) , MeasurementUnits.PixelUnit);
              diagram.BackgroundColor = ServiceManager.VisualStyle.GetColor(SkinColors.Back);
              diagram.BackgroundEnabled = true;
              _diagram.Options.ViewOptions.EnableGridSnap = (bool)ServiceManager.Options.GetValue("QueryBuilder", "EnableGridSnap");
              _diagram.Options.ViewOptions.EnableShadows = (bool)ServiceManager.Options.GetValue("QueryBuilder", "EnableShadows");

	        // A fresh skin object is built and updated, the cached query builder images are reset,
	        // and the old IDiagramSkin service is removed before the new one is added.
	        QueryBuilderDiagramSkin diagramColors = new QueryBuilderDiagramSkin();
	        diagramColors.Update();
              QueryBuilderImages.Reset();
              _diagram.ViewService.RemoveService(typeof(IDiagramSkin));
              _diagram.ViewService.AddService(typeof(IDiagramSkin), diagramColors);
              // The table boxes and the join links read their themes from the diagram's IDiagramTheme.
              _diagram.ViewService.RemoveService(typeof(Devart.SytaTor.Diagram.Theme.IDiagramTheme));
              // The theme applier is built from the same style tree used for the palette above.
              _diagram.ViewService.AddService(typeof(Devart.SytaTor.Diagram.Theme.IDiagramTheme), new DiagramThemeApplier(styleTree));

              // For a non-empty diagram, model binding is removed, every link's OutPort is
              // cleared, and binding is restored. Query builder action execution is suspended
              // throughout and resumed in finally even if rebinding throws.
              if (diagram.Children.Count > 0)
              {
                  QueryBuilder.SuspendActionExecution();
                  try
                  {
                      _diagram.ModelService.RemoveModelBinding();
                      foreach (IModel model in diagram.Children)
                      {
                          ILinkModel link = model as ILinkModel;
                          if (link != null)
                              link.OutPort = null;
                      }
                      _diagram.ModelService.RestoreModelBinding();
                  }
                  finally
                  {
                      QueryBuilder.ResumeActionExecution();
                  }
              }
          }
          finally
          {
              _diagram.ViewService.DrawService.EndUpdate();
          }
      }

		#region Command Pattern members
		/// <summary>
		/// Return the list of table models used in the diagram
		/// </summary>
		/// <returns>The list of <see cref="SimpleTableModel"/> models used to represent each single table</returns>
		public List<SimpleTableModel> GetTables()
		{
			// Only direct children of the root that are SimpleTableModel (including subclasses
			// such as SelectTableModel) are returned, in child order; link models are skipped.
			List<SimpleTableModel> tables = new List<SimpleTableModel>();
			foreach (IModel model in _diagram.ModelService.RootModel.Children)
			{
				SimpleTableModel table = model as SimpleTableModel;
				if (table != null)
					tables.Add(table);
			}
			return tables;
		}

		/// <summary>
		/// Create condition expression based upon specified pair of fields
		/// </summary>
		/// <param name="outModel">The 'left' field</param>
		/// <param name="inModel">The 'rigth' field</param>
		/// <returns></returns>
		internal MultiOperation CreateConditionByFields(SelectFieldModel outModel, SelectFieldModel inModel)
		{
			// Each field's table is found through two Parent steps (field, fields container,
			// table), and its FROM item is looked up by the table's identifier. Both tables must
			// be in the current FROM list.
			FromListItem leftItem = QueryBuilder.CurrentSelectStatement.FromList.GetByAlias((outModel.Parent.Parent as SelectTableModel).Identifier);
			FromListItem rightItem = QueryBuilder.CurrentSelectStatement.FromList.GetByAlias
				((inModel.Parent.Parent as SelectTableModel).Identifier);
			// Builds "alias.column = alias.column" as an Equality MultiOperation. Example: field
			// Id of table a and CustomerId of table b give operands a.Id and b.CustomerId, with
			// the column names escaped by the name converter.
			MultiOperation condition = new MultiOperation();
			condition.Operators.Add("Equality");

			Expression element = new Expression(null);
			element.Text = leftItem.GetIdentifier(IdentifierOptions.TableAlias) + "." +
				QueryBuilder.CurrentStatement.NameConverter.Validate(outModel.Name, ValidateOptions.UseSquareBracketsWithoutCheckSpecial | ValidateOptions.AddEscapeSymbols);
			condition.Add(element);
			element = new Expression(null);
			element.Text = rightItem.GetIdentifier(IdentifierOptions.TableAlias) + "." +
				QueryBuilder.CurrentStatement.NameConverter.Validate(inModel.Name, ValidateOptions.UseSquareBracketsWithoutCheckSpecial | ValidateOptions.AddEscapeSymbols);
			condition.Add(element);
			return condition;
		}

		/// <summary>
		/// Return adapter object of the given diagram model
		/// </summary>
		/// <param name="model">The table or column model</param>
		/// <returns></returns>
		internal object GetSource(IModel model)
		{
			// A field resolves to the column info of its table's source, or null when the table
			// has no source. A table resolves to its source object, and the model itself is
			// returned when no source exists or the model is of any other kind.
			IFieldModel fmodel = model as IFieldModel;
			if (fmodel != null)
			{
				SimpleTableModel tmodel = fmodel.Parent.Parent as SimpleTableModel;
				ITableSourceInfo source = GetTableByModel(tmodel);
				if (source == null)
					return null;
				return StatementManipulations.FindColumn(fmodel.Name, Statement.NameConverter, source.Columns, Statement);
			}

			SimpleTableModel model2 = model as SimpleTableModel;
			if (model2 != null)
			{
				ITableSourceInfo source = GetTableByModel(model2);
				if (source != null)
					return source.Source;
			}
			return model;
		}

		/// <summary>
		/// Get table expression based in the given diagram model
		/// </summary>
		/// <param name="table">The diagram model of the table</param>
		/// <returns>statement element bound to corespondent diagram model 
		/// or null</returns>
		internal ITableSourceInfo GetTableByModel(SimpleTableModel table)
		{
			// Select and Insert designs look up the FROM item by the table's identifier. Other
			// designs map a subquery-column table to a wrapper of the insert's subquery, and every
			// other table to the single target table.
			if (Statement.StatementType == DesignStatementType.Select ||
				Statement.StatementType == DesignStatementType.Insert)
			{
				FromListItem item = SelectStatement.FromList.GetByAlias(table.Identifier);
				if (item != null)
					return item.TableInfo;
				return null;
			}
			
			else
			{
				if (table.TableType == TableSourceType.SubqueryColumnInfo)
					return new SimpleSubquerySourceInfo(((InsertStatement)Statement).SubQuery);
				return ((DmlStatement)Statement).TargetTable;
			}
		}

		/// <summary>
		/// Get the element of statement tree attached to the diagram model
		/// specified
		/// </summary>
		/// <param name="link">The model of the link</param>
		/// <returns>expression or null if link can't be found</returns>
		internal JoinItem FindJoinForLink(JoinLinkModel link)
		{
			// Returns a collapsed join whose two tables match the link's ends. Otherwise the join
			// is located through the condition that FindConditionForLink matches to the link.
			foreach (JoinItem join in SelectStatement.JoinList)
			{
				SimpleTableModel outters = FindTableModel(join.LeftJoinItem.GetIdentifier(IdentifierOptions.PrimaryOwnerAlias));
				SimpleTableModel inners = FindTableModel(join.RightJoinItem.GetIdentifier(IdentifierOptions.PrimaryOwnerAlias));
				if (IsJoinCollapsed(join) && link.OutModel == outters && link.InModel == inners)
					return join;
			}
			return StatementManipulations.FindJoinByCondition(FindConditionForLink(link));
		}

		/// <summary>
		/// Find expression that describes the condition for the link model
		/// specified
      /// </summary>
      /// <param name="link">The model of the link</param>
      /// <returns>expression or null if link can't be found</returns>
		internal Expression FindConditionForLink(JoinLinkModel link)
		{
			// A collapsed join is one table-to-table link, matched in one direction only, and
			// yields join.Condition, which may be null. Otherwise each condition is its own link;
			// a two-operand condition is resolved to field ends and matched in either direction.
			foreach (JoinItem join in SelectStatement.JoinList)
			{
				SimpleTableModel outter = FindTableModel(join.LeftJoinItem.GetIdentifier(IdentifierOptions.PrimaryOwnerAlias));
				SimpleTableModel inner = FindTableModel(join.RightJoinItem.GetIdentifier(IdentifierOptions.PrimaryOwnerAlias));
				if (IsJoinCollapsed(join) && link.OutModel == outter && link.InModel == inner)
					return join.Condition;
				foreach (Expression condition in join.Conditions)
				{
					ILinkableModel outter2 = outter;
					ILinkableModel inner2 = inner;
					MultiOperation multiOp = condition as MultiOperation;
                    if (multiOp != null && multiOp.Count == 2)
                        FindLinkedModels(join, multiOp, ref outter2, ref inner2);
					if (link.OutModel == outter2 && link.InModel == inner2 ||
						link.OutModel == inner2 && link.InModel == outter2)
						return condition;
				}
			}
			return null;
		}

		internal bool IsJoinCollapsed(JoinItem join)
		{
			// A join is drawn as one collapsed link when its type is cartesian, when it is
			// conditional but has no condition, or when IsComplexJoinCondition judges its
			// condition too complex to split.
			JoinCondition joinCondition = Statement.Analyzer.StatementSupport.GetJoinCondition(join.JoinType);
			if ((joinCondition == JoinCondition.Cartesian) ||
				(joinCondition == JoinCondition.Conditional && join.Condition == null))
				return true;
			return IsComplexJoinCondition(join.Condition);
		}

		/// <summary>
      /// Select and make focus visible for currently displayed model of selected table
      /// </summary>
      /// <param name="alias">The alias of the table</param>
		internal void SelectTable(string alias)
		{
			// An unknown or null alias falls back to the root model. The model is focused, made
			// the sole selection and, only when an alias was given, scrolled into view.
			IModel model = FindTableModel(alias);
			if (model == null)
				model = _diagram.ModelService.RootModel;

			_diagram.ControllerService.GetControllerForModel(model).Execute(new FocusCommand());

			Controller controller = _diagram.ControllerService.GetControllerForModel(model);
			_diagram.ControllerService.SelectionService.FocusedController = controller;
			_diagram.ControllerService.SelectionService.ModelSelections = new IModel[] { model };

			if (controller != null && alias != null)
			{
				_diagram.ControllerService.EnsureControllerVisibility(controller, false);
			}
		}

		/// <summary>
		/// Finds the models that should be connected by the link
		/// representing the specified join condition
		/// </summary>
		/// <param name="join"></param>
		/// <param name="condition"></param>
		/// <param name="left"></param>
		/// <param name="right"></param>
		internal void FindLinkedModels(JoinItem join, MultiOperation condition, ref ILinkableModel left, ref ILinkableModel right)
		{
			// Each operand gets its position in the first join group (left item of join i is 2i,
			// right item is 2i+1), and the ref model is replaced by the matching field model when
			// one is found.
			IList<JoinItem> group = SelectStatement.FindFirstJoinGroup(join);
			int outLevel = -1, inLevel = -1;
			ILinkableModel outm = left, inm = right;
			outLevel = GetJoinLevel(group, condition[0], ref outm);
			inLevel = GetJoinLevel(group, condition[1], ref inm);
			// Both ends share a parent when both operands name fields of the same table, or when
			// both ends are still table models under the root; the link then joins the join's two
			// tables.
			if (outm.Parent == inm.Parent)
			{
				left = FindTableModel(join.LeftJoinItem.GetIdentifier(IdentifierOptions.PrimaryOwnerAlias));
				right = FindTableModel(join.RightJoinItem.GetIdentifier(IdentifierOptions.PrimaryOwnerAlias));
				return;
			}
			// Orders the ends by level. Example: out level 3 and in level 1 are swapped, so the
			// left end is the earlier FROM item; an unresolved in-operand (-1) never causes a
			// swap.
			if (inLevel >= 0 && outLevel > inLevel)
			{
				left = inm;
				right = outm;
				return;
			}
			left = outm;
			right = inm;
		}


		/// <summary>
		/// Completely update the diagram to be mathes the table properties of
		/// the statement
		/// </summary>
		/// <param name="tables">The list of models to be updated</param>
		internal bool UpdateStatementByTables(IList<SimpleTableModel> tables)
		{
			// Tables must be SelectTableModel; their first child is the fields container. Fields
			// are collected into the output, GROUP BY (non-aggregated only) and ORDER BY lists.
			List<SelectFieldModel> selectList = new List<SelectFieldModel>(),
				groupList = new List<SelectFieldModel>(), orderList = new List<SelectFieldModel>();
			// create actions
			foreach (SimpleTableModel table in tables)
			{
				IModel column = ((SelectTableModel)table).Children[0];
				foreach (SelectFieldModel field in column.Children)
				{
					if (field.Selected)
						selectList.Add(field);
					if (field.Grouped && string.IsNullOrEmpty(field.Aggregate))
						groupList.Add(field);
					if (field.SortType != OrderType.None)
						orderList.Add(field);
					new Action<string>(ActionType.DeleteOutputCriteria, null, field.Filter, string.Empty, QueryBuilder);
				}
			}
			// Sorting by the stored indices replays the actions in the original order. Example:
			// OutIndex values 2, 0, 1 are executed as 0, 1, 2.
			selectList.Sort(delegate(SelectFieldModel x, SelectFieldModel y){return x.OutIndex - y.OutIndex;});
			groupList.Sort(delegate(SelectFieldModel x, SelectFieldModel y) { return x.GroupIndex - y.GroupIndex; });
			orderList.Sort(delegate(SelectFieldModel x, SelectFieldModel y) { return x.OrderIndex - y.OrderIndex; });

			// The non-short-circuit &= runs every action; the result is false if any single action
			// failed.
			bool res = true;
			foreach (SelectFieldModel field in selectList)
				res &= DoSelectOrUnselectField(field);
			foreach (SelectFieldModel field in groupList)
				res &= DoGroupField(field);
			foreach (SelectFieldModel field in orderList)
				res &= DoOrderField(field);
			return res;
		}
		#endregion

		#region Diagram command handlers
		internal void Synchronize()
		{
			// Runs a full statement-to-diagram pass with a null sender and an action-less event.
			// No alias update or join reuse happens, and new models are added through controller
			// commands.
			OnSelectStatementChanged(null, new StatementChangedEventArgs(null));
		}
		#endregion

		#region Private interface
		private void OnSelectStatementChanged(object sender, StatementChangedEventArgs e)
		{
			// Transmission is locked and drawing and selection events are suspended for the whole
			// pass; the finally block releases all three even on exception.
			LockTransmission();
			_diagram.ViewService.DrawService.BeginUpdate();
			BeginUpdate();
			try
			{
				bool syncJoins = false;
				Action<string> stringAction = e.Action as Action<string>;
				// For an alias change, tables whose identifier is no longer in the FROM list are
				// shown with the new alias before the pass runs.
				if (stringAction != null && stringAction.ActionType == ActionType.ChangeAlias)
					UpdateAliasedTables(stringAction.Target as FromListItem, stringAction.Value);
				Action<Expression> expressionAction = e.Action as Action<Expression>;
				// A SetJoinCondition action lets SyncLinkModels retarget the single stale link
				// instead of deleting it and adding a new one.
				if (expressionAction != null && expressionAction.ActionType == ActionType.SetJoinCondition)
					syncJoins = true;
				// Cleared so that PerformLayout afterwards positions only tables created by this
				// pass.
				_layoutedModel.Clear();
				// A sender of type QueryBuilderControl sets _receivingStatement for the duration
				// of the pass.
				UpdateCurrentDesignerStatementAfterExecute(Statement, sender is QueryBuilderControl, syncJoins);
				PerformLayout();
			}
			finally
			{
				EndUpdate();
				UnlockTransmission();
				_diagram.ViewService.DrawService.EndUpdate();
			}
		}

		private void UpdateAliasedTables(FromListItem item, string alias)
		{
			// The foreach casts every table to SelectTableModel, so this is meant for SELECT
			// designs.
			foreach (SelectTableModel table in GetTables())
			{
				// Every table whose identifier no longer resolves takes the FROM item's display
				// text and the alias as hint. When the item references an object, the hint becomes
				// the item's pure identifier followed by " as " and the alias.
				if (SelectStatement.FromList.GetByAlias(table.Identifier) == null)
				{
					table.Hint = alias;
					table.DisplayText = item.TableInfo.DisplayText;
					if (item.Reference != null)
						table.Hint = item.GetIdentifier(IdentifierOptions.PureIdentifier) + " as " + table.Hint;
				}
			}
		}

		/// <summary>Whether the statement names its tables by aliases, so that tables pasted together must show theirs.</summary>
		internal bool MetaStatementUpdating
		{
			// False when there is no SELECT statement; otherwise true as soon as one FROM item has
			// a non-empty alias.
			get { return SelectStatement != null && SelectStatement.FromList.Any(item => !string.IsNullOrEmpty(item.Alias)); }
		}

		/// <summary>Shows each table of the diagram with its FROM item's alias, hint and name again (and redraws where asked).</summary>
		internal void UpdateDialogTablesAliases(bool invalidate)
		{
			// Tables whose FROM item is missing or has no table info are left unchanged; the
			// diagram is redrawn only when asked.
			foreach (SimpleTableModel table in GetTables())
			{
				FromListItem item = SelectStatement.FromList.GetByAlias(table.Identifier);
				if (item != null && item.TableInfo != null)
					SynchronizeTable(table, item.TableInfo);
			}
			if (invalidate)
				_diagram.ViewService.DrawService.Update();
		}

		private void SynchronizeTable(SimpleTableModel r, ITableSourceInfo e)
		{
			// Copies hint, source text (generated by the query builder's SQL generator), object
			// name, type, synonym flag and display text from the statement's source.
			r.Hint = e.Hint;
			r.Source = e.GetSourceText(QueryBuilder.SqlGenerator);
			r.TableName = e.ObjectName;
			// Plain table models take the source's identifier. Select table models keep their
			// identifier and take the alias, but only when the source is a TableSourceInfo.
			SelectTableModel selTbl = r as SelectTableModel;
			if (selTbl == null)
			{
				r.Identifier = e.Identifier;
			}
			else
			{
				TableSourceInfo vTableInfo = e as TableSourceInfo;
				if (vTableInfo != null)
				selTbl.Alias = vTableInfo.Alias;
			}
			r.TableType = e.Type;
			r.IsSynonym = e.IsSynonym;
			r.DisplayText = e.DisplayText;
		}

		/// <summary>
		/// Example: in a group [J0, J1], the right item of J1 is at level 3 and the left item of J0
		/// at level 0; an item in no join gives -1.
		/// </summary>
		private static int GetJoinLevel(FromListItem fromItem, IList<JoinItem> group)
		{
			for (int i = 0; i < group.Count; i++)
			{
				if (group[i].LeftJoinItem == fromItem)
					return i * 2;
				if (group[i].RightJoinItem == fromItem)
					return i * 2 + 1;
			}
			return -1;
		}

		private bool TestSource(string connectionName)
		{
			// With no connection, nothing is accepted. A different connection name is accepted
			// only when the query builder is still empty and its document allows changing
			// connection.
			if (QueryBuilder.ConnectionSupport == null)
				return false;
			bool res = QueryBuilder.ConnectionSupport.DataConnection.Name == connectionName;
			if (!res)
			{
				IConnectable connectable = QueryBuilder.Document as IConnectable;
				res = QueryBuilder.IsEmpty && connectable != null && connectable.AllowChangeConnection;
			}
			return res;
		}

		private string GetDataConnectionName(string moniker)
		{
			// Returns null without a root statement; otherwise the third part of the moniker,
			// split using the name converter's identifier quote characters.
			if (QueryBuilder.RootStatement == null)
				return null;
			ISchemaObjectNameConverter nameConverter = QueryBuilder.RootStatement.NameConverter;
			return DocumentUtils.SplitMoniker(moniker, nameConverter.IdentQuoteBegin, nameConverter.IdentQuoteEnd)[2];
		}

		private void UpdateCurrentDesignerStatementAfterExecute(StatementBase statement, bool syncValues, bool syncJoins)
		{
			// Lock any generation updates of the statement or querying
			// while the state is recieving data from the statement
			if (_lockSyncronisation != 0)
				return;
			// The flag is set only for changes coming from the query builder control. Both it and
			// the transmission lock are reset in finally, even on an early return or exception.
			_receivingStatement = syncValues;
			LockTransmission();

			try
			{
				// Collects every model the statement confirms; the final pruning pass deletes all
				// other children of the diagram.
				List<IModel> visitedModel = new List<IModel>(50);
				// Scan command for databinding to the root state of the diagram
				if (statement == null)
					return;
                // The branch is chosen by the query builder's current statement type, not by the
                // passed statement. Select and Insert designs rebuild from the FROM and JOIN lists
                // of SelectStatement.
                if (QueryBuilder.CurrentStatementType == DesignStatementType.Select || QueryBuilder.CurrentStatementType == DesignStatementType.Insert)
				{
					SelectStatement select = SelectStatement;

					UpdateStatementTypeBySelect(select, visitedModel, syncJoins);
				}
				else
				{
					// Other designs show only the target table, plus a table for the insert's
					// subquery when the statement is an InsertStatement that has one.
					if (statement is DmlStatement && ((DmlStatement)statement).TargetTable != null)
					{
						SynchronizeTableModel(((DmlStatement)statement).TargetTable, visitedModel);
						if (statement is InsertStatement && ((InsertStatement)statement).SubQuery != null)
							SynchronizeTableModel(new SimpleSubquerySourceInfo(((InsertStatement)statement).SubQuery), visitedModel);
					}
				}

				// Recursive prune from the root: unvisited models are deleted, while fields
				// containers are always kept and searched.
				FixDiagram(_diagram.ModelService.RootModel, visitedModel);
			}
			finally
			{
				_receivingStatement = false;
				UnlockTransmission();
			}
			// Raised after the finally block, so handlers see the flag reset and transmission
			// unlocked.
			if (_syncronized != null)
				_syncronized(this, new EventArgs());

		}

		private void UpdateStatementTypeBySelect(SelectStatement select, List<IModel> visitedModel, bool syncJoins)
		{
			// Tables come first, so that building the join links can find their table models by
			// alias.
			foreach (FromListItem item in select.FromList)
			{
				SynchronizeTableModel(item.TableInfo, visitedModel);
			}

			// include links
			LinkedList<JoinLinkModel> linkList = new LinkedList<JoinLinkModel>();
			foreach (JoinItem join in select.JoinList)
				SynchronizeJoin(join, linkList);

			SyncLinkModels(linkList, visitedModel, syncJoins);
		}

		private void SyncLinkModels(ICollection<JoinLinkModel> linkList, IList<IModel> visitedModel, bool syncJoins)
		{
			// Each existing link is matched to the first new link with the same ends, in either
			// direction. The old link is updated and kept, and the new copy is dropped; unmatched
			// old links stay unvisited and are deleted later.
			List<JoinLinkModel> oldLinks = new List<JoinLinkModel>();
			foreach (IModel model in _diagram.ModelService.RootModel.Children)
			{
				bool removedLink = false;
				JoinLinkModel link = model as JoinLinkModel;
				if (link != null)
				{
					foreach (JoinLinkModel item in linkList)
					{
						if ((link.InModel == item.InModel && link.OutModel == item.OutModel) ||
						(link.OutModel == item.InModel && link.InModel == item.OutModel))
						{
							SynchronizeLinkModel(link, item.JoinType, item.Condition, item.OutModel, item.InModel);
							visitedModel.Add(link);
							// Removing from the collection being enumerated is followed straight
							// away by break, so the enumeration never continues over the changed
							// list.
							linkList.Remove(item);
							removedLink = true;
							break;
						}
					}
					if (!removedLink)
						oldLinks.Add(link);
				}
			}
            // When a join condition was set and exactly one new and one stale link remain, the
            // stale link is moved to the new ends instead of being deleted and replaced. Example:
            // a.x = b.y changed to a.x = b.z.
            if (syncJoins && linkList.Count == 1 && oldLinks.Count == 1)
			{
				foreach (JoinLinkModel linkOld in linkList)
				{
					JoinLinkModel link = oldLinks[0];
					SynchronizeLinkModel(link, linkOld.JoinType, linkOld.Condition, linkOld.OutModel, linkOld.InModel);
					visitedModel.Add(link);
					linkList.Remove(linkOld);
					break;
				}
			}
			// add links
			foreach (JoinLinkModel item in linkList)
			{
				AddChild(_diagram.ModelService.RootModel, item);
				visitedModel.Add(item);
			}
        }

        /// <summary>
        /// Delete the specified model from the diagram
        /// </summary>
        /// <param name="model">the model that should be removed from the tree</param>
        private void DeleteModel(IModel model)
        {
            // Deletion goes through the model service's operation service rather than by removing
            // the child directly.
            DeleteOperation deleteOperation = new DeleteOperation(model);
            _diagram.ModelService.OperationService.Execute(deleteOperation);
        }

        /// <summary> Update the diagram after the identifier has been
		/// created in the designer statement to be consistent to it
		/// </summary>
		/// <param name="model">The model that should be scanned for matching
		/// models in the diagram</param>
		/// <param name="visitedModel">The list of models that are
		/// recieved from the statement and should stay in the diagram</param>
		private void FixDiagram(IModel model, IList<IModel> visitedModel)
		{
			// Iterates backwards so that deleting a child does not shift the indices still to be
			// checked. Visited models and fields containers are recursed into, and any other child
			// is deleted with its subtree.
			for (int i = model.Children.Count - 1; i >= 0; i--)
			{
				if (visitedModel.Contains(model.Children[i]) ||
					model.Children[i] is FieldsModel)
				{
					FixDiagram(model.Children[i], visitedModel);
				}
				else
				{
                    DeleteModel(model.Children[i]);
				}
			}
		}

		/// <summary> Add child that will be added if able to observable collection
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="child"></param>
		internal void AddChild(IModel parent, IModel child)
		{
			// Adds directly while receiving a statement, when the parent is detached from the
			// diagram, when the parent's table is detached, or when the child is a field.
			// Otherwise it adds through an AddChildCommand on the parent's controller.
			if (_receivingStatement ||
				parent.Parent == null && parent != _diagram.ModelService.RootModel ||
				parent.Parent is SimpleTableModel && ((SimpleTableModel)parent.Parent).Parent == null ||
				child is IFieldModel)
			{
				parent.AddChild(child);
			}
			else
			{
				_diagram.ControllerService.GetControllerForModel(parent).Execute(new AddChildCommand(child, true));
			}
		}

		private void SynchronizeFieldModel(SimpleTableModel tableView, ITableSourceInfo table, IList<IModel> visitedModel)
		{
			// The adapter's optional multi-field takes index 0, and each column then gets the next
			// index. Example: a multi-field and 3 columns use indices 0 to 3; without it the
			// columns use 0 to 2.
			int index = 0;
			IFieldModel field = FieldAdapter.SynchronizeMultiField(tableView, table);
			if (field != null)
			{
				visitedModel.Add(field);
				index++;
			}
			foreach (object column in table.Columns)
			{
				field = FieldAdapter.CreateModel();
				FieldAdapter.TuneField(column, table, field);
				// Every synchronized field is recorded as visited, so only fields for columns that
				// no longer exist are pruned.
				visitedModel.Add(FieldAdapter.SynchronizeField(field, tableView, index++));
			}
		}

		private void SynchronizeTableModel(ITableSourceInfo table, List<IModel> visitedModel)
		{
            // Looks the table up by identifier. If none is found, a pending drop table is adopted
            // and keeps its location; otherwise a new model is created and queued for layout.
            SimpleTableModel tableView = FindTableModel(table.Identifier);
			if (tableView == null)
			{
				if (_dropTable != null)
				{
					tableView = _dropTable;
					_dropTable = null;
				}
				else
				{
					tableView = FieldAdapter.CreateTableModel();
					_layoutedModel.Add(tableView);
				}
			}
			tableView.Identifier = table.Identifier;
			// Computed before SynchronizeTable overwrites DisplayText, so it records whether the
			// shown text changes in this pass.
			bool overrideMax = tableView.DisplayText != table.DisplayText;
			SynchronizeTable(tableView, table);

			// Field count before synchronization; a table that is newly added to the diagram
			// counts as having none.
			int oldChildCount = tableView.Children[0].Children.Count;
			if (tableView.Parent == null)
			{
				AddChild(_diagram.ModelService.RootModel, tableView);
				oldChildCount = 0;
			}
			SynchronizeFieldModel(tableView, table, visitedModel);
			
			// Resizes to fit when the field count grew from at most 7; otherwise it only adjusts
			// the maximum size when the display text changed. Example: 5 to 9 fields resizes; 10
			// to 12 does not.
			if (oldChildCount <= 7 &&
				oldChildCount < tableView.Children[0].Children.Count)
				((SimpleTableController)_diagram.ControllerService.GetControllerForModel(tableView)).AdjustSize(false);
			else if (overrideMax)
				((SimpleTableController)_diagram.ControllerService.GetControllerForModel(tableView)).AdjustMaxSize();
			visitedModel.Add(tableView);
		}

		private SimpleTableModel FindTableModel(string alias)
		{
			// The throwaway model only tells which table model type the current adapter produces.
			// A match needs the same identifier and exactly that type; null is returned otherwise.
			SimpleTableModel tmodel = FieldAdapter.CreateTableModel();

			foreach (SimpleTableModel table in GetTables())
				if (table.Identifier == alias && table.GetType() == tmodel.GetType())
					return table;
			return null;
		}

		private void SynchronizeLinkModel(JoinLinkModel link, JoinType joinType, Expression condition,  ILinkableModel outModel, ILinkableModel inModel)
		{
			// A changed join type clears the shape's hint text before the new type is stored.
			if (link.JoinType != joinType)
			{
				Controller controller = _diagram.ControllerService.GetControllerForModel(link);
				if (controller != null)
					controller.Shape.HintText = null;
				link.JoinType = joinType;
			}
			// Differing ends are applied through a MoveModel LinkCommand on the link's controller
			// rather than by assigning the ends.
			if (link.OutModel != outModel || link.InModel != inModel)
			{
				LinkCommand command = new LinkCommand(LinkCommandType.MoveModel, link, outModel, null, inModel, null);
				_diagram.ControllerService.GetControllerForModel(link).Execute(command);
			}
		}

		private bool DoSelectOrUnselectField(SelectFieldModel field)
		{
			Action<string> action;
			bool res = true;
			// The field's stored select text is tried first, and success returns at once. After a
			// failed attempt the result stays false even if the fallback below succeeds.
			if (!String.IsNullOrEmpty(field.MetaSelect))
			{
				action = new Action<string>(ActionType.SelectField, null, field.MetaSelect, string.Empty, QueryBuilder);
				if (action.Do(QueryBuilder.UndoManager) == Devart.Shell.HResult.OK)
					return true;
				res = false;
			}
			string sField = FieldName(field);
			// An aggregate wraps the qualified name. Example: aggregate SUM on field Amount of
			// table t gives SUM(t.Amount), with quoting left to the name converter.
			if (!String.IsNullOrEmpty(field.Aggregate))
				sField = String.Format("{0}({1})", field.Aggregate, sField);
			action = new Action<string>(ActionType.SelectField, null, sField, string.Empty, QueryBuilder);
			res &= action.Do(QueryBuilder.UndoManager) == Devart.Shell.HResult.OK;
			return res;
		}

		private bool DoGroupField(SelectFieldModel field)
		{
			// Adds the table-qualified field name to GROUP BY and reports whether the action
			// returned OK.
			return new Action<string>(ActionType.GroupByField, null, FieldName(field), string.Empty, QueryBuilder).Do(QueryBuilder.UndoManager) == Devart.Shell.HResult.OK;
		}

		private bool DoOrderField(SelectFieldModel field)
		{
			// The ORDER BY target is an expression that references the column source and is
			// parented to the field's FROM item, so the action can resolve which table it belongs
			// to.
			object source = GetSource(field);
			Expression target = new Expression(null);
			target.Reference = source;
			target.ParentExpression = QueryBuilder.CurrentSelectStatement.FromList.GetByAlias(((SelectTableModel)field.Parent.Parent).Identifier);
			return new Action<OrderType>(ActionType.SetOrderType, target, field.SortType, string.Empty, QueryBuilder).Do(QueryBuilder.UndoManager) == Devart.Shell.HResult.OK;
		}

		private string FieldName(SelectFieldModel field)
		{
			SimpleTableModel table = field.Parent.Parent as SimpleTableModel;
			// An asterisk field stays unquoted, so table t gives t.*; other names and the table
			// identifier are validated with escaping before Build joins them.
			string fieldName = field.IsAsterisk ? "*" : QueryBuilder.RootStatement.NameConverter.Validate(field.Name, ValidateOptions.UseSquareBracketsWithoutCheckSpecial | ValidateOptions.AddEscapeSymbols);
			return QueryBuilder.RootStatement.NameConverter.Build(QueryBuilder.RootStatement.NameConverter.Validate(table.Identifier, ValidateOptions.UseSquareBracketsWithoutCheckSpecial | ValidateOptions.AddEscapeSymbols), fieldName);
		}
		
		private int GetJoinLevel(IList<JoinItem> group, Expression operand, ref ILinkableModel model)
		{
			Guard.ArgumentNotNull(operand, "operand");
			// A single-element Multi expression, such as a parenthesized operand, is unwrapped to
			// its inner expression.
			if (operand.ExpressionType == ExpressionType.Multi)
			{
				IExpressionCollection collection = operand as IExpressionCollection;
				if (collection != null && collection.Count == 1)
					operand = collection[0] as Expression;
			}
			// A column operand must resolve to a FROM item and a table model; the guards throw
			// otherwise. Other operands, such as literals, return -1 and leave the model
			// unchanged.
			if (operand.ExpressionType == ExpressionType.ColumnReference)
			{
				FromListItem from =  SelectStatement.FindFromListItem(operand);
				Guard.ArgumentNotNull(from, "from");
				SelectTableModel table = (SelectTableModel)FindTableModel(from.GetIdentifier(IdentifierOptions.PrimaryOwnerAlias));
				Guard.ArgumentNotNull(table, "table");
				foreach (SelectFieldModel children in table.FieldsModel.Children)
					if (children.Name == operand.GetIdentifier(IdentifierOptions.PureIdentifier))
					{
						model = children;
						return GetJoinLevel(from, group);
					}
			}
			return -1;
		}

        private void SynchronizeSplitLinkModel(Expression condition, SelectTableModel outModel, SelectTableModel inModel, JoinItem join, ICollection<JoinLinkModel> linkList)
        {
            // A two-operand condition may land the link on field models; any other condition keeps
            // the link between the two table models.
            ILinkableModel outPort = outModel;
            ILinkableModel inPort = inModel;

            MultiOperation multiOp = condition as MultiOperation;
            if (multiOp != null && multiOp.Count == 2)
                FindLinkedModels(join, multiOp, ref outPort, ref inPort);

            JoinLinkModel link = new JoinLinkModel(outPort, inPort, this);
            SynchronizeLinkModel(link, join.JoinType, condition, outPort, inPort);
            linkList.Add(link);
        }

        private void SynchronizeJoin(JoinItem join, ICollection<JoinLinkModel> linkList)
        {
            SelectTableModel outters = null;
            SelectTableModel inners = null;

            outters = (SelectTableModel)FindTableModel(join.LeftJoinItem.GetIdentifier(IdentifierOptions.PrimaryOwnerAlias));
            inners = (SelectTableModel)FindTableModel(join.RightJoinItem.GetIdentifier(IdentifierOptions.PrimaryOwnerAlias));

            // A collapsed join gets one link with no condition; otherwise each condition gets its
            // own link, so a non-collapsed join without conditions draws none.
            if (IsJoinCollapsed(join))
            {
                SynchronizeSplitLinkModel(null, outters, inners, join, linkList);
                return;
            }

            foreach (Expression condition in join.Conditions)
            {
                SynchronizeSplitLinkModel(condition, outters, inners, join, linkList);
            }

        }

        private bool IsComplexJoinCondition(Expression condition)
        {
			// Complex means a NOT over a condition group, a group whose first operator is not And
			// and that has several operands (a = b OR c = d), or any operand that is complex
			// itself. a.x = b.y AND a.z = b.w is not complex.
			if (condition == null)
			    return false;
			UnaryOperation unary = condition as UnaryOperation;
			if (unary != null && StatementManipulations.IsConditionGroup(unary.Operand))
				return true;
			if (StatementManipulations.IsConditionGroup(condition))
			{
				MultiOperation multiOp = condition as MultiOperation;
				if (multiOp.Operators[0] != "And" && multiOp.Count > 1)
					return true;
                foreach (Expression operand in multiOp)
                    if (IsComplexJoinCondition(operand))
					    return true;
			}
			return false;
		}
		#endregion

		#region SelectField event handlers

		private void CutExecute(ICommand command, ref CommandStatus status, object instance)
		{
			Cut();
		}

		private void CutUpdate(ICommand command, ref CommandStatus status, object instance)
		{
			// Cut is hidden when the selection is all join links, and enabled exactly when copy
			// is.
			command.Visible = CanShowCopy;
			command.Enabled = CanCut;
		}

		private void CopyExecute(ICommand command, ref CommandStatus status, object instance)
		{
			Copy();
		}

		private void CopyUpdate(ICommand command, ref CommandStatus status, object instance)
		{
			command.Visible = CanShowCopy;
			command.Enabled = CanCopy;
		}

		private void FormPopup(object sender, DiagramPopupMenuEventArgs e)
		{
			ControllerService cs = _diagram.ControllerService;
			// The popup position is converted to screen coordinates through the statement control
			// before the menu is shown.
			Point position = _statementControl.PointToScreen(e.Position);
			Controller peek = cs.SelectionService.PrimarySelection;
			if (peek == null)
				peek = cs.RootController;
			// Climbs from the primary selection, or from the root when nothing is selected, to the
			// nearest controller that can be selected.
			while (!peek.CanSelect(SelectFlags.None) && peek.Parent != null)
				peek = peek.Parent;
			IModel[] selections = cs.SelectionService.ModelSelections;
			object[] objects;
			// On the root, or with no selection, the objects are the root model and the click
			// position; PasteExecute later reads that trailing Point. Otherwise each selection is
			// mapped through GetSource, falling back to the model.
			if (peek == cs.RootController || selections == null)
				objects = new object[] { _diagram.ModelService.RootModel, e.Position };
			else
			{
				objects = new object[selections.Length];
				for (int i = 0; i < selections.Length; i++)
				{
					objects[i] = GetSource(selections[i]);
					if (objects[i] == null)
						objects[i] = selections[i];
				}
			}
			ServiceManager.CommandBars.ShowPopup(position, objects, this);
		}

		private void FormatLinkTooltip(ICommand command)
		{
			IModel[] selections = _diagram.ControllerService.SelectionService.ModelSelections;
			SelectTableModel table = null;
			if (selections != null && selections.Length != 0)
			{
				// Exactly one selected join link supplies the table name: its out table for
				// LeftJoin, its right table for RightJoin. A second link resets it, so the
				// bracketed placeholder text is used.
				for (int i = 0; i < selections.Length; i++)
				{
					JoinLinkModel link = selections[i] as JoinLinkModel;
					if (link != null)
					{
						if (table != null)
						{
							table = null;
							break;
						}
						if (command.Name == "LeftJoin")
							table = link.OutTable;
						else if (command.Name == "RightJoin")
							table = link.RightTable;
					}
				}
			}
			string tableName = table != null ? table.Identifier : command.Name == "LeftJoin" ? QueryBuilderSR.TableInBracketsLeft : QueryBuilderSR.TableInBracketsRight;
			command.Text = command.ToolTip = String.Format(CultureInfo.CurrentCulture, QueryBuilderSR.SelectAllRows, tableName);
		}

		private void PasteExecute(ICommand command, ref CommandStatus status, object instance)
		{
			Point point = Point.Empty;
			object[] popupObjects = instance as object[];
			// A Point arrives only from the root popup; otherwise the empty point makes Paste use
			// the action's default placement.
			if (popupObjects != null && popupObjects[popupObjects.Length - 1] is Point)
				point = (Point)popupObjects[popupObjects.Length - 1];
			Paste(point);
		}

		private void PasteUpdate(ICommand command, ref CommandStatus status, object instance)
		{
			command.Visible = CanShowPast;
			command.Enabled = CanPaste;
		}

		private void DeleteExecute(ICommand command, ref CommandStatus status, object instance)
		{
			_diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(DeleteAction)).Execute();
		} 
		
		private void DeleteUpdate(ICommand command, ref CommandStatus status, object instance)
		{
			Action action = _diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(DeleteAction));
			// Works only while the diagram control holds focus. Delete is disabled for pure field
			// selections and for mixed selections with fields, and RemoveFromDiagram is hidden
			// whenever disabled.
			if (!_diagram.ViewService.DrawService.DiagramControl.ContainsFocus)
				status = CommandStatus.Unsupported;
			command.Enabled = status == CommandStatus.Supported && action.Visible && action.Enabled &&
				 DiagramSelectionType != DiagramSelectionType.Fields && 
				DiagramSelectionType != DiagramSelectionType.GenericWithFields;
			if(command.Name == "RemoveFromDiagram")
				command.Visible = command.Enabled;
		}

		#region JoinOperations
		private void SelectLeftAllItemsExecute(ICommand command, ref CommandStatus status, object instance)
		{
			// The first invoked object must be a join link. A link without a condition asks for
			// confirmation first, since the join would be invalid.
			IList instances = instance as IList;
			JoinLinkModel firstSel = instances != null ? (JoinLinkModel)instances[0] : null;
			if (firstSel != null && firstSel.Condition == null && !ServiceManager.Messages.AskQuestion(null, QueryBuilderSR.AskCreateInvalidJoin))
				return;
			SetJoinTypeAction action = (SetJoinTypeAction)_diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SetJoinTypeAction));
			// Toggles: an unchecked command sets LEFT JOIN, while a checked one clears it. The
			// joins the active SQL syntax supports are handed to the action.
			action.Set = !command.Checked;
			action.JoinType = JoinType.LeftJoin;
			action.SupportedJoins = (QueryBuilder.GetActiveSqlSupport().SyntaxSchema as SqlSyntaxSchema).Joins as IList<JoinType>;
			action.Execute();
		}

		private void SelectLeftAllItemsUpdate(ICommand command, ref CommandStatus status, object instance)
		{
			// Enabled for a single selected join link when LEFT JOIN can be added (not already
			// included, not cartesian) or is already included and can be removed; checked in the
			// second case.
			bool conditionsSupport = IsLinkSelectionJoinSupported(JoinType.LeftJoin);

			bool currentSupport = IsSelectionJoinIncluded(JoinType.LeftJoin);

            FormatLinkTooltip(command);
            IModel[] selections = _diagram.ControllerService.SelectionService.ModelSelections;
			bool singleLinkSelection = selections != null && selections.Length == 1;

			command.Enabled = singleLinkSelection && DiagramSelectionType == DiagramSelectionType.JoinLinks && (conditionsSupport || currentSupport);

			command.Checked = command.Enabled && currentSupport;
		}

		private void SelectRightAllItemsExecute(ICommand command, ref CommandStatus status, object instance)
		{
			IList instances = instance as IList;
			// Mirrors the LEFT JOIN handler: the first invoked object must be a join link, and a
			// link without a condition asks for confirmation.
			JoinLinkModel firstSel = instances != null ? (JoinLinkModel)instances[0] : null;
			if (firstSel != null && firstSel.Condition == null && !ServiceManager.Messages.AskQuestion(null, QueryBuilderSR.AskCreateInvalidJoin))
				return;
			SetJoinTypeAction action = (SetJoinTypeAction)_diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SetJoinTypeAction));
			action.Set = !command.Checked;
			action.JoinType = JoinType.RightJoin;
			action.SupportedJoins = (QueryBuilder.GetActiveSqlSupport().SyntaxSchema as SqlSyntaxSchema).Joins as IList<JoinType>;
			action.Execute();
		}

		private void SelectRightAllItemsUpdate(ICommand command, ref CommandStatus status, object instance)
		{
			// Same rules as LEFT JOIN applied to RIGHT JOIN: a single selected link that can take
			// the join type or already has it.
			var conditionsSupport = IsLinkSelectionJoinSupported(JoinType.RightJoin);

			var currentSupport = IsSelectionJoinIncluded(JoinType.RightJoin);

            FormatLinkTooltip(command);

			IModel[] selections = _diagram.ControllerService.SelectionService.ModelSelections;
			bool singleLinkSelection = selections != null && selections.Length == 1;

			command.Enabled = singleLinkSelection && DiagramSelectionType == DiagramSelectionType.JoinLinks && (conditionsSupport || currentSupport);
			command.Checked = command.Enabled && currentSupport;
        }
        #endregion

        #region Statement Operations
        private void SortAscExecute(ICommand command, ref CommandStatus status, object instance)
		{
			OrderAscFieldAction action = (OrderAscFieldAction)_diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(OrderAscFieldAction));
			// Toggles: ascending order is switched off only when every selected field already
			// sorts ascending.
			action.TurnOn = !IsAllFieldHaveOrder(OrderType.Asc);
			action.Execute();
		}

		private void SortDescExecute(ICommand command, ref CommandStatus status, object instance)
		{
			OrderDescFieldAction action = (OrderDescFieldAction)_diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(OrderDescFieldAction));
			// Toggles: descending order is switched off only when every selected field already
			// sorts descending.
			action.TurnOn = !IsAllFieldHaveOrder(OrderType.Desc);
			action.Execute();
		}

        private void SortingUpdate(ICommand command, ref CommandStatus status, object instance)
        {
            bool toggle = command.Name == "SortAsc";

            // Sorting is hidden outside Select and Insert designs.
            if (Statement == null || (Statement.StatementType != DesignStatementType.Select && Statement.StatementType != DesignStatementType.Insert))
            {
                command.Visible = false;
                return;
            }

            bool asteriskSelected = false;

            ICollection<IModel> selection = _diagram.ControllerService.SelectionService.ModelSelections;

            if (selection != null)
            {
                foreach (IModel item in selection)
                {
                    SelectFieldModel field = item as SelectFieldModel;
                    if (field != null && field.IsAsterisk )
                    {
                        asteriskSelected = true;
                        break;
                    }
                }
            }

            // Enabled only for a pure field selection without the asterisk field, and checked when
            // all those fields already use this command's order.
            command.Enabled = (DiagramSelectionType == DiagramSelectionType.Fields && !asteriskSelected);
            command.Checked = command.Enabled && IsAllFieldHaveOrder(toggle ? OrderType.Asc : OrderType.Desc);
        }

		private void AddToOutputExecute(ICommand command, ref CommandStatus status, object instance)
		{
			Action action;
			// Checked means every selected field is already in the output, so invoking the command
			// removes them.
			if (command.Checked)
				action = _diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(UnselectFieldAction));
			else
                 action = _diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SelectFieldAction));
            action.Execute();
		}

        private void AddToOutputUpdate(ICommand command, ref CommandStatus status, object instance)
		{
			Action selectFieldAction = _diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SelectFieldAction));
			_diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(UnselectFieldAction));
			// Checked starts true and is cleared at the first selected field not in the output;
			// the loop stops at the first non-field model.
			command.Enabled = command.Visible = selectFieldAction.Enabled && selectFieldAction.Visible;
            command.Checked = command.Enabled;
            if (!command.Enabled)
			    return;

			foreach (IModel model in _diagram.ControllerService.SelectionService.ModelSelections)
			{
				if (!(model is IFieldModel))
                    break;
				if (!(model as IFieldModel).Selected)
				{
					command.Checked = false;
				    return;
				}
			}
			return;
		}

		#endregion

		#region Arrange command handlers
        private void ShowTableGridUpdate(ICommand command, ref CommandStatus status, object instance)
		{
            // Shown for table, link and mixed selections, but not for pure field selections or an
            // empty selection.
            command.Visible = command.Enabled = 
                DiagramSelectionType != DiagramSelectionType.Fields &&
				DiagramSelectionType != DiagramSelectionType.None;
		}

		private void EnableCommandUpdate(ICommand command, ref CommandStatus status, object instance)
		{
			command.Visible = command.Enabled = true;
		}

		private void ArrangeAllExecute(ICommand command, ref CommandStatus status, object instance)
		{
			_diagram.ControllerService.LayoutService.Layout();
		}

		private void ArrangeAllUpdate(ICommand command, ref CommandStatus status, object instance)
		{
			// Arranging is offered only when the root has any child, table or link.
			bool enabled = _diagram.ModelService.RootModel.Children.Count > 0;

			command.Enabled = enabled;
			command.Visible = enabled;
		}
		#endregion

		#region Link command handlers
		private void ChangeLinkVisibilityExecute(ICommand command, ref CommandStatus status, object instance)
		{
		}

		private void ChangeLinkVisibilityUpdate(ICommand command, ref CommandStatus status, object instance)
		{
            command.Enabled = command.Visible = DiagramSelectionType == DiagramSelectionType.JoinLinks;
		}
		#endregion

		#region Link visibility command handlers
		private void HideAllLinksExecute(ICommand command, ref CommandStatus status, object instance)
		{
		}

		private void HideAllLinksUpdate(ICommand command, ref CommandStatus status, object instance)
		{
            command.Enabled = command.Visible = DiagramSelectionType == DiagramSelectionType.JoinLinks;
		}
		#endregion

		#region Subquery command handlers

		private void ParentQueryUpdate(ICommand command, ref CommandStatus status, object instance)
		{
			// Enabled only while a nested statement, not the root one, is being edited.
			command.Enabled = QueryBuilder.CurrentStatement != QueryBuilder.RootStatement && QueryBuilder.RootStatement != null;
		}

		private void ParentQueryExecute(ICommand command, ref CommandStatus status, object instance)
		{
			_statementControl.NavigateUpper();
		}

		private void EditInnerStatementExecute(ICommand command, ref CommandStatus status, object instance)
		{
			// The first invoked object is expected to be the subquery, which opens on its own
			// page.
			SelectStatement statement = ((IList)instance)[0] as SelectStatement;
			QueryBuilder.OpenQueryPage(statement, true);
		}

		private void ExecuteInnerStatementExecute(ICommand command, ref CommandStatus status, object instance)
		{
			QueryBuilder.ExecuteStatement(((StatementBase)((IList)instance)[0]), null);
		}
		#endregion

		#region SelectField command handlers

		private void RemoveFilterExecute(ICommand command, ref CommandStatus status, object instance)
		{
			// Each selected field with a filter gets a removal action from the current adapter; a
			// null action means the adapter has nothing to remove.
			foreach (IModel item in _diagram.ControllerService.SelectionService.ModelSelections)
			{
				IFieldModel field = item as IFieldModel;
				if (field != null && !string.IsNullOrEmpty(field.Filter))
                {
                    ISelectStatementUndoUnit action = FieldAdapter.CreateRemoveFilterAction(field);
                    if (action != null)
                        QueryBuilder.DoAction(action);
                }
			}
		}

		private void RemoveFilterUpdate(ICommand command, ref CommandStatus status, object instance)
		{
            // Hidden unless the selection is pure fields. It then stays hidden unless some field
            // is not the all-columns field, and is enabled when any field has a filter.
            command.Visible = DiagramSelectionType == DiagramSelectionType.Fields;
			if (!command.Visible)
				return;

			command.Enabled = false;
            command.Visible = false;
			foreach (IModel item in _diagram.ControllerService.SelectionService.ModelSelections)
			{
				IFieldModel field = item as IFieldModel;
				if (field != null)
				{
					if (!String.IsNullOrEmpty(field.Filter))
						command.Enabled = true;
                    if (field.Name != DbStringsRes.AllColumns)
                        command.Visible = true;

				}
			}
		}

		#endregion

		private bool IsSource(SimpleTableModel model)
		{
			// True when the table's source is not a database object, for example a subquery
			// source, or a model with no source at all.
			return model != null && ((GetSource(model)) as IDbObject) == null;
		}

		#region Document outline command handlers
		private void ShowPropertiesUpdate(ICommand command, ref CommandStatus status, object instance)
		{
			command.Text = DbStringsRes.PropertiesCaption;
			// Properties are offered only while the query builder has a document.
			command.Enabled = command.Visible = (QueryBuilder.Document != null);
		}

		private void ShowPropertiesExecute(ICommand command, ref CommandStatus status, object instance)
		{
			ServiceManager.PropertyBrowser.Window.Activate();
		}

		private void SyncDocOutlineUpdate(ICommand command, ref CommandStatus status, object instance)
		{
			command.Enabled = command.Visible = true;
		}

		private void SyncDocOutlineExecute(ICommand command, ref CommandStatus status, object instance)
		{
            IToolWindow toolWindow = ServiceManager.Windows.FindToolWindow(ToolWindows.Outline);
			if (toolWindow != null)
                toolWindow.Activate();
		}
		#endregion
		#endregion

		#region Command routing
		public override CommandStatus UpdateCommand(ICommand command, object instance)
		{
			// Context commands are answered by the statement control, and join commands also get
			// their tooltip refreshed. DesignType* commands go to the query builder; all others go
			// to the base provider.
			if (_contextCommands.Contains(command.Name))
			{
				CommandStatus status = _statementControl.UpdateCommand(command, instance);
				if (command.Name == "LeftJoin" || command.Name == "RightJoin")
					FormatLinkTooltip(command);
				return status;
			}
			if (command.Name.StartsWith("DesignType", StringComparison.Ordinal))
				return QueryBuilder.UpdateCommand(command, instance);
			return base.UpdateCommand(command, instance);
		}

		public override CommandStatus InvokeCommand(ICommand command, object instance)
		{
			// Invocation follows the same routing as UpdateCommand.
			if (_contextCommands.Contains(command.Name))
				return _statementControl.InvokeCommand(command, instance);
			if (command.Name.StartsWith("DesignType", StringComparison.Ordinal))
				return QueryBuilder.InvokeCommand(command, instance);
			return base.InvokeCommand(command, instance);
		}

		private bool IsSupportedObject(object item)
		{
			// Database objects are supported when their type is in the query builder's supported
			// list; other objects are supported only when they are SELECT statements.
			IDbObject dbObject = item as IDbObject;
			if (dbObject == null)
				return item is SelectStatement;
			return Array.FindIndex(QueryBuilder.SupportedObjectTypes, objectType => objectType == dbObject.ObjectType) >= 0;
		}

		protected override bool IsCommandInfoValid(CommandInfo info, object objectItem, ICommand command)
		{
			// A concrete command is always valid; the checks below apply only to command info
			// evaluated against popup objects. A single object is wrapped into a one-item list.
			if (command != null)
				return true;
			IList items = objectItem as IList;
			if (items == null)
				items = new object[] { objectItem };

			bool valid = true;
			// Counted first, because the subquery commands accept exactly one subquery among the
			// objects.
			int subqueryCount = 0;
			foreach (object item in items)
			{
				if (item is SelectStatement || item is SimpleTableModel && (item as SimpleTableModel).TableType == TableSourceType.SubqueryColumnInfo)
					subqueryCount++;
			}

			foreach (object item in items)
			{
				// The click position added by FormPopup is skipped by every rule.
				if (item is Point)
					continue;
				bool isSelect = item is SelectStatement;
				bool isSupported = IsSupportedObject(item);
				bool isColumn = item is IDbColumn || item is SelectListItem;
				IFieldModel field = item as IFieldModel;
				SimpleTableModel table = item as SimpleTableModel;
				bool isSubquery = isSelect || table != null && table.TableType == TableSourceType.SubqueryColumnInfo;

				switch (info.Command.Name)
				{
					case "BringToFront":
					case "SendToBack":
						// For BringToFront, SendToBack, LayoutDiagram, ShowProperties and
						// SyncDocOutline the value is reassigned per item, so the last item
						// decides. The other cases AND across all items, and commands not listed
						// stay valid.
						valid = isSupported || table != null;
						break;
					case "SelectAllColumns":
					case "UnselectAllColumns":
						valid &= isSupported || table != null;
						break;
					case "WrapToSubQuery":
						valid &= CanWrapToSubQuery;
						break;
					case "EditSubQuery":
						if (!valid)
							break;
						if (subqueryCount > 1)
						{
							valid = false;
							break;
						}
						if (!isSubquery)
							valid = false;
						break;
					case "ExecuteSubQuery":
						// In Insert designs, database objects cannot be executed as subqueries.
						if (QueryBuilder.CurrentStatementType == DesignStatementType.Insert)
							valid &= !(item is IDbObject);
						if (!valid)
							break;
						if (subqueryCount > 1)
						{
							valid = false;
							break;
						}
						if (!isSubquery)
							valid = false;
						break;
					case "WrapToInsert":
						valid &= CanWrapToInsert;
						break;
					case "SortAsc":
					case "SortDesc":
						valid &= isColumn;
						break;
					case "AddToOutput":
						valid &= isColumn || field != null;
						break;
					case "LeftJoin":
					case "RightJoin":
						valid &= item is JoinLinkModel;
						break;
					case "Execute":
					case "GroupBy":
					case "ShowTabbedEditor":
					case "ExecuteCurrent":
					case "CreateSubquery":
						valid &= item is RootModel;
						break;
					case "LayoutDiagram":
						// Layout is refused for columns and links, and for the all-columns field;
						// any other field or non-field object allows it.
						if (isColumn || item is JoinLinkModel)
							valid = false;
						else if (field == null)
							valid = true;
						else
							valid = field.Name != DbStringsRes.AllColumns;
						break;
					case "ShowProperties":
						valid = field == null || field.Name != DbStringsRes.AllColumns || items.Count == 1;
						break;
					case "SyncDocOutline":
						// Valid for a single object, or for the root model together with its popup
						// position.
						valid = items.Count == 1 || items.Count == 2 && items[0] is RootModel && items[1] is Point;
						break;
				}
			}
			return valid;
		}

		protected override void Initialize(string commandGroup, string commandPrefix)
		{
			// Base setup runs first. Subquery commands join the forwarded list only when that
			// feature is available, and DesignType commands are registered only when the language
			// service supports DML expressions.
			base.Initialize(commandGroup, commandPrefix);
			_contextCommands = new List<string>(new string[] { "ShowProperties", "SyncDocOutline", "LayoutDiagram", "RemoveFromDiagram", "SelectAllColumns", "UnselectAllColumns", "BringToFront", "SendToBack", "AlignToGrid", "SortAsc", "SortDesc", "AddToOutput", "LeftJoin", "RightJoin", "Execute", "ExecuteCurrent", "GroupBy", "ShowTabbedEditor", "RemoveFilter", "ShowOptions" });
			if (ServiceManager.Features.IsAvailable("QueryBuilderSubQueries"))
				_contextCommands.AddRange(new string[] { "CreateSubquery", "EditSubQuery", "ExecuteSubQuery", "WrapToSubQuery", "WrapToInsert" });

			RegisterCommandInfo("ShowProperties", "Standard", 5020, CommandBarControlType.Button);
			RegisterCommandInfo("ExportToImage", "Diagram", 5015, CommandBarControlType.Button);
			RegisterCommandInfo("LayoutDiagram", "Diagram", 220, CommandBarControlType.Button);
			RegisterCommandInfo("RemoveFromDiagram", "Diagram", 5010, CommandBarControlType.Button);
			RegisterCommandInfo("ShowOptions", "QueryBuilder", 5110, CommandBarControlType.Button);
			if (ServiceManager.Features.IsAvailable("DocumentOutline"))
				RegisterCommandInfo("SyncDocOutline", "SytaTor", 5019, CommandBarControlType.Button);
			RegisterCommandInfo("SelectAllColumns", "QueryBuilder", 410, CommandBarControlType.Button);
			RegisterCommandInfo("UnselectAllColumns", "QueryBuilder", 420, CommandBarControlType.Button);
			RegisterCommandInfo("BringToFront", "Diagram", 200, CommandBarControlType.Button);
			RegisterCommandInfo("SendToBack", "Diagram", 210, CommandBarControlType.Button);
			RegisterCommandInfo("AlignToGrid", "Diagram", 310, CommandBarControlType.Button);
			if (QueryBuilder.LanguageService != null && ((LanguageServiceBase)QueryBuilder.LanguageService).SupportsDmlExpressions)
			{
				RegisterCommandInfo("DesignType", "QueryBuilder", 105, CommandBarControlType.Popup);
				RegisterCommandInfo("DesignTypeSelect", "QueryBuilder", "DesignType", "QueryBuilder", 10, CommandBarControlType.Button);
				RegisterCommandInfo("DesignTypeInsertResults", "QueryBuilder", "DesignType", "QueryBuilder", 20, CommandBarControlType.Button);
				RegisterCommandInfo("DesignTypeInsertValues", "QueryBuilder", "DesignType", "QueryBuilder", 30, CommandBarControlType.Button);
				RegisterCommandInfo("DesignTypeUpdate", "QueryBuilder", "DesignType", "QueryBuilder", 40, CommandBarControlType.Button);
				RegisterCommandInfo("DesignTypeDelete", "QueryBuilder", "DesignType", "QueryBuilder", 50, CommandBarControlType.Button);
			}
			if (ServiceManager.Features.IsAvailable("QueryBuilderSubQueries"))
			{
				RegisterCommandInfo("EditSubQuery", "QueryBuilder", 110, CommandBarControlType.Button);
				RegisterCommandInfo("ExecuteSubQuery", "QueryBuilder", 115, CommandBarControlType.Button);
				RegisterCommandInfo("CreateSubquery", "QueryBuilder", 140, CommandBarControlType.Button);
				RegisterCommandInfo("WrapToSubQuery", "QueryBuilder", 430, CommandBarControlType.Button);
				if (QueryBuilder.LanguageService != null && ((LanguageServiceBase)QueryBuilder.LanguageService).SupportsDmlExpressions)
					RegisterCommandInfo("WrapToInsert", "QueryBuilder", 440, CommandBarControlType.Button);
			}
			RegisterCommandInfo("SortAsc", "QueryBuilder", 110, CommandBarControlType.Button);
			RegisterCommandInfo("SortDesc", "QueryBuilder", 120, CommandBarControlType.Button);
			RegisterCommandInfo("AddToOutput", "QueryBuilder", 130, CommandBarControlType.Button);
			RegisterCommandInfo("RemoveFilter", "QueryBuilder", 140, CommandBarControlType.Button);
			RegisterCommandInfo("LeftJoin", "QueryBuilder", 310, CommandBarControlType.Button);
			RegisterCommandInfo("RightJoin", "QueryBuilder", 320, CommandBarControlType.Button);
			RegisterCommandInfo("Execute", "Document", 110, CommandBarControlType.Button);
			RegisterCommandInfo("ExecuteCurrent", "Document", 110, CommandBarControlType.Button);
			RegisterCommandInfo("GroupBy", "QueryBuilder", 120, CommandBarControlType.Button);
			RegisterCommandInfo("ShowTabbedEditor", "QueryBuilder", 130, CommandBarControlType.Button);
			RegisterCommandInfo("Cut", "Standard", 4960, CommandBarControlType.Button);
			RegisterCommandInfo("Copy", "Standard", 4970, CommandBarControlType.Button);
			RegisterCommandInfo("Paste", "Standard", 4980, CommandBarControlType.Button);
		}
		#endregion

		#region data routine
		internal IModel GetFocusedModel()
		{
			// Climbs from the focused controller to the first one that has a model; null when
			// there is none.
			Controller peek = _diagram.ControllerService.SelectionService.FocusedController;
			while (true)
			{
				if (peek == null || peek.Model != null)
					break; 
				peek = peek.Parent;
			}
			if (peek == null)
				return null;
			return peek.Model;
		}

		private void RegisterCommands()
		{
			// The handler object is created with the diagram, statement control and this adapter
			// and is not stored here.
			new DiagramCommandHandlers(_diagram, _statementControl, this);

			// Most handlers are registered on the statement control; Cut, Copy and Paste are
			// registered on this provider itself.
			ICommandTarget commandTarget = _statementControl;
			commandTarget.RegisterCommandHandlers("SelectAll", "Standard", new CommandHandler(SelectAllExecute), new CommandHandler(SelectAllUpdate));
            commandTarget.RegisterCommandHandlers("SortAsc", "QueryBuilder", new CommandHandler(SortAscExecute), new CommandHandler(SortingUpdate));
            commandTarget.RegisterCommandHandlers("SortDesc", "QueryBuilder", new CommandHandler(SortDescExecute), new CommandHandler(SortingUpdate));
            commandTarget.RegisterCommandHandlers("AddToOutput", "QueryBuilder", new CommandHandler(AddToOutputExecute), new CommandHandler(AddToOutputUpdate));
			commandTarget.RegisterCommandHandlers("LeftJoin", "QueryBuilder", new CommandHandler(SelectLeftAllItemsExecute), new CommandHandler(SelectLeftAllItemsUpdate));
			commandTarget.RegisterCommandHandlers("RightJoin", "QueryBuilder", new CommandHandler(SelectRightAllItemsExecute), new CommandHandler(SelectRightAllItemsUpdate));
            commandTarget.RegisterCommandHandlers("SelectAllColumns", "QueryBuilder", new CommandHandler(SelectAllColumnsExecute), new CommandHandler(SelectAllColumnsUpdate));
			commandTarget.RegisterCommandHandlers("UnselectAllColumns", "QueryBuilder", new CommandHandler(UnselectAllColumnsExecute), new CommandHandler(ClearAllColumnSelectionUpdate));
			commandTarget.RegisterCommandHandlers("RemoveFromDiagram", "Diagram", new CommandHandler(DeleteExecute), new CommandHandler(DeleteUpdate));
			if (ServiceManager.Features.IsAvailable("QueryBuilderSubQueries"))
			{
				commandTarget.RegisterCommandHandlers("ParentQuery", "QueryBuilder", new CommandHandler(ParentQueryExecute), new CommandHandler(ParentQueryUpdate));
				commandTarget.RegisterCommandHandlers("EditSubQuery", "QueryBuilder", new CommandHandler(EditInnerStatementExecute), null);
				commandTarget.RegisterCommandHandlers("ExecuteSubQuery", "QueryBuilder", new CommandHandler(ExecuteInnerStatementExecute), null);
			}
			commandTarget.RegisterCommandHandlers("RemoveFilter", "QueryBuilder", new CommandHandler(RemoveFilterExecute), new CommandHandler(RemoveFilterUpdate));
			commandTarget.RegisterCommandHandlers("ShowOptions", "QueryBuilder", new CommandHandler(ShowOptionsExecute), null);
            if (ServiceManager.Features.IsAvailable("DocumentOutline"))
            {
                commandTarget.RegisterCommandHandlers("ShowProperties", "Standard", new CommandHandler(ShowPropertiesExecute), new CommandHandler(ShowPropertiesUpdate));
                commandTarget.RegisterCommandHandlers("SyncDocOutline", "SytaTor", new CommandHandler(SyncDocOutlineExecute), new CommandHandler(SyncDocOutlineUpdate));
            }
			RegisterCommandHandlers("Cut", "Standard", new CommandHandler(CutExecute), new CommandHandler(CutUpdate));
			RegisterCommandHandlers("Copy", "Standard", new CommandHandler(CopyExecute), new CommandHandler(CopyUpdate));
			RegisterCommandHandlers("Paste", "Standard", new CommandHandler(PasteExecute), new CommandHandler(PasteUpdate));
		}

		private bool IsAllFieldHaveOrder(OrderType sortType)
		{
			// Stops at the first non-select-field model, keeping the result; a selection with no
			// field models therefore reports true.
			IModel[] en = _diagram.ControllerService.SelectionService.ModelSelections;
			bool res = true;
			foreach (IModel model in en)
			{
				SelectFieldModel selectField = model as SelectFieldModel;
				if (selectField == null)
					break;
				if (selectField.SortType != sortType )
				{
					res = false;
					break;
				}
			}
			return res;
		}

		private bool IsSelectionJoinIncluded(JoinType joinType)
		{
			// Null selection gives false. Every selected link must include the join type, and the
			// loop stops at the first non-link model.
			IModel[] en = _diagram.ControllerService.SelectionService.ModelSelections;
			
			if (en == null)
				return false;

			bool res = true;
			foreach (IModel model in en)
			{
				JoinLinkModel link = model as JoinLinkModel;
				if (link == null)
					break;
				if (!JoinHelper.IsIncluded(link.JoinType, joinType))
				{
					res = false;
					break;
				}
			}
			return res;
		}

        private bool IsLinkSelectionJoinSupported(JoinType joinType)
        {
            // Supported only when the join type is not already included and no selected link uses
            // a cartesian join type.
            if (IsSelectionJoinIncluded(joinType))
                return false;

            IModel[] en = _diagram.ControllerService.SelectionService.ModelSelections;

            if (en == null)
                return false;

            bool res = true;
            foreach (IModel model in en)
            {
                JoinLinkModel link = model as JoinLinkModel;
                if (link == null)
                    break;
                if (Statement.Analyzer.StatementSupport.GetJoinCondition(link.JoinType) == JoinCondition.Cartesian)
                {
                    res = false;
                    break;
                }
            }

            return res;
        }

		private bool IsAllColumnInListSelected(bool select)
		{
			// Index 0 of each fields container is skipped. With select true, it reports false if
			// any other field is unselected; with select false, false if any is selected. It stops
			// at the first non-table model.
			foreach (IModel model in _diagram.ControllerService.SelectionService.ModelSelections)
			{
				SimpleTableModel tableModel = model as SimpleTableModel;
				if (tableModel == null)
					break;
				IModel fieldsModel = tableModel.Children[0];
				for (int i = 1; i < fieldsModel.Children.Count; i++)
					if ((!(fieldsModel.Children[i] as IFieldModel).Selected) == select)
						return false;
				
			}
			return true;
		}

		#region Common diagram command handlers

		private void ShowOptionsExecute(ICommand command, ref CommandStatus status, object instance)
		{
			ServiceManager.Options.EditOptions("QueryBuilder\\General");
		}

		/// <summary> Toggles selection of all controllers in the diagram. </summary>
		private void SelectAllExecute(ICommand command, ref CommandStatus status, object instance)
		{
            // When a text box holds focus, the command reports Unsupported and leaves the diagram
            // selection untouched.
            if (System.Windows.Forms.Control.FromHandle(UnsafeNativeMethods.GetFocus()) is TextBoxBase)
            {
                status = CommandStatus.Unsupported;
                return;
            }
			_diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(SelectAllAction)).Execute();
            status = CommandStatus.Supported;

        }

        private void SelectAllUpdate(ICommand command, ref CommandStatus status, object instance)
        {
            command.Visible = command.Enabled = true;
            status = CommandStatus.Supported;
        }

        private void SelectAllColumnsExecute(ICommand command, ref CommandStatus status, object instance)
        {
            List<ISelectStatementUndoUnit> actions = new List<ISelectStatementUndoUnit>();
            // The foreach casts every selection to SimpleTableModel; the update handler enables
            // this only for pure table selections. Special and already selected fields are
            // skipped, and all actions run as one batch.
            foreach (SimpleTableModel table in _diagram.ControllerService.SelectionService.ModelSelections)
            {
                for (int i = 0; i < table.Children[0].Children.Count; i++)
                {
                    IFieldModel field = table.Children[0].Children[i] as IFieldModel;
                    if (!field.Selected && !field.IsSpecial)
                        actions.Add(FieldAdapter.CreateSelectionAction(field, true));
                }
            }
            QueryBuilder.ExecuteActions(actions);
        }

		private void SelectAllColumnsUpdate(ICommand command, ref CommandStatus status, object instance)
		{
            // Enabled outside RawInsert designs for a pure table selection in which some field is
            // still unselected.
            command.Enabled = Statement != null && Statement.StatementType != DesignStatementType.RawInsert &&
                        DiagramSelectionType == DiagramSelectionType.Tables &&
                        !IsAllColumnInListSelected(true);

            command.Visible = true;
		}

		private void UnselectAllColumnsExecute(ICommand command, ref CommandStatus status, object instance)
		{
            List<ISelectStatementUndoUnit> actions = new List<ISelectStatementUndoUnit>();
            // Same batch as select-all, but for selected non-special fields, each turned off.
            foreach (SimpleTableModel table in _diagram.ControllerService.SelectionService.ModelSelections)
            {
                for (int i = 0; i < table.Children[0].Children.Count; i++)
                {
                    IFieldModel field = table.Children[0].Children[i] as IFieldModel;
                    if (field.Selected && !field.IsSpecial)
                        actions.Add(FieldAdapter.CreateSelectionAction(field, false));
                }
            }
            QueryBuilder.ExecuteActions(actions);
		}

        private void ClearAllColumnSelectionUpdate(ICommand command, ref CommandStatus status, object instance)
        {
            // Enabled outside RawInsert designs for a pure table selection in which some field is
            // still selected.
            command.Enabled = Statement != null && Statement.StatementType != DesignStatementType.RawInsert &&
                    DiagramSelectionType == DiagramSelectionType.Tables &&
                    !IsAllColumnInListSelected(false);
            command.Visible = true;
        }

		#endregion

		private void SelectionService_FocusChanged(object sender, EventArgs e)
		{
			QueryBuilder.UpdateProperties();
		}
		#endregion

		internal void Paste(Point to)
		{
			// The diagram's own paste wins when enabled, at the given point converted to world
			// coordinates, or at the action's default place for an empty point.
			Action action = _diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(PasteAction));
			if (action.Enabled)
			{
				if (to.IsEmpty)
					action.Execute();
				else
					((PasteAction)action).Execute(_diagram.ViewService.ViewUtils.ScreenToWorldPoint(to));
				return;
			}

			// Handle the clipboard's data object
			IList<string> ids = null;
			string id = null;
			IDataObject dataObject = MiscUtils.GetDataFromClipboard();
			if (dataObject != null)
			{
				if (dataObject.GetDataPresent("CF_DATA_OBJECT_IDS"))
					ids = dataObject.GetData("CF_DATA_OBJECT_IDS") as IList<string>;
				else if (dataObject.GetDataPresent("CF_DATA_OBJECT_ID"))
					id = dataObject.GetData("CF_DATA_OBJECT_ID") as string;
			}
			if (ids != null)
			{
				PasteTables(ids);
				return;
			}

			if (!String.IsNullOrEmpty(id))
			{
				_dropTable = FieldAdapter.CreateTableModel();
				_dropTable.Location = _diagram.ViewService.ViewUtils.ScreenToWorldPoint(to);
				PasteTable(id);
			}
		}

		internal bool PasteTables(IList<string> dbObjectMonikers)
		{
			// With the limit feature on, existing FROM items plus the new objects must not exceed
			// the limit; the message shows it and nothing is pasted.
			if (ServiceManager.Features.IsAvailable("QueryBuilderObjectNumbersLimit"))
			{
				if (SelectStatement.FromList.Count + dbObjectMonikers.Count > CommonConstants.QueryBuilderObjectNumbersLimit)
				{
					ServiceManager.Messages.ShowInformation(null, String.Format(QueryBuilderSR.ObjectNumbersLimitMessage, CommonConstants.QueryBuilderObjectNumbersLimit));
					return false;
				}
			}
			ISchemaObjectNameConverter nameConverter = QueryBuilder.RootStatement.NameConverter;
			IDbObjectDescriber describer = ServiceManager.GetContainer(QueryBuilder.ConnectionSupport.Provider).Resolve<IDbObjectDescriber>();

			describer.ForceRefresh = false;
			describer.ConnectionSupport = QueryBuilder.ConnectionSupport;
			describer.DatabaseName = QueryBuilder.ConnectionSupport.Database;

			var lst = new List<IDbObject>();
			string dataConnectionName = null;
			// Consecutive monikers with the same first part are described as one batch. Example:
			// A1, A2, B1 describe [A1, A2] under A and then [B1] under B; the first moniker always
			// starts a batch because the name starts as null.
			for (int i = 0; i < dbObjectMonikers.Count; i++)
			{
				string[] objParts = DocumentUtils.SplitMoniker(dbObjectMonikers[i], nameConverter.IdentQuoteBegin, nameConverter.IdentQuoteEnd);
				if (dataConnectionName != objParts[0])
				{
					if (lst.Count > 0)
					{
						FillFieldsAndConstraints(describer, lst.ToArray(), QueryBuilder.RootStatement.Analyzer.StatementSupport.GetGroupsToDescribe(dataConnectionName), dataConnectionName);
						lst.Clear();
					}
					dataConnectionName = objParts[0];
				}
				lst.Add(QueryBuilder.ConnectionSupport.CreateObjectByType(objParts[1], true, false, true, null, new[] { dataConnectionName }));
			}
			FillFieldsAndConstraints(describer, lst.ToArray(), QueryBuilder.RootStatement.Analyzer.StatementSupport.GetGroupsToDescribe(dataConnectionName), dataConnectionName);
			// Tables are pasted one by one; the first failure returns false, and tables already
			// pasted stay.
			foreach (string moniker in dbObjectMonikers)
			{
				if (PasteTable(moniker) == null)
					return false;
			}
			return true;
		}

		private static void FillFieldsAndConstraints(IDbObjectDescriber describer, IDbObject[] dbObjects, List<string> groups, string dataConnectionName)
		{
			// Cancels every group not in the list; a null list lets all groups be described.
			EventHandler<GroupDescribingEventArgs> handler = delegate(object sender, GroupDescribingEventArgs e)
			{
				e.Cancel = groups != null && !groups.Contains(e.GroupName);
			};
			describer.Criteria = dbObjects;
			describer.GroupDescribing += handler;
			describer.GroupName = dataConnectionName;
			try
			{
				describer.Invoke();
			}
			finally
			{
				// The handler is detached in finally, so the describer's event does not keep this
				// batch's list once the call returns.
				describer.GroupDescribing -= handler;
			}
		}

		internal IList<ISelectStatementUndoUnit> PasteTable(string tableMoniker)
		{
			if (ServiceManager.Features.IsAvailable("QueryBuilderObjectNumbersLimit"))
			{
				// Adding one more FROM item must stay within the limit; otherwise a message is
				// shown and null returned.
				if (SelectStatement.FromList.Count + 1 > CommonConstants.QueryBuilderObjectNumbersLimit)
				{
					ServiceManager.Messages.ShowInformation(null, String.Format(QueryBuilderSR.ObjectNumbersLimitMessage, CommonConstants.QueryBuilderObjectNumbersLimit));
					return null;
				}
			}
			ISchemaObjectNameConverter nameConverter = QueryBuilder.RootStatement.NameConverter;
			string[] objParts = DocumentUtils.SplitMoniker(tableMoniker, nameConverter.IdentQuoteBegin, nameConverter.IdentQuoteEnd);
			// For an empty query builder, the document may switch to the connection named by the
			// moniker's third part before the table is added.
			TrySwitchToObject(objParts[2]);
			List<ISelectStatementUndoUnit> actions = new List<ISelectStatementUndoUnit>(2);
			try
			{
				// An empty Insert design may first add a SetTargetTable action; the DropTable
				// action follows, and both run as one batch.
				PrepareActionsToModifyCurrentQuery(actions);
				var action = new Action<string>(ActionType.DropTable, null, objParts[1], String.Empty, QueryBuilder);
				actions.Add(action);
				QueryBuilder.ExecuteActions(actions);
			}
			catch (OperationCanceledException)
			{
				// Cancelling the target-table dialog ends up here, so nothing is executed and null
				// is returned.
				return null;
			}
			return actions;
		}

		private void PrepareActionsToModifyCurrentQuery(List<ISelectStatementUndoUnit> actions)
		{
			// Only an empty Insert design asks for a target table. The dialog is preset to the
			// script state's database, and a non-OK result throws OperationCanceledException for
			// PasteTable to catch.
			if (QueryBuilder.IsEmpty && QueryBuilder.StatementType == DesignStatementType.Insert)
			{
				using (TableDestinationForm form = new TableDestinationForm(QueryBuilderSR.ChooseTable, QueryBuilder.ConnectionSupport, true))
				{
					if (!string.IsNullOrEmpty(QueryBuilder.RootStatement.Analyzer.ScriptState.Database))
						form.IDestination.SetProperty(DestinationProperty.Database, QueryBuilder.RootStatement.Analyzer.ScriptState.Database);
					if (form.ShowDialog() != DialogResult.OK)
						throw new OperationCanceledException();
					IDbTable table = (IDbTable)form.IDestination.GetProperty(DestinationProperty.Table);
					if (table != null)
						actions.Add(new Action<string>(ActionType.SetTargetTable, Statement, table.FullName, string.Empty, QueryBuilder));
				}
			}
		}

		private void TrySwitchToObject(string dataConnectionName)
		{
			// Switches only when the query builder is empty, has a document and is bound to a
			// differently named connection; a name with no matching connection leaves it
			// unchanged.
			if (QueryBuilder.IsEmpty && QueryBuilder.Document != null && ((IContainerObject)QueryBuilder.ConnectionSupport).Name != dataConnectionName)
			{
				IDataConnection connection = null;
				foreach (IDataConnection item in (IEnumerable)ServiceManager.GetService<IDataConnectionService>())
				{
					if (item.Name == dataConnectionName)
					{
						connection = item;
						break;
					}
				}
				if (connection != null)
					((IConnectable)QueryBuilder.Document).ConnectionSupport = connection.ConnectionSupport;
			}
		}

		internal void Copy()
		{
			((CopyAction)_diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(CopyAction))).Execute();
		}

		internal bool CanShowCopy
		{
			// Copy is hidden when the selection is all join links.
			get{ return !(DiagramSelectionType == DiagramSelectionType.JoinLinks); }
		}

		internal bool CanCopy
		{
			// Follows the enabled state of the diagram's copy action.
			get { return _diagram.ControllerService.InteractionService.ActionService.GetAction<Devart.Diagram.CopyAction>().Enabled; }
		}

		internal bool CanShowPast
		{
			// Paste is hidden under the same rule as copy.
			get { return !(DiagramSelectionType == DiagramSelectionType.JoinLinks); }
		}

		internal bool CanDelete
		{
            get { return _diagram.ControllerService.InteractionService.ActionService.GetAction<Devart.Diagram.DeleteAction>().Enabled; }
		}

		internal bool CanPaste
		{
			get
			{
                // The diagram's own clipboard contents come first; otherwise the system clipboard
                // must hold objects CanAcceptDataObject accepts.
                if (_diagram.ControllerService.InteractionService.ActionService.GetAction<Devart.Diagram.PasteAction>().Enabled)
                    return true;
                IDataObject dataObject = MiscUtils.GetDataFromClipboard();
                return (dataObject != null && CanAcceptDataObject(dataObject));
			}
		}

		internal bool CanCut
		{
			get
			{
				return CanCopy;
			}
		}

		internal void Cut()
		{
			((CutAction)_diagram.ControllerService.InteractionService.ActionService.GetAction(typeof(CutAction))).Execute();
		}

		internal bool CanWrapToSubQuery
		{
			get
			{
				// Requires a non-empty Select design that is not just SELECT * without a FROM
				// list.
				if (Statement == null ||
					QueryBuilder.StatementType != DesignStatementType.Select)
					return false;
				if (SelectStatement == null || SelectStatement.IsEmpty)
					return false;
				if (SelectStatement.FromList.Count == 0 && SelectStatement.SelectList.Count == 1 && ((SelectStatement.SelectList[0]).ExpressionType == ExpressionType.Asterisk))
					return false;

				bool res = false;
				int cnt = _diagram.ControllerService.SelectionService.SelectionCount;
				List<SimpleTableModel> tables = GetTables();
				// One selected model must be a table. Otherwise, for a top-level select or one
				// nested in a FROM item: all tables selected (links may be selected too) or
				// nothing selected. Example: 3 tables with 3 tables and a link selected is
				// allowed; 2 of 3 is not.
				if (cnt == 1)
					res = _diagram.ControllerService.SelectionService.ModelSelections[0] is SimpleTableModel;
				else
					if (SelectStatement.ParentExpression == null || SelectStatement.ParentExpression is FromListItem)
					{
						if (cnt >= tables.Count)
						{
							int cnt1 = 0;
							if (_diagram.ControllerService.SelectionService.ModelSelections != null)
								foreach (var item in _diagram.ControllerService.SelectionService.ModelSelections)
								{
									if (item is SimpleTableModel)
										cnt1++;
								}
							res = cnt1 == tables.Count;
						}
						else
							res = cnt == 0;
					}
				return res;
			}
		}

		internal bool CanWrapToInsert
		{
			get
			{
				// Only a top-level, non-empty Select design, and only when the query builder
				// allows changing the statement type.
				if (Statement == null || QueryBuilder.StatementType != DesignStatementType.Select ||
					!QueryBuilder.IsChangeStatementTypeAllowed)
					return false;
				if (SelectStatement == null || SelectStatement.IsEmpty)
					return false;
				if (Statement.ParentExpression != null)
					return false;
				return true;
			}
		}

		internal DiagramSelectionType DiagramSelectionType
		{
			get
			{
				// None for an empty selection. A mixed selection is GenericWithFields when it
				// holds a SelectFieldModel, else Generic.
				IModel[] selections = _diagram.ControllerService.SelectionService.ModelSelections;
				if (selections == null || selections.Length == 0)
					return DiagramSelectionType.None;
				Type type = selections[0].GetType();
				foreach (IModel model in selections)
					if (model.GetType() != type)
					{
						if (Array.Exists(selections, m => m.GetType() == typeof(SelectFieldModel)))
							return DiagramSelectionType.GenericWithFields;
						return DiagramSelectionType.Generic;
					}
				// A uniform selection maps by type: tables (including subclasses) give Tables;
				// exactly JoinLinkModel or SelectFieldModel give JoinLinks or Fields. Anything
				// else, such as DmlFieldModel, gives Generic.
				if (typeof(SimpleTableModel).IsAssignableFrom(type))
					return DiagramSelectionType.Tables;
				if (type == typeof(JoinLinkModel))
					return DiagramSelectionType.JoinLinks;
				if (type == typeof(SelectFieldModel))
					return DiagramSelectionType.Fields;
				return DiagramSelectionType.Generic;
			}
		}

		internal bool MultiplySelection
		{
			get
			{
				IModel[] selections = _diagram.ControllerService.SelectionService.ModelSelections;
				// True for two or more selected models; false for none, one, or a null selection.
				return selections != null && selections.Length > 1;
			}
		}
	}

	/// <summary>
	/// Kinds of diagram selection reported by DiagramAdapter.DiagramSelectionType and used to
	/// decide which commands are shown and enabled.
	/// </summary>
	internal enum DiagramSelectionType
	{
        None,
		Fields,
		JoinLinks,
		Tables,
		Generic,
		GenericWithFields
	}
}
