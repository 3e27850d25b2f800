namespace Devart.Shell
{
  /// <summary>The form of IDocumentService.SaveDocument that callers use with the document alone: saved as it is, asking where needed.</summary>
  public static class DocumentServiceExtensions
  {
    public static bool SaveDocument(this IDocumentService documents, IDocument document)
    {
      return documents.SaveDocument(document, SaveOptions.None, null);
    }
  }
}
