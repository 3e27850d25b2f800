/*
 * Supplies layout data for a tabbed view and builds a CustomNativeDocumentGroupInfo for each
 * document group instead of the default group info.
 */
using DevExpress.XtraBars.Docking2010.Views.Tabbed;

namespace Devart.Shell.Controls
{
	class CustomTabbedViewInfo : TabbedViewInfo
	{
		public CustomTabbedViewInfo(TabbedView tabbedView)
			: base(tabbedView) { }

		protected override IDocumentGroupInfo CreateDocumentGroupInfo(DevExpress.XtraBars.Docking2010.Views.Tabbed.DocumentGroup group)
		{
			return new CustomNativeDocumentGroupInfo(this.TabbedView, group);
		}

	}
}
