/*
 * Freeze options: none, X axis only, Y axis only, or both.
 */
namespace Devart.SytaTor.ZalbeLia
{
	public enum FreezeMode
	{
		None,
		FreezeX,
		FreezeY,
		FreezeAll
	}
}
