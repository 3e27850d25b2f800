/*
 * Lets the user choose a source control system and edit that system's repository settings in a
 * matching editor panel, then test the connection, confirm, or cancel. The constructor builds the
 * layout and fills the combo box from the VersionControlType values. Setting RepositoryInfo, or
 * changing the combo selection, goes through SetCurrentEditor, which keeps one editor per type so
 * earlier input survives switching types. The Test, OK, Cancel and optional save/download buttons
 * all act on CurrentEditor's view model, so RepositoryInfo must be set before the dialog is used.
 * While a test runs, a wait overlay covers the settings panel, and Cancel stops the test instead
 * of closing.
 */
using Devart.ComponentModel;
using Devart.SytaTor.VersionControl.UI;
using Devart.SytaTor.VersionControl.UI.Properties;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using XtraEditors = Devart.Windows.Forms.XtraEditors;

namespace Devart.SytaTor.VersionControl
{
    public class RepositoryEditorForm : SizeableDialog, IRepositoryEditorForm
    {
        readonly XtraEditors.DImageComboBoxEdit cbSourceControlSystem;
        readonly DPanel pnSourceControlSettings;
        /// <summary>
        /// Editor cache keyed by type. An editor is created the first time its type is shown and is
        /// then only hidden, never removed, when another type is chosen.
        /// </summary>
        readonly Dictionary<VersionControlType, IRepositoryEditor> editors = new Dictionary<VersionControlType, IRepositoryEditor>();
        readonly XtraEditors.DSimpleButton btTest;
        readonly XtraEditors.DSimpleButton btOk;
        readonly IIocContainer container;
        /// <summary>
        /// True when a non-null RepositoryInfo was assigned. It locks the type combo box and makes
        /// OK validate as Modify instead of Create.
        /// </summary>
        bool isPublished;
        /// <summary>
        /// Kept on the form as well as on the editor, so editors created later in SetCurrentEditor
        /// receive the same value.
        /// </summary>
        bool isModifyingExistingLink;
        /// <summary>
        /// Handle returned by WaitOverlayControl.Show and passed by ref to Close in
        /// HideWaitOverlay.
        /// </summary>
        WaitOverlayControlHandle waitOvlHandler;
        IRepositoryEditor currentEditor;

