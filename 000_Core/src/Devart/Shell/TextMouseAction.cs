namespace Devart.Shell
{
  /// <summary>What the mouse did in a text editor.</summary>
  public enum TextMouseAction
  {
    MouseMove,
    MouseDown,
    MouseUp,
    DoubleClick,
    /// <summary>The left button went down in the text (the caret moves there).</summary>
    LeftButtonPressed,
    /// <summary>Text was selected with the mouse.</summary>
    Select
  }
}
