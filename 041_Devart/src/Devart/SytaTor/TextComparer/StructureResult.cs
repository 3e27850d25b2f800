/*
 * Ties a source scope to a target scope, with a moved flag and the comparison results found inside
 * them.
 */
using Devart.Shell;
namespace Devart.SytaTor.TextComparer
{
	public class StructureResult
	{
		private BlockScope scope;

		private BlockScope referencedScope;

		private bool isMoved;

		private ITextCompareResults results;

		public BlockScope SourceScope => scope;

		public BlockScope TargetScope => referencedScope;

		public bool IsMoved
		{
			get
			{
				return isMoved;
			}
			set
			{
				isMoved = value;
			}
		}

		/// <summary>
		/// Folds the blocks' states: while the accumulator holds the enum's zero value it adopts
		/// the next block's state, and once it holds another value, any different state turns it
		/// into Differ. With no blocks the result is Unknown.
		/// </summary>
		public ComparisonState State
		{
			get
			{
				ComparisonState comparisonState = ComparisonState.Unknown;
				foreach (ITextBlock result in Results)
				{
					if (result.State != comparisonState && comparisonState != 0)
					{
						comparisonState = ComparisonState.Differ;
					}
					else
					{
						comparisonState = result.State;
					}
				}
				return comparisonState;
			}
		}

		public ITextCompareResults Results
		{
			get
			{
				return results;
			}
			set
			{
				results = value;
			}
		}

		public StructureResult(BlockScope scope, BlockScope referencedScope)
		{
			this.scope = scope;
			this.referencedScope = referencedScope;
		}

		public override string ToString()
		{
			return $"{SourceScope} - {TargetScope}";
		}

		/// <summary>
		/// The hash comes only from the two scopes' text, so the moved flag and the results do not
		/// affect it.
		/// </summary>
		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}
	}
}
