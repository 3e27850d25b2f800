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
    private IZalbeLiaWindowHostHelper hostHelper;

    public ZalbeLiaWindowMultiHostHelper(IIocContainer container, ICodeEditor codeEditor, IZalbeLiaEnvironmentDescriptor environment)
      : base(container, codeEditor, environment, null)
    {
    }

    public bool IsHosted
    {
      get { return this.adapter != null; }
    }

    /// <summary>The host is made by the provider's own host helper where its container has one (SQL Server's gives
    /// the host the document's environment with SQL Server's default owners), else by this helper.</summary>
    public void CreateAdapterHelpers(IScriptScopeProvider scopeProvider)
    {
      if (this.IsHosted)
        return;
      this.hostHelper = this.container.IsRegistered<IZalbeLiaWindowHostHelper>() ? this.container.Resolve<IZalbeLiaWindowHostHelper>(this.container, this.codeEditor, this.environment, null) : null;
      if (this.hostHelper == null)
        this.CreateAdapter(scopeProvider);
      else
      {
        this.hostHelper.CreateAdapter(scopeProvider);
        this.adapter = this.hostHelper.Adapter;
      }
    }

    public override void Dispose()
    {
      if (this.hostHelper != null)
      {
        this.hostHelper.Dispose();
        this.hostHelper = null;
        this.adapter = null;
      }
      base.Dispose();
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
