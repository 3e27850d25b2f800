/*
 * Compares two texts line by line and turns a per-step route of comparison states into contiguous
 * diff blocks. When symbol precision is on, it refines changed blocks down to single symbols.
 * CompareTextsInternal picks a route searcher from FindSimilarLines and UseQuickSimilarFinding. It
 * then walks the route, counting source and target lines, to emit blocks and an optional
 * per-source-line mapping to target lines. PerformSymbolPrecision later takes each Changed block
 * and pairs its source lines with target lines through the mapping. It runs a lexem-level route
 * search per pair and marks matching symbols equal in a ModifiedDiffBlock, which replaces the
 * block.
 */
using System.Collections.Generic;

namespace Devart.Shell.TextCompare {
    public class FastTextCompareEngine : TextCompareEngineEx {
        public FastTextCompareEngine()
            : base(false) {
        }

        public override string Id {
            get { return "Fast"; }
        }

        public override string Name {
            get { return "Internal Fast"; }
        }


        protected override ITextCompareResults CompareTextsInternal(List<LexemsString> sourceText, List<LexemsString> targetText, out LineMapping[] modifiedLineMapping) {
            ComparisonState[] res;
            // Similar-line search uses the trimmed or the exact packed lexem searcher; otherwise
            // lines are matched by hash. Each result entry is one step of the route, not one line.
            if (FindSimilarLines) {
                if (UseQuickSimilarFinding) {
                    res = PackedLexemSearcher.Trimmed.Search(sourceText, targetText);
                }
                else {
                    res = PackedLexemSearcher.Exact.Search(sourceText, targetText);
                }
            }
            else {
                res = HashRouteSearcher.Instance.SearchLists(sourceText, targetText);
            }



            TextBlockList blocks = new TextBlockList();
            int lastStart = 0;
            int lastStart2 = 0;
            int l1 = 0;
            int l2 = 0;
            ComparisonState currentState = ComparisonState.None;


            // The mapping has one entry per source line. It is built only when symbol precision is
            // wanted and line breaks are not ignored; otherwise it stays null and nothing is
            // written to it.
            if (SymbolPrecision && !IgnoreNewLines) {
                modifiedLineMapping = new LineMapping[sourceText.Count];
            } else {
                modifiedLineMapping = null;
            }

            // The loop runs one step past the route, and that extra step uses None as a sentinel
            // so the last open block is flushed.
            for (int i = 0; i <= res.Length; i++) {
                ComparisonState newState = (i == res.Length) ? ComparisonState.None : res[i];

                // The entry for source line l1 is written on every step at that line, so steps
                // that only touch the target are overwritten by the step that consumes the line.
                // InsertSource and Changed steps record the current target line l2, and every
                // other state records -1.
                if (modifiedLineMapping != null && l1 < modifiedLineMapping.Length) {
                    if (newState == ComparisonState.InsertSource) {
                        modifiedLineMapping[l1] = new LineMapping(true, l2);
                    }
                    else if (newState == ComparisonState.Changed) {
                        modifiedLineMapping[l1] = new LineMapping(false, l2);
                    }
                    else {
                        modifiedLineMapping[l1] = new LineMapping(false, -1);
                    }
                }
                // Blocks are merged in three ways. InsertSource counts as Changed, a Changed block
                // absorbs the deletions and target insertions that follow it, and a Changed step
                // turns a running deletion or insertion block into a Changed one. Example:
                // DeleteLine, Changed, InsertTatget yields one Changed block rather than three.
                if (newState == ComparisonState.InsertSource) {
                    newState = ComparisonState.Changed;
                }
                if (currentState == ComparisonState.Changed && (newState == ComparisonState.DeleteLine || newState == ComparisonState.InsertTatget)) {
                    newState = ComparisonState.Changed;
                }
                else if (newState == ComparisonState.Changed) {
                    if (currentState == ComparisonState.DeleteLine || currentState == ComparisonState.InsertTatget) {
                        currentState = ComparisonState.Changed;
                    }
                }
               
                // A state change closes the running block with the half-open line ranges
                // [lastStart, l1) and [lastStart2, l2). Example: Equal, Equal, DeleteLine, Equal
                // gives Equal 0-2/0-2, DeleteLine 2-3/2-2 and Equal 3-4/2-3.
                if (newState != currentState) {
                    if (currentState != ComparisonState.None) {
                        blocks.Add(new DiffBlock(currentState, lastStart, l1, lastStart2, l2));
                        lastStart = l1;
                        lastStart2 = l2;
                    }
                    currentState = newState;
                }

                if (i < res.Length) {
                    // The counters follow the original state, not the merged one. Target
                    // insertions advance only the target line, deletions only the source line, and
                    // every other state advances both.
                    switch (res[i]) {
                        case ComparisonState.InsertTatget: {
                            l2++;
                            break;
                        }
                        case ComparisonState.DeleteLine: {
                            l1++;
                            break;
                        }
                        default: {
                            l1++; l2++;
                            break;
                        }
                    }
                }
            }
            return blocks;
        }

