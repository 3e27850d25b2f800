/*
 * Hosts a view supplied by a presenter inside a sizeable dialog, and keeps the buttons and caption
 * in step with the presenter's run state. The Presenter must be assigned before the form loads,
 * because OnLoad subscribes to its events, docks its View into the action control and applies its
 * button settings. Button clicks are passed to the presenter to execute, script to a document or
 * script to the clipboard. Presenter events enable or disable the start and script buttons and add
 * or remove a " *" caption marker. When the user agrees to abort, the result is marked Abort, and
 * the actions-done handler then closes the form.
 */
namespace Devart.SytaTor
{
    using System.ComponentModel;
    using DevExpress.XtraBars;
    using Devart.SytaTor.Controls;
    using Devart.Shell;
    using Devart.Shell.Controls;
    using Devart.Shell.Utils;
    using System;
    using System.Windows.Forms;

    public class DatabaseActionDialog : SizeableDialog, IStandaloneWindow, IWindow, IDisposable
    {
        private DatabaseActionControl _ActionControl;
        private IHelpContext _HelpContext;
        private DatabaseActionPresenter _Presenter;
        private bool _Modified;

        #region .ctor

        public DatabaseActionDialog()
        {
            InitializeComponent();
            this.LayoutInfo = DocumentWindowLayouts.Standard;
            this.NeedCenterOnStart = true;
        }
        public DatabaseActionDialog(int imageId) : this() { } // the image id is the icon of 044's dialog; this one shows none

        #endregion .ctor

        #region properties
        public DatabaseActionPresenter Presenter
        {
            get
            {
                return _Presenter;
            }
            set
            {
                _Presenter = value;
            }
        }

        public bool Modified
        {
            get { return _Modified; }
            private set
            {
                _Modified = value;
            }
        }

        #endregion properties

