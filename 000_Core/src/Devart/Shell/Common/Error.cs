using System;
using System.Collections.Generic;
using System.IO;

namespace Devart.Shell.Common
{
  /// <summary>
  /// An error list entry. Its span is 1-based: the start's Y is the line and X the column. An
  /// empty span (no length) still gives the line and column; only the extent is unknown.
  /// </summary>
  public class Error : IError
  {
    private IErrorProvider errorProvider;
    private readonly ErrorCategory category;
    private readonly string description;
    private string moniker;
    private string location;
    private readonly TextSpan span;
    private readonly List<ITextMarker> markers = new List<ITextMarker>();

    public Error(IErrorProvider errorProvider, ErrorCategory category, string description, string moniker, TextSpan span)
    {
      this.errorProvider = errorProvider;
      this.category = category;
      this.description = description ?? string.Empty;
      this.moniker = moniker;
      this.span = span;
    }

    public ErrorCategory Category
    {
      get { return category; }
    }

    public string Description
    {
      get { return description; }
    }

    public string Moniker
    {
      get { return moniker; }
      set { moniker = value; }
    }

    /// <summary>
    /// The location set, else the file name of the moniker, or the moniker itself where it is no
    /// path.
    /// </summary>
    public string Location
    {
      set { location = value; }
      get
      {
        if (location != null)
          return location;
        if (string.IsNullOrEmpty(moniker))
          return string.Empty;
        try
        {
          return Path.GetFileName(moniker);
        }
        catch (ArgumentException)
        {
          return moniker;
        }
      }
    }

    public int Line
    {
      get { return span == null ? 0 : span.Start.Y; }
    }

    public int Column
    {
      get { return span == null ? 0 : span.Start.X; }
    }

    public TextSpan Span
    {
      get { return span; }
    }

    public IErrorProvider ErrorProvider
    {
      get { return errorProvider; }
      set { errorProvider = value; }
    }

    public Guid EditorFactoryId { get; set; }

    public List<ITextMarker> Markers
    {
      get { return markers; }
    }

    public object Tag { get; set; }

    public override string ToString()
    {
      return description;
    }
  }
}
