/*
 * Category names for grouping commands, one per top-level area: file, edit, view, tools, window
 * and help.
 */
namespace Devart.Shell {
  internal static partial class CommandCategories {
    public const string File = "File";
    public const string Edit = "Edit";
    public const string View = "View";
    public const string Tools = "Tools";
    public const string Window = "Window";
    public const string Help = "Help";
  }
}
