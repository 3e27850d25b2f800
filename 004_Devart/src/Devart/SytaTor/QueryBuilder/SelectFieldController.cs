/*
 * Controls one column row inside a query-builder table. It builds a 120×18 panel with two 16×16
 * icon slots anchored to the right: one for the sort order and one for grouping or an aggregate.
 * FillShape sets the captions, colours, hints and icons from the SelectFieldModel, then
 * RealignShapes packs the visible icons from the right edge inward. The in-select checkbox runs
 * the select or unselect action. A drag from the row starts creating a join link.
 */
using System;
using Devart.Diagram;
using OrderType = Devart.SytaTor.LanguageService.StatementExpressions.OrderType;
using Devart.SytaTor.Diagramming;

namespace Devart.SytaTor.QueryBuilder
{
    internal class SelectFieldController : FieldController, IPortHostController
    {
        /// <summary>
        /// Shows the ascending or descending sort icon.
        /// </summary>
        private ImageProviderShape imageProviderShape;
        /// <summary>
        /// Despite its name, this shows the group or aggregate icon.
        /// </summary>
        private ImageProviderShape orderImageProviderShape;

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

        private SelectFieldModel Field
        {
            get { return Model as SelectFieldModel; }
        }

        protected override IShape CreateShape()
        {
            var shape = base.CreateShape();

            shape.BeginUpdate();

            shape.Size = new SizeD(120d, 18d);
            shape.VisibilityMode = VisibilityMode.FullyVisible;

            // Offset is measured from the right edge. 18 is reserved when Filter is non-empty.
            // With a filter, the sort slot lands at 120-36=84 and the group slot at 120-54=66. The
            // label then gets 120-(56+NameLocationX).
            int offset = 0;

            if (!string.IsNullOrEmpty(Field.Filter))
                offset += 18;

            offset += 18;

            this.imageProviderShape = new ImageProviderShape(this.ControllerService.ViewService, this);
            this.imageProviderShape.BeginUpdate();

            this.imageProviderShape.VisibilityMode = VisibilityMode.FullyVisible;
            shape.AddChild(imageProviderShape);

            this.imageProviderShape.Location = new PointD(shape.Size.Width - new Dimension(offset), new Dimension(2d));
            this.imageProviderShape.Size = new SizeD(16d, 16d);
            // Anchoring top-right keeps the icons against the right edge when the row is resized
            // to the parent's width.
            this.imageProviderShape.AnchorStyles = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;

            this.imageProviderShape.EndUpdate();

            offset += 18;

            this.orderImageProviderShape = new ImageProviderShape(this.ControllerService.ViewService, this);
            this.orderImageProviderShape.BeginUpdate();
            shape.AddChild(orderImageProviderShape);

            this.orderImageProviderShape.VisibilityMode = VisibilityMode.FullyVisible;
            this.orderImageProviderShape.Location = new PointD(shape.Size.Width - new Dimension(offset), new Dimension(2d));
            this.orderImageProviderShape.Size = new SizeD(16d, 16d);
            this.orderImageProviderShape.AnchorStyles = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.orderImageProviderShape.EndUpdate();

            offset += 2;

            ((Shape)this.nameLabel).Size = new SizeD(shape.Size.Width - new Dimension(offset + NameLocationX), new Dimension(16d));

            shape.AlignStyle = ShapeAlignStyle.HorizontalAlignToParent;
            shape.EndUpdate();

            return shape;
        }

