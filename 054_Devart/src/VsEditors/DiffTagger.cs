/*
 * Maintains diff highlight tags on a text buffer, converting line/column spans into tracking spans
 * on the current snapshot. The constructor registers the tagger for its view with the
 * DiffTagManager resolved from the IoC container, and the finalizer unregisters that view. SetTags
 * replaces every existing tag inside one batched update.
 */
using System;
using System.Collections;
using Devart.SytaTor.Vs;
using Devart.Shell;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Tagging;

namespace VsEditors
{
    internal class DiffTagger : SimpleTagger<DiffTag>, IDiffTagger
    {
        private readonly ITextView textView;
        private readonly ITextBuffer textBuffer;

        public DiffTagger(ITextView view, ITextBuffer buffer)
          : base(buffer)
        {
            this.textView = view;
            this.textBuffer = buffer;
            // Registration is skipped when no container exists or IDiffTagManager is not
            // registered. The cast requires the resolved manager to be a DiffTagManager.
            IIocContainer iiocContainer = ServiceManager.TryGetService<IIocContainer>();
            if (iiocContainer == null || !iiocContainer.IsRegistered<IDiffTagManager>())
                return;
            ((DiffTagManager)iiocContainer.Resolve<IDiffTagManager>()).Register(view, (IDiffTagger)this);
        }

        /// <summary>
        /// Runs on the finalizer thread and unregisters only if the manager registration still
        /// exists.
        /// </summary>
        ~DiffTagger()
        {
            IIocContainer iiocContainer = ServiceManager.TryGetService<IIocContainer>();
            if (iiocContainer == null || !iiocContainer.IsRegistered<IDiffTagManager>())
                return;
            ((DiffTagManager)ServiceManager.Container.Resolve<IDiffTagManager>()).Unregister(this.textView);
        }

        /// <summary>
        /// Every element of spans must be a TextSpan, or the foreach cast throws. Y is a line
        /// number and X is a column within that line.
        /// </summary>
        public void SetTags(IEnumerable spans)
        {
            ITextSnapshot currentSnapshot = this.textBuffer.CurrentSnapshot;
            if (currentSnapshot == null)
                return;
            using (this.Update())
            {
                // All old tags are removed first. The Update scope batches the removals and
                // additions into one change.
                this.RemoveTagSpans((Predicate<TrackingTagSpan<DiffTag>>)(_ => true));
                ITextSnapshotLine textSnapshotLine = (ITextSnapshotLine)null;
                // num1 caches the line number last looked up, so consecutive spans on the same
                // line reuse textSnapshotLine. Start and end lookups share this cache.
                int num1 = -1;
                int lineCount = currentSnapshot.LineCount;
                // num2 is the last valid character position. For an empty buffer it is -1, which
                // the Max(..., 0) below turns into 0.
                int num2 = currentSnapshot.Length - 1;
                foreach (TextSpan textSpan in spans)
                {
                    int y = textSpan.Start.Y;
                    if (y != num1)
                    {
                        num1 = y;
                        // A line number at or beyond LineCount yields null, and the span is
                        // dropped.
                        textSnapshotLine = lineCount <= y ? (ITextSnapshotLine)null : currentSnapshot.GetLineFromLineNumber(y);
                    }
                    if (textSnapshotLine != null)
                    {
                        // Example: a line starting at 40 with X=5 gives 45. An X past the buffer
                        // end is clamped to num2.
                        int position1 = Math.Max(Math.Min(textSnapshotLine.Start.Position + textSpan.Start.X, num2), 0);
                        int y2 = textSpan.End.Y;
                        if (y2 != num1)
                        {
                            num1 = y2;
                            // If the end line is past the last line, the whole span is skipped.
                            textSnapshotLine = lineCount <= y2 ? (ITextSnapshotLine)null : currentSnapshot.GetLineFromLineNumber(y2);
                        }
                        if (textSnapshotLine != null)
                        {
                            // Example: an end line starting at 40 with X=12 gives 52, so the tag
                            // covers 7 characters from 45. The end is clamped to the buffer
                            // length.
                            int position2 = Math.Min(textSnapshotLine.Start.Position + textSpan.End.X, num2 + 1);
                            // EdgeInclusive makes the tag grow when text is inserted at either
                            // edge.
                            this.CreateTagSpan(this.textBuffer.CurrentSnapshot.CreateTrackingSpan(position1, position2 - position1, SpanTrackingMode.EdgeInclusive), new DiffTag());
                        }
                    }
                }
            }
        }
    }
}
