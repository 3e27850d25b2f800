/*
 * Controller that raises the view's DocumentActivating event before passing each activation to the
 * base controller.
 */
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraBars.Docking2010.Views;

namespace Devart.Shell
{
  class CustomTabbedViewController : TabbedViewController
  {
    public CustomTabbedViewController(CustomTabbedView view) : base(view)
    {      
    }

    public override bool Activate(BaseDocument document)
    {
      ((CustomTabbedView)View).RaiseDocumentActivating(document);
      return base.Activate(document);
    }

  }
}
