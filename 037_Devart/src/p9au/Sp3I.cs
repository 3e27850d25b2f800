/*
 * A wizard page where the user picks a source and a target database connection; it checks both
 * servers and writes the choices into the object returned by the wizard's npoQ(). When either
 * DestinationControl raises PropertyChanged for its connection, the handler stores the connection
 * through qpu4 or Lpu5 and then calls OnConnectionChanged, which runs Rp3h to validate and set
 * CanContinue. LoadStateInternal goes the other way: it pushes the stored connections into the
 * controls and pings each one, with the loading flag set so the handlers skip their reset and
 * modified-state side effects. SaveState later rebuilds the Databases list from what was chosen
 * here.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.Controls;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.UI.Interfaces;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Wizards;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace p9au 
{
    /// <summary>
    /// Wizard page that owns two DestinationControl instances, one for the source and one for the
    /// target, plus buttons to copy or swap their connections.
    /// </summary>
    internal class Sp3I : WizardPage {
        #region Fields

        /// <summary>
        /// The host wizard cast to wpry; every stored connection and every setting this page
        /// touches is reached through it.
        /// </summary>
        private wpry wizard;
        private Devart.SytaTor.Controls.LoadProjectControl loadProjectControl;
        private System.Windows.Forms.TableLayoutPanel tlpSourceTargetLayout;
        private System.Windows.Forms.TableLayoutPanel tlpButtonsLayout;
        private DevExpress.XtraEditors.GroupControl sourceGroupControl;
        private DevExpress.XtraEditors.GroupControl targetGroupControl;
        private Devart.SytaTor.Controls.DestinationControl sourceDestinationControl;
        private Devart.SytaTor.Controls.DestinationControl targetDestinationControl;
        private DevExpress.XtraEditors.LabelControl lbWarningTextSource;
        private DevExpress.XtraEditors.LabelControl lbWarningTextTarget;
        private DevExpress.XtraEditors.SimpleButton btSwapDestinations;
        private DevExpress.XtraEditors.SimpleButton btCopySourceToTarget;
        private DevExpress.XtraEditors.SimpleButton btCopyTargetToSource;
        /// <summary>
        /// True only while LoadStateInternal runs, and cleared in its finally block. While it is
        /// set, the change handlers do not mark the wizard modified, do not run Rp3h and do not
        /// reset per-database settings.
        /// </summary>
        private bool loading;
        /// <summary>
        /// The source connection as it stood after loading and pinging. SaveState compares it by
        /// reference with the current one to decide whether the Databases list is stale.
        /// </summary>
        private IDataConnectionSupport lastSourceConnection;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTip;
        private bool canContinue;

        #endregion Fields

        #region .ctor and Initialize Component

        /// <summary>
        /// Construction order matters: InitializeComponent creates the controls, and
        /// LocalizeComponent then overwrites the designer's button captions. The cast of
        /// base.Wizard to wpry throws InvalidCastException if the host wizard is of any other type.
        /// Each destination control resolves its own presenter from the container for the wizard's
        /// provider.
        /// </summary>
        public Sp3I(IWizard wizardHost) : base(wizardHost) {
            InitializeComponent();
            LocalizeComponent();
            this.sourceGroupControl.Text = GlossaryRes.Source;
            this.targetGroupControl.Text = GlossaryRes.Target;
            this.wizard = (wpry)base.Wizard;
            this.sourceDestinationControl.DestinationPresenter = Devart.Shell.IocContainerExtentions.Resolve<IDestinationPresenter>(Devart.Shell.ServiceManager
                                                                                                                                    .GetContainer(this.wizard.Provider
                                                                                                                                                ));
            this.sourceDestinationControl.SetProperty(DestinationProperty.Provider, this.wizard.Provider);
            this.targetDestinationControl.DestinationPresenter = Devart.Shell.IocContainerExtentions.Resolve<IDestinationPresenter>(Devart.Shell.ServiceManager
                                                                                                                                    .GetContainer(this.wizard.Provider
                                                                                                                                                ));
            this.targetDestinationControl.SetProperty(DestinationProperty.Provider, this.wizard.Provider);
            this.loadProjectControl.LoadTemplate += new LoadProjectControl.LoadMethod(this.wizard.Ypob);
            this.loadProjectControl.SelectTemplate += new LoadProjectControl.SelectMethod(this.OnSelectTemplate);
            this.btCopySourceToTarget.ImageList = this.btCopyTargetToSource.ImageList = this.btSwapDestinations.ImageList = this.lbWarningTextTarget.Appearance.ImageList = this.lbWarningTextSource.Appearance.ImageList = ServiceManager.Images.ImageList;
            this.lbWarningTextSource.Appearance.ImageIndex = this.lbWarningTextTarget.Appearance.ImageIndex = ServiceManager.Images.GetImageIndex(20);
            this.btCopySourceToTarget.ImageIndex = ServiceManager.Images.GetImageIndex(53);
            this.btSwapDestinations.ImageIndex = ServiceManager.Images.GetImageIndex(819);
            this.btCopyTargetToSource.ImageIndex = ServiceManager.Images.GetImageIndex(52);
            this.toolTip.SetToolTip(this.btCopySourceToTarget, SR.SourceTargetControl_CopySourceToTargetHint);
            this.toolTip.SetToolTip(this.btSwapDestinations, SR.SourceTargetControl_ChangeDestinationsHint);
            this.toolTip.SetToolTip(this.btCopyTargetToSource, SR.SourceTargetControl_CopyTargetToSourceHint);
            // Both copy buttons take the best width of the source-to-target button, measured after
            // localization, so the two stay the same width.
            this.btCopySourceToTarget.Width = this.btCopyTargetToSource.Width = this.btCopySourceToTarget.CalcBestSize().Width;
        }

        #endregion .ctor and Initialize Component

        #region Properties

        /// <summary>
        /// Each assignment also calls UpdateButtons, so Rp3h refreshes the wizard buttons twice per
        /// validation.
        /// </summary>
        protected override bool CanContinue {
            get { return this.canContinue; }
            set {
                this.canContinue = value;
                UpdateButtons();
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Runs when the page state is saved. If the source connection is no longer the same
        /// instance recorded at load, the Databases list is cleared before anything is added to it.
        /// </summary>
        public override void SaveState() {
            base.SaveState();
            if (!ReferenceEquals(lastSourceConnection, this.wizard.npoQ().Npue())) {
                this.wizard.npoQ().Databases.Clear();
            }
            if (this.wizard.gpog() != null) {
                this.wizard.gpog().Sort();
                // Each name from gpog(), sorted first, becomes a new x9wu entry with Operation set
                // to Copy. FpoZ(null) then runs, which happens only when gpog() returned a list.
                foreach(string name in this.wizard.gpog())
                    this.wizard.npoQ().Databases.Add(new x9wu() { DatabaseName = name, Operation = zpbS.Copy });
                this.wizard.FpoZ(null);
            }
            // When vpoq() is true, the source-side settings UpuB, SourceProxyAccount and
            // SharedFolder are cleared.
            if (this.wizard.vpoq()) {
                this.wizard.npoQ().UpuB(null);
                this.wizard.npoQ().SourceProxyAccount = null;
                this.wizard.npoQ().SharedFolder = null;
            }
        }

        /// <summary>
        /// Validates both connections and returns the result that it also stores in CanContinue.
        /// Both warning labels are hidden first, so only warnings from this run stay visible.
        /// </summary>
        public bool Rp3h() {
            ShowWarning(string.Empty, lbWarningTextSource);
            ShowWarning(string.Empty, lbWarningTextTarget);
            try {
                // Closed connections are opened before validation, because the checks read
                // ServerInformation. If the user cancels an open, the page cannot continue and no
                // server check runs.
                if (this.wizard.npoQ().Npue() != null && !this.wizard.npoQ().Npue().IsOpen)
                    this.wizard.npoQ().Npue().Open();
                if (this.wizard.npoQ().npuN() != null && !this.wizard.npoQ().npuN().IsOpen)
                    this.wizard.npoQ().npuN().Open();
            } catch(OperationCanceledException) {
                CanContinue = false;
                return false;
            }
            CanContinue = CheckSource();
            // The non-short-circuit & makes CheckTarget run even when the source fails, so both
            // warnings can be shown at once.
            CanContinue = CanContinue & CheckTarget();
            return CanContinue;
        }

        /// <summary>
        /// The loadState == false case only calls the base method. With loadState true, the stored
        /// connections are shown first, then pinged, then stored back: a ping that fails with
        /// DbException stores null for that side.
        /// </summary>
        protected override void LoadStateInternal(bool loadState) {
            this.loading = true;
            try {
                base.LoadStateInternal(loadState);
                if (loadState) {
                    this.loadProjectControl.LoadTemplateList(this.wizard.CustomTemplates.ItemList);
                    this.sourceDestinationControl.InitializeConnections();
                    this.targetDestinationControl.InitializeConnections();
                    this.UpdateSourceDestination();
                    this.UpdateTargetDestination();
                    var connection = this.wizard.npoQ().Npue();
                    try {
                        // A cancelled ping empties both controls before the exception is rethrown.
                        // The outer catch then runs Rp3h again, so warnings and CanContinue
                        // reflect the emptied state.
                        this.PingConnection(ref connection);
                    } catch(OperationCanceledException ex) {
                        this.sourceDestinationControl.SetProperty(DestinationProperty.Connection, null);
                        this.targetDestinationControl.SetProperty(DestinationProperty.Connection, null);
                        throw ex;
                    }
                    this.wizard.npoQ().qpu4(connection);
                    // Recorded after the ping, so it holds either the live connection or null.
                    lastSourceConnection = this.wizard.npoQ().Npue();
                    this.UpdateSourceDestination();
                    connection = this.wizard.npoQ().npuN();
                    try {
                        this.PingConnection(ref connection);
                    } catch(OperationCanceledException ex) {
                        this.targetDestinationControl.SetProperty(DestinationProperty.Connection, null);
                        throw ex;
                    }
                    this.wizard.npoQ().Lpu5(connection);
                    this.UpdateTargetDestination();
                    UpdateButtons();
                    // Validation runs last, once both connections and the buttons are up to date.
                    this.Rp3h();
                }
            } catch(OperationCanceledException ex) {
                this.Rp3h();
                throw ex;
            } finally {
                this.loading = false;
            }
        }

        #endregion Methods

        #region Misc

        private void UpdateSourceDestination() {
            if (this.wizard.npoQ().Npue() != null)
                this.sourceDestinationControl.SetProperty(DestinationProperty.Connection, this.wizard.npoQ().Npue().DataConnection);
            else
                this.sourceDestinationControl.SetProperty(DestinationProperty.Connection, null);
        }


        private void UpdateTargetDestination() {
            if (this.wizard.npoQ().npuN() != null)
                this.targetDestinationControl.SetProperty(DestinationProperty.Connection, this.wizard.npoQ().npuN().DataConnection);
            else
                this.targetDestinationControl.SetProperty(DestinationProperty.Connection, null);
        }

        /// <summary>
        /// Reloads the page state for the chosen template. TemplateText is set after
        /// base.LoadState, so the reload runs first and the template text is applied last.
        /// </summary>
        private void OnSelectTemplate(object sender, string templateText) {
            this.NextTimeReload();
            base.LoadState();
            this.loadProjectControl.TemplateText = templateText;
        }

        /// <summary>
        /// A null or empty text hides the label and leaves its previous text in place.
        /// </summary>
        private void ShowWarning(string text, LabelControl label) {
            if (string.IsNullOrEmpty(text)) {
                label.Visible = false;
                return;
            }
            label.Text = text;
            label.Visible = true;
        }


        /// <summary>
        /// Any DbException from Ping is shown to the user and sets the caller's variable to null.
        /// Other exceptions, OperationCanceledException among them, pass through to the caller.
        /// </summary>
        private void PingConnection(ref IDataConnectionSupport connection) {
            try {
                if (connection != null)
                    connection.Ping();
            } catch(DbException ex) {
                connection = null;
                ServiceManager.Messages.ShowError(this, ex);
            }
        }

        #endregion Misc

        #region Windows Form Designer generated code

        /// <summary>
        /// Layout: two 50% columns, with the source and target group boxes in row 0, the button row
        /// spanning both columns in row 1, and the two warning labels in row 2. All three buttons
        /// start disabled and are enabled only by the connection-change handlers.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.tlpSourceTargetLayout = new System.Windows.Forms.TableLayoutPanel();
            this.sourceGroupControl = new DevExpress.XtraEditors.GroupControl();
            this.sourceDestinationControl = new Devart.SytaTor.Controls.DestinationControl();
            this.targetGroupControl = new DevExpress.XtraEditors.GroupControl();
            this.targetDestinationControl = new Devart.SytaTor.Controls.DestinationControl();
            this.tlpButtonsLayout = new System.Windows.Forms.TableLayoutPanel();
            this.btCopySourceToTarget = new DevExpress.XtraEditors.SimpleButton();
            this.btSwapDestinations = new DevExpress.XtraEditors.SimpleButton();
            this.btCopyTargetToSource = new DevExpress.XtraEditors.SimpleButton();
            this.lbWarningTextSource = new DevExpress.XtraEditors.LabelControl();
            this.lbWarningTextTarget = new DevExpress.XtraEditors.LabelControl();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.loadProjectControl = new Devart.SytaTor.Controls.LoadProjectControl();
            this.tlpSourceTargetLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sourceGroupControl)).BeginInit();
            this.sourceGroupControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.targetGroupControl)).BeginInit();
            this.targetGroupControl.SuspendLayout();
            this.tlpButtonsLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpSourceTargetLayout
            // 
            this.tlpSourceTargetLayout.AutoSize = true;
            this.tlpSourceTargetLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpSourceTargetLayout.ColumnCount = 2;
            this.tlpSourceTargetLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpSourceTargetLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpSourceTargetLayout.Controls.Add(this.sourceGroupControl, 0, 0);
            this.tlpSourceTargetLayout.Controls.Add(this.targetGroupControl, 1, 0);
            this.tlpSourceTargetLayout.Controls.Add(this.tlpButtonsLayout, 0, 1);
            this.tlpSourceTargetLayout.Controls.Add(this.lbWarningTextSource, 0, 2);
            this.tlpSourceTargetLayout.Controls.Add(this.lbWarningTextTarget, 1, 2);
            this.tlpSourceTargetLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpSourceTargetLayout.Location = new System.Drawing.Point(8, 79);
            this.tlpSourceTargetLayout.Margin = new System.Windows.Forms.Padding(0);
            this.tlpSourceTargetLayout.Name = "tlpSourceTargetLayout";
            this.tlpSourceTargetLayout.RowCount = 3;
            this.tlpSourceTargetLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpSourceTargetLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpSourceTargetLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpSourceTargetLayout.Size = new System.Drawing.Size(598, 198);
            this.tlpSourceTargetLayout.TabIndex = 0;
            // 
            // sourceGroupControl
            // 
            this.sourceGroupControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sourceGroupControl.AutoSize = true;
            this.sourceGroupControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.sourceGroupControl.Controls.Add(this.sourceDestinationControl);
            this.sourceGroupControl.Location = new System.Drawing.Point(0, 0);
            this.sourceGroupControl.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.sourceGroupControl.Name = "sourceGroupControl";
            this.sourceGroupControl.Padding = new System.Windows.Forms.Padding(8);
            this.sourceGroupControl.Size = new System.Drawing.Size(295, 128);
            this.sourceGroupControl.TabIndex = 0;
            // 
            // sourceDestinationControl
            // 
            this.sourceDestinationControl.AutoHeight = true;
            this.sourceDestinationControl.AutoSize = true;
            this.sourceDestinationControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.sourceDestinationControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sourceDestinationControl.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.sourceDestinationControl.Location = new System.Drawing.Point(10, 29);
            this.sourceDestinationControl.Margin = new System.Windows.Forms.Padding(0);
            this.sourceDestinationControl.Name = "sourceDestinationControl";
            this.sourceDestinationControl.ScaleControls = true;
            this.sourceDestinationControl.ShowConnectionButtons = true;
            this.sourceDestinationControl.ShowServerVersion = true;
            this.sourceDestinationControl.Size = new System.Drawing.Size(275, 89);
            this.sourceDestinationControl.TabIndex = 0;
            this.sourceDestinationControl.UseCustomActiveControlTracking = false;
            this.sourceDestinationControl.PropertyChanged += new System.EventHandler<Devart.Shell.PropertyChangedEventArgs<Devart.SytaTor.Controls.DestinationProperty>>(this.OnSourcePropertyChanged);
            // 
            // targetGroupControl
            // 
            this.targetGroupControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.targetGroupControl.AutoSize = true;
            this.targetGroupControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.targetGroupControl.Controls.Add(this.targetDestinationControl);
            this.targetGroupControl.Location = new System.Drawing.Point(303, 0);
            this.targetGroupControl.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.targetGroupControl.Name = "targetGroupControl";
            this.targetGroupControl.Padding = new System.Windows.Forms.Padding(8);
            this.targetGroupControl.Size = new System.Drawing.Size(295, 128);
            this.targetGroupControl.TabIndex = 1;
            // 
            // targetDestinationControl
            // 
            this.targetDestinationControl.AutoHeight = true;
            this.targetDestinationControl.AutoSize = true;
            this.targetDestinationControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.targetDestinationControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.targetDestinationControl.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.targetDestinationControl.Location = new System.Drawing.Point(10, 29);
            this.targetDestinationControl.Margin = new System.Windows.Forms.Padding(0);
            this.targetDestinationControl.Name = "targetDestinationControl";
            this.targetDestinationControl.ScaleControls = true;
            this.targetDestinationControl.ShowConnectionButtons = true;
            this.targetDestinationControl.ShowServerVersion = true;
            this.targetDestinationControl.Size = new System.Drawing.Size(275, 89);
            this.targetDestinationControl.TabIndex = 0;
            this.targetDestinationControl.UseCustomActiveControlTracking = false;
            this.targetDestinationControl.PropertyChanged += new System.EventHandler<Devart.Shell.PropertyChangedEventArgs<Devart.SytaTor.Controls.DestinationProperty>>(this.OnTargetPropertyChanged);
            // 
            // tlpButtonsLayout
            // 
            this.tlpButtonsLayout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tlpButtonsLayout.AutoSize = true;
            this.tlpButtonsLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpButtonsLayout.ColumnCount = 4;
            this.tlpSourceTargetLayout.SetColumnSpan(this.tlpButtonsLayout, 2);
            this.tlpButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 45F));
            this.tlpButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tlpButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tlpButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 45F));
            this.tlpButtonsLayout.Controls.Add(this.btSwapDestinations, 1, 0);
            this.tlpButtonsLayout.Controls.Add(this.btCopyTargetToSource, 3, 0);
            this.tlpButtonsLayout.Controls.Add(this.btCopySourceToTarget, 0, 0);
            this.tlpButtonsLayout.Location = new System.Drawing.Point(0, 128);
            this.tlpButtonsLayout.Margin = new System.Windows.Forms.Padding(0);
            this.tlpButtonsLayout.Name = "tlpButtonsLayout";
            this.tlpButtonsLayout.RowCount = 1;
            this.tlpButtonsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpButtonsLayout.Size = new System.Drawing.Size(598, 38);
            this.tlpButtonsLayout.TabIndex = 2;
            // 
            // btCopySourceToTarget
            // 
            this.btCopySourceToTarget.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btCopySourceToTarget.Enabled = false;
            this.btCopySourceToTarget.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleRight;
            this.btCopySourceToTarget.Location = new System.Drawing.Point(214, 8);
            this.btCopySourceToTarget.Margin = new System.Windows.Forms.Padding(0);
            this.btCopySourceToTarget.Name = "btCopySourceToTarget";
            this.btCopySourceToTarget.Size = new System.Drawing.Size(60, 24);
            this.btCopySourceToTarget.TabIndex = 4;
            this.btCopySourceToTarget.Text = "C&opy";
            this.btCopySourceToTarget.Click += new System.EventHandler(this.OnCopyClick);
            // 
            // btSwapDestinations
            // 
            this.btSwapDestinations.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.btSwapDestinations.Enabled = false;
            this.tlpButtonsLayout.SetColumnSpan(this.btSwapDestinations, 2);
            this.btSwapDestinations.ImageLocation = DevExpress.XtraEditors.ImageLocation.TopCenter;
            this.btSwapDestinations.Location = new System.Drawing.Point(282, 8);
            this.btSwapDestinations.Margin = new System.Windows.Forms.Padding(8);
            this.btSwapDestinations.Name = "btSwapDestinations";
            this.btSwapDestinations.Size = new System.Drawing.Size(34, 24);
            this.btSwapDestinations.TabIndex = 2;
            this.btSwapDestinations.Click += new System.EventHandler(this.OnSwapDestinationsClick);
            // 
            // btCopyTargetToSource
            // 
            this.btCopyTargetToSource.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.btCopyTargetToSource.Enabled = false;
            this.btCopyTargetToSource.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            this.btCopyTargetToSource.Location = new System.Drawing.Point(324, 8);
            this.btCopyTargetToSource.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.btCopyTargetToSource.Name = "btCopyTargetToSource";
            this.btCopyTargetToSource.Size = new System.Drawing.Size(60, 24);
            this.btCopyTargetToSource.TabIndex = 3;
            this.btCopyTargetToSource.Text = "Cop&y";
            this.btCopyTargetToSource.Click += new System.EventHandler(this.OnCopyClick);
            // 
            // lbWarningTextSource
            // 
            this.lbWarningTextSource.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbWarningTextSource.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.lbWarningTextSource.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.lbWarningTextSource.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lbWarningTextSource.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftTop;
            this.lbWarningTextSource.Location = new System.Drawing.Point(4, 182);
            this.lbWarningTextSource.Margin = new System.Windows.Forms.Padding(4, 16, 4, 4);
            this.lbWarningTextSource.Name = "lbWarningTextSource";
            this.lbWarningTextSource.Size = new System.Drawing.Size(291, 0);
            this.lbWarningTextSource.TabIndex = 3;
            this.lbWarningTextSource.Visible = false;
            // 
            // lbWarningTextTarget
            // 
            this.lbWarningTextTarget.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbWarningTextTarget.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.lbWarningTextTarget.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.lbWarningTextTarget.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lbWarningTextTarget.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftTop;
            this.lbWarningTextTarget.Location = new System.Drawing.Point(303, 182);
            this.lbWarningTextTarget.Margin = new System.Windows.Forms.Padding(4, 16, 4, 4);
            this.lbWarningTextTarget.Name = "lbWarningTextTarget";
            this.lbWarningTextTarget.Size = new System.Drawing.Size(291, 0);
            this.lbWarningTextTarget.TabIndex = 4;
            this.lbWarningTextTarget.Visible = false;
            // 
            // toolTip
            // 
            this.toolTip.AutomaticDelay = 3000;
            this.toolTip.AutoPopDelay = 3000;
            this.toolTip.InitialDelay = 700;
            this.toolTip.ReshowDelay = 700;
            // 
            // loadProjectControl
            // 
            this.loadProjectControl.AutoSize = true;
            this.loadProjectControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.loadProjectControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.loadProjectControl.Location = new System.Drawing.Point(8, 8);
            this.loadProjectControl.Margin = new System.Windows.Forms.Padding(0);
            this.loadProjectControl.Name = "loadProjectControl";
            this.loadProjectControl.Padding = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.loadProjectControl.Size = new System.Drawing.Size(598, 71);
            this.loadProjectControl.TabIndex = 1;
            this.loadProjectControl.TemplateText = "No project loaded";
            // 
            // SelectConnectionsPage
            // 
            this.Controls.Add(this.tlpSourceTargetLayout);
            this.Controls.Add(this.loadProjectControl);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "SelectConnectionsPage";
            this.Padding = new System.Windows.Forms.Padding(8);
            this.Size = new System.Drawing.Size(614, 285);
            this.tlpSourceTargetLayout.ResumeLayout(false);
            this.tlpSourceTargetLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sourceGroupControl)).EndInit();
            this.sourceGroupControl.ResumeLayout(false);
            this.sourceGroupControl.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.targetGroupControl)).EndInit();
            this.targetGroupControl.ResumeLayout(false);
            this.targetGroupControl.PerformLayout();
            this.tlpButtonsLayout.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private void LocalizeComponent() {
            this.btCopySourceToTarget.Text = MsSqlRes.SelectConnectionsPage_btCopySourceToTarget_Text;
            this.btCopyTargetToSource.Text = MsSqlRes.SelectConnectionsPage_btCopyTargetToSource_Text;
        }


        #endregion Windows Form Designer generated code

        #region Events

        /// <summary>
        /// Shared by both property-changed handlers. ChangeSequence runs even while loading, but
        /// SetModified and Rp3h run only outside it. Swap is enabled when at least one side has a
        /// connection.
        /// </summary>
        private void OnConnectionChanged() {
            this.UpdateButtons();
            if (!this.loading)
                this.wizard.SetModified();
            this.wizard.ChangeSequence();
            if (!this.loading) {
                this.Rp3h();
            }
            this.btSwapDestinations.Enabled = this.wizard.npoQ().Npue() != null || this.wizard.npoQ().npuN() != null;
        }

        /// <summary>
        /// Only changes to the Connection property are handled. A null connection stores null and
        /// disables copying to the target.
        /// </summary>
        private void OnSourcePropertyChanged(object sender, Devart.Shell.PropertyChangedEventArgs<Devart.SytaTor.Controls.DestinationProperty> e) {
            if (e.PropertyId == Devart.SytaTor.Controls.DestinationProperty.Connection) {
                var connection = (IDataConnection)this.sourceDestinationControl.GetProperty(e.PropertyId);
                this.btCopySourceToTarget.Enabled = connection != null;
                if (connection == null) {
                    this.wizard.npoQ().qpu4(null);
                    this.btCopySourceToTarget.Enabled = false;
                } else {
                    this.wizard.npoQ().qpu4(connection.ConnectionSupport);
                    this.btCopySourceToTarget.Enabled = true;
                }
                // OnConnectionChanged runs before the per-database source settings below are
                // reset, so validation sees the new connection first.
                this.OnConnectionChanged();
                if (!this.loading) {
                    // Outside loading, a new source invalidates the K9wQ value of each database
                    // entry and the source-side settings, which are all cleared here.
                    this.wizard.npoQ().Databases.ForEach((Action<x9wu>)((doi) => doi.K9wQ(null)));
                    this.wizard.npoQ().UpuB(null);
                    this.wizard.npoQ().SourceProxyAccount = null;
                    this.wizard.npoQ().SharedFolder = null;
                }
            }
        }

        /// <summary>
        /// Mirrors the source handler. On a change outside loading it clears each entry's
        /// TargetDatabaseInfo, Kpuf and TargetProxyAccount.
        /// </summary>
        private void OnTargetPropertyChanged(object sender, Devart.Shell.PropertyChangedEventArgs<Devart.SytaTor.Controls.DestinationProperty> e) {
            if (e.PropertyId == Devart.SytaTor.Controls.DestinationProperty.Connection) {
                var connection = (IDataConnection)this.targetDestinationControl.GetProperty(e.PropertyId);
                if (connection == null) {
                    this.wizard.npoQ().Lpu5(null);
                    this.btCopyTargetToSource.Enabled = false;
                } else {
                    this.wizard.npoQ().Lpu5(connection.ConnectionSupport);
                    this.btCopyTargetToSource.Enabled = true;
                }
                this.OnConnectionChanged();
                if (!this.loading) {
                    this.wizard.npoQ().Databases.ForEach((Action<x9wu>)((doi) => doi.TargetDatabaseInfo = null));
                    this.wizard.npoQ().Kpuf(null);
                    this.wizard.npoQ().TargetProxyAccount = null;
                }
            }
        }

        /// <summary>
        /// Validates the value returned by hpox(), not npoQ().Npue(), and shows any message under
        /// the source box.
        /// </summary>
        private bool CheckSource() {
            string message;
            if (!ValidateSourceServer(this.wizard.hpox(), out message)) {
                this.ShowWarning(message, this.lbWarningTextSource);
                return false;
            }
            return true;
        }

        private bool CheckTarget() {
            string message;
            if (!ValidateTargetServer(this.wizard.npoQ().Npue(), this.wizard.npoQ().npuN(), out message)) {
                this.ShowWarning(message, this.lbWarningTextTarget);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A null source counts as valid with no message. The unboxing casts need the IsSqlAzure
        /// property to hold a bool. A ServerVersionNumber below 9000000 is rejected.
        /// </summary>
        private bool ValidateSourceServer(IDataConnectionSupport source, out string message) {
            message = null;
            if (source == null)
                return true;
            if ((bool)source.ServerInformation.GetProperty("IsSqlAzure")) {
                message = string.Format(MsSqlSR.DatabaseTransferError_ServerIsAzure, GlossaryRes.Source);
                return false;
            }
            if (source.ServerInformation.ServerVersionNumber < 9000000) {
                message = string.Format(MsSqlSR.DatabaseTransferError_ServerNotSupported, GlossaryRes.Source);
                return false;
            }
            // Only when Hpo8() is non-null, XpoA is updated before vpoq() is read. After that, the
            // d9zB.D9zW check on the source is skipped when vpoq() is true.
            if (this.wizard.Hpo8() != null) {
                this.wizard.XpoA(wpry.rprd(this.wizard.hpox(), this.wizard.Hpo8()));
                if (!this.wizard.vpoq() && !d9zB.D9zW(source)) {
                    message = MsSqlSR.DatabaseTransferError_SqlAgentNotRunningOnSource;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A null target is valid. A null source gives sourceVersion -1, so any target version
        /// passes the first check. For example, source 10000000 and target 9500000 fail because
        /// 9500000 &lt; 10000000.
        /// </summary>
        private bool ValidateTargetServer(IDataConnectionSupport source, IDataConnectionSupport target, out string message) {
            message = null;
            if (target == null)
                return true;
            var sourceVersion = source == null ? -1 : source.ServerInformation.ServerVersionNumber;
            if (target.ServerInformation.ServerVersionNumber < sourceVersion) {
                message = MsSqlSR.DatabaseTransferError_InvalidTargetServerVersion;
                return false;
            }
            // The unboxing cast needs ServerEngineNumber to hold an int. The value 4 is rejected
            // with the TargetServerIsExpress message.
            if ((int)target.ServerInformation.GetProperty("ServerEngineNumber") == 4) {
                message = MsSqlSR.DatabaseTransferError_TargetServerIsExpress;
                return false;
            }
            if ((bool)target.ServerInformation.GetProperty("IsSqlAzure")) {
                message = string.Format(MsSqlSR.DatabaseTransferError_ServerIsAzure, GlossaryRes.Target);
                return false;
            }
            if (target.ServerInformation.ServerVersionNumber < 9000000) {
                message = string.Format(MsSqlSR.DatabaseTransferError_ServerNotSupported, GlossaryRes.Target);
                return false;
            }
            // This runs last, so it is reached only by a target that passed every earlier check.
            if (!d9zB.D9zW(target)) {
                message = MsSqlSR.DatabaseTransferError_SqlAgentNotRunningOnTarget;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Both connections are read before either control changes, so the second assignment still
        /// uses the original source. Each control's list is reinitialized before its connection is
        /// set.
        /// </summary>
        private void OnSwapDestinationsClick(object sender, EventArgs e) {
            var connection = this.sourceDestinationControl.GetProperty(Devart.SytaTor.Controls.DestinationProperty.Connection) as IDataConnection;
            var targetConnection = this.targetDestinationControl.GetProperty(Devart.SytaTor.Controls.DestinationProperty.Connection) as IDataConnection;
            this.sourceDestinationControl.InitializeConnections();
            this.sourceDestinationControl.SetProperty(Devart.SytaTor.Controls.DestinationProperty.Connection, targetConnection);
            this.targetDestinationControl.InitializeConnections();
            this.targetDestinationControl.SetProperty(Devart.SytaTor.Controls.DestinationProperty.Connection, connection);
        }

        /// <summary>
        /// Only the two copy buttons are wired here. Any sender other than btCopySourceToTarget
        /// copies the target connection into the source.
        /// </summary>
        private void OnCopyClick(object sender, EventArgs e) {
            if (sender == this.btCopySourceToTarget) {
                var connection = (IDataConnection)this.sourceDestinationControl.GetProperty(Devart.SytaTor.Controls.DestinationProperty.Connection);
                this.targetDestinationControl.InitializeConnections();
                this.targetDestinationControl.SetProperty(Devart.SytaTor.Controls.DestinationProperty.Connection, connection);
            } else {
                var connection = (IDataConnection)this.targetDestinationControl.GetProperty(Devart.SytaTor.Controls.DestinationProperty.Connection);
                this.sourceDestinationControl.InitializeConnections();
                this.sourceDestinationControl.SetProperty(Devart.SytaTor.Controls.DestinationProperty.Connection, connection);
            }
        }


        #endregion Events
    }
}
