using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.ZalbeLia.Highlight {

	/// <summary>
	/// Contains the collection of sorted trees with highlighted containers for each highlight type.
	/// </summary>
	internal sealed class HighlightViewModelStore {
		/// <summary>
		/// One tree of highlight containers per highlight type
		/// </summary>
		private readonly SortedDictionary<HighlightSpan, HighlightViewModel>[] trees
		  = new SortedDictionary<HighlightSpan, HighlightViewModel>[TypeCount];
		#region public

		/// <summary>
		/// Adds the specified views model's children to the collection
		/// </summary>
		/// <param name="container">Container with highlight fragments</param>
		public void Add(HighlightViewModel container) {
			// Groups are flattened recursively, so only leaf models with fragments ever reach the
			// trees.
			if (container.Children != null) {
				foreach (HighlightViewModel child in container.Children)
					Add(child);
			}
			else {
				foreach (HighlightSpan fragment in container.Fragments) {
					// AddFragment always returns true, so this loop never stops early.
					if (!AddFragment(fragment, container))
						break;
				}
			}
		}

		/// <summary>
		/// Re-adds the references view model found at the specified point, keeping only the fragments that contain this point.
		/// </summary>
		/// <param name="point">Point of navigation</param>
		/// <param name="highlightType">Highlight types currently in use</param>
		public void NarrowReferences(Point point, HighlightType highlightType) {
			if (trees == null || ((int)highlightType & (int)HighlightType.Occurrences) == 0) // avoid checking for types mismatches when it's unnecessary
				return;
			// A span built from a point serves as the lookup key; the span comparer is expected to
			// treat a fragment containing the point as equal.
			HighlightSpan comparer = new HighlightSpan(point);
			SortedDictionary<HighlightSpan, HighlightViewModel> tree = trees[GetTypeIndex(HighlightType.Occurrences)];
			HighlightViewModel viewModel;

			if (tree == null || !tree.TryGetValue(comparer, out viewModel))
				return;

			// Only references fragments under the point are re-added. The stored model is
			// overwritten for those keys and its other fragments keep pointing at the old model.
			Add(HighlightViewModel.FromSpans(viewModel.Fragments.Where(s => s.ContainsPoint(point)), viewModel.Type));
		}

		/// <summary>
		/// Finds view models with containers for types which are specified and which contain at least one highlight fragment
		/// constraining the specified point
		/// </summary>
		/// <param name="point">Point to search for containers under.</param>
		/// <param name="highlightType">Type of highlight</param>
		/// <returns>Found view models, or null if there are none.</returns>
		public IEnumerable<HighlightViewModel> Find(Point point, HighlightType highlightType) {
			HighlightSpan searchSpan = new HighlightSpan(point);
			List<HighlightViewModel> resultCollection = new List<HighlightViewModel>(TypeCount);

			int i;
			int step;
			// Walks the flag bits 1, 2, 4 and 8 in step with tree indexes 0 to 3, so the bit order
			// must match GetTypeIndex.
			for (i = 0, step = 1; step < 15; step <<= 1) {
				SortedDictionary<HighlightSpan, HighlightViewModel> tree = trees[i++];
				HighlightViewModel viewModel;
				if (tree == null || ((int)highlightType & step) == 0 || !tree.TryGetValue(searchSpan, out viewModel))
					continue;

				resultCollection.Add(viewModel);
			}

			// Callers test for null, so an empty result is reported as null rather than as an
			// empty list.
			return resultCollection.Count > 0 ? resultCollection : null;

		}

		/// <summary>
		/// Empties all trees of highlights
		/// </summary>
		public void Clear() {
			for (int i = 0; i < TypeCount; i++) {
				// Trees are dropped rather than emptied; AddFragment recreates them lazily and
				// every reader checks for null.
				trees[i] = null;
			}
		}
		#endregion

		#region private

		/// <summary>
		/// Adds the base container model to a tree that corresponds to the container type
		/// </summary>
		/// <param name="span">Fragment to use as the key.</param>
		/// <param name="container">Container that holds the fragment.</param>
		/// <returns>Always true.</returns>
		private bool AddFragment(HighlightSpan span, HighlightViewModel container) {
			int index = GetTypeIndex(container.Type);
			SortedDictionary<HighlightSpan, HighlightViewModel> tree = trees[index];
			if (tree == null) {
				tree = new SortedDictionary<HighlightSpan, HighlightViewModel>();
				trees[index] = tree;
			}

			// The indexer overwrites a fragment key that is already present, so the last container
			// added for a given span wins.
			tree[span] = container;
			return true;
		}
		#endregion

		#region static
		/// <summary>
		/// Four, one per bit below 15.
		/// </summary>
		private static readonly int TypeCount = GetTypeCount();
		private static int GetTypeCount() {
			int i = 0;
			for (int step = 1; step < 15; step <<= 1)
				++i;

			return i;
		}

		/// <summary>
		/// Returns the index of the lowest set bit, so a combined type maps to its lowest flag. It
		/// returns -1 for None, and that would fail as an array index.
		/// </summary>
		private static int GetTypeIndex(HighlightType type) {
			int i = 0;
			for (int step = 1; step < 15; step <<= 1) {
				if (((int)type & step) == step) {
					return i;
				}

				++i;
			}

			return -1;
		}

		#endregion
	}
}
