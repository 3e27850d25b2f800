/*
 * Keeps a set of diff highlight tags over a text buffer and rebuilds them from a collection of
 * row/column spans. The constructor registers the tagger with the diff tag manager for its text
 * view, if the IoC container has one registered, and the finalizer unregisters it by that view.
 * SetTags drops every existing tag and turns each span into a tracking span on the current
 * snapshot, all inside one batched update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Text.Editor;
using Devart.Shell;
using System.Collections;
using Devart.UI.Editor;
using Devart.Shell.Vs;
using Devart.UI.Editor.WPF;

namespace Devart.SytaTor.Vs
{
	internal class DiffTagger : SimpleTagger<DiffTag>, IDiffTagger
	{
		private readonly ITextView _textView;
		private readonly ITextBuffer _sourceBuffer;

		public DiffTagger(ITextView textView, ITextBuffer sourceBuffer)
			: base(sourceBuffer)
		{
			_textView = textView;
			_sourceBuffer = sourceBuffer;

			IIocContainer container = ServiceManager.TryGetService<IIocContainer>();
			if (container != null && container.IsRegistered<IDiffTagManager>())
			{
				((DiffTagManager)container.Resolve<IDiffTagManager>()).RegisterTagger(textView, this);
			}
		}

		~DiffTagger()
		{
			IIocContainer container = ServiceManager.TryGetService<IIocContainer>();
			if (container != null && container.IsRegistered<IDiffTagManager>())
			{
				((DiffTagManager)ServiceManager.Container.Resolve<IDiffTagManager>()).UnregisterTagger(this._textView);
			}
		}

		public void SetTags(System.Collections.IEnumerable lines)
		{
			ITextSnapshot snapshot = _sourceBuffer.CurrentSnapshot;
			if (snapshot == null)
				return;

			using (Update())
			{
				// Every old tag is removed first, so each call fully replaces the set instead of
				// adding to it.
				RemoveTagSpans(delegate(TrackingTagSpan<DiffTag> tagSpan) { return true; });

				ITextSnapshotLine line = null;
				// Caches the last fetched row so that spans on the same line as the one before
				// reuse the snapshot line instead of looking it up again.
				int lastLine = -1;
				int lineCount = snapshot.LineCount;
				// The last valid character offset; a start position is clamped into 0..textLength,
				// and an end position is capped at textLength + 1.
				int textLength = snapshot.Length - 1;

				foreach (TextSpan span in lines)
				{
					int lineNumber = span.Start.Y;
					if (lineNumber != lastLine)
					{
						lastLine = lineNumber;
						// Rows at or past the snapshot's line count give a null line, so that span
						// is skipped without a tag.
						if (lineNumber < lineCount)
							line = snapshot.GetLineFromLineNumber(lineNumber);
						else
							line = null;
					}
					if (line != null)
					{
						// Example: a line starting at offset 100 with Start.X 5 gives 105; in a
						// 50-character snapshot this clamps to 49.
						int start = Math.Max(Math.Min(line.Start.Position + span.Start.X, textLength), 0);
						lineNumber = span.End.Y;
						if (lineNumber != lastLine)
						{
							lastLine = lineNumber;
							if (lineNumber < lineCount)
								line = snapshot.GetLineFromLineNumber(lineNumber);
							else
								line = null;
						}
						if (line != null)
						{
							// The end is capped at the snapshot length, so a column past the end
							// of the text cannot make the span overrun the buffer.
							int end = Math.Min(line.Start.Position + span.End.X, textLength + 1);
							this.CreateTagSpan(_sourceBuffer.CurrentSnapshot.CreateTrackingSpan(start, end - start, SpanTrackingMode.EdgeInclusive), new DiffTag());
						}
					}
				}
			}
		}
	}

}
