using System;
using System.Collections.Generic;
using VelneNo.Editor;
using VelneNo.Editor.TextSource;

namespace Devart.Shell
{
  /// <summary>
  /// Shows the text markers of a text editor in its edit control. A marker shown as a bookmark
  /// gets a bookmark of the text source at its start; one shown as a line style gets the line
  /// style named after its marker type over its span (none when the control has no style of that
  /// name); a wave-line marker is painted by the control from the marker collection itself, so
  /// only its lines are redrawn. A marker that moves is taken off and shown again at its new span.
  /// </summary>
  internal class TextMarkersManager : IDisposable
  {
    private readonly SyntaxEdit edit;
    private readonly Dictionary<TextMarker, object> shown = new Dictionary<TextMarker, object>();
    private readonly object sync = new object();
    private int updateCount;
    private bool disposed;

    public TextMarkersManager(SyntaxEdit edit)
    {
      if (edit == null)
        throw new ArgumentNullException("edit");
      this.edit = edit;
    }

    /// <summary>
    /// The order of line styles over the same text: the higher wins. Bracket and snippet marks
    /// give way to everything, errors stand over breakpoints and statements, and kinds not named
    /// here stand over all.
    /// </summary>
    public static int GetMarkerPriority(TextMarkerType markerType)
    {
      switch (markerType)
      {
        case TextMarkerType.BracketHighlight:
        case TextMarkerType.MatchingBracket:
        case TextMarkerType.SnippetField:
        case TextMarkerType.SnippetActiveField:
        case TextMarkerType.SnippetEnd:
          return 1;
        case TextMarkerType.Bookmark:
          return 20;
        case TextMarkerType.Warning:
          return 30;
        case TextMarkerType.ReferenceHighlight:
        case TextMarkerType.ReadReference:
        case TextMarkerType.WriteReference:
          return 40;
        case TextMarkerType.Comment:
          return 50;
        case TextMarkerType.Breakpoint:
          return 60;
        case TextMarkerType.DisabledBreakpoint:
          return 70;
        case TextMarkerType.CurrentStatement:
          return 80;
        case TextMarkerType.Error:
          return 90;
        default:
          return 100;
      }
    }

    /// <summary>
    /// Whether the marker's type may change once it is shown. Only wave-line markers may: the
    /// control reads their type each time it paints them, while a bookmark or a line style keeps
    /// the look it was given when the marker was added.
    /// </summary>
    public static bool IsModifiableMarkerType(TextMarker marker)
    {
      return marker != null && marker.VelneNoMarkerType == VelneNoMarkerType.WaveLine;
    }

    public void AddTextMarker(TextMarker marker)
    {
      if (marker == null || disposed)
        return;
      lock (sync)
      {
        if (shown.ContainsKey(marker))
          return;
        shown.Add(marker, Show(marker));
        marker.TextSpanChanged += MarkerTextSpanChanged;
      }
    }

    public void RemoveTextMarker(TextMarker marker)
    {
      if (marker == null)
        return;
      lock (sync)
      {
        object item;
        if (!shown.TryGetValue(marker, out item))
          return;
        marker.TextSpanChanged -= MarkerTextSpanChanged;
        shown.Remove(marker);
        if (!disposed)
          Hide(marker, marker.TextSpan, item);
      }
    }

    /// <summary>Holds back redrawing until the matching EndUpdate; the calls nest.</summary>
    public void BeginUpdate()
    {
      if (updateCount++ == 0)
        edit.Source.BeginUpdate(UpdateReason.Navigate);
    }

    public void EndUpdate()
    {
      if (updateCount == 0)
        return;
      if (--updateCount == 0)
      {
        edit.Source.EndUpdate();
        edit.Invalidate();
      }
    }

    public void Dispose()
    {
      lock (sync)
      {
        foreach (TextMarker marker in shown.Keys)
          marker.TextSpanChanged -= MarkerTextSpanChanged;
        shown.Clear();
        disposed = true;
      }
    }

    private void MarkerTextSpanChanged(TextMarker marker, TextSpan oldTextSpan)
    {
      lock (sync)
      {
        object item;
        if (disposed || !shown.TryGetValue(marker, out item))
          return;
        Hide(marker, oldTextSpan, item);
        shown[marker] = Show(marker);
      }
    }

    /// <summary>Shows the marker and answers what shows it: the bookmark, the line style, or null.</summary>
    private object Show(TextMarker marker)
    {
      TextSpan span = marker.TextSpan;
      ITextSource source = edit.Source;
      object result = null;
      source.BeginUpdate(UpdateReason.Navigate);
      try
      {
        switch (marker.VelneNoMarkerType)
        {
          case VelneNoMarkerType.Bookmark:
            BookMark bookMark = new BookMark(span.Top, span.Left, 0);
            source.BookMarks.Add(bookMark);
            result = bookMark;
            break;
          case VelneNoMarkerType.LineStyle:
            int styleIndex = edit.LineStyles.IndexOfName(marker.MarkerType.ToString());
            if (styleIndex >= 0)
              result = source.LineStyles.SetLineStyle(new VelneNo.Common.Range(span.Start, span.End), GetMarkerPriority(marker.MarkerType), styleIndex);
            break;
        }
        source.State |= NotifyState.BookMarkChanged;
        source.LinesChanged(span.Top, span.Bottom);
      }
      finally
      {
        source.EndUpdate();
      }
      return result;
    }

    /// <summary>Takes off what shows the marker and redraws the lines of the span it stood on.</summary>
    private void Hide(TextMarker marker, TextSpan span, object item)
    {
      ITextSource source = edit.Source;
      source.BeginUpdate(UpdateReason.Navigate);
      try
      {
        BookMark bookMark = item as BookMark;
        if (bookMark != null)
          source.BookMarks.Remove(bookMark);
        ILineStyle lineStyle = item as ILineStyle;
        if (lineStyle != null)
        {
          int index = source.LineStyles.IndexOf(lineStyle);
          if (index >= 0)
            source.LineStyles.RemoveAt(index);
        }
        source.State |= NotifyState.BookMarkChanged;
        if (span != null)
          source.LinesChanged(span.Top, span.Bottom);
      }
      finally
      {
        source.EndUpdate();
      }
    }
  }
}
