// Stand-in for the DevExpress.Utils enumerations of text layout and three-state options.
namespace DevExpress.Utils
{
  public enum DefaultBoolean
  {
    True,
    False,
    Default
  }

  public enum HorzAlignment
  {
    Default,
    Near,
    Center,
    Far
  }

  public enum VertAlignment
  {
    Default,
    Top,
    Center,
    Bottom
  }

  public enum WordWrap
  {
    Default,
    Wrap,
    NoWrap
  }

  public enum Trimming
  {
    Default,
    None,
    Character,
    Word,
    EllipsisCharacter,
    EllipsisWord,
    EllipsisPath
  }

  public enum HKeyPrefix
  {
    Default,
    None,
    Show,
    Hide
  }

  public enum ToolTipType
  {
    Default,
    Standard,
    SuperTip,
    Flyout
  }

  public enum ToolTipLocation
  {
    Default,
    BottomLeft,
    BottomCenter,
    BottomRight,
    TopLeft,
    TopCenter,
    TopRight,
    LeftTop,
    LeftCenter,
    LeftBottom,
    RightTop,
    RightCenter,
    RightBottom,
    /// <summary>At the point given to ShowHint.</summary>
    Fixed
  }

  public enum ToolTipIconType
  {
    None,
    Application,
    Asterisk,
    Error,
    Exclamation,
    Hand,
    Information,
    Question,
    Warning,
    WindLogo
  }

  public enum EditorShowMode
  {
    Default,
    MouseDown,
    MouseUp,
    Click,
    MouseDownFocused
  }

  public enum Locations
  {
    Default,
    Left,
    Top,
    Right,
    Bottom
  }
}
