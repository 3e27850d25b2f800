/*
 * Plain option holders read by the lexical parsers. TextLexicalParserOptions carries case, space
 * and symbol comparison settings. CodeLexicalParserOptions adds IgnoreComments, which
 * CodeLexicalParser needs before it will parse. Setters store values directly and raise no change
 * notification, unlike TextCompareOptions. Both booleans default to false, and SymbolComparison
 * defaults to OnlySymbolComparison.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Devart.Common;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
    public class TextLexicalParserOptions: ILexicalParserOptions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TextLexicalParserOptions()
        {
            // Character-level comparison is the default; word splitting applies only when
            // WordComparison is set.
            this.SymbolComparison = SymbolComparisonType.OnlySymbolComparison;
        }

        public bool IgnoreCase
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.ignoreCase;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.ignoreCase = value;
            }
        }

        public bool IgnoreSpaces
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.ignoreSpaces;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.ignoreSpaces = value;
            }
        }

        public SymbolComparisonType SymbolComparison 
        { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.symbolComparison;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.symbolComparison = value;
            }
        }

        private bool ignoreCase;
        private bool ignoreSpaces;
        private SymbolComparisonType symbolComparison;
    }

    /// <summary>
    /// Parse throws unless its options are this type, and reads IgnoreComments when storing each
    /// line.
    /// </summary>
    public class CodeLexicalParserOptions: TextLexicalParserOptions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CodeLexicalParserOptions()
        {
            // Same as the field's default value; comments are compared unless this is turned on.
            this.ignoreComments = false;
        }

        /// <summary>
        /// When true, lines containing Region items or consisting only of Ignore items and
        /// whitespace collapse to a single whitespace item. The Ignore-only case also needs
        /// IgnoreSpaces.
        /// </summary>
        public bool IgnoreComments
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.ignoreComments;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.ignoreComments = value;
            }
        }

        private bool ignoreComments;
    }
}
