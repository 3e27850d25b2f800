namespace VelneNo.Editor
{
  /// <summary>When a CustomDraw handler is called: before the editor paints a part (it may take it over) or after.</summary>
  internal enum DrawStage
  {
    Before,
    After
  }
}
