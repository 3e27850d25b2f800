using Devart.Windows.Forms;

namespace Devart.SytaTor
{
  /// <summary>The studio's table layout panels are filled through a layout builder.</summary>
  public static class DTableLayoutPanelExtensions
  {
    /// <summary>Starts filling the panel (its layout is held until the builder's EndLayout).</summary>
    public static TableLayoutBuilder BeginLayout(this DTableLayoutPanel panel)
    {
      return new TableLayoutBuilder(panel);
    }
  }
}
