namespace Devart.Shell.Studio.Glossary
{
  /// <summary>
  /// The words of Devart.Shell.GlossaryRes under the namespace that some of the studio's files
  /// name them by.
  /// </summary>
  public static class GlossaryRes
  {
    public static string OpenButton
    {
      get { return Devart.Shell.GlossaryRes.OpenButton; }
    }

    public static string CancelButton
    {
      get { return Devart.Shell.GlossaryRes.CancelButton; }
    }
  }
}
