/*
 * Holds one source and target text pair, runs the comparison engine on it and keeps the four
 * resulting block collections for GetResult. Initialize must come before Compare: it stores the
 * texts and the differences flag and creates a separate parser of the chosen type for each side.
 * Compare assigns its fields only after CompareTexts has produced all outputs. On any failure
 * other than cancellation it stores default results sized by each text's line count, then
 * rethrows. CompareTexts picks a direct engine call or empty results, or a structured comparison
 * whose results are converted and merged.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.TextComparer;
using Devart.Shell;
using Devart.Shell.Common;

namespace ksqU
{
	internal class TextCompareDataSource
	{
		private string sourceText;

		private string targetText;

		private bool showDifferencesEnabled;

		private IComparedBlocks sourceBlocks;

		private IComparedBlocks targetBlocks;

		private IComparedBlocks lostSourceBlocks;

		private IComparedBlocks lostTargetBlocks;

		private ILexicalParser sourceParser;

		private ILexicalParser targetParser;

		private readonly ITextCompareEngineEx engine;

		public TextCompareDataSource(ITextCompareEngineEx engine)
		{
			this.engine = engine;
		}

		public void Initialize<TParser>(string sourceCode, string targetCode, bool showDifferences = true) where TParser : ILexicalParser, new()
		{
			try
			{
				sourceText = sourceCode;
				targetText = targetCode;
				showDifferencesEnabled = showDifferences;
				sourceParser = new TParser();
				targetParser = new TParser();
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
				throw;
			}
		}

		/// <summary>
		/// Clears only the texts; the block fields keep their last values, so GetResult after Reset
		/// pairs old blocks with null texts.
		/// </summary>
		public void Reset()
		{
			sourceText = null;
			targetText = null;
		}

		public void Compare()
		{
			try
			{
				IComparedBlocks newSourceBlocks;
				IComparedBlocks newTargetBlocks;
				IComparedBlocks newLostSourceBlocks;
				IComparedBlocks newLostTargetBlocks;
				CompareTexts(sourceText, targetText, out newSourceBlocks, out newTargetBlocks, out newLostSourceBlocks, out newLostTargetBlocks);
				sourceBlocks = newSourceBlocks;
				targetBlocks = newTargetBlocks;
				lostSourceBlocks = newLostSourceBlocks;
				lostTargetBlocks = newLostTargetBlocks;
			}
			catch (Exception ex) when (!(ex is OperationCanceledException))
			{
				// Only this exception type is traced, with both full texts, before the fallback.
				if (ex is IndexOutOfRangeException)
				{
					Tracer.WriteInfoLine("SPT-2192:\r\n source text: '" + sourceText + "'\r\n targetText:\r\n'" + targetText + "'");
				}
				// Default results need only how many lines each side has, so a failed comparison
				// still yields block collections.
				int sourceLink = GetLineCount(sourceText);
				int targetLink = GetLineCount(targetText);
				SetDefaultResults(sourceLink, targetLink);
				throw;
			}
		}

		internal CompareCompletedResult GetResult()
		{
			return CreateResult(sourceBlocks, targetBlocks, lostSourceBlocks, lostTargetBlocks);
		}

		protected void SetDefaultResults(int sourceLink, int targetLink)
		{
			lostSourceBlocks = new ComparedBlocks();
			lostTargetBlocks = new ComparedBlocks();
			CompareEngineUtils.GetDafaultResults(sourceLink, targetLink, out sourceBlocks, out targetBlocks);
		}

		protected CompareCompletedResult CreateResult(IComparedBlocks sourceBlocks, IComparedBlocks targetBlocks, IComparedBlocks lostSourceBlocks, IComparedBlocks lostTargetBlocks)
		{
			return new CompareCompletedResult(sourceBlocks, targetBlocks, lostSourceBlocks, lostTargetBlocks, sourceText, targetText);
		}

		protected virtual void CompareTexts(string sourceCode, string targetCode, out IComparedBlocks sourceBlocks, out IComparedBlocks targetBlocks, out IComparedBlocks lostSourceBlocks, out IComparedBlocks lostTargetBlocks)
		{
			// Fallback path, taken when there is no engine, a text is null or differences are off;
			// lost blocks are always empty here.
			if (engine == null || sourceCode == null || targetCode == null || !showDifferencesEnabled)
			{
				lostSourceBlocks = new ComparedBlocks();
				lostTargetBlocks = new ComparedBlocks();
				ITextCompareResults textCompareResults;
				// With an engine and differences on, this branch is reached only when a text is
				// null, and that text is passed to the engine as is.
				if (engine != null && showDifferencesEnabled)
				{
					textCompareResults = engine.CompareTexts(sourceCode, targetCode);
				}
				else
				{
					ITextCompareResults textCompareResults2 = new TextCompareResults();
					textCompareResults = textCompareResults2;
				}
				ITextCompareResults textCompareResults3 = textCompareResults;
				ConvertResults(textCompareResults3, out sourceBlocks, out targetBlocks);
			}
			else
			{
				lostSourceBlocks = new ComparedBlocks();
				lostTargetBlocks = new ComparedBlocks();
				CompareTextInfo compareTextInfo = new CompareTextInfo(sourceCode, sourceParser);
				CompareTextInfo compareTextInfo2 = new CompareTextInfo(targetCode, targetParser);
				// The structured path starts with one scope covering every line of each text, from
				// 0 to its line count.
				List<StructureResult> structureResults = new List<StructureResult>(1)
				{
					new StructureResult(new BlockScope(0, compareTextInfo.Lines.Length), new BlockScope(0, compareTextInfo2.Lines.Length))
				};
				engine.CompareTexts(compareTextInfo, compareTextInfo2, structureResults);
				ConvertResults(MergeStructureResults(structureResults), out sourceBlocks, out targetBlocks);
			}
		}

		protected void ConvertResults(ITextCompareResults textCompareResults, out IComparedBlocks sourceBlocks, out IComparedBlocks targetBlocks)
		{
			CompareEngineUtils.ConvertResults(textCompareResults, true, out ComparedBlocks sourceBlocks2, out ComparedBlocks targetBlocks2);
			// Records each source block's position so target blocks with equal scopes can be
			// ordered like their matching source blocks; Add throws if two source blocks share one
			// Result.
			Dictionary<IComparedBlockResult, int> blockSortNumbers = new Dictionary<IComparedBlockResult, int>(sourceBlocks2.Count);
			int num = 0;
			foreach (ComparedBlock item in sourceBlocks2)
			{
				blockSortNumbers.Add(item.Result, num++);
			}
			targetBlocks2.Sort(delegate(IComparedBlock targetBlock1, IComparedBlock targetBlock2)
			{
				// Example: two target blocks with equal scopes whose results sit at source
				// positions 3 and 1 end up with the position 1 block first.
				int result = targetBlock1.Scope.CompareTo(targetBlock2.Scope);
				if (result == 0)
				{
					int num2 = blockSortNumbers[targetBlock1.Result];
					int value = blockSortNumbers[targetBlock2.Result];
					result = num2.CompareTo(value);
				}
				return result;
			});
			sourceBlocks = sourceBlocks2;
			targetBlocks = targetBlocks2;
			ComparedBlocks.CombineResults(ref sourceBlocks, ref targetBlocks);
		}

		protected ITextCompareResults MergeStructureResults(List<StructureResult> structureResults)
		{
			TextCompareResults textCompareResults = new TextCompareResults();
			int num = 0;
			foreach (StructureResult structureResult in structureResults)
			{
				int startLine = structureResult.SourceScope.StartLine;
				int startLine2 = structureResult.TargetScope.StartLine;
				foreach (nsaE result in structureResult.Results)
				{
					// Passes the index of the enclosing structure result, counted from 0.
					result.Osai(num);
					result.SourceStartLine += startLine;
					result.SourceEndLine += startLine;
					result.TargetStartLine += startLine2;
					result.TargetEndLine += startLine2;
					textCompareResults.Add(result);
				}
				num++;
			}
			return textCompareResults;
		}

		/// <summary>
		/// Counts the lines LineReader returns until it yields null.
		/// </summary>
		private int GetLineCount(string code)
		{
			int num = 0;
			LineReader lineReader = new LineReader(code);
			while (lineReader.ReadLine() != null)
			{
				num++;
			}
			return num;
		}
	}
}
