/*
 * StudioUIContext wraps each tool-window visibility change in UpdatingState(true) and
 * UpdatingState(false) on the window, resetting it even when the change throws;
 * StudioUIContextsService creates these contexts.
 */
namespace Devart.Shell.Studio
{
	internal class StudioUIContext : ToolWindowUIContext
	{
		public StudioUIContext(string name)
			: base(name)
		{ }

		protected override void ChangeToolWindowVisibility(IToolWindow aw, bool visibility)
		{
			((IExpatriateeToolWindowUI)aw).UpdatingState(true);
			try
			{
				base.ChangeToolWindowVisibility(aw, visibility);
			}
			finally
			{
				((IExpatriateeToolWindowUI)aw).UpdatingState(false);
			}
		}
	}

	internal class StudioUIContextsService : UIContextsServiceCacheable
	{
		protected override IUIContext CreateContextIntance(string name)
		{
			return new StudioUIContext(name);
		}
	}
}
