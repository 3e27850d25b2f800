/*
 * Collects where a new test goes (connection and database) plus its test name and class name, and
 * writes each choice straight into the owning AddNewTestWizard, which holds the state and decides
 * whether the page can continue. Changes in the destination control go through
 * OnDestinationPropertyChanged into the ConnectionSupport and Database setters; a new database
 * also starts an asynchronous reload of the class list. LoadStateInternal pushes the wizard's
 * stored values back into the controls. Two flags keep a class name typed by the user from being
 * replaced when a load auto-selects one.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.SytaTor.Controls;
using Devart.Shell;
using Devart.Shell.Wizards;
using MetadataServices;
using SqlServerTestWizards;

namespace Devart.SytaTor.TestSupport.SqlServer.UI.Wizards.Pages
{
	public class AddTestPage : WizardPage
	{
		/// <summary>
		/// Set from the constructor's cast, so a wizard of any other type makes construction throw
		/// InvalidCastException.
		/// </summary>
		private AddNewTestWizard m_addWizard;
		/// <summary>
		/// Set by the first class-name edit not made by the load code and never cleared here; once
		/// set, loads refill the list but leave the selection alone.
		/// </summary>
		private bool m_bNameSuppressing;
		/// <summary>
		/// True only while LoadUnitTestClasses sets SelectedIndex, so the TextChanged that raises
		/// is not counted as a user edit.
		/// </summary>
		private bool m_bNameGenerating;
		/// <summary>
		/// Each load increments this and keeps its own copy; a load whose copy no longer matches
		/// discards its results.
		/// </summary>
		private int m_loadVersion;
		
        public AddTestPage(IWizard wizard)
            : base(wizard)
        {
            m_addWizard = (AddNewTestWizard)wizard;
            InitializeComponent();
            LocalizePage();

			cbClassName.Properties.NullValuePrompt = Devart.SytaTor.SqlServer.TestSupportSR.AddTestPage_ClassName;
			teTestName.Properties.NullValuePrompt = Devart.SytaTor.SqlServer.TestSupportSR.AddTestPage_TestName;

            errorBox.DestinationControl = databaseDestinationControl;
        }
		
        /// <summary>
        /// The setter ignores its value; the answer always comes from the wizard.
        /// </summary>
        protected override bool CanContinue
        {
            get { return m_addWizard.IsValidState(); }
            set { }
        }

		private IDataConnectionSupport ConnectionSupport
		{
			get { return m_addWizard.ConnectionSupport; }
			set 
			{ 
				m_addWizard.ConnectionSupport = value;
                UpdateButtons();
			}
		}

		private string Database
		{
			get { return m_addWizard.Database; }
			set 
			{
                m_addWizard.Database = value;
                LoadUnitTestClasses();
                UpdateButtons();
			}
		}

        private string ClassName
        {
            get { return m_addWizard.GetObjectName(); }
            set 
            { 
                m_addWizard.SetObjectName(value);
                UpdateButtons();
            }
        }

        private IRepositoryService RepositoryService
        {
            get { return m_addWizard.GetTestService(); }
        }

		protected override void LoadStateInternal(bool reload)
		{
			base.LoadStateInternal(reload);
			
			// The database is pushed only after a connection and only when non-empty.
			if (ConnectionSupport != null)
			{
				databaseDestinationControl.SetProperty(DestinationProperty.Connection, ConnectionSupport.DataConnection);
				if (!String.IsNullOrEmpty(this.Database))
					databaseDestinationControl.SetProperty(DestinationProperty.Database, this.Database);
			}

            teTestName.Select();
            // Setting Text raises teTestName_TextChanged, which stores this default in the wizard;
            // the full selection lets typing replace it.
            if (string.IsNullOrEmpty(teTestName.Text))
                teTestName.Text = "MyUnitTest_1";
            teTestName.SelectionLength = teTestName.Text.Length;

            // If this changes the text, cbClassName_TextChanged runs with m_bNameGenerating false
            // and so sets m_bNameSuppressing.
            cbClassName.Text = this.ClassName;

            LoadUnitTestClasses();

            UpdateButtons();
		}
		
		/// <summary>
		/// Runs without being awaited from LoadStateInternal and the Database setter, so two loads
		/// can overlap. Only the most recently started one clears and refills the list.
		/// </summary>
		private async void LoadUnitTestClasses()
		{
			// With no connection or database the current list is left as it is.
			if (ConnectionSupport == null || String.IsNullOrEmpty(this.Database))
				return;

			int version = ++m_loadVersion;
            await this.RepositoryService.LoadDatabases(ConnectionSupport, false);
			IList<IDbObjectModel> userTypes = await this.RepositoryService.LoadSchemas(ConnectionSupport, this.Database);

            // Both awaits can finish after the page is closed or a newer load has begun, so stale
            // results are dropped here.
            if (this.IsDisposed || version != m_loadVersion)
				return;
			
			this.cbClassName.Properties.Items.Clear();

            // Index the current name will receive; for names A, B, C and ClassName "B" it ends as
            // 1.
            int selIndex = -1;
            foreach (IDbObjectModel userType in userTypes)
            {
                if (this.ClassName == userType.Name)
                    selIndex = this.cbClassName.Properties.Items.Count;
                this.cbClassName.Properties.Items.Add(userType.Name);
            }

			// An empty name picks the first entry (or -1 for an empty list); a name not in the
			// list keeps its text.
			if (!m_bNameSuppressing)
			{
				try
				{
					m_bNameGenerating = true;
					if (String.IsNullOrEmpty(ClassName))
						cbClassName.SelectedIndex = (cbClassName.Properties.Items.Count > 0) ? 0 : -1;
					else if (selIndex >= 0)
						cbClassName.SelectedIndex = selIndex;
				}
				finally
				{
					m_bNameGenerating = false;
				}
			}
        }

		private void OnDestinationPropertyChanged(object sender, PropertyChangedEventArgs<DestinationProperty> e)
		{
			// Changes are ignored while the page reports IsLoading, so values pushed in during
			// loading are not written back.
			if (!this.IsLoading)
			{
				if (e.PropertyId == DestinationProperty.Connection)
					ConnectionSupport = ((IDataConnection)databaseDestinationControl.GetProperty(e.PropertyId)).ConnectionSupport;
				else if (e.PropertyId == DestinationProperty.Database)
					Database = (string)databaseDestinationControl.GetProperty(e.PropertyId);
			}
		}
		
		private void teTestName_TextChanged(object sender, EventArgs e)
		{
			m_addWizard.SetTestName(teTestName.Text);
            UpdateButtons();
		}

		private void cbClassName_TextChanged(object sender, EventArgs e)
		{
            ClassName = cbClassName.Text;
            // Only edits outside the auto-selection in LoadUnitTestClasses lock the class name.
            if (!m_bNameGenerating)
                m_bNameSuppressing = true;
            UpdateButtons();
		}
		
		protected override void Dispose(bool disposing)
		{
            if (disposing && components != null)
                components.Dispose();
			
			base.Dispose(disposing);
		}
		
		
        #region Designer generated code
		
        private System.ComponentModel.IContainer components;
        private Devart.SytaTor.Controls.DatabaseDestinationControl databaseDestinationControl;
        private GroupControl gcConnection;
        private GroupControl gcTest;
        private LabelControl lbClassName;
        private LabelControl lbTestName;
        private TextEdit teTestName;
        private ComboBoxEdit cbClassName;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel1;
        private ConnectionErrorBox errorBox;
	
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.databaseDestinationControl = new Devart.SytaTor.Controls.DatabaseDestinationControl();
            this.gcConnection = new DevExpress.XtraEditors.GroupControl();
            this.gcTest = new DevExpress.XtraEditors.GroupControl();
            this.teTestName = new DevExpress.XtraEditors.TextEdit();
            this.cbClassName = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lbClassName = new DevExpress.XtraEditors.LabelControl();
            this.lbTestName = new DevExpress.XtraEditors.LabelControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.errorBox = new Devart.SytaTor.TestSupport.SqlServer.UI.ConnectionErrorBox();
            ((System.ComponentModel.ISupportInitialize)(this.gcConnection)).BeginInit();
            this.gcConnection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gcTest)).BeginInit();
            this.gcTest.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.teTestName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.teTestName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbClassName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbClassName.Properties)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // databaseDestinationControl
            // 
            this.databaseDestinationControl.AllowChangeDatabase = true;
            this.databaseDestinationControl.AutoHeight = true;
            this.databaseDestinationControl.AutoSize = true;
            this.databaseDestinationControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.databaseDestinationControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.databaseDestinationControl.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.databaseDestinationControl.Location = new System.Drawing.Point(7, 29);
            this.databaseDestinationControl.Margin = new System.Windows.Forms.Padding(0);
            this.databaseDestinationControl.Name = "databaseDestinationControl";
            this.databaseDestinationControl.ScaleControls = true;
            this.databaseDestinationControl.ShowConnectionButtons = true;
            this.databaseDestinationControl.ShowServerVersion = true;
            this.databaseDestinationControl.Size = new System.Drawing.Size(601, 148);
            this.databaseDestinationControl.TabIndex = 0;
            this.databaseDestinationControl.UseCustomActiveControlTracking = false;
            this.databaseDestinationControl.PropertyChanged += new System.EventHandler<Devart.Shell.PropertyChangedEventArgs<Devart.SytaTor.DestinationProperty>>(this.OnDestinationPropertyChanged);
            // 
            // gcConnection
            // 
            this.gcConnection.AutoSize = true;
            this.gcConnection.Controls.Add(this.databaseDestinationControl);
            this.gcConnection.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcConnection.Location = new System.Drawing.Point(3, 3);
            this.gcConnection.Name = "gcConnection";
            this.gcConnection.Padding = new System.Windows.Forms.Padding(5);
            this.gcConnection.Size = new System.Drawing.Size(615, 184);
            this.gcConnection.TabIndex = 2;
            this.gcConnection.Text = "Test Location";
			// 
			// gcTest
			// 
			this.gcTest.AutoSize = true;
			this.gcTest.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.gcTest.Controls.Add(this.panel1);
			this.gcTest.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gcTest.Location = new System.Drawing.Point(3, 193);
			this.gcTest.Name = "gcTest";
			this.gcTest.Padding = new System.Windows.Forms.Padding(5);
			this.gcTest.Size = new System.Drawing.Size(615, 133);
			this.gcTest.TabIndex = 3;
			this.gcTest.Text = "Test Information";
			// 
			// teTestName
			// 
			this.teTestName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.teTestName.Location = new System.Drawing.Point(0, 22);
			this.teTestName.Name = "teTestName";
			this.teTestName.Size = new System.Drawing.Size(600, 22);
			this.teTestName.TabIndex = 3;
			this.teTestName.Properties.NullValuePromptShowForEmptyValue = true;
			this.teTestName.TextChanged += new System.EventHandler(this.teTestName_TextChanged);
			// 
			// cbClassName
			// 
			this.cbClassName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.cbClassName.Location = new System.Drawing.Point(0, 72);
			this.cbClassName.Name = "cbClassName";
			this.cbClassName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbClassName.Properties.NullValuePromptShowForEmptyValue = true;
			this.cbClassName.Size = new System.Drawing.Size(600, 22);
			this.cbClassName.TabIndex = 2;
			this.cbClassName.TextChanged += new System.EventHandler(this.cbClassName_TextChanged);
			// 
			// lbClassName
			// 
			this.lbClassName.Location = new System.Drawing.Point(0, 50);
			this.lbClassName.Name = "lbClassName";
			this.lbClassName.Size = new System.Drawing.Size(72, 16);
			this.lbClassName.TabIndex = 1;
			this.lbClassName.Text = "Class Name:";
			// 
			// lbTestName
			// 
			this.lbTestName.Location = new System.Drawing.Point(0, 0);
			this.lbTestName.Name = "lbTestName";
			this.lbTestName.Size = new System.Drawing.Size(67, 16);
			this.lbTestName.TabIndex = 0;
			this.lbTestName.Text = "Test Name:";
			// 
			// errorBox
			// 
			this.errorBox.Name = "errorBox";
			this.errorBox.Dock = DockStyle.Fill;
			this.errorBox.Location = new System.Drawing.Point();
			this.errorBox.Visible = false;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.gcConnection, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.gcTest, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.errorBox, 0, 2);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(2, 2);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 3;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(621, 380);
			this.tableLayoutPanel1.TabIndex = 5;
			// 
			// panel1
			// 
			this.panel1.AutoSize = true;
			this.panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel1.Controls.Add(this.teTestName);
			this.panel1.Controls.Add(this.cbClassName);
			this.panel1.Controls.Add(this.lbTestName);
			this.panel1.Controls.Add(this.lbClassName);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(7, 29);
			this.panel1.Margin = new System.Windows.Forms.Padding(0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(601, 97);
			this.panel1.TabIndex = 4;
			// 
			// AddTestPage
			// 
			this.Controls.Add(this.tableLayoutPanel1);
			this.Location = new System.Drawing.Point(0, 0);
			this.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "AddTestPage";
			this.Padding = new System.Windows.Forms.Padding(2);
			this.Size = new System.Drawing.Size(625, 384);
			((System.ComponentModel.ISupportInitialize)(this.gcConnection)).EndInit();
			this.gcConnection.ResumeLayout(false);
			this.gcConnection.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.gcTest)).EndInit();
			this.gcTest.ResumeLayout(false);
			this.gcTest.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.teTestName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.teTestName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbClassName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbClassName)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}
		
		/// <summary>
		/// Replaces the designer's fixed captions with resource strings, so it must run after
		/// InitializeComponent, as the constructor does.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LocalizePage()
		{
			gcConnection.Text = Devart.SytaTor.SqlServer.TestSupportRes.AddTestPage_gcConnection_Text;
			gcTest.Text = Devart.SytaTor.SqlServer.TestSupportRes.AddTestPage_gcTest_Text;
			lbClassName.Text = Devart.SytaTor.SqlServer.TestSupportRes.AddTestPage_lbClassName_Text;
			lbTestName.Text = Devart.SytaTor.SqlServer.TestSupportRes.AddTestPage_lbTestName_Text;
		}
        #endregion

    }
}
