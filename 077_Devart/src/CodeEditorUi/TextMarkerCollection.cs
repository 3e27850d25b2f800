/*
 * A thread-guarded list of text markers is kept in step with a MarkerView that draws them, and
 * add, change and delete events are raised with the host as sender. Add builds a marker, lets the
 * adding event veto it, then stores it, subscribes to its span-changed and deleted notifications
 * and hands it to the view. When a marker's Delete is called, the collection's handler removes it
 * from the list and view and then raises the deleted event. Reads work on clones taken under the
 * lock so callers can iterate without holding it.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Wintellect.PowerCollections;

namespace CodeEditorUi
{
    class TextMarkerCollection : Devart.Shell.ITextMarkerCollection, IDisposable, IEnumerable<ITextMarker>
    {
        /// <summary>
        /// Every access to this list is done inside lock(markers), and the same object serves as
        /// the lock for the whole collection.
        /// </summary>
        private readonly BigList<ITextMarker> markers;
        private readonly EditorHost host;
        private MarkerView view;

        public TextMarkerCollection(EditorHost host)
        {
            this.host = host;
            markers = new BigList<ITextMarker>();
        }

        private MarkerView View
        {
            // Created on first use from the host's SyntaxEdit, so a collection that never touches
            // the view never creates one.
            get { return view ?? (view = new MarkerView(host.SyntaxEdit)); }
        }

        public event EventHandler<TextMarkerEventArgs> TextMarkerAdded;

        public event EventHandler<TextMarkerEventArgs> TextMarkerAdding;

        public event EventHandler<TextMarkerChangedEventArgs> TextMarkerChanged;

        public event EventHandler<TextMarkerEventArgs> TextMarkerDeleted;

        private void OnTextMarkerAdded(TextMarkerEventArgs e)
        {
            TextMarkerAdded?.Invoke(host, e);
        }

        /// <summary>
        /// Returns false to reject the marker. With no adding subscribers, breakpoint markers are
        /// refused and other types accepted; with subscribers, this returns true and a handler may
        /// veto instead by setting Cancel.
        /// </summary>
        private bool OnTextMarkerAdding(TextMarkerEventArgs e)
        {
            if (TextMarkerAdding != null)
            {
                TextMarkerAdding(host, e);
                return true;
            }
            return e.TextMarker.MarkerType != TextMarkerType.Breakpoint;
        }

        private void OnTextMarkerChanged(TextMarkerChangedEventArgs e)
        {
            TextMarkerChanged?.Invoke(host, e);
        }

        private void OnTextMarkerDeleted(TextMarkerEventArgs e)
        {
            TextMarkerDeleted?.Invoke(host, e);
        }

        /// <summary>
        /// Only span-changed and deleted are subscribed; marker type changes are not forwarded by
        /// this collection.
        /// </summary>
        private void Subscribe(TextMarker marker, bool subscribe)
        {
            if (subscribe)
            {
                marker.AddTextSpanChangedHandler(MarkerTextSpanChanged);
                marker.AddDeletedHandler(MarkerDeleted);
                return;
            }
            marker.RemoveTextSpanChangedHandler(MarkerTextSpanChanged);
            marker.RemoveDeletedHandler(MarkerDeleted);
        }

        private void AddMarker(TextMarker marker)
        {
            lock (markers)
            {
                markers.Add(marker);
                Subscribe(marker, true);
                // The marker goes to the view only after it is in the list and subscribed, all
                // within the lock.
                View.AddMarker(marker);
            }
        }

        private void RemoveMarker(TextMarker marker)
        {
            lock (markers)
            {
                markers.Remove(marker);
                Subscribe(marker, false);
                View.RemoveMarker(marker);
            }
        }

        private void MarkerTextSpanChanged(TextMarker marker, TextSpan oldTextSpan)
        {
            OnTextMarkerChanged(new TextMarkerChangedEventArgs(marker, oldTextSpan));
        }

        private void MarkerDeleted(object sender, EventArgs e)
        {
            TextMarker marker = (TextMarker)sender;
            // Removal happens first, so deleted-event handlers already see the collection without
            // this marker.
            RemoveMarker(marker);
            OnTextMarkerDeleted(new TextMarkerEventArgs(marker));
        }

        public int Count
        {
            get
            {
                lock (markers)
                {
                    return markers.Count;
                }
            }
        }

        public ITextMarker this[int index]
        {
            get
            {
                lock (markers)
                {
                    return markers[index];
                }
            }
        }

        public IList<ITextMarker> GetMarkers(int line)
        {
            LineFilter filter = new LineFilter();
            filter.line = line;
            BigList<ITextMarker> snapshot;
            lock (markers)
            {
                // Only the clone is taken under the lock; filtering and sorting run on the copy
                // without blocking other threads.
                snapshot = markers.Clone();
            }
            List<ITextMarker> result = new List<ITextMarker>(snapshot.FindAll(filter.IsOnLine));
            // Orders markers on the line by start column ascending, e.g. spans starting at X 12, 4
            // and 7 come back as 4, 7, 12.
            result.Sort((tm1, tm2) => tm1.TextSpan.Start.X - tm2.TextSpan.Start.X);
            return result;
        }

        public ITextMarker Add(TextMarkerType markerType, TextSpan textSpan)
        {
            TextMarker marker = new TextMarker(markerType, textSpan);
            TextMarkerEventArgs args = new TextMarkerEventArgs(marker);
            // A veto by either route means nothing is stored, subscribed or raised, and the caller
            // gets null.
            if (!OnTextMarkerAdding(args) || args.Cancel)
            {
                return null;
            }
            AddMarker(marker);
            OnTextMarkerAdded(new TextMarkerEventArgs(marker));
            return marker;
        }

        public void BeginUpdate()
        {
            View.BeginUpdate();
        }

        public void EndUpdate()
        {
            View.EndUpdate();
        }

        public void RemoveAll()
        {
            lock (markers)
            {
                // RemoveMarker takes the same lock again, which Monitor allows on the owning
                // thread; this path does not raise TextMarkerDeleted.
                while (markers.Count > 0)
                {
                    RemoveMarker((TextMarker)markers[0]);
                }
            }
        }

        public void Dispose()
        {
            RemoveAll();
            // The null-conditional skips disposal when no view was ever created.
            view?.Dispose();
        }

        public IEnumerator<ITextMarker> GetEnumerator()
        {
            // Enumerates a copy of the list taken under the lock.
            lock (markers)
            {
                return markers.Clone().GetEnumerator();
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private sealed class LineFilter
        {
            public int line;

            internal bool IsOnLine(Devart.Shell.ITextMarker tm)
            {
                int num = tm.TextSpan.Start.Y;
                int num2 = tm.TextSpan.End.Y;
                return line >= num && line <= num2 || line == num;
            }
        }
    }
}
