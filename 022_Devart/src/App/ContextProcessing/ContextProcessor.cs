/*
 * Builds syntax and code contexts for a batch of ContextProcessData entries. Process groups
 * entries by absolute position and two helper flags, and ProcessGroup runs each group through a
 * fixed pipeline: CheckForUpdate marks entries, ApplyCustomContexts lets helpers supply a ready
 * context, and the rest get a fresh EntireContext that UpdateSyntaxContexts and then
 * UpdateCodeContext fill in. The Status field carries state between these steps, moving from
 * UpdateSyntaxContext to UpdateCodeContext to CodeContextUpdated. RefreshForward and
 * RefreshBackward instead copy the controller's current context and re-run syntax detection only
 * over that context's own range.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using ContextProcessData = Devart.SytaTor.ZalbeLia.ContextProcessData;

namespace App.ContextProcessing
{
    internal class ContextProcessor
    {
        /// <summary>
        /// Set once in the constructor and shared by every group: host supplies text, environment
        /// supplies script state and input for custom contexts.
        /// </summary>
        private IZalbeLiaWindowHost host;
        private IZalbeLiaEnvironmentDescriptor environment;
        private SyntaxContextDetector syntaxDetector;
        private CodeContextDetector codeDetector;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ContextProcessor(IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, SyntaxContextDetector syntaxDetector, CodeContextDetector codeDetector)
        {
            this.host = host;
            this.environment = environment;
            this.syntaxDetector = syntaxDetector;
            this.codeDetector = codeDetector;
        }

        /// <summary>
        /// Visits every entry rather than stopping at the first hit, so each entry whose helper
        /// accepts the position gets its status set. Returns true if any entry was marked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckForUpdate(List<ContextProcessData> dataList, Point position)
        {
            bool updated = false;
            foreach (ContextProcessData data in dataList)
            {
                if (data.Helper.PreUpdateCheck(position))
                {
                    data.Status = ContextStatus.UpdateSyntaxContext;
                    updated = true;
                }
            }
            return updated;
        }

        /// <summary>
        /// Entries whose helper returns no custom context get Context set to null, which is how
        /// ProcessGroup later picks the entries that need detection. Returns true if at least one
        /// entry got no custom context.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ApplyCustomContexts(List<ContextProcessData> dataList, Point position)
        {
            bool needsDetection = false;
            EntireContext customContext;
            foreach (ContextProcessData data in dataList)
            {
                customContext = data.Helper.CreateCustomContext(position, environment);
                if (customContext != null)
                {
                    data.Context = customContext;
                }
                else
                {
                    data.Context = null;
                    needsDetection = true;
                }
            }
            return needsDetection;
        }

        /// <summary>
        /// Splits entries into those needing fresh syntax detection and those that reuse the
        /// controller's current syntax context, or null when there is none. Pending entries go
        /// through one FillSyntaxContext call over the shared text and then move to
        /// UpdateCodeContext status. Entries that were not detected keep whatever status they had,
        /// so UpdateCodeContext takes its reuse path for them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSyntaxContexts(List<ContextProcessData> dataList, string text, ISqlScriptState scriptState, Size offset)
        {
            List<ContextProcessData> pending = new List<ContextProcessData>(dataList.Count);
            foreach (ContextProcessData data in dataList)
            {
                // data.Context is not null here because ProcessGroup creates it for every entry in
                // this list.
                if (data.Status == ContextStatus.UpdateSyntaxContext && data.Helper.NeedDetectSyntaxContext(data.Context.StatementSpan, data.Context.Position))
                {
                    pending.Add(data);
                }
                else
                {
                    data.Context.SyntaxContext = (data.Controller.CurrentContext != null) ? data.Controller.CurrentContext.SyntaxContext : null;
                }
            }
            if (pending.Count > 0)
            {
                syntaxDetector.FillSyntaxContext(pending, text, scriptState);
                foreach (ContextProcessData data in pending)
                {
                    SyntaxContext syntaxContext = data.Context.SyntaxContext as SyntaxContext;
                    if (syntaxContext != null)
                    {
                        // Gives the detected context the same offset that was subtracted from the
                        // absolute position to get the relative one.
                        syntaxContext.SetDelta(offset);
                    }
                    data.Status = ContextStatus.UpdateCodeContext;
                }
            }
        }

        /// <summary>
        /// Runs code detection only when the syntax step advanced the entry and the helper asks for
        /// it. Otherwise it clears the code context if the helper requests a reset, or copies the
        /// controller's current one. Only the detection and reset paths set CodeContextUpdated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateCodeContext(ContextProcessData data, string text, Point relativePosition, bool ansiQuotes)
        {
            if (data.Status == ContextStatus.UpdateCodeContext && data.Helper.NeedDetectCodeContext(data.Context.SyntaxContext))
            {
                List<string> criteria = data.Context.SyntaxContext.SearchCriteria;
                // A null list and an empty list both count as having no criteria.
                bool hasCriteria = (criteria != null) && (criteria.Count > 0);

                // CutOffset bounds the text given to the detector: with a CutOffset of 20 and 50
                // characters of text, only the first 20 are used. An offset at or past the end
                // keeps the whole text.
                string cutText = (data.CutOffset < text.Length) ? text.Substring(0, data.CutOffset) : text;
                data.Context.CodeContext = codeDetector.DetectContext(cutText, relativePosition, hasCriteria, ansiQuotes, data.Controller.Feature);
                data.Status = ContextStatus.CodeContextUpdated;
            }
            else
            {
                // With no current context there is nothing to reuse, so the code context ends up
                // null.
                if (data.Controller.CurrentContext != null)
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
        }

        /// <summary>
        /// Steps run in order: an early return when nothing changed, then when every entry got a
        /// custom context. After that each entry without a custom context gets a new context.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessGroup(List<ContextProcessData> dataList, GroupKey key)
        {
            Point position = key.Position;
            if (!CheckForUpdate(dataList, position))
            {
                return;
            }
            if (!ApplyCustomContexts(dataList, position))
            {
                return;
            }
            TextSpan statementSpan;
            // The text and statement span are fetched once for the whole group, which is why the
            // grouping key includes the two flags passed here.
            string text = host.GetTextToPrompt(position, key.needCutText, key.includeBorders, out statementSpan);
            Size offset = GetStatementOffset(position, statementSpan);
            // Point minus Size subtracts Width from X and Height from Y, giving the position
            // inside the statement.
            Point relativePosition = position - offset;
            ISqlScriptState scriptState = environment.GetScriptState(position);
            List<ContextProcessData> detectList = new List<ContextProcessData>(dataList.Count);
            foreach (ContextProcessData data in dataList)
            {
                // Entries that received a custom context are skipped, and only those left null are
                // detected.
                if (data.Context != null)
                {
                    continue;
                }
                data.Context = new EntireContext();
                data.Context.Position = position;
                data.Context.StatementSpan = statementSpan;
                data.Context.Host = host;
                data.Context.Environment = environment;
                data.RelativePosition = relativePosition;
                detectList.Add(data);
            }
            UpdateSyntaxContexts(detectList, text, scriptState, offset);
            foreach (ContextProcessData data in detectList)
            {
                // Must follow the syntax step, because it reads the status and SyntaxContext that
                // step sets.
                UpdateCodeContext(data, text, relativePosition, scriptState.AnsiQuotes);
            }
        }

        /// <summary>
        /// Rows are always offset by the statement start, columns only when the statement starts on
        /// the position's own line. Example: position (10,5) with span start (4,3) gives offset
        /// (0,3) and relative position (10,2). With span start (4,5) it gives (4,5) and relative
        /// position (6,0). A null span yields Size.Empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Size GetStatementOffset(Point position, TextSpan span)
        {
            Size offset = Size.Empty;
            if (span != null)
            {
                Point start = span.Start;
                offset.Height = start.Y;
                Point lineStart = span.Start;
                if (lineStart.Y == position.Y)
                {
                    offset.Width = span.Start.X;
                }
            }
            return offset;
        }

        /// <summary>
        /// Entries with no Helper are ignored and keep their Context as it was. The others that
        /// share an absolute position and the same NeedCutTextToPosition and
        /// IncludeStatementBorders values form one group.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Process(List<ContextProcessData> dataList)
        {
            Dictionary<GroupKey, List<ContextProcessData>> groups = new Dictionary<GroupKey, List<ContextProcessData>>();
            GroupKey key;
            List<ContextProcessData> group;
            foreach (ContextProcessData data in dataList)
            {
                if (data.Helper != null)
                {
                    key = new GroupKey(data.AbsolutePosition, data.Helper.NeedCutTextToPosition, data.Helper.IncludeStatementBorders);
                    if (!groups.TryGetValue(key, out group))
                    {
                        groups[key] = group = new List<ContextProcessData>();
                    }
                    group.Add(data);
                }
            }
            foreach (KeyValuePair<GroupKey, List<ContextProcessData>> pair in groups)
            {
                ProcessGroup(pair.Value, pair.Key);
            }
        }

        /// <summary>
        /// Reuses the existing syntax context's range and re-detects only if the position still
        /// falls inside it, which is when Contains returns 0. The detector gets only that range's
        /// text, with the position made relative to its start. The result is kept only if it begins
        /// at (0,0) of that text. It is then shifted back with SetDelta and given the old context
        /// through StoreInitialData. In every other case the syntax context is cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshSyntaxContext(ContextProcessData data, bool forward)
        {
            ISyntaxContext current = data.Context.SyntaxContext;
            if (current == null)
            {
                return;
            }
            Point position = data.AbsolutePosition;
            Point end = current.End;
            // Forward widens the range by one column and backward narrows it: an end of (12,3)
            // becomes (13,3) or (11,3).
            end.X += forward ? 1 : -1;
            TextSpan span = new TextSpan(current.Start, end);
            if (span.Contains(position) == 0)
            {
                string text = host.GetTextInRange(current.Start, end);
                Size delta = new Size(current.Start);
                Point relativePosition = position - delta;
                data.RelativePosition = relativePosition;
                ISqlScriptState scriptState = environment.GetScriptState(position);
                List<ContextProcessData> single = new List<ContextProcessData>() { data };
                syntaxDetector.FillSyntaxContext(single, text, scriptState);
                SyntaxContext refreshed = data.Context.SyntaxContext as SyntaxContext;
                if ((refreshed != null) && (refreshed.Start == Point.Empty))
                {
                    refreshed.SetDelta(delta);
                    refreshed.StoreInitialData(current);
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
        /// Copies the controller's current context, moves it to the new position and refreshes its
        /// syntax part. Returns false when a syntax context survived. Otherwise, including when
        /// there is no current context, it sets Context to null and returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Refresh(ContextProcessData data, Point position, bool forward)
        {
            EntireContext current = data.Controller.CurrentContext;
            if (current != null)
            {
                data.Context = new EntireContext(current);
                data.Context.Position = position;
                RefreshSyntaxContext(data, forward);
            }
            if ((current != null) && (data.Context.SyntaxContext != null))
            {
                return false;
            }
            data.Context = null;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RefreshForward(ContextProcessData data, Point position)
        {
            return Refresh(data, position, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RefreshBackward(ContextProcessData data, Point position)
        {
            return Refresh(data, position, false);
        }

        /// <summary>
        /// Equals and GetHashCode are overridden so the grouping dictionary compares all three
        /// fields.
        /// </summary>
        private struct GroupKey
        {
            public Point Position;
            public bool needCutText;
            public bool includeBorders;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public GroupKey(Point position, bool needCutText, bool includeBorders)
            {
                Position = position;
                this.needCutText = needCutText;
                this.includeBorders = includeBorders;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override int GetHashCode()
            {
                // bool.GetHashCode is 1 for true and 0 for false, so each flag toggles its own
                // bit, 29 or 30, of the position hash. Keys that differ only in their flags
                // therefore hash differently.
                return Position.GetHashCode() ^ (needCutText.GetHashCode() << 29) ^ (includeBorders.GetHashCode() << 30);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override bool Equals(object obj)
            {
                bool equal = false;
                // Null and any other type compare unequal.
                if (obj is GroupKey)
                {
                    GroupKey other = (GroupKey)obj;
                    equal = Position.Equals(other.Position) && (needCutText == other.needCutText) && (includeBorders == other.includeBorders);
                }
                return equal;
            }
        }
    }
}
