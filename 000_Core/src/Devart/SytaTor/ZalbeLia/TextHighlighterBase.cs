using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// Keeps the highlight markers of a text view by group and draws those in view over the text. A derived class maps
  /// text positions to window points (TextToWindow), tells whether a marker is in the visible text (IsMarkerVisible),
  /// repaints its view (UpdateUI) and calls DrawMarkers when its text is painted.
  /// </summary>
  public abstract class TextHighlighterBase : ITextHighlighter, IDisposable
  {
    protected Dictionary<string, List<IHighlightTextMarker>> markers = new Dictionary<string, List<IHighlightTextMarker>>();

    /// <summary>The markers found in view by the last DrawMarkers, by group (null before any).</summary>
    protected Dictionary<string, List<IHighlightTextMarker>> visibleMarkers;

    private readonly IZalbeLiaWindowHost host;
    private readonly int alpha;
    private int updateCount;

    protected TextHighlighterBase(IZalbeLiaWindowHost host)
      : this(host, 64)
    {
    }

    /// <param name="alpha">The opacity (0-255) of a marker's background.</param>
    protected TextHighlighterBase(IZalbeLiaWindowHost host, int alpha)
    {
      this.host = host;
      this.alpha = alpha;
      if (host != null)
        host.ZalbeLiaEvent += OnHostEvent;
    }

    /// <summary>
    /// Moves the markers with a change of the text, before the controllers hear of it: a point after the changed range
    /// shifts with it, a marker's end inside it goes to the new end, its start to the change's start. A marker that holds
    /// the change grew (or shrank) with text typed in it (MarkerIncreased). The editor reports a deletion from where the
    /// caret stays, with the new end before the start (TextEditorBase.DoTextChangedAdjusting): the text removed is the
    /// one after the start.
    /// </summary>
    private void OnHostEvent(object sender, ZalbeLiaEventArgs args)
    {
      TextChangedZalbeLiaArgs change = args as TextChangedZalbeLiaArgs;
      if (change == null || args.EventId != "TextChanged")
        return;
      Point start = change.StartPoint, oldEnd = change.OldEndPoint, newEnd = change.NewEndPoint;
      if (Compare(newEnd, start) < 0)
      {
        oldEnd = new Point(start.X + oldEnd.X - newEnd.X, start.Y + oldEnd.Y - newEnd.Y);
        newEnd = start;
      }
      foreach (IHighlightTextMarker marker in markers.Values.SelectMany(list => list).ToList())
      {
        HighlightTextMarkerBase moved = marker as HighlightTextMarkerBase;
        if (moved == null || Compare(marker.Span.End, start) < 0)
          continue;
        bool holds = Compare(start, marker.Span.Start) >= 0 && Compare(oldEnd, marker.Span.End) <= 0;
        moved.Span = new Devart.Shell.TextSpan(Move(marker.Span.Start, start, oldEnd, newEnd, start), Move(marker.Span.End, start, oldEnd, newEnd, newEnd));
        if (holds)
          OnMarkerIncreased(marker);
      }
    }

    private static Point Move(Point point, Point start, Point oldEnd, Point newEnd, Point inside)
    {
      if (Compare(point, start) < 0)
        return point;
      if (Compare(point, oldEnd) <= 0)
        return inside;
      return point.Y == oldEnd.Y ? new Point(point.X - oldEnd.X + newEnd.X, newEnd.Y) : new Point(point.X, point.Y + newEnd.Y - oldEnd.Y);
    }

    /// <summary>Orders two text points (X the column, Y the line).</summary>
    private static int Compare(Point a, Point b)
    {
      return a.Y != b.Y ? a.Y - b.Y : a.X - b.X;
    }

    protected IZalbeLiaWindowHost Host
    {
      get { return host; }
    }

    /// <summary>False between BeginUpdate and the matching EndUpdate.</summary>
    protected bool CanUpdateUI
    {
      get { return updateCount == 0; }
    }

    public void BeginUpdate()
    {
      updateCount++;
    }

    public void EndUpdate()
    {
      if (updateCount > 0 && --updateCount == 0)
        UpdateUI();
    }

    public void AddMarker(IHighlightTextMarker marker)
    {
      List<IHighlightTextMarker> list;
      if (!markers.TryGetValue(marker.Group, out list))
        markers[marker.Group] = list = new List<IHighlightTextMarker>();
      list.Add(marker);
      UpdateUI();
    }

    public void RemoveMarkers(string group)
    {
      if (markers.Remove(group))
        UpdateUI();
    }

    public event EventHandler<Devart.Shell.EventArgs<IHighlightTextMarker>> MarkerRemoved;

    public event EventHandler<Devart.Shell.EventArgs<IHighlightTextMarker>> MarkerIncreased;

    public void Remove(IHighlightTextMarker marker)
    {
      List<IHighlightTextMarker> list;
      if (!markers.TryGetValue(marker.Group, out list) || !list.Remove(marker))
        return;
      MarkerRemoved?.Invoke(this, new Devart.Shell.EventArgs<IHighlightTextMarker>(marker));
      UpdateUI();
    }

    /// <summary>Tells that a marker's span grew with text typed at its end; the editor's highlighter calls it.</summary>
    protected void OnMarkerIncreased(IHighlightTextMarker marker)
    {
      MarkerIncreased?.Invoke(this, new Devart.Shell.EventArgs<IHighlightTextMarker>(marker));
    }

    /// <summary>The markers of a group, empty when it has none (the highlight and snippet controllers walk it at once).</summary>
    public List<IHighlightTextMarker> GetMarkers(string group)
    {
      List<IHighlightTextMarker> list;
      return markers.TryGetValue(group, out list) ? new List<IHighlightTextMarker>(list) : new List<IHighlightTextMarker>();
    }

    /// <summary>The markers of a group that were in view when the text was last painted, or null.</summary>
    public virtual IList<IHighlightTextMarker> GetVisibleMarkers(string group)
    {
      List<IHighlightTextMarker> list;
      return visibleMarkers != null && visibleMarkers.TryGetValue(group, out list) ? new List<IHighlightTextMarker>(list) : null;
    }

    protected abstract void UpdateUI();

    protected abstract bool TextToWindow(Point textPoint, out Point clientPoint);

    protected abstract bool IsMarkerVisible(IHighlightTextMarker marker, Rectangle textRect);

    /// <summary>
    /// Draws the markers that lie in textRect (text lines and columns) inside clipRect (window points) and remembers
    /// them as the visible ones.
    /// </summary>
    protected void DrawMarkers(Graphics graphics, Rectangle clipRect, Rectangle textRect)
    {
      visibleMarkers = new Dictionary<string, List<IHighlightTextMarker>>();
      Region clip = graphics.Clip;
      graphics.SetClip(clipRect);
      try
      {
        foreach (KeyValuePair<string, List<IHighlightTextMarker>> pair in markers)
        {
          List<IHighlightTextMarker> visible = new List<IHighlightTextMarker>();
          visibleMarkers[pair.Key] = visible;
          foreach (IHighlightTextMarker marker in pair.Value)
          {
            if (!IsMarkerVisible(marker, textRect))
              continue;
            visible.Add(marker);
            Point[] points = GetMarkerPoints(marker, clipRect);
            if (points != null)
              DrawMarker(graphics, marker, points);
          }
        }
      }
      finally
      {
        graphics.Clip = clip;
      }
    }

    /// <summary>
    /// The outline of a marker in window points: four corners (top left first, bottom right third) for a span on one
    /// line, eight points for a span over several lines; null when a point is not in the text.
    /// </summary>
    private Point[] GetMarkerPoints(IHighlightTextMarker marker, Rectangle clipRect)
    {
      Devart.Shell.TextSpan span = marker.Span;
      Point start, end;
      if (!TextToWindow(new Point(span.Left, span.Top), out start) || !TextToWindow(new Point(span.Right, span.Bottom), out end))
        return null;
      Point startBottom = new Point(start.X, start.Y + GetLineHeight(span.Top, span.Left, start));
      Point endBottom = new Point(end.X, end.Y + GetLineHeight(span.Bottom, span.Right, end));
      if (span.Top == span.Bottom)
        return new Point[] { start, new Point(end.X, start.Y), new Point(end.X, startBottom.Y), new Point(start.X, startBottom.Y) };
      return new Point[]
      {
        start, new Point(clipRect.Right, start.Y), new Point(clipRect.Right, end.Y), end,
        new Point(end.X, endBottom.Y), new Point(clipRect.Left, endBottom.Y), new Point(clipRect.Left, startBottom.Y), new Point(start.X, startBottom.Y)
      };
    }

    /// <summary>The height of a text line: from its top to the top of the next line (or from the line before).</summary>
    private int GetLineHeight(int line, int column, Point top)
    {
      Point other;
      if (TextToWindow(new Point(column, line + 1), out other) && other.Y > top.Y)
        return other.Y - top.Y;
      if (line > 0 && TextToWindow(new Point(column, line - 1), out other))
        return top.Y - other.Y;
      return 0;
    }

    /// <summary>Fills a marker's outline with its back colour (at the highlighter's opacity) and draws its border.</summary>
    protected virtual void DrawMarker(Graphics graphics, IHighlightTextMarker marker, Point[] points)
    {
      if (marker.DrawBackground)
      {
        using (SolidBrush brush = new SolidBrush(Color.FromArgb(alpha, marker.BackColor)))
          graphics.FillPolygon(brush, points);
      }
      if (marker.DrawBorder)
      {
        using (Pen pen = new Pen(marker.BorderColor))
        {
          pen.DashStyle = marker.BorderStyle;
          graphics.DrawPolygon(pen, points);
        }
      }
    }

    public virtual void Dispose()
    {
      if (host != null)
        host.ZalbeLiaEvent -= OnHostEvent;
      markers.Clear();
      visibleMarkers = null;
    }
  }
}
