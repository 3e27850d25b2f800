/*
 * Bundles the colors, owner control, source and target bitmaps, offsets and line height that a
 * comparison renderer reads, as plain properties with no checks. It owns only the two bitmaps:
 * Dispose hands off to ReleaseImages, which disposes each non-null bitmap and clears its property,
 * leaving the owner control and colors alone.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace aw;

internal class ComparerRenderInfo : IDisposable
{
    private Color backColor;

    private Color foreColor;

    private Color lineColor;

    private Control owner;

    private Bitmap sourceImage;

    private Bitmap targetImage;

    private int horizontalOffset;

    private int verticalOffset;

    private int lineHeight;

    public Color BackColor
    {
        get { return backColor; }
        set { backColor = value; }
    }

    public Color ForeColor
    {
        get { return foreColor; }
        set { foreColor = value; }
    }

    public Color LineColor
    {
        get { return lineColor; }
        set { lineColor = value; }
    }

    public Control Owner
    {
        get { return owner; }
        set { owner = value; }
    }

    public Bitmap SourceImage
    {
        get { return sourceImage; }
        set { sourceImage = value; }
    }

    public Bitmap TargetImage
    {
        get { return targetImage; }
        set { targetImage = value; }
    }

    public int HorizontalOffset
    {
        get { return horizontalOffset; }
        set { horizontalOffset = value; }
    }

    public int VerticalOffset
    {
        get { return verticalOffset; }
        set { verticalOffset = value; }
    }

    public int LineHeight
    {
        get { return lineHeight; }
        set { lineHeight = value; }
    }

    public void Dispose()
    {
        ReleaseImages();
    }

    public void ReleaseImages()
    {
        // Clearing each property after disposing it means a later call, such as Dispose after
        // ReleaseImages, skips that bitmap. The setters do not dispose a bitmap they replace, so
        // release old images before assigning new ones.
        if (SourceImage is not null)
        {
            SourceImage.Dispose();
            SourceImage = null;
        }

        if (TargetImage is not null)
        {
            TargetImage.Dispose();
            TargetImage = null;
        }
    }
}
