/*
 * A line range on one side of a comparison, ordered by start line and then by end line.
 */
using System;
using Devart.Shell;
namespace Devart.SytaTor.TextComparer
{
	public struct BlockScope : IBlockScope, IComparable<IBlockScope>
	{
		public int StartLine;

		public int EndLine;

		public static readonly BlockScope Empty = new BlockScope(0, 0);

		private bool? isEmpty;

		/// <summary>
		/// A zero-length range is always empty; the flag can only add emptiness, so false does not
		/// make a zero-length range non-empty.
		/// </summary>
		public bool IsEmpty => StartLine == EndLine || isEmpty == true;

		/// <summary>
		/// Because BlockScope is a struct, setting a line through IBlockScope changes the boxed
		/// copy, not the original variable.
		/// </summary>
		int IBlockScope.StartLine
		{
			get
			{
				return StartLine;
			}
			set
			{
				StartLine = value;
			}
		}

		int IBlockScope.EndLine
		{
			get
			{
				return EndLine;
			}
			set
			{
				EndLine = value;
			}
		}

		public BlockScope(int startLine, int endLine, bool? isEmpty = null)
		{
			StartLine = startLine;
			EndLine = endLine;
			this.isEmpty = isEmpty;
		}

		public override string ToString()
		{
			return $"{StartLine}:{EndLine}";
		}

		public int CompareTo(IBlockScope other)
		{
			int num = StartLine.CompareTo(other.StartLine);
			if (num == 0)
			{
				num = EndLine.CompareTo(other.EndLine);
			}
			return num;
		}
	}
}
