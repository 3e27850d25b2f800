namespace VelneNo.Syntax
{
  /// <summary>
  /// LineCollection's ILineCollection name that it does not declare itself: a3u() is LineAt().
  /// </summary>
  internal partial class LineCollection
  {
    IFolder ILineCollection.a3u(int index)
    {
      return this.LineAt(index);
    }
  }
}
