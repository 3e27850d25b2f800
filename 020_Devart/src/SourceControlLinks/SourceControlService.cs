/*
 * Keeps the list of database-to-source-control links, stores it in an XML file under the shell's
 * config folder, and keeps each link in step with the data connections it is bound to. The
 * constructor loads the list and then subscribes to connection events. Removing and modifying a
 * connection each take two steps. The "-ing" handler asks the user what to do and parks the chosen
 * links in a shared field. The "-ed" handler then acts on that field and clears it. Every change
 * to the list is saved to disk, and removals are reported through LinksChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using Devart;
using Devart.SytaTor;
using Devart.SytaTor.SourceControl;
using Devart.Shell;
using Devart.Shell.Common;

using Wintellect.PowerCollections;

namespace SourceControlLinks {
	internal class SourceControlService : ISourceControlService {
		/// <summary>
		/// Root folder for all source control files; it holds the link list and one options file
		/// per link id.
		/// </summary>
		private static string srcCtrlRootFolder = Path.Combine(ServiceManager.Shell.ConfigFolder, "SourceControl");
		private static string linkListFilePath = Path.Combine(srcCtrlRootFolder, "sclinks.xml");
		/// <summary>
		/// Starts empty, so a missing or unreadable link file leaves the service with no links
		/// rather than a null list.
		/// </summary>
		private List<IDatabaseToVersionControlLink> links = new List<IDatabaseToVersionControlLink>();

		public SourceControlService() {
			DeserializeLinks();

			// Hooks connection events once the data connection service exists, so the service does
			// not depend on which service is created first.
			ServiceManager.DoWhenServiceCreated<IDataConnectionService>(service => {
				service.ConnectionRenamed += OnConnectionRenamed;
				service.ConnectionModifying += OnConnectionModifying;
				service.ConnectionModified += OnConnectionModified;
				service.ConnectionRemoving += OnConnectionRemoving;
				service.ConnectionRemoved += OnConnectionRemoved;
				service.ConnectionAdded += OnConnectionAdded;
			}, null);
		}

		#region event handlers
		private void OnConnectionRenamed(object sender, ConnectionRenamedEventArgs e) {
			// Without an old name there is nothing to match links against.
			if (string.IsNullOrEmpty(e.OldName))
				return;

			// Links are matched on provider plus the old connection name, ignoring case in the
			// current culture.
			var potentialLinks = Links.Where(l => l.Provider == e.Connection.Provider && string.Compare(l.ConnectionName, e.OldName, StringComparison.CurrentCultureIgnoreCase) == 0);
			if (potentialLinks != null && ((IEnumerable<IDatabaseToVersionControlLink>)potentialLinks).Any()) {
				IDocumentService docService = ServiceManager.Documents;

				foreach (IDataConnectionLink link in potentialLinks) {
					// The moniker is built before SetConnection, while it still reflects the old
					// name, so the open document for the link can be found.
					string dmoniker = SourceControlModule.GenerateSourceControlDocumentMoniker(link);
					SourceControlDocument doc = (SourceControlDocument)docService.FindDocument(dmoniker);

					link.SetConnection(e.Connection.ConnectionSupport.ConnectionString, e.Connection.Name, e.Connection.Provider);
					// The document moniker is derived from the link, so a renamed link needs its
					// open document re-monikered with the new value.
					if (doc != null)
						doc.SetMoniker(SourceControlModule.GenerateSourceControlDocumentMoniker(link));
				}

				SerializeLinks();
			}
		}

		/// <summary>
		/// Links to rebind when the pending modification completes; set here and used by
		/// OnConnectionModified.
		/// </summary>
		List<IDataConnectionLink> linksToBeDependent;
		private void OnConnectionModifying(object sender, ConnectionCancelEventArgs e) {
			linksAffectedByConnDeletion = null;
			linksToBeDependent = GetDependentLinks(e.Connection.ConnectionSupport);
			if (linksToBeDependent != null) {
				// Buttons map to results 0 = modify links, 1 = delete links, 2 = cancel the
				// modification.
				int result = ServiceManager.Messages.ShowCustomMessage(ServiceManager.Windows.DialogOwner, SourceControlSR.UntireLinksQuestion, ServiceManager.Messages.DefaultCaption,
					new string[] { SourceControlSR.ModifyButtonText, GlossaryRes.DeleteButton, GlossaryRes.CancelButtonText },
					0, 2, MessageBoxIcon.Warning);

				// Choosing delete moves the links to the deletion list, so OnConnectionModified
				// removes them instead of rebinding them.
				if (result == 1)
					linksAffectedByConnDeletion = linksToBeDependent;
				else if (result == 2)
					e.Cancel = true;

				// Only result 0 keeps the rebind list; delete and cancel both clear it.
				if (result != 0)
					linksToBeDependent = null;
			}
		}
		/// <summary>
		/// Compares connection support by reference and returns null, not an empty list, when no
		/// link uses it.
		/// </summary>
		private List<IDataConnectionLink> GetDependentLinks(IDataConnectionSupport connectionSupport) {
			List<IDataConnectionLink> dependentLinks = null;

			foreach (IDataConnectionLink link in Links) {
				if (link.ConnectionSupport == connectionSupport) {
					if (dependentLinks == null)
						dependentLinks = new List<IDataConnectionLink>();
					dependentLinks.Add(link);
				}
			}

			return dependentLinks;
		}
		private void OnConnectionModified(object sender, IDataConnection connection) {
			// The rebind list and the deletion list are never both set after
			// OnConnectionModifying, so at most one branch runs.
			if (linksToBeDependent != null) {
				// Documents are gathered before the links change, because matching them relies on
				// the link objects the documents hold.
				List<IDocument> documentsInvolved = GetDocumentsInvolved(linksToBeDependent.ToList<IDatabaseToVersionControlLink>());
				foreach (IDataConnectionLink link in linksToBeDependent) {
					link.SetConnection(connection.ConnectionSupport.ConnectionString, connection.Name, connection.Provider);
				}
				// Open documents for rebound links are closed without saving, so they do not keep
				// showing the old connection.
				if (documentsInvolved.Count > 0)
					ServiceManager.Documents.CloseDocuments(documentsInvolved, SaveOptions.SaveNothing | SaveOptions.Silent);

				linksToBeDependent = null;
				SerializeLinks();
			} else if (linksAffectedByConnDeletion != null) {
				RemoveLinksInternal(linksAffectedByConnDeletion.ToList<IDatabaseToVersionControlLink>());
				linksAffectedByConnDeletion = null;

				SerializeLinks();
			}
			// A modified connection may now also match free links, so it goes through the same
			// binding pass as a newly added one.
			OnConnectionAdded(sender, connection);
		}
		private List<IDataConnectionLink> linksAffectedByConnDeletion;
		private void OnConnectionRemoving(object sender, ConnectionsCancelEventArgs e) {
			linksAffectedByConnDeletion = null;
			// Dependent links of every connection being removed are merged into one list for a
			// single prompt.
			foreach (IDataConnection conn in e.Connections) {
				List<IDataConnectionLink> dependentLinks = GetDependentLinks(conn.ConnectionSupport);
				if (dependentLinks != null) {
					if (linksAffectedByConnDeletion == null)
						linksAffectedByConnDeletion = dependentLinks;
					else
						linksAffectedByConnDeletion.AddRange(dependentLinks);
				}
			}

			if (linksAffectedByConnDeletion != null) {
				// Buttons map to results 0 = delete links, 1 = leave links, 2 = cancel removal.
				int result = ServiceManager.Messages.ShowCustomMessage(ServiceManager.Windows.DialogOwner, SourceControlSR.DeleteLinksWithConnectionQuestion, ServiceManager.Messages.DefaultCaption,
					new string[] { GlossaryRes.DeleteButton, SourceControlSR.LeaveButtonText, GlossaryRes.CancelButtonText },
					0, 2, MessageBoxIcon.Warning);

				// Leave or cancel clears the list, so OnConnectionRemoved does nothing; only
				// delete keeps it.
				if (result != 0) {
					linksAffectedByConnDeletion = null;
					if (result == 2)
						e.Cancel = true;
				}
			}
		}
		private void OnConnectionRemoved(object sender, IDataConnection connection) {
			// RemoveLinksInternal saves the list itself, so this handler does not call
			// SerializeLinks.
			if (linksAffectedByConnDeletion != null) {
				RemoveLinksInternal(linksAffectedByConnDeletion.ToList<IDatabaseToVersionControlLink>());
				linksAffectedByConnDeletion = null;
			}
		}
		/// <summary>
		/// Binds links that have no live connection to the given connection when the provider
		/// matches and the login is equivalent.
		/// </summary>
		private void OnConnectionAdded(object sender, IDataConnection connection) {
			List<IDataConnectionLink> freeLinks = null;

			foreach (IDataConnectionLink link in this.Links) {
				IDataConnectionSupport connSupport = link.ConnectionSupport;
				if (connSupport != null && connSupport.DataConnection != null) // already associated somewhere
					continue;

				// LoginEquivalentTo compares the link's stored connection string with this
				// connection.
				if (connection.Provider != link.Provider || !connection.ConnectionSupport.LoginEquivalentTo(link.ConnectionString))
					continue;

				if (freeLinks == null)
					freeLinks = new List<IDataConnectionLink>();
				else {
					// Only one free link per database name is taken, ignoring case; for "Sales"
					// and "sales" only the first found is bound.
					if (freeLinks.Any(existingLink => string.Compare(existingLink.Database, link.Database, StringComparison.InvariantCultureIgnoreCase) == 0))
						continue;
				}

				freeLinks.Add(link);
			}

			// remove free links for which there're already assigned connections with the same database
			if (freeLinks != null) {
				List<IDataConnectionLink> assignedLinks = null;
				foreach (IDataConnectionLink link in this.Links) {
					IDataConnectionSupport connSupport = link.ConnectionSupport;
					if ( connSupport == null || connSupport.DataConnection == null ) // not assigned?
						continue;
					if (assignedLinks == null)
						assignedLinks = new List<IDataConnectionLink>();
					assignedLinks.Add(link);
				}
				if ( assignedLinks != null ) {
					// Iterates backwards so RemoveAt does not shift entries not yet checked.
					for (int i = freeLinks.Count - 1; i >= 0; i--) {
						// A free link is dropped when an already bound link uses the same
						// database, so one database does not end up with two bound links.
						if (assignedLinks.Any(existingLink => string.Compare(existingLink.Database, freeLinks[i].Database, StringComparison.InvariantCultureIgnoreCase) == 0))
							freeLinks.RemoveAt(i);
					}
				}
			}

			// apply restored links
			if (freeLinks != null && freeLinks.Count > 0) {
				foreach (IDataConnectionLink link in freeLinks) {
					link.SetConnection(connection.ConnectionSupport.ConnectionString, connection.Name, connection.Provider);
				}
				SerializeLinks();
			}
		}
		#endregion

		#region ISourceControlService Members

		/// <summary>
		/// Exposes the live list; the service itself is the only writer, and each change goes
		/// through AddLink, RemoveLink or the connection handlers.
		/// </summary>
		public IEnumerable<IDatabaseToVersionControlLink> Links {
			get {
				return links;
			}
		}

		public void AddLink(IDatabaseToVersionControlLink link) {
			links.Add(link);
			SerializeLinks();
			// Add notifications carry no index, unlike removals.
			OnLinksChanged(link, NotifyCollectionChangedAction.Add);
		}

		public void RemoveLink(IDatabaseToVersionControlLink link) {
			RemoveLinksInternal(new IDatabaseToVersionControlLink[] { link });
		}

		/// <summary>
		/// Resolves the link for an object by walking to its top owner, which carries the
		/// connection support.
		/// </summary>
		public IDatabaseToVersionControlLink FindLinkForDbObject(IDbObject dbObj) {
			// find top owner object
			IDbObject topOwnerObject = dbObj;
			while (topOwnerObject.OwnerObject != null)
				topOwnerObject = topOwnerObject.OwnerObject;
			IDataConnectionSupport connectionSupport = topOwnerObject.ConnectionSupport;
			// The top owner must have a live connection, or the guards throw.
			Guard.ArgumentNotNull(connectionSupport, "connectionSupport");
			Guard.ArgumentNotNull(connectionSupport.DataConnection, String.Format("{0}.{1}", "connectionSupport", "DataConnection"));

			foreach (IDatabaseToVersionControlLink link in this.Links) {
				// Throws if any stored link is null before the search reads link properties.
				if (link == null) throw new InvalidOperationException("Null link in links");
			}

			return Links.FirstOrDefault(link => {
				// check if connections envolved are similar (excluding database)
				if (IsSameServer(link.ConnectionString, connectionSupport)) {
					// A top owner of type "Database" gives its own name; any other top owner gives
					// its Owner as the database name.
					return string.Equals(link.Database,
						((topOwnerObject.ObjectType == "Database") ? topOwnerObject.Name : topOwnerObject.Owner),
						StringComparison.InvariantCultureIgnoreCase);
				}
				return false;
			});
		}
		/// <summary>
		/// Decides whether a link targets the same server as a connection, ignoring database and
		/// login keys.
		/// </summary>
		protected virtual bool IsSameServer(string link, IDataConnectionSupport connectionSupport ) {
			DbConnectionStringBuilder linkConnStrObj = new DbConnectionStringBuilder();
			linkConnStrObj.ConnectionString = link;

			DbConnectionStringBuilder connSupportObj = new DbConnectionStringBuilder();
			connSupportObj.ConnectionString = connectionSupport.ConnectionString;

			// Copying these keys from the connection string into the link string makes them equal,
			// so only the remaining keys decide. For link "Server=A;Database=X" and connection
			// "Server=A;Database=Y", the link becomes "Server=A;Database=Y". A key is copied only
			// when the connection string has it.
			foreach (var prop in new string[] { "Initial Catalog", "Database", "User", "User id", "Login" }) {
				if (connSupportObj.ContainsKey(prop))
					linkConnStrObj[prop] = connSupportObj[prop];
			}

			return connectionSupport.LoginEquivalentTo(linkConnStrObj.ConnectionString);
		}

		private void RemoveLinksInternal(IList<IDatabaseToVersionControlLink> linksToRemove) {
			OrderedDictionary<int, IDatabaseToVersionControlLink> indexedLinks
				= new OrderedDictionary<int, IDatabaseToVersionControlLink>(delegate(int a, int b) { return (b - a); });
			foreach (IDatabaseToVersionControlLink link in linksToRemove) {
				int index = links.IndexOf(link);
				// Links not in the list are skipped silently.
				if (index >= 0)
					indexedLinks.Add(index, link);
			}
			if ( indexedLinks.Count == 0 ) // nothing to remove
				return;

			foreach (KeyValuePair<int, IDatabaseToVersionControlLink> pair in indexedLinks) {
				links.RemoveAt(pair.Key);
			}
			SerializeLinks();

			// Removal events are raised after saving and carry each link's index from before any
			// removal.
			foreach (KeyValuePair<int, IDatabaseToVersionControlLink> pair in indexedLinks) {
				OnLinksChanged(pair.Value, NotifyCollectionChangedAction.Remove, pair.Key);
			}

			// Open documents for the removed links are closed without saving.
			ServiceManager.Documents.CloseDocuments(GetDocumentsInvolved(indexedLinks.Values), SaveOptions.SaveNothing);
		}
		public ISourceControlOptions CreateLinkOptions(IDatabaseToVersionControlLink link) {
			string fileName = GetLinkFilePath(link.Id);
			// Options come from the container of the link's provider; values stored in the link's
			// options file overwrite the defaults set next.
			ISourceControlOptions linkOptions = ServiceManager.GetContainer(link.Provider).Resolve<ISourceControlOptions>();
			linkOptions.SourceFolderPath = link.SourceFolderPath;
			linkOptions.SchemaComparisonOptions.SetValue("BackupDatabase", false);
			linkOptions.IncludeDependencies = (bool)ServiceManager.Options.GetValue("SourceControl", "IncludeDependencies");
			if (File.Exists(fileName))
				LoadOptionsFromXml(fileName, linkOptions);
			else {
				// keep temporary folder to reuse in later within that session for the same link
				string root = Path.Combine(LinkFolderRoot, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()));

				linkOptions.SetValue("LinkFolderPath", root);
				linkOptions.DatabaseFolderPath = Path.Combine(root, "DF");

				SaveLinkOptions(link.Id, linkOptions);
			}
			((SourceControlOptionsBase)linkOptions).SetShowLinkFolder(link.WorkflowType == DatabaseDevelopmentModelType.Model);
			return linkOptions;
		}
		public void SaveLinkOptions(Guid linkID, ISourceControlOptions options) {
			string fileName = GetLinkFilePath(linkID);

			try {
				XmlWriterSettings settings = new XmlWriterSettings();
				// The options are wrapped in an "Options" element, which LoadOptionsFromXml
				// expects to find.
				settings.ConformanceLevel = ConformanceLevel.Auto;
				using (XmlWriter writer = XmlWriter.Create(fileName, settings)) {
					writer.WriteStartElement("Options");
					options.Save(writer);
					writer.WriteEndElement();
				}
			}
			catch ( Exception ex ) {
				// Write failures are only traced, so the caller is not told that the options were
				// not saved.
				Tracer.WriteException(ex);
			}
		}
		#endregion

		#region ISupportsLinksChanged Members

		public event NotifyCollectionChangedEventHandler LinksChanged;

		#endregion

		#region  protected methods
		/// <summary>
		/// Open source control documents are matched by their tool window's link, and history
		/// documents by their own Link.
		/// </summary>
		List<IDocument> GetDocumentsInvolved(ICollection<IDatabaseToVersionControlLink> links) {
			List<IDocument> documentsInvolved = new List<IDocument>();
			foreach (object doc in ServiceManager.Documents) {
				SourceControlDocument scDoc = doc as SourceControlDocument;
				if (scDoc != null) {
					if (links.Contains(scDoc.ToolWindow.Link))
						documentsInvolved.Add(scDoc);
				}
				else {
					HistoryDocument historyDocument = doc as HistoryDocument;
					if (historyDocument != null && links.Contains(historyDocument.Link))
						documentsInvolved.Add(historyDocument);
				}
			}
			return documentsInvolved;
		}

		#endregion

		#region private methods
		internal static string GetSourceControlFolder() {
			return srcCtrlRootFolder;
		}

		/// <summary>
		/// Gets the absolut path to specified link options file.
		/// </summary>
		/// <param name="linkId">The link identifier.</param>
		/// <returns></returns>
		private static string GetLinkFilePath(Guid linkId) {
			// The options file is named after the link id, e.g. "<guid>.xml" in the source control
			// folder.
			return Path.Combine(GetSourceControlFolder(), linkId.ToString() + ".xml");
		}

		private void SerializeLinks() {
			// The folder may not exist before the first save.
			if (!Directory.Exists(GetSourceControlFolder()))
				Directory.CreateDirectory(GetSourceControlFolder());
			LinkListSerializationModel.Serialize(links, linkListFilePath);
		}

		private void DeserializeLinks() {
			try {
				// The whole list is replaced only after a successful read; on failure the error is
				// traced and the list stays as it was.
				if (File.Exists(linkListFilePath))
					links = LinkListSerializationModel.DeserializeDatabaseLinks(linkListFilePath);
			}
			catch (Exception ex) {
				Tracer.WriteException(ex);
			}
		}

		private void OnLinksChanged(IDatabaseToVersionControlLink item, NotifyCollectionChangedAction action, int? index = null) {
			// No event arguments are built when nobody listens.
			if (LinksChanged == null) return;
			var args = index.HasValue
				? new NotifyCollectionChangedEventArgs(action, item, index.Value)
				: new NotifyCollectionChangedEventArgs(action, item);
			LinksChanged(this, args);
		}

		private void LoadOptionsFromXml(string filePath, ISourceControlOptions options) {
			try {
				using (XmlReader reader = XmlReader.Create(filePath)) {
					// Two reads are expected to land on the Options element written by
					// SaveLinkOptions.
					reader.Read();
					// move to Options node
					reader.Read();
					// check node type and skip empty elements
					if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
						options.Load(reader);
				}
			}
			catch (Exception ex) {
				Tracer.WriteException(ex);
			}
		}
		#endregion

		private static string LinkFolderRoot {
			get {
				// Read from shell options on each access, so a changed setting applies to links
				// created later.
				return (string)ServiceManager.Options.GetValue("SourceControl", "LinkFolderRoot");
			}
		}
	}
}
