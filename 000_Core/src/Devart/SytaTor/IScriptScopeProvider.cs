namespace Devart.SytaTor
{
  /// <summary>
  /// The scope (a project's scripts and objects) that the code insight of a script window resolves names in.
  /// </summary>
  public interface IScriptScopeProvider
  {
  }
}
