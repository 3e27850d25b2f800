namespace Devart.SytaTor.ZalbeLia.Layout
{
    public enum WidthUnit
    {
        Percent,
        Pixel,
        Pixels
    }
}
