/*
 * A line range of a compared text, held as a mutable value type whose start and end are public
 * fields. A range whose start equals its end is empty. Ranges order by start line, then by end
 * line.
 */
using System;
using System.Runtime.CompilerServices;

namespace Devart.Shell.TextCompare
{
    public struct BlockScope : IBlockScope, IComparable<IBlockScope>
    {
        /// <summary>
        /// 0:0 is empty, but so is any other range whose start equals its end.
        /// </summary>
        public static readonly BlockScope Empty = new BlockScope(0, 0);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlockScope(int startLine, int endLine)
        {
            StartLine = startLine;
            EndLine = endLine;
        }

        public bool IsEmpty
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return StartLine == EndLine;
            }
        }

        public int StartLine;

        public int EndLine;

        /// <summary>
        /// Explicit interface members: setting a line through an IBlockScope reference changes the
        /// boxed copy, not the struct variable the box was made from.
        /// </summary>
        int IBlockScope.StartLine
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get 
            {
                return StartLine;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                StartLine = value;
            }
        }

        int IBlockScope.EndLine
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get 
            {
                return EndLine;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                EndLine = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            // Formats as "start:end", for example "3:7". StructureResult builds its text and hash
            // from this.
            return string.Format("{0}:{1}", StartLine, EndLine);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CompareTo(IBlockScope other)
        {
            // Example: 3:5 sorts before 3:7, and 3:7 sorts after 2:9 because the start lines
            // differ.
            var result = StartLine.CompareTo(other.StartLine);
            if (result == 0)
            {
                result = EndLine.CompareTo(other.EndLine);
            }
            return result;
        }
    }
}
