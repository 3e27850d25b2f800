/*
 * Indexes highlight view models by span in four sorted dictionaries, one for each highlight flag
 * value 1, 2, 4 and 8, so the highlights at a point can be found by type. Add flattens a view
 * model tree and files each leaf fragment under the slot of its type's lowest set flag, creating
 * that dictionary on first use. GetHighlightsAt and AddAt look up by a span built from the point
 * alone, so a hit depends on how HighlightSpan orders that span against the stored ones. Clear
 * drops every dictionary, and later adds recreate them.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;

namespace gp
{
	internal sealed class DocItemHighlightingController
	{
		// Fields
		private static readonly int SlotCount = CountSlots();

		private readonly SortedDictionary<HighlightSpan, HighlightViewModel>[] spansByType = new SortedDictionary<HighlightSpan, HighlightViewModel>[SlotCount];

		// Methods
		public void Add(HighlightViewModel a)
		{
			// Only leaf models, which have no children, are stored; a parent just recurses into
			// each child.
			if (object.Equals(a.Children, null))
			{
				HighlightSpan[] fragments = a.Fragments;
				for (int i = 0; i < fragments.Length; i++)
				{
					if (!AddSpan(fragments[i], a))
					{
						break;
					}
				}
				return;
			}
			HighlightViewModel[] children = a.Children;
			for (int j = 0; j < children.Length; j++)
			{
				Add(children[j]);
			}
		}

		public void AddAt(Point a, HighlightType c)
		{
			if (spansByType == null || (c & HighlightType.Keyword) == 0)
			{
				return;
			}
			HighlightSpan highlightSpan = new HighlightSpan(a, HighlightIntensity.None, SpanPosition.Whole, NavigationTarget.None);
			SortedDictionary<HighlightSpan, HighlightViewModel> spans = spansByType[GetSlotIndex(HighlightType.Keyword)];
			HighlightViewModel value;
			if (spans != null && spans.TryGetValue(highlightSpan, out value))
			{
				// Re-adds only the keyword fragments that contain the point, under the found
				// model's type, which replaces the stored entries for those fragments.
				Add(HighlightViewModel.FromSpans(value.Fragments.Where((HighlightSpan s) => s.ContainsPoint(a)), value.Type));
			}
		}

		public IEnumerable<HighlightViewModel> GetHighlightsAt(Point a, HighlightType c)
		{
			HighlightSpan item = new HighlightSpan(a, HighlightIntensity.None, SpanPosition.Whole, NavigationTarget.None);
			List<HighlightViewModel> list = new List<HighlightViewModel>(SlotCount);
			int num = 0;
			for (int num2 = 1; num2 < 15; num2 <<= 1)
			{
				SortedDictionary<HighlightSpan, HighlightViewModel> sortedDictionary = spansByType[num++];
				if (sortedDictionary != null && c.HasFlag((HighlightType)num2) && sortedDictionary.TryGetValue(item, out var value))
				{
					list.Add(value);
				}
			}
			// No match gives null, not an empty list.
			if (list.Count <= 0)
			{
				return null;
			}
			return list;
		}

		public void Clear()
		{
			for (int i = 0; i < SlotCount; i++)
			{
				spansByType[i] = null;
			}
		}

		private bool AddSpan(HighlightSpan a, HighlightViewModel c)
		{
			// The type needs one of the flags 1, 2, 4 or 8, or the index is -1; a type valued 6
			// has 2 as its lowest flag and goes to slot 1.
			int num = GetSlotIndex(c.Type);
			SortedDictionary<HighlightSpan, HighlightViewModel> sortedDictionary = spansByType[num];
			if (sortedDictionary == null)
			{
				sortedDictionary = (spansByType[num] = new SortedDictionary<HighlightSpan, HighlightViewModel>());
			}
			sortedDictionary[a] = c;
			return true;
		}

		private static int CountSlots()
		{
			int result = 0;
			for (int i = 1; i < 15; i <<= 1)
			{
				result++;
			}
			return result;
		}

		private static int GetSlotIndex(HighlightType a)
		{
			int num = 0;
			for (int i = 1; i < 15; i <<= 1)
			{
				if (a.HasFlag((HighlightType)i))
				{
					return num;
				}
				num++;
			}
			return -1;
		}
	}
}
