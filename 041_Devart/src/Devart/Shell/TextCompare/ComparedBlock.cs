/*
 * Holds a pair of y-coordinates, and a compared block that ties a line scope to a comparison
 * result. Blocks are ordered by start line, and on equal starts the wider block comes first.
 */
using System;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Represents y-coordinates of the compared block
	/// </summary>
	public struct BlockCoords
	{
		public readonly int Y1;
		public readonly int Y2;
		public BlockCoords(int y1, int y2)
		{
			this.Y1 = y1;
			this.Y2 = y2;
		}
	}

    /// <summary>
    /// Represents a block of lines which has a certain result in comparison
    /// </summary>
    public class ComparedBlock : IComparedBlock, IComparable<IComparedBlock>
    {
        private IBlockScope scope;
        private IComparedBlockResult result;
        private int structureElementIndex;
        /// <summary>
        /// Both arguments are required. The result object is also the key that ComparedBlocks uses
        /// to link this block to its counterpart in another collection.
        /// </summary>
        public ComparedBlock(IBlockScope scope, IComparedBlockResult result)
        {
            if (scope == null)
                throw new ArgumentNullException("scope");
            if (result == null)
                throw new ArgumentNullException("result");
            this.scope = scope;
            this.result = result;
        }
        public IBlockScope Scope
        {
            get { return this.scope; }
            // The internal setter lets the combining code widen a block by swapping in a new scope
            // object.
            internal set { this.scope = value; }
        }
        public IComparedBlockResult Result
        {
            get { return this.result; }
            private set { this.result = value; }
        }
        public int StructureElementIndex
        {
            get { return this.structureElementIndex; }
            set { this.structureElementIndex = value; }
        }
        /// <summary>
        /// A null other makes this block compare greater. Example: (3,7) against (3,5) has equal
        /// starts, so 5.CompareTo(7) gives -1 and (3,7) sorts before (3,5).
        /// </summary>
        public int CompareTo(IComparedBlock other)
        {
            if (other == null)
            {
                return 1;
            }
            int diff = this.Scope.StartLine.CompareTo(other.Scope.StartLine);
            if (diff == 0)
            {
                diff = other.Scope.EndLine.CompareTo(this.Scope.EndLine);
            }
            return diff;
        }
    }
}
