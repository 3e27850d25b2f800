namespace VelneNo.Editor
{
  internal partial interface ISyntaxEdit
  {
    IOutlining Outlining { get; }
  }
}
