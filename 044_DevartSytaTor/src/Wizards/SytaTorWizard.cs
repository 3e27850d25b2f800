/*
 * Base for the product's database wizards, plus a small entry that shows a template file by its
 * file name. The wizard binds itself to one provider and connection support, and it takes its
 * container from the provider unless a container was fixed at construction. The initial selection
 * from the database tree is turned into detached clones. Through the shell's connection service
 * the wizard vetoes removal of its connection and blocks modification during progress, unless
 * tracking is suppressed. With transaction checking on, it makes the user settle an open
 * transaction before running, then commits on success and rolls back on failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using Devart.Common;
using Devart.SytaTor.Resources;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Wizards;

namespace Devart.SytaTor.Wizards
{
	public class TemplateEntry
	{
		private string templateFilePath;
		private string templateFileName;

		public TemplateEntry(string templateFilePath)
		{
			this.templateFilePath = templateFilePath;
			// A path that GetFileName rejects is logged and shown whole, so construction does not
			// fail.
			try
			{
				templateFileName = System.IO.Path.GetFileName(templateFilePath);
			}
			catch (ArgumentException e)
			{
				Tracer.WriteException(e);
				templateFileName = templateFilePath;
			}
		}

		public string TemplateFilePath
		{
			get { return templateFilePath; }
		}

		public override string ToString()
		{
			return templateFileName;
		}
	}

	public abstract class SytaTorWizard : Wizard
	{
		private bool canCheckTransaction;
		private IDataConnectionSupport connectionSupport;
		/// <summary>
		/// Suppression depth. Connection removal and modification events are acted on only while
		/// this is zero.
		/// </summary>
		private int trackConnection;
		private Guid provider;
		private object initialObject;
		private List<IDbObject> selectedObjects;
		private IDisposable connectionServiceHandle;
		/// <summary>
		/// True when a container was passed to the constructor; changing Provider then no longer
		/// replaces Container.
		/// </summary>
		private bool containerFixed;

		/// <summary>
		/// Constructor for creation different wizards with different shell context &amp; container but the same package.
		/// </summary>
		protected SytaTorWizard(IIocContainer container) : this()
		{
			Container = container;
			containerFixed = container != null;
		}

		protected SytaTorWizard() 
		{
			selectedObjects = new List<IDbObject>();
			// Handlers are attached once the connection service exists and detached by the
			// returned handle, which Dispose releases.
			connectionServiceHandle = ServiceManager.DoWhenServiceCreated<IDataConnectionService>(
				service =>
				{
					service.ConnectionRemoving += OnConnectionRemoving;
					service.ConnectionModifying += OnConnectionModifying;
				},
				service =>
				{
					service.ConnectionRemoving -= OnConnectionRemoving;
					service.ConnectionModifying -= OnConnectionModifying;
				});
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				connectionServiceHandle.TryDispose();
			base.Dispose(disposing);
		}

		public IIocContainer Container { get; private set; }

		/// <summary>
		/// Provide handling data connections.
		/// </summary>
		public virtual IDataConnectionSupport ConnectionSupport
		{
			get { return connectionSupport; }
			set {
				// A support with a non-empty provider that differs from the wizard's non-empty
				// provider throws; null, or an empty provider on either side, is accepted.
				if (provider != Guid.Empty && value != null && value.Provider != Guid.Empty && provider != value.Provider)
					throw new ArgumentException();
				connectionSupport = value; 
			}
		}

		/// <summary>
		/// Indicates, that preview button displayed in step preview window with wizard
		/// </summary>
		public virtual bool AllowPreview
		{
			get { return false; }
		}

		/// <summary>
		/// The current database provider.
		/// </summary>
		public Guid Provider
		{
			get { return provider; }
			protected set
			{
				if (provider != value)
				{
					provider = value;
					// Runs only on an actual change: Guid.Empty clears Container, and any other
					// provider loads that provider's container.
					if (!containerFixed)
						Container = value == Guid.Empty ? null : ServiceManager.GetContainer(value);
				}
			}
		}

		/// <summary>
		/// Indicates whether the active transaction will be automatically committed when wizard completes.
		/// </summary>
		protected bool CanCheckTransaction
		{
			get { return canCheckTransaction; }
			set { canCheckTransaction = value; }
		}

		/// <summary>
		/// When <see cref="Provider"/> is <see cref="Guid.Empty"/> only.
		/// 
		/// A wizard will scan all the container and displays the union of supported
		/// nodes types in "Export All..." pages.
		/// </summary>
		protected virtual bool AllowNavigation => false;

		protected virtual bool AllowShowAll
		{
			get { return false; }
		}

		[Obsolete("When making new or remaking old wizards using this collection, remember, " +
		          "that object selecting model is changing - consider MySqlSchemaExportWizard(Backup)")]
		protected List<IDbObject> SelectedObjects
		{
			get { return selectedObjects; }
		}

		/// <summary>
		/// One object from database tree is selected
		/// </summary>
		protected bool SingleObjectSelected
		{
			get 
			{
				// False when nothing was passed in or an explicit selection list is present, and a
				// database does not count as a single object.
				if (InitialObject == null || SelectedObjects.Count > 0)
					return false;
				var dbObject = InitialDbObject;
				return dbObject != null && !(dbObject is IDatabase);
			}
		}

		protected virtual object InitialObject
		{
			get { return initialObject; }
			set
			{
				// Once set, the initial object can only be cleared to null before a new value is
				// assigned.
				if (initialObject != null && value != null)
					throw new ArgumentException("Initial object can be replaced with null only!");
				// For non-modal wizards only, the value is reduced to database objects (nodes are
				// unwrapped, schemas and databases dropped) and cloned, so later edits in the tree
				// do not reach the wizard. For example, a list holding a table node and a schema
				// becomes a one-item list with a clone of the table.
				if (value != null && !IsModal)
				{
					IDbObject dbObject = null;
					var list = value as IList;
					if (list != null)
					{
						var filteredList = new List<IDbObject>();
						foreach (var obj in list)
						{
							dbObject = GetDbObject(obj);
							if (dbObject != null)
								filteredList.Add(dbObject);
						}
						// If no entry survives filtering, the list is stored exactly as it was
						// passed in.
						if (filteredList.Count > 0)
							value = CloneDbObjects(filteredList);
					}
					else
					{
						dbObject = GetDbObject(value);
						if (dbObject != null)
						{
							var clones = CloneDbObjects(new[] { dbObject });
							// A dependency produces no clone, so in that case the original object
							// is kept.
							if (clones.Count == 1)
								value = clones[0];
						}
					}
				}
				initialObject = value;
			}
		}

		protected IDbObject InitialDbObject
		{
			get
			{ 
				var initialDbObject = InitialObject as IDbObject;
				if (initialDbObject != null)
					return initialDbObject;
				var initialDbObjectNode = InitialObject as IDbObjectNode;
				// Falls back to a tree node's object, so InitialObject may hold either an object
				// or its node.
				return initialDbObjectNode == null ? null : initialDbObjectNode.NodeObject as IDbObject;
			}
		}

		public override bool IsPropertySupported(string propertyName)
		{
			if (base.IsPropertySupported(propertyName))
				return true;

			return propertyName == "ConnectionSupport" ||
				   propertyName == "AllowShowAll" ||
				   propertyName == "InitialObject" ||
				   propertyName == "SelectedObjects";
		}

		public override void SetProperty(string propertyName, object value)
		{
			Tracer.WriteInfoLine("SytaTorWizard: Set property '{0}' = {1}.", propertyName, value);
			// SchemaType is accepted and ignored, and it is not passed on to the base.
			if (propertyName == "SchemaType")
				return;
			if (propertyName == "ConnectionSupport")
				ConnectionSupport = (IDataConnectionSupport)value;
			else if (propertyName == "InitialObject")
				InitialObject = value;
			else if (propertyName == "SelectedObjects")
			{
				selectedObjects.Clear();
				// Replaces the contents but keeps the list instance, so a list obtained earlier
				// from GetProperty stays current; the value must be an ICollection<IDbObject>.
				selectedObjects.AddRange((ICollection<IDbObject>)value);
			}
			else
				base.SetProperty(propertyName, value);
		}

		public override object GetProperty(string propertyName)
		{
			if (propertyName == "AllowShowAll")
				return AllowShowAll;
			if (propertyName == "Modified")
				return Modified;
			if (propertyName == "ConnectionSupport")
				return ConnectionSupport;
			if (propertyName == "InitialObject")
				return InitialObject;
			if (propertyName == "SelectedObjects")
				return selectedObjects;
			return base.GetProperty(propertyName);
		}

		/// <summary>
		/// Invokes Preview button on step preview window under wizard
		/// </summary>
		public void Preview()
		{ 
			DocumentUtils.OpenNewSqlDocument(GetScriptChanges(),ConnectionSupport);
		}

		public void SuppressConnectionTracking()
		{
			// Calls nest, so two suppressions need two resumes before connection events are
			// handled again.
			trackConnection++;
		}

		public void ResumeConnectionTracking()
		{
			trackConnection--;
			// A resume without a matching suppression throws InvalidOperationException.
			if (trackConnection < 0)
				throw new InvalidOperationException();
		}

		protected IList<IDbObject> CloneDbObjects(IList<IDbObject> criteria)
		{
			List<IDbObject> list = new List<IDbObject>(criteria.Count);
			for (int i = 0; i < criteria.Count; i++)
			{
				// Dependencies are not cloned here.
				if (criteria[i] is IDbDependency)
					continue;
				// Each entry that is not a dependency is cloned, so the result can be shorter than
				// the input.
				list.Add(criteria[i].CloneTo(null));
			}

			return list;
		}

		protected virtual string GetScriptChanges()
		{
			return String.Empty;
		}

		protected override WizardForm CreateWizardForm()
		{
			return new SytaTorWizardForm();
		}

		protected bool CheckLogOptions(IOptionGroup options, string pageCaption)
		{
			// Checked only when logging is on. A blank file name fails, and so does a relative
			// path or a missing directory, unless that directory equals DefaultDirectory, in which
			// case it is created. A bare file name with no directory part passes.
			if ((Boolean)options.GetValue("WriteLog"))
			{
				string logFileName = (string)options.GetValue("LogFileName");
				if (string.IsNullOrWhiteSpace(logFileName))
				{
					ServiceManager.Messages.ShowWarning(Window,
						string.Format(CultureInfo.CurrentCulture,
						              UtilsSR.LogDirectoryIsEmpty,
						              pageCaption));
					return false;
				}
				string logFileDirName = System.IO.Path.GetDirectoryName(logFileName);
				if (!string.IsNullOrEmpty(logFileDirName))
				{
					if (!System.IO.Path.IsPathRooted(logFileName) ||
						!System.IO.Directory.Exists(logFileDirName))
					{
						if (IsPropertySupported("DefaultDirectory"))
						{
							string defaultDirectory = (string)GetProperty("DefaultDirectory");
							// Only an exact string match with DefaultDirectory is created
							// automatically; any other missing directory is reported to the user.
							if (logFileDirName == defaultDirectory)
							{
								System.IO.Directory.CreateDirectory(logFileDirName);
								return true;
							}
						}
						ServiceManager.Messages.ShowWarning(Window,
							string.Format(CultureInfo.CurrentCulture,
							              UtilsSR.LogDirectoryNotExists,
							              pageCaption));
						return false;
					}
				}
			}
			return true;
		}

		protected override bool PreExecute()
		{
			// With checking on, an open transaction must be committed or rolled back before
			// execution starts, and cancelling the question stops execution.
			return !canCheckTransaction || CheckTransaction(ConnectionSupport);
		}

		protected override void OnExecutionSucceeded()
		{
			// A transaction still open on the connection is committed on success, and rolled back
			// on failure or abort.
			if (canCheckTransaction && ConnectionSupport.InTransaction)
				ConnectionSupport.Commit();
		}

		protected override void OnExecutionFailed(bool aborted)
		{
			if (canCheckTransaction && ConnectionSupport.InTransaction)
				ConnectionSupport.Rollback();
		}

		protected override bool IsPageValid(string pageId)
		{
			if (!base.IsPageValid(pageId))
				return false;

			return !canCheckTransaction || CheckTransaction(ConnectionSupport);
		}

		public static bool CheckTransaction(IDataConnectionSupport connectionSupport)
		{
			if (connectionSupport != null && connectionSupport.InTransaction)
			{
				// Commit (0) and Rollback (1) refresh the command bars and let the caller
				// continue; any other result, such as Cancel, returns false.
				switch (ServiceManager.Messages.ShowCustomMessage(
					null,
					string.Format(CultureInfo.CurrentCulture, DbStringsRes.DataConnectionSupport_CommitOnClose, 
								  connectionSupport.DataConnection.Name),
					Application.SafeTopLevelCaptionFormat,
					new [] { GlossaryRes.Commit, GlossaryRes.Rollback, GlossaryRes.CancelButton },
					0,
					2,
					MessageBoxIcon.Question))
				{
					case 0:
						connectionSupport.Commit();
						ServiceManager.CommandBars.UpdateControls();
						break;
					case 1:
						connectionSupport.Rollback();
						ServiceManager.CommandBars.UpdateControls();
						break;
					default:
						return false;
				}
			}
			return true;
		}

		protected void ValidateLicense(Guid databaseProviderId)
		{
			// A missing service, provider or product info ends the check quietly; only a product
			// info that also implements ILicenseInfo is validated.
			IDatabaseProviderService providerService = ServiceManager.GetService<IDatabaseProviderService>();
			if (providerService == null)
				return;

			IDatabaseProvider provider = providerService[databaseProviderId];
			if (provider == null)
				return;

			IProductInfo productInfo = provider.CreateObject("ProductInfo") as IProductInfo;
			if (productInfo == null)
				return;

			ILicenseInfo licenceInfo = productInfo as ILicenseInfo;
			if (licenceInfo != null)
				licenceInfo.ValidateLicense(true);
		}

		protected virtual void OnConnectionRemoving(object sender, ConnectionsCancelEventArgs e)
		{
			// When the wizard's own connection is being removed, the wizard tries to close, and
			// the removal is cancelled if Close returns false. Nothing happens while tracking is
			// suppressed or after another handler has cancelled.
			if (trackConnection == 0 && !e.Cancel && ConnectionSupport != null && e.Connections.Contains(ConnectionSupport.DataConnection))
				e.Cancel = !Close();
		}

		protected virtual void OnConnectionModifying(object sender, ConnectionCancelEventArgs e)
		{
			// Modification is blocked only after execution has started and while the progress page
			// is current.
			if (trackConnection == 0 && !e.Cancel && ExecutionStarted && CurrentPageId == "PageProgress"
			     && ConnectionSupport != null && ConnectionSupport.DataConnection == e.Connection)
			{
				ServiceManager.Messages.ShowWarning(Window, DbErrorsRes.CannotModifyConnectionUsedByWizard);
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Static method for convenient getting db-objects from non-necessary type objects.
		/// </summary>
		private static IDbObject GetDbObject(object obj)
		{
			var dbObject = obj as IDbObject;
			if (dbObject == null)
			{
				var node = obj as IDbObjectNode;
				if (node != null)
					return GetDbObject(node.NodeObject);
			}
			else if (dbObject.ObjectType == "Schema" || dbObject.ObjectType == "Database")
				return null;
			return dbObject;
		}
	}
}