        protected override void PerformSymbolPrecision(ITextCompareResults results, List<LexemsString> sourceLines, List<LexemsString> targetLines,
                                                        LineSegments[] sourceOffsets, LineSegments[] targetOffsets, int[] modifiedLineMapping) {
            // With line breaks ignored, the base implementation does the symbol refinement.
            if (IgnoreNewLines) {
                base.PerformSymbolPrecision(results, sourceLines, targetLines, sourceOffsets, targetOffsets, modifiedLineMapping);
                return;
            }

            // Without a mapping, the blocks are left as they are.
            if (modifiedLineMapping != null) {
                for (int i = 0; i < results.Count; i++) {
                    if (results[i].State == ComparisonState.Changed) {
                        ModifiedDiffBlock block = new ModifiedDiffBlock(results[i]);
                        // Every line in the block starts fully Changed, sized to its lexems plus
                        // all its segments, and matches are then marked Equal on top.
                        PrepareOffsets(block.SourceSymbols(), sourceLines, sourceOffsets, block.SourceStartLine, block.SourceEndLine);
                        PrepareOffsets(block.TargetSymbols(), targetLines, targetOffsets, block.TargetStartLine, block.TargetEndLine);



                        for (int j = block.SourceStartLine; j < block.SourceEndLine; j++) {
                            int sl2 = modifiedLineMapping[j];
                            // Source lines with no mapped target line, or mapped before the
                            // block's target range, are skipped. A mapping at or past the end of
                            // the range stops the scan for this block.
                            if (sl2 < 0 || sl2 < block.TargetStartLine) {
                                continue;
                            }
                            if (sl2 >= block.TargetEndLine) {
                                break;
                            }

                            LexemsString ss = sourceLines[j];
                            LexemsString ts = targetLines[sl2];

                            // Lines longer than MaxSymbolsToCompare are left fully Changed.
                            if (ss.Length > MaxSymbolsToCompare || ts.Length > MaxSymbolsToCompare) {
                                continue;
                            }
                            
                            LineSegments soff = sourceOffsets == null ? null : sourceOffsets[j];
                            LineSegments toff = targetOffsets == null ? null : targetOffsets[sl2];
                            ComparisonState[] chg = HashRouteSearcher.Instance.SearchLexems(ss, ts);

                            // i1 and i2 index lexems, while ss1 and ss2 are symbol offsets within
                            // the line. For each step, the gap segment before a consumed lexem is
                            // marked Equal and the offset moves past it. An Equal step then marks
                            // both lexems Equal, and the offsets move past the lexems afterwards.
                            // Changed, deleted and inserted lexems therefore stay Changed.
                            int i1 = 0, i2 = 0;
                            int ss1 = 0, ss2 = 0;
                            bool op, op2;
                            foreach (ComparisonState cg in chg) {
                                if (cg == ComparisonState.DeleteLine) {
                                    op = true;
                                    op2 = false;
                                }
                                else if (cg == ComparisonState.InsertTatget) {
                                    op = false;
                                    op2 = true;
                                }
                                else {
                                    op = true;
                                    op2 = true;
                                }
                                if (op && soff != null) {
                                    ss1 = AddBlock(block.SourceSymbols(), j, soff.Gaps()[i1].GetLength(), ss1);
                                }
                                if (op2 && toff != null) {
                                    ss2 = AddBlock(block.TargetSymbols(), sl2, toff.Gaps()[i2].GetLength(), ss2);
                                }
                                if (cg == ComparisonState.Equal) {
                                    AddBlock(block.SourceSymbols(), j, ss[i1].Length, ss1);
                                    AddBlock(block.TargetSymbols(), sl2, ts[i2].Length, ss2);
                                }
                                if (op) {
                                    ss1 += ss[i1].Length;
                                    i1++;
                                }
                                if (op2) {
                                    ss2 += ts[i2].Length;
                                    i2++;
                                }
                            }
                            // The header segment is marked Equal at the offset reached after the
                            // last lexem.
                            if (soff != null) {
                                AddBlock(block.SourceSymbols(), j, soff.Header().GetLength(), ss1);
                            }
                            if (toff != null) {
                                AddBlock(block.TargetSymbols(), sl2, toff.Header().GetLength(), ss2);
                            }
                        }


                        // The refined block replaces the Changed block in the results.
                        results[i] = block;
                    }
                }
            }
        }

        /// <summary>
        /// Marks length symbols of line pos as Equal, starting at start, and returns the offset
        /// after them; a length of 0 returns start unchanged.
        /// </summary>
        private int AddBlock(SymbolStateMap ss, int pos, int length, int start) {
            for (int i = 0; i < length; i++) {
                ss.SetState(pos, start, ComparisonState.Equal);
                start++;
            }
            return start;
        }

        /// <summary>
        /// Appends one Changed line to the map for each line in [StartLine, EndLine), sized to its
        /// lexem length plus its segment length when offsets are given.
        /// </summary>
        private void PrepareOffsets(SymbolStateMap ss, List<LexemsString> pos, LineSegments[] off, int StartLine, int EndLine) {
            for (int j = StartLine; j < EndLine; j++) {
                ss.AppendLine(pos[j].AllLength + (off != null ? off[j].GetTotalLength() : 0), ComparisonState.Changed);
            }
        }
    }

}
