namespace VelneNo.Editor
{
  internal partial class SyntaxEditor
  {
    /// <summary>
    /// True while the editor edits a source of the default kind (SourceEditor itself, not a
    /// kind of its own such as 077's), whose bracket settings the bracket style stores.
    /// </summary>
    public bool IsDocumentDefault()
    {
      return GetDocument() != null && GetDocument().GetType() == typeof(SourceEditor);
    }
  }
}
