/*
 * Defines the cell context objects and the cell renderers of the tree table control.
 * TreeTableControlItem names the control, row, column and row index; PaintItemEventArgs adds
 * graphics, bounds and selection flags, and MouseItemEventArgs adds the mouse position and
 * buttons. Each ItemView subclass reports a content width for a cell and paints its content
 * centered vertically in the cell bounds; it can handle keys and mouse presses by returning true.
 * Check boxes toggle a CheckState stored in the control under a column name, row views expand and
 * collapse rows, and image and text views read their content from the control's View.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.LookAndFeel;
using DevExpress.Utils.Drawing;
using Devart.Shell.Common.Utils;
using Drawing = System.Drawing;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor.ZalbeLia
{
    internal class TreeTableControlItem
    {
        private TreeTableControl _treeTableControl;

        /// <summary>
        /// Row, Column and RowIndex are public fields that the creator fills after construction;
        /// the constructor sets only the control.
        /// </summary>
        public TreeTableRow Row;

        public TreeTableColumn Column;

        public int RowIndex;

        public TreeTableControlItem(TreeTableControl treeTableControl)
        {
            _treeTableControl = treeTableControl;
        }

        public TreeTableControl TreeTableControlInternal => _treeTableControl;
    }

    internal class PaintItemEventArgs : TreeTableControlItem
    {
        public Graphics Graphics;

        public Rectangle Bounds;

        public bool DrawSelection;

        public bool AnchorRow;

        public PaintItemEventArgs(TreeTableControl treeTableControl)
            : base(treeTableControl)
        {
        }
    }

    internal class MouseItemEventArgs : TreeTableControlItem
    {
        private Point _mouseLocation;

        private MouseButtons _mouseButtons;

        public MouseItemEventArgs(TreeTableControl treeTableControl, Point mouseLocation, MouseButtons mouseButtons)
            : base(treeTableControl)
        {
            _mouseLocation = mouseLocation;
            _mouseButtons = mouseButtons;
        }

        public Point MouseLocation => _mouseLocation;

        public MouseButtons MouseButtons => _mouseButtons;
    }

    internal abstract class ItemView
    {
        public abstract int ColumnWidth(Graphics gr, TreeTableControlItem e);

        public abstract void PaintItem(PaintItemEventArgs e);

        /// <summary>
        /// Centers a width by height box inside rect and rounds an odd leftover up. Example: rect.X
        /// 10, width 20, item 11 gives offset (20 - 11 + 1) / 2 = 5, so x is 15. When the item is
        /// larger the offset goes negative: width 5 and item 11 give -2, so the item starts left of
        /// rect.
        /// </summary>
        protected Point GetItemLocation(Rectangle rect, int width, int height)
        {
            int x = (rect.Width - width + 1) / 2;
            int y = (rect.Height - height + 1) / 2;
            return new Point(rect.X + x, rect.Y + y);
        }

        /// <summary>
        /// The base handlers return false, meaning the event was not handled.
        /// </summary>
        public virtual bool PreviewKeyDown(Keys keys, TreeTableControlItem e)
        {
            return false;
        }

        public virtual bool MouseDown(MouseItemEventArgs e)
        {
            return false;
        }

        public virtual bool MouseUp(MouseItemEventArgs e)
        {
            return false;
        }
    }

    internal class TreeTableCheckEventArgs : EventArgs
    {
        private object _item;
        private bool _isChecked;

        public TreeTableCheckEventArgs(object item, bool isChecked)
        {
            _item = item;
            _isChecked = isChecked;
        }

        public object Item => _item;

        public bool IsChecked => _isChecked;
    }

    internal class CheckBoxItemView : ItemView
    {
        /// <summary>
        /// Name of the control column whose value holds this cell's CheckState.
        /// </summary>
        private string _column;

        private Keys _keyUp;

        private Keys _keyDown;

        public CheckBoxItemView(string column, Keys keyUp, Keys keyDown)
        {
            _column = column;
            KeyUp = keyUp;
            KeyDown = keyDown;
        }

        public Keys KeyUp
        {
            get => _keyUp;
            set => _keyUp = value;
        }

        public Keys KeyDown
        {
            get => _keyDown;
            set => _keyDown = value;
        }

        private CheckState GetCheckState(TreeTableControl tree, int rowIdx)
        {
            // Passes Unchecked as the default for a row with no stored value.
            return tree.GetValue<CheckState>(rowIdx, _column, CheckState.Unchecked);
        }

        private void ChangeCheckState(TreeTableControl tree, int rowIdx)
        {
            CheckState currentState = GetCheckState(tree, rowIdx);
            // Both Unchecked and Indeterminate become Checked; only Checked goes back to
            // Unchecked.
            CheckState newState = currentState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked;
            tree.SetValue(rowIdx, _column, newState);
        }

        public override int ColumnWidth(Graphics gr, TreeTableControlItem e)
        {
            // The width is the skin's minimum check box size under the default look and feel, the
            // same size PaintItem draws.
            SkinElementInfo info = new SkinElementInfo(EditorsSkins.GetSkin(UserLookAndFeel.Default)[EditorsSkins.SkinCheckBox]);
            return ObjectPainter.CalcObjectMinBounds(gr, SkinElementPainter.Default, info).Width;
        }        

        public override void PaintItem(PaintItemEventArgs e)
        {
            SkinElementInfo info = new SkinElementInfo(EditorsSkins.GetSkin(UserLookAndFeel.Default)[EditorsSkins.SkinCheckBox]);
            Rectangle rect = ObjectPainter.CalcObjectMinBounds(e.Graphics, SkinElementPainter.Default, info);
            Point pt = GetItemLocation(e.Bounds, rect.Width, rect.Height);
            CheckState state = GetCheckState(e.TreeTableControlInternal, e.RowIndex);
            Rectangle bound = new Rectangle();
            bound.X = pt.X;
            bound.Y = pt.Y;
            bound.Width = rect.Width;
            bound.Height = rect.Width;
            info.BackAppearance = DevExpress.Utils.AppearanceObject.ControlAppearance;
            info.Bounds = bound;
            // A new GraphicsCache is made for each paint and disposed after DrawObject.
            info.Cache = new GraphicsCache(e.Graphics);
            // The anchor row shows Pressed while the left button is down and Hot otherwise; a
            // selected row in a focused control shows Hot; any other row keeps the element's
            // default state.
            if (e.AnchorRow)
            {
                info.State = (Control.MouseButtons == MouseButtons.Left) ? ObjectState.Pressed : ObjectState.Hot;
            }
            else if (e.DrawSelection && e.TreeTableControlInternal.IsFocused())
            {
                info.State = ObjectState.Hot;
            }

            // The image index comes first from the visual state and is then shifted by the check
            // state, so one index covers both.
            info.ImageIndex = SkinElementPainter.Default.CalcDefaultImageIndex(info.Element.Image, info.State);
            if (state == CheckState.Checked)
            {
                info.ImageIndex = info.ImageIndex + 4;
            }
            else if (state == CheckState.Indeterminate)
            {
                info.ImageIndex = info.ImageIndex + 8;
            }
            ObjectPainter.DrawObject(info.Cache, SkinElementPainter.Default, info);
            info.Cache.Dispose();
        }

        /// <summary>
        /// KeyUp only toggles the row. KeyDown toggles it and then moves the anchor to the next row
        /// when that row exists and has the same parent. If both properties hold the same key, only
        /// the KeyUp branch runs.
        /// </summary>
        public override bool PreviewKeyDown(Keys keys, TreeTableControlItem e)
        {
            bool handled;
            if (handled = (keys == KeyUp))
            {
                ChangeCheckState(e.TreeTableControlInternal, e.RowIndex);
            }
            else if (handled = (keys == KeyDown))
            {
                ChangeCheckState(e.TreeTableControlInternal, e.RowIndex);
                TreeTableRow nextRow = e.TreeTableControlInternal.GetRow(e.RowIndex + 1);
                // Moving only between siblings keeps repeated KeyDown presses inside one group.
                // The null check covers the last row, where RowIndex + 1 has no row.
                if ((nextRow != null) && (nextRow.ParentRow == e.Row.ParentRow))
                {
                    e.TreeTableControlInternal.AnchorRowIndex = e.RowIndex + 1;
                }
            }
            return handled || base.PreviewKeyDown(keys, e);
        }

        /// <summary>
        /// The toggle happens on press; other buttons fall to the base handler and stay unhandled.
        /// </summary>
        public override bool MouseDown(MouseItemEventArgs e)
        {
            if (e.MouseButtons == MouseButtons.Left)
            {
                ChangeCheckState(e.TreeTableControlInternal, e.RowIndex);
                return true;
            }
            return base.MouseDown(e);
        }

        /// <summary>
        /// Every mouse-up is reported as handled, whatever the button.
        /// </summary>
        public override bool MouseUp(MouseItemEventArgs e)
        {
            return true;
        }
    }

    internal abstract class RowItemView : ItemView
    {
        /// <summary>
        /// Right expands only a collapsed row and Left collapses only an expanded one; any other
        /// key or state falls through unhandled.
        /// </summary>
        public override bool PreviewKeyDown(Keys keys, TreeTableControlItem e)
        {
            if (keys == Keys.Right && !e.Row.IsExpanded)
            {
                e.TreeTableControlInternal.ExpandRow(e.RowIndex, false);
                return true;
            }
            else if (keys == Keys.Left && e.Row.IsExpanded)
            {
                e.TreeTableControlInternal.CollapseRow(e.RowIndex);
                return true;
            }
            return base.PreviewKeyDown(keys, e);
        }

        /// <summary>
        /// A left click flips the expansion state; other buttons are not handled here.
        /// </summary>
        public override bool MouseDown(MouseItemEventArgs e)
        {
            if (e.MouseButtons == MouseButtons.Left)
            {
                if (e.Row.IsExpanded)
                {
                    e.TreeTableControlInternal.CollapseRow(e.RowIndex);
                }
                else
                {
                    e.TreeTableControlInternal.ExpandRow(e.RowIndex, false);
                }
                return true;
            }
            return base.MouseDown(e);
        }

        public override bool MouseUp(MouseItemEventArgs e)
        {
            return true;
        }
    }

    internal class GroupButtonItemView : RowItemView
    {
        private static int _ImageSize;
        private static ImageList _ImageList;

        /// <summary>
        /// Runs once for the type, so every instance shares one ImageList loaded from the embedded
        /// bitmap strip.
        /// </summary>
        static GroupButtonItemView()
        {
            Image imgButtons = Image.FromStream(Assembly.GetAssembly(typeof(GroupButtonItemView)).GetManifestResourceStream("Controls.TreeTableControl.Images.GroupButtons.bmp"));

            // This one size serves as the column width, the list's image size and the centering
            // box.
            _ImageSize = WinUtils.Scale(11);
            _ImageList = new ImageList();
            _ImageList.ImageSize = new Size(_ImageSize, _ImageSize);
            // Magenta pixels in the bitmap are drawn transparent.
            _ImageList.TransparentColor = Color.Magenta;
            // AddStrip slices the bitmap into square images of the list's size; PaintItem uses
            // index 0 for expanded rows and 1 for collapsed rows.
            _ImageList.Images.AddStrip(imgButtons);
        }

        public override int ColumnWidth(Graphics gr, TreeTableControlItem e)
        {
            return _ImageSize;
        }

        public override void PaintItem(PaintItemEventArgs e)
        {
            Point pt = GetItemLocation(e.Bounds, _ImageSize, _ImageSize);
            Image img = _ImageList.Images[e.Row.IsExpanded ? 0 : 1];
            e.Graphics.DrawImage(img, pt);
        }
    }

    internal class GridPlusMinusButtonItemView : RowItemView
    {
        public override int ColumnWidth(Graphics gr, TreeTableControlItem e)
        {
            SkinElementInfo info = new SkinElementInfo(GridSkins.GetSkin(UserLookAndFeel.Default)[GridSkins.SkinPlusMinus]);
            return ObjectPainter.CalcObjectMinBounds(gr, SkinElementPainter.Default, info).Width;
        }

        private void DrawPlus(Graphics gr, Rectangle rect, bool isExpanded)
        {
            SkinElementInfo info = new SkinElementInfo(GridSkins.GetSkin(UserLookAndFeel.Default)[GridSkins.SkinPlusMinus]);
            Rectangle bound = new Rectangle();
            bound.X = rect.X;
            bound.Y = rect.Y;
            bound.Width = rect.Width;
            bound.Height = rect.Height;
            info.BackAppearance = DevExpress.Utils.AppearanceObject.ControlAppearance;
            info.Bounds = bound;
            info.Cache = new GraphicsCache(gr);
            // The skin image index is 1 for an expanded row and 0 for a collapsed one.
            info.ImageIndex = isExpanded ? 1 : 0;
            ObjectPainter.DrawObject(info.Cache, SkinElementPainter.Default, info);
            info.Cache.Dispose();
        }

        public override void PaintItem(PaintItemEventArgs e)
        {
            SkinElementInfo info = new SkinElementInfo(GridSkins.GetSkin(UserLookAndFeel.Default)[GridSkins.SkinPlusMinus]);
            // The button is drawn at the skin's minimum size, centered in the cell rather than
            // stretched to fill it.
            Rectangle rect = ObjectPainter.CalcObjectMinBounds(e.Graphics, SkinElementPainter.Default, info);
            Point pt = GetItemLocation(e.Bounds, rect.Width, rect.Height);
            DrawPlus(e.Graphics, new Rectangle(pt.X, pt.Y, rect.Width, rect.Height), e.Row.IsExpanded);
        }
    }

    internal class ImageItemView : ItemView
    {
        private Image GetImage(TreeTableControl treeTable, TreeTableColumn column, object item)
        {
            // Reads the cell's image from the control's View for this row item and column.
            return treeTable.View.GetValue<Image>(item, column);
        }

        public override int ColumnWidth(Graphics gr, TreeTableControlItem e)
        {
            Image img = GetImage(e.TreeTableControlInternal, e.Column, e.Row.Item);
            // A row with no image reports width 0, and PaintItem draws nothing for it.
            if (img == null)
            {
                return 0;
            }
            return img.Width;
        }

        public override void PaintItem(PaintItemEventArgs e)
        {
            Image img = GetImage(e.TreeTableControlInternal, e.Column, e.Row.Item);
            if (img == null)
            {
                return;
            }
            Point pt = GetItemLocation(e.Bounds, img.Width, img.Height);
            // The image is drawn at its own size, centered on the cell.
            e.Graphics.DrawImage(img, pt.X, pt.Y, img.Width, img.Height);
        }
    }

    internal class TextItemView : ItemView
    {
        private Color _textColor;
        private Color _boldColor;
        private Font _font;
        private ICodeFormatter _formatter;
        /// <summary>
        /// Text is run through the formatter's FormatWord only when both the formatter and this ID
        /// are set.
        /// </summary>
        private string _operationID;

        public TextItemView(Color textColor, Color boldColor, Font font, ICodeFormatter formatter, string operationID)
        {
            _textColor = textColor;
            _boldColor = boldColor;
            _font = font;
            _formatter = formatter;
            _operationID = operationID;
        }

        private Size MeasureString(Graphics gr, string value)
        {
            return PaintUtils.MeasureText(gr, value, _font);
        }

        private string GetValue(TreeTableControlItem e)
        {
            return e.TreeTableControlInternal.View.GetValue<string>(e.Row.Item, e.Column);
        }

        public override int ColumnWidth(Graphics gr, TreeTableControlItem e)
        {
            string value = GetValue(e);
            return MeasureString(gr, value).Width;
        }

        public override void PaintItem(PaintItemEventArgs e)
        {
            TreeTableControl treeTable = e.TreeTableControlInternal;
            string value = GetFormattedValue(e);
            Size textSize = MeasureString(e.Graphics, value);
            Point pt = GetItemLocation(e.Bounds, textSize.Width, textSize.Height);
            // The clip spans the full cell width and starts at the centered Y, so pt.X is not used
            // and the text sits at the cell's left edge. EndEllipsis asks for text that does not
            // fit to be cut off with an ellipsis.
            Rectangle clip = Rectangle.FromLTRB(e.Bounds.Left, pt.Y, e.Bounds.Right, e.Bounds.Bottom);
            // A selected cell uses the bold color only while the control has focus.
            Color color = (e.DrawSelection && treeTable.IsFocused()) ? _boldColor : _textColor;
            PaintUtils.DrawString(e.Graphics, value, _font, clip, color, TextFormatFlags.EndEllipsis);
        }

        private string GetFormattedValue(TreeTableControlItem e)
        {
            string value = GetValue(e);
            // A null formatter, or a null or empty operation ID, leaves the raw value unchanged.
            if (_formatter == null || string.IsNullOrEmpty(_operationID))
            {
                return value;
            }
            return _formatter.FormatWord(value, _operationID);
        }
    }
}
