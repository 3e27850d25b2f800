/*
 * Draws a skinned check box in a cell and keeps its state in a named column of the tree table
 * view, reading it with GetCheckState and writing it back through ChangeState. A left click or
 * either of two configurable keys flips the state. The second key also moves the current row to
 * the next sibling. Paint sizes the box from the skin's check-box element, centers it in the cell,
 * picks a hot or pressed look from hover and focus, and shifts the image index by the check state.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using Devart.SytaTor.ZalbeLia;
using MouseEvents;
using PaintEvents;
using Renderers;
using TreeGridControls;
using TreeRendering;

namespace TreeTable.CheckBoxCells
{
	internal class CheckBoxKeyCell : CellRendererBase
	{
		/// <summary>
		/// Column whose cell holds the CheckState of each row. Painting and toggling both read and
		/// write through this name.
		/// </summary>
		private string _checkColumnName;
		/// <summary>
		/// Key that HandleKey matches to toggle the state only.
		/// </summary>
		private Keys _checkKey;
		/// <summary>
		/// Key that HandleKey matches to toggle the state and then try to advance to the next row.
		/// </summary>
		private Keys _uncheckKey;

		public CheckBoxKeyCell(string checkColumnName, Keys checkKey, Keys uncheckKey)
		{
			_checkColumnName = checkColumnName;
			_checkKey = checkKey;
			_uncheckKey = uncheckKey;
		}

		public Keys GetToggleKey()
		{
			return _checkKey;
		}

		public void SetToggleKey(Keys value)
		{
			_checkKey = value;
		}

		public Keys GetToggleAndMoveKey()
		{
			return _uncheckKey;
		}

		public void SetToggleAndMoveKey(Keys value)
		{
			_uncheckKey = value;
		}

		private CheckState GetCheckState(TreeTableView treeTable, int rowIndex)
		{
			// A row with no value in the column reads as Unchecked, through the default passed
			// here.
			return treeTable.GetCellValueAt<CheckState>(rowIndex, _checkColumnName, CheckState.Unchecked);
		}

		private void ChangeState(TreeTableView treeTable, int rowIndex)
		{
			CheckState state = GetCheckState(treeTable, rowIndex);
			// Indeterminate goes to Checked, so toggling never produces Indeterminate; only
			// Checked goes back to Unchecked.
			CheckState newState = (state == CheckState.Unchecked || state == CheckState.Indeterminate) ? CheckState.Checked : CheckState.Unchecked;
			treeTable.SetCellValue(rowIndex, _checkColumnName, newState);
		}

		#region Paint

		public override int MeasureWidth(Graphics g, RenderContext args)
		{
			SkinElementInfo info = new SkinElementInfo(EditorsSkins.GetSkin(UserLookAndFeel.Default)[EditorsSkins.SkinCheckBox]);
			var size = ObjectPainter.CalcObjectMinBounds(g, SkinElementPainter.Default, info);
			return size.Width;
		}

		public override void Paint(PaintArgs helper)
		{
			var info = new SkinElementInfo(EditorsSkins.GetSkin(UserLookAndFeel.Default)[EditorsSkins.SkinCheckBox]);
			var size = ObjectPainter.CalcObjectMinBounds(helper.Canvas, SkinElementPainter.Default, info);
			var pt = CenterPoint(helper.Bounds, size.Width, size.Height);
			var state = GetCheckState(helper.GetTreeView(), helper.Index);

			var rect = new Rectangle
			{
				X = pt.X,
				Y = pt.Y,
				Width = size.Width,
				Height = size.Width
			};

			info.BackAppearance = AppearanceObject.ControlAppearance;
			info.Bounds = rect;
			info.Cache = new GraphicsCache(helper.Canvas);

			// Hovering shows Pressed while the left button is down and Hot otherwise. Without
			// hover, a focused cell in a focused view also shows Hot; in every other case the
			// default state is kept.
			if (helper.IsHovered)
			{
				info.State = Control.MouseButtons == MouseButtons.Left ? ObjectState.Pressed : ObjectState.Hot;
			}
			else if (helper.IsFocused && helper.GetTreeView().IsFocused())
			{
				info.State = ObjectState.Hot;
			}

			info.ImageIndex = SkinElementPainter.Default.CalcDefaultImageIndex(info.Element.Image, info.State);
			// The check state offsets the base index, so a base index of 1 becomes 5 when checked
			// and 9 when indeterminate.
			if (state == CheckState.Checked)
			{
				info.ImageIndex += 4;
			}
			else if (state == CheckState.Indeterminate)
			{
				info.ImageIndex += 8;
			}

			ObjectPainter.DrawObject(info.Cache, SkinElementPainter.Default, info);
			// A new GraphicsCache is made on each paint and disposed once the box is drawn.
			info.Cache.Dispose();
		}

		#endregion

		#region Mouse

		public override bool HandleKey(Keys key, RenderContext args)
		{
			bool handled = false;
			if ((handled = key == GetToggleKey()))
			{
				ChangeState(args.GetTreeView(), args.Index);
			}
			else if ((handled = key == GetToggleAndMoveKey()))
			{
				ChangeState(args.GetTreeView(), args.Index);
				TreeTableRow nextRow = args.GetTreeView().GetRowAt(args.Index + 1);
				// The move happens only when a next row exists and has the same parent, so an
				// expanded row never passes focus to its own child.
				if (nextRow != null && nextRow.ParentRow == args.Row.ParentRow)
				{
					args.GetTreeView().CurrentRowIndex = args.Index + 1;
				}
			}
			// Keys that match neither configured key go to the base handler.
			return handled || base.HandleKey(key, args);
		}

		public override bool OnMouseClick(MouseArgs args)
		{
			// Only the left button toggles; other buttons fall through to the base class.
			if (args.GetButtons() == MouseButtons.Left)
			{
				ChangeState(args.GetTreeView(), args.Index);
				return true;
			}
			return base.OnMouseClick(args);
		}

		/// <summary>
		/// A double click is reported as handled and changes nothing.
		/// </summary>
		public override bool OnMouseDoubleClick(MouseArgs args)
		{
			// Do nothing.
			return true;
		}

		#endregion
	}
}
