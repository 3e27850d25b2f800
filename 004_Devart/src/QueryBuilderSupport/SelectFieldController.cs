using Devart.Diagram;
using Devart.SytaTor;
using Devart.SytaTor.Diagram.Shapes;
using Devart.SytaTor.QueryBuilder;
using System;
using System.Windows.Forms;

namespace QueryBuilderSupport
{
	/// <summary>
	/// Row for one select column: a check box, the name, then group and sort icons anchored right
	/// to left from the row's right edge.
	/// </summary>
	internal class SelectFieldController : zid, IPortHostController
	{
		private ImageProviderShape groupImageShape;

		private ImageProviderShape sortImageShape;

		public SelectFieldController(ControllerService controllerService, IModel model)
			: base(controllerService, model)
		{
		}

		protected override void RegisterCommandHandlers()
		{
			base.RegisterCommandHandlers();
			CommandHandlers.Add(new JoinLinkTargetCommandHandler(this, ControllerService));
			CommandHandlers.Add(new SetOrderTransmitter(this, ControllerService));
		}

		private SelectFieldModel SelectField => Model as SelectFieldModel;

		protected override IShape CreateShape()
		{
			IShape shape = base.CreateShape();
			shape.BeginUpdate();
			// Each icon slot is 18 wide: a 16 px image plus a 2 px gap. An extra slot is reserved
			// when a filter is set.
			shape.Size = new SizeD(120.0, 18.0);
			shape.VisibilityMode = VisibilityMode.Stay;
			int offset = 0;
			if (!string.IsNullOrEmpty(SelectField.Filter))
			{
				offset += 18;
			}
			offset += 18;
			sortImageShape = new ImageProviderShape(base.ControllerService.ViewService, this);
			sortImageShape.BeginUpdate();
			sortImageShape.VisibilityMode = VisibilityMode.Stay;
			shape.AddChild(sortImageShape);
			// Without a filter the sort icon is at width-18 and the group icon at width-36. A
			// filter adds 18 to both.
			sortImageShape.Location = new PointD(shape.Size.Width - new Dimension(offset), new Dimension(2.0));
			sortImageShape.Size = new SizeD(16.0, 16.0);
			sortImageShape.AnchorStyles = (AnchorStyles.Top | AnchorStyles.Right);
			sortImageShape.EndUpdate();
			offset += 18;
			groupImageShape = new ImageProviderShape(base.ControllerService.ViewService, this);
			groupImageShape.BeginUpdate();
			shape.AddChild(groupImageShape);
			groupImageShape.VisibilityMode = VisibilityMode.Stay;
			groupImageShape.Location = new PointD(shape.Size.Width - new Dimension(offset), new Dimension(2.0));
			groupImageShape.Size = new SizeD(16.0, 16.0);
			groupImageShape.AnchorStyles = (AnchorStyles.Top | AnchorStyles.Right);
			groupImageShape.EndUpdate();
			offset += 2;
			// After the icons, 2 px padding is also reserved from the label width.
			U9b.Size = new SizeD(shape.Size.Width - new Dimension(offset + XiS()), new Dimension(16.0));
			shape.AlignStyle = ShapeAlignStyle.Stretch;
			shape.EndUpdate();
			return shape;
		}

