/*
 * Extends the notifying document manager with tab selection, drag cancelling and document
 * activation. Activating a form that holds a DocumentViewHost also moves keyboard focus into the
 * host's active view when nothing in the form is focused yet.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using Devart.Shell.Controls;

namespace Devart.Shell.Studio
{
    public class StudioDocumentManager : DocumentManagerWithNotifications
    {
        public StudioDocumentManager()
        {
        }

        public StudioDocumentManager(IContainer container) : base(container)
        {
        }

        internal void SelectDocument(Document document)
        {
            // Does nothing unless the MDI strategy is in use.
            if (IsMdiStrategyInUse)
                ((ITabbedViewController)View.Controller).Select(document);
        }

        internal void CancelDragOperation()
        {
            // Cancels only while a drag item exists; each link of the chain may be null.
            if (UIViewAdapter != null && UIViewAdapter.DragService != null && UIViewAdapter.DragService.DragItem != null)
                UIViewAdapter.DragService.CancelDragOperation();
        }

        public void Activate(BaseDocument document)
        {
            // Returns without activating while layout updates are restricted.
            if (IsUpdateLayoutRestricted(false))
                return;
            Control child = GetChild(document);
            Activate(child);
        }

        protected override void Activate(Control child)
        {
            base.Activate(child);
            if (CanUpdateLayout())
            {
                Form form = child as Form;
                // Focus moves only when the form holds exactly one control, that control is a
                // DocumentViewHost, and the form has no active control.
                if (form != null && form.Controls.Count == 1)
                {
                    DocumentViewHost host = form.Controls[0] as DocumentViewHost;
                    if (host != null && form.ActiveControl == null && host.ActiveView != null)
                    {
                        Control control = host.ActiveView.Control as Control;
                        if (control != null)
                            control.Focus();
                    }
                }
            }
        }
    }
}
