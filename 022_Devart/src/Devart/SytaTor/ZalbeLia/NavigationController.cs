using System.Threading.Tasks;
using Devart.SytaTor.ZalbeLia.Core.Features;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
using Devart.SytaTor.ZalbeLia.Core.Features.Navigation;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Handles the go-to-definition and go-to-declaration commands: the navigation view model finds
	/// the declaration under the caret, its provider builds the path, and the shell's navigables
	/// open it. Has no window of its own.
	/// </summary>
	internal class NavigationController : ControllerBase
	{
		public NavigationController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment,
			IHostManager hostManager, LayoutManager layoutManager)
			: base(container, host, environment, hostManager, layoutManager)
		{
		}

		public override ZalbeLiaFeature Feature { get { return ZalbeLiaFeature.Navigation; } }

		protected override ILayoutWindow Window { get { return null; } }

		protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
		{
			return eventArgs.EventId == "GoToDefinition" || eventArgs.EventId == "GoToDeclaration" ? 500 : 0;
		}

		public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
		{
			if (eventArgs.EventId != "GoToDefinition" && eventArgs.EventId != "GoToDeclaration")
				return base.ProcessEvent(eventArgs);

			eventArgs.Handled = true;
			// The host gets the first chance through a null path; the declaration lookup runs
			// when it is not navigable or fails.
			INavigable navigable = host as INavigable;
			if (navigable == null || !navigable.IsPathSupported(null) || navigable.Navigate(null, null).Status == NavigationStatus.Failed)
				Navigate(eventArgs.EventId == "GoToDeclaration").WaitWithPumping();
			return true;
		}

		private async Task Navigate(bool toDeclaration)
		{
			var position = host.CaretPosition;
			NavigationViewModel viewModel = await hostManager.UpdateViewModelAsync<NavigationViewModel>(this, position);
			var provider = Container.Resolve<IZalbeLiaViewModelProvider>("NavigationViewModelProvider", environment) as NavigationViewModelProvider;
			NavigationPath path = viewModel == null || provider == null ? null : provider.BuildNavigationPath(viewModel.Declaration, position, toDeclaration);
			if (path == null)
				return;

			// Ok or Pending ends the search; other navigables are tried after a failure.
			foreach (INavigable navigable in ServiceManager.GetService<INavigationService>().GetNavigables(path))
			{
				var status = navigable.Navigate(path, null).Status;
				if (status == NavigationStatus.Ok || status == NavigationStatus.Pending)
					break;
			}
		}
	}
}
