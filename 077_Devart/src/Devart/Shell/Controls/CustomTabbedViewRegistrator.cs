/*
 * Registers the tabbed view so that its layout info is a CustomTabbedViewInfo. The factory
 * returned by Register binds a new registrator to each view, and CreateViewInfo later reads that
 * view.
 */
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;

namespace Devart.Shell.Controls
{
	internal class CustomTabbedViewRegistrator : TabbedViewRegistrator
	{
		public CustomTabbedViewRegistrator()
			: base() { }

		public CustomTabbedViewRegistrator(TabbedView tabbedView)
			: base(tabbedView) { }

		public override BaseViewInfo CreateViewInfo()
		{
			// If View is not a TabbedView, the cast passes null to the view info.
			return new CustomTabbedViewInfo(this.View as TabbedView);
		}

		protected override BaseRegistrator.Create Register()
		{
			return new Create(delegate(BaseView view)
			{
				return new CustomTabbedViewRegistrator(view as TabbedView);
			});
		}
	}
}
