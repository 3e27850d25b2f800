/*
 * Controls one field row inside a table shape. CreateShape builds a panel holding a key icon, an
 * optional checkbox, a filter icon and a name label, and stores those child shapes in fields that
 * FillShape later updates from the IFieldModel. FillShape sets the icons, checkbox state, colours,
 * text and hints, and RealignShapes then places the filter icon and label around whatever is
 * shown. Clicking the checkbox runs SelectFieldAction or UnselectFieldAction. The child-shape
 * fields are set only in CreateShape, so it has to run before FillShape.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;
using Devart.Diagram;
using Devart.SytaTor;
using Devart.SytaTor.QueryBuilder;
using Devart.SytaTor.Diagram.Shapes;
using Devart.SytaTor.Diagram.Theme;


namespace Ghlo
{
    internal class FieldController : Controller
    {
        public FieldController(Devart.Diagram.ControllerService controllerService, IModel model)
            : base(controllerService, model)
        {
        }

        private IFieldModel GetFieldModel()
        {
            return Model as IFieldModel;
        }

        protected int GetLabelLeft()
        {
            // The key icon spans 2 to 18, so the label starts at 20, or at 38 when a checkbox
            // occupies the space from 20.
            return GetFieldModel().HasCheck ? 38 : 20;
        }

        protected uBPx GetTableElement()
        {
            IDiagramTheme diagramService = ControllerService.ViewService.GetService<IDiagramTheme>();
            // The theme element is looked up by the TableType name of the field's grandparent
            // model, which must be a SimpleTableModel or the cast throws.
            return diagramService.GetElement(((SimpleTableModel)Model.Parent.Parent).TableType.ToString()) as uBPx;
        }

        public override IShape CreateResponse(Response response)
        {
            switch (response)
            {
                case Response.Focus:
                    // Focus gets EmptyFocusResponse, which paints nothing; every other response
                    // type gets null.
                    return new EmptyFocusResponse(ControllerService.ViewService, this);
            }
            return null;
        }

        protected override void RegisterCommandHandlers()
        {
            base.RegisterCommandHandlers();
            // Move and resize handlers are registered with ExposeActions off, while the focus,
            // selection, field-selection and in-select handlers keep their defaults.
            CommandHandler commandHandler = new MoveCommandHandler(this, ControllerService);
            commandHandler.ExposeActions = false;
            CommandHandlers.Add(commandHandler);
            commandHandler = new ResizeCommandHandler(this, ControllerService);
            commandHandler.ExposeActions = false;
            CommandHandlers.Add(commandHandler);
            CommandHandlers.Add(new FocusCommandHandler(this, ControllerService));
            CommandHandlers.Add(new FieldSelectCommandHandler(this, ControllerService));
            CommandHandlers.Add(new SelectFieldCommandHandler(this, ControllerService));
            CommandHandlers.Add(new ToggleInSelectTransmitter(this, ControllerService));
        }

        protected override Devart.Diagram.IShape CreateShape()
        {
            PanelShape panelShape = new PanelShape(ControllerService.ViewService, this);
            panelShape.BeginUpdate();
            panelShape.Size = new SizeD(120.0, 18.0);
            panelShape.VisibilityMode = VisibilityMode.Always;
            panelShape.Color = Color.Pink;
            keyImage = new ImageProviderShape(ControllerService.ViewService, this);
            keyImage.BeginUpdate();
            keyImage.VisibilityMode = VisibilityMode.Always;
            panelShape.AddChild(keyImage);
            keyImage.Location = new PointD(2.0, 2.0);
            keyImage.Size = new SizeD(16.0, 16.0);
            keyImage.EndUpdate();
            if (GetFieldModel().HasCheck)
            {
                // The checkbox is created only when the model has HasCheck at the time the shape
                // is built. It is hosted on the panel through SetHostShape, and its Click event
                // drives OnCheckBoxClick.
                checkBox = new LhAG(ControllerService);
                checkBox.Shape.BeginUpdate();
                checkBox.Shape.VisibilityMode = VisibilityMode.Always;
                checkBox.Shape.Location = new PointD(20.0, 3.0);
                checkBox.Parent = this;
                checkBox.Init();
                checkBox.SetHostShape(panelShape);
                checkBox.Click += OnCheckBoxClick;
                checkBox.Shape.EndUpdate();
            }
            int num = 18;
            filterImage = new ImageProviderShape(ControllerService.ViewService, this);
            filterImage.BeginUpdate();
            filterImage.VisibilityMode = VisibilityMode.Always;
            panelShape.AddChild(filterImage);
            // With num = 18, the filter icon sits at 120 - 18 = 102, so its 16-unit width ends 2
            // units before the panel edge.
            filterImage.Location = new PointD(panelShape.Size.Width - new Dimension(num), new Dimension(2.0));
            filterImage.Size = new SizeD(16.0, 16.0);
            filterImage.AnchorStyles = AnchorStyles.Top | AnchorStyles.Right;
            filterImage.EndUpdate();
            num += 2;
            nameLabel = new LabelShape(ControllerService.ViewService, this);
            nameLabel.BeginUpdate();
            panelShape.AddChild(nameLabel);
            nameLabel.Location = new PointD(38.0, 2.0);
            // num is now 20, so the label starts at 38 and is 120 - (20 + 38) = 62 wide, ending at
            // 100 just before the filter icon; RealignShapes later recomputes this position and
            // width.
            nameLabel.Size = new SizeD(panelShape.Size.Width - new Dimension(num + 38), new Dimension(16.0));
            nameLabel.AnchorStyles = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            nameLabel.EnableEllipsis = true;
            nameLabel.Font = GetTableElement().bBcn();
            nameLabel.EndUpdate();
            panelShape.AlignStyle = ShapeAlignStyle.Left | ShapeAlignStyle.Right;
            panelShape.EndUpdate();
            return panelShape;
        }

        protected override void FillShape(IShape shape)
        {
            // Nothing is refilled while the controller is in the Moving state, and for any shape
            // other than the main panel only the base fill runs.
            if (GetState(ControllerState.Moving))
            {
                return;
            }
            base.FillShape(shape);
            if (shape != Shape)
            {
                return;
            }
            filterImage.BeginUpdate();
            keyImage.BeginUpdate();
            nameLabel.BeginUpdate();
            // The updates opened on the three child shapes are closed only after RealignShapes has
            // repositioned them.
            IFieldModel fieldModel = (IFieldModel)Model;
            switch (fieldModel.KeyType)
            {
                case KeyType.Primary:
                    keyImage.Image = uBHj.CBf0();
                    break;
                case KeyType.Foreign:
                    keyImage.Image = uBHj.zBfH();
                    break;
                default:
                    keyImage.Image = null;
                    break;
            }
            // A DmlFieldModel supplies its own CheckState; any other field model maps Selected to
            // Checked or Unchecked.
            if (GetFieldModel().HasCheck)
            {
                checkBox.Shape.BeginUpdate();
                DmlFieldModel dmlFieldModel = Model as DmlFieldModel;
                if (dmlFieldModel != null)
                {
                    checkBox.CheckState = dmlFieldModel.CheckState;
                }
                else
                {
                    checkBox.CheckState = fieldModel.Selected ? CheckState.Checked : CheckState.Unchecked;
                }
                checkBox.Shape.EndUpdate();
            }
            // Selected rows take their background and text colours from the table's theme element;
            // unselected rows get a transparent background and the theme's other text colour.
            if (IsSelected)
            {
                ((PanelShape)shape).Color = GetTableElement().PBcr();
                nameLabel.ForeColor = GetTableElement().yBcQ();
            }
            else
            {
                ((PanelShape)shape).Color = Color.Transparent;
                nameLabel.ForeColor = GetTableElement().aBcB();
            }
            nameLabel.HintText = string.Format(QueryBuilderSR.ColumnNameHint, fieldModel.Name, fieldModel.ColumnType);
            nameLabel.Text = fieldModel.Name;
            // A non-empty Filter shows the filter icon with a hint made of the filter column
            // caption and the filter text. An empty or null Filter clears both, and RealignShapes
            // then gives that space to the label.
            if (!string.IsNullOrEmpty(fieldModel.Filter))
            {
                filterImage.Image = uBHj.kBfM();
                filterImage.HintText = string.Format(CultureInfo.InvariantCulture, " {0}: {1}", QueryBuilderRes.SelectionEditor_colFilterText_ColumnName, fieldModel.Filter);
            }
            else
            {
                filterImage.Image = null;
                filterImage.HintText = string.Empty;
            }
            RealignShapes(fieldModel);
            filterImage.EndUpdate();
            nameLabel.EndUpdate();
            keyImage.EndUpdate();
        }

        /// <summary>
        /// Recomputes positions from the current panel width. Example with width 120 and a
        /// checkbox: with a filter icon, num goes from 18 to 20, the icon sits at 102 and the label
        /// is 120 - 58 = 62 wide. Without the icon, num is only 2 and the label widens to 80. With
        /// neither a checkbox nor a filter, the label starts at 20 and is 98 wide.
        /// </summary>
        protected virtual void RealignShapes(IFieldModel fm)
        {
            int num = 0;
            IShape shape = Shape;
            if (filterImage.Image != null)
            {
                num += 18;
                filterImage.Location = new PointD(shape.Size.Width - new Dimension(num), new Dimension(2.0));
            }
            num += 2;
            nameLabel.Location = new PointD(GetLabelLeft(), 2.0);
            nameLabel.Size = new SizeD(shape.Size.Width - new Dimension(num + GetLabelLeft()), new Dimension(16.0));
        }

        private void OnCheckBoxClick(object sender, EventArgs e)
        {
            // The checkbox state when Click fires picks the action: Checked runs SelectFieldAction
            // (InSelectCommand true), and any other state runs UnselectFieldAction
            // (InSelectCommand false), both on this controller.
            Devart.Diagram.Action action = checkBox.CheckState == CheckState.Checked ? ControllerService.InteractionService.ActionService.GetAction(typeof(SelectFieldAction)) : ControllerService.InteractionService.ActionService.GetAction(typeof(UnselectFieldAction));
            action.Execute(this);
        }

        public override bool Execute(Command command)
        {
            return base.Execute(command);
        }

        private class EmptyFocusResponse : RoundRectFocusResponse
        {
            public EmptyFocusResponse(ViewService viewService, Controller controller)
                : base(viewService, controller)
            {
            }

            /// <summary>
            /// Left empty, so a focused field draws no focus response of its own.
            /// </summary>
            public override void Paint(ICanvas canvas)
            {
            }
        }

        private ImageProviderShape keyImage;
        /// <summary>
        /// Set only when the model had HasCheck when the shape was created; otherwise it stays
        /// null.
        /// </summary>
        protected LhAG checkBox;
        protected LabelShape nameLabel;
        private ImageProviderShape filterImage;
    }
}
