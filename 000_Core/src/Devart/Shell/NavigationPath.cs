namespace Devart.Shell
{
  /// <summary>
  /// A path to a navigation target, as a chain of steps: each step has a value (a section name,
  /// an object name, a position) and the step after it.
  /// </summary>
  public class NavigationPath
  {
    public NavigationPath(object pathValue)
    {
      this.PathValue = pathValue;
    }

    public NavigationPath(object pathValue, NavigationPath nextPath)
    {
      this.PathValue = pathValue;
      this.NextPath = nextPath;
    }

    public object PathValue { get; set; }

    public NavigationPath NextPath { get; set; }

    /// <summary>Other steps that may come after this one in the place of NextPath (one of several folders).</summary>
    public System.Collections.Generic.List<NavigationPath> NextPathes { get; } = new System.Collections.Generic.List<NavigationPath>();

    /// <summary>Whether PathValue is a regular expression to match rather than a value.</summary>
    public bool IsRegexp { get; set; }

    public override string ToString()
    {
      string value = this.PathValue == null ? string.Empty : this.PathValue.ToString();
      return this.NextPath == null ? value : value + "/" + this.NextPath;
    }
  }
}
