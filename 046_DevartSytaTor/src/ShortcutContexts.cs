/*
 * Names the execution history shortcut context as a shared string constant.
 */
using System.Windows.Forms;
using Devart.Shell;



namespace Devart.SytaTor
{
    public class ShortcutContexts
    {
        public const string ExecutionHistory = "ExecutionHistory";
    }
}
