/*
 * Overrides the comparison step of the base text comparator. When an engine and both texts are
 * present, it compares the whole source and target as a single structure pair spanning all their
 * lines, using lexical parsers that are created anew in the prepare step. Otherwise it falls back
 * to the base behaviour. Scope links come back empty, and the structure list handed to the engine
 * is flattened into the source and target block results.
 */
using System.Collections.Generic;
using Devart.SytaTor.TextComparer;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.SytaTor
{
    public class SytaTorSqlComparator : TextComparator
    {
        /// <summary>
        /// Replaced in OnPrepareCompare before each comparison and read by CompareWorker, so the
        /// prepare step must run first for each compare.
        /// </summary>
        private ILexicalParser sourceParser;

        private ILexicalParser targetParser;

        /// <summary>
        /// Kept as the extended engine interface so CompareWorker can call CompareTexts with
        /// parsers and structure results.
        /// </summary>
        private ITextCompareEngineEx compareEngine;

        public SytaTorSqlComparator(ITextCompareEngineEx engine)
            : base(engine)
        {
            compareEngine = engine;
        }

        protected override void OnPrepareCompare(string sourceUnit, string targetUnit)
        {
            base.OnPrepareCompare(sourceUnit, targetUnit);
            sourceParser = new TextLexicalParser();
            targetParser = new TextLexicalParser();
        }

        protected override void CompareWorker(string sourceText, string targetText, out IComparedBlocks newSourceResults, out IComparedBlocks newTargetResults, out IComparedBlocks newSourceScopeLinks, out IComparedBlocks newTargetScopeLinks)
        {
            // A missing engine or text sends the whole job to the base comparator, which then sets
            // all four outputs itself.
            if (compareEngine == null || sourceText == null || targetText == null)
            {
                base.CompareWorker(sourceText, targetText, out newSourceResults, out newTargetResults, out newSourceScopeLinks, out newTargetScopeLinks);
            }
            else
            {
                // This path produces no scope links, only empty collections.
                newSourceScopeLinks = new ComparedBlocks();
                newTargetScopeLinks = new ComparedBlocks();
                string[] lines = StringSplitHelper.GetLines(sourceText);
                string[] lines2 = StringSplitHelper.GetLines(targetText);
                List<StructureResult> list = new List<StructureResult>(1);
                // One structure covers every line of each text, e.g. 10 source and 12 target lines
                // give scopes (0, 10) and (0, 12).
                list.Add(new StructureResult(new BlockScope(0, lines.Length, null), new BlockScope(0, lines2.Length, null)));
                CompareTextInfo sourceData = new CompareTextInfo(sourceText, sourceParser, (IList<ConflictBlock>)null);
                CompareTextInfo targetData = new CompareTextInfo(targetText, targetParser, (IList<ConflictBlock>)null);
                compareEngine.CompareTexts(sourceData, targetData, list);
                // The same list passed to CompareTexts is flattened here, so the engine's findings
                // are read back from it.
                ITextCompareResults results = ConvertResultsToFlatForm(list);
                ConvertResults(results, out newSourceResults, out newTargetResults);
            }
        }
    }
}
