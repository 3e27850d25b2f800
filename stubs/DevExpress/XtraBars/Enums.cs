// Stand-in for the DevExpress XtraBars enumerations and small value types: the values the studio sets on bars and items.
using System;

namespace DevExpress.XtraBars
{
  public enum BarDockStyle
  {
    None,
    Left,
    Top,
    Right,
    Bottom,
    Standalone
  }

  [Flags]
  public enum BarCanDockStyle
  {
    None = 0,
    Floating = 1,
    Left = 2,
    Top = 4,
    Right = 8,
    Bottom = 16,
    Standalone = 32,
    All = 63
  }

  public enum BarItemVisibility
  {
    Always,
    Never,
    OnlyInCustomizing,
    OnlyInRuntime
  }

  public enum BarItemPaintStyle
  {
    Standard,
    Caption,
    CaptionInMenu,
    CaptionGlyph
  }

  public enum BarButtonStyle
  {
    Default,
    DropDown,
    Check,
    CheckDropDown
  }

  public enum AnimationType
  {
    Default,
    System,
    None,
    Random,
    Unfold,
    Slide,
    Fade,
    SlideVerticalNegative
  }

  public enum BarItemLinkAlignment
  {
    Default,
    Left,
    Right
  }

  /// <summary>The sides of a bar whose room is taken from its links (see ViewInfo.CustomBarControlViewInfo.CalcIndent).</summary>
  public enum BarIndent
  {
    Left,
    Right,
    Top,
    Bottom,
    BeforeLinks,
    AfterLinks
  }

  public enum BarItemBorderStyle
  {
    Default,
    None,
    Single,
    Lowered,
    Raised
  }

  public enum BarItemCaptionAlignment
  {
    Left,
    Right,
    Top,
    Bottom
  }
}
