/*
 * Marks whether an item still waits for its code context or already has one.
 */
namespace Devart.SytaTor.ZalbeLia.Core.ContextDetection
{
	public enum ContextStatus
	{
		UpdateCodeContext,
		CodeContextUpdated
	}
}
