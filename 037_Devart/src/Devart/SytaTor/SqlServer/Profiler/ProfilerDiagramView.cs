/*
 * Shows a SQL Server execution plan as a diagram of operation nodes and links, and refreshes those
 * nodes with live operator counters. ShowInfo with a profiler element takes its
 * ShowPlanXmlViewModel and rebuilds the diagram through UpdateDiagram. There the nested
 * LayoutManager creates one OperationModel per plan node, places it on a column grid and links
 * parents to children. ShowInfo with monitor info maps each operator's node id to the controllers
 * of its node and of ancestors without counters; this map is built lazily, cleared whenever the
 * plan is removed, and used to pass the counters on. The view also drives tooltips, the
 * right-click popup and the cost label, copies print options from the shared options group, and
 * pushes the focused operation to the document window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Diagram;
using Devart.Diagram.Overview;
using Devart.SytaTor.Diagramming;
using Devart.SytaTor.SqlServer.Profiler.Models;
using DevExpress.Utils;

using Utils=Devart.Shell.Common.Utils;

namespace Devart.SytaTor.SqlServer.Profiler
{
	internal class ProfilerDiagramView : ProfilerResultBaseControl, IProfilerElementView, IClipboardUser
	{
		/// <summary>
		/// Options group whose page and print options are copied into the diagram, once at creation
		/// and again on every OptionsChanged event for this group.
		/// </summary>
		private const string DiagramOptionsGroup = "ProfilerPageSettings";

		private Devart.Diagram.Diagram diagram;
		private AutoHideableOverviewAddIn autoHideableOverviewAddIn;
		private ToolTipController toolTipController;
		/// <summary>
		/// True while a hint shown by tooltipService_ShowHint is considered visible; HideHint
		/// clears it, and the mouse handlers check it before hiding.
		/// </summary>
		private bool toolTipActive;
		private ShowPlanXmlViewModel planViewModel;
		private DevExpress.XtraEditors.LabelControl costLabel;
		private MsSqlProfilerControl profilerControl;
		private DiagramPopupProvider diagramPopupProvider;
		private bool drawBorder;
		private ProfilerImageRepository imageRepository;
		/// <summary>
		/// Maps a plan node id to the controllers that receive that operator's live counters: the
		/// node's own controller first, then ancestors collected by CollectControllers. ShowInfo
		/// builds it lazily, and it is cleared whenever the plan is removed from the diagram.
		/// </summary>
		private Dictionary<int, OperationModelController[]> operationModelControllers;

		/// <summary>
		/// The diagram must exist before the popup provider is bound to it; the OptionsChanged
		/// subscription is undone in Dispose.
		/// </summary>
		public ProfilerDiagramView(MsSqlProfilerControl profilerControl)
		{
			Devart.Shell.Utils.WinUtils.FixFPU();
			this.profilerControl = profilerControl;
			CreateDiagram();
			diagramPopupProvider = new DiagramPopupProvider();
			diagramPopupProvider.Diagram = diagram;
			InitializeToolTipController();

			ServiceManager.Options.OptionsChanged += Options_OptionsChanged;
		}

		private void Options_OptionsChanged(object sender, OptionsChangedEventArgs e)
		{
			if (e.OptionGroupId == DiagramOptionsGroup)
			{
				UpdatePrintOptions(e.OptionGroup as DiagrammingOptionsGroup);
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			ServiceManager.Options.OptionsChanged -= Options_OptionsChanged;

			if (diagramPopupProvider != null)
				diagramPopupProvider.Dispose();
			if (imageRepository != null)
				imageRepository.Dispose();
			if (diagram == null)
				return;
			// The hint is hidden while its controller still exists, and services and the overview
			// add-in are detached before the diagram itself is disposed.
			HideHint();
			if (toolTipController != null)
				toolTipController.Dispose();
			diagram.RemoveAllServices();
			this.diagram.UnregisterAddIn(this.autoHideableOverviewAddIn);
			diagram.Dispose();
		}

		public bool DrawBorder
		{
			get { return drawBorder; }
			// Enabling the border adds one pixel of padding and reapplies visual styles, which
			// paint the back colour with the frame colour so the padding shows as a border.
			// Setting false only clears the flag.
			set 
			{
				drawBorder = value;
				if (drawBorder)
				{
					Padding = new Padding(1);
					var visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
					if (visualStyleService != null)
						SetupVisualStyles(visualStyleService);
				}
			}
		}

		public StmtInfoViewModel ViewModel { get { return planViewModel == null ? null : planViewModel.RootModel; } }

		/// <summary>
		/// False when no plan is loaded; otherwise the plan's Live flag, which LayoutManager passes
		/// to each link model it creates.
		/// </summary>
		public bool InRealTime { get { return planViewModel == null ? false : planViewModel.Plan.Live; } }

		/// <summary>
		/// Height from the last layout plus 30 pixels; stays 0 until a plan has been laid out.
		/// </summary>
		public int DiagramHeight { get; private set; }

		protected override string OptionGroupId
		{
			get { return "SqlProfiler"; }
		}

		public bool CanSelectAll
		{
			get { return false; }
		}

		public bool CanPrint
		{
			get { return true; }
		}

		public void Print()
		{
			DiagramCommandHandlers.Print(diagram);
		}

		public void SelectAll()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Formats the percent with at most two decimals in the invariant culture (7.5 stays 7.5,
		/// 0.004 becomes 0) and appends the root subtree cost in round-trip form. Needs a loaded
		/// plan, since planViewModel is dereferenced.
		/// </summary>
		public void SetBatchCost(double percent)
		{
			costLabel.Text = new StringBuilder().Append(MsSqlProfilerSR.BatchCost).Append(':')
					.Append(' ').Append(percent.ToString("#0.##", CultureInfo.InvariantCulture)).Append('%')
					.Append(' ').Append(MsSqlProfilerSR.EstCost).Append(':').Append(' ')
					.Append(planViewModel.RootModel.SubtreeCost.ToString("R", CultureInfo.InvariantCulture))
					.ToString();

			var skin = diagram.ViewService.GetService<ProfilerSkin>();
			// An empty colour from CalculateColorForPercent means no highlight: the label turns
			// transparent with the skin's text colour. Any other colour gets black text.
			costLabel.BackColor = ProfilerUtils.CalculateColorForPercent(percent);
			if (costLabel.BackColor == Color.Empty)
			{
				costLabel.BackColor = Color.Transparent;
				costLabel.ForeColor = skin.ModelForeColor;
			}
			else
				costLabel.ForeColor = Color.Black;
		}

		/// <summary>
		/// Live update path: each reported operator's node id selects controllers from the map, and
		/// each of them gets the operator's counters. Does nothing while the diagram is empty;
		/// operators without a node id or without mapped controllers are skipped. The map is built
		/// once per loaded plan, from the first operator set received.
		/// </summary>
		public void ShowInfo(ProfilerMonitorInfo monitorInfo)
		{
			var models = diagram.ModelService.RootModel.Children;
			if (models.Count == 0)
				return;
			if (operationModelControllers == null || operationModelControllers.Count == 0)
				InitializeControllersDictionary(monitorInfo.Operators, models);

			// Both update scopes are closed in finally, so the begin/end pairs stay balanced even
			// if a controller throws.
			diagram.ModelService.RootModel.BeginUpdate();
			diagram.ControllerService.BeginUpdate();
			try
			{
				for (int i = 0; i < monitorInfo.Operators.Length; i++)
				{
					var op = monitorInfo.Operators[i];
					if (op.NodeId != null)
					{
						OperationModelController[] controllers;
						if (operationModelControllers.TryGetValue(op.NodeId.Value, out controllers))
						{
							for (int j = 0; j < controllers.Length; j++)
							{
								var controller = controllers[j];
								controller.Update(op);
							}
						}
					}
				}
			}
			finally
			{
				diagram.ModelService.RootModel.EndUpdate();
				diagram.ControllerService.EndUpdate();
			}
		}

		/// <summary>
		/// Rebuilds only when the element carries a different plan or the diagram was emptied, for
		/// example by OnDeactivate. Throws when the element is null or its data is not a
		/// ShowPlanXmlViewModel.
		/// </summary>
		public void ShowInfo(ProfilerHistoryElement profilerResult, ProfilerElement element, string headerText)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			var viewModel = element.Data as ShowPlanXmlViewModel;
			if (viewModel == null)
				throw new InvalidOperationException("Unknown the data of profiler element.");
			if (viewModel == this.planViewModel && diagram.ModelService.RootModel.Children.Count > 0)
				return;
			planViewModel = viewModel;
			ProfilerResult = profilerResult;
			HeaderText = headerText;
			UpdateDiagram();
		}

		/// <summary>
		/// Hides any hint and removes all plan models, so the next ShowInfo for the same plan
		/// rebuilds it instead of returning early.
		/// </summary>
		public void OnDeactivate()
		{
			HideHint();
			if (diagram.ModelService.RootModel.Children.Count > 0)
			{
				diagram.ModelService.RootModel.BeginUpdate();
				diagram.ControllerService.BeginUpdate();
				try
				{
					RemoveQueryPlanFromDiagram();
				}
				finally
				{
					diagram.ModelService.RootModel.EndUpdate();
					diagram.ControllerService.EndUpdate();
				}
			}
		}

		/// <summary>
		/// For each operator, scans every model for an OperationModel whose RelOperationViewModel
		/// has the same node id. It stores that model's controller followed by those found by
		/// CollectControllers. Dictionary.Add throws if a node id is matched twice, so each node id
		/// is expected on one model only.
		/// </summary>
		private void InitializeControllersDictionary(OperatorCounterInfo[] operators, IList<IModel> models)
		{
			if (operationModelControllers == null)
				operationModelControllers = new Dictionary<int, OperationModelController[]>();
			for (int i = 0; i < operators.Length; i++)
			{
				var op = operators[i];
				for (int j = 0; j < models.Count; j++)
				{
					var model = models[j] as OperationModel;
					if (model != null)
					{
						var viewModel = model.BaseModel as RelOperationViewModel;
						if (viewModel != null && viewModel.Operation.NodeId == op.NodeId)
						{
							List<OperationModelController> controllers = new List<OperationModelController>();
							controllers.Add((OperationModelController)diagram.ControllerService.GetControllerForModel(model));

							CollectControllers(operators, model, controllers);
							operationModelControllers.Add(viewModel.Operation.NodeId, controllers.ToArray());
						}
					}
				}
			}
		}

		/// <summary>
		/// Walks upward from a model through its only in-link. Each ancestor whose node id is
		/// absent from the reported operators is added and the walk continues, so nodes without
		/// counters receive those of the nearest descendant that has them. An ancestor without a
		/// RelOperationViewModel ends the walk and is added only when it has no in-links itself. A
		/// model with zero or several in-links stops at once.
		/// </summary>
		private void CollectControllers(OperatorCounterInfo[] operators, OperationModel model, List<OperationModelController> controllers)
		{
			if (model.InLinks == null || model.InLinks.Length != 1)
				return;
			var parentModel = model.InLinks[0].OutModel as OperationModel;
			if (parentModel == null)
				return;
			
			var baseModel = parentModel.BaseModel as RelOperationViewModel;
			if (baseModel == null)
			{
				if (parentModel.InLinks == null || parentModel.InLinks.Length == 0)
					controllers.Add((OperationModelController)diagram.ControllerService.GetControllerForModel(parentModel));
				return;
			}

			// An ancestor with its own counter entry is updated through its own map entry, so
			// finding it here ends the walk.
			bool found = false;
			var viewNodeId = baseModel.Operation.NodeId;
			for (int i = 0; i < operators.Length; i++)
			{
				if (operators[i].NodeId == viewNodeId)
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				controllers.Add((OperationModelController)diagram.ControllerService.GetControllerForModel(parentModel));
				CollectControllers(operators, parentModel, controllers);
			}

		}

		/// <summary>
		/// Hints close on click and never time out, so they stay until HideHint runs or another
		/// hint replaces them.
		/// </summary>
		private void InitializeToolTipController()
		{
			toolTipController = new ToolTipControllerDiagram();
			toolTipController.CloseOnClick = DefaultBoolean.True;
			toolTipController.AutoPopDelay = int.MaxValue;
		}
		
		/// <summary>
		/// Clears the old plan, lays out the new one and resets the cost label to the estimated
		/// cost only; SetBatchCost can add the batch share later. ProfilerService restores saved
		/// states for the new models.
		/// </summary>
		private void UpdateDiagram()
		{
			diagram.ModelService.RootModel.BeginUpdate();
			diagram.ControllerService.BeginUpdate();

			try
			{
				RemoveQueryPlanFromDiagram();

				if (imageRepository == null)
					imageRepository = new ProfilerImageRepository();
				var layout = new LayoutManager(this.imageRepository);
				layout.HasLiveStatistics = planViewModel.Plan.HasLiveStatistics;
				layout.LiveCanceled = planViewModel.Plan.LiveCanceled;
				layout.InRealTime = InRealTime;
				layout.Layout(planViewModel.RootModel, diagram.ModelService.RootModel);
				DiagramHeight = (int)layout.DiagramHeight + 30;

				costLabel.Text = string.Format("{0}: {1}", MsSqlProfilerSR.EstCost, planViewModel.RootModel.SubtreeCost.ToString("R", CultureInfo.InvariantCulture));

				diagram.ControllerService.GetService<ProfilerService>().RestoreStates();
			}
			finally
			{
				diagram.ModelService.RootModel.EndUpdate();
				diagram.ControllerService.EndUpdate();

				// Link comments are laid out only after the updates end. The cast relies on the
				// factory registered in CreateDiagram. The viewport is then placed 15 pixels left
				// of and 30 pixels above the work area's top-left corner, leaving that margin.
				ProfilerRootModelController root = (ProfilerRootModelController)this.diagram.ControllerService.RootController;
				root.LayoutLinkComments();

				PointD p = new PointD(
					diagram.ControllerService.RootController.WorkArea.Left - 15,
					diagram.ControllerService.RootController.WorkArea.Top - 30);
				diagram.ControllerService.InteractionService.ViewPortService.SetLocation(p);
			}
		}

		/// <summary>
		/// The controller map is cleared first because its controllers belong to the models about
		/// to be removed. Children are then removed from index 0 until none remain.
		/// </summary>
		private void RemoveQueryPlanFromDiagram()
		{
			if (operationModelControllers != null)
				operationModelControllers.Clear();
			while (diagram.ModelService.RootModel.Children.Count > 0)
				diagram.ModelService.RootModel.RemoveChild(diagram.ModelService.RootModel.Children[0], true);
		}

		#region IClipboardUser Members

		public bool CanCopy
		{
			get { return false; }
		}

		public bool CanCut
		{
			get { return false; }
		}

		public bool CanPaste
		{
			get { return false; }
		}

		public void Copy()
		{
			throw new NotSupportedException();
		}

		public void Cut()
		{
			throw new NotSupportedException();
		}

		public void Paste()
		{
			throw new NotSupportedException();
		}

		#endregion

		/// <summary>
		/// The button face colour is fixed regardless of theme. The old image repository is
		/// disposed and a new one created; when a plan is loaded, the diagram is rebuilt so the
		/// nodes take their images from the new repository.
		/// </summary>
		protected override void SetupVisualStyles(IVisualStyleService visualService)
		{
			base.SetupVisualStyles(visualService);

			if (DrawBorder)
				BackColor = visualService.GetColor(SkinColors.Frame);
			diagram.ViewService.Palette.ButtonFaceColor = Color.FromArgb(40, 100, 230);

			diagram.ViewService.GetService<ProfilerSkin>().UpdateFromVisualService(visualService);

			if (imageRepository != null)
				imageRepository.Dispose();
			imageRepository = new ProfilerImageRepository();

			if (planViewModel != null)
				UpdateDiagram();
			diagram.ControllerService.RootController.Refresh();
		}

		private Devart.Diagram.Action GetDiagramAction(Type type)
		{
			return diagram.ControllerService.InteractionService.ActionService.GetAction(type);
		}

		/// <summary>
		/// Order matters here. The ProfilerRootModelController factory must be registered before
		/// the PlanRootModel is assigned, since UpdateDiagram casts the root controller to it.
		/// UpdateDiagramOptions must run before the skin is read for the cost label.
		/// </summary>
		private void CreateDiagram()
		{
			diagram = new Devart.Diagram.Diagram("DevartProfilerDiagram1.0");
			diagram.ViewService.Options.ViewOptions.WheelScale = false;

			var controllerService = diagram.ControllerService;
			controllerService.AddService(typeof (MsSqlProfilerControl), profilerControl);
			ActionCollection actions = Devart.Diagram.Diagram.GetDefaultActionTypes();
			actions.Add(typeof(ExportToImageAction));
			actions.Add(typeof (SaveExecutionPlanAction));
			controllerService.InteractionService.ActionService.ActionTypes = actions;

			controllerService.ViewService.DrawService.DiagramControl.SetScrollBars(null, null);

			diagram.ViewService.DrawService.DiagramControl.MouseLeave += DiagramControl_MouseLeave;
			diagram.ViewService.DrawService.MouseMove += DrawService_MouseMove;
			diagram.ViewService.DrawService.MouseUp += DrawService_MouseUp;
			controllerService.SelectionService.FocusChanged += SelectionService_FocusChanged;
			controllerService.InteractionService.RegisterKeyboardHandler(new Devart.SytaTor.QueryProfiler.Diagram.ProfilerDiagramKeyboardHandler(diagram.ControllerService));

			controllerService.InteractionService.ProducerService.SetActiveProducer(new PlanSelectionProducer(controllerService));

			diagram.PrintService.PageMacroResolve += (sender, e) => Devart.SytaTor.Diagramming.Utils.PrintServicePageMacroResolve(sender, this.diagram, e);

			ControllerFactoryRegistry controllerFactories = Devart.Diagram.Diagram.GetDefaultControllerFactoryRegistry();
			controllerFactories[typeof(PlanRootModel)] = typeof(ProfilerRootModelController);
			controllerFactories.Add(typeof(OperationModel), typeof(OperationModelController));
			controllerFactories.Add(typeof(OperationLinkModel), typeof(OperationLinkController));
			controllerFactories.Add(typeof(OperationLinkCommentModel), typeof(OperationLinkCommentController));
			controllerFactories.Add(typeof(OperationTextCommentModel), typeof(OperationTextCommentController));
			controllerFactories.Add(typeof(ObjectTypeCommentModel), typeof(OperationTextCommentController));
			this.diagram.ControllerFactoryRegistry = controllerFactories;

			diagram.ViewService.DrawService.DiagramControl.Dock = DockStyle.Fill;
			diagram.ViewService.DrawService.DiagramControl.Parent = this;

			controllerService.LayoutService.Router.ActivateRouteAlgorithm<AngleRouteAlgorithm>();
			diagram.ModelService.RootModel = new PlanRootModel();

			UpdateDiagramOptions();

			autoHideableOverviewAddIn = new AutoHideableOverviewAddIn();
			this.diagram.RegisterAddIn(autoHideableOverviewAddIn);

			var skin = diagram.ViewService.GetService<ProfilerSkin>();

			costLabel = new DevExpress.XtraEditors.LabelControl();
			costLabel.SuspendLayout();
			costLabel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			costLabel.BackColor = Color.Transparent;
			costLabel.ForeColor = skin.ModelForeColor;
			costLabel.Font = VisualStyleConstants.FontUI;
			costLabel.Location = new Point(3, 4);
			costLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left);
			costLabel.ToolTip = MsSqlProfilerSR.QueryPlanCostTooltip;
			costLabel.Padding = new Padding(3, 0, 3, 0);

			// The cost label sits at the diagram control's top-left and is brought to front so it
			// stays above the drawn diagram.
			diagram.ViewService.DrawService.DiagramControl.Controls.Add(costLabel);
			costLabel.BringToFront();
		}

		/// <summary>
		/// Turns grid and shadows off, registers the tooltip, profiler and skin services, and
		/// applies the current print options.
		/// </summary>
		private void UpdateDiagramOptions()
		{
			diagram.ModelService.RootModel.GridEnabled = false;
			diagram.Options.ViewOptions.EnableGridSnap = false;
			diagram.Options.ViewOptions.EnableShadows = false;

			var service = new ProfilerDiagramToolTipService();
			service.ShowHint += tooltipService_ShowHint;
			diagram.ControllerService.AddService(typeof(ProfilerDiagramToolTipService), service);
			diagram.ControllerService.AddService(typeof(ProfilerService), new ProfilerService(diagram));
			diagram.ViewService.AddService(typeof(ProfilerSkin), new ProfilerSkin());

			var optionsGroup = ServiceManager.Options.GetOptionGroup(DiagramOptionsGroup);
			UpdatePrintOptions(optionsGroup as DiagrammingOptionsGroup);
		}

		/// <summary>
		/// A null group, or one of another type, leaves the current options unchanged; otherwise
		/// clones of the group's page and print options are assigned to the diagram.
		/// </summary>
		private void UpdatePrintOptions(DiagrammingOptionsGroup optionsGroup)
		{
			if (optionsGroup == null)
				return;

			diagram.Options.PageOptions = (PageOptions)optionsGroup.PageOptions.Clone();
			diagram.Options.PrintOptions = (PrintOptions)optionsGroup.PrintOptions.Clone();
		}

		/// <summary>
		/// Shows no hint while the profiler popup menu is open. For an operation node the hint
		/// describes its base model. A hint already active for the same object is kept; otherwise
		/// it is replaced. Objects HintBuilder cannot build for get no hint, and any earlier hint
		/// has already been hidden.
		/// </summary>
		private void tooltipService_ShowHint(object sender, DiagramHintEventArgs e)
		{
			if (ServiceManager.CommandBars["PopupQueryProfiler"].Visible)
				return;

			object hintObject = null;
			OperationModel model = e.Model as OperationModel;
			if (model != null)
				hintObject = model.BaseModel;
			else
				hintObject = e.Model;

			if (toolTipActive)
			{
				if (toolTipController.ActiveObject.Equals(hintObject))
					return;
				HideHint();
			}

			if (HintBuilder.CanBuild(hintObject))
			{
				ToolTipControlInfo info = new ToolTipControlInfo();
				info.ToolTipType = ToolTipType.SuperTip;
				info.ToolTipLocation = ToolTipLocation.RightBottom;
				info.Interval = 500;
				info.SuperTip = HintBuilder.Build(hintObject);
				info.Object = hintObject;
				this.toolTipActive = true;
				toolTipController.ShowHint(info);
			}
		}

		private void DiagramControl_MouseLeave(object sender, EventArgs e)
		{
			if (toolTipActive)
				HideHint();
		}

		/// <summary>
		/// Hides the hint when the pointer reaches the empty root shape or while a pan interaction
		/// is active.
		/// </summary>
		private void DrawService_MouseMove(object sender, DiagramMouseEventArgs e)
		{
			if (toolTipActive)
			{
				if (e.Shape is RootShape || diagram.ViewService.DrawService.InteractionListener is PlanSelectionProducer.PlanPanInteractionHandler)
					HideHint();
			}
		}

		private void HideHint()
		{
			toolTipActive = false;
			HideHint(toolTipController);
		}

		/// <summary>
		/// Handles the right button only: takes focus, hides the hint and opens the diagram popup
		/// at the screen cursor with the diagram as context.
		/// </summary>
		private void DrawService_MouseUp(object sender, DiagramMouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
				return;

			Focus();
			HideHint();
			Point cur = Cursor.Position;
			ServiceManager.CommandBars.ShowPopup(cur, new object[] { diagram }, diagramPopupProvider);
		}

		/// <summary>
		/// Sends the focused operation's base model, or a focused link model, to the document
		/// window's selection. Other selections leave it unchanged.
		/// </summary>
		private void SelectionService_FocusChanged(object sender, EventArgs e)
		{
			OperationModel model = diagram.ControllerService.SelectionService.PrimarySelection.Model as OperationModel;
			if (model == null)
			{
				OperationLinkModel linkModel = diagram.ControllerService.SelectionService.PrimarySelection.Model as OperationLinkModel;
				if (linkModel != null)
					profilerControl.Document.Window.SelectedObject = linkModel;
			}
			else
				profilerControl.Document.Window.SelectedObject = model.BaseModel;
		}

		/// <summary>
		/// Turns a plan tree into positioned OperationModels. Nodes go on a grid keyed by location
		/// string, with X advancing one column per tree level and siblings stacked downward.
		/// Columns are then re-spaced, and DiagramHeight and DiagramWidth are computed.
		/// </summary>
		class LayoutManager
		{
			/// <summary>
			/// Occupancy map keyed by PointD.ToString(). A null value marks a cell reserved for a
			/// vertical run, which PerformLayout skips.
			/// </summary>
			private Dictionary<string, LinkableModelBase> modelsLayout;
			/// <summary>
			/// For each plan node, the number of nodes that follow it along its chain of first
			/// children; see EnumTreeRight.
			/// </summary>
			private Dictionary<BaseInfoViewModel, int> neighborsMap;
			private double totalCPUValue;
			private double totalIOValue;
			private ProfilerImageRepository imageRepository;

			public LayoutManager(ProfilerImageRepository images)
			{
				modelsLayout = new Dictionary<string, LinkableModelBase>();
				imageRepository = images;
				DefaultItemWidth = 48;
				VerticalPadding = 104;
				HorisontalPadding = 96;
			}

			public int VerticalPadding { get; set; }

			public int HorisontalPadding { get; set; }

			public int DefaultItemWidth { get; set; }

			public double DiagramHeight { get; private set; }

			public double DiagramWidth { get; private set; }

			public bool HasLiveStatistics { get; set; }

			public bool LiveCanceled { get; set; }

			public bool InRealTime { get; set; }

			/// <summary>
			/// With live statistics both paddings grow by 30% and round up: 104 becomes 136 and 96
			/// becomes 125. Totals and the neighbour map must exist before models are built, and
			/// PerformLayout needs all models placed first.
			/// </summary>
			public void Layout(StmtInfoViewModel viewModel, IRootModel rootModel)
			{
				if (HasLiveStatistics)
				{
					VerticalPadding = (int)Math.Ceiling(VerticalPadding * 1.3);
					HorisontalPadding = (int)Math.Ceiling(HorisontalPadding * 1.3);
				}
				ProfilerUtils.GetTotalCostValues(viewModel, out totalCPUValue, out totalIOValue);
				neighborsMap = new Dictionary<BaseInfoViewModel, int>();
				EnumTreeRight(viewModel, null, neighborsMap, true);
				BuildOperationModels(viewModel, rootModel);
				PerformLayout();
			}

			/// <summary>
			/// The root goes to (15, 30), or to (15, 45) when live statistics are present or
			/// cancelled. A child goes one column right of its parent at row top. If that cell is
			/// taken, rows VerticalPadding apart are tried downward until the cell is free and the
			/// cells its first-child chain needs to the right are free too. Example with paddings
			/// 96 and 104: with the parent at (15, 30), the first child lands at (111, 30); a
			/// second child starting at 30 finds that cell taken and moves to (111, 134).
			/// </summary>
			private void LocateModel(OperationModel root, OperationModel child, double top)
			{
				PointD newLocation = new PointD(15, (HasLiveStatistics || LiveCanceled) ? 45 : 30);
				if (root != null)
				{
					PointD location = root.Location;
					newLocation = new PointD(location.XValue + HorisontalPadding, top);
					if (modelsLayout.ContainsKey(newLocation.ToString()))
					{
						int heigthEquiv = 0;
						bool space = false;
						bool neighborTaken = false;
						while (!space || neighborTaken)
						{
							heigthEquiv++;
							location = root.Location;
							newLocation = new PointD(location.XValue + HorisontalPadding, top + VerticalPadding * heigthEquiv);
							space = !modelsLayout.ContainsKey(newLocation.ToString());
							int opNumber = 0;
							if (this.neighborsMap.TryGetValue(child.BaseModel, out opNumber) && opNumber > 0)
							{
								PointD tempPoint;
								for (int i = 2; i < opNumber + 2; i++)
								{
									location = root.Location;
									tempPoint = new PointD(location.XValue + HorisontalPadding * i, top + VerticalPadding * heigthEquiv);
									neighborTaken = modelsLayout.ContainsKey(tempPoint.ToString());
									if (neighborTaken)
										break;
								}
							}
						}
						// Cells skipped in this column between top and the chosen row are reserved
						// with null, so later nodes do not land on the vertical run down to this
						// child.
						for (int i = 1; i < heigthEquiv; i++)
						{
							location = root.Location;
							location = new PointD(location.XValue + HorisontalPadding, top + VerticalPadding * i);
							modelsLayout[location.ToString()] = null;
						}
					}
				}

				child.Location = newLocation;
				modelsLayout[child.Location.ToString()] = child;
			}

			/// <summary>
			/// Height is the lowest model bottom plus VerticalPadding. Models are grouped by X into
			/// columns. The first enumerated column keeps its X, and each later one is centred in a
			/// slot DefaultItemWidth + 2·HorisontalPadding wide. With defaults, the second column's
			/// 48-wide items go to 48 + 120 − 24 = 144 and the third column's to 288, as the
			/// running width grows by 144 per column.
			/// </summary>
			private void PerformLayout()
			{
				Dictionary<double, List<LinkableModelBase>> modelsByLocation = new Dictionary<double, List<LinkableModelBase>>();
				DiagramHeight = 0;
				foreach (OperationModel item in modelsLayout.Values)
				{
					if (item != null)
					{
						double y = item.Location.YValue + item.Size.HeightValue + VerticalPadding;
						if (DiagramHeight < y)
							DiagramHeight = y;
						if (!modelsByLocation.ContainsKey(item.Location.XValue))
							modelsByLocation[item.Location.XValue] = new List<LinkableModelBase>();
						modelsByLocation[item.Location.XValue].Add(item);
					}
				}

				int colIndex = 0;
				DiagramWidth = 0;
				foreach (var colInfo in modelsByLocation)
				{
					if (colIndex == 0 || colIndex == modelsByLocation.Count)
					{
						colIndex++;
						DiagramWidth += DefaultItemWidth;
						continue;
					}
					double colWidth = DefaultItemWidth + HorisontalPadding * 2;
					foreach (LinkableModelBase item in colInfo.Value)
						item.Location = new PointD(DiagramWidth + colWidth / 2.0 - item.Size.WidthValue / 2.0, item.Location.YValue);
					DiagramWidth += DefaultItemWidth + HorisontalPadding;
					colIndex++;
				}
			}

			/// <summary>
			/// The totals computed in Layout feed UpdateRelOperationModel before each model is
			/// created. The root is placed first, since every child position derives from its
			/// parent's location. Links run from parent to child.
			/// </summary>
			private void BuildOperationModels(BaseInfoViewModel root, IRootModel diagramRootModel)
			{
				ProfilerUtils.UpdateRelOperationModel(root, totalCPUValue, totalIOValue);
				OperationModel rootModel = CreateOperationModel(root, diagramRootModel, true);
				LocateModel(null, rootModel, 0);
				foreach (OperationModel childModel in CreateChildren(root.GetChildNodes(), rootModel, diagramRootModel))
					diagramRootModel.AddChild(new OperationLinkModel(rootModel, childModel, InRealTime));
			}

			/// <summary>
			/// Works depth-first: each child is placed before its own subtree, using the previous
			/// sibling's Y as its starting row so siblings stack downward. Links to grandchildren
			/// are added here, while the caller adds links from the parent to the returned direct
			/// children.
			/// </summary>
			private List<OperationModel> CreateChildren(IList<BaseInfoViewModel> children, OperationModel parentOperationModel, IRootModel diagramRootModel)
			{
				if (children == null || children.Count == 0)
					return new List<OperationModel>(0);

				var createdModels = new List<OperationModel>();
				double prevY = parentOperationModel.Location.YValue;
				for (int i = 0; i < children.Count; i++)
				{
					BaseInfoViewModel child = children[i];
					ProfilerUtils.UpdateRelOperationModel(child, totalCPUValue, totalIOValue);
					OperationModel childModel = CreateOperationModel(child, diagramRootModel, false);
					LocateModel(parentOperationModel, childModel, prevY);
					prevY = childModel.Location.YValue;
					createdModels.Add(childModel);
					foreach (OperationModel childModel1 in CreateChildren(child.GetChildNodes(), childModel, diagramRootModel))
						diagramRootModel.AddChild(new OperationLinkModel(childModel, childModel1, InRealTime));
				}
				return createdModels;
			}

			/// <summary>
			/// Gives the model a square DefaultItemWidth box and an image chosen by the node's
			/// image index, then adds it and all its comment models to the diagram root.
			/// </summary>
			private OperationModel CreateOperationModel(BaseInfoViewModel viewModel, IRootModel diagramRootModel, bool root)
			{
				OperationModel model = new OperationModel(viewModel, root, HasLiveStatistics, LiveCanceled);
				model.Size = new SizeD(DefaultItemWidth, DefaultItemWidth);
				model.Image = this.imageRepository.GetImage(viewModel.ImageIndex);
				diagramRootModel.AddChild(model);
				foreach (var comment in model.GetComments())
					diagramRootModel.AddChild(comment);
				return model;
			}

			/// <summary>
			/// Nodes on one chain of first children share a queue, and each later child starts a
			/// new one. When the call that started a queue finishes, each node is stored with the
			/// number of nodes queued after it. Example: A with first child B, whose first child is
			/// C, gives A = 2, B = 1, C = 0.
			/// </summary>
			private void EnumTreeRight(BaseInfoViewModel rootModel, Queue<BaseInfoViewModel> queue, Dictionary<BaseInfoViewModel, int> res, bool newRoot)
			{
				if (newRoot)
					queue = new Queue<BaseInfoViewModel>();
				queue.Enqueue(rootModel);

				try
				{
					IList<BaseInfoViewModel> childNodes = rootModel.GetChildNodes();
					if (childNodes == null)
						return;
					for (int i = 0; i < childNodes.Count; i++)
					{
						EnumTreeRight(childNodes[i], queue, res, i > 0);
					}
				}
				finally
				{
					// Runs even when the node has no children, so a lone leaf still gets 0.
					while (newRoot && queue.Count > 0)
						res[queue.Dequeue()] = queue.Count;
				}
			}
		}
	}
}
