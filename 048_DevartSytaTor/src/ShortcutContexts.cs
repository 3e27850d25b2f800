/*
 * Holds one shortcut context name as a string constant.
 */
using Devart.SytaTor.Interfaces;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor
{
    public class ShortcutContexts
    {
        public const string ExecutionHistory = "ExecutionHistory";
    }
}
