using System.Collections;
using System.Drawing;

namespace VelneNo.Editor.TextSource
{
  /// <summary>The bookmarks of a text source (Source.BookMarks), as 077 and TextMarkersManager call them.</summary>
  internal interface IBookMarks : IEnumerable
  {
    int Count { get; }

    void Add(BookMark bookMark);

    void Remove(BookMark bookMark);

    void GetBookMarks(Point start, Point end, IList list);

    void SetBookMark(Point position, int index);

    void ToggleBookMark(IBookMark bookMark);

    void ClearAllBookMarks();

    void ClearAllUnnumberedBookmarks();

    void GotoNextBookMark();

    void GotoPrevBookMark();
  }
}
