/*
 * Filter outcomes per item: skip, add, or clear then add.
 */
namespace Devart.SytaTor.ZalbeLia
{
	public enum FilterAction
	{
		SkipItem,
		AddItem,
		ClearAndAdd
	}
}
