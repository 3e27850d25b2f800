/*
 * Controller for a select-field row in the query builder diagram. It builds a fixed-height panel
 * holding a name editor and two BintOrderShape buttons on the right, one for sort and one for
 * grouping. FillShape refreshes the hints, colors and button glyphs from the SelectFieldModel and
 * then calls RealignShapes, which repacks the buttons so that only those with a glyph take space.
 * GetInteractionHandler starts link creation with this field as the outgoing end. The casts assume
 * that Model is a SelectFieldModel.
 */
using System;
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
	internal class BintLinkBindingController : LinkBindingController, IPortHostController
	{
		/// <summary>
		/// Both buttons are created in CreateShape. FillShape and RealignShapes use them, so those
		/// methods must run only after the shape exists.
		/// </summary>
		private BintOrderShape fGroupButton;
		private BintOrderShape fSortButton;

		public BintLinkBindingController(ControllerService controllerService, IModel model) :
			base(controllerService, model)
		{
		}

		protected override void RegisterCommandHandlers()
		{
			base.RegisterCommandHandlers();
			CommandHandlers.Add(new JoinLinkTargetCommandHandler(this, ControllerService));
			CommandHandlers.Add(new SetOrderTransmitter(this, ControllerService));
		}

		private SelectFieldModel FieldModel
		{
			get
			{
				return (Model as SelectFieldModel);
			}
		}

		protected override IShape CreateShape()
		{
			IShape result = base.CreateShape();
			result.BeginUpdate();
			result.Size = new SizeD(120, 18);
			result.VisibilityMode = VisibilityMode.Visible;
			// sizeWidth accumulates the space reserved from the right edge: 18 for each 16-unit
			// slot, plus a gap of 2. At width 120 with no filter, the sort button sits at 102, the
			// group button at 84, and the name editor gets 120 - (38 + GetNameEditorOffset()). A
			// filter shifts each of these by another 18.
			int sizeWidth = 0;
			if (!string.IsNullOrEmpty(FieldModel.Filter))
				sizeWidth += 18;
			sizeWidth += 18;
			// sort
			this.fSortButton = new BintOrderShape(ControllerService.ViewService, this);
			fSortButton.BeginUpdate();
			fSortButton.VisibilityMode = VisibilityMode.Visible;
			result.AddChild(fSortButton);
			fSortButton.Location = new PointD(result.Size.Width - sizeWidth, 2d);
			fSortButton.Size = new SizeD(16, 16);
			// Anchored top-right so the buttons keep to the right edge when the expanded shape is
			// resized.
			fSortButton.AnchorStyles = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			fSortButton.EndUpdate();
			sizeWidth += 18;
			//  group
			fGroupButton = new BintOrderShape(ControllerService.ViewService, this);
			fGroupButton.BeginUpdate();
			result.AddChild(fGroupButton);
			fGroupButton.VisibilityMode = VisibilityMode.Visible;
			fGroupButton.Location = new PointD(result.Size.Width - sizeWidth, 2d);
			fGroupButton.Size = new SizeD(16, 16);
			fGroupButton.AnchorStyles = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			fGroupButton.EndUpdate();
			sizeWidth += 2;
			fNameEditor.Size = new SizeD(result.Size.Width - (sizeWidth + GetNameEditorOffset()), 16);

			result.AlignStyle = ShapeAlignStyle.Expanded;

			result.EndUpdate();
			return result;
		}

		protected override void FillShape(IShape shape)
		{
			if (GetState(ControllerState.InPopulateChildren))
				return;
			base.FillShape(shape);
			// base.FillShape may run for other shapes. Only the controller's own panel gets the
			// column styling below.
			if (shape != Shape)
				return;
			SelectFieldModel model = (SelectFieldModel)Model;
			// hintText is reused for the column edit button, then the group button, then the sort
			// button. Each value is assigned before it is overwritten.
			string hintText;
			if (!model.Selected)
				hintText = string.Format(QueryBuilderSR.SelectColumn, model.Name);
			else
			{
				if (!string.IsNullOrEmpty(model.Alias))
					hintText = string.Format(QueryBuilderSR.SelectedColumnAlias, model.Name, model.Alias, model.OutIndex);
				else
					hintText = string.Format(QueryBuilderSR.SelectedColumn, model.Name, model.OutIndex);
			}
			fColumnEditButton.Shape.HintText = hintText;

			IQueryBuilderSkin skin = this.GetSkin();
			if (IsSelected)
			{
				((PanelShape)shape).Color = skin.SelectionColor;
				fNameEditor.ForeColor = skin.ColumnSelectedForeColor;
			}
			else
			{
				((PanelShape)shape).Color = skin.ColumnBackColor;
				fNameEditor.ForeColor = skin.ColumnForeColor;
			}

			fNameEditor.HintText = string.Format(QueryBuilderSR.ColumnNameHint, model.Name, model.ColumnType);
			fNameEditor.Text = model.Name;
			if (model.Grouped)
			{
				// The group glyph is GroupBy when no aggregate is set and AggregateBy otherwise.
				// For example, with an aggregate, an alias and GroupIndex 2, the hint is the
				// formatted text + " - " + aggregate + " " + alias + " | 2".
				fGroupButton.SetGlyph(string.IsNullOrEmpty(model.Aggregate) ?
					EdgeImages.GroupBy : EdgeImages.AggregateBy);
				string buttonHintText = string.Format(QueryBuilderSR.ColumnGroupByHint, model.Name);
				if (!string.IsNullOrEmpty(model.Aggregate))
					buttonHintText += " - " + model.Aggregate;
				if (!string.IsNullOrEmpty(model.Alias))
					buttonHintText += " " + model.Alias;
				if (model.GroupIndex >= 0)
					buttonHintText += " | " + model.GroupIndex.ToString();
				hintText = buttonHintText;
			}
			else
			{
				// With a null glyph, RealignShapes reserves no space for this button.
				this.fGroupButton.SetGlyph(null);
				hintText = "";
			}
			this.fGroupButton.HintText = hintText;

			switch (model.SortType)
			{
				case OrderType.Asc:
					hintText = string.Format(QueryBuilderSR.ColumnSortAscHint, model.Name, model.OrderIndex);
					fSortButton.SetGlyph(EdgeImages.SortAsc);
					break;
				case OrderType.Desc:
					hintText = string.Format(QueryBuilderSR.ColumnSortDescHint, model.Name, model.OrderIndex);
					fSortButton.SetGlyph(EdgeImages.SortDesc);
					break;
				case OrderType.None:
					hintText = "";
					fSortButton.SetGlyph(null);
					break;
			}
			this.fSortButton.HintText = hintText;
			// Runs last so the layout reflects the glyphs just set.
			RealignShapes(model);
		}

		/// <summary>
		/// This method is used to set correct layout of shape.
		/// </summary>
		protected override void RealignShapes(IFieldModel model)
		{
			// Packs from the right: the filter slot first, then sort, then group, each 18 wide,
			// but only buttons that have a glyph are moved and counted. For example, at width 120
			// with no filter and only a sort glyph, sort goes to 102, the group button stays where
			// it was, and the editor sits at x 38 with width 120 - 20 - 38 = 62.
			int sizeWidth = 0;
			IShape shape = Shape;
			if (!string.IsNullOrEmpty(model.Filter))
				sizeWidth += 18;
			if (this.fSortButton.GetGlyph() != null)
			{
				sizeWidth += 18;
				fSortButton.Location = new PointD(shape.Size.Width - sizeWidth, 2d);
			}
			if (this.fGroupButton.GetGlyph() != null)
			{
				sizeWidth += 18;
				fGroupButton.Location = new PointD(shape.Size.Width - sizeWidth, 2d);
			}
			sizeWidth += 2;
			fNameEditor.Location = new PointD(38, 2);
			fNameEditor.Size = new SizeD(shape.Size.Width - sizeWidth - 38, 16);
		}

		private void ButtonClick(object sender, EventArgs e)
		{
			Devart.Diagram.Action setSelectedField;
			if (fColumnEditButton.CheckState == System.Windows.Forms.CheckState.Checked)
				setSelectedField = ControllerService.InteractionService.ActionService.GetAction(typeof(SelectViaFieldAction));
			else
				setSelectedField = ControllerService.InteractionService.ActionService.GetAction(typeof(ClearSelectionAction));
			setSelectedField.Execute(this);
		}

		public override InteractionHandler GetInteractionHandler(Command command)
		{
			// Any command that is not a LinkCommand is replaced by a new LinkCreate command
			// carrying a JoinLinkModel. A LinkCommand that is passed in is changed in place, with
			// its OutModel set to this field's model.
			LinkCommand linkCommmand = command as LinkCommand;
			if (linkCommmand == null)
			{
				linkCommmand = new LinkCommand(LinkCommandType.LinkCreate);
				linkCommmand.LinkModel = new JoinLinkModel();
			}
			linkCommmand.OutModel = Model as ILinkableModel;
			return new LinkCreateInteractionHandler(this, ControllerService, linkCommmand);
		}

		public bool IsFinalPortHost()
		{
			// Returns false, so this controller never reports itself as a final port host.
			return false;
		}

	}
}