        public RepositoryEditorForm(IIocContainer container)
        {
            this.container = container;

            Name = "RepositoryEditorForm";
            ClientSize = new System.Drawing.Size(640, 480);
            // Fixes the minimum at the window size produced by the 640x480 client area, so the
            // dialog cannot shrink below its initial size.
            MinimumSize = Size;
            Text = VersionControlSR.SourceControlRepositoryProperties;

            var tlpMain = new DTableLayoutPanel { Name = "tlpMain", ColumnCount = 1, RowCount = 3 };
            tlpMain.SuspendLayout();

            tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

            // Row 0 (source control area) takes the remaining height. Rows 1 and 2 (separator line
            // and buttons) size to their content.
            tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            tlpMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tlpMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            var tlpSourceControl = new DTableLayoutPanel { Name = "tlpSourceControl", Padding = Paddings.DefaultPadding };
            tlpSourceControl.SuspendLayout();

            tlpSourceControl.InitColumnStyles(2, (1, new ColumnStyle(SizeType.Percent, 100)));
            tlpSourceControl.InitRowStyles(3, (2, new RowStyle(SizeType.Percent, 100)));

            var lbSourceControlSystem = new XtraEditors.DLabelControl { Name = "lbSourceControlSystem", Text = VersionControlSR.SourceControlSystem };
            tlpSourceControl.Controls.Add(lbSourceControlSystem, 0, 0);

            cbSourceControlSystem = new XtraEditors.DImageComboBoxEdit { Name = "cbSourceControlSystem" };
            cbSourceControlSystem.Properties.DropDownRows = 8;
            cbSourceControlSystem.Properties.SmallImages = ServiceManager.Images.ImageList;
            // One item per enum value, in declaration order. Each item carries the enum value,
            // which cbSourceControlSystem_SelectedIndexChanged casts back to VersionControlType.
            cbSourceControlSystem.Properties.Items.AddRange(Array.ConvertAll((VersionControlType[])Enum.GetValues(typeof(VersionControlType)), value => new DevExpress.XtraEditors.Controls.ImageComboBoxItem(VersionControlUtils.GetVersionControlTypeDisplayName(value), value, UIUtils.GetImageForVcType(value))));

            // SetCurrentEditor detaches this handler while it sets EditValue itself, so
            // programmatic selection does not re-enter it.
            cbSourceControlSystem.SelectedIndexChanged += cbSourceControlSystem_SelectedIndexChanged;

            tlpSourceControl.Controls.Add(cbSourceControlSystem.Stick(AnchorStyles.Left), 1, 0);

            var lnSourceControl = new XtraEditors.DSeparator(DevExpress.XtraEditors.LabelLineOrientation.Horizontal);
            tlpSourceControl.SetColumnSpan(lnSourceControl, 2);
            tlpSourceControl.Controls.Add(lnSourceControl, 0, 1);

            pnSourceControlSettings = new DPanel { Name = "pnSourceControlSettings" };
            tlpSourceControl.SetColumnSpan(pnSourceControlSettings, 2);
            tlpSourceControl.Controls.Add(pnSourceControlSettings, 0, 2);
            tlpSourceControl.ResumeLayout();

            tlpMain.Controls.Add(tlpSourceControl, 0, 0);

            var lnLine = new LineControl
            {
                Name = "lnLine",
                LineVisible = true,
                Anchor = AnchorStyles.Left | AnchorStyles.Right,
                Margin = System.Windows.Forms.Padding.Empty,
                Height = 1
            };
            tlpMain.Controls.Add(lnLine, 0, 1);

            var tlpButtons = new DTableLayoutPanel { Name = "tlpButtons", Padding = Paddings.DefaultPadding };
            tlpButtons.SuspendLayout();

            // Buttons go into columns 0, 2, 3, 4 and 5. Column 1 holds no control and gets the
            // percent style, which separates Test on the left from the other buttons.
            tlpButtons.InitColumnStyles(6, (1, new ColumnStyle(SizeType.Percent, 100)));
            tlpButtons.InitRowStyles(1);

            btTest = new XtraEditors.DSimpleButton { Name = "btTest", Text = VersionControlSR.Test };
            btTest.Click += btTest_Click;
            tlpButtons.Controls.Add(btTest, 0, 0);

            btOk = new XtraEditors.DSimpleButton { Name = "btOk", Text = GlossaryRes.OkButton };
            btOk.Click += btOk_Click;
            AcceptButton = btOk;
            tlpButtons.Controls.Add(btOk, 3, 0);

            var btCancel = new XtraEditors.DSimpleButton { Name = "btCancel", Text = GlossaryRes.CancelButton };
            btCancel.Click += btCancel_Click;
            CancelButton = btCancel;
            tlpButtons.Controls.Add(btCancel, 4, 0);

            // The save-to-file and download-to-folder buttons exist only when the "Autotest"
            // feature is available. Otherwise columns 2 and 5 stay empty.
            if (ServiceManager.Features.IsAvailable("Autotest"))
            {
                InitSaveToFile(tlpButtons);
                InitDownloadToFolder(tlpButtons);
            }

            tlpButtons.ResumeLayout();

            tlpMain.Controls.Add(tlpButtons, 0, 2);

            tlpMain.ResumeLayout();

            Controls.Add(tlpMain);
        }

        protected override void Dispose(bool disposing)
        {
            // A connection test still running when the form is disposed is cancelled first.
            if (disposing && CurrentEditor != null && CurrentEditor.ViewModel.IsTesting)
            {
                CurrentEditor.ViewModel.CancelTestConnection();
            }

            base.Dispose(disposing);
        }

        IRepositoryEditor CurrentEditor
        {
            get => currentEditor;
            set => currentEditor = value;
        }

        /// <summary>
        /// The getter returns whatever instance the current editor's view model holds, which after
        /// a type switch is that editor's own info. It needs the setter to have run first, because
        /// CurrentEditor is null until then.
        /// </summary>
        public IRepositoryInfo RepositoryInfo
        {
            get => CurrentEditor.ViewModel.RepositoryInfo;
            set
            {
                // A null value means a new repository: the combo stays editable and editing starts
                // with a fresh None-type info. A non-null value locks the combo to the given type.
                isPublished = value != null;
                cbSourceControlSystem.ReadOnly = isPublished;
                SetCurrentEditor(value ?? VersionControlFactory.CreateRepositoryInfo(VersionControlType.None));
            }
        }

        public bool IsModifyingExistingLink
        {
            get => isModifyingExistingLink;
            set
            {
                isModifyingExistingLink = value;
                // Only the visible editor is updated here. Cached hidden editors keep the value
                // they were given when created.
                if (CurrentEditor != null)
                    CurrentEditor.ViewModel.IsModifyingExistingLink = value;
            }
        }

        protected override string HelpKeyword => HelpKeywords.PublishProject;

