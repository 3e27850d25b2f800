/*
 * Holds the layout state of one layout window: its bounds, position type, current location,
 * auto-position flag and freeze mode. The location starts at the bounds' origin but then moves on
 * its own, because MoveTo, SetX and SetY never touch bounds.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using System.Drawing;
using System.Runtime.CompilerServices;

#nullable enable
namespace Devart.SytaTor.ZalbeLia.Internal
{
  internal class WindowLayoutInfo
  {
    private ILayoutWindow window;
    private PositionType positionType;
    private Rectangle bounds;
    private Point location;
    /// <summary>
    /// Auto-positioning is on until it is turned off explicitly.
    /// </summary>
    private bool autoPosition = true;
    private FreezeMode freezeMode;

    public WindowLayoutInfo(ILayoutWindow window, Rectangle bounds, PositionType positionType)
    {
      this.SetWindow(window);
      this.SetBounds(bounds);
      this.SetPositionType(positionType);
      this.MoveTo(bounds.Location);
    }

    [SpecialName]
    public ILayoutWindow GetWindow() => this.window;

    [SpecialName]
    public void SetWindow(ILayoutWindow value) => this.window = value;

    [SpecialName]
    public PositionType GetPositionType() => this.positionType;

    [SpecialName]
    public void SetPositionType(PositionType value) => this.positionType = value;

    [SpecialName]
    public Rectangle GetBounds() => this.bounds;

    [SpecialName]
    public void SetBounds(Rectangle value) => this.bounds = value;

    [SpecialName]
    public Point GetLocation() => this.location;

    /// <summary>
    /// Private, so the location changes only through MoveTo, SetX or SetY.
    /// </summary>
    [SpecialName]
    private void SetLocation(Point value) => this.location = value;

    [SpecialName]
    public bool GetAutoPosition() => this.autoPosition;

    [SpecialName]
    public void SetAutoPosition(bool value) => this.autoPosition = value;

    [SpecialName]
    public FreezeMode GetFreezeMode() => this.freezeMode;

    [SpecialName]
    public void SetFreezeMode(FreezeMode value) => this.freezeMode = value;

    public void MoveTo(Point point) => this.SetLocation(point);

    /// <summary>
    /// Keeps the current Y. Example: a location of (10,20) becomes (50,20) after SetX(50).
    /// </summary>
    public void SetX(int x) => this.MoveTo(new Point(x, this.GetLocation().Y));

    public void SetY(int y) => this.MoveTo(new Point(this.GetLocation().X, y));
  }
}
