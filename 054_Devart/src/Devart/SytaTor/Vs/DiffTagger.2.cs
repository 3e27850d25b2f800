/*
 * Supplies diff highlight tags for one text buffer and registers itself with the diff tag manager
 * under its view. SetTags replaces every tag with new ones built from line-and-column spans,
 * turning each span into buffer offsets against the current snapshot.
 */
using System;
using System.Collections;
using Microsoft.VisualStudio.Text.Tagging;
using Devart.Shell;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;

namespace Devart.SytaTor.Vs {

	internal class DiffTagger : Microsoft.VisualStudio.Text.Tagging.SimpleTagger<DiffTag>, Devart.Shell.IDiffTagger {
		private readonly ITextView textView;
		private readonly Microsoft.VisualStudio.Text.ITextBuffer buffer;
		/// <summary>
		/// Registers only when an IoC container exists and has an IDiffTagManager; the resolved
		/// service is cast to the concrete DiffTagManager.
		/// </summary>
		public DiffTagger(Microsoft.VisualStudio.Text.Editor.ITextView textView, Microsoft.VisualStudio.Text.ITextBuffer buffer) : base(buffer) {
			this.textView = textView;
			this.buffer = buffer;
			IIocContainer iocContainer = ServiceManager.TryGetService<IIocContainer>();
			if ((iocContainer != null) && iocContainer.IsRegistered<IDiffTagManager>()) {
				((Devart.SytaTor.Vs.DiffTagManager)(iocContainer.Resolve<IDiffTagManager>())).Register(textView, this);
			}
		}

		/// <summary>
		/// Removes the view's entry when the tagger is finalized, under the same container check.
		/// </summary>
		~DiffTagger() {
			IIocContainer iocContainer = ServiceManager.TryGetService<IIocContainer>();
			if ((iocContainer != null) && iocContainer.IsRegistered<IDiffTagManager>()) {
				((Devart.SytaTor.Vs.DiffTagManager)(ServiceManager.Container.Resolve<IDiffTagManager>())).Unregister(this.textView);
			}
		}

		public void SetTags(IEnumerable spans) {
			Microsoft.VisualStudio.Text.ITextSnapshot textSnapshot = this.buffer.CurrentSnapshot;
			if (textSnapshot == null) {
				return;
			}
			// Update batches the removals and additions, so the tag-change notification comes
			// after the using block ends.
			using (this.Update()) {
				// Old tags are removed first, so a call with no spans clears the view.
				base.RemoveTagSpans(p => true);
				Microsoft.VisualStudio.Text.ITextSnapshotLine line = null;
				// Caches the last line looked up; Y is the line number and X the column, and start
				// and end often share a line.
				int lastLineNumber = -1;
				int lineCount = textSnapshot.LineCount;
				// Highest valid start position; for an empty buffer this is -1, and the start is
				// then kept at zero.
				int textSnapshotLength = textSnapshot.Length - 1;
				foreach (TextSpan textSpan in spans) {
					int lineNumber = textSpan.Start.Y;
					if (lineNumber != lastLineNumber) {
						lastLineNumber = lineNumber;
						if (lineNumber < lineCount) {
							line = textSnapshot.GetLineFromLineNumber(lineNumber);
						} else {
							line = null;
						}
					}
					// Spans whose line lies past the snapshot's last line are skipped.
					if (line == null) {
						continue;
					}
					int spanStart = Math.Max(Math.Min(line.Start.Position + textSpan.Start.X, textSnapshotLength), 0);
					lineNumber = textSpan.End.Y;
					if (lineNumber != lastLineNumber) {
						lastLineNumber = lineNumber;
						if (lineNumber < lineCount) {
							line = textSnapshot.GetLineFromLineNumber(lineNumber);
						} else {
							line = null;
						}
					}
					if (line == null) {
						continue;
					}
					// The end is capped at Length; in the same example an end column of 15 becomes
					// 10, which gives a one-character tag.
					int spanEnd = Math.Min(line.Start.Position + textSpan.End.X, textSnapshotLength + 1);
					// Edge-exclusive tracking keeps text typed at either edge out of the tag.
					this.CreateTagSpan(this.buffer.CurrentSnapshot.CreateTrackingSpan(spanStart, spanEnd - spanStart, Microsoft.VisualStudio.Text.SpanTrackingMode.EdgeExclusive), new DiffTag());
				}
			}
		}
	}
}
