/*
 * Supplies the column kinds a tree table uses to size, paint and react to input in its cells: a
 * checkbox bound to a named cell, two expand/collapse variants, an image column and a text column.
 * Each class overrides TreeColumnBase hooks. CalcWidth reports the cell content width, and
 * DrawItem paints it at the point the base's CalcObjectLocation returns within the cell bounds.
 * RowKeyDown and OnRowMouseDown return true when they consume the event and otherwise defer to the
 * base. The checkbox and expand columns change the view directly through SetCell, ExpandRow,
 * CollapseRow and FocusedRowIndex, and the skin-based columns build a fresh SkinElementInfo from
 * UserLookAndFeel.Default on every call.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.LookAndFeel;
using DevExpress.Utils.Drawing;
using System.Reflection;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.ZalbeLia.Controls
{
    /// <summary>Column paints checkbox.</summary>
    internal class CheckColumn : TreeColumnBase
    {
        /// <summary>
        /// Key of the cell that holds this row's CheckState; every read and write of the check
        /// value goes through it.
        /// </summary>
        private string _columnName;
        private Keys _checkStateKey;
        private Keys _nextCheckStateKey;

        /// <summary>We need column name to get checked item for row.</summary>
        public CheckColumn(string columnName, Keys checkStateKey, Keys nextCheckStateKey)
        {
            _columnName = columnName;
            CheckStateKey = checkStateKey;
            NextCheckStateKey = nextCheckStateKey;
        }

        public Keys CheckStateKey
        {
            get { return _checkStateKey; }
            set { _checkStateKey = value; }
        }

        public Keys NextCheckStateKey
        {
            get { return _nextCheckStateKey; }
            set { _nextCheckStateKey = value; }
        }

        private CheckState GetCheckState(TreeTableView view, int rowIndex)
        {
            // A row with no value under this name reads as Unchecked because of the default passed
            // here.
            return view.GetCell<CheckState>(rowIndex, _columnName, CheckState.Unchecked);
        }

        /// <summary>Assigns new checkbox state to underlying TreeItem.</summary>
        private void ToggleCheckState(TreeTableView view, int rowIndex)
        {
            CheckState cs = this.GetCheckState(view, rowIndex);
            // Indeterminate moves to Checked, so toggling only alternates between Checked and
            // Unchecked and never produces Indeterminate.
            CheckState newCheckState = cs == CheckState.Unchecked || cs == CheckState.Indeterminate ? CheckState.Checked : CheckState.Unchecked;
            view.SetCell(rowIndex, _columnName, newCheckState);
        }

        public override int CalcWidth(Graphics g, TreeViewRow row)
        {
            // The width comes from the skin checkbox element's minimum bounds and does not depend
            // on the row.
            SkinElementInfo checkEi = new SkinElementInfo(EditorsSkins.GetSkin(UserLookAndFeel.Default)[EditorsSkins.SkinCheckBox]);
            return ObjectPainter.CalcObjectMinBounds(g, SkinElementPainter.Default, checkEi).Width;
        }

        public override void DrawItem(TreePaintEventArgs args)
        {
            SkinElementInfo checkEi = new SkinElementInfo(EditorsSkins.GetSkin(UserLookAndFeel.Default)[EditorsSkins.SkinCheckBox]);

            // Minimum bounds of the skin element, used to place the box within args.Bounds.
            Rectangle bounds = ObjectPainter.CalcObjectMinBounds(args.Graphics, SkinElementPainter.Default, checkEi);
            Point objLocation = CalcObjectLocation(args.Bounds, bounds.Width, bounds.Height);

            CheckState cs = GetCheckState(args.View, args.RowIndex);

            Rectangle rc = new Rectangle();
            rc.X = objLocation.X;
            rc.Y = objLocation.Y;
            rc.Width = bounds.Width;
            rc.Height = bounds.Width;
            checkEi.BackAppearance = DevExpress.Utils.AppearanceObject.ControlAppearance;
            checkEi.Bounds = rc;
            // A GraphicsCache is created for each paint and disposed after DrawObject below.
            checkEi.Cache = new GraphicsCache(args.Graphics);

            // A hovered cell shows Pressed while the left button is held and Hot otherwise; a
            // focused row shows Hot only when the view itself has focus; in other cases State
            // keeps the value SkinElementInfo starts with.
            if (args.IsHot)
                checkEi.State = Control.MouseButtons == MouseButtons.Left ? ObjectState.Pressed : ObjectState.Hot;
            else if (args.IsFocused && args.View.HasFocus)
            {
                checkEi.State = ObjectState.Hot;
            }
            // The default index depends on the visual state, and the check state adds an offset to
            // it: for example, a default index of 1 becomes 5 when Checked and 9 when
            // Indeterminate.
            checkEi.ImageIndex = SkinElementPainter.Default.CalcDefaultImageIndex(checkEi.Element.Image, checkEi.State);
            if (cs == CheckState.Checked)
            {
                checkEi.ImageIndex += 4;
            }
            else if (cs == CheckState.Indeterminate)
            {
                checkEi.ImageIndex += 8;
            }
            ObjectPainter.DrawObject(checkEi.Cache, SkinElementPainter.Default, checkEi);
            checkEi.Cache.Dispose();
        }

        public override bool RowKeyDown(Keys key, TreeViewRow row)
        {
            // CheckStateKey is tested first, so if both properties hold the same key, the row only
            // toggles and focus stays where it is.
            if (key == CheckStateKey)
            {
                ToggleCheckState(row.View, row.RowIndex);
                return true;
            }
            else if (key == NextCheckStateKey)
            {
                ToggleCheckState(row.View, row.RowIndex);
                // After the toggle, focus moves down only when the next row exists and shares this
                // row's ParentRow, so repeated presses stop at the end of a sibling group; the key
                // counts as handled either way.
                Devart.SytaTor.ZalbeLia.TreeTableRow nextRow = row.View.GetRow(row.RowIndex + 1);
                if (nextRow != null && ReferenceEquals(nextRow.ParentRow, row.TableRow.ParentRow))
                {
                    row.View.FocusedRowIndex = row.RowIndex + 1;
                }
                return true;
            }

            return base.RowKeyDown(key, row);
        }

        public override bool OnRowMouseDown(TreeMouseEventArgs e)
        {
            // Any left click in this cell toggles the row; other buttons go to the base handler.
            if (e.Button == MouseButtons.Left)
            {
                ToggleCheckState(e.View, e.RowIndex);
                return true;
            }

            return base.OnRowMouseDown(e);
        }

        public override bool CanHighlightCell(TreeMouseEventArgs e)
        {
            return true;
        }
    }

    /// <summary>
    /// Holds the keyboard and mouse expand/collapse behaviour; subclasses only supply width and
    /// painting.
    /// </summary>
    internal abstract class ExpandColumn : TreeColumnBase
    {
        public override bool RowKeyDown(Keys key, TreeViewRow row)
        {
            // Right acts only on a collapsed row and Left only on an expanded one; Right on an
            // expanded row or Left on a collapsed row falls through to the base handler.
            if (key == Keys.Right && !row.TableRow.IsExpanded)
            {
                row.View.ExpandRow(row.RowIndex, false);
                return true;
            }
            else if (key == Keys.Left && row.TableRow.IsExpanded)
            {
                row.View.CollapseRow(row.RowIndex);
                return true;
            }

            return base.RowKeyDown(key, row);
        }

        public override bool OnRowMouseDown(TreeMouseEventArgs e)
        {
            // A left click flips the current expansion state and is always consumed.
            if (e.Button == MouseButtons.Left)
            {
                if (e.TableRow.IsExpanded)
                {
                    e.View.CollapseRow(e.RowIndex);
                }
                else
                {
                    e.View.ExpandRow(e.RowIndex, false);
                }

                return true;
            }

            return base.OnRowMouseDown(e);
        }

        public override bool CanHighlightCell(TreeMouseEventArgs e)
        {
            return true;
        }
    }

    internal class ExpandColumnNew : ExpandColumn
    {
        /// <summary>
        /// Static and shared by every instance; the static constructor fills it once.
        /// </summary>
        static int _imageSize;
        static ImageList _imageList;

        static ExpandColumnNew()
        {
            // The bitmap is read from an embedded resource by that exact name, so any failure here
            // happens inside the type initializer and makes the type unusable.
            Image img = Image.FromStream(Assembly.GetAssembly(typeof(ExpandColumnNew)).GetManifestResourceStream("Controls.TreeTableControl.Images.GroupButtons.bmp"));

            // One side of the square image, used both for the ImageList size and as the column
            // width.
            _imageSize = WinUtils.Scale(11);

            _imageList = new ImageList();
            _imageList.ImageSize = new Size(_imageSize, _imageSize);
            // Magenta pixels in the strip are drawn as transparent.
            _imageList.TransparentColor = Color.Magenta;
            // AddStrip cuts the bitmap into consecutive images of ImageSize; DrawItem uses index 0
            // for expanded rows and 1 for collapsed rows.
            _imageList.Images.AddStrip(img);
        }

        public override int CalcWidth(Graphics g, TreeViewRow row)
        {
            return _imageSize;
        }

        public override void DrawItem(TreePaintEventArgs args)
        {
            Point objLocation = this.CalcObjectLocation(args.Bounds, _imageSize, _imageSize);
            // An expanded row draws image 0 and a collapsed row draws image 1.
            Image img = _imageList.Images[args.TableRow.IsExpanded ? 0 : 1];
            args.Graphics.DrawImage(img, objLocation);
        }
    }

    internal class ExpandColumnOld : ExpandColumn
    {
        public override int CalcWidth(Graphics g, TreeViewRow row)
        {
            // The width is the minimum width of the grid skin's plus/minus element.
            SkinElementInfo colExpandEI = new SkinElementInfo(GridSkins.GetSkin(UserLookAndFeel.Default)[GridSkins.SkinPlusMinus]);
            return ObjectPainter.CalcObjectMinBounds(g, SkinElementPainter.Default, colExpandEI).Width;
        }

        private void DrawObject(Graphics g, Rectangle bounds, bool isExpanded)
        {
            SkinElementInfo colExpandEI = new SkinElementInfo(GridSkins.GetSkin(UserLookAndFeel.Default)[GridSkins.SkinPlusMinus]);
            Rectangle rc = new Rectangle();
            rc.X = bounds.X;
            rc.Y = bounds.Y;
            rc.Width = bounds.Width;
            rc.Height = bounds.Height;
            colExpandEI.BackAppearance = DevExpress.Utils.AppearanceObject.ControlAppearance;
            colExpandEI.Bounds = rc;
            colExpandEI.Cache = new GraphicsCache(g);
            // In the skin element, index 1 is drawn for expanded and 0 for collapsed, which is the
            // reverse of the strip order in ExpandColumnNew.
            colExpandEI.ImageIndex = isExpanded ? 1 : 0;
            ObjectPainter.DrawObject(colExpandEI.Cache, SkinElementPainter.Default, colExpandEI);
            // The cache is created per call and released once the element is drawn.
            colExpandEI.Cache.Dispose();
        }

        public override void DrawItem(TreePaintEventArgs args)
        {
            SkinElementInfo colExpandEI = new SkinElementInfo(GridSkins.GetSkin(UserLookAndFeel.Default)[GridSkins.SkinPlusMinus]);
            Rectangle bounds = ObjectPainter.CalcObjectMinBounds(args.Graphics, SkinElementPainter.Default, colExpandEI);
            Point objLocation = CalcObjectLocation(args.Bounds, bounds.Width, bounds.Height);
            // The element is drawn at its minimum size, positioned within the cell by
            // CalcObjectLocation.
            DrawObject(args.Graphics, new Rectangle(objLocation.X, objLocation.Y, bounds.Width, bounds.Height), args.TableRow.IsExpanded);
        }
    }

    internal class MemberColumn : TreeColumnBase
    {
        private System.Drawing.Image GetImage(TreeTableView treeView, TreeTableColumn column, object item)
        {
            // The cell value for this item and column is read as an Image, and it may be null.
            return treeView.View.GetValue<System.Drawing.Image>(item, column);
        }

        public override int CalcWidth(Graphics g, TreeViewRow row)
        {
            System.Drawing.Image image = GetImage(row.View, row.Column, row.TableRow.Item);
            // With no image the column takes no width, and DrawItem draws nothing for that row.
            if (image == null)
            {
                return 0;
            }
            else
            {
                return image.Width;
            }
        }

        public override void DrawItem(TreePaintEventArgs e)
        {
            System.Drawing.Image image = GetImage(e.View, e.Column, e.TableRow.Item);
            if (image == null)
            {
                return;
            }

            Point objLocation = this.CalcObjectLocation(e.Bounds, image.Width, image.Height);
            // The image is drawn at its own pixel size with no scaling to the cell.
            e.Graphics.DrawImage(image, objLocation.X, objLocation.Y, image.Width, image.Height);
        }
    }

    internal class FirstColumn : TreeColumnBase
    {
        /// <summary>
        /// The focused color is used when the row is focused and the view has focus; the normal
        /// color is used otherwise.
        /// </summary>
        Color _normalColor;
        Color _focusedColor;
        Font _font;
        /// <summary>
        /// The formatter is optional; with a null formatter or empty language, text is drawn as
        /// stored.
        /// </summary>
        ICodeFormatter _formatter;
        string _language;

        public FirstColumn(Color normalColor, Color focusedColor, Font font, ICodeFormatter formatter, string language)
        {
            _normalColor = normalColor;
            _focusedColor = focusedColor;
            _font = font;
            _formatter = formatter;
            _language = language;
        }

        private Size MeasureText(Graphics g, string text)
        {
            return PaintUtils.MeasureText(g, text, _font);
        }

        private string GetText(TreeViewRow row)
        {
            return row.View.View.GetValue<string>(row.TableRow.Item, row.Column);
        }

        public override int CalcWidth(Graphics g, TreeViewRow row)
        {
            // The width is measured on the unformatted value, while DrawItem measures the
            // formatter's output.
            string cellText = GetText(row);
            return MeasureText(g, cellText).Width;
        }

        public override void DrawItem(TreePaintEventArgs args)
        {
            TreeTableView treeView = args.View;
            string cellText = GetFormattedText(args);
            Size textSize = MeasureText(args.Graphics, cellText);
            Point objLocation = this.CalcObjectLocation(args.Bounds, textSize.Width, textSize.Height);
            // Only the vertical offset comes from CalcObjectLocation; the text rectangle spans the
            // full cell width from its left edge, and EndEllipsis trims text that does not fit.
            Rectangle textRc = Rectangle.FromLTRB(args.Bounds.Left, objLocation.Y, args.Bounds.Right, args.Bounds.Bottom);

            Color color = args.IsFocused && treeView.HasFocus ?
                _focusedColor : _normalColor;

            PaintUtils.DrawString(args.Graphics, cellText, _font, textRc, color, TextFormatFlags.EndEllipsis);
        }

        private string GetFormattedText(TreeViewRow row)
        {
            string text = GetText(row);

            // Formatting runs only when both a formatter and a non-empty language are present.
            if (_formatter == null || string.IsNullOrEmpty(_language))
                return text;
            else
                return _formatter.FormatWord(text, _language);
        }
    }
}