        void InitSaveToFile(DTableLayoutPanel tlpButtons)
        {
            var btSaveToFile = new XtraEditors.DSimpleButton { Name = "btSaveToFile", Text = VersionControlSR.SaveToFile };
            tlpButtons.Controls.Add(btSaveToFile, 2, 0);

            btSaveToFile.Click += btSaveToFile_Click;
        }

        void InitDownloadToFolder(DTableLayoutPanel tlpButtons)
        {
            var btDownloadToFolder = new XtraEditors.DSimpleButton
            {
                Text = VersionControlSR.SaveToFolder,
                Name = "btDownloadToFolder"
            };
            tlpButtons.Controls.Add(btDownloadToFolder, 5, 0);

            btDownloadToFolder.Click += btDownloadToFolder_Click;
        }

        /// <summary>
        /// Hides the previous editor and syncs the combo to the info's type. It then either shows
        /// the cached editor for that type or creates, registers and adds a new one. Example:
        /// assigning a GitHub info first creates a GitHubEditor and shows GitHub in a read-only
        /// combo.
        /// </summary>
        void SetCurrentEditor(IRepositoryInfo repositoryInfo)
        {
            cbSourceControlSystem.SelectedIndexChanged -= cbSourceControlSystem_SelectedIndexChanged;
            pnSourceControlSettings.SuspendLayout();
            try
            {
                if (CurrentEditor != null)
                {
                    CurrentEditor.Visible = false;
                }

                cbSourceControlSystem.EditValue = repositoryInfo?.VersionControl;
                if (repositoryInfo == null)
                {
                    CurrentEditor = null;
                    return;
                }

                // A cached editor is shown as is and keeps its own RepositoryInfo; the
                // repositoryInfo passed in is not applied to it.
                if (editors.ContainsKey(repositoryInfo.VersionControl))
                {
                    CurrentEditor = editors[repositoryInfo.VersionControl];
                    CurrentEditor.Visible = true;
                }
                else
                {
                    CurrentEditor = CreateEditor(repositoryInfo);
                    CurrentEditor.ViewModel.IsModifyingExistingLink = IsModifyingExistingLink;
                    editors.Add(repositoryInfo.VersionControl, CurrentEditor);
                    CurrentEditor.SuspendLayout();
                    try
                    {
                        CurrentEditor.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                        CurrentEditor.AutoScaleMode = AutoScaleMode.Font;
                    }
                    finally
                    {
                        CurrentEditor.ResumeLayout();
                    }

                    // New editors are added to the panel once. Later switches only toggle Visible.
                    pnSourceControlSettings.Controls.Add(CurrentEditor);
                }
            }
            finally
            {
                // Runs in finally, so even if CreateEditor throws NotImplementedException, the
                // combo handler is reattached and the panel layout resumes.
                cbSourceControlSystem.SelectedIndexChanged += cbSourceControlSystem_SelectedIndexChanged;
                pnSourceControlSettings.ResumeLayout();
            }
        }

        void ShowWaitOverlay()
        {
            waitOvlHandler = WaitOverlayControl.Show(pnSourceControlSettings, 300);
            // Test and OK are disabled so a second test cannot start and the dialog cannot be
            // confirmed mid-test. Cancel stays enabled to stop the test.
            btTest.Enabled = btOk.Enabled = false;
        }

        void HideWaitOverlay()
        {
            WaitOverlayControl.Close(ref waitOvlHandler);
            btTest.Enabled = btOk.Enabled = true;
        }

        void cbSourceControlSystem_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The pattern match skips the case where no item is selected.
            if (cbSourceControlSystem.SelectedItem is DevExpress.XtraEditors.Controls.ImageComboBoxItem selectedItem)
            {
                var versionControl = (VersionControlType)selectedItem.Value;
                // Reusing the cached editor's own info brings back what the user entered earlier
                // for that type. Otherwise a fresh info for the type is created.
                if (editors.TryGetValue(versionControl, out var editor))
                    SetCurrentEditor(editor.ViewModel.RepositoryInfo);
                else
                    SetCurrentEditor(VersionControlFactory.CreateRepositoryInfo(versionControl));
            }
        }