		protected override void FillShape(IShape shape)
		{
			// Refreshing during disposal would touch shapes that are being torn down.
			if (!base.GetState(ControllerState.Disposing))
			{
				base.FillShape(shape);
				// Only the row's own shape carries these hints and icons; for child shapes the
				// base fill is enough.
				if (shape != base.Shape)
				{
					return;
				}
				SelectFieldModel selectFieldModel = (SelectFieldModel)Model;
				// The check box hint shows the alias and output index only when the column is
				// selected.
				string text;
				if (!selectFieldModel.Selected)
				{
					text = string.Format(QueryBuilderSR.SelectColumn, selectFieldModel.Name);
				}
				else if (!string.IsNullOrEmpty(selectFieldModel.Alias))
				{
					text = string.Format(QueryBuilderSR.SelectedColumnAlias, selectFieldModel.Name, selectFieldModel.Alias, selectFieldModel.OutIndex);
				}
				else
				{
					text = string.Format(QueryBuilderSR.SelectedColumn, selectFieldModel.Name, selectFieldModel.OutIndex);
				}
				f9k.Shape.HintText = text;
				((PanelShape)shape).Color = (base.IsSelected ? Y93().GyR() : Y93().eyT());
				U9b.ForeColor = (base.IsSelected ? Y93().iyo() : Y93().Fyc());
				U9b.HintText = string.Format(QueryBuilderSR.ColumnNameHint, selectFieldModel.Name, selectFieldModel.ColumnType);
				U9b.Text = selectFieldModel.Name;
				if (selectFieldModel.Grouped)
				{
					groupImageShape.Image = ((!string.IsNullOrEmpty(selectFieldModel.Aggregate)) ? T8I.qB9() : T8I.iBA());
					string groupHint = string.Format(QueryBuilderSR.ColumnGroupByHint, selectFieldModel.Name);
					if (!string.IsNullOrEmpty(selectFieldModel.Aggregate))
					{
						// Example: the hint text, then " - SUM", then the alias, then " | 2" when
						// the group index is 2. A negative index is left out.
						groupHint = groupHint + " - " + selectFieldModel.Aggregate;
					}
					if (!string.IsNullOrEmpty(selectFieldModel.Alias))
					{
						groupHint = groupHint + " " + selectFieldModel.Alias;
					}
					if (selectFieldModel.GroupIndex >= 0)
					{
						groupHint = groupHint + " | " + selectFieldModel.GroupIndex;
					}
					text = groupHint;
				}
				else
				{
					groupImageShape.Image = null;
					text = "";
				}
				groupImageShape.HintText = text;
				switch (selectFieldModel.SortType)
				{
				case OrderType.Ascending:
					text = string.Format(QueryBuilderSR.ColumnSortAscHint, selectFieldModel.Name, selectFieldModel.OrderIndex);
					sortImageShape.Image = T8I.fBB();
					break;
				case OrderType.Descending:
					text = string.Format(QueryBuilderSR.ColumnSortDescHint, selectFieldModel.Name, selectFieldModel.OrderIndex);
					sortImageShape.Image = T8I.NBj();
					break;
				// Both the image and the hint are cleared, so RealignShapes leaves out the sort
				// slot.
				case OrderType.None:
					text = "";
					sortImageShape.Image = null;
					break;
				}
				sortImageShape.HintText = text;
				// Must run after the images are set, because slots are reserved only for icons
				// that are shown.
				RealignShapes(selectFieldModel);
			}
		}

		/// <summary>
		/// Icons are packed from the right, skipping the empty ones. The label starts at x 38 and
		/// ends 2 px before the leftmost icon.
		/// </summary>
		protected override void RealignShapes(IFieldModel fieldModel)
		{
			int offset = 0;
			IShape shape = base.Shape;
			if (!string.IsNullOrEmpty(fieldModel.Filter))
			{
				offset += 18;
			}
			if (sortImageShape.Image != null)
			{
				offset += 18;
				sortImageShape.Location = new PointD(shape.Size.Width - new Dimension(offset), new Dimension(2.0));
			}
			if (groupImageShape.Image != null)
			{
				offset += 18;
				groupImageShape.Location = new PointD(shape.Size.Width - new Dimension(offset), new Dimension(2.0));
			}
			offset += 2;
			U9b.Location = new PointD(38.0, 2.0);
			U9b.Size = new SizeD(shape.Size.Width - new Dimension(offset + 38), new Dimension(16.0));
		}

		/// <summary>
		/// Checking runs the zij action and unchecking runs qi9; the check box state alone picks
		/// which one.
		/// </summary>
		private void OnCheckStateChanged(object sender, EventArgs e)
		{
			Devart.Diagram.Action action;
			if (f9k.CheckState == CheckState.Checked)
			{
				action = base.ControllerService.InteractionService.ActionService.GetAction(typeof(zij));
			}
			else
			{
				action = base.ControllerService.InteractionService.ActionService.GetAction(typeof(qi9));
			}
			action.Execute(this);
		}

		/// <summary>
		/// With no link command given, dragging from a column starts a reverse join link from this
		/// column's model.
		/// </summary>
		public override InteractionHandler GetInteractionHandler(Command command)
		{
			LinkCommand linkCommand = command as LinkCommand;
			if (linkCommand == null)
			{
				linkCommand = new LinkCommand(LinkCommandType.CreateReverse);
				linkCommand.LinkModel = new JoinLinkModel();
			}
			linkCommand.OutModel = (Model as ILinkableModel);
			return new LinkCreateInteractionHandler(this, base.ControllerService, linkCommand);
		}

		/// <summary>
		/// Columns pass links on to their host rather than ending them.
		/// </summary>
		public bool IsFinalPortHost()
		{
			return false;
		}
	}
}
