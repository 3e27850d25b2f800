/*
 * Keeps the list of open documents and a registry of document factories, indexed by factory id and
 * by file extension, that decide which editor opens a moniker. SaveToCache reads factory metadata
 * from the machine registry and writes it to a stream. LoadFromCache reads it back through
 * AddFactoryInfo, which builds the extension index, and on its first call runs Initialize to
 * subscribe to file-change notifications. CreateDocument first reuses or closes an already open
 * document with the same moniker, then tries candidate factories in priority order until one
 * returns a document. Adding and removing documents registers and unregisters their files with the
 * file-change service, so outside edits are queued and the user is asked whether to reload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Security;
using Devart.Shell.Common;
using Devart.Shell.Wizard;
using Microsoft.Win32;
using Devart.Shell.Common.Utils;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using SR = Devart.Shell.ShellSR;

namespace Devart.Shell
{
    abstract partial class AbstractDocumentService : CollectionBase, IDocumentService, ICacheable
    {
        #region Const

        /// <summary>
        /// Key in factoriesByExtension for factories that accept any file; GetFactoryList appends
        /// their entries after the extension-specific ones unless the caller excludes universal
        /// factories.
        /// </summary>
        public const string AllFilesExtension = "*";
        /// <summary>
        /// Key in factoriesByExtension for factories of monikers that IsFileDocument rejects, so
        /// non-file documents get their own candidate list.
        /// </summary>
        public const string NonFilesExtension = ".";

        #endregion

        #region Events

        /// <summary>
        /// Event, occurring when document added.
        /// </summary>
        public event DocumentEventHandler DocumentAdded;

        /// <summary>
        /// Event, occurring when ActiveDocument property value changed.
        /// </summary>
        public event EventHandler ActiveDocumentChanged;

        /// <summary>
        /// Event, occurring when document is closing.
        /// </summary>
        public event DocumentClosingEventHandler DocumentClosing;
        
        /// <summary>
        /// Event, occurring when document closed.
        /// </summary>
        public event DocumentEventHandler DocumentClosed;

        /// <summary>
        /// Event, occurring when document activated.
        /// </summary>
        public event DocumentEventHandler DocumentActivated;

        /// <summary>
        /// Event, occurring when document deactivated.
        /// </summary>
        public event DocumentEventHandler DocumentDeactivated;

        /// <summary>
        /// Event, occurring when document is being saved.
        /// </summary>
        public event DocumentSavingEventHandler DocumentSaving;

        /// <summary>
        /// Event, occurring when document is saved.
        /// </summary>
        public event DocumentSavedEventHandler DocumentSaved;

        /// <summary>
        /// Event, occurring when document changed.
        /// </summary>
        public event DocumentEventHandler DocumentChanged;

        /// <summary>
        /// Event, occurring when document reloaded.
        /// </summary>
        public event DocumentEventHandler DocumentReloaded;

        #endregion

        #region Private Fields
        
        /// <summary>
        /// Changed only through SetActiveDocument, which raises the deactivation and activation
        /// events around the change.
        /// </summary>
        protected IDocument activeDocument;
        /// <summary>
        /// Holds the last value given to ActiveDocument while UpdateCount is above zero;
        /// SetActiveDocument clears it whenever the active document really changes.
        /// </summary>
        protected IDocument delayedActiveDocument;

        /// <summary>
        /// Factory metadata keyed by factory id; the Factory instance inside each entry starts out
        /// null and GetFactory fills it in on first use.
        /// </summary>
        protected Dictionary<Guid, DocumentFactoryInfo> documentFactories = new Dictionary<Guid, DocumentFactoryInfo>();
        /// <summary>
        /// Extension to candidate factories, compared case-insensitively so "SQL" and "sql" share
        /// one list; AddFactoryExtension keeps each list in ascending priority order.
        /// </summary>
        protected Dictionary<string, List<FactoryIdWithPriority>> factoriesByExtension = new Dictionary<string, List<FactoryIdWithPriority>>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Makes sure Initialize runs only once, however many times LoadFromCache is called.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Re-entrancy guard for OnFileChanged: while the queue is being drained, and a dialog may
        /// be open, new events are only queued.
        /// </summary>
        private bool busy;
        /// <summary>
        /// Synchronized wrapper over fileEvents, created on the first drain and reused afterwards.
        /// </summary>
        private ArrayList fileEventsSync;
        
        /// <summary>
        /// Button order is meaningful: OnFileChanged treats index 0 as reload, 1 as reload all
        /// without asking, 2 as skip, and 3 as skip the rest.
        /// </summary>
        private string[] fileChangeButtons = new string[] { GlossaryRes.YesButton, GlossaryRes.YesToAllButton, 
            GlossaryRes.NoButton, GlossaryRes.NoToAllButton };
        /// <summary>
        /// Queue of pending FileSystemEventArgs; only events for files of open documents are
        /// queued.
        /// </summary>
        private ArrayList fileEvents = new ArrayList();
        #endregion

        #region Properties

        /// <summary>
        /// Resolved once in the constructor; every use checks for null, so without this service no
        /// files are watched.
        /// </summary>
        protected IFileChangeService FileChangeService { get; private set; }
        /// <summary>
        /// While above zero, assignments to ActiveDocument go to delayedActiveDocument instead of
        /// raising activation events.
        /// </summary>
        protected int UpdateCount { get; set; }

        #endregion

        #region Constructors / Destructors

        public AbstractDocumentService()
        {
            this.FileChangeService = ServiceManager.GetService<IFileChangeService>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Goes through CollectionBase.List, so OnInsertComplete runs afterwards and starts
        /// watching the file and raises DocumentAdded.
        /// </summary>
        public int Add(IDocument document)
        {
            return this.List.Add(document);
        }

        /// <summary>
        /// Matches by reference and removes only the first match; returns 0 when removed and -1
        /// when not found. RemoveAt triggers OnRemoveComplete, which raises DocumentClosed.
        /// </summary>
        public int Remove(IDocument document)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i] == document)
                {
                    this.RemoveAt(i);
                    return 0;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns null for an unknown id. Otherwise resolves the instance lazily and caches it in
        /// info: it loads the owning module, asks that module for a service keyed by the factory
        /// id, then falls back to the global service manager. If both fail it throws
        /// OperationCanceledException, which escapes to callers such as CreateDocument and stops
        /// the open instead of moving to the next factory.
        /// </summary>
        public IDocumentFactory GetFactory(Guid factoryId)
        {
            DocumentFactoryInfo info = null;
            documentFactories.TryGetValue(factoryId, out info);
            if (info == null)
                return null;
            if (info.Factory == null)
            {
                IModule module = ServiceManager.Modules.LoadModule(info.ModuleId);
                // The repeated null check lets a factory set during LoadModule take precedence
                // over both lookups below.
                if (info.Factory == null && module != null)
                    info.Factory = module.GetService(factoryId) as IDocumentFactory;
                if (info.Factory == null)
                    info.Factory = ServiceManager.GetService(factoryId) as IDocumentFactory;

                if (info.Factory == null)
                    throw new OperationCanceledException(); // Prevents document opening
            }

            return info.Factory;
        }

        /// <summary>
        /// Every registered factory id, in dictionary order, whether or not its instance has been
        /// created yet.
        /// </summary>
        public Guid[] GetFactoryList()
        {
            List<Guid> result = new List<Guid>(documentFactories.Keys);
            return result.ToArray();
        }

        /// <summary>
        /// Builds the ordered candidate list for a moniker. A non-file moniker uses the "." list; a
        /// file moniker uses its extension's list followed by the "*" list unless excluded. For
        /// example "C:\db\q.sql" looks up "sql" and then "*". The combined list is sorted and
        /// reduced to ids; null is returned when nothing matches.
        /// </summary>
        public Guid[] GetFactoryList(string moniker, bool excludeUniversalFactories)
        {
            bool isFileDocument = false;
            List<FactoryIdWithPriority> list = null;
            string extension = String.Empty;
            if (!String.IsNullOrEmpty(moniker) && IsFileDocument(moniker))
            {
                try
                {
                    // If Path throws on a malformed path, the catch leaves isFileDocument false
                    // and the moniker falls back to the non-file list. A file name containing
                    // Constants.InvalidCharacters still counts as a file, but with an empty
                    // extension key.
                    string fileName = Path.GetFileName(moniker);
                    if (fileName.IndexOfAny(Constants.InvalidCharacters) < 0)
                        extension = Path.GetExtension(fileName).TrimStart(new char[] { '.' });
                    isFileDocument = true;
                }
                catch { }
            }

            if (!isFileDocument)
            {
                // A missing "." entry leaves list null, so the method returns null.
                factoriesByExtension.TryGetValue(NonFilesExtension, out list);
            }
            else
            {
                // Join lists of factory IDs, adding universal IDs to the end
                list = new List<FactoryIdWithPriority>();
                List<FactoryIdWithPriority> extList = null;
                if (factoriesByExtension.TryGetValue(extension, out extList))
                    list.AddRange(extList);

                if (!excludeUniversalFactories && factoriesByExtension.TryGetValue(AllFilesExtension, out extList))
                    list.AddRange(extList);
            }

            // Sort list by priorities
            if (list != null && list.Count > 0)
            {
                // Sorting after the join means the final order comes from FactoryComparer, not
                // from the order the two lists were appended in.
                list.Sort(new FactoryComparer());

                List<Guid> guidList = new List<Guid>();
                foreach (FactoryIdWithPriority o in list)
                    guidList.Add(o.FactoryId);

                return guidList.ToArray();
            }
            // Null rather than an empty array; CreateDocument treats null and empty the same way.
            return null;
        }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "guid"), SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", MessageId = "Devart.Shell.DocumentFactoryInfo")]
        internal DocumentFactoryInfo GetFactoryInfo(Guid factoryId)
        {
            DocumentFactoryInfo info = null;
            documentFactories.TryGetValue(factoryId, out info);
            return info;
        }

        /// <summary>
        /// Builds a Windows Forms dialog filter string of "description|pattern" pairs. Registered
        /// filters are ordered by DisplayPosition, and when two share a position the first one
        /// enumerated wins. AnyFileFilter is always added last. With ProjectFilter in the mask, the
        /// pattern halves of all project-flagged filters, plus the project extensions, are merged
        /// under GenericFileFilter and placed before everything else.
        /// </summary>
        public string GetOpenDialogFilter(FilterUsages usageMask)
        {
            StringBuilder stringBuilder = new StringBuilder();
            int filterCount = 0;
            StringBuilder projectFilterBuilder = new StringBuilder();
            // ProjectFilter is removed from the mask so regular filters do not also have to carry
            // that bit to be listed.
            bool withProjectFilter = (usageMask & FilterUsages.ProjectFilter) == FilterUsages.ProjectFilter;
            if (withProjectFilter)
            {
                usageMask &= ~FilterUsages.ProjectFilter;
            }
            SortedList<int, string> list = new SortedList<int, string>();
            foreach (DocumentFactoryInfo info in this.documentFactories.Values)
            {
                foreach (DialogFilter filter in info.Filters)
                {
                    // Position just past the first '|', the start of the pattern; for "SQL
                    // files|*.sql" it is 10, giving "*.sql". A filter without '|' yields 0 and is
                    // ignored completely.
                    int length = filter.Filter.IndexOf('|') + 1;
                    if (length != 0)
                    {
                        // Every bit left in the mask must be present in the filter's Usage; with
                        // an empty mask every filter passes this test.
                        if (((filter.Usage & usageMask) == usageMask) && !list.ContainsKey(filter.DisplayPosition))
                        {
                            list.Add(filter.DisplayPosition, filter.Filter);
                        }
                        if (withProjectFilter && ((filter.Usage & FilterUsages.ProjectFilter) == FilterUsages.ProjectFilter))
                        {
                            // The first project pattern opens the group with its description;
                            // later ones are joined with ';' into the same pattern field.
                            if (projectFilterBuilder.Length == 0)
                            {
                                projectFilterBuilder.Append(GlossaryRes.GenericFileFilter).Append("|");
                            }
                            else
                            {
                                projectFilterBuilder.Append(";");
                            }
                            projectFilterBuilder.Append(filter.Filter.Substring(length));
                        }
                    }
                }
            }
            foreach (string filterText in list.Values)
            {
                if (filterCount != 0)
                {
                    stringBuilder.Append("|");
                }
                stringBuilder.Append(filterText);
                filterCount++;
            }
            // Separator needed only when at least one registered filter came before the any-file
            // entry.
            if (filterCount != 0)
            {
                stringBuilder.Append("|");
            }
            stringBuilder.Append(GlossaryRes.AnyFileFilter);
            // The project service is optional; without it no project extensions are added.
            IProjectService projects = ServiceManager.IsServiceRegistered<IProjectService>() ? ServiceManager.Projects : null;
            if (projects != null)
            {
                IList<string> projectExtensions = projects.GetProjectExtensions(Guid.Empty);
                if (projectExtensions != null)
                {
                    foreach (string extension in projectExtensions)
                    {
                        // With the project group, extensions join its pattern with ';'. Without it
                        // they are separated by '|' and get no GenericFileFilter heading, so each
                        // one becomes its own field of the filter string.
                        if (projectFilterBuilder.Length > 0)
                        {
                            projectFilterBuilder.Append(withProjectFilter ? ";" : "|");
                        }
                        else if (withProjectFilter)
                        {
                            projectFilterBuilder.Append(GlossaryRes.GenericFileFilter).Append("|");
                        }
                        projectFilterBuilder.Append(extension);
                    }
                }
            }
            if (projectFilterBuilder.Length > 0)
            {
                // The project part goes first, joined to the regular filters by '|'.
                return projectFilterBuilder.Append("|").Append(stringBuilder).ToString();
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// The old moniker lets handlers tell a save-as or rename from a plain save.
        /// </summary>
        internal virtual void OnDocumentSaved(IDocument document, string oldMoniker)
        {
            if (DocumentSaved != null)
                DocumentSaved(document, oldMoniker);
        }

        /// <summary>
        /// Every handler sees the same ref flag, so any of them can set it and a later one can
        /// clear it; the return value is true when closing should be cancelled.
        /// </summary>
        internal bool OnDocumentClosing(IDocument document)
        {
            bool canceled = false;
            if (DocumentClosing != null)
                DocumentClosing(document, ref canceled);
            return canceled;
        }

        /// <summary>
        /// Runs once, from the first LoadFromCache; Unload undoes this subscription.
        /// </summary>
        protected virtual void Initialize()
        {
            if (this.FileChangeService != null)
            {
                this.FileChangeService.FileChanged += OnFileChanged;
            }
        }

        /// <summary>
        /// Only documents that implement IPersistFileFormat and are already on disk (not IsNew)
        /// have their files watched. Exceptions from DocumentAdded handlers go to HandleException,
        /// so the document stays in the list.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            IDocument doc = (IDocument)value;
            if (this.FileChangeService != null && doc is IPersistFileFormat && !doc.IsNew)
                this.FileChangeService.AddFile(((IPersistFileFormat)doc).FileName);

            try
            {
                if (DocumentAdded != null)
                    DocumentAdded(doc);
            }
            catch (Exception e)
            {
                ServiceManager.HandleException(this, e);
            }
        }

        /// <summary>
        /// DocumentClosed is raised before any cleanup. When the last document leaves,
        /// ActiveDocument is cleared, and the active window too if it was this document's. The
        /// property browser is then refreshed and the file is no longer watched.
        /// </summary>
        protected override void OnRemoveComplete(int index, object value)
        {
            IDocument doc = (IDocument)value;
            OnDocumentClosed(doc);
            if (Count == 0)
            {
                ActiveDocument = null;
                if (ServiceManager.Windows.ActiveWindow == doc.Window)
                    ServiceManager.Windows.ActiveWindow = null;
            }

            IPropertyBrowserService propertyBrowser = ServiceManager.TryGetService<IPropertyBrowserService>();
            if (propertyBrowser != null)
                propertyBrowser.UpdateSelectedObject(false);

            if (this.FileChangeService != null && doc is IPersistFileFormat && !doc.IsNew)
                this.FileChangeService.RemoveFile(((IPersistFileFormat)doc).FileName);
        }

        /// <summary>
        /// Does nothing when the same reference is assigned. The field is updated before the events
        /// fire, so handlers already see the new value. Deactivation of the old document comes
        /// before activation of the new one, and the pending delayed value is dropped before
        /// ActiveDocumentChanged.
        /// </summary>
        protected void SetActiveDocument(IDocument value)
        {
            if (activeDocument != value)
            {
                IDocument currentActiveDocument = activeDocument;
                activeDocument = value;
                if (currentActiveDocument != null)
                    OnDocumentDeactivated(currentActiveDocument);
                if (activeDocument != null)
                    OnDocumentActivated(activeDocument);

                delayedActiveDocument = null;

                OnActiveDocumentChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Hook for subclasses to adjust the hierarchy and item for a moniker; the base leaves both
        /// arguments unchanged.
        /// </summary>
        protected virtual void VerifyDocumentHierarchy(string moniker, ref IHierarchy hierarchy, ref INode item)
        {
        }

        #endregion

        #region Protected Virtual Methods

        protected virtual void OnActiveDocumentChanged(EventArgs e)
        {
            if (ActiveDocumentChanged != null)
                ActiveDocumentChanged(this, e);
        }

        protected virtual void OnDocumentActivated(IDocument document)
        {
            if (DocumentActivated != null)
                DocumentActivated(document);
        }

        protected virtual void OnDocumentClosed(IDocument document)
        {
            if (DocumentClosed != null)
                DocumentClosed(document);
        }

        protected virtual void OnDocumentDeactivated(IDocument document)
        {
            if (DocumentDeactivated != null)
                DocumentDeactivated(document);
        }

        /// <summary>
        /// Walks the invocation list by hand so it can stop at the first handler that cancels.
        /// saveOptions and targetMoniker are ref, so changes made by one handler are seen by the
        /// next and by the caller.
        /// </summary>
        protected virtual bool OnDocumentSaving(IDocument document, ref SaveOptions saveOptions, ref string targetMoniker)
        {
            bool cancel = false;
            DocumentSavingEventHandler handler = DocumentSaving;
            if (handler != null)
            {
                Delegate[] docSavingHandlers = handler.GetInvocationList();
                foreach (DocumentSavingEventHandler eventHandler in docSavingHandlers)
                {
                    eventHandler(document, ref saveOptions, ref targetMoniker, ref cancel);
                    if (cancel)
                        break;
                }
            }
            return cancel;
        }

        protected virtual void OnDocumentChanged(IDocument document)
        {
            if (DocumentChanged != null)
                DocumentChanged(document);
        }

        /// <summary>
        /// Hierarchy and item are recomputed from nulls; with the base no-op
        /// VerifyDocumentHierarchy both end up null on the document.
        /// </summary>
        protected virtual void OnDocumentReloaded(IDocument document)
        {
            IHierarchy hierarchy = null;
            INode item = null;
            VerifyDocumentHierarchy(document.Moniker, ref hierarchy, ref item);
            document.Hierarchy = hierarchy;
            document.Item = item;

            if (DocumentReloaded != null)
                DocumentReloaded(document);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// An explicit factory id skips the extension lookup and yields a one-element list, without
        /// checking that the id is registered; otherwise the result may be null.
        /// </summary>
        private IList<Guid> InternalGetFactoryList(string moniker, Guid factoryId, bool excludeUniversalFactories)
        {
            if (factoryId != Guid.Empty)
            {
                List<Guid> result = new List<Guid>();
                result.Add(factoryId);
                return result;
            }
            return GetFactoryList(moniker, excludeUniversalFactories);
        }

        /// <summary>
        /// Reads factory metadata from the Editors key under the shell's LocalMachine root. Each
        /// subkey name must parse as a GUID, and its "Module" value must name a registered module,
        /// or the subkey is skipped; each failure is traced and the loop goes on. Entries go into
        /// documentFactories only and replace any entry with the same id; factoriesByExtension is
        /// filled only by AddFactoryInfo.
        /// </summary>
        private void LoadRegistryInfo()
        {
            RegistryKey editors = null;
            try
            {
                editors = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + "Editors", false);
            }
            catch (Exception e)
            {
                Tracer.WriteException(e);
            }
            if (editors == null)
                return;
            string[] editorKeys = null;
            try
            {
                editorKeys = editors.GetSubKeyNames();
            }
            catch (Exception e)
            {
                Tracer.WriteException(e);
            }
            try
            {
                if (editorKeys != null)
                {
                    // Load information about each factory
                    foreach (string factoryIdStr in editorKeys)
                    {
                        Guid factoryId = Guid.Empty;
                        try
                        {
                            // Non-GUID subkey names throw here, leave factoryId empty, and are
                            // skipped below.
                            factoryId = new Guid(factoryIdStr);
                        }
                        catch (Exception e)
                        {
                            Tracer.WriteException(e);
                        }
                        if (factoryId == Guid.Empty)
                            continue;

                        RegistryKey info = null;
                        try
                        {
                            info = editors.OpenSubKey(factoryIdStr, false);
                        }
                        catch (Exception e)
                        {
                            Tracer.WriteException(e);
                        }
                        if (info == null)
                            continue;

                        try
                        {
                            Guid moduleId = Guid.Empty;
                            try
                            {
                                // A missing value gives "", and a non-string value gives null
                                // through "as"; both make the Guid constructor throw, leaving
                                // moduleId empty so the factory is skipped.
                                moduleId = new Guid(info.GetValue("Module", String.Empty) as string);
                            }
                            catch (Exception e)
                            {
                                Tracer.WriteException(e);
                            }
                            if (moduleId == Guid.Empty || !ServiceManager.Modules.IsModuleRegistered(moduleId))
                                continue;

                            // MainModule is optional; absent or malformed values leave Guid.Empty.
                            Guid mainModuleId = Guid.Empty;
                            try
                            {
                                string strMainModuleId = info.GetValue("MainModule", String.Empty) as string;
                                if (!String.IsNullOrEmpty(strMainModuleId))
                                    mainModuleId = new Guid(strMainModuleId);
                            }
                            catch (Exception e)
                            {
                                Tracer.WriteException(e);
                            }

                            // Passing null reads the key's default value, used as the plain name
                            // and as the fallback for the localized name.
                            string name = info.GetValue(null, null) as string;
                            string localizedName = MiscUtils.GetStringResource(info, "Name", name);

                            DocumentFactoryInfo factoryInfo = new DocumentFactoryInfo(name, localizedName, factoryId, moduleId, mainModuleId);
                            documentFactories[factoryId] = factoryInfo;

                            // Collect file extensions
                            RegistryKey extInfo = null;
                            try
                            {
                                extInfo = info.OpenSubKey("Extensions", false);
                            }
                            catch (Exception e2)
                            {
                                Tracer.WriteException(e2);
                            }
                            if (extInfo != null)
                            {
                                try
                                {
                                    string[] extensions = null;
                                    try
                                    {
                                        extensions = extInfo.GetValueNames();
                                    }
                                    catch (Exception e2)
                                    {
                                        Tracer.WriteException(e2);
                                    }
                                    if (extensions != null)
                                        foreach (string ext in extensions)
                                        {
                                            // Int32.MaxValue is the lowest priority, since
                                            // AddFactoryExtension sorts ascending; a value that is
                                            // not a DWORD fails the cast and keeps this default.
                                            int priority = Int32.MaxValue;
                                            try
                                            {
                                                priority = (int)extInfo.GetValue(ext, priority);
                                            }
                                            catch
                                            {
                                            }

                                            factoryInfo.AddExtension(ext, priority);
                                        }
                                }
                                finally
                                {
                                    extInfo.Close();
                                }
                            }

                            // Collect filters
                            RegistryKey filterInfo = null;
                            try
                            {
                                filterInfo = info.OpenSubKey("Filters", false);
                            }
                            catch (Exception e2)
                            {
                                Tracer.WriteException(e2);
                            }
                            if (filterInfo != null)
                            {
                                try
                                {
                                    string[] filterLocations = null;
                                    try
                                    {
                                        filterLocations = filterInfo.GetSubKeyNames();
                                    }
                                    catch (Exception e2)
                                    {
                                        Tracer.WriteException(e2);
                                    }
                                    if (filterLocations != null)
                                    {
                                        foreach (string filterLocation in filterLocations)
                                        {
                                            RegistryKey filterLocationInfo = null;
                                            try
                                            {
                                                filterLocationInfo = filterInfo.OpenSubKey(filterLocation, false);
                                            }
                                            catch (Exception e2)
                                            {
                                                Tracer.WriteException(e2);
                                            }
                                            if (filterLocationInfo != null)
                                            {
                                                try
                                                {
                                                    // A filter without text is skipped entirely, along
                                                    // with its priority and usage.
                                                    string filter = MiscUtils.GetStringResource(filterLocationInfo, "Filter", null);
                                                    if (!String.IsNullOrEmpty(filter))
                                                    {
                                                        int priority = Int32.MaxValue;
                                                        // A missing Usage leaves 0, so GetOpenDialogFilter
                                                        // lists the filter only when called with an empty
                                                        // mask, and GetFactoryDialogFilters never returns
                                                        // it.
                                                        int usage = 0;
                                                        try
                                                        {
                                                            priority = (int)filterLocationInfo.GetValue("DisplayPriority", priority);
                                                        }
                                                        catch { }
                                                        try
                                                        {
                                                            usage = (int)filterLocationInfo.GetValue("Usage", usage);
                                                        }
                                                        catch { }

                                                        factoryInfo.AddFilter(filter, priority, (FilterUsages)usage);
                                                    }
                                                }
                                                finally
                                                {
                                                    filterLocationInfo.Close();
                                                }
                                            }
                                        }
                                    }
                                }
                                finally
                                {
                                    filterInfo.Close();
                                }
                            }
                        }
                        finally
                        {
                            info.Close();
                        }
                    }
                }
            }
            finally
            {
                editors.Close();
            }
        }

        /// <summary>
        /// Drops, without error, a factory whose module is not registered; an empty module id, as
        /// RegisterDocumentFactory uses, passes. A duplicate id throws, so loading the same data
        /// twice needs DiscardLoadedData in between.
        /// </summary>
        private void AddFactoryInfo(DocumentFactoryInfo info)
        {
            if (info.ModuleId != Guid.Empty && !ServiceManager.Modules.IsModuleRegistered(info.ModuleId))
                return;

            if (documentFactories.ContainsKey(info.FactoryId))
                throw new ArgumentException("Another factory with the same ID is already registered.");
            documentFactories.Add(info.FactoryId, info);

            foreach (FactoryExtension fext in info.Extensions)
            {
                // Lowercased before use as a key, even though the dictionary already ignores case.
                string ext = fext.Extension.ToLower();
                List<FactoryIdWithPriority> list = null;
                if (!factoriesByExtension.TryGetValue(ext, out list))
                    factoriesByExtension.Add(ext, list = new List<FactoryIdWithPriority>());
                AddFactoryExtension(list, info.FactoryId, fext.Priority);
            }
        }

        /// <summary>
        /// Inserts before the first entry whose priority is not lower, keeping the list ascending.
        /// With priorities [10, 20] a new 20 stops at index 1, giving [10, new 20, old 20], so
        /// among equal priorities the later addition comes first.
        /// </summary>
        private void AddFactoryExtension(List<FactoryIdWithPriority> list, Guid factoryId, int extPriority)
        {
            // We dont care about performance of sorting during the initialization process, because the list is short, 
            //  whereas during normal operation the list is sorted by GetFactoryList.
            int i = 0;
            while (i < list.Count && extPriority > list[i].Priority)
                i++;

            list.Insert(i, new FactoryIdWithPriority(factoryId, extPriority));
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Events for files that no open document has, compared by full path ignoring case, are
        /// dropped. Others are queued and drained in order. defIndex holds the last answer: 0 or 2
        /// ask again, and the answer becomes the next default button; 1 reloads without asking; 3
        /// and -1 skip. For example, three queued events and "Yes to all" on the first reload all
        /// three with one dialog.
        /// </summary>
        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            bool needProcess = false;
            foreach (IDocument doc in this)
            {
                if (IsFileDocument(doc.Moniker) && String.Compare(Path.GetFullPath(doc.Moniker), e.FullPath,
                    true) == 0)
                {
                    needProcess = true;
                    break;
                }
            }
            if (!needProcess)
                return;

            // Queued before the busy check, so an event that arrives during a dialog is picked up
            // by the loop already running.
            fileEvents.Add(e);
            if (busy)
                return;
            try
            {
                busy = true;
                if (fileEventsSync == null)
                    fileEventsSync = ArrayList.Synchronized(fileEvents);
                int defIndex = 0;
                while (fileEventsSync.Count > 0)
                {
                    try
                    {
                        FileSystemEventArgs fse = (FileSystemEventArgs)(fileEventsSync[0]);
                        // The continue still runs the finally block, so null entries and skipped
                        // events are removed and the loop cannot spin.
                        if (fse == null)
                            continue;
                        switch (defIndex)
                        {
                            case -1: // the events were cancelled
                                continue;

                            case 0: // ask the user
                            case 2:
                                defIndex = AskFileEnvent(fse.FullPath, defIndex);
                                if (defIndex == 0 || defIndex == 1)
                                    ReloadByFileEvent(fse.FullPath);
                                break;

                            case 1: // do not display dialog to ask user, perform previous action
                                {
                                    ReloadByFileEvent(fse.FullPath);
                                    break; // reload the document
                                }

                            case 3:// do not display dialog to ask user, perform previous action
                                break;
                        }
                    }
                    finally
                    {
                        fileEventsSync.RemoveAt(0);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                busy = false;
            }
        }

        /// <summary>
        /// The message is the path, a blank line, the outside-modification notice and the reload
        /// question; the result is the chosen button index, and defaultIndex picks the preselected
        /// button.
        /// </summary>
        private int AskFileEnvent(string fileName, int defaultIndex)
        {
            StringBuilder modifDescrip = new StringBuilder(fileName);            
            modifDescrip.AppendLine().AppendLine();  // formating for better look
            modifDescrip.Append(SR.OutsideEditorFileModification);
            modifDescrip.AppendLine();
            modifDescrip.Append(SR.ReloadQuestion);
            return ServiceManager.Messages.ShowCustomMessage(null, modifDescrip.ToString(), null, fileChangeButtons,
                defaultIndex, 2, MessageBoxIcon.Question);
        }

        /// <summary>
        /// Reloads every open document whose file matches, so several documents on one file all
        /// reload; one document's failure goes to HandleException and the rest still reload.
        /// </summary>
        private void ReloadByFileEvent(string fileName)
        {
            for (int i = 0; i < Count; i++)
            {

                IPersistFileFormat persist = this[i] as IPersistFileFormat;
                if (persist != null && !String.IsNullOrEmpty(persist.FileName) &&
                    String.Compare(Path.GetFullPath(persist.FileName), fileName, true) == 0)
                    try
                    {
                        ((IDocument)persist).Reload(persist.FileName);
                    }
                    catch (Exception e)
                    {
                        ServiceManager.HandleException(this, e);
                    }
            }
        }
        #endregion
        #region Internal Overrides

        /// <summary>
        /// Disposes factory instances that were created and empties both indexes; open documents
        /// are untouched. initialized stays true, so a later LoadFromCache does not subscribe
        /// again.
        /// </summary>
        public void DiscardLoadedData()
        {
            foreach (DocumentFactoryInfo info in documentFactories.Values)
                if (info.Factory is IDisposable)
                    ((IDisposable)info.Factory).Dispose();
            documentFactories.Clear();
            factoriesByExtension.Clear();
        }

        /// <summary>
        /// Reads exactly what SaveToCache writes: a count, then per factory three GUIDs, two
        /// strings, an extension count with string and int pairs, and a filter count with string,
        /// int and int triples. Entries go through AddFactoryInfo, so unregistered modules are
        /// dropped and duplicate ids throw.
        /// </summary>
        public void LoadFromCache(Stream stream)
        {
            {
                int factoryInfosCount = StreamHelper.ReadInt(stream);
                for (int factoryIndex = 0; factoryIndex < factoryInfosCount; factoryIndex++)
                {
                    Guid factoryId = StreamHelper.ReadGuid(stream);
                    Guid moduleId = StreamHelper.ReadGuid(stream);
                    Guid mainModuleId = StreamHelper.ReadGuid(stream);
                    string name = StreamHelper.ReadString(stream);
                    string localizedName = StreamHelper.ReadString(stream);
                    DocumentFactoryInfo info = new DocumentFactoryInfo(name, localizedName, factoryId, moduleId, mainModuleId);

                    int extCount = StreamHelper.ReadInt(stream);
                    for (int extIndex = 0; extIndex < extCount; extIndex++)
                    {
                        string ext = StreamHelper.ReadString(stream);
                        int priority = StreamHelper.ReadInt(stream);
                        info.AddExtension(ext, priority);
                    }

                    int filterCount = StreamHelper.ReadInt(stream);
                    for (int filterIndex = 0; filterIndex < filterCount; filterIndex++)
                    {
                        string filter = StreamHelper.ReadString(stream);
                        // The value SaveToCache wrote from DisplayPosition comes back as
                        // AddFilter's priority argument.
                        int priority = StreamHelper.ReadInt(stream);
                        FilterUsages usage = (FilterUsages)StreamHelper.ReadInt(stream);
                        info.AddFilter(filter, priority, usage);
                    }

                    this.AddFactoryInfo(info);
                }
            }
            if (!initialized)
            {
                initialized = true;
                this.Initialize();
            }
        }

        /// <summary>
        /// Refreshes documentFactories from the registry first, then writes every entry it holds in
        /// the layout LoadFromCache expects.
        /// </summary>
        public void SaveToCache(Stream stream)
        {
            // Load information about file factories from the registry and save it into cache
            LoadRegistryInfo();

            ICollection factoryInfoCollection = documentFactories.Values;
            StreamHelper.WriteInt(stream, factoryInfoCollection.Count);
            foreach (DocumentFactoryInfo info in documentFactories.Values)
            {
                StreamHelper.WriteGuid(stream, info.FactoryId);
                StreamHelper.WriteGuid(stream, info.ModuleId);
                StreamHelper.WriteGuid(stream, info.MainModuleId);
                StreamHelper.WriteString(stream, info.Name);
                StreamHelper.WriteString(stream, info.LocalizedName);

                StreamHelper.WriteInt(stream, info.Extensions.Length);
                foreach (FactoryExtension ext in info.Extensions)
                {
                    StreamHelper.WriteString(stream, ext.Extension);
                    StreamHelper.WriteInt(stream, ext.Priority);
                }

                StreamHelper.WriteInt(stream, info.Filters.Length);
                foreach (DialogFilter filt in info.Filters)
                {
                    StreamHelper.WriteString(stream, filt.Filter);
                    StreamHelper.WriteInt(stream, filt.DisplayPosition);
                    StreamHelper.WriteInt(stream, (int)filt.Usage);
                }
            }
        }
        #endregion
        #region Public Properties

        /// <summary>
        /// Casts from the untyped CollectionBase list; a non-IDocument item would throw
        /// InvalidCastException.
        /// </summary>
        public virtual IDocument this[int index]
        {
            get { return (IDocument)List[index]; }
        }

        /// <summary>
        /// Gets or sets the active document.
        /// </summary>
        /// <value>The active document.</value>
        public virtual IDocument ActiveDocument
        {
            get
            {
                return activeDocument;
            }
            // While updates are pending only the last assigned value is kept.
            set
            {
                if (UpdateCount > 0)
                {
                    delayedActiveDocument = value;
                    // All settings to ActiveDocument is delayed until the end of CreateDocument/OpenDocument 
                    //  when UpdateCount reaches zero
                    return;
                }

                SetActiveDocument(value);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// False for an unknown id; an id whose factory cannot be resolved throws
        /// OperationCanceledException from GetFactory.
        /// </summary>
        public bool IsDocumentViewSupported(Guid factoryId, string moniker, string documentView)
        {
            IDocumentFactory factory = this.GetFactory(factoryId);
            return factory != null && factory.IsDocumentViewSupported(moniker, documentView);
        }

        public IDocument CreateDocument(string moniker, string view, Guid factoryId, bool createNew,
            Encoding encoding, IHierarchy hierarchy, INode item)
        {
            return CreateDocument(moniker, view, factoryId, createNew, encoding, hierarchy, item, false);
        }

        public IDocument CreateDocument(string moniker, string view, Guid factoryId, bool createNew,
            Encoding encoding, IHierarchy hierarchy, INode item, bool isModal)
        {
            string oldView = view;
            return CreateDocument(moniker, ref oldView, factoryId, createNew, encoding, hierarchy, item, isModal);
        }

        /// <summary>
        /// If the moniker is already open, a restorable document is just activated and looked up
        /// again. With duplicate monikers disabled, the existing document is reused when the
        /// factory matches (or none is given), it has a window, and no view is requested or the
        /// requested view exists; otherwise the user is asked to close it, and null is returned on
        /// refusal or failed close. Then candidate factories are tried in order. view is ref so a
        /// factory can report the view it chose.
        /// </summary>
        internal virtual IDocument CreateDocument(string moniker, ref string view, Guid factoryId, bool createNew,
            Encoding encoding, IHierarchy hierarchy, INode item, bool isModal)
        {
            IDocument document = FindDocument(moniker);
            if (document != null)
            {
                if (document is IRestorableDocument)
                {
                    document.Window.Activate();
                    return FindDocument(moniker);
                }

                
                if (!ServiceManager.GetService<IShell>().InitParameters.Features.EnableDuplicateMonikers)
                {
                    bool activateDuplicatedMoniker = true;
                    if (factoryId == Guid.Empty || factoryId == document.EditorFactoryId)
                    {
                        if (document.Window != null)
                        {
                            if (!string.IsNullOrEmpty(view))
                            {
                                string mappedView = document.MapLogicalView(view);
                                if (!string.IsNullOrEmpty(mappedView))
                                {
                                    IDocumentView documentView = document.Views[mappedView];
                                    if (documentView != null)
                                    {
                                        document.Window.ActiveView = documentView;
                                        activateDuplicatedMoniker = false;
                                    }
                                }
                            }
                            else
                            {
                                activateDuplicatedMoniker = false;
                            }
                        }
                    }

                    if (activateDuplicatedMoniker)
                    {
                        if (!ServiceManager.Messages.AskQuestion(null, String.Format(SR.CloseAlreadyOpenDocument, moniker)) ||
                            !CloseDocument(document, SaveOptions.None))
                            return null;
                        document = null;
                    }
                    else
                        return document;
                }
            }

            // No factories for the moniker means no document, and no hierarchy hook call.
            IList<Guid> factoryIds = InternalGetFactoryList(moniker, factoryId, false);
            if (factoryIds == null || factoryIds.Count == 0)
                return null;

            this.VerifyDocumentHierarchy(moniker, ref hierarchy, ref item);

            document = null;
            foreach (Guid currFactoryId in factoryIds)
            {
                // Outside the try, so a factory that cannot be resolved aborts the whole loop with
                // OperationCanceledException.
                IDocumentFactory factory = GetFactory(currFactoryId);
                if (factory != null)
                {
                    try
                    {
                        // Each attempt gets fresh data from CreateDocData.
                        document = factory.CreateDocument(moniker, ref view, createNew, encoding, hierarchy, item,
                            factory.CreateDocData(), isModal);
                    }
                    catch (OperationCanceledException) // Prevents document opening
                    {
                        break;
                    }
                    catch (NotSupportedException) // Actually means "This factory cannot manage this document type", NOT "Do not switch to next editor!"
                    {
                    }

                    if (document != null)
                    {
                        // Tags the document with the factory that made it, unless the factory
                        // already set one; the duplicate-moniker check above compares against this
                        // id.
                        if (document.EditorFactoryId == Guid.Empty)
                            document.EditorFactoryId = currFactoryId;
                        break;
                    }
                }
            }
            return document;
        }

        /// <summary>
        /// Null or empty monikers never match; the first document in list order wins. Unsaved
        /// documents are also matched by Name.
        /// </summary>
        public IDocument FindDocument(string moniker)
        {
            if (moniker == null || moniker == String.Empty)
                return null;

            foreach (IDocument doc in List)
            {
                if (MiscUtils.CompareMonikers(moniker, doc.Moniker))
                    return doc;

                // A document that IsNew still has a "File" moniker while it has not been saved. Therefore we need to
                //  check this document's name when moniker does not match
                if (doc.IsNew && MiscUtils.CompareMonikers(doc.Name, moniker))
                    return doc;
            }

            return null;
        }

        /// <summary>
        /// Attaches an instance to existing metadata, or creates a bare entry with an empty module
        /// id, which AddFactoryInfo accepts. It throws if an instance is already present, including
        /// one GetFactory has already resolved lazily.
        /// </summary>
        public void RegisterDocumentFactory(Guid factoryId, IDocumentFactory factory)
        {
            if (factoryId == Guid.Empty)
                throw new ArgumentException("Invalid factory ID.");
            if (factory == null)
                throw new ArgumentException("Factory cannot be null.");

            DocumentFactoryInfo info = null;
            if (!documentFactories.TryGetValue(factoryId, out info))
            {
                info = new DocumentFactoryInfo(null, null, factoryId, Guid.Empty, Guid.Empty);
                AddFactoryInfo(info);
            }
            if (info.Factory != null)
                throw new Exception("Factory instance is already set and cannot be overwritten.");
            info.Factory = factory;
        }

        [SuppressMessage("Microsoft.Usage", "CA2301:EmbeddableTypesInContainersRule", MessageId = "System.Collections.ICollection")]
        public virtual ICollection GetFactoryDialogFilters(Guid factoryId, FilterUsages usageMask)
        {
            DocumentFactoryInfo info = null;
            if (!documentFactories.TryGetValue(factoryId, out info))
                return null;

            ArrayList filters = new ArrayList();
            foreach (DialogFilter filter in info.Filters)
            {
                if ((filter.Usage & usageMask) != FilterUsages.None)
                    filters.Add(filter.Filter);
            }

            return filters;
        }

        /// <summary>
        /// Falls back from the localized name to the plain name and then to ""; null means only
        /// that the id is unknown.
        /// </summary>
        public virtual string GetFactoryName(Guid factoryId)
        {
            DocumentFactoryInfo info = null;
            if (!documentFactories.TryGetValue(factoryId, out info))
                return null;
            string name = info.LocalizedName;
            if (String.IsNullOrEmpty(name))
                name = info.Name;
            if (name == null)
                name = String.Empty;
            return name;
        }

        /// <summary>
        /// Guid.Empty for an unknown id; a factory registered in code also reports Guid.Empty.
        /// </summary>
        public Guid GetFactoryModuleId(Guid factoryId)
        {
            DocumentFactoryInfo info = null;
            if (!documentFactories.TryGetValue(factoryId, out info))
                return Guid.Empty;
            return info.ModuleId;
        }

        /// <summary>
        /// Guid.Empty both for an unknown id and for a factory without a main module.
        /// </summary>
        public Guid GetFactoryMainModuleId(Guid factoryId)
        {
            DocumentFactoryInfo info = null;
            if (!documentFactories.TryGetValue(factoryId, out info))
                return Guid.Empty;
            return info.MainModuleId;
        }

        /// <summary>
        /// Any non-empty moniker not ending in ")" counts as a file: "C:\q.sql" does, "Query
        /// (local)" does not.
        /// </summary>
        public bool IsFileDocument(string moniker)
        {
            return !String.IsNullOrEmpty(moniker) && !moniker.EndsWith(")");
        }

        #region IDocumentService Members

        /// <summary>
        /// Documents not in the list are ignored; a reload also recomputes hierarchy and item
        /// before DocumentReloaded.
        /// </summary>
        public void NotifyDocumentChanged(IDocument document, bool reloaded)
        {
            if (!this.InnerList.Contains(document))
                return;
            if (reloaded)
                OnDocumentReloaded(document);
            else
                OnDocumentChanged(document);
        }

        #endregion

        /// <summary>
        /// Stops file-change handling; initialized stays set, so reloading the cache does not
        /// resubscribe.
        /// </summary>
        public virtual void Unload()
        {
            if (this.FileChangeService != null)
            {
                this.FileChangeService.FileChanged -= OnFileChanged;
            }
        }

        #region IDocumentService Members

        /// <summary>
        /// CreateDocument relies on the result: false keeps the existing document open and the new
        /// one is not created.
        /// </summary>
        public abstract bool CloseDocument(IDocument document, SaveOptions saveOptions);

        public abstract bool CloseDocuments(IEnumerable<IDocument> documents, SaveOptions saveOptions);

        public abstract bool SaveDocument(IDocument document, SaveOptions saveOptions, string newFileName);

        public abstract bool SaveDocuments(ICollection<IDocument> documents, SaveOptions saveOptions);

        #endregion

        #endregion
    }
}
