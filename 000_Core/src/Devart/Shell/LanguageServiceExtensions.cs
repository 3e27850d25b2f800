namespace Devart.Shell
{
  /// <summary>
  /// A language service's source set on a code editor, in the form that the query profiler's SQL viewer
  /// (005) calls it.
  /// </summary>
  public static class LanguageServiceExtensions
  {
    public static void CreateEditorSource(this Devart.Shell.LanguageService.ILanguageService service, ICodeEditor editor)
    {
      editor.EditorSource = service.CreateSource();
    }
  }
}
