/*
 * Builds and refreshes the diagram shape for one field of a table. The shape is an 18-high panel
 * holding a key icon, an optional check box, a filter icon at the right edge and a name label
 * between them. CreateShape builds these children once and keeps them in fields. FillShape later
 * reads the field model to set icons, check state, colors and hint texts, then calls RealignShapes
 * to place the label and filter icon according to whether a filter is shown. Clicking the check
 * box runs the checked or unchecked field action on this controller.
 */
namespace FieldDiagramControllers
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;
  using Devart.SytaTor;
  using Devart.SytaTor.QueryBuilder;
  using Devart.Diagram;

  /// <summary>
  /// Represents a <see cref="Controller"/> that displays a field model.
  /// </summary>
  class FieldShapeController : Controller
  {
    private TransparentImageShape keyIcon;
    protected CheckBoxController CheckBox;
    protected LabelShape NameLabel;
    private TransparentImageShape filterIcon;
    
    #region Properties

    private IFieldModel FieldModel
    {
      get
      {
        return Model as IFieldModel;
      }
    }

    private DiagramThemeService ThemeService
    {
      get
      {
        return ControllerService.ViewService.GetService<DiagramThemeService>();
      }
    }

    /// <summary>
    /// Gives the label's left edge. 20 clears the 16-wide key icon at x = 2, and 38 also clears the
    /// check box placed at x = 20.
    /// </summary>
    protected int GetLeftOffset()
    {
      if (!FieldModel.HasCheck)
        return 20;
      else
        return 38;
    }

    #endregion Properties

    #region Create methods

    /// <summary>
    /// Constructs a <b><see cref="FieldShapeController"/></b> object.
    /// </summary>
    /// <param name="controllerService">The service of controllers.</param>
    /// <param name="model">the model.</param>
    public FieldShapeController(ControllerService controllerService, IModel model)
      : base(controllerService, model)
    {
    }

    protected override void RegisterCommandHandlers()
    {
      base.RegisterCommandHandlers();

      CommandHandler handler;
      
      // The move and resize handlers are added with ExposeActions set to false, while the focus,
      // shape, selection and toggle handlers are added with their defaults.
      handler = new MoveCommandHandler(this, ControllerService);
      handler.ExposeActions = false;
      this.CommandHandlers.Add(handler);

      handler = new ResizeCommandHandler(this, ControllerService);
      handler.ExposeActions = false;
      this.CommandHandlers.Add(handler);

      this.CommandHandlers.Add(new FocusCommandHandler(this, ControllerService));
      this.CommandHandlers.Add(new ShapeCommandHandler(this, ControllerService));
      this.CommandHandlers.Add(new SelectionCommandHandler(this, ControllerService));
      this.CommandHandlers.Add(new ToggleInSelectTransmitter(this, ControllerService));
    }

    #endregion Create methods

    #region Overrides

    protected override IShape CreateShape()
    {
      IShape shape = new PanelShape(ControllerService.ViewService, this);
      shape.BeginUpdate();
      shape.Size = new SizeD(120, 18);
      shape.VisibilityMode = VisibilityMode.Automatic;

      keyIcon = new TransparentImageShape(ControllerService.ViewService, this);
      keyIcon.BeginUpdate();
      keyIcon.VisibilityMode = VisibilityMode.Automatic;
      shape.AddChild(keyIcon);
      keyIcon.Location = new PointD(2, 2);
      keyIcon.Size = new SizeD(16, 16);
      keyIcon.EndUpdate();

      // CheckBox stays null when HasCheck is false. FillShape guards its use with the same
      // HasCheck flag, and OnCheck_Click is only subscribed here.
      if (FieldModel.HasCheck)
      {
        // Check controller & shape
        CheckBox = new CheckBoxController(ControllerService);
        CheckBox.Shape.BeginUpdate();
        CheckBox.Shape.VisibilityMode = VisibilityMode.Automatic;
        CheckBox.Shape.Location = new PointD(20, 3);

        // Register it as a child of this
        CheckBox.Parent = this;
        CheckBox.Init();

        // Set Host
        CheckBox.SetHostShape(shape);
        CheckBox.Click += OnCheck_Click;
        CheckBox.Shape.EndUpdate();
      }
      
      // Label shape
      int rightOffset = 18;

      // filter icon
      filterIcon = new TransparentImageShape(ControllerService.ViewService, this);
      filterIcon.BeginUpdate();
      filterIcon.VisibilityMode = VisibilityMode.Automatic;
      shape.AddChild(filterIcon);
      // With the initial 120-wide panel, the filter icon starts at x = 120 - 18 = 102, so its 16
      // pixels end 2 short of the right edge. The right anchor keeps that gap when the panel is
      // resized.
      filterIcon.Location = new PointD(shape.Size.Width - new Dimension(rightOffset), new Dimension(2));
      filterIcon.Size = new SizeD(16, 16);
      filterIcon.AnchorStyles = AnchorStyles.Top | AnchorStyles.Right;
      filterIcon.EndUpdate();
      rightOffset += 2;

      // text label
      NameLabel = new LabelShape(ControllerService.ViewService, this);
      NameLabel.BeginUpdate();
      shape.AddChild(NameLabel);
      NameLabel.Location = new PointD(38, 2);
      // The initial label width is 120 - (20 + 38) = 62, which leaves room for both the filter
      // slot and a check box. RealignShapes recomputes it on every fill.
      NameLabel.Size = new SizeD(shape.Size.Width - new Dimension(rightOffset + 38), new Dimension(16));
      NameLabel.AnchorStyles = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      NameLabel.EnableEllipsis = true;
      NameLabel.Font = ThemeService.QueryBuilderFont;
      NameLabel.EndUpdate();

      shape.AlignStyle = ShapeAlignStyle.Fill;
      shape.EndUpdate();
      return shape;
    }

    protected override void FillShape(IShape shape)
    {
      // While custom painting is on, nothing is filled, not even the base fill.
      if (GetState(ControllerState.CustomPainting))
        return;

      base.FillShape(shape);

      // Only the controller's own shape is filled; the test comes before BeginUpdate, so a return
      // leaves no child inside an update.
      if (shape != Shape)
        return;

      // The children are put into update mode before any change and released at the end. The check
      // box shape is opened and closed separately inside the HasCheck branch.
      filterIcon.BeginUpdate();

      keyIcon.BeginUpdate();
      NameLabel.BeginUpdate();

      IFieldModel fieldModel = (IFieldModel)Model;

      switch (fieldModel.KeyType)
      {
        case KeyType.Primary:
          keyIcon.Image = QueryBuilderImages.PrimaryKeyIcon;
          break;
        case KeyType.Foreign:
          keyIcon.Image = QueryBuilderImages.ForeignKeyIcon;
          break;
        default:
          keyIcon.Image = null;
          break;
      }
      
      if (fieldModel.HasCheck)
      {
        CheckBox.Shape.BeginUpdate();
        // A DmlFieldModel carries its own three-state CheckState, which lets the all-columns field
        // show Indeterminate. Other models map Selected to Checked or Unchecked.
        var dfm = Model as DmlFieldModel;
        if (dfm != null)
          CheckBox.CheckState = dfm.CheckState;
        else
          CheckBox.CheckState = fieldModel.Selected ? CheckState.Checked : CheckState.Unchecked;

        CheckBox.Shape.EndUpdate();
      }

      // A selected field gets the theme's selection color with white text. Otherwise the panel is
      // transparent and the text uses the theme's text color.
      if (IsSelected)
      {
        ((PanelShape)shape).Color = ThemeService.SelectedShapeColor;
        NameLabel.ForeColor = Color.White;
      }
      else
      {
        ((PanelShape)shape).Color = Color.Transparent;
        NameLabel.ForeColor = ThemeService.TextColor;
      }

      NameLabel.HintText = string.Format(QueryBuilderSR.ColumnNameHint, fieldModel.Name, fieldModel.ColumnType);
      NameLabel.Text = fieldModel.Name;
      
      // A non-empty filter shows the icon with a hint of the form " caption: filter". Otherwise
      // the image and hint are cleared, and RealignShapes then gives the freed space to the label.
      if (!string.IsNullOrEmpty(fieldModel.Filter))
      {
        filterIcon.Image = QueryBuilderImages.FilterIcon;
        filterIcon.HintText = string.Format(System.Globalization.CultureInfo.InvariantCulture, " {0}: {1}", QueryBuilderRes.SelectionEditor_colFilterText_ColumnName, fieldModel.Filter);        
      }
      else
      {
        filterIcon.Image = null;
        filterIcon.HintText = string.Empty;
      }

      RealignShapes(fieldModel);

      filterIcon.EndUpdate();

      NameLabel.EndUpdate();

      keyIcon.EndUpdate();
    }

    /// <summary>
    /// Recomputes the label bounds from the current panel width. For example, a 120-wide panel with
    /// a filter and a check box puts the filter at x = 102, sets space to 20, and places the label
    /// at x = 38 with width 120 - (20 + 38) = 62. With no filter and no check box, the label sits
    /// at x = 20 with width 120 - (2 + 20) = 98.
    /// </summary>
    protected virtual void RealignShapes(IFieldModel fieldModel)
    {
      int space = 0;

      IShape shape = Shape;

      if (filterIcon.Image != null)
      {
        space += 18;
        filterIcon.Location = new PointD(shape.Size.Width - new Dimension(space), new Dimension(2));
      }

      space += 2;
      NameLabel.Location = new PointD(GetLeftOffset(), 2);
      NameLabel.Size = new SizeD(shape.Size.Width - new Dimension(space + GetLeftOffset()), new Dimension(16));
    }

    #endregion Overrides
   
    #region Event handlers

    /// <summary>
    /// Picks the action from the check box's current state. Checked runs CheckedFieldAction, and
    /// any other state, Unchecked or Indeterminate, runs UncheckedFieldAction. Either one is
    /// executed with this controller.
    /// </summary>
    private void OnCheck_Click(object sender, EventArgs e)
    {
      Devart.Diagram.Action action;
      if (CheckBox.CheckState == CheckState.Checked)
        action = ControllerService.InteractionService.ActionService.GetAction(typeof(CheckedFieldAction));
      else
        action = ControllerService.InteractionService.ActionService.GetAction(typeof(UncheckedFieldAction));
      action.Execute(this);
    }
    #endregion Event handlers

    public override bool Execute(Command command)
    {
      return base.Execute(command);
    }
  }
}
