/*
 * Completes the connection page for a schema wizard. Names, encoding and custom databases are read
 * from and written to SchemaWizard properties, and the browse dialog opens SQL files. The page
 * enables database selection as the wizard allows and seeds the browse folder. IsWindowsCheckFile
 * tells whether the current file name came from the dialog.
 */
using System.Collections;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.Wizards
{
	public abstract class SchemaConnectionPage : ConnectionPage
	{
        /// <summary>
        /// Set to true after a successful browse and cleared by any later file name edit. During a
        /// browse, the TextChanged raised by the dialog clears it first and OnBrowse then sets it,
        /// so it ends up true.
        /// </summary>
        private bool isWindowsCheckFile = false;

		protected bool nameChanged = false;
		/// <summary>
		/// True for the duration of OnBrowse, including the file name change that the dialog
		/// causes.
		/// </summary>
		protected bool autoChanging;

		public SchemaConnectionPage(IWizard wizard)
			: base(wizard)
		{
			InitializeComponent();
		}

        protected bool IsWindowsCheckFile
        {
            get { return isWindowsCheckFile; }
        }

        /// <summary>
        /// A new dialog is built on each read; the base reads it once per browse.
        /// </summary>
        protected override FileDialog FileDialog
        {
        	get
        	{
        		return new OpenFileDialog()
        		{
        			Filter = DbStringsRes.SqlFileFilter
        		};
			}
        }

        protected override string DatabaseName
        {
            get
            {
                return ((SchemaWizard)Wizard).DatabaseName;
            }
            set
            {
                ((SchemaWizard)Wizard).DatabaseName = value;
            }
        }

        protected override string ConnectionName
        {
            get
            {
                return ((SchemaWizard)Wizard).ConnectionName;
            }
            set
            {
                ((SchemaWizard)Wizard).ConnectionName = value;
            }
        }

        protected override System.Text.Encoding FileEncoding
        {
            get
            {
                return ((SchemaWizard)Wizard).FileEncoding;
            }
            set
            {
                ((SchemaWizard)Wizard).FileEncoding = value;
            }
        }

        protected override bool CustomDatabases
        {
        	get
        	{
				return ((SchemaWizard)Wizard).CustomDatabases;
        	}
        }

		/// <summary>
		/// Runs after the base, so the database combo's enabled state from the wizard replaces the
		/// base's disabled default. The browse folder starts from the wizard's stored file name, or
		/// from the documents folder read from the registry when none is stored.
		/// </summary>
		protected override void LoadStateInternal(bool reload)
		{
			base.LoadStateInternal(reload);

			if (!reload)
				return;

			DatabaseControl.Enabled = ((SchemaWizard)Wizard).AllowDatabaseSelection;
			this.CanContinue = false;

			string path = ((SchemaWizard)Wizard).FileName;

			this.initialDirectory = string.IsNullOrEmpty(path) ? RegUtils.GetDocumentDirectoryFromRegistry() : path;
		}

		protected override void OnFileNameChanged()
		{
			isWindowsCheckFile = false;		

			base.OnFileNameChanged();
		}

		protected override DialogResult OnBrowse()
		{
			autoChanging = true;

			DialogResult result = base.OnBrowse();

			if (result == DialogResult.OK)
			{
				isWindowsCheckFile = true;
			}

			autoChanging = false;

			return result;
		}

		/// <summary>
		/// Besides the names the base already stores, this also saves the file name text to the
		/// wizard.
		/// </summary>
		public override void SaveState()
		{
			base.SaveState();

			SchemaWizard w = Wizard as SchemaWizard;

			w.ConnectionName = ConnectionControl.Text;
			w.FileName = edFileName.Text;
			w.DatabaseName = DatabaseControl.Text;
		}

		protected override ICollection GetCustomDatabases(bool force)
		{
			return ((SchemaWizard) Wizard).GetDatabases(force);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// SchemaConnectionPage
			// 
			this.Location = new System.Drawing.Point(0, 72);
			this.Name = "SchemaConnectionPage";
			this.Size = new System.Drawing.Size(488, 344);
			this.ResumeLayout(false);
		}
	}
}
