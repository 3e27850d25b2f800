/*
 * Runs one text comparison synchronously. A wrapped comparison engine gets both texts, compares
 * them and returns the blocks for each side.
 */
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.TextComparer;
using Devart.SytaTor.Utils;
using Devart.Shell;

namespace Devart.SytaTor.TextComparer.Infrastructure
{
  internal sealed class TextCompareServiceEx : ITextCompareService
  {
    public ITextCompareControl CreateControl(object languageService)
    {
      // A language service that is not an ILanguageService reaches the control as null because of
      // the as cast.
      return new TextCompareControl(languageService as ILanguageService);
    }
    
    public void Compare(string sourceText, string targetText, SymbolComparisonType symbolComparison, out IComparedBlocks sourceResults, out IComparedBlocks targetResults)
    {
      var textCompareEngine = new TextCompareEngineWrapper(new TextCompareEngineEx() { SymbolComparison = symbolComparison });
      textCompareEngine.SetTexts(sourceText, targetText);
      textCompareEngine.Compare();
      CompareCompletedResult result = textCompareEngine.GetResult();
      // The engine is disposed right after its result is read, and both out parameters are then
      // taken from that result object.
      textCompareEngine.Dispose();
      sourceResults = result.SourceResults;
      targetResults = result.TargetResults;
    }
  }
}
