/*
 * Indexes highlight view models by highlight type and span, so the models at a text position can
 * be looked up. The types are the flag bits 1, 2, 4 and 8, giving TypeCount 4, and each bit has
 * its own sorted dictionary, created when its first span is added. Add flattens nested models and
 * stores leaf spans, Find checks a position in each dictionary whose bit the request sets, and
 * Clear drops all dictionaries.
 */
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;

namespace Ind8
{
    sealed class HighlightSpanIndex
    {
        private readonly SortedDictionary<HighlightSpan, HighlightViewModel>[] spansByType = new SortedDictionary<HighlightSpan, HighlightViewModel>[TypeCount];

        /// <summary>
        /// A model with Children adds only its children's spans, recursively, and its own Fragments
        /// are not indexed. For a leaf, adding stops at the first span already present for its
        /// type, so that fragment's remaining spans are skipped as well.
        /// </summary>
        public void Add(HighlightViewModel baseFragment)
        {
            if (baseFragment.Children != null)
            {
                foreach (HighlightViewModel child in baseFragment.Children)
                {
                    Add(child);
                }
                return;
            }
            foreach (HighlightSpan span in baseFragment.Fragments)
            {
                if (!TryAddSpan(span, baseFragment))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Returns at most one model per requested bit, in bit order, and returns null rather than
        /// an empty list when nothing matches.
        /// </summary>
        public IEnumerable<HighlightViewModel> Find(Point nameStartLocation, HighlightType requestedTypeItem)
        {
            var location = new HighlightSpan(nameStartLocation);
            var itemsToHighlight = new List<HighlightViewModel>(TypeCount);
            int num = 0;
            for (int i = 1; i < 15; i <<= 1)
            {
                SortedDictionary<HighlightSpan, HighlightViewModel> sortedDictionary = spansByType[num++];
                // The position is wrapped as a HighlightSpan and matched by the dictionary's own
                // ordering of spans.
                if (sortedDictionary != null && ((int)requestedTypeItem & i) != 0 && sortedDictionary.TryGetValue(location, out var value))
                {
                    itemsToHighlight.Add(value);
                }
            }
            if (itemsToHighlight.Count <= 0)
            {
                return null;
            }
            return itemsToHighlight;
        }

        /// <summary>
        /// A span already present keeps the existing entry and returns false, which stops Add for
        /// the current fragment.
        /// </summary>
        private bool TryAddSpan(HighlightSpan nameBounds, HighlightViewModel item)
        {
            int num = GetTypeIndex(item.Type);
            SortedDictionary<HighlightSpan, HighlightViewModel> sortedDictionary = spansByType[num];
            if (sortedDictionary == null)
            {
                sortedDictionary = new SortedDictionary<HighlightSpan, HighlightViewModel>();
                spansByType[num] = sortedDictionary;
            }
            else
            {
                if (sortedDictionary.ContainsKey(nameBounds))
                {
                    return false;
                }
            }
            sortedDictionary.Add(nameBounds, item);
            return true;
        }

        public void Clear()
        {
            for (int i = 0; i < TypeCount; i++)
            {
                spansByType[i] = null;
            }
        }

        /// <summary>
        /// The loop visits bits 1, 2, 4 and 8, so the array size is 4.
        /// </summary>
        static int CountTypes()
        {
            int num = 0;
            for (int i = 1; i < 15; i <<= 1)
            {
                num++;
            }
            return num;
        }

        /// <summary>
        /// Returns the index of the lowest of bits 1, 2, 4 and 8 set in the type. For example, a
        /// value of 6 gives index 1 through bit 2, and a value with none of these bits gives -1.
        /// </summary>
        static int GetTypeIndex(HighlightType highlightType)
        {
            int num = 0;
            for (int i = 1; i < 15; i <<= 1)
            {
                if (((int)highlightType & i) == i)
                {
                    return num;
                }
                num++;
            }
            return -1;
        }

        public HighlightSpanIndex() : base() { }

        static readonly int TypeCount = CountTypes();
    }
}
