/// <summary>
/// String constants naming command categories; each value is spelled exactly like its field name.
/// </summary>
internal static class CommandCategories
{
    public const string Project = "Project";
    public const string Standard = "Standard";
    public const string Document = "Document";
    public const string TextEditor = "TextEditor";
    public const string Debugger = "Debugger";
}
