/*
 * Drives a find over a query result grid. StartSearch cancels any search still running and scans
 * the grid's columns and storage with a ListSearcher. It hands the matches to a FilterMatcher for
 * highlighting and jumps to the first one. NextResult and PrevResult then step a zero-based cursor
 * through the match list, moving the grid's current cell and refreshing the "n of m" count text.
 * The grid must be assigned through QueryResultGrid before any search, and Close tears the model
 * down and raises Closed.
 */
#pragma warning disable CS1591

namespace Devart.SytaTor.ZalbeLia.Integration.PlugIns
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Threading;
	using Devart.SytaTor.Integration.Interfaces;
	using Devart.SytaTor.ZalbeLia;

	[LicenseProvider(typeof(Devart.SytaTor.Licensing.SytaTorProvider))]
	public class FilterViewModel : IDisposable
	{
		private FilterMatcher _filterMatcher;
		/// <summary>
		/// Non-null only while a search is running; its presence tells the next StartSearch that an
		/// earlier run must be cancelled first.
		/// </summary>
		private CancellationTokenSource _cancellationTokenSource;
		private IQueryResultGrid _queryResultGrid;
		private EventHandler _Closed;

		private FilterView _View;

		private IList<SearchMatch> _searchResult;
		/// <summary>
		/// Zero-based index into SearchResult; reset to -1 by each new search so the first
		/// NextResult lands on index 0.
		/// </summary>
		private int _currentResult;

		static FilterViewModel()
		{
			LicenseManager.Validate(typeof(FilterViewModel));
		}

		public FilterViewModel()
		{
			this.SearchEnabled = true;
		}

		public event EventHandler Closed
		{
			// Lock-free subscribe: combine with the delegate just read and swap it in only if
			// _Closed still holds that delegate, retrying when another thread changed it in
			// between.
			add
			{
				EventHandler handler = _Closed;
				EventHandler assumed;
				do
				{
					assumed = handler;
					var desired = (EventHandler)Delegate.Combine(assumed, value);
					handler = System.Threading.Interlocked.CompareExchange(ref _Closed, desired, assumed);
				}
				while (handler != assumed);
			}
			// Same compare-and-swap retry as add, removing the handler instead of combining it.
			remove
			{
				EventHandler handler = _Closed;
				EventHandler assumed;
				do
				{
					assumed = handler;
					var desired = (EventHandler)Delegate.Remove(assumed, value);
					handler = System.Threading.Interlocked.CompareExchange(ref _Closed, desired, assumed);
				}
				while (handler != assumed);
			}
		}

		public virtual bool MatchCase { get; set; }
		public virtual bool MatchWholeWord { get; set; }
		public virtual bool RegEx { get; set; }

		public virtual string SearchText { get; set; }
		public virtual string CountText { get; set; }
		public virtual bool Waiting { get; set; }
		public virtual bool InvalidSearch { get; set; }
		public virtual bool SearchEnabled { get; set; }
		public virtual int Progress { get; set; }

		public virtual bool CanPrevResult { get; set; }
		public virtual bool CanNextResult { get; set; }

		public virtual int BottomPadding { get; set; }

		internal IQueryResultGrid QueryResultGrid
		{
			get { return _queryResultGrid; }
			set
			{
				// Detach from the previous grid before attaching to the new one, so replacing the
				// grid doesn't leave the old grid still calling these handlers.
				if (_queryResultGrid != null)
				{
					_queryResultGrid.Keyboard.StandardKeyProcessing -= this.OnKeyboard_StandardKeyProcessing;
					_queryResultGrid.Columns.ColumnsReordered -= this.OnColumns_ColumnsReordered;
					_queryResultGrid.BottomPaddingChanged -= this.OnGrid_BottomPaddingChanged;
				}

				_queryResultGrid = value;
				_queryResultGrid.Keyboard.StandardKeyProcessing += this.OnKeyboard_StandardKeyProcessing;
				_queryResultGrid.Columns.ColumnsReordered += this.OnColumns_ColumnsReordered;
				_queryResultGrid.BottomPaddingChanged += this.OnGrid_BottomPaddingChanged;
			}
		}

		internal FilterView View
		{
			get { return _View; }
			set { _View = value; }
		}


		private IList<SearchMatch> SearchResult
		{
			get { return _searchResult; }
			set { _searchResult = value; }
		}

		private int CurrentResult
		{
			get { return _currentResult; }
			set { _currentResult = value; }
		}

		private bool HaveSearchResult()
		{
			return SearchResult != null && SearchResult.Count > 0;
		}

		public void Dispose()
		{
			if (_queryResultGrid != null)
			{
				if (_queryResultGrid.Keyboard != null)
				{
					_queryResultGrid.Keyboard.StandardKeyProcessing -= this.OnKeyboard_StandardKeyProcessing;
				}

				if (_queryResultGrid.Columns != null)
				{
					_queryResultGrid.Columns.ColumnsReordered -= this.OnColumns_ColumnsReordered;
				}
			}

			if (_filterMatcher != null)
			{
				_filterMatcher.Dispose();
				_filterMatcher = null;
			}

			if (SearchResult != null)
			{
				SearchResult.Clear();
				SearchResult = null;
			}
		}

		/// <summary>
		/// Advances the cursor but clamps at the last match, so at the end it reselects the same
		/// cell; with 3 matches, -1 becomes 0 and shows "1 of 3", while 2 stays 2. Expects
		/// SearchResult to hold at least one match.
		/// </summary>
		public void NextResult()
		{
			if (CurrentResult + 1 < SearchResult.Count)
			{
				CurrentResult++;
			}

			SelectCurrentResult(SearchResult[CurrentResult]);
		}

		/// <summary>
		/// Mirror of NextResult that stops at index 0 rather than wrapping to the end.
		/// </summary>
		public void PrevResult()
		{
			if (CurrentResult > 0)
			{
				CurrentResult--;
			}

			SelectCurrentResult(SearchResult[CurrentResult]);
		}

		public async void StartSearch()
		{
			// A previous search is still running: cancel it and poll every 100 ms until its
			// finally block clears Waiting, with SearchEnabled off meanwhile, so the old run
			// finishes before the new one starts.
			if (_cancellationTokenSource != null)
			{
				SearchEnabled = false;

				_cancellationTokenSource.Cancel();

				while (Waiting)
				{
					await System.Threading.Tasks.Task.Delay(100);
				}

				SearchEnabled = true;
			}

			CurrentResult = -1;

			// Empty text clears the match list and removes highlighting instead of searching.
			if (string.IsNullOrEmpty(SearchText))
			{
				SearchResult = null;

				if (_filterMatcher != null)
				{
					_filterMatcher.HighlightSpanList(null);
				}
			}
			else
			{
				// The matcher is created on the first non-empty search and kept until Dispose.
				if (_filterMatcher == null)
				{
					_filterMatcher = new FilterMatcher(QueryResultGrid);
				}

				Waiting = true;

				_cancellationTokenSource = new CancellationTokenSource();

				try
				{
					var searcher = new ListSearcher();
					searcher.Progress += OnProgress;
					searcher.MatchCase = MatchCase;
					searcher.MatchWholeWord = MatchWholeWord;
					searcher.RegEx = RegEx;

					// Progress reports flow to OnProgress, and the token lets a later StartSearch
					// or CancelSearch stop this run.
					var searchResult = await searcher.EvaluateAsync(SearchText, new OwnDataIterator(QueryResultGrid.Columns, QueryResultGrid.GridStorage), _cancellationTokenSource.Token);

					SearchResult = searchResult;

					_filterMatcher.HighlightSpanList(SearchResult);

					// auto jump to first result
					if (HaveSearchResult())
					{
						NextResult();
					}
				}
				finally
				{
					// Runs even when the search is cancelled or throws, so Waiting drops and a
					// StartSearch polling on it can proceed.
					_cancellationTokenSource.Dispose();
					_cancellationTokenSource = null;

					Waiting = false;
				}
			}

			// Marks text that produced no matches; empty text is not flagged.
			InvalidSearch = !string.IsNullOrEmpty(SearchText) && !HaveSearchResult();

			DisplaySearchResult();
		}

		public void CancelSearch()
		{
			// Clearing SearchText first means a StartSearch issued afterwards takes the empty-text
			// path.
			SearchText = null;

			if (_cancellationTokenSource != null)
			{
				_cancellationTokenSource.Cancel();
			}
		}

		public void Close()
		{
			View.Close();
			// Dispose runs before Closed is raised, so handlers see a model already detached from
			// the grid's keyboard and columns.
			this.Dispose();

			if (_Closed != null)
			{
				_Closed(this, EventArgs.Empty);
			}
		}

		protected void OnMatchCaseChanged()
		{
			StartSearch();
		}

		protected void OnMatchWholeWordChanged()
		{
			StartSearch();
		}

		protected void OnRegExChanged()
		{
			StartSearch();
		}

		private void SelectCurrentResult(SearchMatch spans)
		{
			QueryResultGrid.Selection.SetCurrentCell(spans.GetRowIndex(), spans.GetColumnIndex());
			QueryResultGrid.ScrollManager.EnsureCellIsVisible(spans.GetRowIndex(), spans.GetColumnIndex());

			DisplaySearchResult();
		}

		private void DisplaySearchResult()
		{
			// Both navigation flags depend only on whether matches exist, since Next and Prev
			// clamp at the ends rather than fail.
			CanPrevResult = HaveSearchResult();
			CanNextResult = HaveSearchResult();

			if (HaveSearchResult())
			{
				// CountText shows the one-based position, so index 0 of 5 matches reads "1 of 5".
				int currentSpanIndex = CurrentResult + 1;
				CountText = string.Format("{0} of {1}", currentSpanIndex, SearchResult.Count);
			}
			else
			{
				CountText = String.Empty;
			}
		}

		private void OnProgress(object sender, Devart.SytaTor.ProgressEventArgs e)
		{
			Progress = (int)e.Progress;
		}

		private void OnColumns_ColumnsReordered(object sender, EventArgs e)
		{
			// Column order feeds the iterator built from QueryResultGrid.Columns, so a reorder
			// reruns the search.
			StartSearch();
		}

		private void OnKeyboard_StandardKeyProcessing(object sender, StandardKeyProcessingEventArgs e)
		{
			// The grid's standard key processing is allowed only while the filter view is not
			// active.
			e.ShouldHandle = !View.Active;
		}

		private void OnGrid_BottomPaddingChanged(object sender, EventArgs e)
		{
			BottomPadding = QueryResultGrid.BottomPadding;
		}
	}
}
