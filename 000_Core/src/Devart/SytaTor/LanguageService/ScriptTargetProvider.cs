using Devart.Shell;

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
  }
}