        void btOk_Click(object sender, EventArgs e)
        {
            Argument.VerifyNotNull(CurrentEditor, nameof(CurrentEditor));

            // The dialog closes only when validation succeeds; on failure it stays open with
            // DialogResult unchanged.
            if (CurrentEditor.ViewModel.Validate(isPublished ? ValidationType.Modify : ValidationType.Create))
            {
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// The finally block hides the overlay and re-enables the buttons whether the test returns
        /// true, returns false, or throws. The success message is shown only for true.
        /// </summary>
        async void btTest_Click(object sender, EventArgs e)
        {
            Argument.VerifyNotNull(CurrentEditor, nameof(CurrentEditor));

            ShowWaitOverlay();
            try
            {
                if (await CurrentEditor.ViewModel.TestConnectionAsync())
                    ServiceManager.Messages.ShowInformation(this, SourceControlSR.SuccessfullyConnected);
            }
            finally
            {
                HideWaitOverlay();
            }
        }

        void btCancel_Click(object sender, EventArgs e)
        {
            // While a test runs, the first Cancel only stops the test. A later click, once
            // IsTesting is false, closes the dialog.
            if (CurrentEditor.ViewModel.IsTesting)
            {
                CurrentEditor.ViewModel.CancelTestConnection();
            }
            else
            {
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Maps each type to its editor. LocalEditor for None gets no container; the others receive
        /// ServiceManager.Container rather than the form's container field. An enum value not
        /// listed here throws when chosen in the combo.
        /// </summary>
        static IRepositoryEditor CreateEditor(IRepositoryInfo repositoryInfo)
        {
            switch (repositoryInfo.VersionControl)
            {
                case VersionControlType.None:
                    return new LocalEditor(repositoryInfo);
                case VersionControlType.Azure:
                    return new AzureDevOpsEditor(ServiceManager.Container, repositoryInfo);
                case VersionControlType.GitHub:
                    return new GitHubEditor(ServiceManager.Container, repositoryInfo);
                case VersionControlType.FileSystem:
                    return new FileSystemEditor(ServiceManager.Container, repositoryInfo);
                case VersionControlType.Github_Enterprise:
                    return new GitHubEnterpriseEditor(ServiceManager.Container, repositoryInfo);
                case VersionControlType.Subversion:
                    return new SubversionEditor(ServiceManager.Container, repositoryInfo);
                case VersionControlType.Git:
                    return new GitEditor(ServiceManager.Container, repositoryInfo);
                case VersionControlType.GitLab:
                    return new GitLabEditor(ServiceManager.Container, repositoryInfo);
                default:
                    throw new NotImplementedException(repositoryInfo.VersionControl.ToString());
            }
        }

        /// <summary>
        /// Explicit interface members so callers holding IForm get the modal ShowDialog of the base
        /// form.
        /// </summary>
        DialogResult IForm.ShowDialog() => ShowDialog();
        DialogResult IForm.ShowDialog(IWin32Window owner) => ShowDialog(owner);

        void btSaveToFile_Click(object sender, EventArgs e)
        {
            using (var saveFileDialog = new SaveFileDialog { DefaultExt = "xml" })
            {
                // Validation runs only after a file is chosen. If it fails, nothing is written.
                if (saveFileDialog.ShowDialog(this) == DialogResult.OK
                    && CurrentEditor.ViewModel.Validate(ValidationType.Create))
                {
                    var settings = new XmlWriterSettings { Indent = true };
                    var xmlWriter = XmlWriter.Create(saveFileDialog.FileName, settings);
                    // Serializes RepositoryInfo, that is the current editor's info, as indented
                    // XML to the chosen file.
                    ServiceManager.Container.Resolve<IRepositoryInfoSerializer>().Serialize(xmlWriter, RepositoryInfo);
                    xmlWriter.Close();
                }
            }
        }

        async void btDownloadToFolder_Click(object sender, EventArgs e)
        {
            using (var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                // Validates as Connect rather than Create, since this path connects to the
                // repository to download.
                if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK && CurrentEditor.ViewModel.Validate(ValidationType.Connect))
                {
                    IRepositoryInfo repositoryInfo = CurrentEditor.ViewModel.RepositoryInfo;
                    // LocalFolder is filled from the chosen folder only when it is empty. This
                    // changes the editor's own RepositoryInfo, so the change remains after the
                    // download.
                    if (string.IsNullOrEmpty(repositoryInfo.LocalFolder))
                        repositoryInfo.LocalFolder = folderBrowserDialog.SelectedPath;
                    // The leased client is disposed when the download finishes.
                    // CancellationToken.None means the download cannot be cancelled from this
                    // form.
                    using (ILease<IVersionControlClient> client = await container.Resolve<IVersionControlClientManager>().LeaseClientAsync(repositoryInfo, false, CancellationToken.None))
                    {
                        // Files go into the folder picked in the dialog, even when LocalFolder
                        // already held a different path.
                        await client.Value.DownloadFilesAsync(CancellationToken.None, folderBrowserDialog.SelectedPath, null);
                    }
                }
            }
        }
    }
}
