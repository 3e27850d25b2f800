using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Language.StandardClassification;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Classification;

namespace ClassificationSupport
{
	/// <summary>
	/// Colours an exception's text as the profiler formats it: a label that starts a line (the
	/// text up to its first colon) as a keyword, stack lines ("at ...") as comments.
	/// </summary>
	internal sealed class ExceptionClassifier : IClassifier
	{
		private readonly ITextBuffer buffer;
		private readonly IStandardClassificationService classifications;

		internal ExceptionClassifier(ITextBuffer buffer, IStandardClassificationService classifications)
		{
			this.buffer = buffer;
			this.classifications = classifications;
		}

		public event EventHandler<ClassificationChangedEventArgs> ClassificationChanged { add { } remove { } }

		public IList<ClassificationSpan> GetClassificationSpans(SnapshotSpan span)
		{
			var spans = new List<ClassificationSpan>();
			ITextSnapshot snapshot = span.Snapshot;
			int first = snapshot.GetLineNumberFromPosition(span.Start.Position);
			int last = snapshot.GetLineNumberFromPosition(Math.Max(span.Start.Position, span.End.Position - 1));
			for (int i = first; i <= last; i++)
			{
				ITextSnapshotLine line = snapshot.GetLineFromLineNumber(i);
				string text = line.GetText();
				string trimmed = text.TrimStart();
				int indent = text.Length - trimmed.Length;
				if (trimmed.StartsWith("at ", StringComparison.Ordinal))
					spans.Add(new ClassificationSpan(new SnapshotSpan(snapshot, line.Start.Position + indent, trimmed.Length), classifications.Comment));
				else
				{
					int colon = trimmed.IndexOf(':');
					if (colon > 0)
						spans.Add(new ClassificationSpan(new SnapshotSpan(snapshot, line.Start.Position + indent, colon + 1), classifications.Keyword));
				}
			}
			return spans;
		}
	}
}
