/*
 * Pairs a block's line scope with its comparison result and defines the order in which blocks
 * sort. The constructor requires both, and StructureElementIndex is a slot that callers set
 * freely.
 */
using System;
using System.Diagnostics;
using Devart.Shell;

namespace Devart.SytaTor.TextComparer
{
	[DebuggerDisplay("{Result.State} {Scope.StartLine-Scope.EndLine}")]
	public class ComparedBlock : IComparedBlock, IComparable<IComparedBlock>
	{
		// Fields...
		private IBlockScope _scope;
		private IComparedBlockResult _result;
		private int _structureElementIndex;

		// Methods...
		public ComparedBlock(IBlockScope scope, IComparedBlockResult result)
		{
			if (scope == null)
			{
				throw new ArgumentNullException("scope");
			}
			if (result == null)
			{
				throw new ArgumentNullException("result");
			}
			Scope = scope;
			Result = result;
		}

		// Properties
		public IBlockScope Scope
		{
			get
			{
				return _scope;
			}
			internal set
			{
				_scope = value;
			}
		}

		public IComparedBlockResult Result
		{
			get
			{
				return _result;
			}
			private set
			{
				_result = value;
			}
		}

		public int StructureElementIndex
		{
			get
			{
				return _structureElementIndex;
			}
			set
			{
				_structureElementIndex = value;
			}
		}

		/// <summary>
		/// Sorts by start line ascending, then by end line descending, so an enclosing block comes
		/// before one nested at the same start. For (5,10) against (5,7), the tie on start gives
		/// 7.CompareTo(10) = -1, so (5,10) sorts first. A null other sorts before every block.
		/// </summary>
		public int CompareTo(IComparedBlock other)
		{
			if (other == null)
			{
				return 1;
			}
			int num = Scope.StartLine.CompareTo(other.Scope.StartLine);
			if (num == 0)
			{
				num = other.Scope.EndLine.CompareTo(Scope.EndLine);
			}
			return num;
		}
	}
}
