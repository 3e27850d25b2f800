/*
 * A resizable modal dialog hosts an editor control for one document and serves as that document's
 * window in the shell. The constructor links the document and this form to each other, builds the
 * editor control, subscribes to shell-wide window and document events, and remembers the window
 * that was active before, which Dispose reactivates. Document change events drive whether Reset
 * (one undo step) and OK are enabled. Closing with unsaved changes asks Yes/No/Cancel, saves if
 * needed, then closes the document asynchronously. Commands are routed through a chain of the
 * document, the active view's control and a shared helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using DevExpress.XtraEditors;

namespace YX
{
    internal sealed class oX9 : SizeableDialog, IDocumentWindow, IWindow, ISelectedObjectsContainer, ICommandTarget
    {
        private SimpleButton btReset;
        private SimpleButton btOK;
        private SimpleButton btCancel;
        private SimpleButton btHelp;
        private VX5 documentControl;
        private LineControl bottomLine;
        private IDocument document;
        private IHelpContext helpContext;
        private ArrayList selectedObjects;
        private CommandTargetHelper commandTargetHelper;
        /// <summary>
        /// Set when any of the four buttons loses focus and cleared when focus leaves the editor
        /// control; OnHelpClick reads it to choose between general dialog help and the editor's
        /// context keyword.
        /// </summary>
        private bool buttonLostFocus;
        /// <summary>
        /// The window that was active before this dialog opened; Dispose reactivates it and then
        /// clears it so it is restored only once.
        /// </summary>
        private IWindow previousWindow;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public oX9(IDocument document, IWindow prevWindow)
        {
            LayoutInfo = LayoutInfo.Captions | LayoutInfo.Keys | LayoutInfo.Menu;
            InitializeComponent();
            LocalizeComponent();

            this.document = document;
            // Dispose sets this back to null, and OnWindowActiveViewChanged compares incoming
            // windows against Document.Window, so the link must stay in place while the form is
            // alive.
            document.Window = this;

            documentControl = new VX5();
            documentControl.TabStop = true;
            documentControl.Dock = DockStyle.Fill;
            documentControl.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            documentControl.Location = new System.Drawing.Point(0, 0);
            documentControl.Size = new System.Drawing.Size(640, 463);
            documentControl.eDO(document);

            Controls.Add(documentControl);

            // These are shell-wide services, so the handlers would outlive the form unless Dispose
            // removes them; each handler checks that the event concerns this document or window.
            ServiceManager.Windows.WindowActiveViewChanged += OnWindowActiveViewChanged;
            ServiceManager.Documents.DocumentChanged += OnDocumentChanged;

            // The helper is always the last entry of every chain built by GetActiveTargetChain.
            commandTargetHelper = new CommandTargetHelper();
            Devart.Shell.Shell.QIj(commandTargetHelper);

            // Together with the editor's Leave handler below, these handlers keep buttonLostFocus
            // current for OnHelpClick.
            btReset.LostFocus += OnButtonLostFocus;
            btOK.LostFocus += OnButtonLostFocus;
            btCancel.LostFocus += OnButtonLostFocus;
            btHelp.LostFocus += OnButtonLostFocus;
            documentControl.Leave += OnDocumentControlLeave;

            previousWindow = prevWindow;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            // Each visibility change moves focus into the editor, so typing goes to the document
            // rather than to a button.
            documentControl.Focus();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The previous window is restored before the document is detached; if it is itself
                // a document window, its document becomes the active document too.
                if (previousWindow != null)
                {
                    ServiceManager.Windows.ActiveWindow = previousWindow;
                    IDocumentWindow openedDocumentWindow = previousWindow as IDocumentWindow;
                    if (openedDocumentWindow != null)
                    {
                        ServiceManager.Documents.ActiveDocument = openedDocumentWindow.Document;
                    }
                    previousWindow = null;
                }
                
                document.Window = null;
                ServiceManager.Windows.WindowActiveViewChanged -= OnWindowActiveViewChanged;
                ServiceManager.Documents.DocumentChanged -= OnDocumentChanged;
                if (documentControl != null)
                {
                    documentControl.Dispose();
                    documentControl = null;
                }
            }
            base.Dispose(disposing);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The caption, including the "*" modified marker, is set before the window and
            // document are made active.
            OnDocumentStateChanged();
            ServiceManager.Windows.ActiveWindow = this;
            ServiceManager.Documents.ActiveDocument = document;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnClosing(CancelEventArgs e)
        {
            bool needSave = document.Modified;
            // The prompt appears only for a modified document when the dialog is not closing with
            // OK; closing with OK saves without asking.
            if (needSave && DialogResult != DialogResult.OK)
            {
                int answer = ServiceManager.Messages.ShowCustomMessage(null,
                    string.Format(CultureInfo.CurrentCulture, ShellSR.DocumentModification, Document.Name),
                    ServiceManager.Messages.DefaultCaption,
                    new string[]{GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton},
                    0, 2,
                    MessageBoxIcon.Question);
                // The answer is the index into the button array: 0 (Yes) marks the dialog OK and
                // keeps needSave, 1 (No) drops the save, 2 (Cancel) drops the save and cancels
                // closing. Any other value leaves needSave true, so the document is saved.
                switch (answer)
                {
                    case 0:
                        DialogResult = DialogResult.OK;
                        break;
                    case 1:
                        needSave = false;
                        break;
                    case 2:
                        needSave = false;
                        e.Cancel = true;
                        break;
                }
            }
            if (!e.Cancel && needSave)
            {
                try
                {
                    // needSave is true inside this branch, so NoPrompt is the option passed. A
                    // DbException from saving is reported and the close is cancelled, so the
                    // dialog and the user's edits stay open.
                    ServiceManager.Documents.SaveDocument(document, needSave ? SaveOptions.NoPrompt : SaveOptions.PromptAndSave, null);
                }
                catch (DbException ex)
                {
                    ServiceManager.HandleException(this, ex);
                    e.Cancel = true;
                }
            }

            // Called after the prompt and save, so Closing handlers see the final Cancel value.
            base.OnClosing(e);

            if (!e.Cancel)
            {
                // Queued rather than called directly, so the document is closed after this handler
                // returns; NoSave is used because any save already happened above.
                ServiceManager.SyncInvoke.BeginInvoke(new MethodInvoker(CloseEditedDocument), null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnHelpRequested(HelpEventArgs hlpevent)
        {
            // F1 with focus inside the editor shows help for the first keyword of the current help
            // context; otherwise it shows the general dialog topic. Handled stops further
            // processing of the request.
            if (documentControl.ContainsFocus)
            {
                HelpKeyword key = (helpContext as FL3).Keywords[0];
                ServiceManager.Help.ShowHelpFromF1Keyword(key.Value);
            }
            else
            {
                ServiceManager.Help.ShowHelpFromF1Keyword(CommonHelpKeywords.DocumentDialog);
            }
            hlpevent.Handled = true;
        }

        /// <summary>
        /// Reset and OK start disabled until OnDocumentChanged enables them. OK and Cancel carry
        /// DialogResult values, so clicking either closes the modal dialog, and AcceptButton and
        /// CancelButton bind Enter and Esc to them. Button texts are replaced by LocalizeComponent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            btReset = new DevExpress.XtraEditors.SimpleButton();
            btCancel = new DevExpress.XtraEditors.SimpleButton();
            btOK = new DevExpress.XtraEditors.SimpleButton();
            btHelp = new DevExpress.XtraEditors.SimpleButton();
            bottomLine = new Devart.Shell.Controls.LineControl();
            SuspendLayout();
            //
            // bottomLine
            //
            bottomLine.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            bottomLine.Location = new System.Drawing.Point(0, 473);
            bottomLine.Name = "bottomLine";
            bottomLine.Size = new System.Drawing.Size(640, 2);
            bottomLine.TabIndex = 100;
            //
            // btReset
            //
            btReset.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btReset.AutoSize = true;
            btReset.Enabled = false;
            btReset.Location = new System.Drawing.Point(10, 485);
            btReset.Name = "btReset";
            btReset.Size = new System.Drawing.Size(80, 25);
            btReset.TabIndex = 101;
            btReset.Text = "Reset";
            btReset.Click += OnResetClick;
            //
            // btOK
            //
            btOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btOK.DialogResult = DialogResult.OK;
            btOK.Enabled = false;
            btOK.Location = new System.Drawing.Point(395, 485);
            btOK.Name = "btOK";
            btOK.Size = new System.Drawing.Size(75, 25);
            btOK.TabIndex = 102;
            btOK.Text = "OK";
            //
            // btCancel
            //
            btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btCancel.DialogResult = DialogResult.Cancel;
            btCancel.Location = new System.Drawing.Point(475, 485);
            btCancel.Name = "btCancel";
            btCancel.Size = new System.Drawing.Size(75, 25);
            btCancel.TabIndex = 103;
            btCancel.Text = "Cancel";
            //
            // btHelp
            //
            btHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btHelp.Location = new System.Drawing.Point(555, 485);
            btHelp.Name = "btHelp";
            btHelp.Size = new System.Drawing.Size(75, 25);
            btHelp.TabIndex = 104;
            btHelp.Text = "Help";
            btHelp.Click += OnHelpClick;
            //
            // DocumentEditorForm
            //
            AcceptButton = btOK;
            CancelButton = btCancel;
            ClientSize = new System.Drawing.Size(640, 520);
            Controls.AddRange(new Control[] { btReset, btOK, btCancel, btHelp, bottomLine });
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new System.Drawing.Size(400, 280);
            Name = "DocumentEditorForm";
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LocalizeComponent()
        {
            btReset.Text = ShellRes.DocumentDialog_btReset_Text;
            btOK.Text = ShellRes.DocumentDialog_btOK_Text;
            btCancel.Text = ShellRes.DocumentDialog_btCancel_Text;
            btHelp.Text = ShellRes.DocumentDialog_btHelp_Text;
        }

        #region IDocumentWindow implementation

        public IDocument Document
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return document; }
        }

        public IDocumentView ActiveView
        {
            // documentControl is null after Dispose, so the getter then returns null instead of
            // throwing.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return documentControl?.ActiveView; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Nothing happens when the view is unchanged. A non-null view that is hidden or
                // has no control is first opened through the document and then handed to the
                // editor; null is passed straight through.
                if (documentControl.ActiveView != value)
                {
                    if (value != null)
                    {
                        if (!value.Visible || value.Control == null)
                        {
                            document.OpenView(value);
                        }
                    }
                    documentControl.ActiveView = value;
                }
            }
        }

        public IHierarchy Hierarchy
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return document.Hierarchy; }
        }

        public INode Item
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return document.Item; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OpenView(IDocumentView docView)
        {
            documentControl.NDo(docView);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CloseView(IDocumentView docView)
        {
            documentControl.jD5(docView);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SwapViews()
        {
            // Swapping views is not supported here; callers get NotSupportedException.
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnDocumentStateChanged()
        {
            // Example: a modified document gets its short caption with "*" appended, and the
            // result goes through DuplicateMnemonicChar before it becomes the form text.
            string newCaption = MiscUtils.GetShortCaption(document.Name, this);
            if (document.Modified)
            {
                newCaption += "*";
            }
            Text = FileUtils.DuplicateMnemonicChar(newCaption);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnDocumentClosed()
        {
        }

        #endregion

        #region ISelectedObjectsContainer implementation

        public string Caption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Text; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Text = value; }
        }

        public object SelectedObject
        {
            // Returns the first selected object, or null when the list is unset or empty. The
            // SelectedObject setter passes isForceChange false and the SelectedObjects setter
            // passes true.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (selectedObjects != null && selectedObjects.Count > 0) ? selectedObjects[0] : null; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetSelectedObjects(value, false); }
        }

        public ICollection SelectedObjects
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return selectedObjects; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetSelectedObjects(value, true); }
        }

        #endregion

        #region Help context

        public IHelpContext HelpContext
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return helpContext; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { helpContext = value; }
        }

        #endregion

        #region IWindow implementation

        bool IWindow.Visible
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.Visible; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IWindow.Activate()
        {
            this.Activate();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowNoActivate()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Close()
        {
            ((Form)this).Close();
            // Reports whether the close took effect: for a modal dialog, whether a DialogResult is
            // set afterwards, and for a modeless form, whether it was disposed.
            return Modal ? DialogResult != DialogResult.None : IsDisposed;
        }

        #endregion
    
        #region ICommandTarget implementation

        public string ShortcutContext
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Unlike GetActiveTargetChain, this checks the view itself, not its Control; an
                // empty string is returned when the view is not a command target.
                var control = ActiveView as ICommandTarget;
                return control != null ? control.ShortcutContext : string.Empty;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterCommandHandlers(string group, string commandId, CommandHandler execHandler, CommandHandler queryHandler)
        {
            // Command handlers cannot be registered on this window; any attempt throws.
            throw new System.InvalidOperationException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CommandStatus UpdateCommand(ICommand command, object arg)
        {
            return ServiceManager.Commands.UpdateCommand(command, arg, GetActiveTargetChain());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CommandStatus InvokeCommand(ICommand command, object arg)
        {
            IList<ICommandTarget> activeTarget = GetActiveTargetChain();
            CommandStatus status = ServiceManager.Commands.InvokeCommand(command, arg, activeTarget);
            // After a Standard Undo passes through this window, Reset is re-evaluated with the
            // same test that CanUndo uses.
            if (command.Name == "Undo" && command.Group == "Standard")
            {
                CommandStatus undoStatus = ServiceManager.Commands.UpdateCommand(command, arg, activeTarget);
                btReset.Enabled = undoStatus == default(CommandStatus) && command.Enabled;
            }
            return status;
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetSelectedObjects(object argument, bool isForceChange)
        {
            WindowService.MWq(ref selectedObjects, argument, isForceChange);
            // The property browser is refreshed only when that service is available.
            IPropertyBrowserService propertyBrowser = ServiceManager.TryGetService<IPropertyBrowserService>();
            if (propertyBrowser != null)
            {
                propertyBrowser.UpdateSelectedObject(false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<ICommandTarget> GetActiveTargetChain()
        {
            // Order is document, then the active view's control, each only if it is an
            // ICommandTarget, then the helper. Example: a document that is not a command target
            // and no active view give a one-entry chain holding only the helper.
            List<ICommandTarget> chain = new List<ICommandTarget>();
            ICommandTarget target = document as ICommandTarget;
            if (target != null)
            {
                chain.Add(target);
            }
            if (ActiveView != null)
            {
                target = ActiveView.Control as ICommandTarget;
                if (target != null)
                {
                    chain.Add(target);
                }
            }
            chain.Add(commandTargetHelper);
            return chain;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CanUndo()
        {
            ICommand command = ServiceManager.Commands.FindCommand("Undo", "Standard");
            // Undo counts as available only if the command exists, updating it through the chain
            // returns the default CommandStatus, and the command is then enabled.
            return command != null &&
                   ServiceManager.Commands.UpdateCommand(command, null, GetActiveTargetChain()) == default(CommandStatus) &&
                   command.Enabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDocumentChanged(IDocument changedDocument)
        {
            if (changedDocument == document)
            {
                // Only this document's changes matter: Reset follows the document's CanUndo and OK
                // follows Modified, so OK stays disabled until there are unsaved changes.
                btReset.Enabled = changedDocument.CanUndo;
                btOK.Enabled = changedDocument.Modified;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnWindowActiveViewChanged(IDocumentWindow window, IDocumentView oldView, IDocumentView newView)
        {
            // Only view changes in the window bound to this document trigger a Reset refresh.
            if (window == Document.Window)
            {
                btReset.Enabled = CanUndo();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnResetClick(object sender, EventArgs e)
        {
            // Each click runs one Standard Undo through the chain, then both buttons are
            // recalculated from the resulting state.
            ICommand command = ServiceManager.Commands.FindCommand("Undo", "Standard");
            if (command != null)
            {
                ServiceManager.Commands.InvokeCommand(command, null, GetActiveTargetChain());
            }
            btOK.Enabled = document.Modified;
            btReset.Enabled = CanUndo();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnHelpClick(object sender, EventArgs e)
        {
            // Clicking Help after focus left another button gives the general dialog topic;
            // clicking it straight from the editor, whose Leave cleared the flag, gives the
            // context keyword.
            if (buttonLostFocus)
            {
                ServiceManager.Help.ShowHelpFromF1Keyword(CommonHelpKeywords.DocumentDialog);
            }
            else
            {
                HelpKeyword key = (helpContext as FL3).Keywords[0];
                ServiceManager.Help.ShowHelpFromF1Keyword(key.Value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnButtonLostFocus(object sender, EventArgs e)
        {
            buttonLostFocus = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDocumentControlLeave(object sender, EventArgs e)
        {
            buttonLostFocus = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseEditedDocument()
        {
            // NoSave is used because OnClosing has already saved or discarded the changes.
            ServiceManager.Documents.CloseDocument(document, SaveOptions.NoSave);
        }
    }
}
