/// <summary>
/// String constants naming settings groups, from Project to Debugger; each value matches its field
/// name.
/// </summary>
internal static class SettingGroups
{
    public const string Project = "Project";
    public const string Shell = "Shell";
    public const string Smtp = "Smtp";
    public const string RestoreDocuments = "RestoreDocuments";
    public const string Text = "Text";
    public const string Debugger = "Debugger";
}
