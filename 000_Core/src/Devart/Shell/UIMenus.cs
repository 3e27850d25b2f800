namespace Devart.Shell
{
  /// <summary>
  /// The categories (main menus) that the shell's commands are listed under; the values are those
  /// of CommandCategories.
  /// </summary>
  internal static class UIMenus
  {
    public const string File = CommandCategories.File;
    public const string Edit = CommandCategories.Edit;
    public const string View = CommandCategories.View;
    public const string Tools = CommandCategories.Tools;
    public const string Window = CommandCategories.Window;
    public const string Help = CommandCategories.Help;
  }
}
