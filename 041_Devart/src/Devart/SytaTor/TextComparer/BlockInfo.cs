/*
 * Describes how one diff block is drawn: its palette color, the unit it belongs to, and whether it
 * is active or merged; the second constructor derives the color from a comparison state.
 */
using System;
using System.Linq;
using Devart.Shell;
namespace Devart.SytaTor.TextComparer
{
	public struct BlockInfo
	{
		public readonly DiffPaletteColors PaletteColor;

		public readonly UnitIndex UnitIndex;

		public readonly bool IsActive;

		public readonly bool IsMerged;

		public BlockInfo(DiffPaletteColors paletteColor, UnitIndex unitIndex, bool isActive, bool isMerged)
		{
			PaletteColor = paletteColor;
			UnitIndex = unitIndex;
			IsActive = isActive;
			IsMerged = isMerged;
		}

		public BlockInfo(ComparisonState state, UnitIndex unitIndex, bool isActive, bool isMerged)
		{
			PaletteColor = IsOf(state, unitIndex);
			UnitIndex = unitIndex;
			IsActive = isActive;
			IsMerged = isMerged;
		}

		/// <summary>
		/// Differ and Modified share one color pair and pick the source color only for
		/// UnitIndex.First, while the other listed states ignore unitIndex; any other state, such
		/// as Equal, throws InvalidOperationException.
		/// </summary>
		private static DiffPaletteColors IsOf(ComparisonState state, UnitIndex unitIndex)
		{
			switch (state)
			{
			case ComparisonState.Differ:
			case ComparisonState.Modified:
				if (unitIndex != UnitIndex.First)
				{
					return DiffPaletteColors.ModifiedTargetBlock;
				}
				return DiffPaletteColors.ModifiedSourceBlock;
			case ComparisonState.OnlyInTarget:
				return DiffPaletteColors.OnlyInTargetBlock;
			case ComparisonState.OnlyInSource:
				return DiffPaletteColors.OnlyInSourceBlock;
			case ComparisonState.Moved:
				return DiffPaletteColors.MovedBlock;
			default:
				throw new InvalidOperationException();
			}
		}
	}
}
