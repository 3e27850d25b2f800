/*
 * Holds the placement of a layout window: the window, an anchor rectangle, a position type, a
 * location, an enabled flag and a freeze mode. The constructor puts the location at the anchor's
 * top-left corner. SetLeft and SetTop each change one coordinate and keep the other.
 */
using System.Drawing;
using Devart.SytaTor.ZalbeLia;

namespace gp;

internal class LayoutWindowPlacement
{
	public ILayoutWindow GetWindow()
	{
		return window;
	}

	public PositionType GetPosition()
	{
		return position;
	}

	public Rectangle GetAnchor()
	{
		return anchor;
	}

	public Point GetLocation()
	{
		return location;
	}

	public bool IsEnabled()
	{
		return enabled;
	}

	public FreezeMode GetFreezeMode()
	{
		return freezeMode;
	}

	public LayoutWindowPlacement(ILayoutWindow window, Rectangle anchor, PositionType position)
	{
		SetWindow(window);
		SetAnchor(anchor);
		SetPosition(position);
		MoveTo(anchor.Location);
	}

	public void SetWindow(ILayoutWindow value)
	{
		window = value;
	}

	public void SetPosition(PositionType value)
	{
		position = value;
	}

	public void SetAnchor(Rectangle value)
	{
		anchor = value;
	}

	/// <summary>
	/// Private, so every location change goes through MoveTo.
	/// </summary>
	private void SetLocation(Point value)
	{
		location = value;
	}

	public void MoveTo(Point value)
	{
		SetLocation(value);
	}

	public void SetLeft(int left)
	{
		MoveTo(new Point(left, GetLocation().Y));
	}

	public void SetTop(int top)
	{
		MoveTo(new Point(GetLocation().X, top));
	}

	public void SetEnabled(bool value)
	{
		enabled = value;
	}

	public void SetFreezeMode(FreezeMode value)
	{
		freezeMode = value;
	}

	private ILayoutWindow window;

	private PositionType position;

	private Rectangle anchor;

	private Point location;

	/// <summary>
	/// New placements start enabled. freezeMode starts at its enum's default value.
	/// </summary>
	private bool enabled = true;

	private FreezeMode freezeMode;
}
