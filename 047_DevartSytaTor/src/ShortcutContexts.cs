/*
 * Holds the name string of the execution history shortcut context.
 */
namespace Devart.SytaTor
{
    public class ShortcutContexts
    {
        public const string ExecutionHistory = "ExecutionHistory";
    }
}
