namespace VelneNo.Editor.TextSource
{
  /// <summary>Handler of a bookmark's RangeChanged/BookMarkDeleted events.</summary>
  internal delegate void BookMarkHandler(BookMark bookMark);
}
