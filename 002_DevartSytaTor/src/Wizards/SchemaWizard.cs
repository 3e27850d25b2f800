/*
 * Base for wizards that apply a file to a chosen connection and database. It holds the connection,
 * database, file name and encoding, the open-result choice, and the ignore-all and retry flags
 * that derived wizards use while handling errors. The connection can be chosen by name or taken
 * from the wizard's initial object, and string-keyed properties expose the database and
 * open-result choice to pages. SetResultMessages builds the result from two overridable final-text
 * methods, while AskQuestion and CheckConnection give derived wizards a shared error prompt and
 * connection test.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;

using Devart.Shell;
using System.Reflection;
using System.Text;
using Devart.Shell.Common.Utils;
using Devart.SytaTor;

using DbStringsRes = Devart.SytaTor.DbStringsRes;
namespace Devart.SytaTor.Wizards
{
	public abstract class SchemaWizard : SytaTorWizard
	{
		/// <summary>The databases of the wizard's connection, read again when <paramref name="force"/> is set; none without a connection.</summary>
		public virtual System.Collections.ICollection GetDatabases(bool force)
		{
			return ConnectionSupport == null ? new string[0] : ConnectionSupport.GetDatabaseNames(force);
		}

		/// <summary>
		/// Set on the first InitialObject assignment, so later assignments no longer change the
		/// database or connection.
		/// </summary>
		protected bool suppressInitialObjectModification;
		private bool openResultFile;

		protected SchemaWizard() { }

		public string ConnectionName
		{
			get
			{
				if (ConnectionSupport == null || ConnectionSupport.DataConnection == null)
					return string.Empty;
				return ConnectionSupport.DataConnection.Name;
			}
			set
			{
				// A name equal to the current one is ignored. An unknown name leaves the
				// connection as it is and raises no change notification.
				if (this.ConnectionSupport == null || this.ConnectionSupport.DataConnection == null || value != this.ConnectionSupport.DataConnection.Name)
				{
					foreach (IDataConnection conn in ServiceManager.GetService<IDataConnectionService>())
					{
						if (conn.Name == value)
						{
							this.ConnectionSupport = conn.ConnectionSupport;
							OnConnectionNameChanged();
							return;
						}
					}
				}
			}
		}

		public string DatabaseName
		{
			get { return databaseName; }
			set
			{
				// OnDatabaseChanged runs only when the value actually changes.
				if (databaseName != value)
				{
					databaseName = value;
					OnDatabaseChanged();
				}
			}
		}

		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}

		public Encoding FileEncoding
		{
			get { return fileEncoding; }
			set { fileEncoding = value; }
		}

		public virtual bool CustomDatabases
		{
			get
			{
				return false;
			}
		}

		public virtual bool AllowDatabaseSelection
		{
			get
			{
				return true;
			}
		}

		protected override object InitialObject
		{
			set
			{
				base.InitialObject = value;
				if (!suppressInitialObjectModification)
				{
					suppressInitialObjectModification = true;
					// Without database selection, the current connection's database is used.
					// Otherwise the initial object must be an IDbObject: a single selected object
					// gives its Owner as the database, and anything else gives its own Name.
					if (!AllowDatabaseSelection)
					{
						if (null != ConnectionSupport)
							DatabaseName = ConnectionSupport.Database;

					}
					else
					{
						IDbObject dbObject = InitialObject as IDbObject;
						if (null == dbObject)
							throw new InvalidOperationException();
						DatabaseName = SingleObjectSelected ? dbObject.Owner : dbObject.Name;
						ConnectionSupport = dbObject.ConnectionSupport;
					}
				}
			}
		}

		protected virtual bool OpenResultFile
		{
			get { return openResultFile; }
		}
		#region Properties

		public override bool IsPropertySupported(string propertyName)
		{
			return propertyName == "OpenResultText" || propertyName == "WizardPropertyDatabase" || base.IsPropertySupported(propertyName);
		}

		public override void SetProperty(string propertyName, object value)
		{
			if (propertyName == "OpenResult")
			{
				// The value must be a bool; any other type throws on the cast.
				openResultFile = (bool)value;
			}
			else if (propertyName == "WizardPropertyDatabase")
			{
				DatabaseName = (string)value;
			}
			else
			{
				base.SetProperty(propertyName, value);
			}
		}

		public override object GetProperty(string propertyName)
		{
			if (propertyName == "OpenResultText")
				return SR.RestoreCheck_Caption;
			if (propertyName == "OpenResult")
				return OpenResultFile;
			return base.GetProperty(propertyName);
		}

		protected override void SetResultMessages()
		{
			// The two virtual methods supply the texts, so derived wizards control the result
			// without overriding this method.
			wizardResult.Summary = GetFinalHeaderText();
			wizardResult.Description = GetFinalResultText();
		}
		#endregion

		#region Methods

		protected virtual void OnDatabaseChanged()
		{
		}

		protected virtual IDocument FindDocument()
		{
			// Returns the first SQL document whose moniker equals FileName exactly, or null.
			foreach (IDocument doc in ServiceManager.Documents)
				if (doc is ISqlDocument && doc.Moniker == FileName)
					return doc;
			return null;
		}

		protected virtual string GetFinalHeaderText()
		{
			return string.Empty;
		}

		protected virtual string GetFinalResultText()
		{
			return string.Empty;
		}

		protected string databaseName = string.Empty;
		protected string fileName;
		protected Encoding fileEncoding;
		protected bool ignoreAll;
		protected IDocument alreadyOpenedDoc;
		protected bool allowRetry = true;

		protected virtual ErrorAction AskQuestion(string exception, IDbObject dbObject, string errorMessage, bool ignoreAll, bool allowRetry)
		{
			string[] buttons;

			if (allowRetry)
				buttons = new string[] { Devart.Shell.GlossaryRes.YesButton,
					Devart.Shell.GlossaryRes.NoButton,
					Devart.Shell.GlossaryRes.RetryButton,
					Devart.Shell.GlossaryRes.IgnoreAllErrors };
			else
				buttons = new string[] { Devart.Shell.GlossaryRes.YesButton,
					Devart.Shell.GlossaryRes.NoButton,
					Devart.Shell.GlossaryRes.IgnoreAllErrors };

			int ret = ServiceManager.Messages.ShowCustomMessage(null, errorMessage, ServiceManager.Messages.DefaultCaption,
				buttons, 0, 1, MessageBoxIcon.Exclamation);

			// Index 0 ignores and 1 cancels. With retry, 2 retries and 3 ignores all. Without
			// retry the list has three buttons, so index 2 is "ignore all" and falls to default,
			// which returns Always.
			switch (ret)
			{
				case 0: // ignore
					return ErrorAction.Ignore;
				case 1: // cancel
					return ErrorAction.Cancel;
				case 3: // ignore all
					return ErrorAction.Always;
				default:
					if (!allowRetry)
						return ErrorAction.Always;
					else
						return ErrorAction.Retry;
			}
		}
		#endregion

		protected virtual void OnConnectionNameChanged()
		{
		}

		protected virtual bool CheckConnection()
		{
			// With no connection the user is warned. An open connection is pinged and a closed one
			// opened, and only DbException is caught and reported.
			if (ConnectionSupport == null)
			{
				ServiceManager.Messages.ShowWarning(Window, ProviderSR.ErrorWizardNoConnection, DbStringsRes.ManageConnectionsItem);
				return false;
			}
			try
			{
				if (ConnectionSupport.IsOpen)
					ConnectionSupport.Ping();
				else
					ConnectionSupport.Open();
			}
			catch (DbException dbEx)
			{
				ServiceManager.HandleException(this, dbEx);
				return false;
			}
			return true;
		}
	}
}
