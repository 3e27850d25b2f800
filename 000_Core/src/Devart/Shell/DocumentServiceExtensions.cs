namespace Devart.Shell
{
  /// <summary>The short forms of IDocumentService's calls that callers use.</summary>
  public static class DocumentServiceExtensions
  {
    public static bool SaveDocument(this IDocumentService documents, IDocument document)
    {
      return documents.SaveDocument(document, SaveOptions.None, null);
    }

    /// <summary>Creates a new document of the moniker in the view, by the factory that the moniker's kind chooses.</summary>
    public static IDocument CreateDocument(this IDocumentService documents, string moniker, string view)
    {
      return documents.CreateDocument(moniker, view, System.Guid.Empty, true, null, null, null);
    }
  }
}
