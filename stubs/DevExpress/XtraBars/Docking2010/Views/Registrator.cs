// Stand-in for the DevExpress.XtraBars.Docking2010.Views BaseRegistrator: the factory a document manager asks, per
// view, for the view's painter, layout info, hit info, documents, document containers and host.
using System.Windows.Forms;

namespace DevExpress.XtraBars.Docking2010.Views
{
  public abstract class BaseRegistrator
  {
    public delegate BaseRegistrator Create(BaseView view);

    private readonly BaseView view;

    protected BaseRegistrator(BaseView view)
    {
      this.view = view;
    }

    public BaseView View
    {
      get { return view; }
    }

    public virtual BaseViewPainter CreatePainter()
    {
      return new BaseViewPainter(view);
    }

    public virtual BaseViewInfo CreateViewInfo()
    {
      return new BaseViewInfo(view);
    }

    public virtual BaseViewHitInfo CreateHitInfo()
    {
      return new BaseViewHitInfo(view);
    }

    public virtual BaseDocument CreateDocument(Control control)
    {
      return new BaseDocument();
    }

    public virtual DocumentContainer CreateDocumentContainer(BaseDocument document)
    {
      return new DocumentContainer(document);
    }

    public virtual Control CreateDocumentsHost(IDocumentsHostOwner owner)
    {
      return new DocumentsHost(owner);
    }

    /// <summary>The callback that makes a registrator of this kind for a view.</summary>
    protected abstract Create Register();

    internal Create GetCreateCallback()
    {
      return Register();
    }
  }
}
