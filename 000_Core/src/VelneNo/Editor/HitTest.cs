namespace VelneNo.Editor
{
  /// <summary>The part of the edit control a point is over (SyntaxEdit.GetHitTest).</summary>
  internal enum HitTest
  {
    None,
    Gutter,
    Text,
    AfterLineEnd,
    Below
  }
}
