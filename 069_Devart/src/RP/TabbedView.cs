/*
 * Customizes the tabbed view so that it uses ShellTabbedViewController, and registers one QEU
 * listener per UI view. Each listener is handed OnUIListenerNotified through FgX, which lets
 * subscribers of UIListenerNotified be notified. The registrator, installed by DDocumentManager
 * for Tabbed views, builds a ShellDocument for every control and recreates itself for each new
 * view.
 */
using System.ComponentModel;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraBars.Docking2010.DragEngine;
using System;

namespace RP {
    internal class ShellTabbedView : TabbedView {
        public event EventHandler UIListenerNotified;

        public ShellTabbedView(IContainer container) : base(container) {
        }

        protected override IBaseViewController CreateController() {
            return new ShellTabbedViewController(this);
        }

        protected override void RegisterListeners(BaseUIView uiView) {
            base.RegisterListeners(uiView);
            // A new listener is created for every UI view passed in, after the base listeners are
            // registered.
            QEU listener = new QEU();
            listener.FgX(OnUIListenerNotified);
            uiView.RegisterUIServiceListener(listener);
        }

        private void OnUIListenerNotified() {
            // The event is raised with the view as sender and empty arguments. With no subscribers
            // nothing happens.
            this.UIListenerNotified?.Invoke(this, EventArgs.Empty);
        }
    }

    internal class ShellTabbedViewRegistrator : TabbedViewRegistrator {
        public ShellTabbedViewRegistrator() {
        }

        public ShellTabbedViewRegistrator(TabbedView view) : base(view) {
        }

        public override DevExpress.XtraBars.Docking2010.Views.BaseDocument CreateDocument(System.Windows.Forms.Control control) {
            // The document is built from the view's DocumentProperties cast to the tabbed
            // IDocumentProperties. If the cast fails, null is passed to the constructor.
            return new ShellDocument(View.DocumentProperties as DevExpress.XtraBars.Docking2010.Views.Tabbed.IDocumentProperties);
        }

        protected override DevExpress.XtraBars.Docking2010.Views.BaseRegistrator.Create Register() {
            // The returned factory builds a new registrator per view. If the view is not a
            // TabbedView, null is passed.
            return view => new ShellTabbedViewRegistrator(view as TabbedView);
        }
    }
}
