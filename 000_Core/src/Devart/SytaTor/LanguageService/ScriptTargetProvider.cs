using Devart.Shell;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.LanguageService
{
  /// <summary>
  /// The script targets a code editor's source looks names up in: those of the container's
  /// connection, or those of a scope provider (a project) when one is given.
  /// </summary>
  public class ScriptTargetProvider
  {
    private readonly IIocContainer container;
    private readonly IScriptScopeProvider scopeProvider;

    public ScriptTargetProvider(IIocContainer container)
    {
      this.container = container;
    }

    public ScriptTargetProvider(IScriptScopeProvider scopeProvider)
    {
      this.scopeProvider = scopeProvider;
    }

    /// <summary>
    /// The source's script was read: its scope (statements, table sources and their aliases) goes into the
    /// declaration repository under the script's moniker, from the given scope provider or the container's
    /// "ScriptScopeProvider".
    /// </summary>
    public void Update(string moniker, ISqlTokenSource tokens)
    {
      IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();
      IScriptScopeProvider provider = this.scopeProvider ?? (this.container != null && this.container.IsRegistered<IScopeProviderFactory>()
        ? this.container.Resolve<IScopeProviderFactory>().GetScopeProvider("ScriptScopeProvider") as IScriptScopeProvider : null);
      if (repository == null || provider == null || string.IsNullOrEmpty(moniker))
        return;
      provider.SetScript(moniker, tokens);
      repository.AddScope(moniker, provider, false);
    }
  }
}
