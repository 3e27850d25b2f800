namespace Devart.SytaTor.ZalbeLia
{
    public enum CellRegion
    {
        Border,
        Content,
        Main,
        Outer
    }
}
