/*
 * Exposes the button and combo-box command bar control types as static fields.
 */
using Devart.Shell;

static class CommandBarTypes
{
    public static CommandBarControlType ButtonControlType = CommandBarControlType.Button;
    public static CommandBarControlType ListControlType = CommandBarControlType.ComboBox;
}
