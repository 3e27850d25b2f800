namespace Devart.Shell
{
  /// <summary>
  /// One item (a document or a project) of a save or close run: how it is to be saved, to which
  /// file, and which steps of the run it has been through.
  /// </summary>
  internal sealed class DocumentSaveEntry
  {
    private readonly object item;
    private bool closingNotified;
    private bool preSaved;
    private bool prompted;
    private bool saveProcessed;
    private bool saveSucceeded;
    private bool closed;

    public DocumentSaveEntry(object item, SaveOptions options, string fileName)
    {
      this.item = item;
      this.Options = options;
      this.FileName = fileName;
    }

    /// <summary>How the item is saved.</summary>
    public SaveOptions Options;

    /// <summary>The file the item is saved to, or null for its own.</summary>
    public string FileName;

    /// <summary>The document (IDocument) or project (IProject).</summary>
    public object GetItem()
    {
      return this.item;
    }

    public bool IsClosingNotified()
    {
      return this.closingNotified;
    }

    public void SetClosingNotified(bool value)
    {
      this.closingNotified = value;
    }

    public bool IsPreSaved()
    {
      return this.preSaved;
    }

    public void SetPreSaved(bool value)
    {
      this.preSaved = value;
    }

    public bool IsPrompted()
    {
      return this.prompted;
    }

    public void SetPrompted(bool value)
    {
      this.prompted = value;
    }

    public bool IsSaveProcessed()
    {
      return this.saveProcessed;
    }

    public void SetSaveProcessed(bool value)
    {
      this.saveProcessed = value;
    }

    public bool IsSaveSucceeded()
    {
      return this.saveSucceeded;
    }

    public void SetSaveSucceeded(bool value)
    {
      this.saveSucceeded = value;
    }

    public bool IsClosed()
    {
      return this.closed;
    }

    public void SetClosed(bool value)
    {
      this.closed = value;
    }

    public override string ToString()
    {
      IDocument document = this.item as IDocument;
      if (document != null)
        return document.Name;
      IProject project = this.item as IProject;
      return project != null ? project.Name : string.Empty;
    }
  }
}
