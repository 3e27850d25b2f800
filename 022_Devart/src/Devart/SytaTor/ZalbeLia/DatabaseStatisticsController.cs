using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// The controller of the Statistics feature, which the factory makes for each editor window.
	/// No file says more of it than its feature (no window, view model, option or event names it),
	/// so it has no window and takes no event; the host manager holds it beside the others.
	/// </summary>
	internal class DatabaseStatisticsController : ControllerBase
	{
		public DatabaseStatisticsController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment,
			IHostManager hostManager, LayoutManager layoutManager)
			: base(container, host, environment, hostManager, layoutManager)
		{
		}

		public override ZalbeLiaFeature Feature { get { return ZalbeLiaFeature.Statistics; } }

		protected override ILayoutWindow Window { get { return null; } }

		/// <summary>
		/// Takes no event: with no window, the base would only mark DatabaseChanged handled and
		/// stop it before the controllers that have one.
		/// </summary>
		protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
		{
			return 0;
		}
	}
}
