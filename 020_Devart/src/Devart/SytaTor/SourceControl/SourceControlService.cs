#define SOURCE_CONTROL_DOCUMENT // 020 builds whole: the source control document is in
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Wintellect.PowerCollections;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.SourceControl
{
    internal class SourceControlService : ISourceControlService
    {
        List<IDatabaseToVersionControlLink> links = new List<IDatabaseToVersionControlLink>();
        List<DatabaseToVersionControlLink> linksToDelete;

        private NotifyCollectionChangedEventHandler linksChanged;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SourceControlService()
        {
            // Links are loaded before any connection events are wired, so the handlers always see
            // the saved list.
            Load();

            // Handlers are attached only once the connection service exists, so this service can
            // be built before it.
            ServiceManager.DoWhenServiceCreated<IDataConnectionService>(
                dataConnectionSvc =>
                {
                    dataConnectionSvc.ConnectionRenamed    += (s, e) => OnConnectionRenamed(e);
                    dataConnectionSvc.ConnectionRemoving   += OnConnectionRemoving;
                    dataConnectionSvc.ConnectionRemoved    += OnConnectionRemoved;
                    dataConnectionSvc.ConnectionAdded      += OnConnectionAdded;
                }
            );
        }

        public IEnumerable<IDatabaseToVersionControlLink> Links
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return links; }
        }

        static string configDirectory = Path.Combine(ServiceManager.Shell.ConfigFolder, "SourceControl");
        internal static string ConfigDirectory
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return configDirectory; }
        }

        static string linksFilePath = Path.Combine(configDirectory, "sclinks.xml");

        static string LinkFolderRoot
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (string)ServiceManager.Options.GetValue("SourceControl", "LinkFolderRoot"); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddLink(IDatabaseToVersionControlLink link)
        {
            links.Add(link);
            Save();
            OnLinksChanged(link, NotifyCollectionChangedAction.Add);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveLink(IDatabaseToVersionControlLink link)
        {
            RemoveLinks(new[] { link });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDatabaseToVersionControlLink FindLinkForDbObject(IDbObject dbObject)
        {
            IDbObject topOwnerObject = dbObject;

            // The owner chain is walked up to the top-level object, because only that object
            // carries the connection.
            while (topOwnerObject.OwnerObject != null)
                topOwnerObject = topOwnerObject.OwnerObject;

            var connectionSupport = topOwnerObject.ConnectionSupport;
            Guard.ArgumentNotNull(connectionSupport, "connectionSupport");
            Guard.ArgumentNotNull(connectionSupport.DataConnection, "connectionSupport.DataConnection");

            // Every link is checked before the search so a null entry fails loudly instead of
            // slipping through the lambda.
            foreach (var link in Links)
            {
                if (link == null)
                    throw new InvalidOperationException("Null link in links");
            }

            // The database is taken from the top owner: its Name when it is a Database object,
            // otherwise its Owner. It is compared with the link's database ignoring case.
            return Links.FirstOrDefault(link =>
                SytaTorUtils.IsSameServer(link.ConnectionString, connectionSupport) &&
                string.Equals(link.Database, topOwnerObject.ObjectType == "Database" ? topOwnerObject.Name : topOwnerObject.Owner, StringComparison.InvariantCultureIgnoreCase)
                );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void RemoveLinks(IList<IDatabaseToVersionControlLink> linksToRemove)
        {
            // Keys sort in descending order (i2 - i1), so links are removed from the highest index
            // down and the earlier RemoveAt calls never shift an index still waiting to be
            // removed. A link passed twice has the same index, and Add on a duplicate key throws.
            OrderedDictionary<int, IDatabaseToVersionControlLink> orderedLinksToRemove =
                new OrderedDictionary<int, IDatabaseToVersionControlLink>(
                    delegate (int i1, int i2)
                    {
                        return i2 - i1;
                    });

            foreach (IDatabaseToVersionControlLink linkToRemove in linksToRemove)
            {
                int linkIndex = links.IndexOf(linkToRemove);
                if (linkIndex >= 0)
                    orderedLinksToRemove.Add(linkIndex, linkToRemove);
            }

            if (orderedLinksToRemove.Count == 0)
                return;

            // Links are removed from the list before Save, so the file written never holds the
            // removed links.
            foreach (var item in orderedLinksToRemove)
                links.RemoveAt(item.Key);

            Save();

            // Each notification carries the link's index at the time it was found. Because the
            // events are raised after all removals, listeners must not expect that index to still
            // hold a valid entry.
            foreach (var item in orderedLinksToRemove)
                OnLinksChanged(item.Value, NotifyCollectionChangedAction.Remove, item.Key);

            ServiceManager.Documents.CloseDocuments(GetSourceControlDocuments(orderedLinksToRemove.Values), SaveOptions.None);
        }

        #region SourceControlOptions serialization/deserialization

        static string GetSourceControlOptionsFileName(Guid id)
        {
            return Path.Combine(ConfigDirectory, id.ToString() + ".xml");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ISourceControlOptions GetSourceControlOptions(IDatabaseToVersionControlLink link)
        {
            string configFileName = GetSourceControlOptionsFileName(link.Id);
            ISourceControlOptions options = ServiceManager.GetContainer(link.Provider).Resolve<ISourceControlOptions>();
            options.SourceFolderPath = link.SourceFolderPath;
            // These defaults are set before deserialization, so values saved in the file override
            // them.
            options.SchemaComparisonOptions.SetValue("BackupDatabase", false);
            options.IncludeDependencies = (bool)ServiceManager.Options.GetValue("SourceControl", "IncludeDependencies");

            if (File.Exists(configFileName))
                DeserializeSourceControlOptions(configFileName, options);
            else
            {
                // The first call for a link with no options file creates a randomly named folder
                // under LinkFolderRoot, plus a "DF" subfolder, and saves them. Later calls read
                // this path back from the file.
                string linkFolderRoot = Path.Combine(LinkFolderRoot, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()));

                options.SetValue("LinkFolderPath", linkFolderRoot);
                options.DatabaseFolderPath = Path.Combine(linkFolderRoot, "DF");

                SaveSourceControlOptions(link.Id, options);
            }

            ((SourceControlOptionsBase)options).IsTempFolderUsed = link.WorkflowType == DatabaseDevelopmentModelType.DevOps;
            return options;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void DeserializeSourceControlOptions(string filename, ISourceControlOptions options)
        {
            try
            {
                using (var reader = System.Xml.XmlReader.Create(filename))
                {
                    // The two reads step past the XML declaration to the root "Options" element.
                    // An empty root leaves the defaults as they are.
                    reader.Read();
                    reader.Read();

                    if (reader.NodeType == System.Xml.XmlNodeType.Element && !reader.IsEmptyElement)
                        options.Load(reader);
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveSourceControlOptions(Guid id, ISourceControlOptions options)
        {
            string filename = GetSourceControlOptionsFileName(id);

            try
            {
                var xmlWriterSettings = new System.Xml.XmlWriterSettings();
                xmlWriterSettings.ConformanceLevel = System.Xml.ConformanceLevel.Auto;
                using (var writer = System.Xml.XmlWriter.Create(filename, xmlWriterSettings))
                {
                    // Options are wrapped in one "Options" root, which is the element
                    // DeserializeSourceControlOptions expects to be second.
                    writer.WriteStartElement("Options");
                    options.Save(writer);
                    writer.WriteEndElement();
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
            }
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void EditLinkRepositoryInfo(IDatabaseToVersionControlLink link)
        {
            var originalRepositoryInfo = link.RepositoryInfo;
            var form = ServiceManager.Container.Resolve<IRepositoryEditorForm>();
            // The editor works on a clone, so Cancel leaves the link's original info untouched.
            var tmp = (IRepositoryInfo)((ICloneable)originalRepositoryInfo).Clone();
            form.RepositoryInfo = tmp;
            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ((DatabaseToVersionControlLink)link).RepositoryInfo = tmp;
                Save();
                OnLinksChanged(link, NotifyCollectionChangedAction.Replace);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        List<IDocument> GetSourceControlDocuments(ICollection<IDatabaseToVersionControlLink> links)
        {
            var positions = new List<IDocument>();
            foreach (object o in ServiceManager.Documents)
            {
#if SOURCE_CONTROL_DOCUMENT
                var scDoc = o as SourceControlDocument;
                if (scDoc != null)
                {
                    // Matching uses Contains on the links passed in, so documents of links that
                    // are not being removed stay open.
                    if (links.Contains(scDoc.Model.Link))
                        positions.Add(scDoc);
                }
                else
#endif
                {
                    var historyDoc = o as HistoryDocument;
                    if (historyDoc != null)
                        if (links.Contains(historyDoc.Link))
                            positions.Add(historyDoc);
                }
            }
            return positions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Save()
        {
            // The config directory is created on demand because the links file lives inside it.
            if (!Directory.Exists(ConfigDirectory))
                Directory.CreateDirectory(ConfigDirectory);

            LinkListSerializationModel.Serialize(links, linksFilePath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Load()
        {
            try
            {
                if (File.Exists(linksFilePath))
                {
                    // A failed load is logged and keeps the empty list, so the service starts with
                    // no links.
                    links = LinkListSerializationModel.DeserializeDatabaseLinks(linksFilePath);
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnLinksChanged(IDatabaseToVersionControlLink link, NotifyCollectionChangedAction action, int? position = null)
        {
            if (linksChanged == null)
                return;

            // The index is passed only for removals. Add and Replace events carry no position.
            var args = position != null ? new NotifyCollectionChangedEventArgs(action, link, position.Value)
                : action == NotifyCollectionChangedAction.Replace ? new NotifyCollectionChangedEventArgs(action, (object)link, (object)link)
                : new NotifyCollectionChangedEventArgs(action, link);
            linksChanged(this, args);
        }

        public event NotifyCollectionChangedEventHandler LinksChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                // This is a lock-free add: the swap is retried until no other thread changed the
                // handler between the read and the CompareExchange.
                NotifyCollectionChangedEventHandler prevousEvent = linksChanged;
                NotifyCollectionChangedEventHandler currentEvent;
                do
                {
                    currentEvent = prevousEvent;
                    NotifyCollectionChangedEventHandler newEvent = (NotifyCollectionChangedEventHandler)Delegate.Combine(currentEvent, value);
                    prevousEvent = Interlocked.CompareExchange(ref linksChanged, newEvent, currentEvent);
                } while (!ReferenceEquals(prevousEvent, currentEvent));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                // Removal uses the same compare-and-swap retry as add.
                NotifyCollectionChangedEventHandler prevousEvent = linksChanged;
                NotifyCollectionChangedEventHandler currentEvent;
                do
                {
                    currentEvent = prevousEvent;
                    NotifyCollectionChangedEventHandler newEvent = (NotifyCollectionChangedEventHandler)Delegate.Remove(currentEvent, value);
                    prevousEvent = Interlocked.CompareExchange(ref linksChanged, newEvent, currentEvent);
                } while (!ReferenceEquals(prevousEvent, currentEvent));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnConnectionRenamed(ConnectionRenamedEventArgs e)
        {
            // Without an old name there is nothing to match links against.
            if (string.IsNullOrEmpty(e.OldName))
                return;

            var affectedLinks = Links.Where(candidateLink =>
                candidateLink.Provider == e.Connection.Provider &&
                string.Compare(candidateLink.ConnectionName, e.OldName, StringComparison.CurrentCultureIgnoreCase) == 0);

            if (affectedLinks != null && affectedLinks.Any())
            {
                var documentService = ServiceManager.Documents;
                foreach (DatabaseToVersionControlLink link in affectedLinks)
                {
                    // The document is looked up by its moniker before UpdateConnection, because
                    // the moniker is built from the link and changes once the connection name is
                    // updated.
                    string docMoniker = SourceControlModule.GenerateSourceControlDocumentMoniker(link);
#if SOURCE_CONTROL_DOCUMENT
                    var doc = (SourceControlDocument)documentService.FindDocument(docMoniker);
#endif
                    // Only the name and provider change here. The connection string stays the
                    // same.
                    link.UpdateConnection(link.ConnectionString, e.Connection.Name, e.Connection.Provider);
#if SOURCE_CONTROL_DOCUMENT
                    if (doc != null)
                        doc.SetMoniker(SourceControlModule.GenerateSourceControlDocumentMoniker(link));
#endif
                }

                Save();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        List<DatabaseToVersionControlLink> FindLinksByDataConnection(IDataConnectionSupport dataConnection)
        {
            // This returns null rather than an empty list when nothing matches. Callers test for
            // null.
            List<DatabaseToVersionControlLink> affectedLinks = null;

            foreach (DatabaseToVersionControlLink link in Links)
            {
                if (link.GetConnection() == dataConnection)
                {
                    if (affectedLinks == null)
                        affectedLinks = new List<DatabaseToVersionControlLink>();
                    affectedLinks.Add(link);
                }
            }

            return affectedLinks;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnConnectionRemoving(Object sender, ConnectionsCancelEventArgs e)
        {
            // This field carries the user's choice from the removing event to the removed event.
            // It is reset here so a choice from an earlier removal never leaks into this one.
            linksToDelete = null;

            foreach (IDataConnection dataConn in e.Connections)
            {
                var linksByConn = FindLinksByDataConnection(dataConn.ConnectionSupport);
                if (linksByConn != null)
                {
                    // The first non-null list is reused as the accumulator, and later matches are
                    // appended to it.
                    if (linksToDelete == null)
                        linksToDelete = linksByConn;
                    else
                        linksToDelete.AddRange(linksByConn);
                }
            }

            if (linksToDelete != null)
            {
                int dr = ServiceManager.Messages.ShowMessage(
                    ServiceManager.Windows.DialogOwner,
                    SourceControlSR.DeleteLinksWithConnectionQuestion,
                    ServiceManager.Messages.DefaultCaption,
                    new[] { GlossaryRes.DeleteButton, SourceControlSR.LeaveButtonText, GlossaryRes.CancelButtonText },
                    0,
                    2,
                    MessageIcon.Warning
                    );

                // The buttons are Delete (0), Leave (1) and Cancel (2). Only Delete keeps the
                // links marked for OnConnectionRemoved. Cancel also vetoes the connection removal.
                if (dr != 0)
                {
                    linksToDelete = null;
                    if (dr == 2)
                        e.Cancel = true;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnConnectionRemoved(Object sender, IDataConnection connection)
        {
            // This only acts when ConnectionRemoving left links marked. It is cleared afterwards
            // so a later removal without a prompt deletes nothing.
            if (linksToDelete != null)
            {
                RemoveLinks(linksToDelete.ToList<IDatabaseToVersionControlLink>());
                linksToDelete = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnConnectionAdded(Object sender, IDataConnection connection)
        {
            List<DatabaseToVersionControlLink> freeLinks = null;
            List<DatabaseToVersionControlLink> candidateLinks = null;

            using (var enumerator = Links.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var link = (DatabaseToVersionControlLink)enumerator.Current;
                    IDataConnectionSupport linkConnectionSupport = link.GetConnection();
                    // Only links with no live connection can be reattached. Links that already
                    // have a connection are collected to detect database names that are already
                    // taken.
                    if (linkConnectionSupport == null || linkConnectionSupport.DataConnection == null)
                    {
                        if (connection.Provider == link.Provider &&
                           connection.ConnectionSupport.LoginEquivalentTo(link.ConnectionString))
                        {
                            // Only the first free link for each database name, ignoring case, is
                            // kept. For example, two orphaned links to "Sales" would reattach just
                            // the first one.
                            if (freeLinks == null)
                                freeLinks = new List<DatabaseToVersionControlLink>();
                            else if (freeLinks.Any(
                                existingLink => string.Compare(existingLink.Database, link.Database, StringComparison.InvariantCultureIgnoreCase) == 0
                                ))
                            {
                                continue;
                            }

                            freeLinks.Add(link);
                        }
                    }
                    else
                    {
                        if (candidateLinks == null)
                            candidateLinks = new List<DatabaseToVersionControlLink>();

                        candidateLinks.Add(link);
                    }
                }
            }

            if (freeLinks != null)
            {
                if (candidateLinks != null)
                {
                    // The loop walks backwards so RemoveAt(i) never skips the next element. It
                    // drops any free link whose database is already linked through a live
                    // connection.
                    for (int i = freeLinks.Count - 1; i >= 0; i--)
                    {
                        if (candidateLinks.Any(
                            existingLink => string.Compare(existingLink.Database, freeLinks[i].Database, StringComparison.InvariantCultureIgnoreCase) == 0
                            ))
                        {
                            freeLinks.RemoveAt(i);
                        }
                    }
                }

                if (freeLinks.Count > 0)
                {
                    foreach (DatabaseToVersionControlLink link in freeLinks)
                        link.UpdateConnection(connection.ConnectionSupport.ConnectionString, connection.Name, connection.Provider);

                    Save();
                }
            }
        }
    }
}
