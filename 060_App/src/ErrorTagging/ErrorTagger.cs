/*
 * Supplies syntax-error tags to the Visual Studio editor for one text buffer. UpdateErrors stores
 * the latest error tokens and, when the array reference changes, raises TagsChanged over the whole
 * snapshot so the editor asks GetTags again.
 */
using Devart.LinqInsight;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Tagging;
using System;
using System.Collections.Generic;

namespace ErrorTagging
{
	internal sealed class ErrorTagger : ITagger<ErrorTag>
	{
		private ITextBuffer buffer;

		private ErrorToken[] errors;

		public event EventHandler<SnapshotSpanEventArgs> TagsChanged;

		internal ErrorTagger(ITextBuffer buffer)
		{
			this.buffer = buffer;
		}

		internal void UpdateErrors(ErrorToken[] errors)
		{
			// Reference comparison: passing the same array again, even with changed contents,
			// raises no event.
			bool flag = this.errors != errors;
			this.errors = errors;
			if (flag && this.TagsChanged != null)
			{
				this.TagsChanged(this, new SnapshotSpanEventArgs(new SnapshotSpan(this.buffer.CurrentSnapshot, 0, this.buffer.CurrentSnapshot.Length)));
			}
		}

		public IEnumerable<ITagSpan<ErrorTag>> GetTags(NormalizedSnapshotSpanCollection spans)
		{
			List<ITagSpan<ErrorTag>> list = new List<ITagSpan<ErrorTag>>();
			if (this.errors != null && this.errors.Length != 0)
			{
				foreach (SnapshotSpan current in spans)
				{
					ErrorToken[] array = this.errors;
					for (int i = 0; i < array.Length; i++)
					{
						ErrorToken errorToken = array[i];
						// Only tokens wholly inside a requested span are tagged, e.g. a token at 8
						// with length 4 is skipped for a span from 0 to 10.
						if (current.Start.Position <= errorToken.Position && errorToken.Position + errorToken.Length <= current.End.Position)
						{
							list.Add(new TagSpan<ErrorTag>(new SnapshotSpan(current.Snapshot, errorToken.Position, errorToken.Length), new ErrorTag("syntax error", errorToken.Message)));
						}
					}
				}
			}
			return list;
		}
	}
}
