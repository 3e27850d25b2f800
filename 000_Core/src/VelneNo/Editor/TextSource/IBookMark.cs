namespace VelneNo.Editor.TextSource
{
  /// <summary>A bookmark of a text source: where it stands and its number.</summary>
  internal interface IBookMark
  {
    int Line { get; set; }

    int Char { get; set; }

    int Index { get; set; }
  }
}
