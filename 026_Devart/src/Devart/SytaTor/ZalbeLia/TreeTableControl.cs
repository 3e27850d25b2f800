/*
 * Provides event data for a check-state change and a cell renderer for a check-box column. Each
 * row's check state is a named property on the control, read with GetProperty (defaulting to
 * Unchecked) and written with SetProperty. Configurable keys and left clicks toggle the state.
 * Drawing picks a skin check-box frame from the hover, press and selection state together with the
 * stored value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.LookAndFeel;
using DevExpress.Utils.Drawing;
using DevExpress.Utils;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Read-only pair of an item and a check flag, both fixed at construction.
    /// </summary>
    internal class CheckBoxEventArgs : EventArgs
    {
        private object item;
        private bool isChecked;

        public CheckBoxEventArgs(object item, bool isChecked)
        {
            this.item = item;
            this.isChecked = isChecked;
        }

        public object Item
        {
            get
            {
                return item;
            }
        }

        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
        }
    }

    internal class TreeCheckBoxControl : TreeCellControl
    {        
        /// <summary>
        /// Name of the row property that holds the CheckState, and each instance works on exactly
        /// one such property.
        /// </summary>
        private string propertyName;
        private Keys check;
        private Keys checkAndMove;

        public TreeCheckBoxControl(string propertyName, Keys checkKey, Keys checkAndMove)
        {
            this.propertyName = propertyName;
            CheckKey = checkKey;
            CheckAndMoveKey = checkAndMove;
        }

        public Keys CheckKey
        {
            get
            {
                return check;
            }
            set
            {
                check = value;
            }
        }

        public Keys CheckAndMoveKey
        {
            get
            {
                return checkAndMove;
            }
            set
            {
                checkAndMove = value;
            }
        }

        private CheckState GetCheckValue(TreeTableControl tree, int rowIndex)
        {
            // Rows with no stored value are read as Unchecked.
            return tree.GetProperty(rowIndex, propertyName, CheckState.Unchecked);
        }

        private void ChangeValue(TreeTableControl tree, int rowIndex)
        {
            CheckState state = GetCheckValue(tree, rowIndex);
            // Unchecked and Indeterminate both become Checked, and Checked becomes Unchecked, so
            // input alone can never produce Indeterminate.
            CheckState newState = state == CheckState.Unchecked ||
                state == CheckState.Indeterminate ? CheckState.Checked : CheckState.Unchecked;
            tree.SetProperty(rowIndex, propertyName, newState);
        }

        public override int MeasureWidth(Graphics g, TreeCellArgs cellArgs)
        {
            SkinElementInfo info = new SkinElementInfo(EditorsSkins.GetSkin(UserLookAndFeel.Default)[EditorsSkins.SkinCheckBox]);
            return ObjectPainter.CalcObjectMinBounds(g, SkinElementPainter.Default, info).Width;
        }

        public override void Draw(DrawCellArgs args)
        {
            SkinElementInfo info = new SkinElementInfo(EditorsSkins.GetSkin(UserLookAndFeel.Default)[EditorsSkins.SkinCheckBox]);
            Rectangle rect = ObjectPainter.CalcObjectMinBounds(args.Graphics, SkinElementPainter.Default, info);
            Point drawPt = GetDrawPoint(args.ClipRectangle, rect.Width, rect.Height);
            CheckState state = GetCheckValue(args.Control, args.InternalRowIndex);
            
            Rectangle bounds = new Rectangle();
            bounds.X = drawPt.X;
            bounds.Y = drawPt.Y;
            bounds.Width = rect.Width;
            bounds.Height = rect.Width;
            info.BackAppearance = AppearanceObject.ControlAppearance;
            info.Bounds = bounds;
            info.Cache = new GraphicsCache(args.Graphics);

            // Hover takes priority: holding the left button anywhere shows Pressed, because
            // Control.MouseButtons reads the global button state, and otherwise the cell shows
            // Hot. A selected row in an active control also shows Hot, and any other cell keeps
            // the info's default state.
            if (args.IsMouseOver)
            {
                info.State = Control.MouseButtons == MouseButtons.Left ?
                    ObjectState.Pressed : ObjectState.Hot;
            }
            else if (args.IsRowSelected && args.Control.SelectionActive)
            {
                info.State = ObjectState.Hot;
            }

            // The base frame comes from the visual state, and the check value then shifts it by 4
            // for Checked and 8 for Indeterminate. For example, a base index of 1 becomes 5 when
            // checked and 9 when indeterminate.
            info.ImageIndex = SkinElementPainter.Default.CalcDefaultImageIndex(info.Element.Image, info.State);
            if (state == CheckState.Checked)
            {
                info.ImageIndex += 4;
            }
            else if (state == CheckState.Indeterminate)
            {
                info.ImageIndex += 8;
            }
            ObjectPainter.DrawObject(info.Cache, SkinElementPainter.Default, info);
            info.Cache.Dispose();
        }

        public override bool KeyDown(Keys keyData, TreeCellArgs cellArgs)
        {
            bool result;
            // Each condition assigns result, so it ends true exactly when one key matched. If both
            // keys are set to the same value, only the plain toggle runs.
            if (result = (keyData == CheckKey))
            {
                ChangeValue(cellArgs.Control, cellArgs.InternalRowIndex);
            }
            else if (result = (keyData == CheckAndMoveKey))
            {
                ChangeValue(cellArgs.Control, cellArgs.InternalRowIndex);
                // After the toggle, selection moves down one row only when that row exists and
                // shares the current row's parent, so it stops at the last sibling instead of
                // leaving the group.
                TreeTableRow row = cellArgs.Control.GetTreeTableRow(cellArgs.InternalRowIndex + 1);
                if (row != null && row.ParentRow == cellArgs.Row.ParentRow)
                {
                    cellArgs.Control.InternalSelectedIndex = cellArgs.InternalRowIndex + 1;
                }
            }

            // The base returns false, so a key that matches neither setting is reported unhandled.
            return result || base.KeyDown(keyData, cellArgs);
        }

        /// <summary>
        /// Any left click in the cell toggles the value and is consumed, while other buttons are
        /// passed to the base.
        /// </summary>
        public override bool MouseDown(MouseCellArgs mouseArgs)
        {
            if (mouseArgs.Button == MouseButtons.Left)
            {
                ChangeValue(mouseArgs.Control, mouseArgs.InternalRowIndex);
                return true;
            }
            else
            {
                return base.MouseDown(mouseArgs);
            }
        }

        /// <summary>
        /// Reports every double click as handled without changing the value.
        /// </summary>
        public override bool MouseDoubleClick(MouseCellArgs mouseArgs)
        {
            return true;
        }
    }
}
