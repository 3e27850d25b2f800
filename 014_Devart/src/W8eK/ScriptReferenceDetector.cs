/*
 * Collects multi-part names from a stream of numbered actions and reports each complete name
 * through the Detected event, tagging every part with the code context active at its position.
 * DoAction routes name parts, separators and chunk resets into the entries list, and context push,
 * pop and top-index requests into a stack of positioned contexts. A name part not preceded by a
 * separator closes the current chunk, raising Detected and clearing the list. Pushes keep the
 * stack in position order, so lookups can walk it from the top.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.SytaTor.Utils;
using Devart.Shell.Common.Utils;

namespace W8eK
{
    internal class ScriptReferenceDetector : IReferenceDetector
    {
        /// <summary>
        /// True after a separator until the next name part; decides whether a new part continues
        /// the current chunk.
        /// </summary>
        private bool afterSeparator;
        private readonly PointComparer pointComparer = new PointComparer();
        /// <summary>
        /// Stack of contexts, top at the end.
        /// </summary>
        private readonly List<ContextEntry> contexts = new List<ContextEntry>(64);
        /// <summary>
        /// Parts of the name being collected; cleared after each Detected.
        /// </summary>
        private readonly List<ReferenceNameEntry> entries = new List<ReferenceNameEntry>();

        public uint[] TargetPrefixes => targetPrefixes;

        public event EventHandler<EventArgs<IList<ReferenceNameEntry>>> Detected;

        /// <summary>
        /// Unknown codes return false and leave result null.
        /// </summary>
        public bool DoAction(uint action, object[] args, out object result)
        {
            bool flag = true;
            result = null;
            switch (action)
            {
                case 196659u:
                    AddNamePart(args);
                    break;
                case 196660u:
                    AddSeparator(args);
                    break;
                case 196661u:
                    ResetReferenceChunk();
                    break;
                case 131079u:
                    // Index of the top context; an empty stack reports -1.
                    result = contexts.Count - 1;
                    break;
                case 131075u:
                    PushContext((CodeContexts)args[0], (Point)args[1]);
                    break;
                case 131077u:
                    PopContexts(args);
                    break;
                default:
                    flag = false;
                    break;
            }
            return flag;
        }

        public void Reset()
        {
            Clear();
        }

        private void AddNamePart(object[] args)
        {
            string manualInputPart = (string)args[0];
            TextSpan span = (TextSpan)args[1];
            // Trace for "a.b": "a" is added, the separator sets afterSeparator, and "b" joins the
            // same chunk. For "a b" the second part arrives without a separator, so "a" is
            // reported first.
            if (entries.Count > 0 && !afterSeparator)
            {
                ResetReferenceChunk();
            }
            AddEntry(manualInputPart, span);
            afterSeparator = false;
        }

        private void AddSeparator(object[] args)
        {
            // A separator with no part before it, or right after another separator, records an
            // empty part: "a..b" yields "a", "", "b".
            if (entries.Count == 0 || afterSeparator)
            {
                AddEntry(string.Empty, (TextSpan)args[0]);
            }
            afterSeparator = true;
        }

        private void AddEntry(string insertText, TextSpan ts)
        {
            ReferenceNameEntry referenceNameEntry = new ReferenceNameEntry
            {
                NamePart = insertText,
                Span = ts,
                ContextId = FindContext(ts.Start) ?? FindContext(ts.End).GetValueOrDefault()
            };
            entries.Add(referenceNameEntry);
        }

        private void RaiseDetected()
        {
            if (entries.Count > 0 && Detected != null)
            {
                // Handlers receive the live list, which is cleared right after, so they must copy
                // any entries they keep.
                Detected(this, new EventArgs<IList<ReferenceNameEntry>>(entries));
            }
            entries.Clear();
        }

        private CodeContexts? FindContext(Point cursor)
        {
            // Walks from the top to find the latest entry the comparer places at or before the
            // point.
            for (int i = contexts.Count - 1; i >= 0; i--)
            {
                ContextEntry entry = contexts[i];
                if (pointComparer.Compare(entry.Position, cursor) <= 0)
                {
                    return entry.Context;
                }
            }
            return null;
        }

        public void ResetReferenceChunk()
        {
            RaiseDetected();
            afterSeparator = false;
        }

        private void Clear()
        {
            // Flushes any pending chunk through Detected before dropping the contexts.
            ResetReferenceChunk();
            contexts.Clear();
        }

        private bool CanAddContext(Point cursor)
        {
            ContextEntry entry = null;
            if (contexts.Count > 0)
            {
                entry = contexts[contexts.Count - 1];
            }
            if (entry != null)
            {
                // Only positions not before the top entry are pushed: Y is compared first, then X
                // on the same row. With the top at (5,3), (4,3) is refused and (0,4) is accepted.
                if (entry.Position.Y >= cursor.Y)
                {
                    if (entry.Position.Y == cursor.Y)
                    {
                        return entry.Position.X <= cursor.X;
                    }
                    return false;
                }
                return true;
            }
            return true;
        }

        private void PushContext(CodeContexts context, Point cursor)
        {
            if (CanAddContext(cursor))
            {
                contexts.Add(new ContextEntry
                {
                    Context = context,
                    Position = cursor
                });
            }
        }

        private void PopContexts(object[] noPartArgs)
        {
            // By default only the top entry is removed. An index argument keeps entries up to that
            // index, and a true second argument removes that one too: with 5 entries, {2} leaves 3
            // and {2, true} leaves 2. On an empty stack nothing is removed.
            int num = contexts.Count - 2;
            if (noPartArgs.Length != 0)
            {
                num = (int)noPartArgs[0];
                if (noPartArgs.Length > 1 && (bool)noPartArgs[1])
                {
                    num--;
                }
            }
            for (int num2 = contexts.Count - 1; num2 >= 0 && num2 > num; num2--)
            {
                contexts.RemoveAt(num2);
            }
        }

        public ScriptReferenceDetector()
        {
        }

        // Nested Types
        private class ContextEntry
        {
            // Properties
            public CodeContexts Context { get; set; }
            public Point Position { get; set; }
        }

        private static readonly uint[] targetPrefixes = new uint[]
        {
            131072u,
            196608u
        };
    }
}
