namespace VelneNo.Editor
{
  /// <summary>The result of SyntaxEdit.GetHitTest: the part hit and the (column, line) there.</summary>
  internal class HitTestInfo
  {
    public HitTest HitTest;

    public int Pos;

    public int Line;
  }
}
