/*
 * Dialog that asks for the name and an optional comment for a new folder under a given repository
 * folder, then creates it through VersionControlAsyncHelper. Typing sanitizes the name into
 * FolderName, and SetEnabled refreshes the full-path label and which controls are enabled. OK
 * starts the asynchronous creation, and the CreateFolderDone handler either closes the dialog with
 * OK or reports the error. A one-second timer swaps the inputs for a wait panel only while
 * creation is still running, and closing without OK cancels the pending work.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor;
using GSh7ompThVUs5l9x7G;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.SytaTor.VersionControl.Controls;

namespace Devart.SytaTor.VersionControl
{
    public class CreateFolderForm : SizeableDialog
    {
        #region Constructors

        /// <summary>
        /// Passing folderName fixes the name, so the editor becomes read-only and the warning label
        /// is shown. Construction ends with SetEnabled(false), which fills the path label and
        /// enables OK only when a name is present.
        /// </summary>
        public CreateFolderForm(IRepositoryInfo repositoryInfo, string serverFolderPath, string folderName = null, string comment = null)
        {
            InitializeComponent();
            InitializeLocalization();
            Guard.ArgumentNotNull(repositoryInfo, "repositoryInfo");
            _repositoryInfo = repositoryInfo;
            _path = VersionControlFactory.CreatePath(repositoryInfo, null);
            _serverFolderPath = serverFolderPath;
            edComment.Text = comment;
            FolderName = edFolderName.Text = folderName;
            _helper = new VersionControlAsyncHelper(repositoryInfo);
            _helper.CreateFolderDone += _Helper_CreateFolderDone;

            lbWarning.Appearance.Image = ServiceManager.Images.GetImage(24);
            edFolderName.Properties.ReadOnly = lbWarning.Visible = !string.IsNullOrEmpty(folderName);
            _pnWaitInner = WaitControl.PlaceStandardWaitControl(pnWait, string.Empty);
            _pnWaitInner.Visible = true;
            _pnWaitInner.Text = CommonServicesSR.PleaseWait;
            SetEnabled(false);
        }

        #endregion

        #region Properties

        public string FolderName { get; private set; }

        protected override string HelpKeyword
        {
            get { return HelpTopics.CreateFolderFormName; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Any close other than a successful OK, such as Cancel, Escape or the title-bar button,
        /// calls CancelAndWait on the helper for any creation still running.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (DialogResult != DialogResult.OK)
            {
                _helper.CancelAndWait();
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // The window is sized to fit the laid-out table, and that size becomes the minimum.
            // Capping MaximumSize at the current height lets the user widen the window up to 1200
            // pixels but not make it taller.
            ClientSize = tlpMain.PreferredSize;
            MinimumSize = Size;
            MaximumSize = new System.Drawing.Size(1200, Height);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// wait is true while a creation is running. The label shows the server folder path with
        /// FolderName appended, so it follows every keystroke. Starting the timer instead of
        /// showing pnWait directly delays the wait panel by 1000 ms, so a fast creation never shows
        /// it.
        /// </summary>
        private void SetEnabled(bool wait)
        {
            var path = _path.SplitPath(_serverFolderPath);
            path.Add(FolderName);
            lbFolderName.Text = String.Format(CultureInfo.InvariantCulture, VersionControlRes.CreateFolderForm_lbFolderName_Text, _path.CombinePaths(path, RepositoryPathType.Versioned));

            if (wait)
                _pnWaitVisibleTimer.Start();
            else
            {
                _pnWaitVisibleTimer.Stop();
                pnWait.Visible = false;
                tlpArguments.Visible = true;
            }
            // OK needs a non-empty sanitized name. The comment box is enabled only for clients
            // that support folder creation, because for other clients OK closes the dialog without
            // creating anything.
            btOk.Enabled = !string.IsNullOrEmpty(FolderName) && !wait;
            edFolderName.Enabled = !wait;
            edComment.Enabled = lbComment.Enabled = !wait && VersionControlUtils.IsCreateFolderSupportedByClient(_repositoryInfo.VersionControl);
        }

        private void InitializeLocalization()
        {
            lbFolderName.Text = VersionControlRes.CreateFolderForm_lbFolderName_Text;
            lbComment.Text = VersionControlRes.CreateFolderForm_lbComment_Text;
            btCancel.Text = VersionControlRes.CreateFolderForm_btCancel_Text;
            btOk.Text = VersionControlRes.CreateFolderForm_btOk_Text;
            Text = VersionControlRes.CreateFolderForm_this_Text;
            lbWarning.Text = VersionControlRes.CreateFolderForm_lbWarning_Text;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Each character that is invalid in file names becomes an underscore, so typing a/b gives
        /// FolderName "a_b". The editor text is not rewritten; only the path label shows the
        /// sanitized name.
        /// </summary>
        private void edFolderName_EditValueChanging(object sender, ChangingEventArgs e)
        {
            FolderName = string.Join("_", e.NewValue.ToString().Split(Path.GetInvalidFileNameChars()));
            SetEnabled(false);
        }

        /// <summary>
        /// Runs when the asynchronous creation ends, with e null on success. Controls are
        /// re-enabled first so that, after an error is reported, the user can edit the name and
        /// retry in the still-open dialog.
        /// </summary>
        private void _Helper_CreateFolderDone(object sender, Exception e)
        {
            SetEnabled(false);
            if (e == null)
                DialogResult = DialogResult.OK;
            else
                ServiceManager.HandleException(this, e);
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            // Without client support, the dialog closes with OK and does not call the helper; the
            // result is still available through FolderName.
            if (!VersionControlUtils.IsCreateFolderSupportedByClient(_repositoryInfo.VersionControl))
            {
                DialogResult = DialogResult.OK;
                return;
            }

            SetEnabled(true);
            _helper.CreateFolderAsync(_serverFolderPath, FolderName, edComment.Text);
        }

        /// <summary>
        /// Fires once a creation has run for a full interval. SetEnabled(false) later stops the
        /// timer and restores the inputs.
        /// </summary>
        private void _TimerTick(object sender, EventArgs e)
        {
            pnWait.Visible = true;
            tlpArguments.Visible = false;
        }

        #endregion

        #region Designer

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            tlpArguments = new TableLayoutPanel();
            lbFolderName = new LabelControl();
            edFolderName = new TextEdit();
            lbComment = new LabelControl();
            edComment = new MemoPopupEdit();
            lbWarning = new LabelControl();
            btCancel = new SimpleButton();
            btOk = new SimpleButton();
            tlpButtons = new TableLayoutPanel();
            tlpMain = new TableLayoutPanel();
            pnWait = new Panel();
            _pnWaitVisibleTimer = new System.Windows.Forms.Timer(components);
            tlpArguments.SuspendLayout();
            ((ISupportInitialize)edFolderName).BeginInit();
            ((ISupportInitialize)edFolderName.Properties).BeginInit();
            ((ISupportInitialize)edComment).BeginInit();
            ((ISupportInitialize)edComment.Properties).BeginInit();
            tlpButtons.SuspendLayout();
            tlpMain.SuspendLayout();
            SuspendLayout();
            // 
            // tlpArguments
            // 
            tlpArguments.AutoSize = true;
            tlpArguments.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tlpArguments.ColumnCount = 1;
            tlpArguments.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            tlpArguments.Controls.Add(lbFolderName, 0, 0);
            tlpArguments.Controls.Add(edFolderName, 0, 1);
            tlpArguments.Controls.Add(lbComment, 0, 2);
            tlpArguments.Controls.Add(edComment, 0, 3);
            tlpArguments.Controls.Add(lbWarning, 0, 4);
            tlpArguments.Dock = DockStyle.Fill;
            tlpArguments.Location = new System.Drawing.Point(8, 8);
            tlpArguments.Margin = new System.Windows.Forms.Padding(0);
            tlpArguments.Name = "tlpArguments";
            tlpArguments.RowCount = 5;
            tlpArguments.RowStyles.Add(new RowStyle());
            tlpArguments.RowStyles.Add(new RowStyle());
            tlpArguments.RowStyles.Add(new RowStyle());
            tlpArguments.RowStyles.Add(new RowStyle());
            tlpArguments.RowStyles.Add(new RowStyle());
            tlpArguments.Size = new System.Drawing.Size(290, 116);
            tlpArguments.TabIndex = 0;
            // 
            // lbFolderName
            // 
            lbFolderName.Appearance.TextOptions.Trimming = Trimming.EllipsisCharacter;
            lbFolderName.AutoSizeMode = LabelAutoSizeMode.None;
            lbFolderName.Dock = DockStyle.Fill;
            lbFolderName.Location = new System.Drawing.Point(0, 0);
            lbFolderName.Margin = new System.Windows.Forms.Padding(0);
            lbFolderName.Name = "lbFolderName";
            lbFolderName.Size = new System.Drawing.Size(290, 13);
            lbFolderName.TabIndex = 0;
            lbFolderName.Text = "Folder &name: {0}";
            // 
            // edFolderName
            // 
            edFolderName.Dock = DockStyle.Fill;
            edFolderName.Location = new System.Drawing.Point(0, 17);
            edFolderName.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            edFolderName.Name = "edFolderName";
            edFolderName.Size = new System.Drawing.Size(290, 20);
            edFolderName.TabIndex = 1;
            edFolderName.EditValueChanging += edFolderName_EditValueChanging;
            // 
            // lbComment
            // 
            lbComment.Appearance.TextOptions.Trimming = Trimming.EllipsisCharacter;
            lbComment.AutoSizeMode = LabelAutoSizeMode.None;
            lbComment.Dock = DockStyle.Fill;
            lbComment.Location = new System.Drawing.Point(0, 45);
            lbComment.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            lbComment.Name = "lbComment";
            lbComment.Size = new System.Drawing.Size(290, 13);
            lbComment.TabIndex = 2;
            lbComment.Text = "Co&mment:";
            // 
            // edComment
            // 
            edComment.Dock = DockStyle.Fill;
            edComment.Location = new System.Drawing.Point(0, 62);
            edComment.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            edComment.Name = "edComment";
            edComment.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            edComment.Size = new System.Drawing.Size(290, 20);
            edComment.TabIndex = 3;
            // 
            // lbWarning
            // 
            lbWarning.Appearance.TextOptions.Trimming = Trimming.EllipsisCharacter;
            lbWarning.Dock = DockStyle.Fill;
            lbWarning.ImageAlignToText = ImageAlignToText.LeftCenter;
            lbWarning.Location = new System.Drawing.Point(0, 90);
            lbWarning.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            lbWarning.Name = "lbWarning";
            lbWarning.Size = new System.Drawing.Size(265, 26);
            lbWarning.TabIndex = 4;
            lbWarning.Text = "The folder for the link was not found on the repository.\r\nTo create it, enter a comment above.";
            // 
            // btCancel
            // 
            btCancel.DialogResult = DialogResult.Cancel;
            btCancel.Dock = DockStyle.Fill;
            btCancel.Location = new System.Drawing.Point(215, 8);
            btCancel.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
            btCancel.Name = "btCancel";
            btCancel.Size = new System.Drawing.Size(75, 23);
            btCancel.TabIndex = 1;
            btCancel.Text = "Cancel";
            // 
            // btOk
            // 
            btOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btOk.Location = new System.Drawing.Point(136, 8);
            btOk.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
            btOk.Name = "btOk";
            btOk.Size = new System.Drawing.Size(75, 23);
            btOk.TabIndex = 0;
            btOk.Text = "OK";
            btOk.Click += btOk_Click;
            // 
            // tlpButtons
            // 
            tlpButtons.AutoSize = true;
            tlpButtons.ColumnCount = 3;
            tlpButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            tlpButtons.ColumnStyles.Add(new ColumnStyle());
            tlpButtons.ColumnStyles.Add(new ColumnStyle());
            tlpButtons.Controls.Add(btOk, 1, 0);
            tlpButtons.Controls.Add(btCancel, 2, 0);
            tlpButtons.Dock = DockStyle.Fill;
            tlpButtons.Location = new System.Drawing.Point(8, 175);
            tlpButtons.Margin = new System.Windows.Forms.Padding(0);
            tlpButtons.Name = "tlpButtons";
            tlpButtons.RowCount = 1;
            tlpButtons.RowStyles.Add(new RowStyle());
            tlpButtons.Size = new System.Drawing.Size(290, 31);
            tlpButtons.TabIndex = 2;
            // 
            // tlpMain
            // 
            tlpMain.ColumnCount = 1;
            tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            tlpMain.Controls.Add(tlpButtons, 0, 2);
            tlpMain.Controls.Add(pnWait, 0, 1);
            tlpMain.Controls.Add(tlpArguments, 0, 0);
            tlpMain.Dock = DockStyle.Fill;
            tlpMain.Location = new System.Drawing.Point(0, 0);
            tlpMain.Margin = new System.Windows.Forms.Padding(0);
            tlpMain.Name = "tlpMain";
            tlpMain.Padding = new System.Windows.Forms.Padding(8);
            tlpMain.RowCount = 3;
            tlpMain.RowStyles.Add(new RowStyle());
            tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            tlpMain.RowStyles.Add(new RowStyle());
            tlpMain.Size = new System.Drawing.Size(306, 214);
            tlpMain.TabIndex = 0;
            // 
            // pnWait
            // 
            pnWait.Dock = DockStyle.Fill;
            pnWait.Location = new System.Drawing.Point(8, 124);
            pnWait.Margin = new System.Windows.Forms.Padding(0);
            pnWait.Name = "pnWait";
            pnWait.Size = new System.Drawing.Size(290, 51);
            pnWait.TabIndex = 1;
            // 
            // _pnWaitVisibleTimer
            // 
            _pnWaitVisibleTimer.Interval = 1000;
            _pnWaitVisibleTimer.Tick += _TimerTick;
            // 
            // CreateFolderForm
            // 
            AcceptButton = btOk;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            CancelButton = btCancel;
            ClientSize = new System.Drawing.Size(306, 214);
            Controls.Add(tlpMain);
            HelpButton = true;
            Name = "CreateFolderForm";
            SizeGripStyle = SizeGripStyle.Auto;
            Text = "Create Folder";
            tlpArguments.ResumeLayout(false);
            tlpArguments.PerformLayout();
            ((ISupportInitialize)edFolderName.Properties).EndInit();
            ((ISupportInitialize)edFolderName).EndInit();
            ((ISupportInitialize)edComment.Properties).EndInit();
            ((ISupportInitialize)edComment).EndInit();
            tlpButtons.ResumeLayout(false);
            tlpMain.ResumeLayout(false);
            tlpMain.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        #region Internal

        private IRepositoryInfo _repositoryInfo;
        private IVersionControlPath _path;
        private string _serverFolderPath;
        private VersionControlAsyncHelper _helper;
        private WaitControl _pnWaitInner;

        private IContainer components;
        private TableLayoutPanel tlpArguments;
        private LabelControl lbFolderName;
        private TextEdit edFolderName;
        private LabelControl lbComment;
        private MemoPopupEdit edComment;
        private SimpleButton btOk;
        private SimpleButton btCancel;
        private TableLayoutPanel tlpButtons;
        private TableLayoutPanel tlpMain;
        private System.Windows.Forms.Timer _pnWaitVisibleTimer;
        private Panel pnWait;
        private LabelControl lbWarning;

        #endregion
    }
}
