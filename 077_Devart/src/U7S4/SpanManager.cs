/*
 * Moves the spans of search results as text is inserted or deleted, and relays source position
 * changes to the parent editor. On each notification, Notification syncs sizes if the position
 * changed and forwards position-change args to CodeEditor.SourceTextChanged. It then records the
 * kind of change in TextChangedReason and adjusts every result that is not hidden. Deletions that
 * swallow a result mark it Hide, and hidden results are never adjusted again. After Dispose,
 * notifications are ignored.
 */
using System;
using System.Collections.Generic;
using Devart.Shell.Common.Text;
using VelneNo.Common;
using VelneNo.Editor.TextSource;
using VelneNo.Editor;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Common;
using Wintellect.PowerCollections;

namespace U7S4
{
	/// <summary>
	/// Keeps search results in place while the source text changes
	/// </summary>
	internal class SpanManager : IDisposable, INotifier
	{
		#region Private members

		private bool _disposed = false;
		private SourceTextManager _parent;
		/// <summary>
		/// Held by reference, as given to SetSearchResults. The loop casts each entry to
		/// SearchResult.
		/// </summary>
		private IList<ISearchResult> _searchResults;
		#endregion

		#region Public methods

		public void SetSearchResults(IList<ISearchResult> results)
		{
			_searchResults = results;
		}
		#endregion
		#region Private methods

		private static Point GetMaxX(Point spanPoint, int deltaX, int deltaY, Point modifiedPoint)
		{
			bool sameLine = (modifiedPoint.Y == spanPoint.Y);
			spanPoint.Offset((sameLine) ? deltaX : 0, deltaY);
			return spanPoint;
		}

		private static void AdjustSearchResult(SearchResult searchResult, Point modifiedPoint, int deltaX, int deltaY, UpdateReason reason)
		{
			int intersectResult;
			// For inserts and line breaks, a positive intersect leaves the span alone. A negative
			// one moves both ends, and zero moves only the end.
			switch (reason)
			{
				case UpdateReason.Break:
				case UpdateReason.Insert:
				case UpdateReason.InsertBlock:
					intersectResult = searchResult.TextSpan.GetIntersect(modifiedPoint);
					if (intersectResult > 0) // Intercept...
						return;
					if (intersectResult < 0)
						searchResult.TextSpan.Start = GetMaxX(searchResult.TextSpan.Start, deltaX, deltaY, modifiedPoint);
					searchResult.TextSpan.End = GetMaxX(searchResult.TextSpan.End, deltaX, deltaY, modifiedPoint);
					break;
				default:
					// Rebuilds the removed range from the edit point and the deltas. For example,
					// point (2,5) with deltaX -3 and deltaY 0 gives (2,5)-(5,5).
					TextSpan newSpan = new TextSpan(modifiedPoint, new Point(modifiedPoint.X - deltaX, modifiedPoint.Y - deltaY));
					intersectResult = newSpan.GetIntersect(searchResult.TextSpan.End);
					// A result ending exactly where the removed range starts keeps its span. It is
					// hidden only if it was Undefined and covers fewer lines than the removal.
					if (intersectResult == 0 && newSpan.Start == searchResult.TextSpan.End)
					{
						if (searchResult.State == SearchResultState.Undefined)
							if (searchResult.TextSpan.Size.Height < newSpan.Size.Height)
								searchResult.State = SearchResultState.Hide;
						return;
					}

					if (intersectResult < 0)
						return;
					int intersectStart = newSpan.GetIntersect(searchResult.TextSpan.Start);
					if (intersectStart > 0)
					{
						searchResult.TextSpan.Start = GetMaxX(searchResult.TextSpan.Start, deltaX, deltaY, modifiedPoint);
						searchResult.TextSpan.End = GetMaxX(searchResult.TextSpan.End, deltaX, deltaY, modifiedPoint);
						return;
					}
					Point searchResultStart = searchResult.TextSpan.Start;
					Point searchResultEnd = searchResult.TextSpan.End;


					if (intersectStart < 0)
					{
						if (intersectResult == 0)
							searchResultEnd = newSpan.Start;
						else
							searchResultEnd = GetMaxX(searchResult.TextSpan.End, deltaX, deltaY, modifiedPoint);
					}
					else
					{
						// When the removal starts inside the result, the result is hidden if the
						// removal covers more lines than it does. Otherwise it collapses to column
						// 0 of its start line.
						searchResult.State = (searchResult.TextSpan.Size.Height >= newSpan.Size.Height) ?
							SearchResultState.Undefined : SearchResultState.Hide;
						if (searchResult.State == SearchResultState.Undefined)
						{
							searchResultStart.X = 0;
							searchResultEnd = searchResultStart;
						}

					}
					searchResult.TextSpan.Start = searchResultStart;
					searchResult.TextSpan.End = searchResultEnd;
					break;
			}
		}
		#endregion
		public SpanManager(SourceTextManager parent)
		{
			_parent = parent;
		}
		#region INotifier Members

		public void Notification(object sender, EventArgs e)
		{
			if (_disposed || (_parent.ParentEditor == null))
				return;

			if ((_parent.Source.State & (NotifyState.PositionChanged)) != 0)
				_parent.SyncSizes();

			PositionChangedEventArgs sourcePositionChangedEvtArgs = e as PositionChangedEventArgs;

			if (sourcePositionChangedEvtArgs != null)
			{
				var se = _parent.ParentEditor as CodeEditor;
				se.SourceTextChanged(_parent.ParentEditor, sourcePositionChangedEvtArgs);

				if (sourcePositionChangedEvtArgs.Reason == UpdateReason.Insert)
				{
					_parent.TextChangedReason = _parent.TextChangedReason | TextChangedReason.Insert;
				}
				else if (sourcePositionChangedEvtArgs.Reason == UpdateReason.Delete || sourcePositionChangedEvtArgs.Reason == UpdateReason.DeleteBlock || sourcePositionChangedEvtArgs.Reason == UpdateReason.UnBreak)
				{
					// Deletions replace the flags with Delete and Insert, while Insert is only
					// added to the existing flags.
					_parent.TextChangedReason = TextChangedReason.Delete | TextChangedReason.Insert;
				}
				if (_searchResults != null && _searchResults.Count > 0)
					SourceTextPositionChanged((TextSource)sender, sourcePositionChangedEvtArgs);
			}
		}

		private void SourceTextPositionChanged(TextSource textSource, PositionChangedEventArgs args)
		{
			// Navigation and other updates move no text, so results keep their spans.
			if (args.Reason == UpdateReason.Other || args.Reason == UpdateReason.Navigate)
				return;

			Point myPoint = textSource.Position;

			foreach (SearchResult searchResult in _searchResults)
			{
				if (searchResult.State != SearchResultState.Hide)
					AdjustSearchResult(searchResult, myPoint, args.DeltaX, args.DeltaY, args.Reason);
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				_parent = null;
				_searchResults = null;
			}
			// Set even when disposing is false, so Notification returns early from then on.
			_disposed = true;
		}
		#endregion
	}
}
