/*
 * Row kinds in quick info: ordinary rows or separators.
 */
namespace Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo
{
	public enum RowType
	{
		Default,
		Separator
	}
}
