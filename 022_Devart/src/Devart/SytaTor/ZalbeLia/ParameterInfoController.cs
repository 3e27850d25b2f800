using Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Drives the parameter pop-up: the ParameterInfo command, an opening brace, a comma or a space loads
	/// the view model for the caret into the window, and the arrows page the overloads while
	/// more than one is shown.
	/// </summary>
	internal class ParameterInfoController : ControllerBase
	{
		private readonly ParameterInfoWindow window;

		public ParameterInfoController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment,
			IHostManager hostManager, LayoutManager layoutManager)
			: base(container, host, environment, hostManager, layoutManager)
		{
			window = new ParameterInfoWindow(container, host);
			// A model with no function and nothing left to load closes the window.
			window.Updated += (sender, model) =>
			{
				if (model == null || !model.IsValid)
					HideWindow();
			};
		}

		public override ZalbeLiaFeature Feature { get { return ZalbeLiaFeature.ParameterInfo; } }

		protected override ILayoutWindow Window { get { return window; } }

		protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
		{
			switch (eventArgs.EventId)
			{
				case "ParameterInfo":
					return 500;
				case "DownArrow":
				case "UpArrow":
					return window.Visible && window.IsCounterShowed ? 100 + layoutManager.GetDisplayIndex(window) : 0;
				case "CharTyped":
					return 300;
			}
			return base.InnerPreviewEvent(eventArgs);
		}

		public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
		{
			switch (eventArgs.EventId)
			{
				case "ParameterInfo":
					ILaysenseInfo productInfo = ServiceManager.Shell.ProductInfo as ILaysenseInfo;
					if (productInfo != null)
						productInfo.ValidateLaysense(0);
					eventArgs.Handled = true;
					UpdateWindow();
					return true;
				case "UpArrow":
				case "DownArrow":
					window.ScrollFunction(eventArgs.EventId == "DownArrow");
					eventArgs.Handled = true;
					return true;
				case "CharTyped":
					char c = ((ZalbeLiaEventArgs<char>) eventArgs).Data;
					// An opening brace starts a call and a comma moves to the next argument.
					if (c == '(' || (c == ',' && window.Visible))
						UpdateWindow();
					else if (c == ' ' && !window.Visible) // a space ends EXEC's routine name
						ShowWhenFound(hostManager.UpdateViewModelAsync<ParameterInfoViewModel>(this, host.CaretPosition));
					return false;
			}
			return base.ProcessEvent(eventArgs);
		}

		/// <summary>Shows the window only once a routine is found (a space is typed everywhere).</summary>
		private async void ShowWhenFound(System.Threading.Tasks.Task<ParameterInfoViewModel> getModelTask)
		{
			ParameterInfoViewModel model = await getModelTask;
			if (model != null && model.IsValid && !window.Visible)
			{
				window.ShowParameterInfoWindow(getModelTask);
				ShowWindow();
			}
		}

		private void UpdateWindow()
		{
			window.ShowParameterInfoWindow(hostManager.UpdateViewModelAsync<ParameterInfoViewModel>(this, host.CaretPosition));
			ShowWindow();
		}
	}
}
