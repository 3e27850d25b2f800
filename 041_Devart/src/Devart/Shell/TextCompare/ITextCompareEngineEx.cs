using System.Collections.Generic;
using Devart.Shell;

namespace Devart.Shell.TextCompare
{
    /// <summary>
    /// Engine with tunable compare options. The options are read when CompareTexts runs, so set
    /// them first.
    /// </summary>
    public interface ITextCompareEngineEx : ITextCompareEngine
    {
        /// <summary>
        /// Whether Engine Allow to compare texts when Ignore Spaces Option enabled
        /// </summary>
        bool IgnoreSpaces { get; set; }

        /// <summary>
        /// Whether Engine Allow to compare texts when Ignore Newline Option enabled
        /// </summary>
        bool IgnoreNewLines { get; set; }

        /// <summary>
        /// Whether Engine allow to ignore Case in result compare text rows
        /// </summary>
        bool IgnoreCase { get; set; }

        /// <summary>
        /// Whether Engine allow to ignore comments in result compare text rows
        /// </summary>
        bool IgnoreComments { get; set; }

        /// <summary>
        /// Used in ignore symbols compare
        /// </summary>
        SymbolComparisonType SymbolComparison { get; set; }

        /// <summary>
        /// Defines max area for refinement of differences (used in diff finding - define diff matrix)
        /// </summary>
        int MaxCompareArea { get; set; }

        /// <summary>
        /// Max symbols for compare (used for optimization);
        /// </summary>
        int MaxSymbolsToCompare { get; set; }

        /// <summary>
        /// Whether engine should search for similar lines in result compare
        /// </summary>
        bool FindSimilarLines { get; set; }

        /// <summary>
        /// Whether engine should search only for modificative lines, used for optimization and to not use MaxCompareArea param;
        /// </summary>
        bool UseQuickSimilarFinding { get; set; }

        /// <summary>
        /// Compare text with advanced compare info baseb on "ICompareTextInfo" interface
        /// </summary>
        ITextCompareResults CompareTexts(ICompareTextInfo sourceInfo, ICompareTextInfo targetInfo);

        /// <summary>
        /// Fills the caller's list with structure results instead of returning a result object; the
        /// list must be writable.
        /// </summary>
        void CompareTexts(ICompareTextInfo sourceInfo, ICompareTextInfo targetInfo, IList<StructureResult> structureResults);

    }
}
