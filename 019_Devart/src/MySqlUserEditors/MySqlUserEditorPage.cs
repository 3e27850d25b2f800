/*
 * Implements the MySQL-specific page of a user editor: it shows and edits a MySQL user's host,
 * authentication plugin and string, password expiry, account lock and hourly resource limits.
 * LoadToControlsInternal copies the user into the controls and shows, hides or disables parts
 * based on what the server supports. The control event handlers write each edit back into the same
 * user object (CurrentUser) and set WasChanged. Most handlers skip that while Loading is true.
 * BeforeApplyChanges checks the expiry interval before the base class applies changes, and
 * AfterApplyChanges re-estimates the expiry date afterwards. ArrangeControls, OnHandleCreated and
 * OnResize lay out the controls in code rather than relying on the designer positions.
 */
namespace MySqlUserEditors
{
    using Devart.Shell.Common.Utils;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using DevExpress.Utils;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Repository;
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjects;
    using Devart.SytaTor.MySql;
    using Devart.SytaTor.Security;
    using Devart.SytaTor.Security.MySql;
    using Devart.SytaTor.Utils;
    using Devart.Shell;
    using Devart.Shell.Controls;
    using ExpireMode = Devart.SytaTor.Security.MySql.ExpireMode;

    internal class MySqlUserEditorPage : DbUserEditorPage
    {
        private LabelControl lbHost;

        private LabelControl lbMaxConnections;

        private LabelControl lbMaxQueries;

        private LabelControl lbMaxUpdates;

        private LabelControl lbMaxUserConnections;

        private TextEdit edHost;

        private SpinEdit edMaxConnections;

        private SpinEdit edMaxQueries;

        private SpinEdit edMaxUpdates;

        private SpinEdit edMaxUserConnections;

        private LabelControl lbAuthenticationBy;

        private LabelControl lbAuthenticatedAs;

        /// <summary>
        /// Besides the plugin list, its Tag holds the connection string the list was loaded for, so
        /// LoadToControlsInternal can tell when the list belongs to another login.
        /// </summary>
        private ComboBoxWithActiveItem cbAuthenticationBy;

        private GroupControl gbPasswordExpire;

        private RadioButton rbNever;

        private RadioButton rbInterval;

        private TextEdit tbExpireDate;

        private Label lbExpireDate;

        /// <summary>
        /// Accepts an empty text, DEFAULT (any case) or a number of days; each maps to a different
        /// ExpireMode in the handlers below.
        /// </summary>
        private ComboBoxEdit cbExpireInterval;

        private LabelControl lbAccountLock;

        private CheckEdit cbAccountLock;

