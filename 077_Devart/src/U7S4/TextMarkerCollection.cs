/*
 * Holds an editor's text markers in a list and keeps a SpanBookmarksMap in step with it. Add
 * builds a marker, lets TextMarkerAdding handlers refuse it, stores it and registers it with the
 * map, rolling back if the map throws. A marker's Deleted event removes it from both and raises
 * TextMarkerDeleted, and its span change raises TextMarkerChanged. All four events use the editor
 * as sender. The list is guarded by locking on itself.
 */
using Devart.Shell;
using System;
using System.Collections.Generic;
using Devart.Shell.Common.Text;
using Wintellect.PowerCollections;

namespace U7S4
{
	/// <summary>
	/// Represents the collection of text markers of an editor
	/// </summary>
	internal class TextMarkerCollection : ITextMarkerCollection, IDisposable
	{
		#region Private members

		private BigList<ITextMarker> _markers;
		private CodeEditor _editor;
		private SpanBookmarksMap _map;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="TextMarkerCollection"/> class.
		/// </summary>
		/// <param name="editor">The editor.</param>
		public TextMarkerCollection(CodeEditor editor)
		{
			_editor = editor;
			_map = new SpanBookmarksMap(editor.SyntaxEdit);
			_markers = new BigList<ITextMarker>();
		}

		#region Private methods

		private void OnTextMarkerAdded(TextMarkerEventArgs e)
		{
			if (TextMarkerAdded != null)
				TextMarkerAdded(_editor, e);
		}

		/// <summary>
		/// With handlers attached, only their Cancel flag decides. With none, ReferenceHighlight
		/// markers are refused and every other type is accepted.
		/// </summary>
		private bool OnTextMarkerAdding(TextMarkerEventArgs e)
		{
			if (TextMarkerAdding != null)
			{
				TextMarkerAdding(_editor, e);
				return true;
			}
			return e.TextMarker.MarkerType != TextMarkerType.ReferenceHighlight;
		}

		private void OnTextMarkerChanged(TextMarkerEventArgs e)
		{
			if (TextMarkerChanged != null)
				TextMarkerChanged(_editor, e);
		}

		private void OnTextMarkerDeleted(TextMarkerEventArgs e)
		{
			if (TextMarkerDeleted != null)
				TextMarkerDeleted(_editor, e);
		}

		private void SubscribeMarkerEvents(ITextMarkerImpl marker, bool subscribe)
		{
			if (subscribe)
			{
				marker.TextSpanChanged += marker_TextSpanChanged;
				marker.Deleted += marker_Deleted;
				return;
			}
			marker.TextSpanChanged -= marker_TextSpanChanged;
			marker.Deleted -= marker_Deleted;
		}

		/// <summary>
		/// If the map rejects the marker, for example a duplicate or an unknown internal type, the
		/// list entry and subscriptions are undone and the exception is rethrown.
		/// </summary>
		private void AddMarker(ITextMarkerImpl marker)
		{
			lock (_markers)
			{
				try
				{
					_markers.Add(marker);
					SubscribeMarkerEvents(marker, true);
					_map.Add(marker);
				}
				catch
				{
					_markers.Remove(marker);
					SubscribeMarkerEvents(marker, false);
					throw;
				}
			}
		}

		private void RemoveMarker(ITextMarkerImpl marker)
		{
			lock (_markers)
			{
				_markers.Remove(marker);
				SubscribeMarkerEvents(marker, false);
				_map.Remove(marker);
			}
		}

		private void marker_TextSpanChanged(ITextMarkerImpl marker, TextSpan span)
		{
			OnTextMarkerChanged(new TextMarkerEventArgs(marker));
		}

		private void marker_Deleted(object sender, EventArgs e)
		{
			ITextMarkerImpl marker = (ITextMarkerImpl)sender;
			RemoveMarker(marker);
			OnTextMarkerDeleted(new TextMarkerEventArgs(marker));
		}
		#endregion

		#region ITextMarkerCollection Members

		public int Count
		{
			get
			{
				lock (_markers)
				{
					return _markers.Count;
				}
			}
		}

		public ITextMarker this[int index]
		{
			get
			{
				lock (_markers)
				{
					return _markers[index];
				}
			}
		}

		public IList<ITextMarker> GetMarkers(int line)
		{
			BigList<ITextMarker> markers;
			lock (_markers)
			{
				// The list is cloned under the lock, so the filter and the sort run without
				// holding it.
				markers = _markers.Clone();
			}
			List<ITextMarker> result = new List<ITextMarker>(markers.FindAll(tm =>
			{
				int startLine = tm.TextSpan.Start.Y;
				int endLine = tm.TextSpan.End.Y;
				// Keeps markers whose line range contains the line. The results are then sorted by
				// start column, so markers at columns 8 and 2 come back as 2, then 8.
				return line >= startLine && line <= endLine || line == startLine;
			}));
			result.Sort((tm1, tm2) => tm1.TextSpan.Start.X - tm2.TextSpan.Start.X);
			return result;
		}

		public ITextMarker Add(TextMarkerType markerType, TextSpan span)
		{
			ITextMarkerImpl marker = new ITextMarkerImpl(markerType, span);
			TextMarkerEventArgs args = new TextMarkerEventArgs(marker);
			// Returns null when refused or cancelled, before anything is stored.
			if (!OnTextMarkerAdding(args) || args.Cancel)
				return null;
			try
			{
				AddMarker(marker);
				OnTextMarkerAdded(new TextMarkerEventArgs(marker));
				return marker;
			}
			catch
			{
				// A rejection from AddMarker is turned into a null result, and TextMarkerAdded is
				// not raised.
				return null;
			}
		}

		public void BeginUpdate()
		{
			_map.BeginUpdate();
		}

		public void EndUpdate()
		{
			_map.EndUpdate();
		}

		public void RemoveAll()
		{
			lock (_markers)
			{
				// Always takes index 0 until the list is empty. RemoveMarker takes the same lock
				// again, which Monitor allows. TextMarkerDeleted is not raised for these.
				while (_markers.Count > 0)
					RemoveMarker((ITextMarkerImpl)_markers[0]);
			}
		}

		public event EventHandler<TextMarkerEventArgs> TextMarkerAdded;

		public event EventHandler<TextMarkerEventArgs> TextMarkerAdding;

		public event EventHandler<TextMarkerEventArgs> TextMarkerChanged;

		public event EventHandler<TextMarkerEventArgs> TextMarkerDeleted;
		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			// Markers are removed first, so each one leaves the map before the map unregisters
			// from the source.
			RemoveAll();
			_map.Dispose();
		}
		#endregion
	}
}
