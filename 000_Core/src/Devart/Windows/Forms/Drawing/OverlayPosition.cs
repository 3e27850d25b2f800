namespace Devart.Windows.Forms.Drawing
{
  /// <summary>The corner of an image where an overlay image is drawn.</summary>
  public enum OverlayPosition
  {
    BottomRight
  }
}
