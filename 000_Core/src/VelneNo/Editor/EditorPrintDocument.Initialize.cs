namespace VelneNo.Editor
{
  /// <summary>The print document under the names 077's CustomEditorPrintDocument uses.</summary>
  internal partial class EditorPrintDocument
  {
    /// <summary>The printing whose settings this document prints with.</summary>
    public IPrinting Printing
    {
      get { return _printer as IPrinting; }
    }

    /// <summary>The control that renders the pages (set up by <see cref="Initialize"/>).</summary>
    public SyntaxEdit PrintEdit
    {
      get { return _printRenderer as SyntaxEdit; }
    }

    /// <summary>Sets the print control up from <paramref name="edit"/>; with <paramref name="calcPages"/> also counts the pages.</summary>
    public virtual void Initialize(ISyntaxEdit edit, bool calcPages)
    {
      ConfigureDocument((EditorHost2)edit, calcPages);
    }
  }
}
