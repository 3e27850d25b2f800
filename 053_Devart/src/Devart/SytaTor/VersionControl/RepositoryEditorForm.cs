/*
 * Hosts a dialog for choosing a source control system and editing one repository's settings in the
 * editor control for that system. The RepositoryInfo setter and the combo box both go through
 * EndSwitch, which creates each system's editor once, caches it, and docks the chosen one into the
 * settings group. Switching systems keeps the settings typed into each cached editor, so switching
 * back restores them. OK validates through the current editor's view model, while Test runs an
 * asynchronous connection check behind a wait overlay that the Cancel button can stop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using Devart.Shell.Controls;
using PerforceEditors;
using RepositoryEditors;
using RepositoryEditors2;
using TfsRepositoryEditor;
using VersionControl.Git.Ui;
namespace Devart.SytaTor.VersionControl
{
    public class RepositoryEditorForm : SizeableDialog, IRepositoryEditorForm, IForm
    {
        /// <summary>
        /// True when an existing repository was passed in; then the system combo stays disabled and
        /// OK validates with SaveEdit instead of SaveNew.
        /// </summary>
        private bool isEditMode;

        private IIocContainer iocContainer;

        private IContainer components;

        private TableLayoutPanel tlpMain;

        private LabelControl lbSourceControlSystem;

        private ImageComboBoxEdit cbSourceControlSystem;

        private GroupControl gbSourceControlSettings;

        private TableLayoutPanel tlpButtons;

        private SimpleButton btOk;

        private SimpleButton btCancel;

        private SimpleButton btTest;

        private WaitControl waitControl;

        private Timer changeWaitControlVisibilityTimer;

        /// <summary>
        /// Holds one editor per system already shown. Only the editor currently in the settings
        /// group has a parent, which Dispose relies on.
        /// </summary>
        private Dictionary<VersionControlType, Control> createdRepositoryEditors = new Dictionary<VersionControlType, Control>();

        /// <summary>
        /// Repository names that OK rejects, compared case-insensitively; it starts as an empty
        /// array so the Contains call in btOk_Click has a collection to search.
        /// </summary>
        private IEnumerable<string> Names { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RepositoryEditorForm(IIocContainer container)
        {
            // The controls must exist first: ApplicationSpecificPart replaces their designer texts
            // with resource strings, and PopulateImageComboBox fills the combo.
            this.InitializeComponent();
            this.ApplicationSpecificPart();
            this.PopulateImageComboBox();
            this.iocContainer = container;
            this.Names = new string[0];
        }

        /// <summary>
        /// Reading needs an editor to be current, so the setter or a combo selection must come
        /// first.
        /// </summary>
        public IRepositoryInfo RepositoryInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.CurrentRepositoryEditor.ViewModel.RepositoryInfo;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // A null value starts a new repository: edit mode is off and a fresh WorkingFolder
                // info is shown, so any non-null value is always edited as given.
                this.StartSwitch(value != null);
                this.EndSwitch(this.isEditMode ? value : VersionControlFactory.CreateRepositoryInfo(VersionControlType.WorkingFolder));
            }
        }

        protected override string HelpKeyword
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return HelpTopics.RepositoryEditorFormName;
            }
        }

        private Control CurrentEditor { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        private IViewModelHolder CurrentRepositoryEditor { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The initial size becomes the minimum and the maximum height equals the current
            // height, so the height is fixed and the width can only grow, up to 1200 pixels.
            this.MinimumSize = this.Size;
            this.MaximumSize = new Size(1200, this.Height);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartSwitch(bool editMode)
        {
            this.isEditMode = editMode;
            this.cbSourceControlSystem.Enabled = !editMode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PopulateImageComboBox()
        {
            ImageList list = UIUtils.GetVersionControlImageList();
            this.cbSourceControlSystem.Properties.SmallImages = list;
            // There is one combo item per enum value that CreateRepositoryEditor has an editor for (Conversation and
            // Scripts Archive have none). The image index is -1 when the image list has no key matching the value's name.
            foreach (VersionControlType item in Enum.GetValues(typeof(VersionControlType)).Cast<VersionControlType>().Distinct().Where(t => t != VersionControlType.Conversation && t != VersionControlType.ScriptsArchive))
            {
                // Distinct drops the repeats that Enum.GetValues returns for enum members sharing
                // one value, so each system appears once.
                this.cbSourceControlSystem.Properties.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(VersionControlUtils.GetVersionControlTypeDisplayName(item), item, list.Images.IndexOfKey(item.ToString())));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCurrentEditorType(VersionControlType type)
        {
            // For a system whose editor is cached, its current view model info is reused, so
            // settings entered before switching away come back; otherwise a new info for that type
            // is created.
            IRepositoryInfo repositoryInfo = null;
            if (this.createdRepositoryEditors.ContainsKey(type))
            {
                repositoryInfo = ((IViewModelHolder)(this.createdRepositoryEditors[type])).ViewModel.RepositoryInfo;
            }
            this.EndSwitch(repositoryInfo ?? VersionControlFactory.CreateRepositoryInfo(type));
        }

        /// <summary>
        /// Every editor returned by CreateRepositoryEditor must implement both IViewModelHolder and
        /// IScalableControl, or the casts below throw InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EndSwitch(IRepositoryInfo info)
        {
            if (this.CurrentEditor != null)
            {
                // Detaching the previous editor keeps it in the cache with its state but out of
                // the group box, so only one editor is shown at a time.
                this.CurrentEditor.Parent = null;
            }
            if (info == null)
            {
                // With no info the combo is cleared and no editor is shown, although CurrentEditor
                // still refers to the detached one.
                this.cbSourceControlSystem.SelectedIndex = -1;
                return;
            }
            foreach (DevExpress.XtraEditors.Controls.ImageComboBoxItem item in this.cbSourceControlSystem.Properties.Items)
            {
                if (((VersionControlType)item.Value) == info.VersionControl)
                {
                    this.cbSourceControlSystem.SelectedItem = item;
                    break;
                }
            }
            // The editor is created lazily. For example, choosing Git and then Subversion creates
            // two editors, and returning to Git reuses the first one.
            if (!this.createdRepositoryEditors.ContainsKey(info.VersionControl))
            {
                this.createdRepositoryEditors[info.VersionControl] = CreateRepositoryEditor(info.VersionControl);
            }
            this.CurrentEditor = this.createdRepositoryEditors[info.VersionControl];
            this.CurrentRepositoryEditor = (IViewModelHolder)this.CurrentEditor;
            Guard.ArgumentNotNull(this.CurrentEditor, "CurrentEditor");
            this.CurrentRepositoryEditor.ViewModel.RepositoryInfo = info;
            this.CurrentEditor.Padding = new System.Windows.Forms.Padding(8);
            this.CurrentEditor.Dock = DockStyle.Fill;
            this.CurrentEditor.Parent = this.gbSourceControlSettings;
            ((IScalableControl)(this.CurrentEditor)).PerformFontScaling();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetWaitControlVisible()
        {
            // Everything except Cancel is disabled at once, but the overlay only appears when the
            // timer ticks, which is after 1000 ms; quick tests never show it.
            this.lbSourceControlSystem.Enabled = this.cbSourceControlSystem.Enabled = this.gbSourceControlSettings.Enabled = this.btOk.Enabled = this.btTest.Enabled = false;
            this.changeWaitControlVisibilityTimer.Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetWaitControlVisible()
        {
            // The timer is stopped before hiding, so a pending tick cannot show the overlay after
            // the test has finished.
            this.changeWaitControlVisibilityTimer.Stop();
            this.waitControl.Visible = false;
            // The combo stays disabled in edit mode; the other controls are always re-enabled.
            this.cbSourceControlSystem.Enabled = !this.isEditMode;
            this.lbSourceControlSystem.Enabled = this.gbSourceControlSettings.Enabled = this.btOk.Enabled = this.btTest.Enabled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cbSourceControlSystem_SelectedIndexChanged(object sender, EventArgs e)
        {
            DevExpress.XtraEditors.Controls.ImageComboBoxItem selected = this.cbSourceControlSystem.SelectedItem as DevExpress.XtraEditors.Controls.ImageComboBoxItem;
            if (selected != null)
            {
                this.SetCurrentEditorType((VersionControlType)selected.Value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btOk_Click(object sender, EventArgs e)
        {
            Guard.ArgumentNotNull(this.CurrentEditor, "CurrentEditor");
            // The duplicate check ignores case, so "Main" clashes with an existing "main".
            if (this.Names.Contains(RepositoryInfo.Name, StringComparer.OrdinalIgnoreCase))
            {
                ServiceManager.Messages.ShowWarning(this, SourceControlSR.ErrorSameName);
                return;
            }
            // DialogResult is set only when validation passes; otherwise the dialog stays open.
            if (this.CurrentRepositoryEditor.ViewModel.Validate(isEditMode ? ValidationType.SaveEdit : ValidationType.SaveNew))
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btTest_Click(object sender, EventArgs e)
        {
            Guard.ArgumentNotNull(this.CurrentRepositoryEditor, "CurrentRepositoryEditor");
            this.SetWaitControlVisible();
            // The callback re-enables the controls whatever the outcome; only success shows a
            // message.
            this.CurrentRepositoryEditor.ViewModel.TestConnectionAsync((success)=>
                {
                    this.ResetWaitControlVisible();
                    if (success)
                    {
                        ServiceManager.Messages.ShowMessage(this, SourceControlSR.SuccessfullyConnected);
                    }
                });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btCancel_Click(object sender, EventArgs e)
        {
            // While a test is running, Cancel (also bound to Escape through CancelButton) stops
            // the test and keeps the dialog open; a second press closes it.
            if (this.CurrentRepositoryEditor.ViewModel.IsConnectionTesting())
            {
                this.CurrentRepositoryEditor.ViewModel.CancelTestConnection();
                this.ResetWaitControlVisible();
                return;
            }
            this.DialogResult = DialogResult.Cancel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void changeWaitControlVisibilityTimer_Tick(object sender, EventArgs e)
        {
            this.waitControl.Visible = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Control CreateRepositoryEditor(VersionControlType type)
        {
            // Every VersionControlType value that PopulateImageComboBox offers must have a case here.
            switch (type)
            {
                case VersionControlType.WorkingFolder:
                    return new WorkingFolderEditor();
                case VersionControlType.Subversion:
                    return new RepositoryEditorSvn(ServiceManager.Container);
                case VersionControlType.TeamFoundationServer:
                    return new RepositoryEditorTfs(ServiceManager.Container);
                case VersionControlType.Vault:
                    return new h11OoXksYUtthldFZs.EditorForType2(ServiceManager.Container);
                case VersionControlType.Perforce:
                    return new PerforceRepositoryEditor(ServiceManager.Container);
                case VersionControlType.Git:
                    return new RepositoryEditorGit(ServiceManager.Container);
                case VersionControlType.Mercurial:
                    return new h11OoXksYUtthldFZs.EditorForType5(ServiceManager.Container);
                case VersionControlType.CommandLine:
                    return new h11OoXksYUtthldFZs.EditorForType7(ServiceManager.Container);
                default:
                    // Reached for any type without an editor; EndSwitch calls this before it
                    // checks for null, so such an info throws here.
                    throw new NotImplementedException(type.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The current editor is parented inside the form and is disposed with it by
            // base.Dispose; cached editors that were detached have no parent and are disposed
            // here.
            if (disposing)
            {
                foreach (Control editor in this.createdRepositoryEditors.Values)
                {
                    if (editor != null && editor.Parent == null)
                    {
                        editor.Dispose();
                    }
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a two-column table: the label, the combo and the settings group are stacked on
        /// the left, and the OK, Test and Cancel buttons sit on the right, spanning all three rows.
        /// The hidden wait control is added to the form itself, outside the table.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.lbSourceControlSystem = new DevExpress.XtraEditors.LabelControl();
            this.cbSourceControlSystem = new DevExpress.XtraEditors.ImageComboBoxEdit();
            this.gbSourceControlSettings = new DevExpress.XtraEditors.GroupControl();
            this.tlpButtons = new System.Windows.Forms.TableLayoutPanel();
            this.btOk = new DevExpress.XtraEditors.SimpleButton();
            this.btTest = new DevExpress.XtraEditors.SimpleButton();
            this.btCancel = new DevExpress.XtraEditors.SimpleButton();
            this.waitControl = new Devart.Shell.Controls.WaitControl();
            this.changeWaitControlVisibilityTimer = new System.Windows.Forms.Timer();
            this.tlpMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbSourceControlSystem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbSourceControlSystem.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbSourceControlSettings)).BeginInit();
            this.tlpButtons.SuspendLayout();
            this.SuspendLayout();
            this.tlpMain.ColumnCount = 2;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpMain.Controls.Add(this.lbSourceControlSystem, 0, 0);
            this.tlpMain.Controls.Add(this.cbSourceControlSystem, 0, 1);
            this.tlpMain.Controls.Add(this.gbSourceControlSettings, 0, 2);
            this.tlpMain.Controls.Add(this.tlpButtons, 1, 0);
            this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpMain.Location = new System.Drawing.Point(8, 8);
            this.tlpMain.Name = "tlpMain";
            this.tlpMain.RowCount = 3;
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.Size = new System.Drawing.Size(568, 414);
            this.tlpMain.TabIndex = 0;
            this.lbSourceControlSystem.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            this.lbSourceControlSystem.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lbSourceControlSystem.Location = new System.Drawing.Point(2, 2);
            this.lbSourceControlSystem.Margin = new System.Windows.Forms.Padding(2, 2, 0, 4);
            this.lbSourceControlSystem.Name = "lbSourceControlSystem";
            this.lbSourceControlSystem.Size = new System.Drawing.Size(210, 13);
            this.lbSourceControlSystem.TabIndex = 0;
            this.lbSourceControlSystem.Text = "&Source control system:";
            this.cbSourceControlSystem.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbSourceControlSystem.Location = new System.Drawing.Point(0, 19);
            this.cbSourceControlSystem.Margin = new System.Windows.Forms.Padding(0);
            this.cbSourceControlSystem.Name = "cbSourceControlSystem";
            this.cbSourceControlSystem.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbSourceControlSystem.Properties.DropDownRows = 8;
            this.cbSourceControlSystem.Size = new System.Drawing.Size(481, 20);
            this.cbSourceControlSystem.TabIndex = 0;
            this.cbSourceControlSystem.SelectedIndexChanged += new System.EventHandler(this.cbSourceControlSystem_SelectedIndexChanged);
            this.gbSourceControlSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbSourceControlSettings.Location = new System.Drawing.Point(0, 47);
            this.gbSourceControlSettings.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.gbSourceControlSettings.Name = "gbSourceControlSettings";
            this.gbSourceControlSettings.Size = new System.Drawing.Size(481, 367);
            this.gbSourceControlSettings.TabIndex = 2;
            this.gbSourceControlSettings.Text = "Source control settings";
            this.tlpButtons.AutoSize = true;
            this.tlpButtons.ColumnCount = 1;
            this.tlpButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpButtons.Controls.Add(this.btOk, 0, 0);
            this.tlpButtons.Controls.Add(this.btTest, 0, 1);
            this.tlpButtons.Controls.Add(this.btCancel, 0, 2);
            this.tlpButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpButtons.Location = new System.Drawing.Point(481, 0);
            this.tlpButtons.Margin = new System.Windows.Forms.Padding(0);
            this.tlpButtons.Name = "tlpButtons";
            this.tlpButtons.RowCount = 4;
            this.tlpMain.SetRowSpan(this.tlpButtons, 3);
            this.tlpButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpButtons.Size = new System.Drawing.Size(87, 414);
            this.tlpButtons.TabIndex = 10;
            this.btOk.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btOk.Location = new System.Drawing.Point(12, 0);
            this.btOk.Margin = new System.Windows.Forms.Padding(12, 0, 0, 0);
            this.btOk.Name = "btOk";
            this.btOk.Size = new System.Drawing.Size(75, 23);
            this.btOk.TabIndex = 0;
            this.btOk.Text = "OK";
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            this.btTest.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btTest.Location = new System.Drawing.Point(12, 31);
            this.btTest.Margin = new System.Windows.Forms.Padding(12, 8, 0, 0);
            this.btTest.Name = "btTest";
            this.btTest.Size = new System.Drawing.Size(75, 23);
            this.btTest.TabIndex = 3;
            this.btTest.Text = "&Test";
            this.btTest.Click += new System.EventHandler(this.btTest_Click);
            this.btCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btCancel.Location = new System.Drawing.Point(12, 62);
            this.btCancel.Margin = new System.Windows.Forms.Padding(12, 8, 0, 0);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 1;
            this.btCancel.Text = "Cancel";
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            this.waitControl.Active = true;
            this.waitControl.AutoSize = true;
            this.waitControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.waitControl.Caption = "Testing Connection...";
            this.waitControl.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.waitControl.Description = "";
            this.waitControl.DrawBorder = true;
            this.waitControl.Location = new System.Drawing.Point(141, 194);
            this.waitControl.Margin = new System.Windows.Forms.Padding(0);
            this.waitControl.Name = "waitControl";
            this.waitControl.Padding = new System.Windows.Forms.Padding(1);
            this.waitControl.Size = new System.Drawing.Size(213, 40);
            this.waitControl.TabIndex = 0;
            this.waitControl.Visible = false;
            this.changeWaitControlVisibilityTimer.Interval = 1000;
            this.changeWaitControlVisibilityTimer.Tick += new System.EventHandler(this.changeWaitControlVisibilityTimer_Tick);
            this.AcceptButton = this.btOk;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(584, 430);
            this.Controls.Add(this.waitControl);
            this.Controls.Add(this.tlpMain);
            this.HelpButton = true;
            this.Name = "RepositoryEditorForm";
            this.Padding = new System.Windows.Forms.Padding(8);
            this.Text = "Source Control Repository Properties";
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbSourceControlSystem.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbSourceControlSystem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbSourceControlSettings)).EndInit();
            this.tlpButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplicationSpecificPart()
        {
            // These resource strings overwrite the literal texts that InitializeComponent
            // assigned.
            this.lbSourceControlSystem.Text = VersionControlRes.RepositoryEditorForm_lbSourceControlSystem_Text;
            this.gbSourceControlSettings.Text = VersionControlRes.RepositoryEditorForm_gbSourceControlSettings_Text;
            this.btOk.Text = VersionControlRes.RepositoryEditorForm_btOk_Text;
            this.btCancel.Text = VersionControlRes.RepositoryEditorForm_btCancel_Text;
            this.btTest.Text = VersionControlRes.RepositoryEditorForm_btTest_Text;
            this.Text = VersionControlRes.RepositoryEditorForm_this_Text;
            waitControl.Caption = VersionControlRes.RepositoryEditorForm_waitControl_Caption;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        DialogResult IForm.ShowDialog()
        {
            // Lets callers that only hold IForm open the dialog modally by forwarding to
            // Form.ShowDialog.
            return ShowDialog();
        }
    }
}
