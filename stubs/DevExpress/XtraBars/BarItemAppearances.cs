// Stand-in for DevExpress.XtraBars.BarItemAppearances: the looks of a bar item in its states (normal, hovered, pressed,
// disabled).
using System.Drawing;
using DevExpress.Utils;

namespace DevExpress.XtraBars
{
  public class BarItemAppearances
  {
    public AppearanceObject Normal { get; } = new AppearanceObject();

    public AppearanceObject Hovered { get; } = new AppearanceObject();

    public AppearanceObject Pressed { get; } = new AppearanceObject();

    public AppearanceObject Disabled { get; } = new AppearanceObject();

    /// <summary>Gives the item's text the font in every state.</summary>
    public void SetFont(Font font)
    {
      Normal.Font = font;
      Hovered.Font = font;
      Pressed.Font = font;
      Disabled.Font = font;
    }
  }
}