        private MemoPopupEdit edAuthenticatedAs;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The resource texts from LocalizeComponent replace the designer texts, so it must run
        /// after InitializeComponent. The plugin combo then gets its case-insensitive matcher and
        /// the query that fills it.
        /// </summary>
        public MySqlUserEditorPage()
        {
            this.InitializeComponent();
            this.LocalizeComponent();
            this.cbAuthenticationBy.Properties.ItemsComparer = this.ComparePluginItems;
            this.cbAuthenticationBy.ObjectsGetter = this.GetAuthenticationPlugins;
            this.cbAuthenticationBy.Properties.ActiveItem = Devart.Shell.ControlsSR.ComboBoxWithActiveItemRefresh;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Casts LocalObject, so it is only usable while the edited object is a MySqlUser;
        /// LoadToControlsInternal returns early for any other object type.
        /// </summary>
        private Devart.SytaTor.Security.MySql.MySqlUser CurrentUser
        {
            get
            {
                return (Devart.SytaTor.Security.MySql.MySqlUser)this.LocalObject;
            }
        }

        /// <summary>
        /// Fills the controls from the user and adapts the page to the server's features. Order
        /// matters: visibility is set before ArrangeControls so the layout skips hidden rows, and
        /// expiry text is set before the radio buttons because their handlers derive ExpireMode
        /// from that text.
        /// </summary>
        protected override void LoadToControlsInternal(DbObject dbObject)
        {
            if (!(dbObject is Devart.SytaTor.Security.MySql.MySqlUser))
            {
                return;
            }

            base.LoadToControlsInternal(dbObject);
            Devart.SytaTor.Security.MySql.MySqlUser user = this.CurrentUser;
            this.edPrivilegeGroupName.Text = user.Name;
            this.edHost.Text = user.Host;
            // Name and host can only be edited for a user that is not created yet, or when the
            // server supports the information schema.
            this.edPrivilegeGroupName.Enabled = this.edHost.Enabled = user.IsNotCreated || user.ServerInformation.IsPropertySupported("SupportsInformationSchema");
            // When ServerVersionNumber is below 40002, the three hourly limits show 0 and are
            // disabled further down.
            bool supportsResourceLimits = dbObject.ServerInformation.ServerVersionNumber >= 40002;
            bool supportsInformationSchema = dbObject.ServerInformation.IsPropertySupported("SupportsInformationSchema");
            bool supportsPlugins = base.LocalObject.ServerInformation.IsPropertySupported("SupportsAuthenticationPlugins");
            this.lbAuthenticationBy.Visible = this.cbAuthenticationBy.Visible = this.lbAuthenticatedAs.Visible = this.edAuthenticatedAs.Visible = supportsPlugins;
            this.gbPasswordExpire.Visible = base.LocalObject.ServerInformation.IsPropertySupported("SupportsPasswordExpired");
            this.lbAccountLock.Visible = this.cbAccountLock.Visible = this.gbPasswordExpire.Visible;
            this.ArrangeControls();
            if (supportsPlugins)
            {
                // Clears the cached plugin list when the current connection is not
                // login-equivalent to the one stored in Tag, then remembers the new connection
                // string, so plugins from another login are not offered.
                if (!dbObject.ConnectionSupport.LoginEquivalentTo((string)this.cbAuthenticationBy.Tag))
                {
                    this.cbAuthenticationBy.Properties.Items.Clear();
                    this.cbAuthenticationBy.Tag = dbObject.ConnectionSupport.ConnectionString;
                }

                this.cbAuthenticationBy.Properties.ActiveItem = Devart.Shell.ControlsSR.ComboBoxWithActiveItemRefresh;
                if (string.IsNullOrEmpty(user.AuthenticationPlugin))
                {
                    // With no plugin on the user, the server's default plugin is shown and also
                    // written into the user, so the object then holds an explicit plugin name.
                    this.cbAuthenticationBy.Text = user.ServerInformation.GetProperty("DefaultAuthenticationPlugin").ToString();
                    this.CurrentUser.AuthenticationPlugin = this.cbAuthenticationBy.Text;
                }
                else
                {
                    this.cbAuthenticationBy.Text = user.AuthenticationPlugin;
                }

                this.UpdateAuthenticationString();
            }

            // Spin values are assigned with the Default firing mode. The finally block restores
            // Buffered even if an assignment throws.
            this.SetSpinEditFiringMode(EditValueChangedFiringMode.Default);
            try
            {
                if (supportsResourceLimits)
                {
                    this.edMaxQueries.Value = user.MaxQueries;
                    this.edMaxUpdates.Value = user.MaxUpdates;
                    this.edMaxConnections.Value = user.MaxConnections;
                }
                else
                {
                    this.edMaxQueries.Value = 0M;
                    this.edMaxUpdates.Value = 0M;
                    this.edMaxConnections.Value = 0M;
                }

                if (supportsInformationSchema)
                {
                    this.edMaxUserConnections.Value = user.MaxUserConnections;
                }
                else
                {
                    this.edMaxUserConnections.Value = 0M;
                }
            }
            finally
            {
                this.SetSpinEditFiringMode(EditValueChangedFiringMode.Buffered);
            }

            this.lbMaxConnections.Enabled = this.lbMaxQueries.Enabled = this.lbMaxUpdates.Enabled = this.edMaxConnections.Enabled = this.edMaxQueries.Enabled = this.edMaxUpdates.Enabled = supportsResourceLimits;
            this.lbMaxUserConnections.Enabled = this.edMaxUserConnections.Enabled = supportsInformationSchema;
            // The whole page is disabled when the connection reports IsEmbedded.
            this.Enabled = !(bool)dbObject.ConnectionSupport.GetProperty("IsEmbedded");
            // Unchecking both first makes the following Checked = true raise CheckedChanged even
            // if the same button was checked for the previously loaded user.
            this.rbInterval.Checked = this.rbNever.Checked = false;
            this.cbExpireInterval.Text = string.Empty;
            // Formats as two-digit day, two-digit month and four-digit year separated by dots; the
            // Expire case below blanks it.
            this.tbExpireDate.Text = this.CurrentUser.ExpireDate.ToString("dd.MM.yyyy");
            switch (this.CurrentUser.ExpireMode)
            {
                case ExpireMode.Default:
                    this.cbExpireInterval.Text = "DEFAULT";
                    this.rbInterval.Checked = true;
                    break;

                case ExpireMode.Interval:
                    this.cbExpireInterval.Text = this.CurrentUser.ExpireInterval.ToString();
                    this.rbInterval.Checked = true;
                    break;

                case ExpireMode.Never:
                    this.rbNever.Checked = true;
                    break;

                case ExpireMode.Expire:
                    // Expire mode maps to an empty interval text (cleared above) with Interval
                    // checked. rbInterval_CheckedChanged turns that empty text back into
                    // ExpireMode.Expire.
                    this.tbExpireDate.Text = string.Empty;
                    this.rbInterval.Checked = true;
                    break;
            }

            this.cbAccountLock.Checked = this.CurrentUser.AccountLock;
        }

        /// <summary>
        /// Aligns every editor to one column just right of the widest label. It then fits the
        /// expiry controls inside their group box and re-runs ArrangeControls.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            int labelWidth = MiscUtils.Max(new[] { this.lbName.Width, this.lbHost.Width, this.lbName.Width, this.lbHost.Width, this.lbPassword.Width, this.lbConfirmPassword.Width, this.lbMaxConnections.Width, this.lbMaxQueries.Width, this.lbMaxUpdates.Width, this.lbMaxUserConnections.Width, this.lbAuthenticatedAs.Width, this.lbAuthenticationBy.Width });
            // Example: with lbName.Left at 16 and a widest label of 135 pixels, every editor
            // starts at 16 + 135 + 8 = 159.
            this.cbAuthenticationBy.Left = this.cbAccountLock.Left = this.edAuthenticatedAs.Left = this.edMaxUserConnections.Left = this.edMaxUpdates.Left = this.edMaxQueries.Left = this.edMaxConnections.Left = this.edConfirmPassword.Left = this.edPassword.Left = this.edHost.Left = this.edPrivilegeGroupName.Left = this.lbName.Left + labelWidth + 8;
            // cbExpireInterval is a child of gbPasswordExpire, so its Left is in group-box
            // coordinates: the page column minus the group's Left as it is before the next lines
            // move the group.
            this.cbExpireInterval.Left = this.edPrivilegeGroupName.Left - this.gbPasswordExpire.Left;
            // The interval combo stretches to end 4 pixels before the Expire Date label.
            this.cbExpireInterval.Width = this.lbExpireDate.Left - this.cbExpireInterval.Left - 4;
            this.gbPasswordExpire.Left = this.lbPassword.Left;
            this.gbPasswordExpire.Width = this.edPassword.Right - this.gbPasswordExpire.Left;
            // Moves the date box to 4 pixels after its label and shrinks it by the same shift,
            // keeping its right edge. Example: label at 224 with width 67 gives 295; a box at 297
            // with width 95 becomes width 97 at 295, right edge still 392.
            int expireDateLeft = this.lbExpireDate.Left + this.lbExpireDate.Width + 4;
            this.tbExpireDate.Width -= expireDateLeft - this.tbExpireDate.Left;
            this.tbExpireDate.Left = expireDateLeft;
            this.ArrangeControls();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Skips the work until the page has a parent and its controls exist.
            if (this.Parent != null && this.edHost != null)
            {
                // The parent width is clamped to at least 400. Example: a parent of 400 gives
                // (int)(400 / 2.62 * 1.62) = 247, and with edHost.Left at 162 the editors get
                // width 85. A parent of 800 gives 494 - 162 = 332.
                int parentWidth = this.Parent.Width > 400 ? this.Parent.Width : 400;
                this.edAuthenticatedAs.Width = this.cbAuthenticationBy.Width = (int)(parentWidth / 2.62 * 1.62) - this.edHost.Left;
                this.edMaxUserConnections.Width = this.edMaxUpdates.Width = this.edMaxQueries.Width = this.edMaxConnections.Width = this.edHost.Width = this.edAuthenticatedAs.Width;
                this.gbPasswordExpire.Left = this.lbPassword.Left;
                this.gbPasswordExpire.Width = this.edPassword.Right - this.gbPasswordExpire.Left;
            }
        }

