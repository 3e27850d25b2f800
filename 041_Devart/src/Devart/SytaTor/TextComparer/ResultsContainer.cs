/*
 * Holds two block collections, one for results and one for moves; Clear empties both but keeps the
 * same instances.
 */
using Devart.Shell;
namespace Devart.SytaTor.TextComparer
{
	public sealed class ResultsContainer
	{
		public IComparedBlocks Results { get; internal set; }

		public IComparedBlocks MoveResults { get; internal set; }

		public ResultsContainer()
		{
			Results = new ComparedBlocks();
			MoveResults = new ComparedBlocks();
		}

		public void Clear()
		{
			Results.Clear();
			MoveResults.Clear();
		}
	}
}
