namespace Devart.Shell.Controls
{
  /// <summary>A control that scales its fonts and layout to the font of the window it is put in.</summary>
  public interface IScalableControl
  {
    /// <summary>Scales the control once, after it is placed in its window.</summary>
    void PerformFontScaling();
  }
}
