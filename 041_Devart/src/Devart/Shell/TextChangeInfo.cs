/*
 * A compared block: a comparison state plus a source and a target line range, where consumers such
 * as StateStorage.FillState treat each end as exclusive. The state is fixed at construction. The
 * line bounds are virtual so a subclass can react when a block is moved, as ModifiedTextChangeInfo
 * does for its start lines.
 */
using System.Diagnostics;
namespace Devart.Shell
{
	[DebuggerDisplay("{State} {SourceStartLine}-{SourceEndLine} => {TargetStartLine}-{TargetEndLine}")]
	internal class TextChangeInfo : ITextBlock
	{
		private int sourceStartLine;

		private int sourceEndLine;

		private int targetStartLine;

		private int targetEndLine;

		private int structureElementIndex;

		private readonly ComparisonState state;

		/// <summary>
		/// Tri-state flag set only by the constructor, where null means not specified;
		/// ConvertResults passes it unchanged to the source scope and negated to the target scope.
		/// </summary>
		private bool? isEmpty;

		public ComparisonState State => state;

		public virtual int SourceStartLine
		{
			get
			{
				return sourceStartLine;
			}
			set
			{
				sourceStartLine = value;
			}
		}

		public virtual int SourceEndLine
		{
			get
			{
				return sourceEndLine;
			}
			set
			{
				sourceEndLine = value;
			}
		}

		public virtual int TargetStartLine
		{
			get
			{
				return targetStartLine;
			}
			set
			{
				targetStartLine = value;
			}
		}

		public virtual int TargetEndLine
		{
			get
			{
				return targetEndLine;
			}
			set
			{
				targetEndLine = value;
			}
		}

		public int StructureElementIndex
		{
			get
			{
				return structureElementIndex;
			}
			set
			{
				structureElementIndex = value;
			}
		}

		internal bool? IsEmpty
		{
			get
			{
				return isEmpty;
			}
			private set
			{
				isEmpty = value;
			}
		}

		public TextChangeInfo(ComparisonState state, int sourceStartLine, int sourceEndLine, int targetStartLine, int targetEndLine, bool? isEmpty = null)
		{
			this.state = state;
			this.sourceStartLine = sourceStartLine;
			this.sourceEndLine = sourceEndLine;
			this.targetStartLine = targetStartLine;
			this.targetEndLine = targetEndLine;
			IsEmpty = isEmpty;
		}
	}
}
