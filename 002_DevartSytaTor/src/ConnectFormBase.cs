/*
 * Collects credentials in stacked authentication panels, then opens the connection asynchronously
 * and closes with OK when the open succeeds. Initialize must run before the dialog is used: it
 * stores the connection support, subscribes to its completion event, fills the info lines and
 * calls FillControls. Each Connect click rebuilds the connection string from the one captured in
 * Initialize, lets a subclass apply the entered values in BuildConnectionString, disables the form
 * and starts OpenAsync. The completion handler re-enables the form and either closes it, counts
 * down retries or leaves it open.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using TableLayoutPanel = System.Windows.Forms.TableLayoutPanel;

namespace Devart.SytaTor
{
    public class ConnectFormBase : Devart.Shell.Controls.SizeableDialog
    {
        private System.ComponentModel.Container components;

        private LabelControl lbInfoLine1;
        private LabelControl lbInfoLine2;
        private PanelControl panelInfo;
        protected PanelControl panelSize;
        private PictureBox imKeys;
        private TableLayoutPanel pnButtons;
        protected SimpleButton btConnect;
        protected SimpleButton btCancel;

        /// <summary>
        /// Keyed by the id passed to AddAuthenticationGroup; a duplicate id makes Dictionary.Add
        /// throw after the control has already been added to the form.
        /// </summary>
        private Dictionary<string, AuthenticationControl> authenticationGroups;

        private IDataConnectionSupport connectionSupport;
        /// <summary>
        /// Failed attempts left before the dialog cancels: 2 -&gt; 1 -&gt; 0, and a failure at 0
        /// sets DialogResult.Cancel, so the third failure closes the form.
        /// </summary>
        int retries = 2;

        /// <summary>
        /// Captured once in Initialize; every attempt starts from it, and Closed puts it back as
        /// the display string unless the result is OK.
        /// </summary>
        string originalConnectionString;
        /// <summary>
        /// Holds the Cancel caption while the button reads Stop; empty means no swap is pending.
        /// </summary>
        string originalCancelButtonText;

        public ConnectFormBase()
        {
            InitializeComponent();

            authenticationGroups = new Dictionary<string, AuthenticationControl>(4);

            WinUtils.FixFPU();

            lbInfoLine1.Font = lbInfoLine2.Font = new Font(VisualStyleConstants.FontUI.FontFamily, 10);
            var vss = ServiceManager.TryGetService<IVisualStyleService>();
            if (vss != null)
            {
                // Colors and the keys image are set only when the visual style service exists;
                // otherwise the panel keeps its defaults and shows no image.
                panelInfo.BackColor = vss.GetColor(SkinColors.BackColor);
                panelInfo.ForeColor = vss.GetColor(SkinColors.NormalTextColor);
                imKeys.Image = Shell.Common.XamlImage.Load(Resources.Resources.Login, 48, 48, panelInfo.BackColor, true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                // Detaches the completion handler so the connection support no longer calls into a
                // disposed form.
                if (connectionSupport != null)
                    connectionSupport.OpenAsyncCompleted -= new EventHandler<AsyncCompletedEventArgs>(connectionSupport_OpenAsyncCompleted);
            }
            base.Dispose(disposing);
        }

        public bool PanelInfoVisible
        {
            get { return panelInfo.Visible; }
            set { panelInfo.Visible = value; }
        }

        /// <summary>
        /// The Connect, Cancel and Closed handlers all dereference connectionSupport, so this must
        /// be called before the form is shown.
        /// </summary>
        public void Initialize(IDataConnectionSupport connectionSupport)
        {
            if (connectionSupport == null)
                throw new ArgumentNullException("connectionSupport");

            this.connectionSupport = connectionSupport;
            this.originalConnectionString = connectionSupport.ConnectionString;
            connectionSupport.OpenAsyncCompleted += new EventHandler<AsyncCompletedEventArgs>(connectionSupport_OpenAsyncCompleted);

            var cs = (DbConnectionStringBuilder)connectionSupport.Factory.CreateObject("ConnectionString");
            cs.ConnectionString = originalConnectionString;

            // Only the first two entries are shown; extra entries are ignored and an empty array
            // leaves both labels unchanged.
            var infoLines = GetInfoLines(connectionSupport);
            if (infoLines.Length >= 1)
                SetInfoLine1(infoLines[0]);
            if (infoLines.Length >= 2)
                SetInfoLine2(infoLines[1]);
            FillControls(connectionSupport, cs);
        }

        public Dictionary<string, AuthenticationControl> AuthenticationGroups
        {
            get { return authenticationGroups; }
        }

        /// <summary>
        /// Add new panel with user and password
        /// </summary>
        public void AddAuthenticationGroup(string id, string caption, string userNameCaption, string passwordCaption, string userNameValue)
        {
            SuspendLayout();
            var ctrl = CreateAuthenticationControl();
            ctrl.Text = caption;
            // The first group gets 16 pixels of top padding below the info panel; later groups get
            // 8.
            if (authenticationGroups.Count > 0)
                ctrl.Padding = new System.Windows.Forms.Padding(16, 8, 16, 8);
            else
                ctrl.Padding = new System.Windows.Forms.Padding(16, 16, 16, 8);
            ctrl.Dock = DockStyle.Top;
            ctrl.Caption = caption;
            ctrl.UserCaption = userNameCaption;
            ctrl.PasswordCaption = passwordCaption;
            ctrl.User = userNameValue;
            this.Controls.Add(ctrl);
            // Top-docked controls at the back of the z-order dock first, so bringing each new
            // group to the front places it below earlier groups, and bringing pnButtons forward
            // keeps the buttons under every group.
            ctrl.BringToFront();
            pnButtons.BringToFront();
            authenticationGroups.Add(id, ctrl);
            ResumeLayout(false);
        }
        #region Inherited members

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Centres the two lines on the panel's middle with an 8-pixel gap, e.g. height 60 and
            // label height 17 give tops 9 and 34; widths leave room for the image plus 8.
            lbInfoLine1.Top = panelInfo.Height / 2 - 4 - lbInfoLine1.Height;
            lbInfoLine2.Top = lbInfoLine1.Bottom + 8;
            lbInfoLine2.Width = panelInfo.Width - lbInfoLine2.Left - imKeys.Width - 8;
            lbInfoLine1.Width = panelInfo.Width - lbInfoLine1.Left - imKeys.Width - 8;
        }
        #endregion

        protected virtual AuthenticationControl CreateAuthenticationControl()
        {
            return new AuthenticationControl();
        }

        protected void SetInfoLine1(string text)
        {
            lbInfoLine1.Text = text;
        }

        protected void SetInfoLine2(string text)
        {
            lbInfoLine2.Text = text;
        }

        protected virtual string[] GetInfoLines(IDataConnectionSupport connectionSupport)
        {
            return new string[] { connectionSupport.DataConnection.Name };
        }

        protected virtual void AdjustFocusAfterError(Exception exception)
        {
            SetFocusToFirstPassword();
        }

        protected virtual void FillControls(IDataConnectionSupport connectionSupport, DbConnectionStringBuilder connectionStringBuilder)
        {
            SetFocusToFirstPassword();
        }

        protected virtual void BuildConnectionString(DbConnectionStringBuilder connectionStringBuilder)
        {
        }

        /// <summary>
        /// Walks the control tree recursively. Containers holding btCancel stay enabled themselves
        /// so Stop remains clickable, though their other children are still switched.
        /// </summary>
        protected virtual void EnableControls(Control parent, bool enable)
        {
            foreach (Control ctrl in parent.Controls)
            {
                if (ctrl != btCancel)
                {
                    if (CanChangeEnabled(ctrl))
                    {
                        if (!ctrl.Contains(btCancel))
                            ctrl.Enabled = enable;
                        EnableControls(ctrl, enable);
                    }
                }
                else //ctrl == btCancel
                {
                    if (enable)
                    {
                        // Restores only when a caption was saved, so a second enable call cannot
                        // blank the button.
                        if (!String.IsNullOrEmpty(originalCancelButtonText))
                        {
                            btCancel.Text = originalCancelButtonText;
                            originalCancelButtonText = String.Empty;
                            CancelButton = btCancel;
                        }
                    }
                    else
                    {
                        // While connecting, Cancel becomes Stop; clearing CancelButton and
                        // DialogResult keeps Esc or a click from closing the form, and the click
                        // only cancels the pending open.
                        originalCancelButtonText = btCancel.Text;
                        btCancel.Text = GlossaryRes.Stop;
                        CancelButton = null;
                        btCancel.DialogResult = System.Windows.Forms.DialogResult.None;
                        btCancel.Focus();
                    }
                }
            }
        }

        protected virtual bool NeedRemovePassword(DbConnectionStringBuilder connectionStringBuilder)
        {
            // Default rule: any Password key in the original string is blanked before the subclass
            // fills in the entered one.
            return connectionStringBuilder.ContainsKey("Password");
        }

        protected virtual bool CanChangeEnabled(Control child)
        {
            return (child != panelInfo);
        }

        #region Control events

        /// <summary>
        /// Builds the connection string for this attempt and starts the asynchronous open.
        /// </summary>
        void BeginConnectAttempt()
        {
            var cs = (DbConnectionStringBuilder)connectionSupport.Factory.CreateObject("ConnectionString");
            cs.ConnectionString = originalConnectionString;

            //don't try to connect with incorrect password from prev. attempts
            if (NeedRemovePassword(cs))
                cs["Password"] = String.Empty;

            BuildConnectionString(cs);

            string connectionString = cs.ConnectionString;
            // With an empty result a warning is shown and the controls stay enabled, since
            // EnableControls has not run yet.
            if (String.IsNullOrEmpty(connectionString))
            {
                ServiceManager.Messages.ShowWarning(null, SR.ConnectionEditorForm_EmptyConnectionString);
                return;
            }

            EnableControls(this, false);
            connectionSupport.ConnectionString = connectionString;
            connectionSupport.DataConnection.DisplayConnectionString = connectionString;
            connectionSupport.OpenAsync();
        }

        #endregion

        void connectionSupport_OpenAsyncCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Marshals to the UI thread when needed; if the handle is not created yet, processing
            // runs on the calling thread.
            if (InvokeRequired && IsHandleCreated)
                Invoke(new EventHandler<AsyncCompletedEventArgs>(ProcessCompletionSync), sender, e);
            else
                ProcessCompletionSync(sender, e);
        }

        void ProcessCompletionSync(object sender, AsyncCompletedEventArgs e)
        {
            // Re-enables first so Cancel gets back its caption and role before the result is
            // handled.
            EnableControls(this, true);

		if (e.Error != null)
		{
                ServiceManager.HandleException(sender, e.Error);
			
                if (retries == 0) // try to connect unsuccessfully two times
                    DialogResult = DialogResult.Cancel;
                else
                    retries--;

                AdjustFocusAfterError(e.Error);
		}
            else if (!e.Cancelled)
		{
                DialogResult = DialogResult.OK;
		}
        }

        /// <summary>
        /// The loop does not break, so the last group in Controls wins; groups move to the front as
        /// added, so this is the first group added, e.g. after A then B the order is pnButtons, B,
        /// A.
        /// </summary>
        void SetFocusToFirstPassword()
        {
            foreach (Control ctrl in Controls)
            {
                AuthenticationControl authCtrl = ctrl as AuthenticationControl;
                if (authCtrl != null)
                {
                    ActiveControl = authCtrl.PasswordControl;
                }
            }
        }

        private void InitializeComponent()
        {
            this.btConnect = new DevExpress.XtraEditors.SimpleButton();
            this.btCancel = new DevExpress.XtraEditors.SimpleButton();
            this.lbInfoLine1 = new DevExpress.XtraEditors.LabelControl();
            this.lbInfoLine2 = new DevExpress.XtraEditors.LabelControl();
            this.panelInfo = new DevExpress.XtraEditors.PanelControl();
            this.panelSize = new DevExpress.XtraEditors.PanelControl();
            this.imKeys = new System.Windows.Forms.PictureBox();
            this.pnButtons = new System.Windows.Forms.TableLayoutPanel();
            this.pnButtons.SuspendLayout();
            this.panelInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelSize
            // 
            this.panelSize.Name = "panelSize";
            this.panelSize.Height = 1;
            this.panelSize.Width = 220;
            // 
            // lbInfoLine1
            // 
            this.lbInfoLine1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbInfoLine1.AutoEllipsis = true;
            this.lbInfoLine1.AllowHtmlString = true;
            this.lbInfoLine1.Location = new Point(8, 8);
            this.lbInfoLine1.Name = "lbInfoLine1";
            // 
            // lbInfoLine2
            // 
            this.lbInfoLine2.AutoEllipsis = true;
            this.lbInfoLine2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbInfoLine2.AllowHtmlString = true;
            this.lbInfoLine2.Location = new System.Drawing.Point(8, 25);
            this.lbInfoLine2.Name = "lbInfoLine2";
            // 
            // imKeys
            // 
            this.imKeys.Dock = System.Windows.Forms.DockStyle.Right;
            this.imKeys.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.imKeys.Location = new System.Drawing.Point(0, 0);
            this.imKeys.Size = new System.Drawing.Size(48, 48);
            // 
            // panelInfo
            // 
            this.panelInfo.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelInfo.Dock = DockStyle.Top;
            this.panelInfo.Padding = new System.Windows.Forms.Padding(0, 0, 8, 0);
            this.panelInfo.Location = new Point(0, 0);
            this.panelInfo.Size = new System.Drawing.Size(200, 60);
            this.panelInfo.TabStop = false;
            // 
            // pnButtons
            // 
            this.pnButtons.AutoSize = true;
            this.pnButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.pnButtons.Dock = DockStyle.Top;
            this.pnButtons.Name = "pnButtons";
            this.pnButtons.ColumnCount = 2;
            this.pnButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnButtons.RowCount = 1;
            this.pnButtons.Controls.Add(btConnect, 0, 0);
            this.pnButtons.Controls.Add(btCancel, 1, 0);
            // 
            // btConnect
		// 
		this.btConnect.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
            this.btConnect.Name = "btConnect";
            this.btConnect.Size = new System.Drawing.Size(75, 25);
            this.btConnect.Margin = new Padding(0, 8, 4, 0);
            this.btConnect.TabIndex = 11;
            this.btConnect.Click += new System.EventHandler(this.btConnect_Click);
            // 
            // btCancel
            // 
            this.btCancel.Margin = new Padding(4, 8, 0, 0);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 25);
            this.btCancel.TabIndex = 12;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // ConnectFormBase
            // 
            this.AcceptButton = btConnect;
            this.CancelButton = btCancel;
            this.panelInfo.Controls.Add(this.imKeys);
            this.panelInfo.Controls.Add(this.lbInfoLine1);
            this.panelInfo.Controls.Add(this.lbInfoLine2);
            this.Controls.AddRange(new System.Windows.Forms.Control[]
		{
                this.pnButtons,
                this.panelInfo,
			this.panelSize
		});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            base.AutoSize = true;
            base.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ClientSize = new System.Drawing.Size(250, 50);
            this.Name = "ConnectFormBase";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Closed += new System.EventHandler(this.ConnectFormBase_Closed);
            this.Padding = new Padding(0, 0, 0, 8);
            this.pnButtons.ResumeLayout(false);
            this.panelInfo.ResumeLayout(false);
            this.ResumeLayout(false);
	}

        /// <summary>
        /// Connect only starts an attempt; the form closes later from the completion handler.
        /// </summary>
        private void btConnect_Click(object sender, EventArgs e)
        {
            BeginConnectAttempt();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            // When no open is in progress this handler does nothing itself.
            if (connectionSupport.IsBusy)
                connectionSupport.OpenAsyncCancel();
        }

        private void ConnectFormBase_Closed(object sender, EventArgs e)
        {
            // Cancels a pending open; unless the result is OK, undoes the display string set by
            // the last attempt.
            if (connectionSupport.IsBusy)
                connectionSupport.OpenAsyncCancel();
            if (this.DialogResult != DialogResult.OK)
            {
                connectionSupport.DataConnection.DisplayConnectionString = originalConnectionString;
            }
        }
    }
}
