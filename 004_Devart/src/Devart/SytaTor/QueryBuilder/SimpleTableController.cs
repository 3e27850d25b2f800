/*
 * Builds and maintains the diagram box for one table source in a query builder: a header with
 * icon, optional type caption, title label, collapse button and optional subquery button, above
 * nested panels that hold the field shapes. PopulateInnerShapes creates the shape tree and stores
 * its parts in fields. FillShape later recolours them from the theme and refreshes the icon, texts
 * and header width from the model. AdjustMaxSize, GetAdjustedSize and UpdateSize measure the
 * header text and field names, sum the panel heights and write MaxSize and Size back to the model.
 * Those methods read the shapes PopulateInnerShapes stores, so they need it to have run first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common;
using Devart.SytaTor.Diagram;
using Devart.SytaTor.Diagram.Shapes;
using Devart.SytaTor.Diagramming;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.Diagram;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Resources;
using Devart.Shell.UI;
using TableFieldController = Devart.SytaTor.QueryBuilder.FieldController;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Adds keyboard-handler selection and auto-sizing to the collapsible controller base, with
	/// field controllers kept under its first child.
	/// </summary>
	public class SimpleTableController : CollapsableControllerBase, IKeyboardHandlerController, IAutoSizeController
	{
		/// <summary>
		/// Casts the base model directly, so a model of any other type throws InvalidCastException
		/// here.
		/// </summary>
		private SimpleTableModel SimpleTableModel
		{
			get
			{
				return (SimpleTableModel)base.Model;
			}
		}

		/// <summary>
		/// Used by the width calculations: outer shape width minus this shape's width gives the
		/// header space taken by the icon and buttons.
		/// </summary>
		protected virtual Devart.Diagram.IShape HeaderTextShape
		{
			get
			{
				return this.headerTextShape;
			}
		}

		/// <summary>
		/// Reads and writes the label created in PlaceTextInHeader, so it is null until that method
		/// has run.
		/// </summary>
		protected virtual string HeaderText
		{
			get
			{
				return this.headerTextShape.Text;
			}
			set
			{
				this.headerTextShape.Text = value;
			}
		}

		public SimpleTableController(ControllerService controllerService, IModel model) : base(controllerService, model)
		{
		}

		/// <summary>
		/// Returns false, so this controller cannot take focus itself.
		/// </summary>
		public override bool CanFocus()
		{
			return false;
		}

		/// <summary>
		/// Looks up the theme element by the enum name of TableType, such as "View" for
		/// TableSourceType.View. The as-cast yields null for a non-SimpleTableTheme element, and
		/// callers use the result without a check.
		/// </summary>
		internal SimpleTableTheme GetTheme()
		{
			return ((Devart.Diagram.ServiceProviderBase)base.ControllerService.ViewService).GetService<global::Devart.SytaTor.Diagram.Theme.IDiagramTheme>().GetElement(this.SimpleTableModel.TableType.ToString()) as SimpleTableTheme;
		}

		/// <summary>
		/// With constraintOnly the width is clamped to MaxSize and the height is kept. Otherwise it
		/// returns a full preferred size from fresh maximums. AdjustMaxSize runs first so MaxSize
		/// is current.
		/// </summary>
		public SizeD GetAdjustedSize(bool constraintOnly)
		{
			MeasureConverter measureConverter = base.ControllerService.MeasureConverter;
			this.AdjustMaxSize();
			if (constraintOnly)
			{
				return new SizeD(Dimension.Min(base.Model.Size.Width, base.Model.MaxSize.Width), base.Model.Size.Height);
			}
			// Counts the field controllers under the first child controller.
			int count = ((Devart.Diagram.TreeItem<Devart.Diagram.Controller, Devart.Diagram.Controller>)base.Children[0]).Children.Count;
			// Height starts at the maximum that CalcMaxHeight stored through AdjustMaxSize.
			float val = base.Model.MaxSize.Height.ToFloat(measureConverter);
			if (count > 12)
			{
				TableFieldController fieldController = (object)((Devart.Diagram.TreeItem<Devart.Diagram.Controller, Devart.Diagram.Controller>)base.Children[0]).Children[0] as TableFieldController;
				// Above 12 fields the box shows only about ten rows. For example, 15 fields of 20
				// units remove (15 - 10) * 20 = 100 from the maximum height. The first field's
				// height stands for every row.
				val -= fieldController.Model.Size.Height.ToFloat(measureConverter) * (float)(count - 10);
			}
			// Header width is the measured table name plus the outer width not covered by the
			// header label.
			float num = this.MeasureString(this.SimpleTableModel.TableName, this.GetTheme().HeaderFont) + (base.Shape.Size.Width - this.HeaderTextShape.Size.Width).ToFloat(measureConverter);
			float num2 = this.CalcMaxColumnNameHeight();
			// Takes the wider of the header and the widest column row, then adds 15 of padding.
			return new SizeD((double)(Math.Max(num, num2) + 15f), (double)val);
		}

		/// <summary>
		/// Stores the widest needed width and the summed maximum height as the model's MaxSize.
		/// Width is the column width + 15, or the header text + 10 + header overhead, whichever is
		/// larger.
		/// </summary>
		public void AdjustMaxSize()
		{
			MeasureConverter measureConverter = base.ControllerService.MeasureConverter;
			float num = this.CalcMaxColumnNameHeight();
			num += 15f;
			num = Math.Max(num, this.MeasureString(this.HeaderText, this.GetTheme().HeaderFont) + 10f + (base.Shape.Size.Width - this.HeaderTextShape.Size.Width).ToFloat(measureConverter));
			// Only the height of CalcMaxHeight's result is used. Its width is the old MaxSize
			// width.
			base.Model.MaxSize = new SizeD(new Dimension((double)num), this.CalcMaxHeight().Height);
		}

		public void AdjustSize(bool constraintOnly)
		{
			base.Model.Size = this.GetAdjustedSize(constraintOnly);
		}

		/// <summary>
		/// A collapsed table focuses its outer shape, an expanded one its dashed panel.
		/// </summary>
		public IShape GetFocusingShape()
		{
			if (((Devart.Diagram.ICollapsableModel)(object)base.Model).IsCollapsed)
			{
				return base.Shape;
			}
			return this.panel;
		}

		/// <summary>
		/// DeleteTransmitter is added before the base handlers and the table-specific ones after
		/// them. The first handler the base registered for SelectCommand then gets BoundResize set.
		/// </summary>
		protected override void RegisterCommandHandlers()
		{
			base.CommandHandlers.Add(new DeleteTransmitter(this, base.ControllerService));
			base.RegisterCommandHandlers();
			base.CommandHandlers.Add(new TableCommandHandler(this, base.ControllerService));
			base.CommandHandlers.Add(new TableFieldsCommandHandler(this, base.ControllerService));
			base.CommandHandlers.Add(new CopyObjectCommandHandler(this, base.ControllerService));
			base.CommandHandlers.Add(new TablePasteCommandHandler(this, base.ControllerService));
			base.CommandHandlers.Add(new DragDropCommandHandler(this, base.ControllerService));
			((SelectCommandHandler)(object)base.CommandHandlers.GetHandlers(typeof(SelectCommand))[0]).BoundResize = true;
		}

		/// <summary>
		/// Sets the header height in the model before the shape is built: 35 with a caption line,
		/// 22 without. CalcMaxHeight includes this value.
		/// </summary>
		protected override Devart.Diagram.IShape CreateOuterShape()
		{
			SimpleTableTheme theme = this.GetTheme();
			this.SimpleTableModel.FixedHeight = new Dimension((double)(theme.UseCaption ? 35 : 22));
			return new SimpleTableShape(base.ControllerService.ViewService, this)
			{
				RoundRadius = theme.RoundRadius,
				Cursor = DiagramCursors.SizeAll
			};
		}

		/// <summary>
		/// Puts the title label at x = 22, right of the 16-wide icon at x = 4. Its width is the
		/// fixed shape width minus 22 minus rightAliasOffset, which keeps it clear of the
		/// right-hand buttons. The left and right anchors make it stretch with the box.
		/// </summary>
		protected virtual void PlaceTextInHeader(Devart.Diagram.IShape fixedShape)
		{
			this.headerTextShape = new LabelShape(base.ControllerService.ViewService, this);
			((Devart.Diagram.Shape)this.headerTextShape).BeginUpdate();
			((Devart.Diagram.Shape)this.headerTextShape).VisibilityMode = Devart.Diagram.VisibilityMode.BOT;
			((Devart.Diagram.Shape)this.headerTextShape).Location = new PointD(22.0, (double)(this.GetTheme().UseCaption ? 4 : 2)) + this.anchorOffsets;
			((Devart.Diagram.Shape)this.headerTextShape).Size = new global::Devart.Diagram.SizeD(fixedShape.Size.Width - new Dimension((double)(22 + this.rightAliasOffset)), new Dimension(16.0));
			((Devart.Diagram.Shape)this.headerTextShape).AnchorStyles = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			// Long table names are truncated with an ellipsis rather than overflowing into the
			// buttons.
			this.headerTextShape.EnableEllipsis = true;
			WinUtils.FixFPU();
			this.headerTextShape.Font = this.GetTheme().HeaderFont;
			this.headerTextShape.ForeColor = this.GetTheme().ForeColor;
			((Devart.Diagram.ITreeItem<Devart.Diagram.IShape>)fixedShape).AddChild(this.headerTextShape);
			((Devart.Diagram.Shape)this.headerTextShape).EndUpdate();
		}

		/// <summary>
		/// Order matters here. The offsets are reset before anything is placed, because the icon
		/// and label positions add anchorOffsets and the panel uses shadowOffset. rightAliasOffset
		/// gets its final value before PlaceTextInHeader sizes the label. Field shapes end up in
		/// fieldsPanel, inside the dashed panel on the collapsed shape.
		/// </summary>
		protected override void PopulateInnerShapes(Devart.Diagram.IShape outerShape, Devart.Diagram.IShape fixedShape, Devart.Diagram.IShape collapsedShape)
		{
			// Zero shadow makes the dashed panel cover the whole collapsed shape, and it adds
			// nothing to CalcMaxHeight.
			this.shadowOffset = Dimension.Empty;
			this.anchorOffsets = new PointD(Dimension.Empty, Dimension.Empty);
			fixedShape.BeginUpdate();
			collapsedShape.BeginUpdate();
			fixedShape.Cursor = DiagramCursors.SizeAll;
			fixedShape.SelectionMode = ShapeSelectionMode.BOUND_INSIDE;
			fixedShape.SelectionThreshold = 0.5f;
			this.imageShape = new ImageProviderShape(base.ControllerService.ViewService, this);
			this.imageShape.BeginUpdate();
			this.imageShape.VisibilityMode = Devart.Diagram.VisibilityMode.TOP;
			((Devart.Diagram.ITreeItem<Devart.Diagram.IShape>)fixedShape).AddChild(this.imageShape);
			// Icon top is 10 with a caption and 3 without, matching the two header heights.
			this.imageShape.Location = new PointD(4.0, (double)(this.GetTheme().UseCaption ? 10 : 3)) + this.anchorOffsets;
			this.imageShape.Size = new Devart.Diagram.SizeD(16.0, 16.0);
			this.imageShape.Cursor = DiagramCursors.SizeAll;
			this.imageShape.EndUpdate();
			// Without a caption tableTypeNameShape stays null, which FillShape checks before
			// setting its text.
			if (this.GetTheme().UseCaption)
			{
				// The caption line sits below the title at (22, 22). It is 46 narrower than the
				// header and 10 high.
				this.tableTypeNameShape = new LabelShape(base.ControllerService.ViewService, this);
				((Devart.Diagram.Shape)this.tableTypeNameShape).BeginUpdate();
				((Devart.Diagram.ITreeItem<Devart.Diagram.IShape>)fixedShape).AddChild(this.tableTypeNameShape);
				((Devart.Diagram.Shape)this.tableTypeNameShape).VisibilityMode = Devart.Diagram.VisibilityMode.TOP;
				((Devart.Diagram.Shape)this.tableTypeNameShape).Location = new PointD(22.0, 22.0);
				((Devart.Diagram.Shape)this.tableTypeNameShape).Size = new Devart.Diagram.SizeD(fixedShape.Size.Width - new Dimension(46.0), new Dimension(10.0));
				((Devart.Diagram.Shape)this.tableTypeNameShape).AnchorStyles = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
				this.tableTypeNameShape.EnableEllipsis = true;
				WinUtils.FixFPU();
				this.tableTypeNameShape.Font = this.GetTheme().CaptionFont;
				((Devart.Diagram.Shape)this.tableTypeNameShape).Cursor = DiagramCursors.SizeAll;
				((Devart.Diagram.Shape)this.tableTypeNameShape).EndUpdate();
			}
			// The collapse button sits 17 from the right edge and stays there through its right
			// anchor.
			this.collapseButton = new Devart.SytaTor.Diagramming.CollapseButtonController(base.ControllerService, this);
			((Devart.Diagram.Controller)this.collapseButton).Shape.BeginUpdate();
			((Devart.Diagram.Controller)this.collapseButton).Shape.VisibilityMode = Devart.Diagram.VisibilityMode.TOP;
			((Devart.Diagram.Controller)this.collapseButton).Shape.Location = new PointD(fixedShape.Size.Width - new Dimension(17.0), new Dimension((double)(this.GetTheme().UseCaption ? 6 : 2)));
			((Devart.Diagram.Controller)this.collapseButton).Shape.AnchorStyles = (AnchorStyles.Top | AnchorStyles.Right);
			((Devart.Diagram.TreeItem<Devart.Diagram.Controller, Devart.Diagram.Controller>)this.collapseButton).Parent = this;
			((Devart.Diagram.Controller)this.collapseButton).Init();
			((Devart.Diagram.InteractionController)this.collapseButton).SetHostShape(fixedShape);
			((Devart.Diagram.Controller)this.collapseButton).Shape.EndUpdate();
			// 24 reserves room for the collapse button alone. It becomes 40 when the subquery
			// button is shown, and FillShape later recomputes it as 24 or 50.
			this.rightAliasOffset = 24;
			// The subquery button exists only when this feature is available, so passInsideButton
			// is null otherwise. FillShape uses it only under the same check.
			if (ServiceManager.Features.IsAvailable("QueryBuilderSubQueries"))
			{
				// Placed 35 from the right, left of the collapse button and at the same vertical
				// position.
				this.passInsideButton = new SQEditButtonController(base.ControllerService);
				((Devart.Diagram.Controller)this.passInsideButton).Shape.BeginUpdate();
				((Devart.Diagram.Controller)this.passInsideButton).Shape.Location = new PointD(fixedShape.Size.Width - new Dimension(35.0), ((Devart.Diagram.Controller)this.collapseButton).Shape.Location.Y);
				((Devart.Diagram.Controller)this.passInsideButton).Shape.AnchorStyles = (AnchorStyles.Top | AnchorStyles.Right);
				((Devart.Diagram.Controller)this.passInsideButton).Shape.HintText = QueryBuilderSR.ToolTipEditSubQuery;
				// Clicking opens the subquery behind this table in the designer.
				this.passInsideButton.Click += new EventHandler(this.OnEditSubQueryButtonClick);
				((Devart.Diagram.TreeItem<Devart.Diagram.Controller, Devart.Diagram.Controller>)this.passInsideButton).Parent = this;
				((Devart.Diagram.Controller)this.passInsideButton).Init();
				((Devart.Diagram.InteractionController)this.passInsideButton).SetHostShape(fixedShape);
				((Devart.Diagram.Controller)this.passInsideButton).Shape.EndUpdate();
				((Devart.Diagram.Controller)this.passInsideButton).Shape.Visible = false;
				// The button is created hidden and shown only for subquery sources.
				if (this.SimpleTableModel.TableType == TableSourceType.SubQuery)
				{
					this.rightAliasOffset = 40;
					((Devart.Diagram.Controller)this.passInsideButton).Shape.Visible = true;
				}
			}
			this.PlaceTextInHeader(fixedShape);
			// The dashed panel holds the expanded content: the top and bottom panels and the
			// fields panel between them.
			this.panel = new DashedBorderPanelShape(base.ControllerService.ViewService, this);
			((Devart.Diagram.Shape)this.panel).Location = new PointD(this.shadowOffset.Value, 0.0);
			((Devart.Diagram.Shape)this.panel).Size = collapsedShape.Size - new global::Devart.Diagram.SizeD(this.shadowOffset.Value * 2.0, this.shadowOffset.Value);
			((Devart.Diagram.Shape)this.panel).AnchorStyles = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			((Devart.Diagram.ITreeItem<Devart.Diagram.IShape>)collapsedShape).AddChild(this.panel);
			// Starts with zero height, so it adds nothing to CalcMaxHeight until it is resized.
			this.bottomPanel = new Devart.Diagram.PanelShape(base.ControllerService.ViewService, this);
			((Devart.Diagram.Shape)this.bottomPanel).BeginUpdate();
			((Devart.Diagram.Shape)this.bottomPanel).Size = new global::Devart.Diagram.SizeD(100.0, 0.0);
			((Devart.Diagram.Shape)this.bottomPanel).AlignStyle = ShapeAlignStyle.BOT;
			((Devart.Diagram.Shape)this.bottomPanel).Cursor = DiagramCursors.SizeAll;
			((Devart.Diagram.TreeItem<Devart.Diagram.IShape, Devart.Diagram.Shape>)this.panel).AddChild(this.bottomPanel);
			((Devart.Diagram.Shape)this.bottomPanel).EndUpdate();
			this.panel.RoundRadius = new Dimension(0.0);
			this.topPanel = new Devart.Diagram.PanelShape(base.ControllerService.ViewService, this);
			((Devart.Diagram.Shape)this.topPanel).Size = new global::Devart.Diagram.SizeD(100.0, 0.0);
			((Devart.Diagram.Shape)this.topPanel).AlignStyle = ShapeAlignStyle.TOP;
			((Devart.Diagram.Shape)this.topPanel).Cursor = DiagramCursors.SizeAll;
			((Devart.Diagram.TreeItem<Devart.Diagram.IShape, Devart.Diagram.Shape>)this.panel).AddChild(this.topPanel);
			// CLIENT alignment lets the fields panel fill the space between the top and bottom
			// panels. AddChildShape places field shapes here.
			this.fieldsPanel = new Devart.Diagram.PanelShape(base.ControllerService.ViewService, this);
			((Devart.Diagram.Shape)this.fieldsPanel).BeginUpdate();
			((Devart.Diagram.Shape)this.fieldsPanel).Size = new global::Devart.Diagram.SizeD(100.0, 10.0);
			((Devart.Diagram.Shape)this.fieldsPanel).AlignStyle = ShapeAlignStyle.CLIENT;
			this.fieldsPanel.Color = this.GetTheme().HeaderColor;
			((Devart.Diagram.TreeItem<Devart.Diagram.IShape, Devart.Diagram.Shape>)this.panel).AddChild(this.fieldsPanel);
			((Devart.Diagram.Shape)this.fieldsPanel).EndUpdate();
			collapsedShape.HintText = string.Empty;
			collapsedShape.SelectionMode = ShapeSelectionMode.BOUND_INSIDE;
			collapsedShape.SelectionThreshold = 0.5f;
			fixedShape.EndUpdate();
			collapsedShape.EndUpdate();
		}

		/// <summary>
		/// A size change clears the cached text bounds. An alias change re-clamps the width after
		/// the base handler runs, since the alias affects the header text.
		/// </summary>
		protected override void ModelChanged(object sender, ModelChangeEventArgs e)
		{
			if (e.Changes.GetChange("Size") != null)
			{
				this.autoSizeTextBounds = global::System.Drawing.RectangleF.Empty;
			}
			base.ModelChanged(sender, e);
			if (e.Changes.GetChange("Alias") != null)
			{
				this.AdjustSize(true);
			}
		}

		/// <summary>
		/// Child controllers' shapes go into the fields panel, not into the outer shape.
		/// </summary>
		protected override void AddChildShape(Devart.Diagram.Controller childController)
		{
			((Devart.Diagram.TreeItem<Devart.Diagram.IShape, Devart.Diagram.Shape>)this.fieldsPanel).AddChild(childController.Shape);
		}

		/// <summary>
		/// The base fill runs for every shape. Theme colours, icon and texts are applied only when
		/// the outer shape is filled.
		/// </summary>
		protected override void FillShape(Devart.Diagram.IShape shapeToFill)
		{
			base.FillShape(shapeToFill);
			if (shapeToFill != base.Shape)
			{
				return;
			}
			SimpleTableTheme theme = this.GetTheme();
			SimpleTableShape obj = (SimpleTableShape)(object)base.Shape;
			((Devart.Diagram.PanelShape)this.panel).Color = theme.BackColor;
			DiagramPalette palette = base.ControllerService.ViewService.Palette;
			Devart.Diagram.PanelShape panelShape = (Devart.Diagram.PanelShape)(object)base.FixedShape;
			((Devart.Diagram.PanelShape)obj).Pen = palette.GetCenterPenPx(theme.BorderColor, this.GetTheme().BorderWidth);
			panelShape.Color = theme.BackColor;
			((Devart.Diagram.PanelShape)obj).Color = theme.BackColor;
			((Devart.Diagram.PanelShape)this.panel).Color = theme.BackColor;
			this.bottomPanel.Color = global::System.Drawing.Color.Transparent;
			this.imageShape.BeginUpdate();
			string text = null;
			// Each source type has its own icon and caption text. Tables and any unlisted type get
			// the table icon.
			switch (this.SimpleTableModel.TableType)
			{
			case TableSourceType.View:
				this.imageShape.Image = QueryBuilderImages.ViewIconXaml;
				text = GlossaryRes.View;
				break;
			case TableSourceType.TableFunction:
				this.imageShape.Image = QueryBuilderImages.FunctionIconXaml;
				text = GlossaryRes.Function;
				break;
			case TableSourceType.SubQuery:
				this.imageShape.Image = QueryBuilderImages.SubQueryIconXaml;
				text = DbStringsRes.NewSubQuery;
				break;
			default:
				this.imageShape.Image = QueryBuilderImages.TableIconXaml;
				text = GlossaryRes.Table;
				break;
			}
			// The synonym icon replaces the type icon, while the caption keeps the type name.
			if (this.SimpleTableModel.IsSynonym)
			{
				this.imageShape.Image = QueryBuilderImages.SynonymIconXaml;
			}
			if (this.tableTypeNameShape != null)
			{
				this.tableTypeNameShape.Text = text;
			}
			this.imageShape.EndUpdate();
			// The label shows the model's display text, which can differ from the TableName that
			// GetAdjustedSize measures.
			this.HeaderText = this.SimpleTableModel.DisplayText;
			shapeToFill.HintText = this.SimpleTableModel.Hint;
			if (this.SimpleTableModel.IsCollapsed)
			{
				((Devart.Diagram.Controller)this.collapseButton).Shape.HintText = DiagrammingSR.Expand;
			}
			else
			{
				((Devart.Diagram.Controller)this.collapseButton).Shape.HintText = DiagrammingSR.Collapse;
			}
			// Recomputed on every fill so the header width follows a change of TableType. For a
			// subquery the label loses 22 + 50 = 72 of the fixed shape width.
			if (ServiceManager.Features.IsAvailable("QueryBuilderSubQueries"))
			{
				this.rightAliasOffset = 24;
				if (this.SimpleTableModel.TableType == TableSourceType.SubQuery)
				{
					((Devart.Diagram.Controller)this.passInsideButton).Shape.Visible = true;
					this.rightAliasOffset = 50;
				}
				else
				{
					((Devart.Diagram.Controller)this.passInsideButton).Shape.Visible = false;
				}
				this.HeaderTextShape.Size = new Devart.Diagram.SizeD(base.FixedShape.Size.Width - new Dimension((double)(22 + this.rightAliasOffset)), new Dimension(16.0));
			}
		}

		/// <summary>
		/// Width of the "all columns" row: its text plus 57 for the rest of the row.
		/// </summary>
		private float FindMaxAllColumnsLength(Font maxColumnNameFont)
		{
			return this.MeasureString(DbStringsRes.AllColumns, maxColumnNameFont) + 57f;
		}

		/// <summary>
		/// Maximum height is the header, the bottom and top panels, the border pen twice, twice the
		/// shadow and every child model's maximum height. It is never less than MinSize.
		/// </summary>
		private SizeD CalcMaxHeight()
		{
			// The pen width is wrapped as a Dimension in the page measurement unit so it can be
			// added to the other heights.
			Dimension pixels = new Dimension((double)((Devart.Diagram.PanelShape)(object)base.Shape).Pen.Width, base.ControllerService.Options.PageOptions.MeasurementUnit);
			Dimension dimension = ((Devart.Diagram.ICollapsableModel)(object)base.Model).FixedHeight + ((Devart.Diagram.Shape)this.bottomPanel).Size.Height + pixels + this.shadowOffset * 2.0;
			dimension += pixels + ((Devart.Diagram.Shape)this.topPanel).Size.Height;
			// Iterates child models, not controllers, using each model's own maximum height.
			foreach (Devart.Diagram.Model obj in ((Devart.Diagram.ITreeItem<Devart.Diagram.IModel>)base.Model).Children)
			{
				dimension += obj.MaxSize.Height;
			}
			return new global::Devart.Diagram.SizeD(base.Model.MaxSize.Width, Dimension.Max(dimension, base.Model.MinSize.Height));
		}

		/// <summary>
		/// Returns a width despite its name. It is the larger of the "all columns" row and each
		/// field name measured in the column font + 95.
		/// </summary>
		private float CalcMaxColumnNameHeight()
		{
			Font font = this.GetTheme().ColumnFont;
			float num = this.FindMaxAllColumnsLength(font);
			foreach (TableFieldController fieldController in ((Devart.Diagram.TreeItem<Devart.Diagram.Controller, Devart.Diagram.Controller>)base.Children[0]).Children)
			{
				float num2 = this.MeasureString(((IFieldModel)(object)fieldController.Model).Name, font) + 95f;
				if (num2 > num)
				{
					num = num2;
				}
			}
			return num;
		}

		/// <summary>
		/// For a SELECT, finds the FROM item whose alias equals the model's Identifier and opens
		/// its select statement. For an INSERT, it opens the statement of the first FROM item of
		/// the insert's subquery. Any other statement type throws InvalidOperationException.
		/// </summary>
		private void OnEditSubQueryButtonClick(object sender, EventArgs e)
		{
			QueryBuilderControl queryBuilderControl = ((Devart.Diagram.ServiceProviderBase)base.ControllerService.ModelService).GetService(typeof(QueryBuilderControl)) as QueryBuilderControl;
			if (queryBuilderControl.CurrentStatementType == DesignStatementType.SelectQuery)
			{
				queryBuilderControl.OpenSubQuery(((CompoundExpression)queryBuilderControl.CurrentSelectStatement.FromList.GetByAlias(this.SimpleTableModel.Identifier)).Expression as SelectStatement, true);
				return;
			}
			if (queryBuilderControl.CurrentStatementType == DesignStatementType.InsertQuery)
			{
				Devart.SytaTor.LanguageService.StatementExpressions.SelectStatement subQuery = ((InsertStatement)(object)queryBuilderControl.CurrentStatement).SubQuery;
				queryBuilderControl.OpenSubQuery(((CompoundExpression)subQuery.FromList[0]).Expression.Statement, true);
				return;
			}
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Measures with the default string format and converts the width into the controller's
		/// measurement unit as a float.
		/// </summary>
		private float MeasureString(string str, Font font)
		{
			return base.ControllerService.ViewService.FontHelper.MeasureString(str, font, StringFormat.GenericDefault).Width.ToFloat(base.ControllerService.MeasureConverter);
		}

		/// <summary>
		/// The list keyboard handler is offered only while this controller is not focused. When
		/// focused it returns null.
		/// </summary>
		public global::System.Type GetKeyboardHandlerType()
		{
			if (!base.IsFocused)
			{
				return typeof(VSListKeyboardHandler);
			}
			return null;
		}

		/// <summary>
		/// Recomputes the maximum height after a child changes and shrinks the current height if it
		/// now exceeds it. The width is left unchanged. BeginUpdate and EndUpdate group both model
		/// changes into one update.
		/// </summary>
		public void UpdateSize(Devart.Diagram.Controller child)
		{
			base.Model.BeginUpdate(null);
			base.Model.MaxSize = this.CalcMaxHeight();
			if (base.Model.Size.Height > base.Model.MaxSize.Height)
			{
				base.Model.Size = new global::Devart.Diagram.SizeD(base.Model.Size.Width, base.Model.MaxSize.Height);
			}
			base.Model.EndUpdate();
		}

		/// <summary>
		/// Title label, created in PlaceTextInHeader and resized in FillShape.
		/// </summary>
		private Devart.Diagram.LabelShape headerTextShape;

		/// <summary>
		/// Null unless the theme uses a caption.
		/// </summary>
		private Devart.Diagram.LabelShape tableTypeNameShape;

		private ImageProviderShape imageShape;

		private Devart.SytaTor.Diagramming.CollapseButtonController collapseButton;

		private SQEditButtonController passInsideButton;

		/// <summary>
		/// Reset to zero in PopulateInnerShapes, then used for the panel position and in
		/// CalcMaxHeight.
		/// </summary>
		private Dimension shadowOffset;

		/// <summary>
		/// Added to the icon and title label positions. It is zero after PopulateInnerShapes resets
		/// it.
		/// </summary>
		protected PointD anchorOffsets;

		private DashedBorderPanelShape panel;

		private Devart.Diagram.PanelShape fieldsPanel;

		private Devart.Diagram.PanelShape bottomPanel;

		private Devart.Diagram.PanelShape topPanel;

		/// <summary>
		/// Horizontal space reserved at the right of the header for buttons, subtracted from the
		/// label width.
		/// </summary>
		protected int rightAliasOffset;

		/// <summary>
		/// Cleared whenever the model's size changes.
		/// </summary>
		private global::System.Drawing.RectangleF autoSizeTextBounds;
	}
}
