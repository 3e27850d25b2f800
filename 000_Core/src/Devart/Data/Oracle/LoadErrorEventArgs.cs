namespace Devart.Data.Oracle
{
  /// <summary>
  /// Passed to the loader's error handler (RowsLoadedHandler), which no file declares. The loaders
  /// create it with the server error and the failing column and row (-1 when unknown); when the
  /// handler sets Ignore, the loader swallows the error and goes on. d() is IsIgnored() under the
  /// name the loader base reads.
  /// </summary>
  internal class LoadErrorEventArgs : System.EventArgs
  {
    private bool ignore;

    /// <summary>Nothing in the program reads the error, column or row back; only Ignore is asked.</summary>
    public LoadErrorEventArgs(OracleException exception, int column, int row)
    {
    }

    public bool Ignore
    {
      get { return ignore; }
      set { ignore = value; }
    }

    public bool IsIgnored()
    {
      return ignore;
    }

    public bool d()
    {
      return ignore;
    }
  }
}
