namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight;

/// <summary>
///   Represents the predefined constants that define
///   the positioning of an cursor after a highlight keyword (such as INSERT, UPDATE, SELECT) are pasted in SQL Editor.
/// </summary>
public enum HighlightPositionType
{
    /// <summary>
    ///   The cursor is positioned on the whole span of the highlight keyword.
    /// </summary>
    OnWholeSpan = 0,

    /// <summary>
    ///   The cursor is placed before the highlight keyword.
    /// </summary>
    OnFrontEdge = 1,

    /// <summary>
    ///   The cursor is placed after the highlight keyword.
    /// </summary>
    OnBackEdge = 2
}
