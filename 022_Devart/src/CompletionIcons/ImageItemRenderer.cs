/*
 * Column renderer that shows one image per cell by asking the completion view for the image of the
 * row's item in that column. Measuring and drawing use the same lookup, so a cell without an image
 * measures zero wide and is left blank.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;

namespace CompletionIcons
{
    internal class ImageItemRenderer : ColumnRendererBase
    {
        #region Private Methods

        /// <summary>
        /// Forwards to the view and caches nothing, so each measure or draw asks again.
        /// </summary>
        private Image GetImage(CompletionContext context, TreeTableColumn column, object item)
        {
            return context.View.GetImage(item, column);
        }

        #endregion

        #region Public Methods

        public override int MeasureItemWidth(Graphics gr, CellRenderContext itemInfo)
        {
            Image image = GetImage(itemInfo.GetContext(), itemInfo.Column, itemInfo.Row.Item);
            if (image == null)
                return 0;

            return image.Width;
        }

        public override void DrawItemImage(DrawContext paintInfo)
        {
            Image image = GetImage(paintInfo.GetContext(), paintInfo.Column, paintInfo.Row.Item);
            if (image == null)
                return;

            // The image is drawn at its own width and height at the point CalcPosition returns for
            // the cell bounds, so it is never scaled.
            Point point = CalcPosition(paintInfo.Bounds, image.Width, image.Height);
            paintInfo.Graphics.DrawImage(image, point.X, point.Y, image.Width, image.Height);
        }

        #endregion

    }
}
