namespace Devart.Shell
{
  /// <summary>
  /// One item (a document or a project) of a save run: how and where it is saved, and which
  /// steps of the run it has been through. The fields are passed by reference to the project
  /// service, which may change the options and the path.
  /// </summary>
  internal sealed class SaveItemInfo
  {
    /// <summary>The document (IDocument) or project (IProject).</summary>
    public readonly object Item;

    public SaveOptions SaveOptions;

    /// <summary>The file the item is saved to; null for its own.</summary>
    public string WorkspaceFilePath;

    /// <summary>The user was asked about the item.</summary>
    public bool SavePrompted;

    /// <summary>The UI context of the item was closed.</summary>
    public bool UIContextClosed;

    /// <summary>The items of the project were saved.</summary>
    public bool IterationFinished;

    /// <summary>The item itself was saved (successfully or not).</summary>
    public bool Finished;

    public bool Succeeded;

    public bool Closed;

    public SaveItemInfo(object item, SaveOptions saveOptions, string workspaceFilePath)
    {
      this.Item = item;
      this.SaveOptions = saveOptions;
      this.WorkspaceFilePath = workspaceFilePath;
    }

    public override string ToString()
    {
      IDocument document = this.Item as IDocument;
      if (document != null)
        return document.Name;
      IProject project = this.Item as IProject;
      return project != null ? project.Name : string.Empty;
    }
  }
}
