/*
 * Builds and refreshes the visual row for one field inside a table shape. CreateShape assembles a
 * panel holding a key-type icon, an optional three-state check box, a filter icon and a name
 * label. It keeps those children in fields so that FillShape and RealignShapes can later copy the
 * field model's key type, check state, selection colors, name and filter onto them. CreateShape
 * must therefore run before FillShape. Clicking the check box runs the select or unselect field
 * action.
 */
using System;
using Devart.Diagram;
using Devart.Common;
using System.Drawing;
using Devart.SytaTor.Diagramming;
using System.Windows.Forms;
using System.Globalization;
using Command = Devart.Diagram.Command;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Controller for a field of a table-shape.
	/// </summary>
	internal class FieldController : Controller
	{
		/// <summary>
		/// Constructor for the <see cref="FieldController"/> class.
		/// </summary>
		public FieldController(ControllerService controllerService, IModel model)
			: base(controllerService, model)
		{
		}

		/// <summary>
		/// Yields null when Model is not an IFieldModel; NameLocationX and CreateShape dereference
		/// it without a check, so this controller expects a field model.
		/// </summary>
		private IFieldModel FieldModel
		{
			get
			{
				return Model as IFieldModel;
			}
		}

		protected int NameLocationX
		{
			get
			{
				// Without a check box the label sits at 20, just past the 16-wide type icon placed
				// at x=2; with one, it moves to 38 to clear the check box placed at x=20.
				return FieldModel.HasCheck ? 38 : 20;
			}
		}

		protected IQueryBuilderSkin Skin
		{
			get
			{
				// The skin is looked up again on every read, chosen by the TableType of the
				// grandparent model, which must be a SimpleTableModel or the cast throws.
				return ((QueryBuilderDiagramSkin)ControllerService.ViewService.GetService<Devart.SytaTor.Diagramming.IDiagramSkin>()).GetSkin(((SimpleTableModel)Model.Parent.Parent).TableType);
			}
		}

		#region IController Members

		/// <summary>
		/// Creates a focus rectangle shape.
		/// </summary>
		/// <returns>Focus rectangle shape.</returns>
		/// <remarks>If method can not create a response shape, it returns <b>null</b>.</remarks>
		public override IShape CreateResponse(Devart.Diagram.Response response)
		{
			// Only highlight requests get a response shape, and that shape paints nothing.
			if (response != Response.Highlight)
				return null;
			return new FieldFocusResponse(this.ControllerService.ViewService, this);
		}

		/// <summary>
		/// Registers the instances of <see cref="CommandHandler"/> that this controller will provide services for.
		/// </summary>
		/// <remarks>
		/// On top of the <b>CommandHandlers</b> that are registered by default with the base class, this method also registers the field-specific command handlers:
		/// <see cref="MoveCommandHandler"/>, <see cref="ResizeCommandHandler"/>, <see cref="FocusCommandHandler"/>, <see cref="FieldSelectCommandHandler"/>,
		/// <see cref="UpdateFieldCommandHandler"/>, <see cref="ToggleInSelectTransmitter"/>.
		/// </remarks>
		protected override void RegisterCommandHandlers()
		{
			// Base handlers are registered first, then the field-specific ones are appended.
			base.RegisterCommandHandlers();

			CommandHandler commandHandler;
			commandHandler = new MoveCommandHandler(this, ControllerService);
			// Move and resize handlers are added with ExposeActions turned off, unlike the four
			// handlers added after them.
			commandHandler.ExposeActions = false;
			CommandHandlers.Add(commandHandler);
			commandHandler = new ResizeCommandHandler(this, ControllerService);
			commandHandler.ExposeActions = false;
			CommandHandlers.Add(commandHandler);
			CommandHandlers.Add(new FocusCommandHandler(this, ControllerService));
			CommandHandlers.Add(new FieldSelectCommandHandler(this, ControllerService));
			CommandHandlers.Add(new UpdateFieldCommandHandler(this, ControllerService));
			CommandHandlers.Add(new ToggleInSelectTransmitter(this, ControllerService));
		}

		#endregion IController Members

		/// <summary>
		/// Created in CreateShape; cbInSelect exists only when the model has a check, and the
		/// others are always created.
		/// </summary>
		ImageProviderShape typeImage;
		protected ThreeStateCheckController cbInSelect;
		protected LabelShape nameLabel;
		ImageProviderShape filterImage;

		protected override IShape CreateShape()
		{
			PanelShape shape = new PanelShape(ControllerService.ViewService, this);
			shape.BeginUpdate();
			shape.Size = new SizeD(120, 18);
			shape.VisibilityMode = VisibilityMode.Visible;
			// This color is only initial; FillShape replaces it with the selection color or
			// Transparent.
			shape.Color = System.Drawing.Color.Pink;

			typeImage = new ImageProviderShape(ControllerService.ViewService, this);
			typeImage.BeginUpdate();
			typeImage.VisibilityMode = VisibilityMode.Visible;
			shape.AddChild(typeImage);
			typeImage.Location = new PointD(2, 2);
			typeImage.Size = new SizeD(16, 16);
			typeImage.EndUpdate();

			// The same HasCheck flag gates the check box here, its filling in FillShape, and the
			// label offset in NameLocationX, so all three stay consistent.
			if (FieldModel.HasCheck)
			{
				this.cbInSelect = new ThreeStateCheckController(ControllerService);
				this.cbInSelect.Shape.BeginUpdate();
				this.cbInSelect.Shape.VisibilityMode = VisibilityMode.Visible;
				this.cbInSelect.Shape.Location = new PointD(20, 3);
				this.cbInSelect.Parent = this;
				this.cbInSelect.Init();
				this.cbInSelect.SetHostShape(shape);
				this.cbInSelect.Click += new EventHandler(checkBox_Click);
				this.cbInSelect.Shape.EndUpdate();
			}

			// Right-side layout for a 120-wide panel: the 16-wide filter icon sits at 120-18=102,
			// then padding grows to 20, so the label gets 120-(20+38)=62 width.
			int controlsRightPadding = 18;

			// icon
			filterImage = new ImageProviderShape(ControllerService.ViewService, this);
			filterImage.BeginUpdate();
			filterImage.VisibilityMode = VisibilityMode.Visible;
			shape.AddChild(filterImage);
			filterImage.Location = new PointD(shape.Size.Width - new Dimension(controlsRightPadding), new Dimension(2));
			filterImage.Size = new SizeD(16, 16);
			filterImage.AnchorStyles = AnchorStyles.Top | AnchorStyles.Right;
			filterImage.EndUpdate();
			controlsRightPadding += 2;

			// caption (label)
			nameLabel = new LabelShape(ControllerService.ViewService, this);
			nameLabel.BeginUpdate();
			shape.AddChild(nameLabel);
			nameLabel.Location = new PointD(38, 2);
			nameLabel.Size = new SizeD(shape.Size.Width - new Dimension(controlsRightPadding + 38), new Dimension(16));
			nameLabel.AnchorStyles = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			
			nameLabel.EnableEllipsis = true;

			
			nameLabel.Font = Devart.Shell.VisualStyleConstants.FontUI;

			nameLabel.EndUpdate();

			shape.AlignStyle = ShapeAlignStyle.AlignFields;
			shape.EndUpdate();

			return shape;
		}

		protected override void FillShape(IShape shapeToFill)
		{
			// A controller in the StaticCanvas state is not refilled at all.
			if (this.GetState(ControllerState.StaticCanvas))
				return;

			base.FillShape(shapeToFill);

			// fill only original shape
			if (shapeToFill != this.Shape)
				return;

			filterImage.BeginUpdate();
			typeImage.BeginUpdate();
			nameLabel.BeginUpdate();

			// A hard cast, so a non-field model throws here instead of being skipped.
			IFieldModel origin = (IFieldModel)Model;

			// fill type image
			switch (origin.KeyType)
			{
				case KeyType.Primary:
					typeImage.Image = QueryBuilderImages.PrimaryKeyIconXaml;
					break;
				case KeyType.Foreign:
					typeImage.Image = QueryBuilderImages.ForeignKeyIconXaml;
					break;
				default:
					typeImage.Image = null;
					break;
			}

			// checkbox
			if (FieldModel.HasCheck)
			{
				cbInSelect.Shape.BeginUpdate();
				// A DmlFieldModel supplies its own three-state value; any other field maps
				// Selected to Checked or Unchecked only, never Indeterminate.
				DmlFieldModel dmlField = Model as DmlFieldModel;
				if (dmlField != null)
				{
					cbInSelect.CheckState = dmlField.CheckState;
				}
				else
				{
					cbInSelect.CheckState = origin.Selected ? CheckState.Checked : CheckState.Unchecked;
				}
				cbInSelect.Shape.EndUpdate();
			}

			if (this.IsSelected)
			{
				((PanelShape)shapeToFill).Color = Skin.SelectionColor;
				nameLabel.ForeColor = Skin.ColumnSelectedForeColor;
			}
			else
			{
				((PanelShape)shapeToFill).Color = Color.Transparent;
				nameLabel.ForeColor = Skin.ColumnForeColor;
			}
			// The hint shows the column name and its type through a localized format string.
			nameLabel.HintText = string.Format(QueryBuilderSR.ColumnNameHint, origin.Name, origin.ColumnType);
			// fill label control

			nameLabel.Text = origin.Name;
			// An empty or null filter clears both the icon and its hint, which also lets
			// RealignShapes give the label that space.
			if (!string.IsNullOrEmpty(origin.Filter))
			{
				filterImage.Image = QueryBuilderImages.FilterIconXaml;
				filterImage.HintText = string.Format(System.Globalization.CultureInfo.InvariantCulture, " {0}: {1}", QueryBuilderRes.SelectionEditor_colFilterText_ColumnName, origin.Filter);
			}
			else
			{
				filterImage.Image = null;
				filterImage.HintText = string.Empty;
			}

			// Layout runs while the child shapes are still inside BeginUpdate, so the new image
			// state and positions are applied together at EndUpdate.
			RealignShapes(origin);

			filterImage.EndUpdate();
			nameLabel.EndUpdate();
			typeImage.EndUpdate();
		}

		/// <summary>
		/// Performs layout of this field components.
		/// </summary>
		/// <param name="field"></param>
		protected virtual void RealignShapes(IFieldModel field)
		{
			// Right padding is 18 for a visible filter icon plus a 2 margin; for a 120-wide panel
			// with a check box and no filter, the label spans 120-(2+38)=80.
			int widthPadding = 0;

			IShape shape = this.Shape;

			// update filter (func) and order
			if (filterImage.Image != null)
			{
				widthPadding += 18;
				filterImage.Location = new PointD(shape.Size.Width - new Dimension(widthPadding), new Dimension(2));
			}
			widthPadding += 2;


			nameLabel.Location = new PointD(NameLocationX, 2);
			nameLabel.Size = new SizeD(shape.Size.Width - new Dimension(widthPadding + NameLocationX), new Dimension(16));
		}

		/// <summary>
		/// Reads the state after the click: Checked runs SelectFieldAction on this controller,
		/// while Unchecked or Indeterminate both run UnselectFieldAction.
		/// </summary>
		private void checkBox_Click(object sender, EventArgs e)
		{
			Devart.Diagram.Action action;
			if (cbInSelect.CheckState == CheckState.Checked)
			{
				action = ControllerService.InteractionService.ActionService.GetAction(typeof(SelectFieldAction));
			}
			else
			{
				action = ControllerService.InteractionService.ActionService.GetAction(typeof(UnselectFieldAction));
			}
			action.Execute(this);
		}

		public override bool Execute(Command command)
		{
			return base.Execute(command);
		}

		private class FieldFocusResponse : RoundRectFocusResponse
		{
			#region Constructors

			public FieldFocusResponse(ViewService viewService, Controller controller)
				:
				base(viewService, controller)
			{
			}

			#endregion Constructors

			#region Overrides

			/// <summary>
			/// Empty on purpose in effect: the highlight response draws nothing.
			/// </summary>
			public override void Paint(GdiCanvas canvas)
			{
			}

			#endregion Overrides
		}
	}
}
