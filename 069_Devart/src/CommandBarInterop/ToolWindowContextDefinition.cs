/*
 * Context definition that changes tool-window visibility by setting Visible directly, between
 * gZMhBekQAI6(true) and gZMhBekQAI6(false). The finally runs the false call even if setting
 * Visible throws.
 */
using Devart.Shell;

namespace CommandBarInterop
{
    internal class ToolWindowContextDefinition : UIContextDefinition
    {
        public ToolWindowContextDefinition(string name)
                : base(name)
        {
        }

        protected override void ApplyToolWindowVisibility(IToolWindow toolWindow, bool visible)
        {
            DockedToolWindow dockedWindow = (DockedToolWindow)toolWindow;
            dockedWindow.gZMhBekQAI6(true);
            try
            {
                dockedWindow.Visible = visible;
            }
            finally
            {
                dockedWindow.gZMhBekQAI6(false);
            }
        }
    }
}
