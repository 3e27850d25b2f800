namespace VelneNo.Syntax
{
  /// <summary>A segment as an outline range: Visible is Enabled (expanded).</summary>
  internal partial class SyntaxSegment
  {
    public bool Visible
    {
      get { return Enabled; }
      set { Enabled = value; }
    }
  }
}
