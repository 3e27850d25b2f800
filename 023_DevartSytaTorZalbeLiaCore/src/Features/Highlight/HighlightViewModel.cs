/*
 * A node in a tree of highlights: either a leaf holding spans and a highlight type, created by
 * FromSpans, or a container of child nodes with the nulls filtered out.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight
{
	public sealed class HighlightViewModel
	{
		private readonly IEnumerable<HighlightViewModel> _children;
		private readonly IEnumerable<HighlightSpan> _fragments;
		private readonly HighlightType _type;

		public static HighlightViewModel FromSpans(IEnumerable<HighlightSpan> spans, HighlightType type)
		{
			List<HighlightSpan> fragments = spans?.ToList();
			// Null input gives null; so do zero or one spans unless the type is Occurrences, which
			// is accepted even with no spans.
			return fragments == null || fragments.Count <= 1 && type != HighlightType.Occurrences ? null : new HighlightViewModel(fragments, type);
		}
		public HighlightViewModel(params HighlightViewModel[] children)
			: this((IEnumerable<HighlightViewModel>)children)
		{
		}
		public HighlightViewModel(IEnumerable<HighlightViewModel> children)
		{
			// Where is deferred, so the null filter runs again on each enumeration over the
			// sequence passed in.
			_children = children.Where(m => m != null);
		}

		private HighlightViewModel(IEnumerable<HighlightSpan> fragments, HighlightType type)
		{
			_fragments = fragments;
			_type = type;
		}

		public IEnumerable<HighlightViewModel> Children => _children;
		public IEnumerable<HighlightSpan> Fragments => _fragments;
		public HighlightType Type => _type;
		/// <summary>The insert markers' spans, each with the index of its group in Groups (IInsertMarkersDataProvider).</summary>
		public List<HighlightViewModelItem> Items { get; set; }
		public List<HighlightViewModelGroup> Groups { get; set; }
	}
}
