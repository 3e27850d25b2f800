namespace VelneNo.Editor
{
  /// <summary>SyntaxEdit's outlining and printing (077: edit.Outlining, edit.Printing).</summary>
  internal partial class SyntaxEdit
  {
    private IOutlining outliningApi;
    private IPrinting printingApi;

    /// <summary>The outlining (a plain Outlining unless a derived control sets its own).</summary>
    public IOutlining Outlining
    {
      get
      {
        if (outliningApi == null)
          outliningApi = new Outlining(this);
        return outliningApi;
      }
      set { outliningApi = value; }
    }

    /// <summary>The printing (made once by <see cref="CreatePrinting"/>).</summary>
    public IPrinting Printing
    {
      get
      {
        if (printingApi == null)
          printingApi = CreatePrinting();
        return printingApi;
      }
    }

    protected virtual IPrinting CreatePrinting()
    {
      return new Printing(this);
    }
  }
}
