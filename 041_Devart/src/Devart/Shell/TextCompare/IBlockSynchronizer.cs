/*
 * Declares copying one compared block, or a whole unit, between compared sides.
 */
namespace Devart.Shell.TextCompare
{
	internal interface IBlockSynchronizer
	{
		void SyncBlock(CompareUnit unit, bool fromSource, IComparedBlockResult block, SyncMode mode, bool updateView);
		void SyncUnit(CompareUnit unit, bool fromSource);
	}
}
