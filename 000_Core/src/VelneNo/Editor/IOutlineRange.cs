namespace VelneNo.Editor
{
  /// <summary>
  /// A range that can be collapsed: Visible false hides its lines behind its label. The
  /// editor's outline markers (VelneNo.Syntax.IMarker: Enabled is Visible) are these.
  /// </summary>
  public interface IOutlineRange : IRange
  {
    bool Visible { get; set; }
  }
}
