/*
 * Named control types: DefaultType for command-less controls such as the docking menu item, and
 * ListType for the list control of list popups.
 */
namespace rc
{
    using Devart.Shell;

    internal static class ControlTypes
    {
        public static CommandBarControlType DefaultType = CommandBarControlType.Default;
        public static CommandBarControlType ListType = CommandBarControlType.MenuItemSeparator;
    }
}
