namespace Devart.Shell.LanguageService
{
  /// <summary>
  /// A syntax action target that hands the parser's actions of some prefixes on to another target
  /// (the script object builder to its reference detector), as its callers use it.
  /// </summary>
  public interface ISyntaxActionTargetDispatcher
  {
    uint[] GetTargetPrefixes();

    bool DoDispatchAction(uint actionId, object[] parameters, out object result);
  }
}
