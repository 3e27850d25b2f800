/*
 * Defines the shell's tabbed document and the form that hosts it while it floats. ShellDocument
 * makes its name available to DDocumentManager, which uses names to save and restore activation
 * order. When floated, it creates a ShellFloatDocumentForm, which follows the same pattern as
 * ShellFloatForm: a FloatingFormWindowTracker holds the active window, and explicit interface
 * members expose the form's state and dialog-character handling.
 */
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using System.ComponentModel;

namespace RP {
    internal class ShellDocument : Document {
        public ShellDocument() {
        }

        public ShellDocument(IContainer container) : base(container) {
        }

        public ShellDocument(DevExpress.XtraBars.Docking2010.Views.Tabbed.IDocumentProperties properties) : base(properties) {
        }

        /// <summary>
        /// DDocumentManager uses this value as a dictionary key, so documents must have distinct
        /// names during a layout switch.
        /// </summary>
        internal string GetDocumentName() {
            return base.GetName();
        }

        protected override FloatDocumentForm CreateFloatDocumentForm() {
            // Every floated shell document is hosted in a ShellFloatDocumentForm, which makes it
            // reachable as an IFloatingShellForm.
            return new ShellFloatDocumentForm(this);
        }
    }

    internal class ShellFloatDocumentForm : FloatDocumentForm, IFloatingShellForm, System.Windows.Forms.IContainerControl, System.Windows.Forms.IWin32Window, IEscapeHandler {
        private FloatingFormWindowTracker activeWindowTracker = new FloatingFormWindowTracker();

        public ShellFloatDocumentForm(DevExpress.XtraBars.Docking2010.Views.BaseDocument document) : base(document) {
        }

        public Devart.Shell.IWindow ActiveWindow {
            get {
                return activeWindowTracker.IXO();
            }
            set {
                activeWindowTracker.KX1(value);
            }
        }

        bool IFloatingShellForm.ProcessDialogChar(char charCode) {
            // Forwards to the protected ProcessDialogChar, so ShellBarManager can pass translated
            // accelerator keys to floated documents.
            return ProcessDialogChar(charCode);
        }

        protected override void OnActivated(System.EventArgs e) {
            base.OnActivated(e);
            // The tracker's EXv is called only after the base activation handling has run.
            activeWindowTracker.EXv();
        }
        bool IFloatingShellForm.IsHandleCreated { get { return IsHandleCreated; } }
        bool IFloatingShellForm.IsDisposed { get { return IsDisposed; } }
        bool IFloatingShellForm.Visible { get { return Visible; } }
        System.Windows.Forms.FormWindowState IFloatingShellForm.WindowState { get { return this.WindowState; } }

        void IFloatingShellForm.Activate() {
            Activate();
        }
    }
}
