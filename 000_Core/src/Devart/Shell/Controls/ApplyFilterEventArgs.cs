using System;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// The text of a filter box to apply; the handler that filters reports back how many items it
  /// looked at and how many of them matched, for the box's "n of m" caption.
  /// </summary>
  public class ApplyFilterEventArgs : EventArgs
  {
    private readonly string value;

    public ApplyFilterEventArgs(string value)
    {
      this.value = value ?? string.Empty;
    }

    /// <summary>The filter text; empty shows everything.</summary>
    public string Value
    {
      get { return this.value; }
    }

    public int FilteredCount { get; set; }

    public int TotalCount { get; set; }
  }
}
