using System;

namespace VelneNo.Editor.TextSource
{
  /// <summary>
  /// A bookmark that moved: the bookmark (at its new line) and the range it stood on before, by
  /// which the scroll bar finds its old mark (077 BookmarkScrollBar.UpdateBookmarkAnnotation).
  /// </summary>
  internal class BookmarkUpdatedEventArgs : EventArgs
  {
    private readonly IBookMark bookMark;
    private readonly IRange previousRange;

    public BookmarkUpdatedEventArgs(IBookMark bookMark, IRange previousRange)
    {
      if (bookMark == null)
        throw new ArgumentNullException("bookMark");
      if (previousRange == null)
        throw new ArgumentNullException("previousRange");
      this.bookMark = bookMark;
      this.previousRange = previousRange;
    }

    public IBookMark BookMark
    {
      get { return bookMark; }
    }

    public IRange PreviousRange
    {
      get { return previousRange; }
    }
  }
}
