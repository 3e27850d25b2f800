/*
 * Keeps a Differ block's line ranges in step with two LineStateCollections, one per side, that
 * hold per-symbol states for those lines. Moving a start line through the overridden setters
 * shifts the matching collection's base by the same delta. That way, lookups by absolute line keep
 * finding the same stored lines. The symbol-state getters check the line first and fall back to
 * Unknown.
 */
using System;
using Devart.Shell.Utils;
namespace Devart.Shell
{
	// A changed block that keeps the symbol states of its source and target lines.
	internal sealed class ModifiedTextChangeInfo : TextChangeInfo, IModifiedTextBlock, ITextBlock, IDisposable
	{
		private LineStateCollection sourceSymbolStates;

		private LineStateCollection targetSymbolStates;

		public LineStateCollection SourceSymbolStates
		{
			get
			{
				return sourceSymbolStates;
			}
			private set
			{
				sourceSymbolStates = value;
			}
		}

		public LineStateCollection TargetSymbolStates
		{
			get
			{
				return targetSymbolStates;
			}
			private set
			{
				targetSymbolStates = value;
			}
		}

		public override int SourceStartLine
		{
			// Only the setter is overridden; the getter comes from the base. Moving from 10 to 12
			// adds 2 to the collection's offset, and assigning the current value changes nothing.
			set
			{
				int num = value - SourceStartLine;
				if (num != 0)
				{
					SourceSymbolStates.AddOffsetToLines(num);
					base.SourceStartLine = value;
				}
			}
		}

		public override int TargetStartLine
		{
			set
			{
				int num = value - TargetStartLine;
				if (num != 0)
				{
					TargetSymbolStates.AddOffsetToLines(num);
					base.TargetStartLine = value;
				}
			}
		}

		public ModifiedTextChangeInfo(int sourceStartLine, int sourceEndLine, int targetStartLine, int targetEndLine)
			: base(ComparisonState.Differ, sourceStartLine, sourceEndLine, targetStartLine, targetEndLine)
		{
			// The line counts set only the collections' initial capacity; lines still have to be
			// added before lookups return stored states.
			SourceSymbolStates = new LineStateCollection(sourceStartLine, sourceEndLine - sourceStartLine);
			TargetSymbolStates = new LineStateCollection(targetStartLine, targetEndLine - targetStartLine);
		}

		public ModifiedTextChangeInfo(ITextBlock textBlock)
			: this(textBlock.SourceStartLine, textBlock.SourceEndLine, textBlock.TargetStartLine, textBlock.TargetEndLine)
		{
		}

		public void Dispose()
		{
			// The null checks let Dispose run more than once; afterwards both collections are
			// null.
			if (SourceSymbolStates != null)
			{
				SourceSymbolStates.Dispose();
				SourceSymbolStates = null;
			}
			if (TargetSymbolStates != null)
			{
				TargetSymbolStates.Dispose();
				TargetSymbolStates = null;
			}
		}

		/// <summary>
		/// An unknown line has length -1, which fails the check, so Unknown is returned. Positions
		/// past a line's end are left to the collection, which reports Differ on an empty line.
		/// </summary>
		public ComparisonState GetSourceSymbolState(int lineIndex, int linePosition)
		{
			if (linePosition >= 0 && SourceSymbolStates.GetLineLength(lineIndex) >= 0)
			{
				return SourceSymbolStates.GetSymbolState(lineIndex, linePosition);
			}
			return ComparisonState.Unknown;
		}

		/// <summary>
		/// Same rule as the source side, applied to the target collection.
		/// </summary>
		public ComparisonState GetTargetSymbolState(int lineIndex, int linePosition)
		{
			if (linePosition >= 0 && TargetSymbolStates.GetLineLength(lineIndex) >= 0)
			{
				return TargetSymbolStates.GetSymbolState(lineIndex, linePosition);
			}
			return ComparisonState.Unknown;
		}
	}
}
