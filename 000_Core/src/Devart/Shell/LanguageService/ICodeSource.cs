namespace Devart.Shell.LanguageService
{
  /// <summary>The code source of an editor (its text buffer and parse state), as ZalbeLia hosts expose it.</summary>
  public interface ICodeSource
  {
  }
}
