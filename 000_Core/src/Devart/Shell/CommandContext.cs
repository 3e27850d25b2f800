namespace Devart.Shell
{
  /// <summary>The names of the command contexts that handlers register in (a document's own commands go to "Document", as ConnectedDocument registers them).</summary>
  public static class CommandContext
  {
    public const string DocumentContext = "Document";
  }
}
