/*
 * Shows a query-builder table as a diagram shape whose header is an inline alias editor. The
 * editor is created in PlaceTextInHeader, which runs through Init inside RegisterCommandHandlers.
 * The header text members, tab order, fill and inline editing all read the aliasEditorController
 * field, so they depend on that call having run first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Diagram;

using Devart.SytaTor.Diagram.Shapes;
using Devart.Shell.Common.Utils;


namespace Devart.SytaTor.QueryBuilder
{
	public class SelectTableController : SimpleTableController, IPortHostController, IInlineEditableController
	{
		/// <summary>
		/// Set by PlaceTextInHeader and null before then; it owns the header text shape, the shown
		/// text and the editable alias.
		/// </summary>
		private AliasEditorController aliasEditorController;

		public SelectTableController(ControllerService controllerService, IModel model)
			: base(controllerService, model)
		{
		}

		protected override IShape HeaderTextShape
		{
			get { return aliasEditorController.Shape; }
		}

		/// <summary>
		/// Header text is routed into the alias editor, so base-class header updates change what
		/// the editor shows.
		/// </summary>
		protected override string HeaderText
		{
			get { return aliasEditorController.Text; }
			set { aliasEditorController.Text = value; }
		}

		private new SelectTableModel Model
		{
			get { return (SelectTableModel) base.Model; }
		}

		public override Controller[] GetTabList(bool withSubChildren)
		{
			Controller[] res = base.GetTabList(withSubChildren);
			// A collapsed table, or a null base list, leaves the alias editor as the only tab
			// stop.
			if (((ICollapsableModel) Model).IsCollapsed || res == null)
			{
				return new Controller[]
				{
					aliasEditorController
				};
			}
			// Otherwise the editor goes first. For example, a base list of three controllers gives
			// four, with the editor at index 0.
			var list = new Controller[res.Length + 1];
			list[0] = aliasEditorController;
			Array.Copy(res, 0, list, 1, res.Length);
			return list;
		}

		protected override void RegisterCommandHandlers()
		{
			base.RegisterCommandHandlers();
			Init(); // the shape first: PlaceTextInHeader makes the alias editor named below
			var setTextCommandHandler = new SetTextCommandHandler(this, ControllerService);
			var setTextTransmitter = new SetTextTransmitter(this, ControllerService);
			
			// The same two handler instances are added to the table and to the alias editor, so
			// set-text commands are handled alike wherever they arrive.
			CommandHandlers.Add(setTextTransmitter);
			CommandHandlers.Add(setTextCommandHandler);
			aliasEditorController.CommandHandlers.Add(setTextTransmitter);
			aliasEditorController.CommandHandlers.Add(setTextCommandHandler);
			CommandHandlers.Add(new CopyCommandHandler(this, ControllerService));
		}

		protected override void PlaceTextInHeader(IShape fixedShape)
		{
			aliasEditorController = new AliasEditorController(ControllerService);
			// BeginUpdate here and EndUpdate at the end group all layout and style changes into
			// one update.
			aliasEditorController.Shape.BeginUpdate();
			aliasEditorController.Shape.VisibilityMode = VisibilityMode.Always;
			// With a caption the editor sits at (22, 4) plus anchorOffsets, otherwise at (22, 2).
			// The width below subtracts those 22 plus rightAliasOffset from the host width.
			aliasEditorController.Shape.Location = new PointD(22d, GetTheme().UseCaption ? 4 : 2) + anchorOffsets;
			aliasEditorController.Shape.Size = new SizeD(fixedShape.Size.Width - new Dimension(22 + rightAliasOffset), new Dimension(16d));
			aliasEditorController.Shape.AnchorStyles = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			aliasEditorController.EnableEllipsis = true;

			WinUtils.FixFPU();
			aliasEditorController.Font = GetTheme().HeaderFont;
			aliasEditorController.ForeColor = GetTheme().ForeColor;
			aliasEditorController.Parent = this;
			aliasEditorController.Shape.Cursor = DiagramCursors.SizeAll;
			aliasEditorController.Init();
			aliasEditorController.SetHostShape(fixedShape);
			aliasEditorController.Shape.EndUpdate();
		}

		protected override void FillShape(IShape shapeToFill)
		{
			base.FillShape(shapeToFill);
			// Only the table's own shape refreshes the editor; any other shape gets the base fill
			// alone.
			if (!ReferenceEquals(shapeToFill, Shape))
				return;

			string alias = Model.Alias;
			// The editor displays DisplayText, while EditText is loaded with the alias for inline
			// editing.
			aliasEditorController.Text = Model.DisplayText;
			aliasEditorController.EditText = alias;
		}

		public bool IsFinalPortHost()
		{
			return true;
		}

		public IInlineEditorController GetInlineEditorController()
		{
			return aliasEditorController;
		}
	}
}
