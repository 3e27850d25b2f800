/*
 * Creates text compare controls and runs a one-shot comparison of two strings, returning the
 * compared blocks for each side. Compare builds a helper around a new engine set to the requested
 * symbol comparison, then initializes it, compares, reads the results and disposes the helper.
 */
using System;

using Devart.Shell.Common;
using Devart.Shell.Compare;
using Devart.Shell;

using Devart.SytaTor;

namespace Devart.SytaTor.TextComparer
{
	internal interface ISchemaViewControl
	{
		void ShowToolTip(CompareUnit unit, bool edit, IComparedBlockResult res, SyncMode syncDir, bool isTarget);

		void RemoveToolTip(CompareUnit unit, bool edit);
	}

	#region class TextCompareService

	/// <summary>
	/// class TextCompareService
	/// </summary>
	internal sealed class TextCompareService : ITextCompareService
	{
		// Methods
		#region ITextCompareService Members

		public ITextCompareControl CreateControl(object parentForm)
		{
			// The as cast passes null to the control when parentForm is not an ILanguageService.
			return new TextCompareControl(parentForm as ILanguageService);
		}

		public void Compare(String source, String target, SymbolComparisonType comparisonType, out IComparedBlocks sourceBlocks, out IComparedBlocks targetBlocks)
		{
			CompareHelper compareHelper = new CompareHelper(new TextCompareEngineEx() { SymbolComparison = comparisonType });
			compareHelper.InitCompare<TextCompareDocument>(source, target, true);
			compareHelper.Compare();
			// Results is read before DisposeHelper runs.
			CompareCompletedResult results = compareHelper.Results;
			compareHelper.DisposeHelper();
			sourceBlocks = results.SourceResults;
			targetBlocks = results.TargetResults;
		}

		#endregion
	}


	#endregion
}
