namespace Devart.Shell.Controls
{
  /// <summary>
  /// The value of a grid's check cell that may be turned off: Included is the check (null when the row cannot be included),
  /// Enabled tells whether the cell can be checked at all.
  /// </summary>
  public class IncludeInfo
  {
    public IncludeInfo(bool? included)
    {
      Included = included;
    }

    public bool? Included { get; set; }

    public bool Enabled
    {
      get { return Included.HasValue; }
    }

    public override string ToString()
    {
      return Included.HasValue ? Included.Value.ToString() : string.Empty;
    }
  }
}