        protected override void FillShape(IShape shapeToFill)
        {
            // In reading mode, nothing is filled, not even the base content.
            if (GetState(ControllerState.ReadingMode))
                return;

            base.FillShape(shapeToFill);

            // Captions and colours apply only to this controller's own panel. Any other shape gets
            // just the base fill.
            if (shapeToFill != this.Shape)
                return;

            SelectFieldModel model = (SelectFieldModel)this.Model;

            string caption;
            // There are three hint forms: not selected; selected with an alias; and selected
            // without one. Both selected forms include the output index.
            if (!model.Selected)
                caption = string.Format(QueryBuilderSR.SelectColumn, model.Name);
            else if (!string.IsNullOrEmpty(model.Alias))
                caption = string.Format(QueryBuilderSR.SelectedColumnAlias, model.Name, model.Alias, model.OutIndex);
            else
                caption = string.Format(QueryBuilderSR.SelectedColumn, model.Name, model.OutIndex);

            // The selection hint goes on the checkbox, not on the row.
            cbInSelect.Shape.HintText = caption;

            if (IsSelected)
            {
                ((PanelShape)shapeToFill).Color = Skin.SelectionColor;
                nameLabel.ForeColor = Skin.ColumnSelectedForeColor;
            }
            else
            {
                ((PanelShape)shapeToFill).Color = Skin.ColumnBackColor;
                nameLabel.ForeColor = Skin.ColumnForeColor;
            }

            ((Shape)nameLabel).HintText = string.Format(QueryBuilderSR.ColumnNameHint, model.Name, model.ColumnType);
            nameLabel.Text = model.Name;

            // group icon
            if (model.Grouped)
            {
                // A non-empty Aggregate picks the aggregate icon, otherwise the grouped icon is
                // used. With aggregate SUM, alias total and group index 2, the hint ends with " -
                // SUM total | 2". A negative GroupIndex adds nothing.
                this.orderImageProviderShape.Image = string.IsNullOrEmpty(model.Aggregate) ? QueryBuilderImages.GroupedIconXaml : QueryBuilderImages.AggregateIconXaml;
                var state = string.Format(QueryBuilderSR.ColumnGroupByHint, model.Name);
                if (!string.IsNullOrEmpty(model.Aggregate))
                    state += " - " + model.Aggregate;
                if (!string.IsNullOrEmpty(model.Alias))
                    state += " " + model.Alias;
                if (model.GroupIndex >= 0)
                    state += " | " + model.GroupIndex;

                caption = state;
            }
            else
            {
                this.orderImageProviderShape.Image = null;
                caption = string.Empty;
            }

            this.orderImageProviderShape.HintText = caption;

            // order icon
            switch (model.SortType)
            {
                case OrderType.Ascending:
                    caption = string.Format(QueryBuilderSR.ColumnSortAscHint, model.Name, model.OrderIndex);
                    this.imageProviderShape.Image = QueryBuilderImages.AscSortIconXaml;
                    break;
                case OrderType.Descending:
                    caption = string.Format(QueryBuilderSR.ColumnSortDescHint, model.Name, model.OrderIndex);
                    this.imageProviderShape.Image = QueryBuilderImages.DescSortIconXaml;
                    break;
                case OrderType.None:
                    caption = string.Empty;
                    this.imageProviderShape.Image = null;
                    break;
            }
            this.imageProviderShape.HintText = caption;

            // Layout must run after both images are set, because only icons with an image take up
            // a slot.
            RealignShapes(model);
        }

        /// <summary>
        /// Icons are packed from the right, and an icon without an image uses no space. A lone
        /// group icon therefore moves into the first slot. For example, with no filter and only a
        /// group icon, it sits at width-18, offset becomes 20, and the label at x 38 is width-58
        /// wide. A hidden icon keeps its old location.
        /// </summary>
        protected override void RealignShapes(IFieldModel field)
        {
            var offset = 0;

            var shape = this.Shape;

            if (!string.IsNullOrEmpty(field.Filter))
                offset += 18;

            if (this.imageProviderShape.Image != null)
            {
                offset += 18;

                this.imageProviderShape.Location = new PointD(shape.Size.Width - new Dimension(offset), new Dimension(2d));
            }

            if (this.orderImageProviderShape.Image != null)
            {
                offset += 18;

                this.orderImageProviderShape.Location = new PointD(shape.Size.Width - new Dimension(offset), new Dimension(2d));
            }

            offset += 2;

            ((Shape)this.nameLabel).Location = new PointD(38d, 2d);
            ((Shape)this.nameLabel).Size = new SizeD(shape.Size.Width - new Dimension(offset + 38), new Dimension(16d));
        }

        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            Devart.Diagram.Action action;
            // Only Checked selects the field. Unchecked and Indeterminate both run the unselect
            // action.
            if (cbInSelect.CheckState == System.Windows.Forms.CheckState.Checked)
                action = ControllerService.InteractionService.ActionService.GetAction(typeof(SelectFieldAction));
            else
                action = ControllerService.InteractionService.ActionService.GetAction(typeof(UnselectFieldAction));

            action.Execute(this);
        }

        public override InteractionHandler GetInteractionHandler(Command command)
        {
            var linkCommand = command as LinkCommand;
            // Any command that is not a link command is replaced by a new link-create command
            // carrying a fresh JoinLinkModel. This field's model always becomes the link's source.
            if (linkCommand == null)
            {
                linkCommand = new LinkCommand(LinkCommandType.Create);
                linkCommand.LinkModel = new JoinLinkModel();
            }

            linkCommand.OutModel = Model as ILinkableModel;
            return new LinkCreateInteractionHandler(this, ControllerService, linkCommand);
        }

        #region IPortHostController Members

        public bool IsFinalPortHost()
        {
            // Returning false here means this row is not the final port host.
            return false;
        }

        #endregion
    }
}
