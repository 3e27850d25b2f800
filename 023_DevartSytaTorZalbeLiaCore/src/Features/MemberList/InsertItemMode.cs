/*
 * Modes for inserting a completion item.
 */
namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList
{
	public enum InsertItemMode
	{
		Manual,
		CompleteWord,
		CharTyping,
		Tab
	}
}
