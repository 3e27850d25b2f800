/*
 * Builds a wizard page where the user picks a data connection, a database, a file and, optionally,
 * a file encoding, and moves those choices to and from the wizard. Subclasses supply storage
 * through the abstract name, encoding and dialog members, and turn features on through
 * CustomDatabases and UseEncodings. On reload, LoadStateInternal fills the encodings, puts the
 * wizard's file name in the text box and selects an initial connection. SaveState writes the
 * current choices back. File name edits, connection changes and the browse button all end in
 * UpdateButtons, and CanContinue needs both a file name and a connection choice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using Devart.SytaTor.Controls;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Wizards;
using Devart.SytaTor.UI.Interfaces;

namespace Devart.SytaTor.Wizards
{
	public abstract class ConnectionPage : WizardPage
	{	
		private System.ComponentModel.Container components = null;
		protected System.Windows.Forms.TableLayoutPanel tlpConnectionDatabasePanel;
		private System.Windows.Forms.TableLayoutPanel tlpFileEncodingPanel;
		private ConnectionComboBox cbConnection;
		private DatabaseComboBox cbDatabase;
		protected System.Windows.Forms.TableLayoutPanel tlpSelectFilePanel;
		protected DevExpress.XtraEditors.TextEdit edFileName;
		protected DevExpress.XtraEditors.LabelControl lbConnection;
		protected DevExpress.XtraEditors.SimpleButton btBrowse;
		protected DevExpress.XtraEditors.LabelControl lbDatabase;
		protected DevExpress.XtraEditors.LabelControl lbFileName;
		protected DevExpress.XtraEditors.LabelControl lbFileEncoding;
		protected DevExpress.XtraEditors.ComboBoxEdit cbFileEncoding;
		/// <summary>
		/// Set while cbConnection_SelectedIndexChanged runs, so a selection change raised during
		/// that work is ignored and does not re-enter the handler.
		/// </summary>
		private bool innerChanging = false;
		/// <summary>
		/// Folder the browse dialog falls back to; OnBrowse replaces it with the folder of each
		/// file the user picks.
		/// </summary>
		protected string initialDirectory;
		private SytaTorWizard sytaTorWizard;
		private IDataConnectionService dataConnectionService;

		/// <summary>
		/// Holds the encodings in the same order as the cbFileEncoding items, so a combo index maps
		/// straight to an entry. It stays null until FillEncodings runs, which happens only when
		/// UseEncodings is true.
		/// </summary>
		private List<EncodingInfo> fileEncodings = null;

		/// <summary>
		/// When true, SetInitialConnection also selects a database. The constructor sets it to
		/// true; setting it false before state loads leaves the database combo unset.
		/// </summary>
		public bool InitDatabase { get; set; }

		/// <summary>
		/// When true, the database combo gets GetCustomDatabases as its ObjectsGetter. It is read
		/// both in the constructor and in Dispose.
		/// </summary>
		protected virtual bool CustomDatabases
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// When true, the encoding controls are shown and filled on reload, file encodings are
		/// detected and the chosen encoding is saved; when false, the encoding controls stay
		/// hidden.
		/// </summary>
		protected virtual bool UseEncodings
		{
        	get
        	{
        		return false;
        	}
        }

		/// <summary>
		/// InitializeStrings runs before the wizard's Database property is applied, so that
		/// property wins over the resource text for the database label. CustomDatabases is virtual
		/// and is read here, during base construction. An override therefore runs before the
		/// subclass constructor body and can rely only on state the base has already set, such as
		/// Wizard.
		/// </summary>
		protected ConnectionPage(IWizard wizard)
			: base(wizard)
		{
			InitializeComponent();
			InitializeStrings();

			this.ActiveControl = this.edFileName;
		
			sytaTorWizard = (SytaTorWizard)Wizard;
			cbConnection.Provider = sytaTorWizard.Provider;
            cbDatabase.Presenter = ServiceManager.GetContainer(sytaTorWizard.Provider).Resolve< IDatabaseComboBoxPresenter>();

			if (CustomDatabases)
				cbDatabase.ObjectsGetter = GetCustomDatabases;

			if (wizard.IsPropertySupported("Database"))
				lbDatabase.Text = (string)wizard.GetProperty("Database");

			InitDatabase = true;
		}
		
		/// <summary>
		/// Detaches the GetCustomDatabases delegate under the same condition that attached it, so
		/// the combo no longer refers back to this page.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (cbDatabase != null)
				{
					if (CustomDatabases)
						cbDatabase.ObjectsGetter = null;
				}

				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Overrides
		/// <summary>
		/// Needs a non-empty file name and a connection index above 0, because index 0 does not
		/// count as a choice; for example, SelectedIndex -1 or 0 blocks the page and 1 allows it.
		/// </summary>
		protected override bool CanContinue
		{
			get
			{
				return !string.IsNullOrEmpty(edFileName.Text) && 
                cbConnection.SelectedIndex > 0;
			}
		}
		#endregion

		#region Properties
		protected ComboBoxEdit ConnectionControl
		{
			get
			{
				return cbConnection;
			}
		}

		protected DatabaseComboBox DatabaseControl
		{
			get
			{
				return cbDatabase;
			}
		}

        /// <summary>
        /// Resolved from ServiceManager on the first read and cached for later reads.
        /// </summary>
        private IDataConnectionService DataConnectionService
        {
        	get
        	{
        		if (dataConnectionService == null)
        		{
        			dataConnectionService = ServiceManager.GetService<IDataConnectionService>();
        		}

        		return dataConnectionService;
			}
        }
		#endregion

		#region Abstract
		protected abstract string DatabaseName { get; set; }
		protected abstract string ConnectionName { get; set; }
		protected abstract Encoding FileEncoding { get; set; }
		protected abstract FileDialog FileDialog { get; }
		#endregion

		#region Virtual
		
		/// <summary>
		/// Called only when CustomDatabases is true, through the database combo's ObjectsGetter,
		/// which supplies the force flag.
		/// </summary>
		protected virtual ICollection GetCustomDatabases(bool force)
		{
			return null;
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Does its work only on reload. The encoding list is filled before the file name is set
		/// because setting edFileName.Text raises TextChanged; for an existing file that reaches
		/// SetEncoding, which reads fileEncodings. The database combo starts disabled here, and
		/// subclasses that call this first can enable it afterwards.
		/// </summary>
		protected override void LoadStateInternal(bool reload)
		{
			base.LoadStateInternal(reload);

			if (!reload)
				return;

			cbDatabase.Enabled = false;
			cbConnection.InitializeConnections();

			if (UseEncodings)
			{
				lbFileEncoding.Visible = true;
				cbFileEncoding.Visible = true;
				FillEncodings();
			}

			edFileName.Text = ((SchemaWizard)Wizard).FileName;

			SetInitialConnection(sytaTorWizard.ConnectionSupport);
		}

		/// <summary>
		/// Maps the encoding combo's selected index back to fileEncodings, which has the same
		/// order, and stores the encoding for that code page.
		/// </summary>
		public override void SaveState()
		{
			base.SaveState ();

			ConnectionName = cbConnection.Text;
			DatabaseName = cbDatabase.Text;

			if (UseEncodings)
			{
				EncodingInfo info = fileEncodings[cbFileEncoding.SelectedIndex];
				FileEncoding = Encoding.GetEncoding(info.CodePage);
			}
		}
		#endregion

        /// <summary>
        /// Returns the database of the wizard's current connection, or an empty string when no
        /// connection support is set.
        /// </summary>
        protected string GetConnectionDatabase()
        {
			IDataConnectionSupport con = ((SytaTorWizard)Wizard).ConnectionSupport;

        	if (con != null)
        		return con.Database;

		    return string.Empty;
        }

		#region Virtual
		/// <summary>
		/// Detects the encoding of an existing file and selects it in the combo; does nothing when
		/// encodings are off.
		/// </summary>
		protected virtual void UpdateFileInfo(string fileName)
		{
			if (UseEncodings)
			{
				Encoding encoding = FileUtils.GetFileEncoding(fileName);
				SetEncoding(encoding);
			}
		}
		#endregion

        /// <summary>
        /// Selects the first entry whose code page matches. A null encoding, or a code page that is
        /// not in the list, leaves the current selection as it is. Expects FillEncodings to have
        /// filled fileEncodings.
        /// </summary>
        protected void SetEncoding(Encoding encoding)
        {
            for (int i = 0; i < fileEncodings.Count; i++)
            {
                var info = fileEncodings[i];

                if (encoding != null &&
                    info.CodePage == encoding.CodePage)
                {
                    cbFileEncoding.SelectedIndex = i;

                    return;
                }
            }
        }

		#region Virtual
		/// <summary>
		/// Refreshes the buttons on every edit but reads file details only when the text names an
		/// existing file, so a partly typed path triggers nothing more.
		/// </summary>
		protected virtual void OnFileNameChanged()
		{
			UpdateButtons();

			string path = edFileName.Text;

			if (System.IO.File.Exists(path))
			{
				UpdateFileInfo(path);
			}
		}

		/// <summary>
		/// Opens the subclass's dialog in the folder of the typed path when that folder exists and
		/// differs from initialDirectory; otherwise it opens in initialDirectory. On OK, the chosen
		/// path goes into the text box, which raises TextChanged and OnFileNameChanged, and its
		/// folder becomes initialDirectory for the next browse.
		/// </summary>
		protected virtual DialogResult OnBrowse()
		{
        	FileDialog fd = FileDialog;

        	string path = null, fileName = null;

			FileUtils.DecomposePath(edFileName.Text, ref path, ref fileName);

			if (this.initialDirectory != path 
				&& System.IO.Directory.Exists(path))
				fd.InitialDirectory = path;
			else
				fd.InitialDirectory = this.initialDirectory;

			fd.FileName = fileName;

			fd.FilterIndex = 0;

			DialogResult result = fd.ShowDialog();

			if (result == DialogResult.OK)
			{
				edFileName.Text = fd.FileName;

				initialDirectory = System.IO.Path.GetDirectoryName(fd.FileName);
			}

			return result;
		}
		#endregion

		/// <summary>
		/// With no connection given, falls back to the data connection service's default connection
		/// for the wizard's provider. A connection found either way is selected in the combo and
		/// shared with the wizard and the database combo. With InitDatabase on, an empty
		/// DatabaseName is filled from the connection's database (null becomes empty) and then read
		/// back from the combo text; otherwise the stored DatabaseName is selected.
		/// </summary>
		private void SetInitialConnection(IDataConnectionSupport connection)
		{
			if (connection == null)
			{
				IDataConnection connection2 = 
                    ServiceManager.GetService<IDataConnectionService>().GetDefaultConnection(sytaTorWizard.Provider);

				if (connection2 != null)
					connection = connection2.ConnectionSupport;
			}

			if (connection != null)
			{
				cbConnection.SetValue(connection.DataConnection);

				sytaTorWizard.ConnectionSupport = connection;
				cbDatabase.ConnectionSupport = connection;
			}

			if (InitDatabase && connection != null)
			{
				if (string.IsNullOrEmpty(DatabaseName))
				{
					cbDatabase.SetValue(connection.Database ?? string.Empty);
					DatabaseName = cbDatabase.Text;
				}
				else
					cbDatabase.SetValue(DatabaseName);
			}

			UpdateButtons();
		}

		/// <summary>
		/// Rebuilds the combo items and fileEncodings together from the system encoding list, so
		/// their indexes line up.
		/// </summary>
		private void FillEncodings()
		{
			this.cbFileEncoding.Properties.Items.Clear();

			fileEncodings = new List<EncodingInfo>(FileUtils.GetSystemEncodings(true));

			int count = fileEncodings.Count;
			// Defaults to the system's default encoding (the one a file without a byte order mark is
			// read in) when FileEncoding is null, and to the first entry when its code page is not in
			// the system list.
			int selected = 0;

			Encoding encoding = FileEncoding ?? Encoding.Default;

			for (int i = 0; i < count; i++)
			{
				EncodingInfo info = fileEncodings[i];

				if (encoding != null &&
				    info.CodePage == encoding.CodePage)
				{
					selected = i;
				}

				// Each item shows the display name followed by the code page; for example, an
				// entry with code page 1252 ends in " - Codepage 1252".
				this.cbFileEncoding.Properties.Items.Add(
					string.Format("{0} - Codepage {1}", 
					info.DisplayName, info.CodePage));
			}

			cbFileEncoding.SelectedIndex = selected;
		}

		/// <summary>
		/// Lays out three auto-sized panels docked to the top. They are added in reverse because
		/// docking starts from the last control in the collection, which puts the connection and
		/// database row first, then the file row, then the encoding row that starts hidden.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new global::System.ComponentModel.Container();
			this.tlpConnectionDatabasePanel = new System.Windows.Forms.TableLayoutPanel();
			this.tlpSelectFilePanel = new System.Windows.Forms.TableLayoutPanel();
			this.tlpFileEncodingPanel = new System.Windows.Forms.TableLayoutPanel();
			this.lbDatabase = new DevExpress.XtraEditors.LabelControl();
			this.lbFileName = new DevExpress.XtraEditors.LabelControl();
			this.lbConnection = new DevExpress.XtraEditors.LabelControl();
			this.edFileName = new DevExpress.XtraEditors.TextEdit();
			this.cbDatabase = new Devart.SytaTor.Controls.DatabaseComboBox();
			this.cbConnection = new Devart.SytaTor.Controls.ConnectionComboBox();
			this.btBrowse = new DevExpress.XtraEditors.SimpleButton();
			this.lbFileEncoding = new DevExpress.XtraEditors.LabelControl();
			this.cbFileEncoding = new DevExpress.XtraEditors.ComboBoxEdit();
			this.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbDatabase.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbConnection.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbFileEncoding.Properties)).BeginInit();
			// 
			// lbConnection
			// 
			this.lbConnection.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbConnection.Name = "lbConnection";
			this.lbConnection.TabIndex = 0;
			this.lbConnection.Text = "C&onnection:";
			// 
			// lbDatabase
			// 
			this.lbDatabase.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbDatabase.Name = "lbDatabase";
			this.lbDatabase.TabIndex = 2;
			this.lbDatabase.Text = "&Schema:";
			// 
			// lbFileName
			// 
			this.lbFileName.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbFileName.Name = "lbFileName";
			this.lbFileName.TabIndex = 4;
			this.lbFileName.Text = "&File name:";
			// 
			// edFileName
			// 
			this.edFileName.Dock = System.Windows.Forms.DockStyle.Fill;
			this.edFileName.Name = "edFileName";
			this.edFileName.TabIndex = 5;
			this.edFileName.Text = string.Empty;
			this.edFileName.TextChanged += new System.EventHandler(this.edFileName_TextChanged);
			// 
			// cbDatabase
			// 
			this.cbDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cbDatabase.Name = "cbDatabase";
			this.cbDatabase.TabIndex = 3;
			((DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit)(this.cbDatabase.Properties)).Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]{
									   new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			((DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit)(this.cbDatabase.Properties)).TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			// 
			// cbConnection
			// 
			this.cbConnection.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cbConnection.EditValue = string.Empty;
			this.cbConnection.Name = "cbConnection";
			this.cbConnection.TabIndex = 1;
			((DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit)(this.cbConnection.Properties)).Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]{
									   new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			((DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit)(this.cbConnection.Properties)).TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbConnection.SelectedIndexChanged += new System.EventHandler(this.cbConnection_SelectedIndexChanged);
			this.cbConnection.ManagerShow += new System.EventHandler<EventArgs<bool>>(this.cbConnection_ManagerShow);
			// 
			// btBrowse
			// 
			this.btBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btBrowse.Name = "btBrowse";
			this.btBrowse.Size = new System.Drawing.Size(75, 23);
			this.btBrowse.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this.btBrowse.TabIndex = 6;
			this.btBrowse.Click += new System.EventHandler(this.btBrowse_Click);
			this.btBrowse.Text = "B&rowse...";
			// 
			// lbFileEncoding
			//
			this.lbFileEncoding.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbFileEncoding.Location = new System.Drawing.Point(20, 170);
			this.lbFileEncoding.Name = "lbFileEncoding";
			this.lbFileEncoding.TabIndex = 7;
			this.lbFileEncoding.Text = "File &encoding:";
			this.lbFileEncoding.Visible = false;
			// 
			// cbFileEncoding
			// 
			this.cbFileEncoding.Dock = DockStyle.Fill;
			this.cbFileEncoding.EditValue = "";
			this.cbFileEncoding.Name = "cbFileEncoding";
			this.cbFileEncoding.Visible = false;
			((DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit)(this.cbFileEncoding.Properties)).Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]{
				new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			((DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit)(this.cbFileEncoding.Properties)).TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbFileEncoding.TabIndex = 8;
			// 
			// tlpConnectionDatabasePanel
			// 
			this.tlpConnectionDatabasePanel.AutoSize = true;
			this.tlpConnectionDatabasePanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpConnectionDatabasePanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.tlpConnectionDatabasePanel.Padding = new System.Windows.Forms.Padding(8, 8, 8, 0);
			this.tlpConnectionDatabasePanel.Name = "tlpConnectionDatabasePanel";
			this.tlpConnectionDatabasePanel.Controls.Add(this.cbDatabase, 1, 1);
			this.tlpConnectionDatabasePanel.Controls.Add(this.cbConnection, 0, 1);
			this.tlpConnectionDatabasePanel.Controls.Add(this.lbDatabase, 1, 0);
			this.tlpConnectionDatabasePanel.Controls.Add(this.lbConnection, 0, 0);
			this.tlpConnectionDatabasePanel.ColumnCount = 2;
			this.tlpConnectionDatabasePanel.RowCount = 2;
			this.tlpConnectionDatabasePanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
			this.tlpConnectionDatabasePanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
			this.tlpConnectionDatabasePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50f));
			this.tlpConnectionDatabasePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50f));
            // 
            // tlpSelectFilePanel
            // 
            this.tlpSelectFilePanel.AutoSize = true;
            this.tlpSelectFilePanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpSelectFilePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.tlpSelectFilePanel.Padding = new System.Windows.Forms.Padding(8, 0, 8, 0);
            this.tlpSelectFilePanel.Name = "tlpSelectFilePanel";
			this.tlpSelectFilePanel.Controls.Add(this.lbFileName, 0, 0);
			this.tlpSelectFilePanel.Controls.Add(this.edFileName, 0, 1);
			this.tlpSelectFilePanel.Controls.Add(this.btBrowse, 1, 1);
			this.tlpSelectFilePanel.ColumnCount = 2;
			this.tlpSelectFilePanel.RowCount = 2;
			this.tlpSelectFilePanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
			this.tlpSelectFilePanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
			this.tlpSelectFilePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.tlpSelectFilePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
			// 
			// tlpFileEncodingPanel
			//
			this.tlpFileEncodingPanel.AutoSize = true;
			this.tlpFileEncodingPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpFileEncodingPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.tlpFileEncodingPanel.Name = "tlpFileEncodingPanel";
			this.tlpFileEncodingPanel.Padding = new System.Windows.Forms.Padding(8, 0, 8, 0);
			this.tlpFileEncodingPanel.ColumnCount = 1;
			this.tlpFileEncodingPanel.RowCount = 2;
			this.tlpFileEncodingPanel.Controls.Add(this.lbFileEncoding, 0, 0);
			this.tlpFileEncodingPanel.Controls.Add(this.cbFileEncoding, 0, 1);
			this.tlpFileEncodingPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.tlpFileEncodingPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
			this.tlpFileEncodingPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
			// 
			// ConnectionPage
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.tlpFileEncodingPanel,
				this.tlpSelectFilePanel,
				this.tlpConnectionDatabasePanel});
			this.Location = new System.Drawing.Point(0, 72);
			this.Name = "ConnectionPage";
			this.Size = new System.Drawing.Size(488, 344);
			((System.ComponentModel.ISupportInitialize)(this.cbDatabase.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbConnection.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbFileEncoding.Properties)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Replaces the literal texts set by InitializeComponent with resource strings.
		/// </summary>
		private void InitializeStrings()
		{
			lbConnection.Text = ProviderRes.ConnectionPage_lbConnection_Text;
			lbDatabase.Text = ProviderRes.ConnectionPage_lbDatabase_Text;
			lbFileName.Text = ProviderRes.ConnectionPage_lbFileName_Text;
			btBrowse.Text = ProviderRes.ConnectionPage_btBrowse_Text;
			lbFileEncoding.Text = ProviderRes.ConnectionPage_lbFileEncoding_Text;
		}

		#region EventHandlers
        /// <summary>
        /// The dialog result is not used here; the buttons are refreshed either way.
        /// </summary>
        private void btBrowse_Click(object sender, EventArgs e)
		{
			OnBrowse();
			UpdateButtons();
		}

		/// <summary>
		/// Handles only user-driven changes: it is skipped while the page is loading and while this
		/// handler is already running. The finally block clears the flag and refreshes the buttons
		/// even if storing the connection throws.
		/// </summary>
		private void cbConnection_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!innerChanging && !IsLoading)
			{
				innerChanging = true;

				try
				{
					ConnectionName = cbConnection.Text;
					cbDatabase.ConnectionSupport = sytaTorWizard.ConnectionSupport;
				}
				finally
				{
					innerChanging = false;
					UpdateButtons();
				}
			}
		}

		/// <summary>
		/// Every text change goes through OnFileNameChanged, whether it is typed or set by OnBrowse
		/// or LoadStateInternal.
		/// </summary>
		private void edFileName_TextChanged(object sender, EventArgs e)
		{
			OnFileNameChanged();
		}

		/// <summary>
		/// A true flag suppresses the wizard's connection tracking. A false flag resumes it and
		/// rebinds the database combo to the wizard's current connection support.
		/// </summary>
		void cbConnection_ManagerShow(object sender, EventArgs<bool> e)
		{
			if (e.Value)
				sytaTorWizard.SuppressConnectionTracking();
			else
			{
				sytaTorWizard.ResumeConnectionTracking();
				cbDatabase.ConnectionSupport = sytaTorWizard.ConnectionSupport;
			}
		}
		#endregion
	}
}
