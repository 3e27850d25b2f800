namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight;

/// <summary>
///   Represents the predefined constants that define
///   the position of an cursor after a navigation keyword (such as END, EXCEPTION, etc.) are pasted in SQL Editor.
/// </summary>
public enum NavigationPositionType
{
    /// <summary>
    ///   The cursor is placed before the keyword.
    /// </summary>
    OnFrontEdge = 0,

    /// <summary>
    ///   The cursor is placed after the keyword.
    /// </summary>
    OnBackEdge = 1
}
