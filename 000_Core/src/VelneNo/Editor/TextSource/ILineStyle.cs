namespace VelneNo.Editor.TextSource
{
  /// <summary>
  /// A line style set over a range of a text source (ITextSource.LineStyles.SetLineStyle): the
  /// hex view takes its styles off again by their line (RemoveLineStyle(style.Line)).
  /// </summary>
  internal interface ILineStyle
  {
    /// <summary>The line the styled range starts on.</summary>
    int Line { get; }
  }
}
