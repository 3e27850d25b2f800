namespace Devart.SytaTor
{
  /// <summary>
  /// The scope (a project's scripts and objects) that the code insight of a script window resolves names in: the
  /// source hands it a script's text (through its ScriptTargetProvider), and the declaration repository takes the
  /// script's scope from it under the script's moniker (IScopeProvider.GetScope).
  /// </summary>
  public interface IScriptScopeProvider : DeclarationRepository.IScopeProvider
  {
    void SetScript(string moniker, LanguageService.ISqlTokenSource tokens);
  }
}
