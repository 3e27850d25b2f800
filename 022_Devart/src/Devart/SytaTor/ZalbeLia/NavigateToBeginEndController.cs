using System;
using System.Threading.Tasks;
using Devart.SytaTor.ZalbeLia.Core.Features;
using Devart.SytaTor.ZalbeLia.Core.Features.Navigation;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Handles only the "GotoBeginEnd" event (the module's command) and has no window of its own, so Window is always
	/// null.
	/// </summary>
	internal class NavigateToBeginEndController : ControllerBase
	{
		public override ZalbeLiaFeature Feature { get { return ZalbeLiaFeature.SuggestionBox; } }

		public NavigateToBeginEndController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment,
			IHostManager hostManager, LayoutManager layoutManager)
			: base(container, host, environment, hostManager, layoutManager)
		{
		}

		public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
		{
			if (eventArgs.EventId == "GotoBeginEnd")
			{
				// Blocks on the async lookup while pumping messages, so the caret moves before the
				// event is reported as handled.
				GoToBeginEnd().WaitWithPumping();
				eventArgs.Handled = true; // the command is taken, so its key is not typed into the editor
				return true;
			}

			return base.ProcessEvent(eventArgs);
		}

		protected override ILayoutWindow Window { get { return null; } }

		protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
		{
			if (eventArgs.EventId != "GotoBeginEnd")
				return 0;

			// Claims "GotoBeginEnd" with priority 500 and returns 0 for every other event, so
			// other controllers are not affected.
			return 500;
		}

		private async Task GoToBeginEnd()
		{
			NavigateToBeginEndViewModel viewModel = await hostManager.UpdateViewModelAsync<NavigateToBeginEndViewModel>(this, host.CaretPosition);

			// A null view model means no matching block was found, and the caret stays where it
			// is.
			if (viewModel == null)
				return;

			host.CaretPosition = viewModel.Point;
		}
	}
}
