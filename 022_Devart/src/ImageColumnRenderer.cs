/*
 * Cell painter that draws the image the view supplies for a cell's value at its natural size. The
 * measured width is the image width, or 0 when there is no image, so an imageless cell takes no
 * space. The drawing position comes from GetImagePosition.
 */
using System.Drawing;
using Devart.SytaTor.ZalbeLia;
using gp;

class ImageColumnRenderer : CellPainter
{
    private Image GetImage (CellContext context, TreeTableColumn column, object columnValue)
    {
        return context.View.GetValueImage (columnValue, column);
    }

    public override int GetWidth (Graphics graphics, CellMeasureArgs args)
    {
        Image image = GetImage (args.GetContext (), args.Column, args.ColumnValue.Item);
        if (image == null)
            return 0;
        return image.Width;
    }

    public override void Paint (CellPaintArgs args)
    {
        Image image = GetImage (args.GetContext (), args.Column, args.ColumnValue.Item);
        if (image == null)
            return;
        Point pos = GetImagePosition (args.Bounds, image.Width, image.Height);
        args.Graphics.DrawImage (image, pos.X, pos.Y, image.Width, image.Height);
    }
}
