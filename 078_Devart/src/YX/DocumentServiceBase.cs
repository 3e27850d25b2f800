/*
 * Keeps the list of open documents and a table of document factories, and routes document
 * creation, activation, closing, saving and outside file changes through them. SaveToCache reads
 * factory descriptions from the registry and writes them to a stream. LoadFromCache reads them
 * back and indexes them by extension, and its first call also subscribes to the file change
 * service. CreateDocument picks candidate factories by an explicit ID or by the moniker's
 * extension, resolves each factory lazily from its module or the service manager, and keeps the
 * first document one of them produces. Inserting and removing documents in the underlying
 * collection starts and stops file watching and raises the added and closed events, while derived
 * classes implement closing and saving.
 */
namespace YX {
    using System;
    using System.Collections;
    using Devart.Shell;
    using System.IO;
    using System.Text;
    using System.Collections.Generic;
    using Devart.Shell.Utils;
    using System.Windows.Forms;
    /// <summary>
    /// Derived classes supply CloseDocument, CloseDocuments, SaveDocument and SaveDocuments. The
    /// base holds the documents as CollectionBase items, the factory tables and the event plumbing.
    /// State lives in plain fields without locking, apart from the event accessors and the
    /// synchronized wrapper used as the file change queue.
    /// </summary>
    internal abstract class DocumentServiceBase: CollectionBase, IDocumentService, ICacheable {
        /// <summary>
        /// The document that ActiveDocument reports. SetActiveDocument updates it and raises the
        /// deactivated, activated and changed events around the change.
        /// </summary>
        protected IDocument activeDocument;
        /// <summary>
        /// Holds the last value assigned to ActiveDocument while the activation lock count is above
        /// zero. SetActiveDocument clears it whenever it actually changes the active document.
        /// </summary>
        protected IDocument pendingActiveDocument;
        /// <summary>
        /// Set by the first LoadFromCache call, so Initialize and the FileChanged subscription it
        /// makes happen once per instance.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// True while OnFileChanged is draining the queue. A nested call during that time only
        /// appends its change and returns, and the running loop picks the change up.
        /// </summary>
        private bool processingFileChanges;
        /// <summary>
        /// Created on first use as a synchronized wrapper over pendingFileChanges, so both fields
        /// refer to the same items.
        /// </summary>
        private ArrayList fileChangeQueue;
        /// <summary>
        /// May be null when no IFileChangeService is registered; every use below checks for null
        /// first.
        /// </summary>
        private IFileChangeService fileChangeService;
        /// <summary>
        /// While above zero, assignments to ActiveDocument are recorded in pendingActiveDocument
        /// instead of being applied. Derived classes change it through SetActivationLockCount.
        /// </summary>
        private int activationLockCount;
        /// <summary>
        /// Backing delegates for the public events below; each is replaced atomically by its add
        /// and remove accessors.
        /// </summary>
        private DocumentEventHandler documentAdded;
        private EventHandler activeDocumentChanged;
        private DocumentClosingEventHandler documentClosing;
        private DocumentEventHandler documentClosed;
        private DocumentEventHandler documentActivated;
        private DocumentEventHandler documentDeactivated;
        private DocumentSavingEventHandler documentSaving;
        private DocumentSavedEventHandler documentSaved;
        private DocumentEventHandler documentChanged;
        private DocumentEventHandler documentReloaded;
        public DocumentServiceBase() {
            // Resolved once at construction, because the setter is private and only called here; a
            // service registered later is not picked up.
            SetFileChangeService(ServiceManager.GetService<IFileChangeService>());
        }
        protected IFileChangeService GetFileChangeService() {
            return fileChangeService;
        }
        private void SetFileChangeService(IFileChangeService service) {
            fileChangeService = service;
        }
        /// <summary>
        /// Factory descriptions keyed by factory ID. LoadFromRegistry writes here directly, while
        /// AddFactoryInfo also fills extensionFactories, so entries read by LoadFromRegistry are
        /// not indexed by extension.
        /// </summary>
        protected Dictionary<Guid, kXp> factoryInfos = new Dictionary<Guid, kXp>();
        /// <summary>
        /// Maps an extension without its dot to factory entries kept in ascending priority by
        /// InsertByPriority. "*" holds wildcard factories and "." the factories used for monikers
        /// that are not files; keys compare ignoring case.
        /// </summary>
        protected Dictionary<string, List<KXY>> extensionFactories = new Dictionary<string, List<KXY>>(StringComparer.InvariantCultureIgnoreCase);
        protected int GetActivationLockCount() {
            return activationLockCount;
        }
        protected void SetActivationLockCount(int count) {
            activationLockCount = count;
        }
        /// <summary>
        /// Adds through List so that CollectionBase calls OnInsertComplete, which starts watching
        /// the file and raises DocumentAdded. Returns the new index.
        /// </summary>
        public int AddDocument(IDocument document) {
            return List.Add(document);
        }
        /// <summary>
        /// Matches by reference, not by Equals. Returns 0 (not the index) when the document was
        /// found and removed, and -1 when it was not in the list. RemoveAt triggers
        /// OnRemoveComplete.
        /// </summary>
        public int RemoveDocument(IDocument document) {
            for (int index = 0; index < Count; index++) {
                if ((((object)this[index]) == ((object)document))) {
                    RemoveAt(index);
                    return 0;
                }
            }
            return -1;
        }
        /// <summary>
        /// Resolves the factory instance lazily. An unknown ID gives null. For a known ID with no
        /// cached instance, it loads the module, then asks the module and then the service manager
        /// for a service registered under the factory ID. The first IDocumentFactory found is
        /// cached through wG5. If none is found it throws OperationAbortedException, so a known but
        /// unresolvable factory never returns null.
        /// </summary>
        public IDocumentFactory GetFactory(Guid factoryId) {
            kXp info = null;
            factoryInfos.TryGetValue(factoryId, out info);
            if ((info == null)) {
                return null;
            }
            if ((info.mGo() == null)) {
                IModule module = ServiceManager.Modules.LoadModule(info.ModuleId);
                // Re-checked after LoadModule, so an instance set while the module loaded is kept
                // rather than replaced.
                if (((info.mGo() == null) && (module != null))) {
                    info.wG5((module.GetService(factoryId) as IDocumentFactory));
                }
                if ((info.mGo() == null)) {
                    info.wG5((ServiceManager.GetService(factoryId) as IDocumentFactory));
                }
                if ((info.mGo() == null)) {
                    throw new OperationAbortedException();
                }
            }
            return info.mGo();
        }
        /// <summary>
        /// Returns the IDs of every description in factoryInfos in dictionary order, including ones
        /// registered in code or read from the registry without extension indexing.
        /// </summary>
        public Guid[] GetFactoryList() {
            List<Guid> ids = new List<Guid>(factoryInfos.Keys);
            return ids.ToArray();
        }
        /// <summary>
        /// Lists candidate factory IDs for a moniker, ordered by the AX2 comparer, or returns null
        /// when none match. For example, "C:\data\a.sql" gives the extension "sql". The method
        /// gathers the "sql" entries, adds the "*" entries unless excludeWildcard is set, and sorts
        /// the merged list. A moniker that is not a file uses the "." list instead, and
        /// excludeWildcard plays no part there.
        /// </summary>
        public Guid[] GetFactoryList(string moniker, bool excludeWildcard) {
            bool isFile = false;
            List<KXY> entries = null;
            string extension = string.Empty;
            if (((!(string.IsNullOrEmpty(moniker)) && IsFileDocument(moniker)))) {
                // An exception from the Path calls leaves isFile false, so the moniker is then
                // treated like one that is not a file and looked up under ".".
                try {
                    string fileName = Path.GetFileName(moniker);
                    // If the file name contains any character from sT.smN, the extension stays
                    // empty and the lookup below uses the "" key.
                    if ((fileName.IndexOfAny(sT.smN) < 0)) {
                        extension = Path.GetExtension(fileName).TrimStart('.');
                    }
                    isFile = true;
                }
                catch {
                }
            }
            if ((isFile == false)) {
                // This is the stored list itself, so the Sort below reorders the dictionary's list
                // in place.
                extensionFactories.TryGetValue(".", out entries);
            } else {
                // A fresh list, so merging extension and wildcard entries leaves the stored lists
                // unchanged.
                entries = new List<KXY>();
                List<KXY> found = null;
                if (extensionFactories.TryGetValue(extension, out found)) {
                    entries.AddRange(found);
                }
                if ((excludeWildcard == false)) {
                    if (extensionFactories.TryGetValue("*", out found)) {
                        entries.AddRange(found);
                    }
                }
            }
            if (((entries != null) && (entries.Count > 0))) {
                entries.Sort(new AX2());
                List<Guid> ids = new List<Guid>();
                foreach (KXY entry in entries) {
                    ids.Add(entry.qGM());
                }
                return ids.ToArray();
            }
            return null;
        }
        /// <summary>
        /// Does the same lookup as GetFactory but returns the description without resolving an
        /// instance; null for an unknown ID.
        /// </summary>
        internal kXp FindFactoryInfo(Guid factoryId) {
            kXp info = null;
            factoryInfos.TryGetValue(factoryId, out info);
            return info;
        }
        /// <summary>
        /// Builds a file dialog filter of "label|patterns" pairs joined by "|". Factory filters
        /// whose Usage contains every requested flag are listed in lGX() order. When
        /// DialogProjectFilter is requested, the patterns of filters carrying that flag are merged
        /// into one leading entry with the generic label. Unless DialogNoAnyFileFilter is
        /// requested, the any-file filter is appended. Example with no project service:
        /// "Text|*.txt" (lGX 10) and "SQL|*.sql" (lGX 5), both flagged, give
        /// "&lt;generic&gt;|*.txt;*.sql|SQL|*.sql|Text|*.txt|&lt;any-file&gt;".
        /// </summary>
        internal string BuildDialogFilter(FilterUsages usage) {
            System.Text.StringBuilder filters = new System.Text.StringBuilder();
            int filterCount = 0;
            System.Text.StringBuilder projectFilter = new System.Text.StringBuilder();
            bool includeProjectFilter = ((usage & FilterUsages.DialogProjectFilter) == FilterUsages.DialogProjectFilter);
            if ((includeProjectFilter != false)) {
                // The project flag is cleared from usage, so it only selects the combined entry
                // and is not required when matching individual filters below.
                usage &= ~FilterUsages.DialogProjectFilter;
            }
            System.Collections.Generic.SortedList<int, string> sortedFilters = new System.Collections.Generic.SortedList<int, string>();
            foreach (kXp info in factoryInfos.Values) {
                foreach (IXt filter in info.Filters) {
                    // A filter without "|" gives 0 here and is skipped entirely. Otherwise this is
                    // the start of the pattern part after the label.
                    int patternStart = (filter.Filter.IndexOf('|') + 1);
                    if ((patternStart != 0)) {
                        // lGX() is the sort key, so when two filters share a value only the first
                        // one met in factory order is listed.
                        if ((((filter.Usage & usage) == usage) && (sortedFilters.ContainsKey(filter.lGX()) == false))) {
                            sortedFilters.Add(filter.lGX(), filter.Filter);
                        }
                        // Independent of the usage match above: any filter carrying the project
                        // flag adds its patterns to the combined entry, in factory iteration
                        // order.
                        if ((includeProjectFilter && ((filter.Usage & FilterUsages.DialogProjectFilter) == FilterUsages.DialogProjectFilter))) {
                            if ((projectFilter.Length == 0)) {
                                projectFilter.Append(GlossaryRes.GenericFileFilter).Append("|");
                            } else {
                                projectFilter.Append(";");
                            }
                            projectFilter.Append(filter.Filter.Substring(patternStart));
                        }
                    }
                }
            }
            // SortedList yields its values in ascending key order, which sets the listing order.
            foreach (string filterText in sortedFilters.Values) {
                if ((filterCount != 0)) {
                    filters.Append("|");
                }
                filters.Append(filterText);
                filterCount++;
            }
            // Appended after all factory filters, so the any-file entry comes last.
            if (((usage & FilterUsages.DialogNoAnyFileFilter) != FilterUsages.DialogNoAnyFileFilter)) {
                if ((filterCount != 0)) {
                    filters.Append("|");
                }
                filters.Append(GlossaryRes.AnyFileFilter);
            }
            IProjectService projects = ServiceManager.IsServiceRegistered<IProjectService>() ? ServiceManager.Projects : null;
            // Project extensions from the project service are added to the combined entry under
            // the same DialogNoAnyFileFilter check as the catch-all filter. They can create the
            // combined entry, with its generic label, even when no factory filter asked for one.
            if (((projects != null) && ((usage & FilterUsages.DialogNoAnyFileFilter) != FilterUsages.DialogNoAnyFileFilter))) {
                // Each extension returned for Guid.Empty is appended as a "*.ext" pattern; a null
                // result adds nothing.
                string[] projectExtensions = projects.GetProjectExtensions(Guid.Empty);
                if ((projectExtensions != null)) {
                    foreach (string projectExtension in projectExtensions) {
                        if ((projectFilter.Length > 0)) {
                            projectFilter.Append(";");
                        } else {
                            projectFilter.Append(GlossaryRes.GenericFileFilter).Append("|");
                        }
                        projectFilter.Append("*.").Append(projectExtension);
                    }
                }
            }
            if ((projectFilter.Length > 0)) {
                // The combined entry is placed first, so it is the first choice the file dialog
                // lists.
                return projectFilter.Append("|").Append(filters).ToString();
            }
            return filters.ToString();
        }
        internal virtual void OnDocumentSaved(IDocument document, string fileName) {
            if ((documentSaved != null)) {
                documentSaved(document, fileName);
            }
        }
        /// <summary>
        /// Every subscriber runs on the same cancel variable and sees whatever the previous one
        /// left in it. The final value is returned, or false when there are no subscribers.
        /// </summary>
        internal bool RaiseDocumentClosing(IDocument document) {
            bool cancel = false;
            if ((documentClosing != null)) {
                documentClosing(document, ref cancel);
            }
            return cancel;
        }
        public abstract bool CloseDocument(IDocument document, SaveOptions options);
        public abstract bool CloseDocuments(IEnumerable<IDocument> documents, SaveOptions options);
        public abstract bool SaveDocument(IDocument document, SaveOptions options, string fileName);
        public abstract bool SaveDocuments(ICollection<IDocument> documents, SaveOptions options);
        /// <summary>
        /// Called once, from the first LoadFromCache. An override that skips the base leaves
        /// OnFileChanged unsubscribed.
        /// </summary>
        protected virtual void Initialize() {
            if ((GetFileChangeService() != null)) {
                GetFileChangeService().FileChanged += new FileSystemEventHandler(OnFileChanged);
            }
        }
        /// <summary>
        /// Runs after each insertion through the collection. Only documents that implement
        /// IPersistFileFormat and are not new are watched, by their FileName. A failing
        /// DocumentAdded handler goes to ServiceManager.HandleException, so CollectionBase does not
        /// roll the insertion back.
        /// </summary>
        protected override void OnInsertComplete(int index, object value) {
            IDocument document = (IDocument)value;
            if ((((GetFileChangeService() != null) && (document is IPersistFileFormat)) && (document.IsNew == false))) {
                GetFileChangeService().AddFile(((IPersistFileFormat)document).FileName);
            }
            try {
                if ((documentAdded != null)) {
                    documentAdded(document);
                }
            }
            catch (Exception ex) {
                ServiceManager.HandleException(this, ex);
            }
        }
        /// <summary>
        /// Raises DocumentClosed first. Once the last document is gone, it clears the active
        /// document and clears the active window if it belongs to this document. It then refreshes
        /// the property browser and stops watching the file under its current FileName.
        /// </summary>
        protected override void OnRemoveComplete(int index, object value) {
            IDocument document = (IDocument)value;
            OnDocumentClosed(document);
            if ((Count == 0)) {
                ActiveDocument = null;
                if ((ServiceManager.Windows.ActiveWindow == document.Window)) {
                    ServiceManager.Windows.ActiveWindow = null;
                }
            }
            IPropertyBrowserService propertyBrowser = ServiceManager.TryGetService<IPropertyBrowserService>();
            if ((propertyBrowser != null)) {
                propertyBrowser.UpdateSelectedObject(false);
            }
            if ((((GetFileChangeService() != null) && (document is IPersistFileFormat)) && (document.IsNew == false))) {
                GetFileChangeService().RemoveFile(((IPersistFileFormat)document).FileName);
            }
        }
        /// <summary>
        /// Does nothing when the document is already active. Otherwise the field is updated before
        /// DocumentDeactivated and DocumentActivated fire, so both sets of handlers already see the
        /// new ActiveDocument. The pending value is dropped and ActiveDocumentChanged fires last;
        /// passing null only deactivates.
        /// </summary>
        protected void SetActiveDocument(IDocument document) {
            if ((activeDocument != document)) {
                IDocument previous = activeDocument;
                activeDocument = document;
                if ((previous != null)) {
                    OnDocumentDeactivated(previous);
                }
                if ((activeDocument != null)) {
                    OnDocumentActivated(activeDocument);
                }
                pendingActiveDocument = null;
                OnActiveDocumentChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Hook for derived classes to adjust the hierarchy and node for a moniker, used before
        /// creating a document and on reload. The base leaves both arguments untouched.
        /// </summary>
        protected virtual void VerifyDocumentHierarchy(string moniker, ref IHierarchy hierarchy, ref INode item) {
        }
        protected virtual void OnActiveDocumentChanged(EventArgs args) {
            if ((activeDocumentChanged != null)) {
                activeDocumentChanged(this, args);
            }
        }
        protected virtual void OnDocumentActivated(IDocument document) {
            if ((documentActivated != null)) {
                documentActivated(document);
            }
        }
        protected virtual void OnDocumentClosed(IDocument document) {
            if ((documentClosed != null)) {
                documentClosed(document);
            }
        }
        protected virtual void OnDocumentDeactivated(IDocument document) {
            if ((documentDeactivated != null)) {
                documentDeactivated(document);
            }
        }
        /// <summary>
        /// Calls each subscriber in turn and stops at the first one that sets cancel, so later ones
        /// do not run. Changes to options and fileName pass on to the next subscriber and back to
        /// the caller through the ref parameters.
        /// </summary>
        protected virtual bool OnDocumentSaving(IDocument document, ref SaveOptions options, ref string fileName) {
            bool cancel = false;
            Delegate handlers = documentSaving;
            if ((handlers != null)) {
                Delegate[] invocationList = handlers.GetInvocationList();
                foreach (Delegate item in invocationList) {
                    DocumentSavingEventHandler handler = (DocumentSavingEventHandler)item;
                    handler(document, ref options, ref fileName, ref cancel);
                    if (cancel) {
                        break;
                    }
                }
            }
            return cancel;
        }
        protected virtual void OnDocumentChanged(IDocument document) {
            if ((documentChanged != null)) {
                documentChanged(document);
            }
        }
        /// <summary>
        /// Starts from a null hierarchy and node and lets VerifyDocumentHierarchy fill them. With
        /// the base implementation, both end up null on the document before DocumentReloaded fires.
        /// </summary>
        protected virtual void OnDocumentReloaded(IDocument document) {
            IHierarchy hierarchy = null;
            INode item = null;
            VerifyDocumentHierarchy(document.Moniker, ref hierarchy, ref item);
            document.Hierarchy = hierarchy;
            document.Item = item;
            if ((documentReloaded != null)) {
                documentReloaded(document);
            }
        }
        /// <summary>
        /// An explicit factory ID bypasses extension lookup and becomes the single candidate.
        /// Otherwise the candidates come from GetFactoryList and may be null.
        /// </summary>
        private IList<Guid> GetCandidateFactories(string moniker, Guid factoryId, bool excludeWildcard) {
            if ((factoryId != Guid.Empty)) {
                List<Guid> ids = new List<Guid>();
                ids.Add(factoryId);
                return ids;
            }
            return GetFactoryList(moniker, excludeWildcard);
        }
        /// <summary>
        /// Reads factory descriptions from the LocalMachine "Editors" key under the shell's
        /// registry root. Each subkey named by a GUID describes one factory: a Module value that
        /// must name a registered module, an optional MainModule, a default value used as the name,
        /// a Name resource, and optional Extensions and Filters subkeys. Entries go into
        /// factoryInfos directly, replacing any with the same ID. Most errors are traced, and only
        /// the affected entry or value is skipped.
        /// </summary>
        private void LoadFromRegistry() {
            Microsoft.Win32.RegistryKey editorsKey = null;
            try {
                editorsKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(Microsoft.Win32.RegistryHive.LocalMachine) + @"Editors", false);
            }
            catch (Exception ex) {
                Tracer.WriteException(ex);
            }
            if ((editorsKey == null)) {
                return;
            }
            string[] factoryKeyNames = null;
            try {
                factoryKeyNames = editorsKey.GetSubKeyNames();
            }
            catch (Exception ex) {
                Tracer.WriteException(ex);
            }
            try {
                if ((factoryKeyNames != null)) {
                    foreach (string factoryKeyName in factoryKeyNames) {
                        Guid factoryId = Guid.Empty;
                        try {
                            // A subkey name that is not a GUID throws here and is skipped, as is
                            // Guid.Empty.
                            factoryId = new Guid(factoryKeyName);
                        }
                        catch (Exception ex) {
                            Tracer.WriteException(ex);
                        }
                        if ((factoryId == Guid.Empty)) {
                            continue;
                        }
                        Microsoft.Win32.RegistryKey factoryKey = null;
                        try {
                            factoryKey = editorsKey.OpenSubKey(factoryKeyName, false);
                        }
                        catch (Exception ex) {
                            Tracer.WriteException(ex);
                        }
                        if ((factoryKey != null)) {
                            try {
                                Guid moduleId = Guid.Empty;
                                try {
                                    // A missing Module value yields an empty string, which makes
                                    // the Guid constructor throw, so moduleId stays empty and the
                                    // factory is skipped.
                                    moduleId = new Guid(factoryKey.GetValue("Module", string.Empty) as string);
                                }
                                catch (Exception ex) {
                                    Tracer.WriteException(ex);
                                }
                                // The continue runs inside the try, so the finally below still
                                // closes factoryKey.
                                if (((moduleId == Guid.Empty) || (ServiceManager.Modules.IsModuleRegistered(moduleId) == false))) {
                                    continue;
                                }
                                Guid mainModuleId = Guid.Empty;
                                try {
                                    string mainModuleText = factoryKey.GetValue("MainModule", string.Empty) as string;
                                    if ((string.IsNullOrEmpty(mainModuleText) == false)) {
                                        mainModuleId = new Guid(mainModuleText);
                                    }
                                }
                                catch (Exception ex) {
                                    Tracer.WriteException(ex);
                                }
                                string name = factoryKey.GetValue(null, null) as string;
                                string displayName = MiscUtils.GetStringResource(factoryKey, "Name", name);
                                kXp info = new kXp(name, displayName, factoryId, moduleId, mainModuleId);
                                // Unlike AddFactoryInfo, this indexer assignment neither rejects a
                                // duplicate ID nor fills extensionFactories.
                                factoryInfos[factoryId] = info;
                                Microsoft.Win32.RegistryKey extensionsKey = null;
                                try {
                                    extensionsKey = factoryKey.OpenSubKey("Extensions", false);
                                }
                                catch (Exception ex) {
                                    Tracer.WriteException(ex);
                                }
                                if ((extensionsKey != null)) {
                                    try {
                                        string[] extensionNames = null;
                                        try {
                                            extensionNames = extensionsKey.GetValueNames();
                                        }
                                        catch (Exception ex) {
                                            Tracer.WriteException(ex);
                                        }
                                        if ((extensionNames != null)) {
                                            foreach (string extensionName in extensionNames) {
                                                // A value that is missing or not a DWORD keeps
                                                // int.MaxValue, because the failed cast is
                                                // swallowed. InsertByPriority places that value
                                                // after every smaller one.
                                                int priority = int.MaxValue;
                                                try {
                                                    priority = (int)extensionsKey.GetValue(extensionName, priority);
                                                }
                                                catch {
                                                }
                                                info.GGb(extensionName, priority);
                                            }
                                        }
                                    }
                                    finally {
                                        extensionsKey.Close();
                                    }
                                }
                                Microsoft.Win32.RegistryKey filtersKey = null;
                                try {
                                    filtersKey = factoryKey.OpenSubKey("Filters", false);
                                }
                                catch (Exception ex) {
                                    Tracer.WriteException(ex);
                                }
                                if ((filtersKey != null)) {
                                    try {
                                        string[] filterKeyNames = null;
                                        try {
                                            filterKeyNames = filtersKey.GetSubKeyNames();
                                        }
                                        catch (Exception ex) {
                                            Tracer.WriteException(ex);
                                        }
                                        if ((filterKeyNames != null)) {
                                            foreach (string filterKeyName in filterKeyNames) {
                                                Microsoft.Win32.RegistryKey filterKey = null;
                                                try {
                                                    filterKey = filtersKey.OpenSubKey(filterKeyName, false);
                                                }
                                                catch (Exception ex) {
                                                    Tracer.WriteException(ex);
                                                }
                                                if ((filterKey != null)) {
                                                    try {
                                                        string filter = MiscUtils.GetStringResource(filterKey, "Filter", null);
                                                        // A filter with an empty Filter resource is ignored.
                                                        // DisplayPriority defaults to int.MaxValue and Usage
                                                        // to no flags when a value is missing or not a
                                                        // DWORD.
                                                        if ((string.IsNullOrEmpty(filter) == false)) {
                                                            int displayPriority = int.MaxValue;
                                                            int usageValue = 0;
                                                            try {
                                                                displayPriority = (int)filterKey.GetValue("DisplayPriority", displayPriority);
                                                            }
                                                            catch {
                                                            }
                                                            try {
                                                                usageValue = (int)filterKey.GetValue("Usage", usageValue);
                                                            }
                                                            catch {
                                                            }
                                                            info.dG3(filter, displayPriority, (FilterUsages)usageValue);
                                                        }
                                                    }
                                                    finally {
                                                        filterKey.Close();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    finally {
                                        filtersKey.Close();
                                    }
                                }
                            }
                            finally {
                                factoryKey.Close();
                            }
                        }
                    }
                }
            }
            finally {
                editorsKey.Close();
            }
        }
        /// <summary>
        /// Skips descriptions whose module is set but not registered, and rejects a duplicate
        /// factory ID with ArgumentException. It then files each extension in lower case into
        /// extensionFactories at its priority position. An empty ModuleId, as from
        /// RegisterDocumentFactory, passes the module check.
        /// </summary>
        private void AddFactoryInfo(kXp info) {
            if (((info.ModuleId != Guid.Empty) && (ServiceManager.Modules.IsModuleRegistered(info.ModuleId) == false))) {
                return;
            }
            if (factoryInfos.ContainsKey(info.HGj())) {
                throw new ArgumentException("Another factory with the same ID is already registered.");
            }
            factoryInfos.Add(info.HGj(), info);
            foreach (iXj extension in info.Extensions) {
                string key = extension.EGm().ToLower();
                List<KXY> entries = null;
                if ((extensionFactories.TryGetValue(key, out entries) == false)) {
                    extensionFactories.Add(key, entries = new List<KXY>());
                }
                InsertByPriority(entries, info.HGj(), extension.EG6());
            }
        }
        /// <summary>
        /// Scans linearly to the first entry whose qGR() is not smaller than priority, keeping the
        /// list ascending. For example, priorities 1, 5, 9 with a new 5 stop at index 1, giving 1,
        /// 5 (new), 5, 9. A new entry therefore goes ahead of existing equal ones.
        /// </summary>
        private void InsertByPriority(List<KXY> entries, Guid factoryId, int priority) {
            int index = 0;
            for (; ((index < entries.Count) && (priority > entries[index].qGR())); index++) {
            }
            entries.Insert(index, new KXY(factoryId, priority));
        }
        /// <summary>
        /// Changes waiting for the reload prompt. OnFileChanged fills it, and the items are removed
        /// from the front through fileChangeQueue.
        /// </summary>
        private ArrayList pendingFileChanges = new ArrayList();
        /// <summary>
        /// Button captions for AskReload, in the order passed to ShowCustomMessage.
        /// </summary>
        private string[] reloadButtons = new string[] {GlossaryRes.YesButton, GlossaryRes.YesToAllButton, GlossaryRes.NoButton, GlossaryRes.NoToAllButton};
        /// <summary>
        /// Ignores changes to files that no open document has as its full-path moniker, comparing
        /// without regard to case. Otherwise it queues the change. Unless a drain is already
        /// running, it then works the queue front to back, prompting and reloading matching
        /// documents.
        /// </summary>
        private void OnFileChanged(object sender, FileSystemEventArgs args) {
            bool isOpen = false;
            foreach (IDocument document in this) {
                if ((IsFileDocument(document.Moniker) && (string.Compare(Path.GetFullPath(document.Moniker), args.FullPath, true) == 0))) {
                    isOpen = true;
                    break;
                }
            }
            if ((isOpen == false)) {
                return;
            }
            pendingFileChanges.Add(args);
            if (processingFileChanges) {
                return;
            }
            try {
                processingFileChanges = true;
                if ((fileChangeQueue == null)) {
                    fileChangeQueue = ArrayList.Synchronized(pendingFileChanges);
                }
                // answer carries over between queued changes. After 0 or 2 the user is asked
                // again, with that value as the default. A reload happens when the prompt returns
                // 0 or 1, and after 1 later files reload without asking. After -1 or any other
                // value, the remaining changes are removed without a reload.
                int answer = 0;
                while ((fileChangeQueue.Count > 0)) {
                    try {
                        FileSystemEventArgs change = (FileSystemEventArgs)fileChangeQueue[0];
                        // Every path, continue included, passes through the finally, so the front
                        // item is removed each round and the loop always advances.
                        if ((change == null)) {
                            continue;
                        }
                        switch (answer) {
                            case -1:
                                continue;
                            case 0:
                            case 2:
                                answer = AskReload(change.FullPath, answer);
                                if (((answer == 0) || (answer == 1))) {
                                    ReloadDocuments(change.FullPath);
                                }
                                continue;
                            case 1:
                                ReloadDocuments(change.FullPath);
                                continue;
                            default:
                                continue;
                        }
                    }
                    finally {
                        fileChangeQueue.RemoveAt(0);
                    }
                }
            }
            catch (Exception) {
            }
            finally {
                // Reset in finally, so a later change starts a new drain even after an exception
                // has ended this one.
                processingFileChanges = false;
            }
        }
        /// <summary>
        /// The message is the file name, a blank line, the outside-modification text, and the
        /// reload question on its own line. The previous answer is passed to ShowCustomMessage with
        /// reloadButtons, and the result goes back to OnFileChanged unchanged.
        /// </summary>
        private int AskReload(string fileName, int defaultButton) {
            System.Text.StringBuilder message = new System.Text.StringBuilder(fileName);
            message.AppendLine().AppendLine();
            message.Append(ShellSR.OutsideEditorFileModification);
            message.AppendLine();
            message.Append(ShellSR.ReloadQuestion);
            return ServiceManager.Messages.ShowCustomMessage(null, message.ToString(), null, reloadButtons, defaultButton, 2, MessageBoxIcon.Question);
        }
        /// <summary>
        /// Reloads every document whose FileName resolves to the given full path (compared without
        /// regard to case), from its own FileName. A failure on one document goes to
        /// ServiceManager.HandleException, and the other documents are still reloaded.
        /// </summary>
        private void ReloadDocuments(string fileName) {
            for (int index = 0; (index < Count); index++) {
                IPersistFileFormat persistable = (this[index] as IPersistFileFormat);
                if (((persistable != null) && (string.Compare(Path.GetFullPath(persistable.FileName), fileName, true) == 0))) {
                    try {
                        ((IDocument)persistable).Reload(persistable.FileName);
                    }
                    catch (Exception ex) {
                        ServiceManager.HandleException(this, ex);
                    }
                }
            }
        }
        /// <summary>
        /// Disposes each resolved factory that implements IDisposable and empties both tables,
        /// leaving open documents alone. A later LoadFromCache can then refill the tables without
        /// duplicate-ID errors.
        /// </summary>
        public void DiscardLoadedData() {
            foreach (kXp info in factoryInfos.Values) {
                if ((info.mGo() is IDisposable)) {
                    ((IDisposable)info.mGo()).Dispose();
                }
            }
            factoryInfos.Clear();
            extensionFactories.Clear();
        }
        /// <summary>
        /// Reads the layout that SaveToCache writes. It starts with a factory count. Each factory
        /// follows as its ID, ModuleId, main module ID, name and display name, then an extension
        /// count with name and priority pairs, then a filter count with filter, display priority
        /// and usage triples. Entries go through AddFactoryInfo, so ones with unregistered modules
        /// are dropped, and an ID already present throws ArgumentException.
        /// </summary>
        public void LoadFromCache(Stream stream) {
            {
                int factoryCount = StreamHelper.ReadInt(stream);
                for (int factoryIndex = 0; (factoryIndex < factoryCount); factoryIndex++) {
                    Guid factoryId = StreamHelper.ReadGuid(stream);
                    Guid moduleId = StreamHelper.ReadGuid(stream);
                    Guid mainModuleId = StreamHelper.ReadGuid(stream);
                    string name = StreamHelper.ReadString(stream);
                    string displayName = StreamHelper.ReadString(stream);
                    kXp info = new kXp(name, displayName, factoryId, moduleId, mainModuleId);
                    int index;
                    int extensionCount = StreamHelper.ReadInt(stream);
                    for (index = 0; (index < extensionCount); index++) {
                        string extension = StreamHelper.ReadString(stream);
                        int priority = StreamHelper.ReadInt(stream);
                        info.GGb(extension, priority);
                    }
                    int filterCount = StreamHelper.ReadInt(stream);
                    for (index = 0; (index < filterCount); index++) {
                        string filter = StreamHelper.ReadString(stream);
                        int displayPriority = StreamHelper.ReadInt(stream);
                        FilterUsages usage = (FilterUsages)StreamHelper.ReadInt(stream);
                        info.dG3(filter, displayPriority, usage);
                    }
                    AddFactoryInfo(info);
                }
            }
            // Only the first call initializes, even if the tables were discarded and reloaded in
            // between.
            if ((initialized == false)) {
                initialized = true;
                Initialize();
            }
        }
        /// <summary>
        /// Refreshes factoryInfos from the registry first, then writes every description, including
        /// ones registered in code, in the order LoadFromCache reads. The field order here and in
        /// LoadFromCache must stay in step.
        /// </summary>
        public void SaveToCache(Stream stream) {
            LoadFromRegistry();
            ICollection infos = factoryInfos.Values;
            StreamHelper.WriteInt(stream, infos.Count);
            foreach (kXp info in factoryInfos.Values) {
                StreamHelper.WriteGuid(stream, info.HGj());
                StreamHelper.WriteGuid(stream, info.ModuleId);
                StreamHelper.WriteGuid(stream, info.rGB());
                StreamHelper.WriteString(stream, info.Name);
                StreamHelper.WriteString(stream, info.rGs());
                // Extensions are written as stored, not lower-cased; AddFactoryInfo lower-cases
                // them when the cache is read back.
                StreamHelper.WriteInt(stream, info.Extensions.Length);
                foreach (iXj extension in info.Extensions) {
                    StreamHelper.WriteString(stream, extension.EGm());
                    StreamHelper.WriteInt(stream, extension.EG6());
                }
                StreamHelper.WriteInt(stream, info.Filters.Length);
                foreach (IXt filter in info.Filters) {
                    StreamHelper.WriteString(stream, filter.Filter);
                    StreamHelper.WriteInt(stream, filter.lGX());
                    StreamHelper.WriteInt(stream, (int)filter.Usage);
                }
            }
        }
        /// <summary>
        /// Casts the underlying list item; an index out of range throws from the list.
        /// </summary>
        public virtual IDocument this[int index] {
            get {
                return ((IDocument)(List[index]));
            }
        }
        /// <summary>
        /// Setting while the activation lock count is above zero only records the value in
        /// pendingActiveDocument and raises nothing; otherwise SetActiveDocument applies it at
        /// once.
        /// </summary>
        public virtual IDocument ActiveDocument {
            get {
                return activeDocument;
            }
            set {
                if ((GetActivationLockCount() > 0)) {
                    pendingActiveDocument = value;
                    return;
                }
                SetActiveDocument(value);
            }
        }
        /// <summary>
        /// For a known factory that cannot be resolved, GetFactory throws instead of returning
        /// null. So this returns false only for an unknown ID or when the factory declines the
        /// view.
        /// </summary>
        public bool IsDocumentViewSupported(Guid factoryId, string moniker, string logicalView) {
            IDocumentFactory factory = GetFactory(factoryId);
            return ((factory != null) && factory.IsDocumentViewSupported(moniker, logicalView));
        }
        /// <summary>
        /// Forwards with hidden set to false.
        /// </summary>
        public IDocument CreateDocument(string moniker, string logicalView, Guid editorFactoryId, bool readOnly, Encoding encoding, IHierarchy hierarchy, INode item) {
            return CreateDocument(moniker, logicalView, editorFactoryId, readOnly, encoding, hierarchy, item, false);
        }
        /// <summary>
        /// Copies logicalView into a local, so a view name changed by the factory is not returned
        /// to the caller.
        /// </summary>
        public IDocument CreateDocument(string moniker, string logicalView, Guid editorFactoryId, bool readOnly, Encoding encoding, IHierarchy hierarchy, INode item, bool hidden) {
            string view = logicalView;
            return CreateDocument(moniker, ref view, editorFactoryId, readOnly, encoding, hierarchy, item, hidden);
        }
        /// <summary>
        /// Opens or reuses a document for a moniker. An open restorable document has its window
        /// activated and is looked up again. Otherwise, unless duplicate monikers are enabled, an
        /// open document with a window whose factory matches (or none was asked for) is reused. If
        /// a view was requested, the method switches to it when it maps to an existing view; if
        /// not, the user is asked to close the document. Then candidate factories are tried in
        /// order, and the first document produced is returned.
        /// </summary>
        internal virtual IDocument CreateDocument(string moniker, ref string logicalView, Guid editorFactoryId, bool readOnly, Encoding encoding, IHierarchy hierarchy, INode item, bool hidden) {
            IDocument document = FindDocument(moniker);
            if ((document != null)) {
                if ((document is IRestorableDocument)) {
                    document.Window.Activate();
                    return FindDocument(moniker);
                }
                if ((ServiceManager.GetService<IShell>().InitParameters.Features.EnableDuplicateMonikers == false)) {
                    bool askToClose = true;
                    // A document without a window is never reused here and always leads to the
                    // close question.
                    if ((((editorFactoryId == Guid.Empty) || (editorFactoryId == document.EditorFactoryId)) && (document.Window != null))) {
                        if ((string.IsNullOrEmpty(logicalView) == false)) {
                            string viewName = document.MapLogicalView(logicalView);
                            if ((string.IsNullOrEmpty(viewName) == false)) {
                                IDocumentView view = document.Views[viewName];
                                if ((view != null)) {
                                    document.Window.ActiveView = view;
                                    askToClose = false;
                                }
                            }
                        } else {
                            askToClose = false;
                        }
                    }
                    if ((askToClose == false)) {
                        return document;
                    }
                    // CloseDocument runs only after the user agrees; refusing or a failed close
                    // returns null.
                    if ((ServiceManager.Messages.AskQuestion((IWin32Window)null, string.Format(ShellSR.CloseAlreadyOpenDocument, moniker)) == false) || (CloseDocument(document, SaveOptions.Default) == false)) {
                        return null;
                    }
                    document = null;
                }
            }
            // With EnableDuplicateMonikers set, execution reaches here with the existing document
            // still open, so a second document with the same moniker is created.
            IList<Guid> candidates = GetCandidateFactories(moniker, editorFactoryId, false);
            if (((candidates == null) || (candidates.Count == 0))) {
                return null;
            }
            VerifyDocumentHierarchy(moniker, ref hierarchy, ref item);
            document = null;
            foreach (Guid factoryId in candidates) {
                // GetFactory runs outside the try, so a factory that cannot be resolved ends the
                // whole call with OperationAbortedException.
                IDocumentFactory factory = GetFactory(factoryId);
                if ((factory != null)) {
                    // OperationAbortedException from a factory stops trying further candidates and
                    // null is returned. NotSupportedException moves on to the next candidate.
                    try {
                        document = factory.CreateDocument(moniker, ref logicalView, readOnly, encoding, hierarchy, item, factory.CreateDocData(), hidden);
                    }
                    catch (OperationAbortedException) {
                        break;
                    }
                    catch (NotSupportedException) {
                    }
                    if ((document != null)) {
                        // Records the producing factory when the factory left the ID empty, so
                        // later reuse checks in this method compare against it.
                        if ((document.EditorFactoryId == Guid.Empty)) {
                            document.EditorFactoryId = factoryId;
                        }
                        break;
                    }
                }
            }
            return document;
        }
        /// <summary>
        /// A null or empty moniker gives null. A document matches by moniker, or, while it is new,
        /// by its Name; the first match in list order is returned.
        /// </summary>
        public IDocument FindDocument(string moniker) {
            if (((moniker == null) || (moniker == string.Empty))) {
                return null;
            }
            foreach (IDocument document in List) {
                if (MiscUtils.CompareMonikers(moniker, document.Moniker)) {
                    return document;
                }
                if ((document.IsNew && MiscUtils.CompareMonikers(document.Name, moniker))) {
                    return document;
                }
            }
            return null;
        }
        /// <summary>
        /// Attaches an instance to a factory ID. For an unknown ID it first creates a bare
        /// description with no names, module, extensions or filters. An instance already present,
        /// whether registered earlier or resolved by GetFactory, makes this throw.
        /// </summary>
        public void RegisterDocumentFactory(Guid factoryId, IDocumentFactory factory) {
            if ((factoryId == Guid.Empty)) {
                throw new ArgumentException("Invalid factory ID.");
            }
            if ((factory == null)) {
                throw new ArgumentException("Factory cannot be null.");
            }
            kXp info = null;
            if ((factoryInfos.TryGetValue(factoryId, out info) == false)) {
                info = new kXp(null, null, factoryId, Guid.Empty, Guid.Empty);
                AddFactoryInfo(info);
            }
            if ((info.mGo() != null)) {
                throw new Exception("Factory instance is already set and cannot be overwritten.");
            }
            info.wG5(factory);
        }
        /// <summary>
        /// Unlike BuildDialogFilter, a filter qualifies here when it shares any flag with usage, so
        /// zero usage returns an empty list. Returns null only for an unknown ID.
        /// </summary>
        public virtual ICollection GetFactoryDialogFilters(Guid factoryId, FilterUsages usage) {
            kXp info = null;
            if ((factoryInfos.TryGetValue(factoryId, out info) == false)) {
                return null;
            }
            ArrayList result = new ArrayList();
            foreach (IXt filter in info.Filters) {
                if ((filter.Usage & usage) != 0) {
                    result.Add(filter.Filter);
                }
            }
            return result;
        }
        /// <summary>
        /// Prefers the display name, then Name, then an empty string; returns null only when the ID
        /// is unknown.
        /// </summary>
        public virtual string GetFactoryName(Guid factoryId) {
            kXp info = null;
            if ((factoryInfos.TryGetValue(factoryId, out info) == false)) {
                return null;
            }
            string name = info.rGs();
            if ((string.IsNullOrEmpty(name)) == true) {
                name = info.Name;
            }
            if ((name == null)) {
                name = string.Empty;
            }
            return name;
        }
        /// <summary>
        /// Returns Guid.Empty for an unknown ID, which is also what a factory registered in code
        /// without a module reports.
        /// </summary>
        public Guid GetFactoryModuleId(Guid factoryId) {
            kXp info = null;
            if ((factoryInfos.TryGetValue(factoryId, out info) == false)) {
                return Guid.Empty;
            }
            return info.ModuleId;
        }
        /// <summary>
        /// Returns Guid.Empty for an unknown ID, the same as for a description read without a
        /// MainModule value.
        /// </summary>
        public Guid GetFactoryMainModuleId(Guid factoryId) {
            kXp info = null;
            if ((factoryInfos.TryGetValue(factoryId, out info) == false)) {
                return Guid.Empty;
            }
            return info.rGB();
        }
        /// <summary>
        /// Any non-empty moniker that does not end in ")" counts as a file, and nothing checks that
        /// the file exists. For example, "C:\a.sql" is a file and "Output (1)" is not.
        /// </summary>
        public bool IsFileDocument(string moniker) {
            return ((string.IsNullOrEmpty(moniker) == false) && (moniker.EndsWith(")") == false));
        }
        /// <summary>
        /// Ignored for documents not in the list. A reload recomputes hierarchy and node before
        /// DocumentReloaded; any other change raises DocumentChanged.
        /// </summary>
        public void NotifyDocumentChanged(IDocument document, bool reloaded) {
            if ((InnerList.Contains(document) == false)) {
                return;
            }
            if ((reloaded == true)) {
                OnDocumentReloaded(document);
            } else {
                OnDocumentChanged(document);
            }
        }
        /// <summary>
        /// Each accessor loops on Interlocked.CompareExchange until the delegate it combined from
        /// is still the current one, so concurrent subscriptions are not lost. OnInsertComplete
        /// raises this event.
        /// </summary>
        public event DocumentEventHandler DocumentAdded {
            add {
                DocumentEventHandler current = documentAdded;
                DocumentEventHandler expected;
                do {
                    expected = current;
                    DocumentEventHandler updated = ((DocumentEventHandler)(Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref documentAdded, updated, expected);
                } while ((((object)current) != ((object)expected)));
            }
            remove {
                DocumentEventHandler current = documentAdded;
                DocumentEventHandler expected;
                do {
                    expected = current;
                    DocumentEventHandler updated = ((DocumentEventHandler)(Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref documentAdded, updated, expected);
                } while ((((object)current) != ((object)expected)));
            }
        }
        /// <summary>
        /// Same lock-free pattern. SetActiveDocument raises it through OnActiveDocumentChanged,
        /// with this as sender.
        /// </summary>
        public event EventHandler ActiveDocumentChanged {
            add {
                EventHandler current = activeDocumentChanged;
                EventHandler expected;
                do {
                    expected = current;
                    EventHandler updated = ((EventHandler)(Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref activeDocumentChanged, updated, expected);
                } while ((((object)current) != ((object)expected)));
            }
            remove {
                EventHandler current = activeDocumentChanged;
                EventHandler expected;
                do {
                    expected = current;
                    EventHandler updated = ((EventHandler)(Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref activeDocumentChanged, updated, expected);
                } while ((((object)current) != ((object)expected)));
            }
        }
        /// <summary>
        /// Raised by RaiseDocumentClosing, whose handlers all share one ref cancel flag.
        /// </summary>
        public event DocumentClosingEventHandler DocumentClosing {
            add {
                DocumentClosingEventHandler current = documentClosing;
                DocumentClosingEventHandler expected;
                do {
                    expected = current;
                    DocumentClosingEventHandler updated = ((DocumentClosingEventHandler)(Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref documentClosing, updated, expected);
                } while ((((object)current) != ((object)expected)));
            }
            remove {
                DocumentClosingEventHandler current = documentClosing;
                DocumentClosingEventHandler expected;
                do {
                    expected = current;
                    DocumentClosingEventHandler updated = ((DocumentClosingEventHandler)(Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref documentClosing, updated, expected);
                } while ((((object)current) != ((object)expected)));
            }
        }
        /// <summary>
        /// Raised by OnRemoveComplete before the active document and window are cleared.
        /// </summary>
        public event DocumentEventHandler DocumentClosed {
            add {
                DocumentEventHandler current = documentClosed;
                DocumentEventHandler expected;
                do {
                    expected = current;
                    DocumentEventHandler updated = ((DocumentEventHandler)(Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref documentClosed, updated, expected);
                } while ((((object)current) != ((object)expected)));
            }
            remove {
                DocumentEventHandler current = documentClosed;
                DocumentEventHandler expected;
                do {
                    expected = current;
                    DocumentEventHandler updated = ((DocumentEventHandler)(Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref documentClosed, updated, expected);
                } while ((((object)current) != ((object)expected)));
            }
        }
        /// <summary>
        /// Raised for the new active document after the field has been updated.
        /// </summary>
        public event DocumentEventHandler DocumentActivated {
            add {
                DocumentEventHandler current = documentActivated;
                DocumentEventHandler expected;
                do {
                    expected = current;
                    DocumentEventHandler updated = ((DocumentEventHandler)(Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref documentActivated, updated, expected);
                } while ((((object)current) != ((object)expected)));
            }
            remove {
                DocumentEventHandler current = documentActivated;
                DocumentEventHandler expected;
                do {
                    expected = current;
                    DocumentEventHandler updated = ((DocumentEventHandler)(Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref documentActivated, updated, expected);
                } while ((((object)current) != ((object)expected)));
            }
        }
        /// <summary>
        /// Raised for the previous document, before DocumentActivated.
        /// </summary>
        public event DocumentEventHandler DocumentDeactivated {
            add {
                DocumentEventHandler current = documentDeactivated;
                DocumentEventHandler expected;
                do {
                    expected = current;
                    DocumentEventHandler updated = ((DocumentEventHandler)(Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref documentDeactivated, updated, expected);
                } while ((((object)current) != ((object)expected)));
            }
            remove {
                DocumentEventHandler current = documentDeactivated;
                DocumentEventHandler expected;
                do {
                    expected = current;
                    DocumentEventHandler updated = ((DocumentEventHandler)(Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref documentDeactivated, updated, expected);
                } while ((((object)current) != ((object)expected)));
            }
        }
        /// <summary>
        /// Raised by OnDocumentSaving, which stops at the first subscriber that cancels.
        /// </summary>
        public event DocumentSavingEventHandler DocumentSaving {
            add {
                DocumentSavingEventHandler current = documentSaving;
                DocumentSavingEventHandler expected;
                do {
                    expected = current;
                    DocumentSavingEventHandler updated = ((DocumentSavingEventHandler)(Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref documentSaving, updated, expected);
                } while ((((object)current) != ((object)expected)));
            }
            remove {
                DocumentSavingEventHandler current = documentSaving;
                DocumentSavingEventHandler expected;
                do {
                    expected = current;
                    DocumentSavingEventHandler updated = ((DocumentSavingEventHandler)(Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref documentSaving, updated, expected);
                } while ((((object)current) != ((object)expected)));
            }
        }
        /// <summary>
        /// Raised by OnDocumentSaved with the document and the file name.
        /// </summary>
        public event DocumentSavedEventHandler DocumentSaved {
            add {
                DocumentSavedEventHandler current = documentSaved;
                DocumentSavedEventHandler expected;
                do {
                    expected = current;
                    DocumentSavedEventHandler updated = ((DocumentSavedEventHandler)(Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref documentSaved, updated, expected);
                } while ((((object)current) != ((object)expected)));
            }
            remove {
                DocumentSavedEventHandler current = documentSaved;
                DocumentSavedEventHandler expected;
                do {
                    expected = current;
                    DocumentSavedEventHandler updated = ((DocumentSavedEventHandler)(Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref documentSaved, updated, expected);
                } while ((((object)current) != ((object)expected)));
            }
        }
        /// <summary>
        /// Raised by NotifyDocumentChanged for changes that are not reloads.
        /// </summary>
        public event DocumentEventHandler DocumentChanged {
            add {
                DocumentEventHandler current = documentChanged;
                DocumentEventHandler expected;
                do {
                    expected = current;
                    DocumentEventHandler updated = ((DocumentEventHandler)(Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref documentChanged, updated, expected);
                } while ((((object)current) != ((object)expected)));
            }
            remove {
                DocumentEventHandler current = documentChanged;
                DocumentEventHandler expected;
                do {
                    expected = current;
                    DocumentEventHandler updated = ((DocumentEventHandler)(Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref documentChanged, updated, expected);
                } while ((((object)current) != ((object)expected)));
            }
        }
        /// <summary>
        /// Raised after OnDocumentReloaded has recomputed the hierarchy and node.
        /// </summary>
        public event DocumentEventHandler DocumentReloaded {
            add {
                DocumentEventHandler current = documentReloaded;
                DocumentEventHandler expected;
                do {
                    expected = current;
                    DocumentEventHandler updated = ((DocumentEventHandler)(Delegate.Combine(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref documentReloaded, updated, expected);
                } while ((((object)current) != ((object)expected)));
            }
            remove {
                DocumentEventHandler current = documentReloaded;
                DocumentEventHandler expected;
                do {
                    expected = current;
                    DocumentEventHandler updated = ((DocumentEventHandler)(Delegate.Remove(expected, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref documentReloaded, updated, expected);
                } while ((((object)current) != ((object)expected)));
            }
        }
        /// <summary>
        /// Removing a newly created delegate works because delegates with the same target and
        /// method compare equal. initialized is not reset here, so a later LoadFromCache does not
        /// subscribe again.
        /// </summary>
        public virtual void Unload() {
            if ((GetFileChangeService() != null)) {
                GetFileChangeService().FileChanged -= new FileSystemEventHandler(OnFileChanged);
            }
        }
    }
}
