/*
 * Supplies the DevExpress tabbed view with its painter, view info, hit info, document, container
 * and host objects, each bound to the registrator's view. Register returns the factory that builds
 * a registrator for a given view.
 */
namespace Devart.Shell.Studio.Views
{
	using System.Windows.Forms;
	using DevExpress.XtraBars.Docking2010;
	using DevExpress.XtraBars.Docking2010.Views;
	using DevExpress.XtraBars.Docking2010.Views.Tabbed;

	internal class TabbedViewRegistrator : BaseRegistrator
	{
		public TabbedViewRegistrator()
			: base(null)
		{
		}

		public TabbedViewRegistrator(TabbedView view)
			: base(view)
		{
		}

		public override BaseViewPainter CreatePainter()
		{
			return new TabbedViewSkinPainter(View as TabbedView);
		}

		public override BaseViewInfo CreateViewInfo()
		{
			return new TabbedViewInfo(View as TabbedView);
		}

		public override BaseViewHitInfo CreateHitInfo()
		{
			return new TabbedViewHitInfo(View as TabbedView);
		}

		public override BaseDocument CreateDocument(Control document)
		{
			// The passed control is not used; the document is built from the view's
			// DocumentProperties, which is null here if it is not IDocumentProperties.
			return new DocShellXtraUserControlDocument(View.DocumentProperties as IDocumentProperties);
		}

		protected override Create Register()
		{
			return (view) => new TabbedViewRegistrator(view as TabbedView);
		}

		public override DocumentContainer CreateDocumentContainer(BaseDocument document)
		{
			return new DocumentContainer(document);
		}

		public override Control CreateDocumentsHost(IDocumentsHostOwner owner)
		{
			return new DocumentsHost(owner);
		}
	}
}
