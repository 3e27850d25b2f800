namespace Devart.Shell.Controls
{
  /// <summary>How an AutoSizeSimpleButton fits its size to its text.</summary>
  public enum AutoSizeType
  {
    /// <summary>The width follows the text; the height stays.</summary>
    Width,

    /// <summary>The height follows the text wrapped at the button's width; the width stays.</summary>
    Height,

    /// <summary>Both grow to fit the text but never shrink below the size the button has.</summary>
    ExpandOnly
  }
}
