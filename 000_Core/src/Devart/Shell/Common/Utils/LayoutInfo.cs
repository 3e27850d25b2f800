using System;

namespace Devart.Shell.Common.Utils
{
  /// <summary>
  /// What of a window's layout is kept and how a dialog lays itself out. The first flags choose
  /// the values that RegUtils.LoadRegistryWindowInfo/SaveRegistryWindowInfo read and write
  /// (position, width, height, window state); the others are the layout styles that the shell's
  /// dialogs set for themselves.
  /// </summary>
  [Flags]
  public enum LayoutInfo
  {
    None = 0,
    Location = 0x1,
    Position = Location,
    Width = 0x2,
    Height = 0x4,
    Size = Width | Height,
    State = 0x8,
    PositionAndSize = Location | Size,
    SizeLocationState = Location | Size | State,
    WindowPosition = SizeLocationState,
    MainWindowState = SizeLocationState,
    AllWindow = SizeLocationState,
    All = SizeLocationState,
    WidthMask = Width,
    HeightMask = Height,
    /// <summary>The start position (location) of the window is kept.</summary>
    StartPosition = Location,
    /// <summary>The position of the window is kept (second name of Location).</summary>
    SavePosition = Location,
    /// <summary>The size of the window is kept (second name of Size).</summary>
    SaveSize = Size,
    /// <summary>The location of the window relative to its owner is kept (second name of Location, of an older version).</summary>
    [Obsolete]
    LocationInParent = Location,

    /// <summary>The dialog paints its own client area.</summary>
    CustomPaint = 0x100,
    /// <summary>The dialog paints its own frame.</summary>
    NCPaint = 0x200,
    /// <summary>The common dialog layout: the buttons in a row at the bottom right.</summary>
    Common = 0x400,
    /// <summary>A line is drawn above the buttons at the bottom.</summary>
    BottomLine = 0x800,
    AnchorToTop = 0x1000,
    AnchorToBottom = 0x2000,
    AnchorToRight = 0x4000,
    /// <summary>The dialog's text is shown on several lines.</summary>
    Multiline = 0x8000,
    /// <summary>The dialog is made wider than its default to fit its text.</summary>
    Wider = 0x10000,
    /// <summary>The dialog is made wide enough for its caption.</summary>
    WiderWithCaption = 0x20000,
    /// <summary>The dialog's minimum size is scaled with the dialog when it is scaled to its font/DPI.</summary>
    ScalableMinSize = 0x40000,
    /// <summary>The dialog's controls take the width the dialog is given.</summary>
    ControlAcceptsWidth = 0x80000,
    /// <summary>The dialog takes the shell's visual style.</summary>
    StyleableForm = 0x100000,
    /// <summary>The dialog's controls keep the layout they were designed with.</summary>
    DesignableControls = 0x200000,
    /// <summary>The dialog's layout is left to its dialog controller.</summary>
    DialogController = 0x400000,
    /// <summary>The dialog is centred on the screen.</summary>
    CenterScreen = 0x800000,
    /// <summary>The dialog keeps its minimum size (scaled with the dialog, as ScalableMinSize).</summary>
    MinimumSize = ScalableMinSize,
    /// <summary>The dialog's minimum size bounds it (second name of ScalableMinSize).</summary>
    IsMinSizeConstraint = ScalableMinSize,
    /// <summary>The dialog's maximum size bounds it.</summary>
    IsMaxSizeConstraint = 0x1000000,
    /// <summary>The dialog's size is a constraint its controls are laid out in.</summary>
    IsSizeConstraint = 0x2000000,
    /// <summary>The user may resize the dialog.</summary>
    Resize = 0x4000000,
    /// <summary>The user may maximize the dialog.</summary>
    Maximize = 0x8000000,
    /// <summary>The user may resize the dialog (second name of Resize).</summary>
    AllowSizing = Resize,
    /// <summary>The size the user gives the dialog is kept (third name of Size).</summary>
    AllowChangeSize = Size,
    ResizeEnabled = Resize,
    MaximizeEnabled = Maximize,
    MaximizeBox = Maximize,
    /// <summary>The form keeps its taskbar button (a dialog that may stand beside the main window); nothing reads it.</summary>
    TaskbarButtonVisible = 0x10000000
  }
}