        #region Dispose
        /// <summary>
        /// The dialog owns the presenter: it disposes it and clears the reference, so Presenter is
        /// null after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Presenter != null)
                {
                    Presenter.Dispose();
                    Presenter = null;
                }
            }
            base.Dispose(disposing);
        }

        #endregion Dispose

        #region methods
        public void SetHelpKeyword(string keyword)
        {
            HelpKeyword = keyword;
        }
        #endregion methods

        #region overrides
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Strips any leftover " *" from the caption before the presenter can report changes.
            SetModified(false);

            Presenter.Modified += OnModifiedChanged;
            Presenter.ActionsStarted += OnStartActions;
            Presenter.ActionsDone += OnActionsDone;
            Presenter.CustomObjectsListChanged += OnCustomObjectsListChanged;
            Presenter.CancelRequested += OnCancelRequested;

            Control view = Presenter.View;
            // Without a view there would be nothing to dock in the content area, so loading fails
            // here.
            if (view == null) throw new InvalidOperationException("The view must be initialized.");

            view.Dock = DockStyle.Fill;
            // If the presenter's view is disposed on its own, the dialog closes rather than
            // staying open and empty.
            view.Disposed += new EventHandler(OnControlDisposed);
            _ActionControl.Content.Controls.Add(view);
            // The script button stays disabled for presenters that cannot produce SQL;
            // UpdateButtons never enables it for them later.
            _ActionControl.Buttons.ButtonScriptChanges.Enabled = Presenter.AllowGettingSql;

            if (!string.IsNullOrEmpty(Presenter.ExecutionButtonText))
                _ActionControl.Buttons.ButtonOk.Text = Presenter.ExecutionButtonText;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // When Pause returns true, the close is cancelled and the form stays open while the
            // actions are still running.
            if (Presenter.IsRunning)
            {
                e.Cancel = Presenter.Pause();
            }
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            Presenter.ActionsStarted -= OnStartActions;
            Presenter.ActionsDone -= OnActionsDone;
            Presenter.CustomObjectsListChanged -= OnCustomObjectsListChanged;

            if (this.DialogResult != DialogResult.Cancel)
            {
                Presenter.CancelAction();
            }
            base.OnClosed(e);
        }

        /// <summary>
        /// Marking the event handled keeps the base form from doing its own help handling after the
        /// keyword lookup.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs e)
        {
            ServiceManager.Help.ShowHelpFromF1Keyword(HelpKeyword);
            e.Handled = true;
        }
        #endregion overrides

        #region event handlers
        /// <summary>
        /// The suffix checks keep the marker single. For example, "Compare" becomes "Compare *", a
        /// second true call leaves it unchanged, and false removes the last two characters to
        /// restore "Compare".
        /// </summary>
        protected void SetModified(bool isModified)
        {
            Modified = isModified;

            const string modifiedSuffix = " *";

            if (Modified)
            {
                if (!this.Text.EndsWith(modifiedSuffix))
                    this.Text += modifiedSuffix;
            }
            else
            {
                if (this.Text.EndsWith(modifiedSuffix))
                    this.Text = this.Text.Remove(this.Text.Length - modifiedSuffix.Length, modifiedSuffix.Length);
            }
        }
        #endregion event handlers

        #region related methods
        /// <summary>
        /// The first flag drives the script button and the second drives the start button.
        /// </summary>
        private void UpdateButtons(bool enableScriptButtons, bool startButtonEnabled)
        {
            _ActionControl.Buttons.ButtonOk.Enabled = startButtonEnabled;
            if (Presenter.AllowGettingSql)
            {
                _ActionControl.Buttons.ButtonScriptChanges.Enabled = enableScriptButtons;
                // Refresh repaints the script button right away, so its new enabled state shows at
                // once.
                _ActionControl.Buttons.ButtonScriptChanges.Refresh();
            }
        }
        #endregion related methods

        #region Component Designer generated code
        /// <summary>
        /// Enter and Esc go to the OK and Cancel buttons through AcceptButton and CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            this._ActionControl = new DatabaseActionControl();
            this.SuspendLayout();
            //
            // buttons
            //
            _ActionControl.Buttons.ButtonOk.Width = 95;
            _ActionControl.Buttons.ButtonCancel.Width = 95;
            // 
            // databaseActionControl
            //
            this._ActionControl.Dock = DockStyle.Fill;
            this._ActionControl.Name = "databaseActionControl";
            this._ActionControl.Buttons.ScriptChangesToQuery += actionButtons_ScriptChangesToQuery;
            this._ActionControl.Buttons.ScriptChangesToClipboard += actionButtons_ScriptChangesToClipboard;
            this._ActionControl.Buttons.ButtonOkClicked += actionButtons_ButtonOkClicked;
            this._ActionControl.Buttons.ButtonCancelClicked += actionButtons_ButtonCancelClicked;
            // 
            // DatabaseActionDialog
            // 
            this.AcceptButton = this._ActionControl.Buttons.ButtonOk;
            this.CancelButton = this._ActionControl.Buttons.ButtonCancel;
            this.ShowInTaskbar = true;
            this.Controls.Add(this._ActionControl);
            this.HelpButton = true;
            this.ClientSize = new System.Drawing.Size(510, 320);
            this.MinimumSize = new System.Drawing.Size(510, 300);
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }

        void actionButtons_ScriptChangesToQuery(object sender, ItemClickEventArgs e)
        {
            Presenter.ScriptToDocument();
            // Focus is taken back after the script is sent to a document.
            this.Focus();
        }

        void actionButtons_ScriptChangesToClipboard(object sender, ItemClickEventArgs e)
        {
            Presenter.ScriptToBuffer();
        }

        private void actionButtons_ButtonOkClicked(object sender, EventArgs e)
        {
            Presenter.ExecuteActions();
            // On a dialog shown modally, setting DialogResult ends the modal loop, which passes
            // through OnClosing and its pause check.
            this.DialogResult = DialogResult.OK;
        }

        private void actionButtons_ButtonCancelClicked(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion Component Designer generated code

        #region event handlers
        void OnModifiedChanged(object sender, EventArgs<bool> e)
        {
            SetModified(e.Value);
        }

        void OnStartActions(object sender, EventArgs e)
        {
            UpdateButtons(false, false);
        }

        /// <summary>
        /// The success flag enables both buttons again. Cancel is relabelled as a close button,
        /// since the run has finished.
        /// </summary>
        void OnActionsDone(object o, EventArgs<bool> e)
        {
            this.UpdateButtons(e.Value, e.Value);
            _ActionControl.Buttons.ButtonCancel.Text = SR.CloseButtonText;
            // Abort is set only by OnCancelRequested, so a run the user agreed to abort closes the
            // dialog once the actions report done.
            if (this.DialogResult == DialogResult.Abort)
                this.Close();
        }

        /// <summary>
        /// The flag is inverted here: true disables both the start and the script buttons, and
        /// false enables them.
        /// </summary>
        void OnCustomObjectsListChanged(object sender, EventArgs<bool> e)
        {
            this.UpdateButtons(!e.Value, !e.Value);
        }

        private void OnControlDisposed(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion event handlers

        #region IDatabaseActionDialog Members
        public IWin32Window Window
        {
            get { return this; }
        }

        /// <summary>
        /// Always reports success once the form's Close has been called.
        /// </summary>
        bool IWindow.Close()
        {
            this.Close();
            return true;
        }

        public string Caption
        {
            get { return Text; }
            set {}
        }

        public IHelpContext HelpContext
        {
            get { return _HelpContext; }
            set { _HelpContext = value; }
        }

        public void ShowNoActivate()
        {
            this.Visible = true;
        }

        DialogResult IStandaloneWindow.ShowDialog()
        {
            return this.ShowDialog();
        }

        event EventHandler IStandaloneWindow.Closed
        {
            add { this.Closed += value; }
            remove { this.Closed -= value; }
        }

        void IWindow.Activate()
        {
            this.Activate();
        }

        bool IWindow.Visible
        {
            get { return this.Visible; }
            set { this.Visible = value; }
        }
        #endregion IDatabaseActionDialog Members

        /// <summary>
        /// The question is asked on the UI thread, and Invoke is used when the event comes from
        /// another thread. If the user confirms the abort, CanContinueExecution becomes false.
        /// Because of the &amp;=, a handler that has already set it to false cannot have it turned
        /// back to true.
        /// </summary>
        private void OnCancelRequested(object o, DatabaseActionPresenter.DatabaseActionCancelEventArgs e)
        {
            MethodInvoker method = () =>
                {
                    e.CanContinueExecution &= ! ServiceManager.Messages.AskQuestionFormatted(this, SR.AskAbortExecution);
                };

            if (this.InvokeRequired)
                this.Invoke(method);
            else
                method.DynamicInvoke();

            if (e.CanContinueExecution == false)
                this.DialogResult = System.Windows.Forms.DialogResult.Abort;
        }
    }
}
