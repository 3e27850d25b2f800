using VelneNo.Syntax;

namespace VelneNo.Editor
{
  /// <summary>
  /// The other names under which the editor (TextEditor, Gutter, EditorHost) reads and sets a
  /// marker's state: vz()/IsExpanded() and v0() are Enabled, IsDisabled() its opposite, a0z() the
  /// level (Column) and v1() the label.
  /// </summary>
  public static class MarkerExtensions
  {
    public static bool vz(this IMarker marker)
    {
      return marker.Enabled;
    }

    public static void v0(this IMarker marker, bool value)
    {
      marker.Enabled = value;
    }

    public static bool IsExpanded(this IMarker marker)
    {
      return marker.Enabled;
    }

    public static bool IsDisabled(this IMarker marker)
    {
      return !marker.Enabled;
    }

    public static int a0z(this IMarker marker)
    {
      return marker.Column;
    }

    public static string v1(this IMarker marker)
    {
      return marker.Label;
    }
  }
}
