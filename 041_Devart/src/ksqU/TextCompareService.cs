/*
 * Exposes text comparison to the shell by creating compare controls and by running a single
 * comparison that returns the block results for both texts.
 */
using Devart.SytaTor;
using Devart.SytaTor.TextComparer;
using Devart.Shell;

namespace ksqU
{
    internal sealed class TextCompareService : ITextCompareService
    {
        public ITextCompareControl CreateControl(object obj)
        {
            // An argument that is not an ILanguageService reaches the control as null.
            return new TextCompareControl(obj as ILanguageService);
        }

        public void Compare(string source, string target, SymbolComparisonType comparisonType, out IComparedBlocks sourceBlocks, out IComparedBlocks targetBlocks)
        {
            var comparer = new fsjR(new TextCompareEngineEx { SymbolComparison = comparisonType });
            comparer.Xsjr<csxV>(source, target, true);
            comparer.Compare();

            // The result is fetched before RsjH is called, and its source and target blocks are
            // read from it after that call.
            CompareCompletedResult compareResult = comparer.tsjh();
            comparer.RsjH();

            sourceBlocks = compareResult.SourceResults;
            targetBlocks = compareResult.TargetResults;
        }
    }
}
