/*
 * Builds the completion context of each ContextProcessData for its cursor position. ProcessAll
 * groups the items that have a helper by position. For each group, ProcessPosition returns early
 * unless some helper asks for an update and some item lacks a custom context. Otherwise it creates
 * fresh EntireContexts that share one fetched statement text, runs syntax detection on them in one
 * batch, and then runs code detection item by item. Status moves from UpdateSyntaxContext to
 * UpdateCodeContext to CodeContextUpdated as each stage runs. TryUpdateContextForward and
 * TryUpdateContextBackward instead copy the controller's current context and re-parse only its old
 * syntax range.
 */
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
namespace App.ContextProcessing
{
    using Devart.SytaTor;
    using Devart.SytaTor.LanguageService;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell;
    using Devart.Shell.LanguageService;
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    internal class CompletionContextProcessor
    {
        /// <summary>
        /// The host supplies statement text and ranges. The environment supplies script state per
        /// position and is handed to custom contexts. The two detectors run the syntax and code
        /// stages.
        /// </summary>
        private readonly IZalbeLiaWindowHost host;
        private readonly IZalbeLiaEnvironmentDescriptor environment;
        private readonly SyntaxContextDetector syntaxContextDetector;
        private readonly CodeContextDetector codeContextDetector;

        public CompletionContextProcessor(IZalbeLiaWindowHost host,
                                          IZalbeLiaEnvironmentDescriptor environment,
                                          SyntaxContextDetector syntaxContextDetector,
                                          CodeContextDetector codeContextDetector)
        {
            this.host = host;
            this.environment = environment;
            this.syntaxContextDetector = syntaxContextDetector;
            this.codeContextDetector = codeContextDetector;
        }

        /// <summary>
        /// Items whose helper answers yes are marked UpdateSyntaxContext, and the others keep their
        /// previous status. Returns false when no item was marked, and ProcessPosition then stops.
        /// </summary>
        private bool PreUpdateCheckAll(List<ContextProcessData> dataList,
                                         Point position)
        {
            bool updateNeeded = false;
            foreach (ContextProcessData data in dataList)
            {
                if (data.Helper.PreUpdateCheck(position))
                {
                    data.Status = ContextStatus.UpdateSyntaxContext;
                    updateNeeded = true;
                }
            }
            return updateNeeded;
        }

        /// <summary>
        /// Returns true when at least one helper returned null. If every item got a custom context,
        /// ProcessPosition stops here and no text is fetched.
        /// </summary>
        private bool CreateCustomContexts(List<ContextProcessData> dataList,
                                         Point position)
        {
            bool hasMissing = false;
            EntireContext customContext;
            foreach (ContextProcessData data in dataList)
            {
                customContext = data.Helper.CreateCustomContext(position, this.environment);
                if (customContext != null)
                {
                    data.Context = customContext;
                }
                else
                {
                    data.Context = null;
                    hasMissing = true;
                }
            }
            return hasMissing;
        }

        /// <summary>
        /// Items marked UpdateSyntaxContext whose helper wants detection are collected for a single
        /// detector call. All others reuse the controller's current syntax context, or null when
        /// there is none, and keep their status.
        /// </summary>
        private void FillSyntaxContexts(List<ContextProcessData> dataList,
                                           string text,
                                           ISqlScriptState scriptState,
                                           Size delta)
        {
            List<ContextProcessData> toDetect = new List<ContextProcessData>(dataList.Count);
            foreach (ContextProcessData item in dataList)
            {
                if (item.Status == ContextStatus.UpdateSyntaxContext &&
                    item.Helper.NeedDetectSyntaxContext(item.Context.StatementSpan, item.Context.Position))
                {
                    toDetect.Add(item);
                }
                else
                {
                    item.Context.SyntaxContext = ((item.Controller.CurrentContext != null) ? item.Controller.CurrentContext.SyntaxContext : null);
                }
            }
            SyntaxContext syntaxContext;
            if (toDetect.Count > 0)
            {
                // Each detected context is shifted by delta from statement-relative to document
                // coordinates before the item moves on to the code stage.
                this.syntaxContextDetector.FillSyntaxContext(toDetect, text, scriptState);
                foreach (ContextProcessData data in toDetect)
                {
                    syntaxContext = (data.Context.SyntaxContext as SyntaxContext);
                    if (syntaxContext != null)
                    {
                        syntaxContext.SetDelta(delta);
                    }
                    data.Status = ContextStatus.UpdateCodeContext;
                }
            }
        }

        /// <summary>
        /// There are three outcomes. If the syntax stage just ran and the helper asks for it, the
        /// code context is detected afresh. Otherwise, when a previous context exists, the code
        /// context is either cleared (status CodeContextUpdated) or reused from it. With no
        /// previous context, it is null.
        /// </summary>
        private void FillCodeContext(ContextProcessData data,
                                          string text,
                                          Point relativePosition,
                                          bool ansiQuotes)
        {
            if (data.Status == ContextStatus.UpdateCodeContext && data.Helper.NeedDetectCodeContext(data.Context.SyntaxContext))
            {
                List<string> criteria = data.Context.SyntaxContext.SearchCriteria;
                bool hasCriteria = ((criteria != null) && (criteria.Count > 0));
                // For example, with 50 characters of text, CutOffset 20 keeps the first 20
                // characters, while CutOffset 60 keeps all 50.
                string cutText = (data.CutOffset < text.Length) ? text.Substring(0, data.CutOffset) : text;
                data.Context.CodeContext = this.codeContextDetector.DetectContext(cutText, relativePosition, hasCriteria, ansiQuotes, data.Controller.Feature);
                data.Status = ContextStatus.CodeContextUpdated;
            }
            else if (data.Controller.CurrentContext != null)
            {
                if (data.Helper.ResetCodeContext(data.Context.SyntaxContext))
                {
                    data.Context.CodeContext = null;
                    data.Status = ContextStatus.CodeContextUpdated;
                }
                else
                {
                    data.Context.CodeContext = data.Controller.CurrentContext.CodeContext;
                }
            }
            else
            {
                data.Context.CodeContext = null;
            }
        }

        /// <summary>
        /// The text, statement span, delta and script state are fetched once and shared by every
        /// pending item. The cutTextToPosition flag is passed straight to GetTextToPrompt.
        /// </summary>
        private void ProcessPosition(List<ContextProcessData> dataList,
                                           Point position,
                                           bool cutTextToPosition)
        {
            if (!this.PreUpdateCheckAll(dataList, position) || !this.CreateCustomContexts(dataList, position))
            {
                return;
            }
            TextSpan statementSpan;
            string text = this.host.GetTextToPrompt(position, cutTextToPosition, out statementSpan);
            Size delta = this.GetStatementDelta(position, statementSpan);
            Point relativePosition = position - delta;
            ISqlScriptState scriptState = this.environment.GetScriptState(position);
            List<ContextProcessData> pending = new List<ContextProcessData>(dataList.Count);
            foreach (ContextProcessData data in dataList)
            {
                // Each item without a custom context gets a fresh context here.
                if (data.Context != null)
                {
                    continue;
                }
                pending.Add(data);
                data.Context = new EntireContext();
                data.Context.Position = position;
                data.Context.StatementSpan = statementSpan;
                data.Context.Host = this.host;
                data.Context.Environment = this.environment;
                data.RelativePosition = relativePosition;
            }
            // Items that kept a custom context skip both stages. The syntax stage must finish for
            // the whole batch first, because FillCodeContext reads the syntax context and the
            // status it sets.
            this.FillSyntaxContexts(pending, text, scriptState, delta);
            foreach (ContextProcessData data in pending)
            {
                this.FillCodeContext(data, text, relativePosition, scriptState.AnsiQuotes);
            }
        }

        /// <summary>
        /// The row offset is always the statement's start row, while the column offset applies only
        /// when the statement starts on the cursor's row. For example, a start of (4, 2) with
        /// position (10, 2) gives delta (4, 2) and relative position (6, 0), while position (10, 5)
        /// gives delta (0, 2) and relative position (10, 3). A null span yields Size.Empty.
        /// </summary>
        private Size GetStatementDelta(Point position,
                                          TextSpan statementSpan)
        {
            Size delta = Size.Empty;
            if (statementSpan != null)
            {
                Point spanStart = statementSpan.Start;
                delta.Height = spanStart.Y;
                Point start = statementSpan.Start;
                if (start.Y == position.Y)
                {
                    delta.Width = statementSpan.Start.X;
                }
            }
            return delta;
        }

        /// <summary>
        /// Items without a Helper are ignored. Point keys compare by value, so items at the same
        /// position share one group. All whole-text groups run before any cut-text group.
        /// </summary>
        public void ProcessAll(List<ContextProcessData> dataList)
        {
            Dictionary<Point, List<ContextProcessData>> wholeText = new Dictionary<Point, List<ContextProcessData>>();
            Dictionary<Point, List<ContextProcessData>> cutText = new Dictionary<Point, List<ContextProcessData>>();
            foreach (ContextProcessData data in dataList)
            {
                if (data.Helper != null)
                {
                    Dictionary<Point, List<ContextProcessData>> groups = data.Helper.NeedCutTextToPosition ? cutText : wholeText;
                    List<ContextProcessData> group;
                    if (!groups.TryGetValue(data.AbsolutePosition, out group))
                    {
                        groups[data.AbsolutePosition] = group = new List<ContextProcessData>();
                    }
                    group.Add(data);
                }
            }
            foreach (KeyValuePair<Point, List<ContextProcessData>> pair in wholeText)
            {
                this.ProcessPosition(pair.Value, pair.Key, false);
            }
            foreach (KeyValuePair<Point, List<ContextProcessData>> pair in cutText)
            {
                this.ProcessPosition(pair.Value, pair.Key, true);
            }
        }

        /// <summary>
        /// End X moves one column in the edit direction. Only a Contains result of 0 leads to a
        /// re-parse of the old range, and every other path leaves SyntaxContext null.
        /// </summary>
        private void UpdateSyntaxContext(ContextProcessData data,
                                         bool forward)
        {
            ISyntaxContext oldContext = data.Context.SyntaxContext;
            if (oldContext == null)
            {
                return;
            }
            Point position = data.AbsolutePosition;
            Point end = oldContext.End;
            end.X += (forward ? 1 : -1);
            TextSpan span = new TextSpan(oldContext.Start, end);
            if (span.Contains(position) == 0)
            {
                string text = this.host.GetTextInRange(oldContext.Start, end);
                // The fetched text begins at the old start, so that point is the origin. For
                // example, a start of (3, 1) with position (9, 1) gives relative position (6, 0).
                Size delta = new Size(oldContext.Start);
                Point relativePosition = position - delta;
                data.RelativePosition = relativePosition;
                ISqlScriptState scriptState = this.environment.GetScriptState(position);
                List<ContextProcessData> list = new List<ContextProcessData>
                                                  {
                                                      data
                                                  };
                this.syntaxContextDetector.FillSyntaxContext(list, text, scriptState);
                SyntaxContext syntaxContext = (data.Context.SyntaxContext as SyntaxContext);
                // The new context is kept only if it begins at the old start. It is then shifted
                // back to document coordinates and handed the old context through
                // StoreInitialData.
                if (syntaxContext != null && syntaxContext.Start == Point.Empty)
                {
                    syntaxContext.SetDelta(delta);
                    syntaxContext.StoreInitialData(oldContext);
                }
                else
                {
                    data.Context.SyntaxContext = null;
                }
            }
            else
            {
                data.Context.SyntaxContext = null;
            }
        }

        /// <summary>
        /// Returns true, with data.Context cleared, when there is no current context or its syntax
        /// context could not be kept. Returns false when the updated copy stands.
        /// </summary>
        private bool TryUpdateContext(ContextProcessData data,
                                         Point position,
                                         bool forward)
        {
            EntireContext currentContext = data.Controller.CurrentContext;
            if (currentContext != null)
            {
                data.Context = new EntireContext(currentContext);
                data.Context.Position = position;
                this.UpdateSyntaxContext(data, forward);
            }
            if (currentContext == null || data.Context.SyntaxContext == null)
            {
                data.Context = null;
                return true;
            }
            return false;
        }

        public bool TryUpdateContextForward(ContextProcessData data,
                                        Point position)
        {
            return this.TryUpdateContext(data, position, true);
        }

        public bool TryUpdateContextBackward(ContextProcessData data,
                                        Point position)
        {
            return this.TryUpdateContext(data, position, false);
        }
    }
}