        /// <summary>
        /// Writes the name into the object only when the name editor is enabled, which
        /// LoadToControlsInternal allows only for new users or servers with the information schema.
        /// </summary>
        protected override void OnPrivilegeGroupNameTextChanged()
        {
            if (!this.Loading && this.edPrivilegeGroupName.Enabled)
            {
                this.LocalObject.Name = this.edPrivilegeGroupName.Text;
                this.WasChanged = true;
            }
        }

        public override void BeforeApplyChanges()
        {
            // The interval must lie in 1..65535, the same range cbExpireInterval_Validating
            // accepts. A MessageException here stops the apply before the base class runs.
            if (this.CurrentUser.ExpireMode == ExpireMode.Interval && (this.CurrentUser.ExpireInterval < 1 || this.CurrentUser.ExpireInterval > 65535))
            {
                throw new MessageException("Expire interval is invalid");
            }

            base.BeforeApplyChanges();
        }

        public override void AfterApplyChanges()
        {
            base.AfterApplyChanges();
            if (this.CurrentUser.ExpireMode == ExpireMode.Default)
            {
                // After applying, the shown expiry date is estimated from the local clock. It uses
                // the server's default lifetime or the chosen interval. A default lifetime of zero
                // means the password never expires, so the date is left as it is.
                int defaultLifeTime = (int)this.CurrentUser.ServerInformation.GetProperty("DefaultPasswordLifeTime");
                if (defaultLifeTime > 0)
                {
                    this.CurrentUser.ExpireDate = DateTime.Now.AddDays(defaultLifeTime);
                }
            }
            else if (this.CurrentUser.ExpireMode == ExpireMode.Interval)
            {
                // Example: an interval of 90 sets the shown expiry date to 90 days after the local
                // current time.
                this.CurrentUser.ExpireDate = DateTime.Now.AddDays(this.CurrentUser.ExpireInterval);
            }
        }

        /// <summary>
        /// Only direct children of the page are touched, which covers the four limit spin edits.
        /// The matches are collected into a list first and then updated.
        /// </summary>
        private void SetSpinEditFiringMode(EditValueChangedFiringMode mode)
        {
            List<SpinEdit> spinEdits = new List<SpinEdit>();
            foreach (Control control in this.Controls)
            {
                SpinEdit spinEdit = control as SpinEdit;
                if (spinEdit != null)
                {
                    spinEdits.Add(spinEdit);
                }
            }

            foreach (SpinEdit edit in spinEdits)
            {
                edit.Properties.EditValueChangedFiringMode = mode;
            }
        }

        /// <summary>
        /// Runs a query on the edited object's connection and returns the names of all plugins of
        /// type AUTHENTICATION. The result is an empty list when the server reports none.
        /// </summary>
        private System.Collections.ICollection GetAuthenticationPlugins(bool refresh)
        {
            MySqlUserEditorPage.AuthenticationPluginReader reader = new MySqlUserEditorPage.AuthenticationPluginReader();
            reader.plugins = new List<string>();
            QueryHelper.ExecuteReader(this.LocalObject.ConnectionSupport, "SELECT plugin_name FROM information_schema.PLUGINS WHERE plugin_type = 'AUTHENTICATION'", reader.ReadPluginNames);
            return reader.plugins;
        }

