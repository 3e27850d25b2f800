// Stand-in for the DevExpress.XtraEditors.Controls enumerations of editor looks and behaviour.
namespace DevExpress.XtraEditors.Controls
{
  public enum BorderStyles
  {
    NoBorder,
    Simple,
    Flat,
    HotFlat,
    UltraFlat,
    Style3D,
    Office2003,
    Default
  }

  public enum ButtonPredefines
  {
    Glyph,
    Close,
    Right,
    Left,
    Up,
    Down,
    Ellipsis,
    Combo,
    Minus,
    Plus,
    OK,
    Delete,
    Undo,
    Redo,
    Search,
    Clear,
    DropDown,
    SpinUp,
    SpinDown,
    SpinRight,
    SpinLeft
  }

  public enum TextEditStyles
  {
    Standard,
    DisableTextEditor,
    HideTextEditor
  }

  public enum CheckStyles
  {
    Standard,
    Radio,
    UserDefined,
    /// <summary>A radio box that the user can't clear once it is checked.</summary>
    RadioChecked
  }

  /// <summary>Where an editor stands: on a form, in a cell, or beside a cell (outside it).</summary>
  public enum InplaceType
  {
    Standalone,
    Outside
  }

  public enum EditValueChangedFiringMode
  {
    Default,
    Buffered
  }

  public enum ResizeMode
  {
    Default,
    FrameResize,
    LiveResize
  }

  public enum ShowDropDown
  {
    Never,
    SingleClick,
    DoubleClick
  }

  public enum PictureSizeMode
  {
    Clip,
    Stretch,
    Zoom,
    StretchHorizontal,
    StretchVertical,
    Squeeze
  }

  public enum PopupCloseMode
  {
    Normal,
    Cancel,
    Immediate,
    ButtonClick,
    CloseUpKey
  }

  public enum BorderSide
  {
    None = 0,
    Left = 1,
    Top = 2,
    Right = 4,
    Bottom = 8,
    All = 15
  }

  public enum ProgressViewStyle
  {
    Solid,
    Broken
  }
}
