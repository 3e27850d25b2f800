/*
 * A check-box cell that reads and writes a CheckState property of the row's item through the
 * owning TreeTableControl. It draws the editors skin check-box element, choosing a frame from
 * hover, mouse button and selection state. The frame is then offset for a checked or indeterminate
 * value. A left mouse press or CheckKey toggles the value. CheckAndMoveKey toggles and then moves
 * the selection to the next row if that row has the same parent. CheckBoxEventArgs pairs an item
 * with a checked flag.
 */
using System;
using System.Drawing;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia {
	internal class CheckBoxEventArgs : EventArgs {
		private object item;
		private bool isChecked;

		public CheckBoxEventArgs(object item, bool isChecked) {
			this.item = item;
			this.isChecked = isChecked;
		}

		public object Item {
			get {
				return item;
			}
		}

		public bool IsChecked {
			get {
				return isChecked;
			}
		}
	}

	internal class TreeCheckBoxControl : TreeCellControl {
		private const int NormalState = 0;
		private const int HotState = 1;
		private const int PressedState = 2;
		private const int DisabledState = 3;

		private const int UnchekedPos = 0;
		/// <summary>
		/// Draw adds CheckedPos or IndeterminatePos to the skin's state-based image index. This way
		/// each check value selects its own group of frames.
		/// </summary>
		private const int CheckedPos = 4;
		private const int IndeterminatePos = 8;

		/// <summary>
		/// The property name passed to the control's GetProperty and SetProperty for every read and
		/// write.
		/// </summary>
		private string propertyName;

		public TreeCheckBoxControl(string propertyName, Keys checkKey, Keys checkAndMove) {
			this.propertyName = propertyName;

			this.CheckKey = checkKey;
			this.CheckAndMoveKey = checkAndMove;
		}

		public Keys CheckKey {
			get;
			set;
		}

		public Keys CheckAndMoveKey {
			get;
			set;
		}

		private CheckState GetCheckState(TreeTableControl control, int rowIndex) {
			// Falls back to Unchecked when the control supplies no value.
			return control.GetProperty<CheckState>(rowIndex, this.propertyName, CheckState.Unchecked);
		}

		private void SetOppositeCheckState(TreeTableControl control, int rowIndex) {
			CheckState oldCheckState = GetCheckState(control, rowIndex);
			// Both Unchecked and Indeterminate become Checked, and Checked becomes Unchecked, so
			// toggling never produces Indeterminate.
			CheckState checkState = (oldCheckState == CheckState.Unchecked || oldCheckState == CheckState.Indeterminate)
				? CheckState.Checked
				: CheckState.Unchecked;

			control.SetProperty(rowIndex, this.propertyName, checkState);
		}

		public override int MeasureWidth(Graphics g, TreeCellArgs cellArgs) {
			SkinElementInfo ei = new SkinElementInfo(
				EditorsSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default)[EditorsSkins.SkinCheckBox]);
			Rectangle bounds = DevExpress.Utils.Drawing.ObjectPainter.CalcObjectMinBounds(g, SkinElementPainter.Default, ei);

			return bounds.Width;
		}

		public override void Draw(DrawCellArgs args) {
			SkinElementInfo ei = new SkinElementInfo(
				EditorsSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default)[EditorsSkins.SkinCheckBox]);
			Rectangle size = DevExpress.Utils.Drawing.ObjectPainter.CalcObjectMinBounds(args.Graphics, SkinElementPainter.Default, ei);
			Point drawPoint = this.GetDrawPoint(args.ClipRectangle, size.Width, size.Height);

			// Read on every paint, so a value changed through the control shows on the next draw.
			CheckState checkState = GetCheckState(args.Control, args.InternalRowIndex);

			Rectangle bounds = new Rectangle {
				X = drawPoint.X,
				Y = drawPoint.Y,
				Width = size.Width,
				Height = size.Width};
			ei.BackAppearance = AppearanceObject.ControlAppearance;
			ei.Bounds = bounds;
			// Created for this draw only and disposed after DrawObject at the end of the method.
			ei.Cache = new GraphicsCache(args.Graphics);

			if (args.IsMouseOver) {
				// Control.MouseButtons reads the live button state at paint time. Under the mouse,
				// the box looks pressed while the left button is held and hot otherwise.
				ei.State = Control.MouseButtons == MouseButtons.Left ? ObjectState.Pressed : ObjectState.Hot;
			} else {
				// Away from the mouse, a selected row in an active selection is shown hot;
				// otherwise the state keeps its default value.
				if (args.IsRowSelected && args.Control.SelectionActive) {
					ei.State = ObjectState.Hot;
				}
			}
			
            // The base frame comes from the skin image and state, and the check-value offset is
            // added after it.
            ei.ImageIndex = SkinElementPainter.Default.CalcDefaultImageIndex(ei.Element.Image, ei.State);
			if (checkState == CheckState.Checked) {
				ei.ImageIndex += CheckedPos;
			} else if (checkState == CheckState.Indeterminate) {
				ei.ImageIndex += IndeterminatePos;
			}

			ObjectPainter.DrawObject(ei.Cache, SkinElementPainter.Default, ei);
			ei.Cache.Dispose();
		}

		public override bool KeyDown(Keys keyData, TreeCellArgs cellArgs) {
			// keyData is compared for exact equality, so any modifier keys must match the
			// configured Keys value too.
			if (keyData == this.CheckKey) {
				SetOppositeCheckState(cellArgs.Control, cellArgs.InternalRowIndex);
			} else if (keyData == this.CheckAndMoveKey) {
				SetOppositeCheckState(cellArgs.Control, cellArgs.InternalRowIndex);
                // The row at the next internal index; a null result means there is none and the
                // selection stays put.
                TreeTableRow nextRow = cellArgs.Control.GetTreeTableRow(cellArgs.InternalRowIndex + 1);

				// Moves only between rows with the same parent. Pressing the key on the last child
				// of a node toggles it but keeps the selection, because the next row belongs to
				// another parent.
				if (nextRow != null && nextRow.ParentRow == cellArgs.Row.ParentRow) {
					cellArgs.Control.InternalSelectedIndex = cellArgs.InternalRowIndex + 1;
				}
			} else {
				return base.KeyDown(keyData, cellArgs);
			}

			// True tells the caller the key was handled.
			return true;
		}

		public override bool MouseDown(MouseCellArgs mouseArgs) {
			if (mouseArgs.Button == MouseButtons.Left) {
				SetOppositeCheckState(mouseArgs.Control, mouseArgs.InternalRowIndex);
				return true;
			}
			return base.MouseDown(mouseArgs);
		}

		/// <summary>
		/// Reports double clicks as handled without changing the check state.
		/// </summary>
		public override bool MouseDoubleClick(MouseCellArgs mouseArgs) {
			return true;
		}
	}
}