        /// <summary>
        /// Matching ignores case using ordinal comparison, so "Abc" matches "aBC".
        /// </summary>
        private bool ComparePluginItems(object item, string text)
        {
            return string.Compare(item.ToString(), text, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// The string editor is enabled only for a proxy plugin. Otherwise its text is emptied, and
        /// when not loading, edAuthenticatedAs_TextChanged then clears the user's
        /// AuthenticationPluginString too.
        /// </summary>
        private void UpdateAuthenticationString()
        {
            this.lbAuthenticatedAs.Enabled = this.edAuthenticatedAs.Enabled = MySqlSecurityUtils.IsProxyPlugin(this.CurrentUser);
            this.edAuthenticatedAs.Text = MySqlSecurityUtils.IsProxyPlugin(this.CurrentUser) ? this.CurrentUser.AuthenticationPluginString : string.Empty;
        }

        /// <summary>
        /// Stacks label and editor rows 32 pixels apart. Labels start 3 pixels lower than editors
        /// (12 against 9) so their text lines up. Example: with a parent top of 0, the name, host,
        /// authentication and string labels land at 12, 44, 76 and 108. The password follows at 140
        /// when plugins are supported, otherwise at 76 right after the host.
        /// </summary>
        private void ArrangeControls()
        {
            this.lbName.Top = this.lbName.Parent.Top + 12;
            this.edPrivilegeGroupName.Top = this.edPrivilegeGroupName.Parent.Top + 9;
            this.lbHost.Top = this.lbName.Top + 32;
            this.edHost.Top = this.edPrivilegeGroupName.Top + 32;
            this.lbAuthenticationBy.Top = this.lbHost.Top + 32;
            this.cbAuthenticationBy.Top = this.edHost.Top + 32;
            this.lbAuthenticatedAs.Top = this.lbAuthenticationBy.Top + 32;
            this.edAuthenticatedAs.Top = this.cbAuthenticationBy.Top + 32;
            bool supportsPlugins = this.LocalObject.ServerInformation.IsPropertySupported("SupportsAuthenticationPlugins");
            this.lbPassword.Top = (supportsPlugins ? this.lbAuthenticatedAs.Top : this.lbHost.Top) + 32;
            this.edPassword.Top = (supportsPlugins ? this.edAuthenticatedAs.Top : this.edHost.Top) + 32;
            this.lbConfirmPassword.Top = this.lbPassword.Top + 32;
            this.edConfirmPassword.Top = this.edPassword.Top + 32;
            bool supportsPasswordExpired = this.LocalObject.ServerInformation.IsPropertySupported("SupportsPasswordExpired");
            // When password expiry is supported, the limit rows start below the expiry group box.
            // Otherwise they start one row under the confirm-password row.
            this.lbMaxConnections.Top = supportsPasswordExpired ? this.gbPasswordExpire.Bottom + 12 : this.lbConfirmPassword.Top + 32;
            this.edMaxConnections.Top = supportsPasswordExpired ? this.gbPasswordExpire.Bottom + 9 : this.edConfirmPassword.Top + 32;
            this.lbMaxQueries.Top = this.lbMaxConnections.Top + 32;
            this.edMaxQueries.Top = this.edMaxConnections.Top + 32;
            this.lbMaxUpdates.Top = this.lbMaxQueries.Top + 32;
            this.edMaxUpdates.Top = this.edMaxQueries.Top + 32;
            this.lbMaxUserConnections.Top = this.lbMaxUpdates.Top + 32;
            this.edMaxUserConnections.Top = this.edMaxUpdates.Top + 32;
            // Account lock gets a row only when LoadToControlsInternal made it visible.
            if (this.lbAccountLock.Visible)
            {
                this.lbAccountLock.Top = this.edMaxUserConnections.Top + 32;
                this.cbAccountLock.Top = this.edMaxUserConnections.Top + 32;
            }

            // The date label sits 4 pixels below the date box's top so its text lines up with the
            // box.
            this.lbExpireDate.Top = this.tbExpireDate.Top + 4;
        }

        /// <summary>
        /// Creates and wires the controls. Positions set here are starting values that
        /// ArrangeControls, OnHandleCreated and OnResize later overwrite. The expiry controls are
        /// added to gbPasswordExpire, so their coordinates are relative to it.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbHost = new LabelControl();
            this.lbMaxConnections = new LabelControl();
            this.lbMaxQueries = new LabelControl();
            this.lbMaxUpdates = new LabelControl();
            this.lbMaxUserConnections = new LabelControl();
            this.lbAuthenticationBy = new LabelControl();
            this.lbAuthenticatedAs = new LabelControl();
            this.cbAuthenticationBy = new ComboBoxWithActiveItem();
            this.edHost = new TextEdit();
            this.edMaxConnections = new SpinEdit();
            this.edMaxQueries = new SpinEdit();
            this.edMaxUpdates = new SpinEdit();
            this.edMaxUserConnections = new SpinEdit();
            this.edAuthenticatedAs = new MemoPopupEdit();
            this.gbPasswordExpire = new GroupControl();
            this.tbExpireDate = new TextEdit();
            this.lbExpireDate = new Label();
            this.cbExpireInterval = new ComboBoxEdit();
            this.rbInterval = new RadioButton();
            this.rbNever = new RadioButton();
            this.lbAccountLock = new LabelControl();
            this.cbAccountLock = new CheckEdit();
            ((ISupportInitialize)this.edConfirmPassword).BeginInit();
            ((ISupportInitialize)this.edConfirmPassword.Properties).BeginInit();
            ((ISupportInitialize)this.edPassword).BeginInit();
            ((ISupportInitialize)this.edPassword.Properties).BeginInit();
            ((ISupportInitialize)this.edPrivilegeGroupName).BeginInit();
            ((ISupportInitialize)this.edPrivilegeGroupName.Properties).BeginInit();
            ((ISupportInitialize)this.cbAuthenticationBy).BeginInit();
            ((ISupportInitialize)this.cbAuthenticationBy.Properties).BeginInit();
            ((ISupportInitialize)this.edHost).BeginInit();
            ((ISupportInitialize)this.edHost.Properties).BeginInit();
            ((ISupportInitialize)this.edMaxConnections).BeginInit();
            ((ISupportInitialize)this.edMaxConnections.Properties).BeginInit();
            ((ISupportInitialize)this.edMaxQueries).BeginInit();
            ((ISupportInitialize)this.edMaxQueries.Properties).BeginInit();
            ((ISupportInitialize)this.edMaxUpdates).BeginInit();
            ((ISupportInitialize)this.edMaxUpdates.Properties).BeginInit();
            ((ISupportInitialize)this.edMaxUserConnections).BeginInit();
            ((ISupportInitialize)this.edMaxUserConnections.Properties).BeginInit();
            ((ISupportInitialize)this.edAuthenticatedAs).BeginInit();
            ((ISupportInitialize)this.edAuthenticatedAs.Properties).BeginInit();
            ((ISupportInitialize)this.gbPasswordExpire).BeginInit();
            this.gbPasswordExpire.SuspendLayout();
            ((ISupportInitialize)this.tbExpireDate).BeginInit();
            ((ISupportInitialize)this.tbExpireDate.Properties).BeginInit();
            ((ISupportInitialize)this.cbExpireInterval).BeginInit();
            ((ISupportInitialize)this.cbExpireInterval.Properties).BeginInit();
            ((ISupportInitialize)this.cbAccountLock).BeginInit();
            ((ISupportInitialize)this.cbAccountLock.Properties).BeginInit();
            this.SuspendLayout();
            this.edConfirmPassword.Location = new Point(162, 167);
            this.edConfirmPassword.Properties.UseSystemPasswordChar = true;
            this.edConfirmPassword.Size = new Size(85, 20);
            this.edConfirmPassword.TabIndex = 11;
            this.lbConfirmPassword.Location = new Point(16, 171);
            this.lbConfirmPassword.TabIndex = 10;
            this.edPassword.Location = new Point(162, 135);
            this.edPassword.Properties.UseSystemPasswordChar = true;
            this.edPassword.Size = new Size(85, 20);
            this.edPassword.TabIndex = 9;
            this.lbPassword.Location = new Point(16, 139);
            this.lbPassword.TabIndex = 8;
            this.edPrivilegeGroupName.Location = new Point(162, 8);
            this.edPrivilegeGroupName.Size = new Size(85, 20);
            this.lbHost.Location = new Point(16, 44);
            this.lbHost.Name = "lbHost";
            this.lbHost.Size = new Size(26, 13);
            this.lbHost.TabIndex = 2;
            this.lbHost.Text = "Ho&st:";
            this.lbMaxConnections.Location = new Point(16, 288);
            this.lbMaxConnections.Name = "lbMaxConnections";
            this.lbMaxConnections.Size = new Size(135, 13);
            this.lbMaxConnections.TabIndex = 12;
            this.lbMaxConnections.Text = "Max. &Connections per Hour:";
            this.lbMaxQueries.Location = new Point(16, 320);
            this.lbMaxQueries.Name = "lbMaxQueries";
            this.lbMaxQueries.Size = new Size(113, 13);
            this.lbMaxQueries.TabIndex = 14;
            this.lbMaxQueries.Text = "Max. &Queries per Hour:";
            this.lbMaxUpdates.Location = new Point(16, 352);
            this.lbMaxUpdates.Name = "lbMaxUpdates";
            this.lbMaxUpdates.Size = new Size(116, 13);
            this.lbMaxUpdates.TabIndex = 16;
            this.lbMaxUpdates.Text = "Max. &Updates per Hour:";
            this.lbMaxUserConnections.Location = new Point(16, 384);
            this.lbMaxUserConnections.Name = "lbMaxUserConnections";
            this.lbMaxUserConnections.Size = new Size(122, 13);
            this.lbMaxUserConnections.TabIndex = 18;
            this.lbMaxUserConnections.Text = "Max. User's C&onnections:";
            this.lbAuthenticationBy.Location = new Point(16, 76);
            this.lbAuthenticationBy.Name = "lbAuthenticationBy";
            this.lbAuthenticationBy.Size = new Size(74, 13);
            this.lbAuthenticationBy.TabIndex = 4;
            this.lbAuthenticationBy.Text = "&Authentication:";
            this.lbAuthenticatedAs.Location = new Point(16, 108);
            this.lbAuthenticatedAs.Name = "lbAuthenticatedAs";
            this.lbAuthenticatedAs.Size = new Size(105, 13);
            this.lbAuthenticatedAs.TabIndex = 6;
            this.lbAuthenticatedAs.Text = "Authentication &String:";
            this.cbAuthenticationBy.CanBeEmpty = false;
            this.cbAuthenticationBy.ForceRefresh = true;
            this.cbAuthenticationBy.Initialized = false;
            this.cbAuthenticationBy.Location = new Point(162, 72);
            this.cbAuthenticationBy.Name = "cbAuthenticationBy";
            this.cbAuthenticationBy.ObjectsGetter = null;
            this.cbAuthenticationBy.Properties.ActiveItem = null;
            this.cbAuthenticationBy.Properties.Buttons.AddRange(new[] { new EditorButton(ButtonPredefines.Combo) });
            this.cbAuthenticationBy.Properties.Initialized = false;
            this.cbAuthenticationBy.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
            this.cbAuthenticationBy.Size = new Size(100, 20);
            this.cbAuthenticationBy.TabIndex = 20;
            this.cbAuthenticationBy.SelectedIndexChanged += this.cbAuthenticationBy_SelectedIndexChanged;
            this.edHost.Location = new Point(162, 40);
            this.edHost.Name = "edHost";
            this.edHost.Size = new Size(256, 20);
            this.edHost.TabIndex = 3;
            this.edHost.TextChanged += this.edHost_TextChanged;
            this.edMaxConnections.EditValue = new decimal(new[] { 0, 0, 0, 0 });
            this.edMaxConnections.Location = new Point(162, 284);
            this.edMaxConnections.Name = "edMaxConnections";
            this.edMaxConnections.Properties.Appearance.Options.UseTextOptions = true;
            this.edMaxConnections.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
            this.edMaxConnections.Properties.Buttons.AddRange(new[] { new EditorButton() });
            this.edMaxConnections.Properties.IsFloatValue = false;
            this.edMaxConnections.Properties.Mask.EditMask = "d";
            this.edMaxConnections.Properties.MaxValue = new decimal(new[] { -1, 0, 0, 0 });
            this.edMaxConnections.Size = new Size(256, 20);
            this.edMaxConnections.TabIndex = 13;
            this.edMaxConnections.EditValueChanged += this.edMaxConnections_EditValueChanged;
            this.edMaxQueries.EditValue = new decimal(new[] { 0, 0, 0, 0 });
            this.edMaxQueries.Location = new Point(162, 316);
            this.edMaxQueries.Name = "edMaxQueries";
            this.edMaxQueries.Properties.Appearance.Options.UseTextOptions = true;
            this.edMaxQueries.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
            this.edMaxQueries.Properties.Buttons.AddRange(new[] { new EditorButton() });
            this.edMaxQueries.Properties.IsFloatValue = false;
            this.edMaxQueries.Properties.Mask.EditMask = "d";
            this.edMaxQueries.Properties.MaxValue = new decimal(new[] { -1, 0, 0, 0 });
            this.edMaxQueries.Size = new Size(256, 20);
            this.edMaxQueries.TabIndex = 15;
            this.edMaxQueries.EditValueChanged += this.edMaxQueries_EditValueChanged;
            this.edMaxUpdates.EditValue = new decimal(new[] { 0, 0, 0, 0 });
            this.edMaxUpdates.Location = new Point(162, 348);
            this.edMaxUpdates.Name = "edMaxUpdates";
            this.edMaxUpdates.Properties.Appearance.Options.UseTextOptions = true;
            this.edMaxUpdates.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
            this.edMaxUpdates.Properties.Buttons.AddRange(new[] { new EditorButton() });
            this.edMaxUpdates.Properties.IsFloatValue = false;
            this.edMaxUpdates.Properties.Mask.EditMask = "d";
            this.edMaxUpdates.Properties.MaxValue = new decimal(new[] { -1, 0, 0, 0 });
            this.edMaxUpdates.Size = new Size(256, 20);
            this.edMaxUpdates.TabIndex = 17;
            this.edMaxUpdates.EditValueChanged += this.edMaxUpdates_EditValueChanged;
            this.edMaxUserConnections.EditValue = new decimal(new[] { 0, 0, 0, 0 });
            this.edMaxUserConnections.Location = new Point(162, 377);
            this.edMaxUserConnections.Name = "edMaxUserConnections";
            this.edMaxUserConnections.Properties.Appearance.Options.UseTextOptions = true;
            this.edMaxUserConnections.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
            this.edMaxUserConnections.Properties.Buttons.AddRange(new[] { new EditorButton() });
            this.edMaxUserConnections.Properties.IsFloatValue = false;
            this.edMaxUserConnections.Properties.Mask.EditMask = "d";
            this.edMaxUserConnections.Properties.MaxValue = new decimal(new[] { -1, 0, 0, 0 });
            this.edMaxUserConnections.Size = new Size(256, 20);
            this.edMaxUserConnections.TabIndex = 19;
            this.edMaxUserConnections.EditValueChanged += this.edMaxUserConnections_EditValueChanged;
            this.edAuthenticatedAs.EditValue = "";
            this.edAuthenticatedAs.Location = new Point(162, 104);
            this.edAuthenticatedAs.Name = "edAuthenticatedAs";
            this.edAuthenticatedAs.Properties.Buttons.AddRange(new[] { new EditorButton(ButtonPredefines.Combo) });
            this.edAuthenticatedAs.Size = new Size(256, 20);
            this.edAuthenticatedAs.TabIndex = 7;
            this.edAuthenticatedAs.TextChanged += this.edAuthenticatedAs_TextChanged;
            this.gbPasswordExpire.Controls.Add(this.tbExpireDate);
            this.gbPasswordExpire.Controls.Add(this.lbExpireDate);
            this.gbPasswordExpire.Controls.Add(this.cbExpireInterval);
            this.gbPasswordExpire.Controls.Add(this.rbInterval);
            this.gbPasswordExpire.Controls.Add(this.rbNever);
            this.gbPasswordExpire.Location = new Point(16, 192);
            this.gbPasswordExpire.Name = "gbPasswordExpire";
            this.gbPasswordExpire.Size = new Size(402, 75);
            this.gbPasswordExpire.TabIndex = 21;
            this.gbPasswordExpire.Text = "Password E&xpire";
            this.tbExpireDate.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.tbExpireDate.Location = new Point(297, 45);
            this.tbExpireDate.Name = "tbExpireDate";
            this.tbExpireDate.Properties.ReadOnly = true;
            this.tbExpireDate.Size = new Size(95, 20);
            this.tbExpireDate.TabIndex = 5;
            this.lbExpireDate.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.lbExpireDate.AutoSize = true;
            this.lbExpireDate.Location = new Point(224, 51);
            this.lbExpireDate.Name = "lbExpireDate";
            this.lbExpireDate.Size = new Size(67, 13);
            this.lbExpireDate.TabIndex = 4;
            this.lbExpireDate.Text = "Expire Date:";
            this.cbExpireInterval.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cbExpireInterval.EditValue = "DEFAULT";
            this.cbExpireInterval.Location = new Point(149, 45);
            this.cbExpireInterval.Name = "cbExpireInterval";
            this.cbExpireInterval.Properties.Buttons.AddRange(new[] { new EditorButton(ButtonPredefines.Combo) });
            this.cbExpireInterval.Properties.Items.AddRange(new object[] { "", "DEFAULT", "10", "100", "180", "360" });
            this.cbExpireInterval.Size = new Size(72, 20);
            this.cbExpireInterval.TabIndex = 2;
            this.cbExpireInterval.TextChanged += this.cbExpireInterval_TextChanged;
            this.cbExpireInterval.Validating += this.cbExpireInterval_Validating;
            this.rbInterval.AutoSize = true;
            this.rbInterval.Location = new Point(8, 46);
            this.rbInterval.Name = "rbInterval";
            this.rbInterval.Size = new Size(63, 17);
            this.rbInterval.TabIndex = 1;
            this.rbInterval.TabStop = true;
            this.rbInterval.Text = "&Interval";
            this.rbInterval.UseVisualStyleBackColor = true;
            this.rbInterval.CheckedChanged += this.rbInterval_CheckedChanged;
            this.rbNever.AutoSize = true;
            this.rbNever.Location = new Point(8, 24);
            this.rbNever.Name = "rbNever";
            this.rbNever.Size = new Size(54, 17);
            this.rbNever.TabIndex = 0;
            this.rbNever.TabStop = true;
            this.rbNever.Text = "Neve&r";
            this.rbNever.UseVisualStyleBackColor = true;
            this.rbNever.CheckedChanged += this.rbNever_CheckedChanged;
            this.lbAccountLock.Location = new Point(16, 411);
            this.lbAccountLock.Name = "lbAccountLock";
            this.lbAccountLock.Size = new Size(64, 13);
            this.lbAccountLock.TabIndex = 22;
            this.lbAccountLock.Text = "Account lock:";
            this.cbAccountLock.Location = new Point(163, 410);
            this.cbAccountLock.Name = "cbAccountLock";
            this.cbAccountLock.Properties.Caption = "";
            this.cbAccountLock.Size = new Size(25, 19);
            this.cbAccountLock.TabIndex = 23;
            this.cbAccountLock.CheckedChanged += this.cbAccountLock_CheckedChanged;
            this.Controls.Add(this.cbAccountLock);
            this.Controls.Add(this.lbAccountLock);
            this.Controls.Add(this.gbPasswordExpire);
            this.Controls.Add(this.edHost);
            this.Controls.Add(this.edMaxConnections);
            this.Controls.Add(this.edMaxQueries);
            this.Controls.Add(this.edMaxUpdates);
            this.Controls.Add(this.edMaxUserConnections);
            this.Controls.Add(this.lbHost);
            this.Controls.Add(this.lbMaxConnections);
            this.Controls.Add(this.lbMaxQueries);
            this.Controls.Add(this.lbMaxUpdates);
            this.Controls.Add(this.lbAuthenticationBy);
            this.Controls.Add(this.lbAuthenticatedAs);
            this.Controls.Add(this.cbAuthenticationBy);
            this.Controls.Add(this.edAuthenticatedAs);
            this.Controls.Add(this.lbMaxUserConnections);
            this.Name = "MySqlUserEditorPage";
            this.Size = new Size(823, 454);
            this.Controls.SetChildIndex(this.lbMaxUserConnections, 0);
            this.Controls.SetChildIndex(this.edAuthenticatedAs, 0);
            this.Controls.SetChildIndex(this.cbAuthenticationBy, 0);
            this.Controls.SetChildIndex(this.lbAuthenticatedAs, 0);
            this.Controls.SetChildIndex(this.lbAuthenticationBy, 0);
            this.Controls.SetChildIndex(this.lbMaxUpdates, 0);
            this.Controls.SetChildIndex(this.lbMaxQueries, 0);
            this.Controls.SetChildIndex(this.lbMaxConnections, 0);
            this.Controls.SetChildIndex(this.lbHost, 0);
            this.Controls.SetChildIndex(this.edMaxUserConnections, 0);
            this.Controls.SetChildIndex(this.edMaxUpdates, 0);
            this.Controls.SetChildIndex(this.edMaxQueries, 0);
            this.Controls.SetChildIndex(this.edMaxConnections, 0);
            this.Controls.SetChildIndex(this.edHost, 0);
            this.Controls.SetChildIndex(this.gbPasswordExpire, 0);
            this.Controls.SetChildIndex(this.lbPassword, 0);
            this.Controls.SetChildIndex(this.lbConfirmPassword, 0);
            this.Controls.SetChildIndex(this.lbName, 0);
            this.Controls.SetChildIndex(this.edPassword, 0);
            this.Controls.SetChildIndex(this.edConfirmPassword, 0);
            this.Controls.SetChildIndex(this.edPrivilegeGroupName, 0);
            this.Controls.SetChildIndex(this.lbAccountLock, 0);
            this.Controls.SetChildIndex(this.cbAccountLock, 0);
            ((ISupportInitialize)this.edConfirmPassword.Properties).EndInit();
            ((ISupportInitialize)this.edConfirmPassword).EndInit();
            ((ISupportInitialize)this.edPassword.Properties).EndInit();
            ((ISupportInitialize)this.edPassword).EndInit();
            ((ISupportInitialize)this.edPrivilegeGroupName.Properties).EndInit();
            ((ISupportInitialize)this.edPrivilegeGroupName).EndInit();
            ((ISupportInitialize)this.cbAuthenticationBy.Properties).EndInit();
            ((ISupportInitialize)this.cbAuthenticationBy).EndInit();
            ((ISupportInitialize)this.edHost.Properties).EndInit();
            ((ISupportInitialize)this.edHost).EndInit();
            ((ISupportInitialize)this.edMaxConnections.Properties).EndInit();
            ((ISupportInitialize)this.edMaxConnections).EndInit();
            ((ISupportInitialize)this.edMaxQueries.Properties).EndInit();
            ((ISupportInitialize)this.edMaxQueries).EndInit();
            ((ISupportInitialize)this.edMaxUpdates.Properties).EndInit();
            ((ISupportInitialize)this.edMaxUpdates).EndInit();
            ((ISupportInitialize)this.edMaxUserConnections.Properties).EndInit();
            ((ISupportInitialize)this.edMaxUserConnections).EndInit();
            ((ISupportInitialize)this.edAuthenticatedAs.Properties).EndInit();
            ((ISupportInitialize)this.edAuthenticatedAs).EndInit();
            ((ISupportInitialize)this.gbPasswordExpire).EndInit();
            this.gbPasswordExpire.ResumeLayout(false);
            this.gbPasswordExpire.PerformLayout();
            ((ISupportInitialize)this.tbExpireDate.Properties).EndInit();
            ((ISupportInitialize)this.tbExpireDate).EndInit();
            ((ISupportInitialize)this.cbExpireInterval.Properties).EndInit();
            ((ISupportInitialize)this.cbExpireInterval).EndInit();
            ((ISupportInitialize)this.cbAccountLock.Properties).EndInit();
            ((ISupportInitialize)this.cbAccountLock).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Overwrites the designer texts of this page's own labels, group box and radio buttons
        /// with resource strings.
        /// </summary>
        private void LocalizeComponent()
        {
            this.lbHost.Text = MySqlSecurityManagerRes.MySqlUserEditorPage_lbHost_Text;
            this.lbMaxConnections.Text = MySqlSecurityManagerRes.MySqlUserEditorPage_lbMaxConnections_Text;
            this.lbMaxQueries.Text = MySqlSecurityManagerRes.MySqlUserEditorPage_lbMaxQueries_Text;
            this.lbMaxUpdates.Text = MySqlSecurityManagerRes.MySqlUserEditorPage_lbMaxUpdates_Text;
            this.lbMaxUserConnections.Text = MySqlSecurityManagerRes.MySqlUserEditorPage_lbMaxUserConnections_Text;
            this.lbAuthenticationBy.Text = MySqlSecurityManagerRes.MySqlUserEditorPage_lbAuthenticationBy_Text;
            this.lbAuthenticatedAs.Text = MySqlSecurityManagerRes.MySqlUserEditorPage_lbAuthenticatedAs_Text;
            this.gbPasswordExpire.Text = MySqlSecurityManagerRes.MySqlUserEditorPage_gbPasswordExpire_Text;
            this.lbExpireDate.Text = MySqlSecurityManagerRes.MySqlUserEditorPage_lbExpireDate_Text;
            this.rbInterval.Text = MySqlSecurityManagerRes.MySqlUserEditorPage_rbInterval_Text;
            this.rbNever.Text = MySqlSecurityManagerRes.MySqlUserEditorPage_rbNever_Text;
            this.lbAccountLock.Text = MySqlSecurityManagerRes.MySqlUserEditorPage_lbAccountLock_Text;
        }

        private void edHost_TextChanged(object sender, EventArgs e)
        {
            if (!this.Loading)
            {
                // The host is stored trimmed, so surrounding spaces typed by the user never reach
                // the object.
                this.CurrentUser.Host = this.edHost.Text.Trim();
                this.WasChanged = true;
            }
        }

        private void edMaxConnections_EditValueChanged(object sender, EventArgs e)
        {
            if (!this.Loading)
            {
                // SpinEdit values are decimal and are cast to long, because the user's limits are
                // held as long.
                this.CurrentUser.MaxConnections = (long)this.edMaxConnections.Value;
                this.WasChanged = true;
            }
        }

        private void edMaxQueries_EditValueChanged(object sender, EventArgs e)
        {
            if (!this.Loading)
            {
                this.CurrentUser.MaxQueries = (long)this.edMaxQueries.Value;
                this.WasChanged = true;
            }
        }

        private void edMaxUpdates_EditValueChanged(object sender, EventArgs e)
        {
            if (!this.Loading)
            {
                this.CurrentUser.MaxUpdates = (long)this.edMaxUpdates.Value;
                this.WasChanged = true;
            }
        }

        private void edMaxUserConnections_EditValueChanged(object sender, EventArgs e)
        {
            if (!this.Loading)
            {
                this.CurrentUser.MaxUserConnections = (long)this.edMaxUserConnections.Value;
                this.WasChanged = true;
            }
        }

        private void cbAuthenticationBy_SelectedIndexChanged(object sender, EventArgs e)
        {
            // While loading, the plugin text is set from the user, so writing it back would only
            // mark the page changed.
            if (this.Loading)
            {
                return;
            }

            this.CurrentUser.AuthenticationPlugin = this.cbAuthenticationBy.Text;
            this.UpdateAuthenticationString();
            this.WasChanged = true;
            ((er4Mmu2DaJvegJGoZj.YPRExu6alOJSl77vlw)this.Editor).S1io34wcK(this.LocalObject);
        }

        /// <summary>
        /// Stores the raw text as the plugin's authentication string. UpdateAuthenticationString
        /// also triggers this handler when it clears the text for a non-proxy plugin.
        /// </summary>
        private void edAuthenticatedAs_TextChanged(object sender, EventArgs e)
        {
            if (!this.Loading)
            {
                this.CurrentUser.AuthenticationPluginString = this.edAuthenticatedAs.Text;
                this.WasChanged = true;
            }
        }

        /// <summary>
        /// Sets ExpireMode.Never even while loading, which keeps the object in step with the
        /// checked button. Only WasChanged depends on Loading.
        /// </summary>
        private void rbNever_CheckedChanged(object sender, EventArgs e)
        {
            if (this.rbNever.Checked)
            {
                this.CurrentUser.ExpireMode = ExpireMode.Never;
                this.cbExpireInterval.Enabled = this.tbExpireDate.Enabled = false;
                if (!this.Loading)
                {
                    this.WasChanged = true;
                }
            }
        }

        /// <summary>
        /// Derives ExpireMode from the interval text, as cbExpireInterval_TextChanged does: empty
        /// gives Expire, DEFAULT (any case) gives Default, anything else is parsed as a day count.
        /// int.Parse throws for text that is not an integer.
        /// </summary>
        private void rbInterval_CheckedChanged(object sender, EventArgs e)
        {
            if (this.rbInterval.Checked)
            {
                if (!this.Loading)
                {
                    this.WasChanged = true;
                }

                this.cbExpireInterval.Enabled = this.tbExpireDate.Enabled = true;
                if (string.IsNullOrEmpty(this.cbExpireInterval.Text))
                {
                    this.CurrentUser.ExpireMode = ExpireMode.Expire;
                }
                else if (string.Compare(this.cbExpireInterval.Text, "DEFAULT", true) == 0)
                {
                    this.CurrentUser.ExpireMode = ExpireMode.Default;
                }
                else
                {
                    this.CurrentUser.ExpireMode = ExpireMode.Interval;
                    this.CurrentUser.ExpireInterval = int.Parse(this.cbExpireInterval.Text);
                }
            }
        }

        /// <summary>
        /// Text that is not empty, not DEFAULT and not an integer leaves ExpireMode and
        /// ExpireInterval unchanged, yet still marks the page changed.
        /// </summary>
        private void cbExpireInterval_TextChanged(object sender, EventArgs e)
        {
            if (!this.Loading)
            {
                int interval = 0;
                if (string.IsNullOrEmpty(this.cbExpireInterval.Text))
                {
                    this.CurrentUser.ExpireMode = ExpireMode.Expire;
                }
                else if (string.Compare(this.cbExpireInterval.Text, "DEFAULT", true) == 0)
                {
                    this.CurrentUser.ExpireMode = ExpireMode.Default;
                }
                else if (int.TryParse(this.cbExpireInterval.Text, out interval))
                {
                    this.CurrentUser.ExpireMode = ExpireMode.Interval;
                    this.CurrentUser.ExpireInterval = interval;
                }

                this.WasChanged = true;
            }
        }

        /// <summary>
        /// Cancel stays true only when all three tests fail. Example: "" and "default" pass, "180"
        /// passes, while "0", "abc" and "70000" (too big for ushort) are rejected.
        /// </summary>
        private void cbExpireInterval_Validating(object sender, CancelEventArgs e)
        {
            ushort interval = 0;
            e.Cancel = !string.IsNullOrEmpty(this.cbExpireInterval.Text);
            e.Cancel &= string.Compare(this.cbExpireInterval.Text, "DEFAULT", true) != 0;
            e.Cancel &= !ushort.TryParse(this.cbExpireInterval.Text, out interval) || !(interval > 0);
        }

        private void cbAccountLock_CheckedChanged(object sender, EventArgs e)
        {
            // Writing only on a real difference means loading the user's own value neither changes
            // the object nor marks the page changed.
            if (this.CurrentUser.AccountLock != this.cbAccountLock.Checked)
            {
                this.CurrentUser.AccountLock = this.cbAccountLock.Checked;
                if (!this.Loading)
                {
                    this.WasChanged = true;
                }
            }
        }

        /// <summary>
        /// Collects plugin names for GetAuthenticationPlugins. The plugins list must be assigned
        /// before ReadPluginNames runs, and each row adds the string in its first column.
        /// </summary>
        private sealed class AuthenticationPluginReader
        {
            public List<string> plugins;

            internal void ReadPluginNames(IDataReader reader)
            {
                while (reader.Read())
                {
                    this.plugins.Add(reader.GetString(0));
                }
            }
        }
    }
}
