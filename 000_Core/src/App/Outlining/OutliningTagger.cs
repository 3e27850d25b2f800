using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Tagging;

namespace App.Outlining
{
	/// <summary>
	/// Folds an exception's text: each run of lines indented deeper than the line before it (a
	/// stack trace, an inner exception) is a region that collapses under that line.
	/// </summary>
	internal sealed class OutliningTagger : ITagger<IOutliningRegionTag>
	{
		private readonly ITextBuffer buffer;

		internal OutliningTagger(ITextBuffer buffer)
		{
			this.buffer = buffer;
			buffer.Changed += (sender, e) =>
			{
				var handler = TagsChanged;
				if (handler != null)
					handler(this, new SnapshotSpanEventArgs(new SnapshotSpan(e.After, 0, e.After.Length)));
			};
		}

		public event EventHandler<SnapshotSpanEventArgs> TagsChanged;

		public IEnumerable<ITagSpan<IOutliningRegionTag>> GetTags(NormalizedSnapshotSpanCollection spans)
		{
			var tags = new List<ITagSpan<IOutliningRegionTag>>();
			if (spans.Count == 0)
				return tags;
			ITextSnapshot snapshot = spans[0].Snapshot;
			for (int i = 0; i < snapshot.LineCount - 1; i++)
			{
				int indent = Indent(snapshot.GetLineFromLineNumber(i).GetText());
				int end = i;
				while (end + 1 < snapshot.LineCount && Indent(snapshot.GetLineFromLineNumber(end + 1).GetText()) > indent)
					end++;
				if (end == i)
					continue;
				ITextSnapshotLine head = snapshot.GetLineFromLineNumber(i);
				var region = new SnapshotSpan(head.End, snapshot.GetLineFromLineNumber(end).End);
				if (spans.IntersectsWith(new NormalizedSnapshotSpanCollection(region)))
					tags.Add(new TagSpan<IOutliningRegionTag>(region, new OutliningRegionTag(false, false, "...", region.GetText())));
			}
			return tags;
		}

		private static int Indent(string line)
		{
			return line.Trim().Length == 0 ? int.MaxValue : line.Length - line.TrimStart().Length;
		}
	}
}
