using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The studio's own host helper of a document's code editor: the document makes its completion
  /// host (the adapter of ZalbeLiaWindowHostHelper) when its connection opens and removes it when
  /// the connection closes.
  /// </summary>
  public class ZalbeLiaWindowMultiHostHelper : ZalbeLiaWindowHostHelper, IZalbeLiaWindowMultiHostHelper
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
  }
}
