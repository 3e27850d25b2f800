/*
 * Shows a query execution plan as a diagram of operation nodes joined by links, with a total-cost
 * label at the top left and a button at the top right that appears once the user zooms or pans
 * away from the starting view. ShowInfo takes an IPlanViewModel from the profiler element, and
 * ConstructDiagramModel rebuilds the diagram from it inside a batch update. The nested
 * PlanModelBuilder places each operation on a grid of rows and columns. The view port location
 * chosen after each build is kept in _diagramLocation, which both the view port change handler and
 * the button use as the home position. Hover hints go through a DevExpress tooltip controller and
 * a shared flag that the mouse, menu and deactivation handlers clear, while page and print options
 * are copied from the "ProfilerPageSettings" option group at start and again whenever that group
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using Devart.Diagram;
using Devart.Diagram.Overview;
using Devart.SytaTor.Diagramming;
using Devart.SytaTor.QueryProfiler.Diagram;
using Devart.SytaTor.QueryProfiler.Diagram.Hints;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Core.Interfaces.PropertyBrowser;

namespace Devart.SytaTor.QueryProfiler
{
  public class PlanDiagramView : ProfilerResultBaseControl, IProfilerElementView, IClipboardUser, IPropertyBrowserItemsSource
  {
    private Devart.Diagram.Diagram _diagram;
    private AutoHideableOverviewAddIn _overviewAddIn;
    private LabelControl _labelGeneralCost;
    private SimpleButton _showAllButton;
    private ToolTipController _toolTipController;
    private readonly IQueryProfilerControl _profilerControl;
    private ProfilerImageRepository _imageRepository;
    private readonly DiagramPopupProvider _popupProvider;
    private HintSuperToolTip _hintTip;
    private readonly IHintBuilder _hintBuilder;
    private bool _drawBorder;
    /// <summary>
    /// True while OnShowAllButton resets the view, so OnViewPortChange does not react to the reset
    /// itself.
    /// </summary>
    private bool _changeViewProgramatically;
    /// <summary>
    /// View port location set after each build: 15 left of and 30 above the work area's top-left
    /// corner; the show-all button returns here and OnViewPortChange compares against it.
    /// </summary>
    private PointD _diagramLocation;
    /// <summary>
    /// True while a hint opened by OnShowHint may be up; HideCustomHints clears it and the mouse
    /// handlers check it.
    /// </summary>
    private bool _showCustomTip;
    private int _diagramHeight;
    private IPlanViewModel _planViewModel;

    public PlanDiagramView(IQueryProfilerControl profilerControl, IHintBuilder hintBuilder)
    {
      WinUtils.FixFPU();
      _profilerControl = profilerControl;
      _hintBuilder = hintBuilder;

      // InitializeComponent registers _profilerControl as a service, so that field must be set
      // first; it also creates _diagram, which the popup provider needs next.
      InitializeComponent();
      _popupProvider = new DiagramPopupProvider() { Diagram = _diagram };
      RegisterCommandHandlers(_popupProvider);

      CreateToolTipController();
      // Removed again in Dispose.
      ServiceManager.Options.OptionsChanged += OnChangedOptions;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Without this, the options service would keep a reference to this control through the
        // handler.
        ServiceManager.Options.OptionsChanged -= OnChangedOptions;

        _popupProvider?.Dispose();

        if (_diagram != null)
        {
          // Hints are hidden before the diagram's services are removed and the diagram is
          // disposed.
          HideCustomHints();

          _diagram.RemoveAllServices();
          _diagram.UnregisterAddIn(_overviewAddIn);

          _diagram.Dispose();
        }

        _imageRepository?.Dispose();
      }

      base.Dispose(disposing);
    }

    public int DiagramHeight
    {
      get
      {
        return _diagramHeight;
      }
      private set
      {
        _diagramHeight = value;
      }
    }

    public bool DrawBorder
    {
      get
      {
        return _drawBorder;
      }
      set
      {
        _drawBorder = value;
        // Only turning the border on changes anything: a padding of 1 leaves a one-pixel strip
        // around the docked diagram control, which OnVisualStyleChanged paints in the dark skin
        // color and which is applied at once if the style service is available.
        if (_drawBorder)
        {
          Padding = new Padding(1);
          IVisualStyleService visualService = ServiceManager.TryGetService<IVisualStyleService>();
          if (visualService != null)
            OnVisualStyleChanged(visualService);
        }
      }
    }

    public IPlanViewModel PlanViewModel
    {
      get
      {
        return _planViewModel;
      }
      private set
      {
        _planViewModel = value;
      }
    }

    /// <summary>
    /// Hides the base member and always reports no selection.
    /// </summary>
    public new object SelectedObjects
    {
      get
      {
        return null;
      }
    }

    public bool CanSelectAll
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Of the clipboard and selection members only printing is available; each flag that reports
    /// false matches a method that throws NotSupportedException.
    /// </summary>
    public bool CanPrint
    {
      get
      {
        return true;
      }
    }

    public bool CanCopy
    {
      get
      {
        return false;
      }
    }

    public bool CanCut
    {
      get
      {
        return false;
      }
    }

    public bool CanPaste
    {
      get
      {
        return false;
      }
    }

    public void Copy()
    {
      throw new NotSupportedException();
    }

    public void Cut()
    {
      throw new NotSupportedException();
    }

    public void OnDeactivate()
    {
      // Leaving the view hides any hint and empties the diagram, so a later ShowInfo with the same
      // plan builds it again instead of returning early.
      HideCustomHints();

      if (_diagram.ModelService.RootModel.Children.Count > 0)
      {
        // The paired begin and end updates batch the removals, and the finally block ends them
        // even if clearing fails.
        _diagram.ModelService.RootModel.BeginUpdate();
        _diagram.ControllerService.BeginUpdate();
        try
        {
          ClearDiagram();
        }
        finally
        {
          _diagram.ModelService.RootModel.EndUpdate();
          _diagram.ControllerService.EndUpdate();
        }
      }
    }

    public void Paste()
    {
      throw new NotSupportedException();
    }

    public void Print()
    {
      Devart.SytaTor.DiagramCommandHandlers.Print(_diagram);
    }

    public void SelectAll()
    {
      throw new NotSupportedException();
    }

    public void ShowInfo(ProfilerHistoryElement profilerResult, IQueryProfilerElement element, string headerText)
    {
      IPlanViewModel viewModel = element.Data as IPlanViewModel;
      if (viewModel == null)
        return;

      // Same plan with nodes already on the diagram: nothing is rebuilt, so the user's zoom and
      // position stay.
      if (viewModel == PlanViewModel && _diagram.ModelService.RootModel.Children.Count > 0)
      {
        return;
      }

      ProfilerResult = profilerResult;
      HeaderText = headerText;
      this.PlanViewModel = viewModel;

      ConstructDiagramModel();
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      // Keeps the show-all button in the top-right corner.
      AdjustShowAllButtonLocation();
    }

    protected override void OnVisualStyleChanged(IVisualStyleService visualService)
    {
      base.OnVisualStyleChanged(visualService);

      // With DrawBorder on, the padding strip shows this color.
      if (DrawBorder)
        BackColor = visualService.GetColor(SkinColors.ControlDark);

      _diagram.ViewService.Palette.ButtonFaceColor = Color.FromArgb(40, 100, 230);
      _diagram.ViewService.Palette.BackgroundFocusPen.Color = visualService.GetColor(SkinColors.DecorShadow);
      _diagram.ViewService.Palette.FocusPen.Color = visualService.GetColor(SkinColors.FocusText);
      _diagram.ViewService.Palette.FocusPen.DashPattern = new float[] { 2, 1 };

      _diagram.ViewService.GetService<ProfilerSkin>().UpdateFromVisualService(visualService);

      // The image repository is created only here; ConstructDiagramModel hands it to the builder
      // for each node's image, and the rebuild below lets an existing plan take its images from
      // the new repository.
      _imageRepository?.Dispose();
      _imageRepository = new ProfilerImageRepository();

      if (PlanViewModel != null)
        ConstructDiagramModel();

      _diagram.ControllerService.RootController.Refresh();
    }

    protected virtual void RegisterModels(ControllerFactoryRegistry controllerFactoryRegistry)
    {
      // Maps each plan model type to the controller class that handles it; ConstructDiagramModel
      // casts the root controller to PlanRootModelController, which relies on the mapping for
      // PlanRootModel.
      controllerFactoryRegistry[typeof(PlanRootModel)] = typeof(PlanRootModelController);
      controllerFactoryRegistry.Add(typeof(PlanOperationModel), typeof(PlanOperationModelController));
      controllerFactoryRegistry.Add(typeof(PlanOperationLinkModel), typeof(PlanOperationLinkModelController));
      controllerFactoryRegistry.Add(typeof(PlanOperationLinkCommentModel), typeof(PlanOperationLinkCommentController));
      controllerFactoryRegistry.Add(typeof(PlanOperationCommentModel), typeof(PlanOperationCommentModelController));
    }

    /// <summary>
    /// Called from the constructor once the popup provider is bound to the diagram; the handlers
    /// object is built from the diagram and provider and is not kept here.
    /// </summary>
    protected virtual void RegisterCommandHandlers(DiagramPopupProvider popupProvider)
    {
      new ProfilerDiagramCommandHandlers(popupProvider.Diagram, popupProvider);
    }

    protected virtual void RegisterActions(ActionCollection actionTypes)
    {
      actionTypes.Add(typeof(ExportToImageAction));
    }

    /// <summary>
    /// Passed to PlanModelBuilder as its factory, so a derived view can supply its own node model
    /// type; isRoot is true only for the plan's top node.
    /// </summary>
    protected virtual PlanOperationModel CreatePlanOperationModel(IPlanViewModel viewModel, bool isRoot)
    {
      return new PlanOperationModel(viewModel, isRoot); ;
    }

    /// <summary>
    /// Called from the constructor, so the virtual RegisterActions and RegisterModels run here,
    /// before any derived constructor body. RegisterLayersOptions adds the ProfilerSkin service and
    /// must come before the GetService call that colors the cost label. The label sits at (1, 1)
    /// and the 28-pixel show-all button starts hidden; both are children of the diagram control,
    /// brought to the front so shapes do not cover them.
    /// </summary>
    private void InitializeComponent()
    {
      _diagram = new Devart.Diagram.Diagram("DevartProfilerDiagram1.0");
      _diagram.ViewService.Options.ViewOptions.WheelScale = false;

      ControllerService controller = _diagram.ControllerService;

      controller.AddService(typeof(SqlProfilerControl), _profilerControl);

      ActionCollection types = Devart.Diagram.Diagram.GetDefaultActionTypes();
      RegisterActions(types);
      controller.InteractionService.ActionService.ActionTypes = types;

      controller.ViewService.DrawService.DiagramControl.SetScrollBars(null, null);

      _diagram.ViewService.DrawService.DiagramControl.MouseLeave += OnMouseLeave;
      _diagram.ViewService.DrawService.MouseMove += OnMouseMove;
      _diagram.ViewService.DrawService.MouseUp += OnMouseUp;

      controller.InteractionService.RegisterKeyboardHandler(new ProfilerDiagramKeyboardHandler(_diagram.ControllerService));

      controller.InteractionService.ProducerService.SetActiveProducer(
        new PlanSelectionProducer(controller));

      _diagram.PrintService.PageMacroResolve += PrintService_PageMacroResolve;

      _diagram.ControllerService.InteractionService.ViewPortService.Changed += OnViewPortChange;

      ControllerFactoryRegistry registry = Devart.Diagram.Diagram.GetDefaultControllerFactoryRegistry();
      RegisterModels(registry);

      _diagram.ControllerFactoryRegistry = registry;

      _diagram.ViewService.DrawService.DiagramControl.Dock = DockStyle.Fill;
      _diagram.ViewService.DrawService.DiagramControl.Parent = this;

      controller.LayoutService.Router.ActivateRouteAlgorithm<AngleRouteAlgorithm>();

      _diagram.ModelService.RootModel = new PlanRootModel();

      RegisterLayersOptions();

      _overviewAddIn = new AutoHideableOverviewAddIn();

      _diagram.RegisterAddIn(_overviewAddIn);

      var skin = _diagram.ViewService.GetService<ProfilerSkin>();

      _labelGeneralCost = new LabelControl();

      _labelGeneralCost.SuspendLayout();
      _labelGeneralCost.AllowHtmlString = true;
      _labelGeneralCost.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      _labelGeneralCost.BackColor = skin.ModelBackColor;
      _labelGeneralCost.ForeColor = skin.ModelForeColor;
      _labelGeneralCost.Font = VisualStyleConstants.FontUI;
      _labelGeneralCost.Location = new Point(1, 1);
      _labelGeneralCost.Anchor = AnchorStyles.Top | AnchorStyles.Left;
      _labelGeneralCost.Padding = new Padding(3, 1, 3, 1);

      _diagram.ViewService.DrawService.DiagramControl.Controls.Add(_labelGeneralCost);
      _labelGeneralCost.BringToFront();

      _showAllButton = new SimpleButton()
      {
        Size = new Size(28, 28),
        ImageList = ServiceManager.Images.ImageList,
        ToolTip = DiagrammingSR.BestFitCmdToolTip,
        ImageLocation = ImageLocation.MiddleCenter,
        ImageIndex = ServiceManager.Images.GetImageIndex(3602),
        AllowFocus = false,
        Visible = false
      };

      _showAllButton.Click += OnShowAllButton;

      _diagram.ViewService.DrawService.DiagramControl.Controls.Add(_showAllButton);
      _showAllButton.BringToFront();
    }

    private void HideCustomHints()
    {
      // Clearing the flag here is what stops OnMouseMove and OnMouseLeave from hiding again and
      // makes OnShowHint build a fresh hint.
      _showCustomTip = false;
      _toolTipController.HideHint();
      _toolTipController.ShowHint(new ToolTipControlInfo());
    }

    private void CreateToolTipController()
    {
      // CloseOnClick and the largest AutoPopDelay keep a hint up until it is clicked or hidden
      // through HideCustomHints.
      _toolTipController = new HintToolTipController()
      {
        CloseOnClick = DefaultBoolean.True,
        AutoPopDelay = Int32.MaxValue
      };

      _hintTip = new HintSuperToolTip();

      _toolTipController.SetSuperTip(this, _hintTip);
    }

    private void ClearDiagram()
    {
      // Removes the first child until none remain, rather than iterating over a collection that is
      // being changed.
      while (_diagram.ModelService.RootModel.Children.Count > 0)
      {
        _diagram.ModelService.RootModel.RemoveChild(_diagram.ModelService.RootModel.Children[0], true);
      }
    }

    private void AdjustShowAllButtonLocation()
    {
      // Guards calls made before the button or diagram exists; x is the diagram control's width
      // less the button width and 1, so a 500-wide control puts the 28-wide button at x 471.
      if (_showAllButton != null && _diagram != null)
        _showAllButton.Location = new Point(_diagram.ViewService.DrawService.DiagramControl.Width - _showAllButton.Width - 1, 1);
    }

    private void ConstructDiagramModel()
    {
      _diagram.ModelService.RootModel.BeginUpdate();
      _diagram.ControllerService.BeginUpdate();
      try
      {
        ClearDiagram();

        // A new builder each time, because its cell map is never cleared.
        PlanModelBuilder modelBuilder = new PlanModelBuilder(_imageRepository, CreatePlanOperationModel);
        modelBuilder.BuildModel(PlanViewModel, _diagram.ModelService.RootModel);

        // Example: if the lowest node's top is 134, the builder's height is 134 + 48 + 104 = 286
        // and DiagramHeight becomes 316.
        DiagramHeight = (int)modelBuilder.Height + 30;

        _labelGeneralCost.BackColor = PlanOperationModelController.GetCostColor(PlanViewModel.GetProperty<double>("PercentCost"));
        _labelGeneralCost.Text = GetTotalCostText();
      }
      finally
      {
        // Runs even if building fails, so both updates are always ended; link comments are laid
        // out only after that, and the view port then moves to the margin matching where the
        // builder puts the root.
        _diagram.ModelService.RootModel.EndUpdate();
        _diagram.ControllerService.EndUpdate();
        ((PlanRootModelController)_diagram.ControllerService.RootController).LayoutLinkComments();

        _diagramLocation = new PointD(_diagram.ControllerService.RootController.WorkArea.Left - 15, _diagram.ControllerService.RootController.WorkArea.Top - 30);
        _diagram.ControllerService.InteractionService.ViewPortService.SetLocation(_diagramLocation);
      }
    }

    /// <summary>The plan's total cost as the label above the diagram shows it.</summary>
    protected virtual string GetTotalCostText()
    {
      // The bold tags render because the label allows HTML strings.
      return QueryProfilerSR.TotalCost + String.Format(" <b>{0}</b>", PlanViewModel.GetProperty<double>("TotalCost"));
    }

    private void RegisterLayersOptions()
    {
      _diagram.ModelService.RootModel.GridEnabled = false;
      _diagram.Options.ViewOptions.EnableGridSnap = false;
      _diagram.Options.ViewOptions.EnableShadows = false;

      // Hover events from the diagram reach OnShowHint through this service.
      ProfilerDiagramToolTipService toolTipService = new ProfilerDiagramToolTipService();
      toolTipService.ShowHint += OnShowHint;
      _diagram.ControllerService.AddService(typeof(ProfilerDiagramToolTipService), toolTipService);

      // Must be registered before InitializeComponent reads the skin for the cost label.
      _diagram.ViewService.AddService(typeof(ProfilerSkin), new ProfilerSkin());

      // If the group is missing or is not a DiagrammingOptionsGroup, the diagram keeps its own
      // page and print options.
      IOptionGroup og = ServiceManager.Options.GetOptionGroup("ProfilerPageSettings");
      ApplyQueryProfilerPageSettings(og as DiagrammingOptionsGroup);
    }

    private void ApplyQueryProfilerPageSettings(DiagrammingOptionsGroup dg)
    {
      if (dg != null)
      {
        // Copies are taken, so later edits to the option group reach the diagram only through
        // OnChangedOptions.
        _diagram.Options.PageOptions = (PageOptions)dg.PageOptions.Clone();
        _diagram.Options.PrintOptions = (PrintOptions)dg.PrintOptions.Clone();
      }
    }

    private void OnShowAllButton(object sender, EventArgs e)
    {
      _changeViewProgramatically = true;

      try
      {
        _diagram.ControllerService.InteractionService.ViewPortService.SetScale(1);
        _diagram.ControllerService.InteractionService.ViewPortService.SetLocation(_diagramLocation);
      }
      finally
      {
        _changeViewProgramatically = false;
        // Once shown, the button is hidden only here, since OnViewPortChange returns early while
        // it is visible.
        _showAllButton.Visible = false;
      }
    }

    private void OnMouseLeave(object sender, EventArgs e)
    {
      if (_showCustomTip)
      {
        HideCustomHints();
      }
    }

    private void OnMouseMove(object sender, DiagramMouseEventArgs e)
    {
      if (_showCustomTip)
      {
        // Moving onto empty background, or panning, closes the hint.
        if (e.Shape is RootShape
          || (_diagram.ViewService.DrawService.InteractionListener is PlanSelectionProducer.PlanPanInteractionHandler))
          HideCustomHints();
      }
    }

    private void OnMouseUp(object sender, DiagramMouseEventArgs e)
    {
      // Right button only: the control takes focus, any hint closes, and the menu opens at the
      // screen cursor position with the diagram as its context object.
      if (e.Button != MouseButtons.Right)
      {
        return;
      }

      Focus();

      HideCustomHints();

      Point p = Cursor.Position;

      ServiceManager.CommandBars.ShowPopup(p, new object[] { _diagram }, _popupProvider);
    }

    private void OnChangedOptions(object sender, OptionsChangedEventArgs e)
    {
      if (e.OptionGroupId == "ProfilerPageSettings")
      {
        ApplyQueryProfilerPageSettings(e.OptionGroup as DiagrammingOptionsGroup);
      }
    }

    private void OnShowHint(object sender, DiagramHintEventArgs e)
    {
      // No hint while the profiler popup menu is open or when there is no hint builder.
      if (ServiceManager.CommandBars.IsCommandBarVisible("PopupQueryProfiler") || _hintBuilder == null)
      {
        return;
      }
      PlanOperationModel viewModel = e.Model as PlanOperationModel;
      if (_showCustomTip)
      {
        // Hovering the operation whose hint is already up leaves it as it is; any other operation
        // replaces it.
        if (_toolTipController.ActiveObject.Equals(viewModel.BaseModel))
        {
          return;
        }

        HideCustomHints();
      }

      ToolTipControlInfo info = new ToolTipControlInfo()
      {
        ToolTipType = ToolTipType.SuperTip,
        ToolTipLocation = ToolTipLocation.Default,
        Interval = 500,
        SuperTip = _hintTip,
        Object = viewModel.BaseModel
      };
      // The flag is set before the hint appears so the mouse handlers can close it.
      _showCustomTip = true;
      _hintBuilder.Build(viewModel.BaseModel, _hintTip);
      _toolTipController.ShowHint(info);
    }

    private void OnViewPortChange(object sender, EventArgs e)
    {
      // Returns early during a programmatic reset or once the button is visible.
      if (_showAllButton == null || _changeViewProgramatically || _showAllButton.Visible)
        return;

      AdjustShowAllButtonLocation();

      bool hasScale = _diagram.ControllerService.InteractionService.ViewPortService.Scale != 1;

      PointD location = _diagram.ControllerService.InteractionService.ViewPortService.Location;
      // Compares whole units: a home x of 10.2 and a current x of 10.7 both give 10, which is no
      // change, but 11.3 counts as moved.
      bool hasLocationChange = (int)location.XValue != (int)_diagramLocation.XValue
        || (int)location.YValue != (int)_diagramLocation.YValue;

      _showAllButton.Visible = hasScale || hasLocationChange;
    }

    private void PrintService_PageMacroResolve(object sender, PageMacroResolveEventArgs e)
    {
      Devart.SytaTor.Diagramming.Utils.PrintServicePageMacroResolve(sender, _diagram, e);
    }

    /// <summary>
    /// Lays out a plan tree on a grid where each tree level is a column ColumnWidth to the right of
    /// its parent and siblings go downward in steps of RowHeight. One BuildModel call per builder,
    /// since the cell map is never cleared.
    /// </summary>
    private class PlanModelBuilder
    {
      /// <summary>
      /// Cells keyed by the text of a location; a null value reserves a skipped row so nothing is
      /// placed there later.
      /// </summary>
      private readonly Dictionary<string, LinkableModelBase> _occupiedCells;
      /// <summary>
      /// For each node, how many nodes follow it along its first-child chain.
      /// </summary>
      private Dictionary<IPlanViewModel, int> _chainLengths;
      private readonly ProfilerImageRepository _imageRepository;
      private readonly Func<IPlanViewModel, bool, PlanOperationModel> _createModel;
      private int _rowHeight;
      private int _columnWidth;
      private int _nodeSize;
      private double _height;
      private double _width;

      public PlanModelBuilder(ProfilerImageRepository imageRepository, Func<IPlanViewModel, bool, PlanOperationModel> createModel)
      {
        _occupiedCells = new Dictionary<string, LinkableModelBase>();
        _imageRepository = imageRepository;
        // Nodes are 48 square; RowHeight and ColumnWidth are the steps between grid rows and
        // columns.
        NodeSize = 48;
        RowHeight = 104;
        ColumnWidth = 96;
        _createModel = createModel;
      }

      public int RowHeight
      {
        get
        {
          return _rowHeight;
        }
        set
        {
          _rowHeight = value;
        }
      }

      public int ColumnWidth
      {
        get
        {
          return _columnWidth;
        }
        set
        {
          _columnWidth = value;
        }
      }

      public int NodeSize
      {
        get
        {
          return _nodeSize;
        }
        set
        {
          _nodeSize = value;
        }
      }

      public double Height
      {
        get
        {
          return _height;
        }
        private set
        {
          _height = value;
        }
      }

      public double Width
      {
        get
        {
          return _width;
        }
        private set
        {
          _width = value;
        }
      }

      public void BuildModel(IPlanViewModel rootViewModel, IRootModel rootModel)
      {
        _chainLengths = new Dictionary<IPlanViewModel, int>();
        // Chain lengths must exist before nodes are placed, because PlaceModel reads them;
        // ArrangeColumns then respaces the finished columns and sets Height and Width.
        CountChainLengths(rootViewModel, null, _chainLengths, true);
        BuildNodes(rootViewModel, rootModel);
        ArrangeColumns();
      }

      private void PlaceModel(PlanOperationModel parent, PlanOperationModel model, double top)
      {
        // The root always goes at (15, 30).
        PointD location = new PointD(15, 30);
        if (parent != null)
        {
          // A child first aims for the next column on row top.
          location = new PointD(parent.Location.XValue + ColumnWidth, top);
          if (_occupiedCells.ContainsKey(location.ToString()))
          {
            int shift = 0;
            bool isFree = false;
            bool isBlocked = false;
            // Moves down one row at a time until the cell in this column is free and, for a node
            // with a chain, the cells its chain will need in the following columns on that row are
            // free too; the chain check only happens once the first-choice cell is taken. Example:
            // siblings under a root at (15, 30) land at (111, 30), then (111, 134), then (111,
            // 238).
            while (!isFree || isBlocked)
            {
              shift++;
              location = new PointD(parent.Location.XValue + ColumnWidth, top + RowHeight * shift);
              isFree = !_occupiedCells.ContainsKey(location.ToString());

              int chainLength;
              if (_chainLengths.TryGetValue(model.BaseModel, out chainLength) && chainLength > 0)
              {
                // Columns 2 to chainLength + 1 past the parent are where the node's first-child
                // chain will go; a chain length of 2 checks the two cells after the node.
                for (int column = 2; column < chainLength + 2; column++)
                {
                  PointD nextCell = new PointD(parent.Location.XValue + ColumnWidth * column, top + RowHeight * shift);
                  isBlocked = _occupiedCells.ContainsKey(nextCell.ToString());
                  if (isBlocked)
                    break;
                }
              }
            }

            // Rows passed over in this column are reserved with null so no later node fills the
            // gap above this one.
            for (int row = 1; row < shift; row++)
            {
              PointD skippedCell = new PointD(parent.Location.XValue + ColumnWidth, top + RowHeight * row);
              _occupiedCells[skippedCell.ToString()] = null;
            }
          }
        }

        model.Location = location;
        _occupiedCells[model.Location.ToString()] = model;
      }

      private void ArrangeColumns()
      {
        Dictionary<double, List<LinkableModelBase>> columns = new Dictionary<double, List<LinkableModelBase>>();
        Height = 0;
        foreach (PlanOperationModel model in _occupiedCells.Values)
        {
          if (model == null)
            continue;

          // Height is the lowest node's bottom plus one more row.
          double bottom = model.Location.YValue + model.Size.HeightValue + RowHeight;
          if (Height < bottom)
            Height = bottom;

          if (!columns.ContainsKey(model.Location.XValue))
            columns[model.Location.XValue] = new List<LinkableModelBase>();
          columns[model.Location.XValue].Add(model);
        }

        int index = 0;
        Width = 0;
        foreach (KeyValuePair<double, List<LinkableModelBase>> column in columns)
        {
          // The first column visited keeps its positions and adds only NodeSize to Width.
          if (index == 0 || index == columns.Count)
          {
            index++;
            Width += NodeSize;
          }
          else
          {
            // Each other column is centred in a span of NodeSize + 2 × ColumnWidth starting at the
            // running Width; with the defaults a 48-wide node lands at Width + 96, so with Width
            // 48 the column goes to x 144, Width grows by 144 to 192, and the next column goes to
            // x 288.
            double columnSpace = NodeSize + ColumnWidth * 2;
            foreach (LinkableModelBase model in column.Value)
            {
              model.Location = new PointD(Width + columnSpace / 2 - model.Size.WidthValue / 2, model.Location.YValue);
            }
            Width += NodeSize + ColumnWidth;
            index++;
          }
        }
      }

      private void BuildNodes(IPlanViewModel rootViewModel, IRootModel rootModel)
      {
        // The root is placed and its whole subtree built before the root's own links are added.
        PlanOperationModel rootOperation = CreateModel(rootViewModel, rootModel, true);
        PlaceModel(null, rootOperation, 0);
        foreach (PlanOperationModel child in BuildChildren(rootViewModel.GetChildNodes(), rootOperation, rootModel))
        {
          rootModel.AddChild(new PlanOperationLinkModel(rootOperation, child));
        }
      }

      private List<PlanOperationModel> BuildChildren(IEnumerable<IPlanViewModel> viewModels, PlanOperationModel parent, IRootModel rootModel)
      {
        // A leaf yields an empty list.
        if (!viewModels.Any())
          return new List<PlanOperationModel>(0);

        List<PlanOperationModel> result = new List<PlanOperationModel>();
        // The first child aims for its parent's row, so a first-child chain forms a straight row;
        // later siblings aim for the previous sibling's row and are pushed down from there.
        double top = parent.Location.YValue;
        foreach (IPlanViewModel viewModel in viewModels)
        {
          PlanOperationModel model = CreateModel(viewModel, rootModel, false);
          PlaceModel(parent, model, top);
          top = model.Location.YValue;
          result.Add(model);

          // Depth-first: a node's whole subtree is placed before its next sibling, so that sibling
          // is fitted around cells the earlier subtree already holds.
          foreach (PlanOperationModel child in BuildChildren(viewModel.GetChildNodes(), model, rootModel))
          {
            rootModel.AddChild(new PlanOperationLinkModel(model, child));
          }
        }
        return result;
      }

      private PlanOperationModel CreateModel(IPlanViewModel viewModel, IRootModel rootModel, bool isRoot)
      {
        // The node and each of its comment models all become children of the root model.
        PlanOperationModel model = _createModel(viewModel, isRoot);
        model.Size = new SizeD(NodeSize, NodeSize);
        model.Image = _imageRepository.GetImage(viewModel.GetImageIndex());
        rootModel.AddChild(model);
        foreach (CommentModel comment in model.GetComments())
        {
          rootModel.AddChild(comment);
        }
        return model;
      }

      /// <summary>
      /// A chain starts at the root and at every child after the first, while a first child joins
      /// its parent's queue; only the call that started a chain drains it, giving each node the
      /// count left behind it. Example: A with first child B, whose first child is C, plus a second
      /// child D: the chain A, B, C gives A 2, B 1 and C 0, and D starts its own chain with 0.
      /// </summary>
      private void CountChainLengths(IPlanViewModel viewModel, Queue<IPlanViewModel> chain, Dictionary<IPlanViewModel, int> chainLengths, bool startsChain)
      {
        if (startsChain)
          chain = new Queue<IPlanViewModel>();

        chain.Enqueue(viewModel);
        try
        {
          int index = 0;
          foreach (IPlanViewModel child in viewModel.GetChildNodes())
          {
            CountChainLengths(child, chain, chainLengths, index > 0);
            index++;
          }
        }
        finally
        {
          // Drains even when a child call throws, and only in the call where startsChain is true.
          while (startsChain && chain.Count > 0)
          {
            chainLengths[chain.Dequeue()] = chain.Count;
          }
        }
      }
    }
  }
}
