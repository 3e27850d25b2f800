/*
 * Group names under which options are kept: text, shell, SMTP mail and document restore.
 */
namespace Devart.Shell {
  internal static partial class OptionGroups {
    public const string Text = "Text";
    public const string Shell = "Shell";
    public const string Smtp = "Smtp";
    public const string RestoreDocuments = "RestoreDocuments";
  }
}
