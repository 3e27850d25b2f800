namespace Devart.SytaTor.CodeDom
{
    /// <summary>Which sides of the formatted text the formatter trims of blank space.</summary>
    public enum FormatTrimMode
    {
        None,
        Left,
        Right,
        LeftRight
    }
}
