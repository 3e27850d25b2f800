using System.Windows.Forms;
using Devart.SytaTor.Comparison.Data;
using Devart.SytaTor;
using Devart.SytaTor.Compare;

namespace Devart.SytaTor.SourceControl
{
	internal class ComparisonObject
	{
		/// <summary>
		/// Copies Source, Target and State from the given comparison so that later reversal never
		/// touches the original object.
		/// </summary>
		public ComparisonObject(IComparisonObject comparisonObject)
		{
			Source = comparisonObject.Source;
			Target = comparisonObject.Target;
			State = comparisonObject.State;
		}

		public ComparisonObject(IComparisonObject comparisonObject, bool isDropped)
			: this(comparisonObject)
		{
			IsDropped = isDropped;
		}

		/// <summary>
		/// Swaps Source and Target in place and mirrors the state, so SourceOnly and TargetOnly
		/// trade places. Any other state, Different and Identical too, is left unchanged. Applying
		/// it twice restores the original object.
		/// </summary>
		public static void Reverse(ComparisonObject comparisonObject)
		{
			IDbObject tmp = comparisonObject.Source;
			comparisonObject.Source = comparisonObject.Target;
			comparisonObject.Target = tmp;

			switch (comparisonObject.State)
			{
				case ComparisonState.SourceOnly:
					comparisonObject.State = ComparisonState.TargetOnly;
					break;
				case ComparisonState.TargetOnly:
					comparisonObject.State = ComparisonState.SourceOnly;
					break;
			}

		}

		public IDbObject Source { get; private set; }
		public IDbObject Target { get; private set; }
		public ComparisonState State { get; private set; }
		public bool IsDropped { get; private set; }
	}
}
