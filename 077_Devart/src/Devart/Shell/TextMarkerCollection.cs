/*
 * Keeps the text markers of one editor in a lock-guarded list, mirrors each marker into a
 * TextMarkersManager built on the editor's SyntaxEdit, and raises added, adding, changed and
 * deleted events with the editor as sender. Add creates a marker, asks Adding subscribers, then
 * stores it and subscribes to its span-change and deleting events. When a marker reports it is
 * deleting, it is dropped from the list and manager before TextMarkerDeleted fires. Dispose
 * removes every marker, then disposes the manager.
 */
using System;
using System.Collections.Generic;
using Devart.Shell.UI;
using Wintellect.PowerCollections;

namespace Devart.Shell {
  partial class TextMarkerCollection : ITextMarkerCollection, IDisposable {

    #region Methods

    BigList<ITextMarker> markerList;
    TextEditorBase _textEditor;
    TextMarkersManager _markerManager;

    public TextMarkerCollection(TextEditorBase textEditor) {
      _textEditor = textEditor;
      _markerManager = new TextMarkersManager(textEditor.SyntaxEdit);
      markerList = new BigList<ITextMarker>();
    }

    #endregion

    #region Events

    EventHandler<TextMarkerEventArgs> textMarkerAdded;
    EventHandler<TextMarkerEventArgs> textMarkerAdding;
    EventHandler<TextMarkerChangedEventArgs> textMarkerChanged;
    EventHandler<TextMarkerEventArgs> textMarkerDeleted;

    private void OnTextMarkerAdded(TextMarkerEventArgs e) {
      if(textMarkerAdded != null)
        textMarkerAdded(_textEditor, e);
    }
    /// <summary>
    /// With no Adding subscribers, Active markers are refused and every other type is allowed. With
    /// subscribers, this returns true and args.Cancel alone decides.
    /// </summary>
    private bool OnTextMarkerAdding(TextMarkerEventArgs e) {
      if(textMarkerAdding != null) {
        textMarkerAdding(_textEditor, e);
        return true;
      }
      return (e.TextMarker.MarkerType != TextMarkerType.Active);
    }
    private void OnTextMarkerChanged(TextMarkerChangedEventArgs e) {
      if(textMarkerChanged != null)
        textMarkerChanged(_textEditor, e);
    }
    private void OnTextMarkerDeleted(TextMarkerEventArgs e) {
      if(textMarkerDeleted != null)
        textMarkerDeleted(_textEditor, e);
    }

    #endregion

    #region Handlers

    /// <summary>
    /// Detaching works because a new delegate for the same method and target compares equal to the
    /// one attached.
    /// </summary>
    private void ListAttachEvents(TextMarker marker /*TextMarker*/, bool attach) {
      if(attach) {                                                                        // attach
        marker.TextSpanChanged += new TextMarker.TextMarkerPositionChangedEventHandler(m_TextSpanChanged);
        marker.MarkerDeleting += new EventHandler(M_MarkerDeleting);
      } else {                                                                            // detach
        marker.TextSpanChanged -= new TextMarker.TextMarkerPositionChangedEventHandler(m_TextSpanChanged);
        marker.MarkerDeleting -= new EventHandler(M_MarkerDeleting);
      }
    }

    /// <summary>
    /// List, event hookup and manager change happen under one lock, so readers never see a marker
    /// that is only partly registered.
    /// </summary>
    private void AddTextMarkerToList(TextMarker m) {
      lock(markerList) {
        markerList.Add(m);
        ListAttachEvents(m, true);
        _markerManager.AddTextMarker(m);
      }
    }

    /// <summary>
    /// Monitor locks are reentrant, so RemoveAll can call this while already holding the lock.
    /// </summary>
    private void RemoveTextMarkerFromList(TextMarker marker) {
      lock(markerList) {
        markerList.Remove(marker);
        ListAttachEvents(marker, false);
        _markerManager.RemoveTextMarker(marker);
      }
    }

    // Internal tracking
    void m_TextSpanChanged(TextMarker marker, TextSpan span) {
      OnTextMarkerChanged(new TextMarkerChangedEventArgs(marker, span));                            // Fire event
    }
    void M_MarkerDeleting(object sender, EventArgs e) {
      TextMarker m = (TextMarker)sender;
      // The marker is removed before the event fires, so Deleted handlers see a collection that no
      // longer holds it.
      RemoveTextMarkerFromList(m);
      OnTextMarkerDeleted(new TextMarkerEventArgs(m));                                 // Fire event
    }

    #endregion

    #region ITextMarkerCollection Members

    public int Count {
      get {
        lock(markerList) return markerList.Count;
      }
    }

    public ITextMarker this[int index] {
      get {
        lock(markerList) return markerList[index];
      }
    }

    public IList<ITextMarker> GetMarkers(int line) {
      // The clone is taken under the lock, and filtering and sorting then run on it without
      // holding the lock.
      BigList<ITextMarker> lstLocal;                      // Local copy to avoid lock while evaluating the conditions

      // Check if the given line lies within the text marker
      lock(markerList) lstLocal = this.markerList.Clone();
      List<ITextMarker> markers = new List<ITextMarker>(lstLocal.FindAll((ITextMarker tm) => {
        if(line < tm.TextSpan.Start.Y || line > tm.TextSpan.End.Y)
          return line == tm.TextSpan.Start.Y; // A single line text marker
        return true;
      }));
      // The result is ordered by starting column, left to right.
      markers.Sort((ITextMarker tm1, ITextMarker tm2) => {
        return tm1.TextSpan.Start.X - tm2.TextSpan.Start.X;
      });
      return markers;
    }

    public ITextMarker Add(TextMarkerType markerType, TextSpan textSpan) {
      TextMarker m = new TextMarker(markerType, textSpan);
      TextMarkerEventArgs args = new TextMarkerEventArgs(m);
      // A null result means the marker was never stored or passed to the manager, and
      // TextMarkerAdded is not raised.
      if(!OnTextMarkerAdding(args) || args.Cancel) return null;              // Something has forbidden its insertion
      this.AddTextMarkerToList(m);
      this.OnTextMarkerAdded(new TextMarkerEventArgs(m));                  // Notify
      return m;
    }

    public void BeginUpdate() {
      _markerManager.BeginUpdate();
    }

    public void EndUpdate() {
      _markerManager.EndUpdate();
    }

    /// <summary>
    /// Every marker is unhooked and removed from the manager, but TextMarkerDeleted is not raised
    /// for any of them.
    /// </summary>
    public void RemoveAll() {
      lock(markerList) {
        while(markerList.Count > 0) {
          this.RemoveTextMarkerFromList((TextMarker)markerList[0]);
        }
      }
    }

    public event EventHandler<TextMarkerEventArgs> TextMarkerAdded {
      add { textMarkerAdded += value; }
      remove { textMarkerAdded -= value; }
    }

    public event EventHandler<TextMarkerEventArgs> TextMarkerAdding {
      add { textMarkerAdding += value; }
      remove { textMarkerAdding -= value; }
    }

    public event EventHandler<TextMarkerChangedEventArgs> TextMarkerChanged {
      add { textMarkerChanged += value; }
      remove { textMarkerChanged -= value; }
    }

    public event EventHandler<TextMarkerEventArgs> TextMarkerDeleted {
      add { textMarkerDeleted += value; }
      remove { textMarkerDeleted -= value; }
    }

    #endregion

    public void Dispose() {
      // Markers go first so their handlers are detached and they leave the manager before it is
      // disposed.
      RemoveAll();
      _markerManager.Dispose();
    }
  }
}
