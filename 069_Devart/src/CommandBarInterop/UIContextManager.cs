/*
 * Contexts service whose definitions are ToolWindowContextDefinition instances; building it also
 * creates a UIContextTracker that subscribes to window events.
 */
using Devart.Shell.Studio.Services.UIContexts;

namespace CommandBarInterop
{
    internal class UIContextManager : UIContextsService
    {
        private readonly UIContextTracker tracker;

        public UIContextManager()
        {
            tracker = new UIContextTracker(this);
        }

        internal override UIContextDefinition CreateContextIntance(string name)
        {
            return new ToolWindowContextDefinition(name);
        }
    }
}
