/*
 * Builds, sizes and paints a table node in the query builder diagram. The header (fixed shape)
 * holds an icon, an optional type label, a collapse button, a subquery edit button and an editable
 * name field. The collapsed shape holds a focus-border panel whose bottom-aligned panel hosts the
 * column shapes. PopulateInnerShapes creates these parts, FillShape restyles them from the skin
 * and the model's table type, and GetHeight, AdjustMaxSize and GetAdjustedSize derive the model's
 * maximum and current size. RegisterCommandHandlers attaches handlers to the name field, so
 * _nameController must already exist when it runs.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Devart.Diagram;
using Devart.Shell.Utils;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.QueryBuilder
{
	public class TableController : CollapsableControllerBase, IPortHostController, IInlineEditableController, IKeyboardHandlerController, IAutoSizeController
	{
		/// <summary>
		/// Extra width added to the measured content width when the maximum node width is computed.
		/// </summary>
		private const float _sizePadding = 15f;
		/// <summary>
		/// Corner radius shared by the outer shape, the focus response and, in MDI docking mode,
		/// the focus border.
		/// </summary>
		private static readonly Dimension _cornerRadius = new Dimension(9d);
		private static Dimension _margin = new Dimension(-3);

		private TextFieldController _nameController;
		private TransparentImageShape _image;
		private LabelShape _labelShape;
		private CollapseButtonController _collapseButton;
		private SQEditButtonController _editButtonController;
		/// <summary>
		/// Set in PopulateInnerShapes from the skin border width; Dimension.Empty when the formula
		/// yields exactly 1.
		/// </summary>
		private Dimension _borderWidth;
		/// <summary>
		/// Inset of the focus border inside the collapsed shape, also counted twice in GetHeight.
		/// </summary>
		private Dimension _borderWidthHalf;
		/// <summary>
		/// Border width on both axes, added to the locations of the icon and the name field.
		/// </summary>
		private PointD _offset;
		private FocusBorderController _focusController;
		private PanelShape _expandedShape;
		private PanelShape _collapseShapeTop;
		private PanelShape _collapseShapeBottom;
		/// <summary>
		/// Cached fill clip for the expanded MDI layout; emptied on a Size change so FillShape
		/// rebuilds it.
		/// </summary>
		private RectangleF _fillClipRectangle;
		/// <summary>
		/// Pens cached per TableSourceType, indexed by the enum's int value; static, so every table
		/// controller shares them.
		/// </summary>
		private static Pen[] _borderPens = new Pen[5];

		public TableController(ControllerService controllerService, IModel model)
			: base(controllerService, model)
		{
		}

		private TableModel TableModel
		{
			get
			{
				return (TableModel)Model;
			}
		}

		private QueryBuilderSkin Skin
		{
			get
			{
				return ((ServiceProviderBase)ControllerService.ViewService).GetService<QueryBuilderSkin>();
			}
		}

		/// <summary>
		/// Only Focus produces a shape, a rounded rectangle using the shared radius and margin; any
		/// other response returns null.
		/// </summary>
		public override IShape CreateResponse(Response response)
		{
			if (response == Response.Focus)
			{
				RoundRectFocusResponse roundRect = new RoundRectFocusResponse(ControllerService.ViewService, this);
				roundRect.RoundRadius = _cornerRadius;
				roundRect.Offset = _margin;
				return roundRect;
			}

			return null;
		}

		/// <summary>
		/// The name field always comes first in tab order; when collapsed, or when the base returns
		/// null, it is the only entry.
		/// </summary>
		public override Devart.Diagram.Controller[] GetTabList(bool withSubChildren)
		{
			Devart.Diagram.Controller[] list = base.GetTabList(withSubChildren);
			if (Model.IsCollapsed || list == null)
			{
				return new Devart.Diagram.Controller[] { _nameController };
			}

			Devart.Diagram.Controller[] result = new Devart.Diagram.Controller[list.Length + 1];
			result[0] = _nameController;
			Array.Copy(list, 0, result, 1, list.Length);
			return result;
		}


		/// <summary>
		/// Width needed for the all-columns caption plus a fixed 57.
		/// </summary>
		private float GetMaxValue(Font font)
		{
			return MeasureString(DbStringsRes.AllColumns, font) + 57;
		}

		/// <summary>
		/// Name text width plus 10, plus the part of the node not taken by the name field; e.g.
		/// text 80, node 200, field 130 gives 80+10+70=160.
		/// </summary>
		private float GetMinValue()
		{
			return MeasureString(_nameController.Text, _nameController.Font) + 10 + (this.Shape.Size.Width - ((Shape)_nameController.Shape).Size.Width).ToFloat(ControllerService.MeasureConverter);
		}

		/// <summary>
		/// AdjustMaxSize runs first, so MaxSize is rebuilt on every call. constraintOnly keeps the
		/// height and clamps the width to MaxSize. Otherwise the width is the larger of the caption
		/// width plus padding and GetMinValue, and the height is the max height.
		/// </summary>
		public SizeD GetAdjustedSize(bool constraintOnly)
		{
			var converter = ControllerService.MeasureConverter;
			this.AdjustMaxSize();

			if (constraintOnly)
			{
				SizeD size = this.Model.Size;
				return new SizeD(Dimension.Min(size.Width, this.Model.MaxSize.Width), this.Model.Size.Height);
			}

			// Children[0] is the container whose children are the column controllers.
			int columnCount = Children[0].Children.Count;
			float value;
			{
				Dimension heightDimension = this.Model.MaxSize.Height;
				value = heightDimension.ToFloat(converter);
			}

			// Above 12 columns the height shrinks by (count - 10) rows of the first column's
			// height; e.g. 15 columns of 16 from 400 gives 400-16*5=320.
			if (columnCount > 12)
			{
				FieldController lastColumn = Children[0].Children[0] as FieldController;
				value -= lastColumn.Model.Size.Height.ToFloat(converter) * (columnCount - 10);
			}

			return new SizeD(Math.Max(GetMaxValue(Skin.GetTableNameFont()) + _sizePadding, GetMinValue()), value);
		}

		/// <summary>
		/// Widest of the caption width and each column name plus 95, then plus padding, at least
		/// GetMinValue; e.g. caption 177 and a name of 100 give 195+15=210. The height comes from
		/// GetHeight.
		/// </summary>
		public void AdjustMaxSize()
		{
			Font font = Skin.GetTableNameFont();
			float maxValue = GetMaxValue(font);
			// The foreach cast requires every child of the container to be a FieldController.
			foreach (FieldController columnController in Children[0].Children)
			{
				float delta = MeasureString(((FieldModel)columnController.Model).Name, font) + 95;
				if (delta > maxValue)
				{
					maxValue = delta;
				}
			}

			maxValue += _sizePadding;
			maxValue = Math.Max(maxValue, GetMinValue());
			Model.MaxSize = new SizeD(new Dimension((double)maxValue), GetHeight().Height);
		}

		public void AdjustSize(bool constraintOnly)
		{
			this.Model.Size = this.GetAdjustedSize(constraintOnly);
		}

		/// <summary>
		/// Outside MDI docking, or when collapsed, the whole node gets focus; otherwise only the
		/// focus-border panel does.
		/// </summary>
		public IShape GetFocusingShape()
		{
			if (!Skin.MdiSystemDocking() || Model.IsCollapsed)
			{
				return Shape;
			}

			return this._focusController;
		}

		protected override void RegisterCommandHandlers()
		{
			// The delete transmitter is registered ahead of the base handlers; the rest follow
			// them.
			CommandHandlers.Add(new DeleteTransmitter(this, ControllerService));
			base.RegisterCommandHandlers();
			CommandHandlers.Add(new TableFocusCommandHandler(this, ControllerService));
			CommandHandlers.Add(new TableKeyCommandHandler(this, ControllerService));

			// The same set-text pair is added to both the table and the name field, so text
			// commands from either reach the same handler instances.
			SetTextCommandHandler setTextHander = new SetTextCommandHandler(this, ControllerService);
			SetTextTransmitter setTextTransmitter = new SetTextTransmitter(this, ControllerService);
			CommandHandlers.Add(setTextTransmitter);
			CommandHandlers.Add(setTextHander);
			_nameController.CommandHandlers.Add(setTextTransmitter);
			_nameController.CommandHandlers.Add(setTextHander);

			CommandHandlers.Add(new CopyCommandHandler(this, ControllerService));
			CommandHandlers.Add(new TablePasteCommandHandler(this, ControllerService));
			CommandHandlers.Add(new TableDoubleClickHandler(this, ControllerService));

			// Expects a SelectCommand handler to be registered by this point, and turns on
			// BoundResize for the first one.
			SelectCommandHandler selector = (SelectCommandHandler)CommandHandlers.GetHandlers(typeof(SelectCommand))[0];
			selector.BoundResize = true;
		}

		/// <summary>
		/// The header is 35 high when the type label row is shown, else 22; it is set on the model
		/// before the shape is created.
		/// </summary>
		protected override IShape CreateOuterShape()
		{
			((TableModel)this.Model).FixedHeight = new Dimension(Skin.ShowExpanderNode()? 35 : 22);
			var shape = new TableNodeShape(ControllerService.ViewService, this);
			shape.RoundRadius = _cornerRadius;
			shape.Cursor = DiagramCursors.SizeAll;
			return shape;
		}

		protected override void PopulateInnerShapes(IShape outerShape, IShape fixedShape, IShape collapsedShape)
		{
			// With half the width as factor, the border is 1 - factor + floor(factor): width 2
			// gives 1 (stored as Empty), and width 1 or 3 gives 0.5.
			var factor = Skin.GetBorderWidth() / 2f;
			_borderWidth = new Dimension(1 - factor + (float)Math.Floor(factor));
			if (_borderWidth.Value == 1)
				_borderWidth = Dimension.Empty;


			// MDI mode or an empty border doubles the width; otherwise the inset is one less, e.g.
			// 0.5 becomes -0.5.
			if (Skin.MdiSystemDocking() || _borderWidth.IsEmpty)
				_borderWidthHalf = 2*_borderWidth;
			else
				_borderWidthHalf = _borderWidth - new Dimension(1);

			_offset = new PointD(_borderWidth, _borderWidth);

			// Both updates are closed together at the end of the method.
			fixedShape.BeginUpdate();
			collapsedShape.BeginUpdate();

			fixedShape.Cursor = DiagramCursors.SizeAll;
			fixedShape.SelectionMode = ShapeSelectionMode.BestMatch;
			fixedShape.SelectionThreshold = 0.5f;

			_image = new TransparentImageShape(ControllerService.ViewService, this);
			((Shape)_image).BeginUpdate();
			((Shape)_image).VisibilityMode = VisibilityMode.Visible;
			fixedShape.AddChild(_image);
			((Shape)_image).Location = new PointD(4, Skin.ShowExpanderNode() ? 10 : 3) + _offset;
			((Shape)_image).Size = new SizeD(16, 16);
			((Shape)_image).Cursor = DiagramCursors.SizeAll;
			((Shape)_image).EndUpdate();

			// The type label exists only in expander mode; FillShape sets its text.
			if (Skin.ShowExpanderNode())
			{
				this._labelShape = new LabelShape(ControllerService.ViewService, this);
				((Shape)_labelShape).BeginUpdate();
				((ITreeItem<IShape>)fixedShape).AddChild(_labelShape);
				((Shape)_labelShape).VisibilityMode = VisibilityMode.Visible;
				((Shape)_labelShape).Location = new PointD(22, 22);
				((Shape)_labelShape).Size = new SizeD(fixedShape.Size.Width - new Dimension(46), new Dimension(10));
				((Shape)_labelShape).AnchorStyles = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				this._labelShape.EnableEllipsis = true;
				WinUtils.FixFPU();
				this._labelShape.Font = Skin.GetTypeNameFont();
				((Shape)_labelShape).Cursor = DiagramCursors.SizeAll;
				((Shape)_labelShape).EndUpdate();
			}

			_collapseButton = new CollapseButtonController(ControllerService, this);
			_collapseButton.Shape.BeginUpdate();
			_collapseButton.Shape.VisibilityMode = VisibilityMode.Visible;
			// Right-anchored 19 from the right edge, minus the border, and 6 or 2 from the top
			// depending on expander mode.
			_collapseButton.Shape.Location = new PointD((fixedShape.Size.Width - new Dimension(19)) - _borderWidth, new Dimension(Skin.ShowExpanderNode() ? 6 : 2) + _borderWidth);
			_collapseButton.Shape.AnchorStyles = AnchorStyles.Top | AnchorStyles.Right;
			_collapseButton.Parent = this;
			_collapseButton.Init();
			_collapseButton.SetHostShape(fixedShape);
			_collapseButton.Shape.EndUpdate();

			// Width reserved right of the name field: 24 for the collapse button, 40 when the
			// subquery edit button is also shown.
			int deltaWidth = 24;
			_editButtonController = new SQEditButtonController(ControllerService);
			_editButtonController.Shape.BeginUpdate();
			// The edit button sits 16 left of the collapse button, on the same row.
			_editButtonController.Shape.Location = new PointD((fixedShape.Size.Width - new Dimension(35)) - _borderWidth, _collapseButton.Shape.Location.Y);
			_editButtonController.Shape.AnchorStyles = AnchorStyles.Top | AnchorStyles.Right;
			_editButtonController.Shape.HintText = QueryBuilderSR.ToolTipEditSubQuery;
			_editButtonController.Click += new EventHandler(OnClickSubQuery);
			_editButtonController.Parent = this;
			_editButtonController.Init();
			_editButtonController.SetHostShape(fixedShape);
			_editButtonController.Shape.EndUpdate();
			_editButtonController.Shape.Visible = false;

			if (TableModel.TableType == TableSourceType.SubQuery)
			{
				deltaWidth = 40;
				_editButtonController.Shape.Visible = true;
			}


			// The name field starts at x=22 and is the header width minus (22 + deltaWidth); e.g.
			// 200 wide for a plain table gives 154.
			_nameController = new TextFieldController(ControllerService);
			((Shape)_nameController.Shape).BeginUpdate();
			((Shape)_nameController.Shape).VisibilityMode = VisibilityMode.Visible;
			((Shape)_nameController.Shape).Location = new PointD(22, Skin.ShowExpanderNode() ? 4 : 2) + _offset;
			((Shape)_nameController.Shape).Size = new SizeD(fixedShape.Size.Width - new Dimension(22 + deltaWidth), new Dimension(16));
			((Shape)_nameController.Shape).AnchorStyles = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			_nameController.EnableEllipsis = true;
			WinUtils.FixFPU();
			_nameController.Font = Skin.GetSchemaNameFont();
			((TreeItem<Controller, Controller>)_nameController).Parent = this;
			((Shape)_nameController.Shape).Cursor = DiagramCursors.SizeAll;
			_nameController.Init();
			_nameController.SetHostShape(fixedShape);
			((Shape)_nameController.Shape).EndUpdate();


			// Inset by _borderWidthHalf on every side and anchored on all four, so it follows the
			// node when it resizes.
			_focusController = new FocusBorderController(ControllerService.ViewService, this);
			((Shape)_focusController).Location = new PointD(_borderWidthHalf, _borderWidthHalf);
			((Shape)_focusController).Size = collapsedShape.Size - new SizeD(2 * _borderWidthHalf, 2 * _borderWidthHalf);
			((Shape)_focusController).AnchorStyles = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			collapsedShape.AddChild(_focusController);

			// Fills the space left in the focus border; its height (13 in MDI, 11 otherwise) is
			// counted in GetHeight.
			_collapseShapeBottom = new PanelShape(ControllerService.ViewService, this);
			((Shape)_collapseShapeBottom).BeginUpdate();

			((Shape)_collapseShapeBottom).Size = new SizeD(100, Skin.MdiSystemDocking() ? 13 : 11);
			((Shape)_collapseShapeBottom).AlignStyle = ShapeAlignStyle.Fill;
			((Shape)_collapseShapeBottom).Cursor = DiagramCursors.SizeAll;
			_focusController.AddChild((Shape)_collapseShapeBottom);
			((Shape)_collapseShapeBottom).EndUpdate();

			// MDI mode rounds the focus border and adds a transparent 9-high top strip that
			// GetHeight counts; otherwise the border has square corners.
			if (Skin.MdiSystemDocking())
			{
				_focusController.RoundRadius = _cornerRadius;

				_collapseShapeTop = new PanelShape(ControllerService.ViewService, this);
				((Shape)_collapseShapeTop).Size = new SizeD(100, 9);
				((Shape)_collapseShapeTop).AlignStyle = ShapeAlignStyle.Top;
				((Shape)_collapseShapeTop).Cursor = DiagramCursors.SizeAll;
				_collapseShapeTop.Color = Color.Transparent;
				_focusController.AddChild((Shape)_collapseShapeTop);
			}
			else
			{
				_focusController.RoundRadius = Dimension.Empty;
			}

			// AddChildShape puts every column shape into this bottom-aligned panel.
			_expandedShape = new PanelShape(ControllerService.ViewService, this);
			((Shape)_expandedShape).BeginUpdate();
			((Shape)_expandedShape).Size = new SizeD(100, 10);
			((Shape)_expandedShape).AlignStyle = ShapeAlignStyle.Bottom;
			_expandedShape.Color = Color.Transparent;
			_focusController.AddChild((Shape)_expandedShape);
			((Shape)_expandedShape).EndUpdate();

			collapsedShape.HintText = "";
			collapsedShape.SelectionMode = ShapeSelectionMode.BestMatch;
			collapsedShape.SelectionThreshold = 0.5f;

			fixedShape.EndUpdate();
			collapsedShape.EndUpdate();
		}

		/// <summary>
		/// A Size change drops the cached clip before base handling; an Alias change then runs a
		/// width-only resize.
		/// </summary>
		protected override void ModelChanged(object sender, ModelChangeEventArgs e)
		{
			if (e.Changes.GetChange("Size") != null)
				this._fillClipRectangle = RectangleF.Empty;

			base.ModelChanged(sender, e);
			if (e.Changes.GetChange("Alias") != null)
				AdjustSize(true);
		}

		protected override void AddChildShape(Devart.Diagram.Controller childController)
		{
			this._expandedShape.AddChild(childController.Shape);
		}

		/// <summary>
		/// The base fill runs for every shape, but only the outer shape is restyled here.
		/// </summary>
		protected override void FillShape(IShape shapeToFill)
		{
			base.FillShape(shapeToFill);

			if (shapeToFill != this.Shape)
				return;

			SkinColors colors = Skin.GetSkinColors(this.TableModel.TableType);
			TableNodeShape shape = (TableNodeShape)this.Shape;

			this._focusController.GradientColor1 = colors.GetSchemaTopGradient();
			this._focusController.GradientColor2 = colors.GetSchemaBottomGradient();
			this._focusController.GradientAngle = 90;

			DiagramPalette palette = ControllerService.ViewService.Palette;
			Pen borderLinePen = TableController._borderPens[(int)this.TableModel.TableType];
			// The cached pen is rebuilt when it is missing or its width or color no longer match
			// the skin. Tables get a palette pen; other types get a dashed pen (6 on, 2 off) with
			// bevel joins.
			if (borderLinePen == null || borderLinePen.Width != Skin.GetBorderWidth() || borderLinePen.Color != colors.GetBorderColor())
			{
				if (this.TableModel.TableType == TableSourceType.Table)
				{
					borderLinePen = palette.GetCenterPenPx(colors.GetBorderColor(), Skin.GetBorderWidth());
				}
				else
				{
					Pen pen = (borderLinePen = 
						new Pen(colors.GetBorderColor(), Skin.GetBorderWidth()));
					pen.DashStyle = DashStyle.Custom;
					Pen pen1 = pen;
					float[] dash = new float[2];
					dash[0] = 6f;
					dash[1] = 2f;
					pen1.DashPattern = dash;
					borderLinePen.LineJoin = LineJoin.Bevel;
				}
				TableController._borderPens[(int)this.TableModel.TableType] = borderLinePen;
			}

			// Non-table types also get a white fill pen; tables pass null.
			Pen lPath = (this.TableModel.TableType == TableSourceType.Table ? null : palette.GetCenterPenPx(Color.White, Skin.GetBorderWidth()));

			PanelShape largePanel = (PanelShape)this.FixedShape;

			shape.Color = colors.GetBackColor();
			// In MDI mode the focus border draws the outline. When collapsed the header shows a
			// 270-degree gradient and the outer shape draws the border; when expanded the outer
			// pen is transparent and its fill is clipped below the header.
			if (Skin.MdiSystemDocking())
			{
				_collapseShapeBottom.Color = Color.Transparent;
				_focusController.Pen = borderLinePen;
				this._focusController.SetFillPen(lPath);

				if (this.TableModel.IsCollapsed)
				{
					largePanel.GradientColor1 = colors.GetSchemaTopGradient();
					largePanel.GradientColor2 = colors.GetSchemaBottomGradient();
					largePanel.GradientAngle = 270;

					shape.Pen = borderLinePen;
					shape.SetFillPen(lPath);
					shape.SetFillClipRectangle(RectangleF.Empty);
				}
				else
				{
					largePanel.Color = Color.Transparent;
					shape.Pen = palette.GetCenterPenPx(Color.Transparent, Skin.GetBorderWidth());

					if (this._fillClipRectangle.IsEmpty)
					{
						// The clip starts below header plus border and is narrower and shorter by
						// two borders; header 22, border 0.5 and bounds 200x300 give (0, 22.5,
						// 199, 277).
						var top = this.TableModel.FixedHeight.ToFloat(ControllerService.MeasureConverter);
						var border = _borderWidth.ToFloat(ControllerService.MeasureConverter);
						this._fillClipRectangle = new RectangleF(
							0,
							top + border,
							base.Shape.SelectBounds.Width - 2*border,
							base.Shape.SelectBounds.Height - top - 2*border
							);
					}

					shape.SetFillClipRectangle(this._fillClipRectangle);
				}
			}
			else
			{
				shape.Pen = borderLinePen;
				shape.SetFillPen(lPath);
				shape.SetFillClipRectangle(RectangleF.Empty);
				largePanel.GradientColor1 = colors.GetHeaderTopGradient();
				largePanel.GradientColor2 = colors.GetHeaderBottomGradient();
				largePanel.GradientAngle = 60;
				_collapseShapeBottom.GradientColor1 = colors.GetHeaderTopGradient();
				_collapseShapeBottom.GradientColor2 = colors.GetHeaderBottomGradient();
				_collapseShapeBottom.GradientAngle = 240;
			}

			((Shape)_image).BeginUpdate();

			string tableType = null;
			// The icon and label text follow the table type; a synonym replaces only the icon, the
			// label keeps the type text.
			switch (this.TableModel.TableType)
			{
				case TableSourceType.View:
					this._image.Image = QueryBuilderImages.ViewIcon;
					tableType = Devart.Shell.GlossaryRes.View;
					break;
				case TableSourceType.Function:
					this._image.Image = QueryBuilderImages.FunctionIcon;
					tableType = Devart.Shell.GlossaryRes.Function;
					break;
				case TableSourceType.SubQuery:
					this._image.Image = QueryBuilderImages.SubQueryIcon;
					tableType = DbStringsRes.NewSubQuery;
					break;
				default:
					this._image.Image = QueryBuilderImages.TableIcon;
					tableType = Devart.Shell.GlossaryRes.Table;
					break;
			}

			if (this.TableModel.IsSynonym)
				this._image.Image = QueryBuilderImages.SynonymIcon;

			if (this._labelShape !=null)
			this._labelShape.Text = tableType;

			this._image.MakeTransparent();
			((Shape)_image).EndUpdate();

			string alias = ((TableModel)Model).Alias;

			// Shows the model's display text, with the alias passed separately to the name field.
			this._nameController.Text = ((TableModel)Model).DisplayText;
			this._nameController.SetAliasText(alias);

			shapeToFill.HintText = ((TableModel)Model).Hint;
			if (this.TableModel.IsCollapsed)
				this._collapseButton.Shape.HintText = DiagrammingSR.Expand;
			else
				this._collapseButton.Shape.HintText = DiagrammingSR.Collapse;

			// The name width is recomputed on each fill: 24 reserved, or 50 for a subquery with
			// its edit button shown.
			int deltaWidth;
			deltaWidth = 24;
			if (this.TableModel.TableType == TableSourceType.SubQuery)
			{
				this._editButtonController.Shape.Visible = true;
				deltaWidth = 50; 
			}
			else
			{
				this._editButtonController.Shape.Visible = false;
			}


			((Shape)_nameController.Shape).Size = new SizeD(base.FixedShape.Size.Width - new Dimension(22 + deltaWidth), new Dimension(16));
		}

		/// <summary>
		/// Height is header + bottom strip + pen width + twice the inset, plus pen width and top
		/// strip in MDI mode, plus each child's max height, and at least the min height. The width
		/// is kept.
		/// </summary>
		private Devart.Diagram.SizeD GetHeight()
		{
			Dimension frameWidth = new Dimension(((PanelShape)Shape).Pen.Width, ControllerService.Options.PageOptions.MeasurementUnit);
			Dimension newHeight = this.TableModel.FixedHeight +
				_collapseShapeBottom.Size.Height + frameWidth + _borderWidthHalf * 2;
			if (Skin.MdiSystemDocking())
			{
				newHeight += frameWidth + _collapseShapeTop.Size.Height;
			}

			foreach (Model child in this.Model.Children)
			{
				newHeight += child.MaxSize.Height;
			}

			return new SizeD(Model.MaxSize.Width, Dimension.Max(newHeight, Model.MinSize.Height));
		}

		/// <summary>
		/// Looks up this table's identifier among aliases in the current statement's FROM list and
		/// opens that compound expression's SELECT as a compound command.
		/// </summary>
		private void OnClickSubQuery(object sender, EventArgs e)
		{
				TableModel tableModel = this.TableModel as TableModel;
				QueryBuilderControl builder = this.ControllerService.ModelService.GetService(typeof(QueryBuilderControl)) as QueryBuilderControl;
				builder.PerformAddCompoundCommand(((CompoundExpression)builder.CurrentStatement.FromList.GetByAlias(tableModel.Identifier)).Expression as SelectStatement, true);
		}

		/// <summary>
		/// Measures with StringFormat.GenericDefault and converts the width to model units.
		/// </summary>
		private float MeasureString(string text, Font font)
		{
			return (float)ControllerService.ViewService.FontHelper.
				MeasureString(text, font, StringFormat.GenericDefault).Width.ToFloat(ControllerService.MeasureConverter);
		}

		#region IPortHostController Members

		/// <summary>
		/// Always reports this controller as the final port host.
		/// </summary>
		public bool IsFinalPortHost()
		{
			return true;
		}

		#endregion

		#region IInlineEditableController Members

		public IInlineEditorController GetInlineEditorController()
		{
			return this._nameController;
		}

		#endregion

		#region IKeyboardHandlerController Members

		/// <summary>
		/// Supplies the list keyboard handler only while the table itself is unfocused; when
		/// focused it returns null.
		/// </summary>
		public Type GetKeyboardHandlerType()
		{
			if (!IsFocused)
				return typeof(VSListKeyboardHandler);
			else
				return null;
		}

		#endregion

		#region IAutoSizeController Members

		/// <summary>
		/// Recomputes MaxSize from GetHeight and shrinks the current height to fit, keeping the
		/// width; BeginUpdate and EndUpdate batch both changes.
		/// </summary>
		public void UpdateSize(Devart.Diagram.Controller child)
		{
			Model.BeginUpdate(null);
			Model.MaxSize = GetHeight();
			SizeD size = Model.Size;
			if (size.Height > Model.MaxSize.Height)
			{
				Model.Size = new SizeD(Model.Size.Width, Model.MaxSize.Height);
			}
			Model.EndUpdate();
		}

		#endregion
	}
}
