namespace Devart.Shell
{
  /// <summary>
  /// A control or editor that holds its own help context (the keywords F1 opens while it is
  /// active), as text editors and object editors do.
  /// </summary>
  public interface IHelpContextProvider
  {
    IHelpContext HelpContext { get; }
  }
}
