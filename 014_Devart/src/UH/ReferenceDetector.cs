/*
 * Tracks code contexts and groups referenced name parts into chunks, driven by numeric command IDs
 * passed to DoAction. Contexts are kept in a list ordered by start point, and each saved name part
 * is tagged with the context in effect at its span start, or failing that its span end. A chunk
 * grows while names are separated by manual appends. It is published through Detected when a plain
 * name follows a plain name, on ResetChunkCommand, or on Reset, which also drops every context.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace UH
{
    internal class ReferenceDetector : IReferenceDetector
    {
        #region Private members

        private readonly PointComparer comparer = new PointComparer();
        /// <summary>
        /// Entries are appended only when their start is not before the last entry's start, so the
        /// list stays ordered by line, then column.
        /// </summary>
        private readonly List<Info> codeContext = new List<Info>(64);
        private readonly List<ReferenceNameEntry> refList = new List<ReferenceNameEntry>();
        /// <summary>
        /// Set by a manual append and cleared by the next plain name or a chunk reset; it decides
        /// whether a plain name extends the current chunk.
        /// </summary>
        private bool isStar;
        private event EventHandler<EventArgs<IList<ReferenceNameEntry>>> EHdetected;

        #endregion

        #region Static

        private const uint AppendNameCommand = 0x30033;
        private const uint ManualAppendNameCommand = 0x30034;
        private const uint ResetChunkCommand = 0x30035;
        private const uint GetCountCommand = 0x20007;
        private const uint AddCodeContextCommand = 0x20003;
        private const uint RepairContextCommand = 0x20005;

        private static readonly uint[] targetPrefixCommands = new uint[] { 0x20000, 0x30000 };

        #endregion

        #region Public members

        public event EventHandler<EventArgs<IList<ReferenceNameEntry>>> Detected
        {
            add
            {
                EventHandler<EventArgs<IList<ReferenceNameEntry>>> temp;
                EventHandler<EventArgs<IList<ReferenceNameEntry>>> comp;
                // Lock-free update: the loop retries until no other thread changed the delegate
                // between the read and the CompareExchange, so concurrent subscriptions are not
                // lost. The remover below works the same way.
                do
                {
                    comp = EHdetected;
                    temp = (EventHandler<EventArgs<IList<ReferenceNameEntry>>>)Delegate.Combine(comp, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref EHdetected, temp, comp) != comp);
            }
            remove
            {
                EventHandler<EventArgs<IList<ReferenceNameEntry>>> temp;
                EventHandler<EventArgs<IList<ReferenceNameEntry>>> comp;
                do
                {
                    comp = EHdetected;
                    temp = (EventHandler<EventArgs<IList<ReferenceNameEntry>>>)Delegate.Remove(comp, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref EHdetected, temp, comp) != comp);
            }
        }

        #endregion

        #region IReferenceDetectCommandHandler Members

        public uint[] TargetPrefixes
        {
            get
            {
                return targetPrefixCommands;
            }
        }

        /// <summary>
        /// Unknown IDs return false with result null. args are cast without checks, so each command
        /// needs arguments of the expected types.
        /// </summary>
        public bool DoAction(uint id, object[] args, out object result)
        {
            bool handled = true;
            result = null;

            switch (id)
            {
                case AppendNameCommand:
                    {
                        OnAppendName(args);
                        break;
                    }
                case ManualAppendNameCommand:
                    {
                        OnManualAppendName(args);
                        break;
                    }
                case ResetChunkCommand:
                    {
                        ResetReferenceChunk();
                        break;
                    }
                case GetCountCommand:
                    // The index of the last context entry, -1 when there is none; three entries
                    // report 2.
                    result = codeContext.Count - 1;
                    break;
                case AddCodeContextCommand:
                    OnAddCodeContext((CodeContexts)args[0], (Point)args[1]);
                    break;
                case RepairContextCommand:
                    OnRepairCodeContext(args);
                    break;
                default:
                    handled = false;
                    break;
            }
            return handled;
        }

        public void Reset()
        {
            Clear();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Trace: name a, then a manual append, then name b leaves the chunk [a, b]. A following
        /// name c publishes [a, b] and starts a new chunk with c.
        /// </summary>
        private void OnAppendName(object[] args)
        {
            String name = (string)args[0];
            TextSpan span = (TextSpan)args[1];

            if (refList.Count > 0 && !isStar)
                ResetReferenceChunk();

            SaveRef(name, span);

            isStar = false;
        }

        /// <summary>
        /// A manual append on an empty chunk, or one right after another manual append, records an
        /// empty-name placeholder; one right after a name only sets the star flag.
        /// </summary>
        private void OnManualAppendName(object[] args)
        {
            if (refList.Count == 0 || isStar)
                SaveRef(String.Empty, (TextSpan)args[0]);
            isStar = true;
        }

        private void SaveRef(String name, TextSpan span)
        {
            // When the start finds no context, the end is tried; when neither does, the default
            // CodeContexts value is used.
            var reference = new ReferenceNameEntry
            {
                NamePart = name,
                Span = span,
                ContextId = GetContext(span.Start) ?? GetContext(span.End).GetValueOrDefault(),
            };
            refList.Add(reference);
        }

        private void SaveReferenceChunk()
        {
            // The chunk is cleared even when there is no subscriber, so its names are dropped.
            // Handlers receive refList itself, which is cleared as soon as they return.
            if (refList.Count > 0 && EHdetected != null)
                EHdetected(this, new EventArgs<IList<ReferenceNameEntry>>(refList));
            refList.Clear();
        }
        // контекст который идет до положения курсора
        private CodeContexts? GetContext(Point point)
        {
            // Scanning from the newest entry returns the latest context whose start the comparer
            // places at or before the point.
            for (var i = codeContext.Count - 1; i >= 0; i--)
            {
                var context = codeContext[i];
                if (comparer.Compare(context.Start, point) <= 0)
                {
                    return context.Context;
                }
            }
            return null;
        }

        public void ResetReferenceChunk()
        {
            SaveReferenceChunk();
            isStar = false;
        }

        private void Clear()
        {
            ResetReferenceChunk();
            codeContext.Clear();
        }

        /// <summary>
        /// Returns true when the list is empty or the point is not before the last start. With the
        /// last start at X=5, Y=3, the points (X=2, Y=4) and (X=5, Y=3) pass, and (X=4, Y=3) does
        /// not.
        /// </summary>
        private bool Repair(Point point)
        {
            Info last = null;
            if (codeContext.Count > 0)
                last = codeContext[codeContext.Count - 1];

            if (last != null)
            {
                if (last.Start.Y < point.Y)
                    return true;
                if (last.Start.Y == point.Y)
                    return last.Start.X <= point.X;
                return false;
            }
            return true;
        }

        private void OnAddCodeContext(CodeContexts context, Point point)
        {
            // A point earlier than the last context is ignored, not inserted.
            if (Repair(point))
                codeContext.Add(new Info { Context = context, Start = point });
        }

        /// <summary>
        /// Keeps entries with index up to length. With five entries and no args, length is 3 and
        /// only the last entry goes; args [2] keep indices 0 to 2, and [2, true] keep 0 to 1.
        /// Passing back the value from GetCountCommand keeps every entry.
        /// </summary>
        private void OnRepairCodeContext(object[] args)
        {
            int length = codeContext.Count - 2;
            if (args.Length > 0)
            {
                length = (int)args[0];
                if (args.Length > 1 && (bool)(args[1]))
                    length--;
            }
            for (int i = codeContext.Count - 1; i >= 0 && i > length; i--)
            {
                codeContext.RemoveAt(i);
            }
        }

        #endregion

        #region Auxiliary classes

        /// <summary>
        /// Mutable pair of a context and the point where it starts.
        /// </summary>
        private class Info
        {
            private CodeContexts contexts;
            public CodeContexts Context
            {
                get
                {
                    return contexts;
                }
                set
                {
                    contexts = value;
                }
            }
            private Point point;
            public Point Start
            {
                get
                {
                    return point;
                }
                set
                {
                    point = value;
                }
            }
        }

        #endregion
    }
}
