/*
 * Says whether a position is relative to text or screen.
 */
namespace Devart.SytaTor.ZalbeLia
{
    public enum PositionType
	{
		TextRelative,
		ScreenRelative
	}
}
