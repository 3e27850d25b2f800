using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The studio's own host helper of a document's code editor: the document makes its completion
  /// host (the adapter of ZalbeLiaWindowHostHelper) when its connection opens and removes it when
  /// the connection closes.
  /// </summary>
  public class ZalbeLiaWindowMultiHostHelper : ZalbeLiaWindowHostHelper, IZalbeLiaWindowMultiHostHelper, ICodeSnippetTarget
  {
    public ZalbeLiaWindowMultiHostHelper(IIocContainer container, ICodeEditor codeEditor, IZalbeLiaEnvironmentDescriptor environment)
      : base(container, codeEditor, environment, null)
    {
    }

    public bool IsHosted
    {
      get { return this.adapter != null; }
    }

    public void CreateAdapterHelpers(IScriptScopeProvider scopeProvider)
    {
      if (!this.IsHosted)
        this.CreateAdapter(scopeProvider);
    }

    public void RemoveAdapterHelpers()
    {
      this.Dispose();
    }

    /// <summary>A snippet chosen in the Code Snippets window (the document hands it on) goes to the completion host at the caret.</summary>
    public void InsertSnippet(ICodeFragment snippet)
    {
      if (this.IsHosted)
        this.adapter.InsertSnippet(snippet);
    }
  }
}
