/*
 * Shows a document's views inside a tool window that the add-in shell creates. The constructor
 * links the document back to this window. The first activation builds the window, places the
 * document's initial view in it, and re-raises the host's Closed event as WindowClosed. After
 * that, OpenView swaps the hosted view, CloseView only hides a view, and OnDocumentClosed
 * unregisters the window.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using EnvDTE;
using EnvDTE80 ;
using Devart.Shell;
using Devart.SytaTor.SqlServer.Addin.Shell;

namespace DocumentWindows
{
    class DocumentWindow : ToolWindows2.ToolWindowBase, IDocumentWindow
    {
        IDocument document;

        internal DocumentWindow( DTE2 dte,  AddIn addIn, IDocument document)
            :base(dte, addIn)
        {
            this.document = document;
            // From construction on, the document and this window refer to each other.
            document.Window = this;
        }


        #region IDocumentWindow Members

        public IDocumentView ActiveView
        {
            get
            {
                // The InitialView, which is the view hosted when the window was built.
                return document.Views[document.InitialView];
            }
            set
            {
                OpenView(value);
            }
        }

        public IHierarchy Hierarchy
        {
            get { return document.Hierarchy; }
        }

        public INode Item
        {
            get { return document.Item; }
        }

        /// <summary>
        /// The host holds one view at a time: the view's control takes the place of the one shown.
        /// </summary>
        public void OpenView(IDocumentView view)
        {
            // The cast throws an InvalidCastException if the view's Control is not a WinForms
            // Control.
            Control viewNode = (Control)view.Control;
            viewNode.Dock = DockStyle.Fill;
            // Clearing first keeps a single child in HostedControl, the host that ActivateInternal
            // assigns.
            HostedControl.Controls.Clear();
            HostedControl.Controls.Add(viewNode);
            view.Visible = true;
        }

        public void CloseView(IDocumentView view)
        {
            // This only hides the view; its control stays in the host until OpenView replaces it.
            view.Visible = false;
        }

        public void SwapViews()
        {
            throw new InvalidOperationException("Cannot swap views");
        }

        public IDocument Document
        {
            get
            {
                return document;
            }
        }

        protected override void ActivateInternal()
        {
            // The shell window is built only on the first activation; later calls go straight to
            // the base activation.
            if (GetWindow() == null)
            {
                Control cNode;
                // The window hosts a ToolWindowControlHost from this assembly and gets a new Guid
                // each time it is created; the final true asks for a tabbed window.
                SetWindow(
                    ToolWindows2.ToolWindowBase
                        .CreateToolWindow(
                            GetAddIn(),
                            GetDte(),
                            System.Reflection.Assembly.GetExecutingAssembly().FullName, 
                            typeof(ToolWindowControlHost).FullName,
                            Addin.Placeholders.ImageHelper.GetImage(document.ImageId),
                            document.Name, 
                            Guid.NewGuid(), 
                            out cNode,
                            true));
                HostedControl = cNode;

                Control viewNode = (Control)document.Views[document.InitialView].Control;
                viewNode.Dock = DockStyle.Fill;
                cNode.Controls.Add(viewNode);
                ((ToolWindowControlHost)cNode).Closed += new EventHandler(OnHostClosed);
            }
            base.ActivateInternal();
        }

        /// <summary>
        /// The shell window service is cast to its concrete type to reach RemoveWindow.
        /// </summary>
        public void OnDocumentClosed()
        {
            ((AddInWindowing.ShellWindowService)Devart.Shell.ServiceManager.Windows)
                .RemoveWindow(this);
        }

        public void OnDocumentStateChanged()
        {
        }

        event EventHandler windowClosed;

        public event EventHandler WindowClosed
        {
            add { windowClosed += value; }
            remove { windowClosed -= value; }
        }

        void OnHostClosed(object sender, EventArgs e)
        {
            // The sender is this window, not the host that closed, and nothing happens when no
            // handler is attached.
            if (windowClosed != null)
                windowClosed(this, System.EventArgs.Empty);
        }

        #endregion
    }
}
