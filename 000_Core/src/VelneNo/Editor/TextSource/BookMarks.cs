using System.Collections;
using System.Drawing;

namespace VelneNo.Editor.TextSource
{
  /// <summary>
  /// The bookmark list of one text source, kept in text order; the Goto methods move the
  /// source's caret to the next/previous bookmark (wrapping around).
  /// </summary>
  internal class BookMarks : IBookMarks
  {
    /// <summary>The number of an unnumbered bookmark.</summary>
    public const int Unnumbered = int.MaxValue;

    private readonly ITextSource owner;
    private readonly ArrayList items = new ArrayList();

    public BookMarks(ITextSource owner)
    {
      this.owner = owner;
    }

    public int Count
    {
      get { return items.Count; }
    }

    public IEnumerator GetEnumerator()
    {
      return items.GetEnumerator();
    }

    public void Add(BookMark bookMark)
    {
      int at = 0;
      while (at < items.Count && Compare((BookMark)items[at], bookMark.Line, bookMark.Char) <= 0)
        at++;
      items.Insert(at, bookMark);
    }

    public void Remove(BookMark bookMark)
    {
      if (items.Contains(bookMark))
      {
        items.Remove(bookMark);
        bookMark.OnDeleted();
      }
    }

    /// <summary>Adds to <paramref name="list"/> the bookmarks between <paramref name="start"/> and <paramref name="end"/> (both included).</summary>
    public void GetBookMarks(Point start, Point end, IList list)
    {
      foreach (BookMark bookMark in items)
      {
        if (Compare(bookMark, start.Y, start.X) >= 0 && Compare(bookMark, end.Y, end.X) <= 0)
          list.Add(bookMark);
      }
    }

    /// <summary>Sets a bookmark at <paramref name="position"/>; a numbered one replaces the bookmark of that number.</summary>
    public void SetBookMark(Point position, int index)
    {
      if (index != Unnumbered)
      {
        for (int i = items.Count - 1; i >= 0; i--)
        {
          if (((BookMark)items[i]).Index == index)
            Remove((BookMark)items[i]);
        }
      }
      Add(new BookMark(position.Y, position.X, index));
    }

    public void ToggleBookMark(IBookMark bookMark)
    {
      BookMark item = bookMark as BookMark;
      if (item != null && items.Contains(item))
        Remove(item);
      else if (bookMark != null)
        Add(item ?? new BookMark(bookMark.Line, bookMark.Char, bookMark.Index));
    }

    public void ClearAllBookMarks()
    {
      for (int i = items.Count - 1; i >= 0; i--)
        Remove((BookMark)items[i]);
    }

    public void ClearAllUnnumberedBookmarks()
    {
      for (int i = items.Count - 1; i >= 0; i--)
      {
        if (((BookMark)items[i]).Index == Unnumbered)
          Remove((BookMark)items[i]);
      }
    }

    public void GotoNextBookMark()
    {
      if (items.Count == 0)
        return;
      Point caret = owner.Position;
      foreach (BookMark bookMark in items)
      {
        if (bookMark.Line > caret.Y)
        {
          owner.MoveTo(bookMark.Char, bookMark.Line);
          return;
        }
      }
      BookMark first = (BookMark)items[0];
      owner.MoveTo(first.Char, first.Line);
    }

    public void GotoPrevBookMark()
    {
      if (items.Count == 0)
        return;
      Point caret = owner.Position;
      for (int i = items.Count - 1; i >= 0; i--)
      {
        BookMark bookMark = (BookMark)items[i];
        if (bookMark.Line < caret.Y)
        {
          owner.MoveTo(bookMark.Char, bookMark.Line);
          return;
        }
      }
      BookMark last = (BookMark)items[items.Count - 1];
      owner.MoveTo(last.Char, last.Line);
    }

    private static int Compare(BookMark bookMark, int line, int column)
    {
      if (bookMark.Line != line)
        return bookMark.Line < line ? -1 : 1;
      return bookMark.Char.CompareTo(column);
    }
  }
}
