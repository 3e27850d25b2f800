/*
 * Keeps the shell's list of open documents and a registry of document factories, and turns file
 * paths into documents. Factory descriptions are read from the registry "Editors" key by
 * BuildFactoryMap during SaveToCache and written to a stream. LoadFromCache reads them back into
 * factoryMap and the extension index extensionMap, which is filled only through AddFactoryIntoMap;
 * the first LoadFromCache call also starts listening for outside file changes. CreateDocument
 * picks candidate factories by explicit ID or by file extension, resolves each one lazily through
 * GetFactory, and stops at the first that yields a document. The CollectionBase hooks keep the
 * file watcher and the document events in step with additions and removals, and outside edits to
 * open files lead to a reload prompt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Microsoft.Win32;

using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.Shell.Vs
{
	internal abstract class DocumentListProcessor: System.Collections.CollectionBase, IDocumentService, ICacheable
	{
		/// <summary>
		/// extensionMap key for the factories used when a path is not treated as a file (see
		/// IsFileDocument) or its extension cannot be read.
		/// </summary>
		private const string GENERIC_FILE_FILTER = ".";
		/// <summary>
		/// extensionMap key for wildcard factories, which are offered for every file extension
		/// unless GetFactoryList is asked for generic factories only.
		/// </summary>
		private const string ANY_FILE_FILTER = "*";

      /// <summary>
      /// Changed only through sys_ActivateDocument, which fires the deactivate, activate and
      /// changed events in a fixed order.
      /// </summary>
      protected Devart.Shell.IDocument activeDocument;
      /// <summary>
      /// Holds the document requested through ActiveDocument while InBatchEndChanges is positive;
      /// sys_ActivateDocument clears it whenever the active document really changes.
      /// </summary>
      protected Devart.Shell.IDocument delayedDocument;

		public abstract bool CloseDocument(Devart.Shell.IDocument doc, SaveOptions saveOptions);

    public abstract bool CloseDocuments(IEnumerable<IDocument> docs, SaveOptions saveOptions);

    public abstract bool SaveDocument(Devart.Shell.IDocument doc, SaveOptions saveOptions, string action);

    public abstract bool SaveDocuments(ICollection<IDocument> docs, SaveOptions saveOptions);

		/// <summary>
		/// All known factories by ID. An entry may have no Factory instance yet; GetFactory fills
		/// it in on first use and it stays cached there.
		/// </summary>
		protected Dictionary<Guid, FactoryInfo> factoryMap = new Dictionary<Guid, FactoryInfo>();
		/// <summary>
		/// Extension (without the dot) to factory IDs, each list kept in ascending priority by
		/// AddFactoryIntoList. Lookups ignore case.
		/// </summary>
		protected Dictionary<string, List<ExtensionInfo>> extensionMap = new Dictionary<string, List<ExtensionInfo>>(StringComparer.InvariantCultureIgnoreCase);

    /// <summary>
    /// The order matters: OnInnerFileChanged treats the dialog answer as a position in this array
    /// (0 yes, 1 yes to all, 2 no, 3 no to all).
    /// </summary>
    private string[] buttons = new string[] {
      GlossaryRes.YesButton,
      GlossaryRes.YesToAllButton,
      GlossaryRes.NoButton,
      GlossaryRes.NoToAllButton
    };

		/// <summary>
		/// Queue of file change events for open documents. OnInnerFileChanged appends to it and
		/// drains it through the synchronized wrapper fileChanges.
		/// </summary>
		private ArrayList pendingFileChanges = new ArrayList();

		public DocumentListProcessor()
		{
			// The service is only fetched here; the FileChanged handler is attached later, in
			// Initialize.
			this.InnerFileChangeService = ServiceManager.GetService<Devart.Shell.IFileChangeService>();
		}

		
		private bool isInited;
		/// <summary>
		/// True while OnInnerFileChanged is draining the queue, so a change reported during a
		/// reload prompt is only queued and is handled by the loop that is already running.
		/// </summary>
		private bool innerChanging = false;
		private ArrayList fileChanges;		
		private Devart.Shell.IFileChangeService innerFileChangeService;
		protected Devart.Shell.IFileChangeService InnerFileChangeService { get { return innerFileChangeService; } private set { innerFileChangeService = value; } }

		private int inBatchEndChanges;
		/// <summary>
		/// While this is above zero, ActiveDocument assignments are deferred into delayedDocument
		/// instead of switching documents.
		/// </summary>
		protected int InBatchEndChanges { get { return inBatchEndChanges; } set { inBatchEndChanges = value; } }
		
		
		/// <summary>
		/// Goes through CollectionBase.List so OnInsertComplete runs and the new document is
		/// watched and announced.
		/// </summary>
		public int AddIntoList(Devart.Shell.IDocument document)
		{
			return List.Add(document);
		}

		/// <summary>
		/// Matches by reference and removes only the first match, which runs OnRemoveComplete.
		/// Returns 0 on removal and -1 when the document is not in the list.
		/// </summary>
		public int RemoveFromList(Devart.Shell.IDocument document)
		{
			for (int i = 0; i < Count; i ++)
			{
				if (this[i] == document)
				{
					RemoveAt(i);
					return 0;
				}
			}
			return -1;
		}

		
		/// <summary>
		/// Returns null for an unknown ID. For a known ID without an instance, it loads the owning
		/// module, asks that module for the factory, then the global service manager, and caches
		/// the first hit in the FactoryInfo.
		/// </summary>
		public IDocumentFactory GetFactory(Guid factoryId)
		{
			FactoryInfo factoryInfo = null;
			factoryMap.TryGetValue(factoryId, out factoryInfo);
			if (factoryInfo == null)
			{
				return null;
			}
			if (factoryInfo.Factory == null)
			{
				IModule module = ServiceManager.Modules.LoadModule(factoryInfo.ModuleId);
				if (factoryInfo.Factory == null && module != null)
				{
					factoryInfo.Factory = module.GetService(factoryId) as Devart.Shell.IDocumentFactory;
				}
				if (factoryInfo.Factory == null)
				{
					factoryInfo.Factory = ServiceManager.GetService(factoryId) as Devart.Shell.IDocumentFactory;
				}

				if (factoryInfo.Factory == null)
				{
					// The factory is known from the registry or cache but no instance could be
					// found. CreateDocument moves on to the next factory when it catches this.
					throw new OperationAbortedException();
				}
			}
			return factoryInfo.Factory;
		}

		/// <summary>
		/// Lists every known factory ID, whether or not its instance has been resolved.
		/// </summary>
		public Guid[] GetFactoryList()
		{
			List<Guid> factories = new List<Guid>(factoryMap.Keys);
			return factories.ToArray();
		}

		/// <summary>
		/// Collects candidate factories for a path. For example, "C:\data\a.sql" yields the "sql"
		/// entries followed by the "*" entries (the latter skipped when genericOnly is set). A path
		/// that is not a file document uses the "." list. Returns null when nothing matches.
		/// </summary>
		public Guid[] GetFactoryList(string fileName, bool genericOnly)
		{
			bool useExtension = false;
			List<ExtensionInfo> factories = null;
			string extension = String.Empty;

			if (!String.IsNullOrEmpty(fileName) && IsFileDocument(fileName))
			{
				try
				{
					// An exception from the Path calls leaves useExtension false, so the path
					// falls back to the generic list.
					string name = Path.GetFileName(fileName);
					if (name.IndexOfAny(Path.InvalidPathChars) < 0)
					{
						// A name with invalid characters keeps an empty extension but still takes
						// the extension branch, so it matches only an empty-key entry plus
						// wildcards.
						extension = Path.GetExtension(name).TrimStart('.');
					}
					useExtension = true;
				}
				catch
				{
				}
			}

			if (!useExtension)
			{
				// In this branch the list stored in extensionMap itself is the one sorted below.
				extensionMap.TryGetValue(GENERIC_FILE_FILTER, out factories);
            
			}
			else
			{
				factories = new List<ExtensionInfo>();

				//find factories by extension
				List<ExtensionInfo> extFactories = null;
				if (extensionMap.TryGetValue(extension, out extFactories))
				{
					factories.AddRange(extFactories);
				}

				//find wildcard factories
				if (!genericOnly && extensionMap.TryGetValue(ANY_FILE_FILTER, out extFactories))
				{
					factories.AddRange(extFactories);
				}
			}
			if (factories != null && factories.Count > 0)
			{
				// The final order comes from ExtensionInfoComparer, so extension and wildcard
				// entries are merged rather than kept in the order they were added.
				factories.Sort(new ExtensionInfoComparer());

				// form GUID array
				List<Guid> result = new List<Guid>();
				foreach (ExtensionInfo factoryInfo in factories)
				{
					result.Add(factoryInfo.FactoryId);
				}
				return result.ToArray();
			}
			return null;
		}

		/// <summary>
		/// Plain lookup that never resolves the factory instance; returns null for unknown IDs.
		/// </summary>
		internal FactoryInfo FindFactory(Guid factoryId)
		{
			FactoryInfo factoryInfo = null;
			factoryMap.TryGetValue(factoryId, out factoryInfo);

			return factoryInfo;
		}

		/// <summary>
		/// Builds a file dialog filter string made of "description|pattern" pairs joined with "|".
		/// Each selected filter appears once per DisplayPriority, ordered by that priority. The
		/// any-file entry goes last unless it is excluded. With ForceGenericFilter, the patterns of
		/// flagged filters and the project extensions are merged into one generic entry that comes
		/// first.
		/// </summary>
		internal string GetFactoryFilters(Devart.Shell.FilterUsages usages)
		{
			StringBuilder strFlt = new StringBuilder();
			int count = 0;
			StringBuilder builder = new StringBuilder();
			bool forceGenericFilter = (usages & FilterUsages.ForceGenericFilter) == FilterUsages.ForceGenericFilter;
			if (forceGenericFilter)
				usages &= ~FilterUsages.ForceGenericFilter;
			SortedList<int, string> list = new SortedList<int, string>();
			foreach (FactoryInfo factoryInfo in factoryMap.Values)
			{
				foreach (FilterInfo filter in factoryInfo.Filters)
				{
					// pos is the start of the pattern part. A filter with no "|" gets pos 0 and is
					// skipped, since it has no pattern to show.
					int pos = filter.Filter.IndexOf('|') + 1;
					if (pos == 0)
						continue;
					// A filter must carry every requested usage bit. If usages is now zero, every
					// filter passes. When two filters share a DisplayPriority, the first one met
					// wins.
					if ((filter.Usage & usages) == usages)
						if (!list.ContainsKey(filter.DisplayPriority))
                            list.Add(filter.DisplayPriority, filter.Filter);
					if (forceGenericFilter && (filter.Usage & FilterUsages.ForceGenericFilter) == FilterUsages.ForceGenericFilter)
					{
						if (builder.Length == 0)
							builder.Append(GlossaryRes.GenericFileFilter).Append("|");
						else
							builder.Append(";");
						// Appends only the pattern part. For example, "SQL files|*.sql" and
						// "Text|*.txt" combine into "<generic>|*.sql;*.txt".
						builder.Append(filter.Filter.Substring(pos));
					}
				}
			}
			foreach (string filter in list.Values)
			{
				if (count != 0)
					strFlt.Append("|");
				strFlt.Append(filter);
				count++;
			}

			// The any-file entry is added unless the caller excludes it with WithoutAnyFileFilter.
			if ((usages & FilterUsages.WithoutAnyFileFilter) != FilterUsages.WithoutAnyFileFilter)
			{
				if (count != 0)
					strFlt.Append("|");
				strFlt.Append(GlossaryRes.AnyFileFilter);
            }
            
            // Project extensions are looked up only when a project service is registered, so this
            // also works without one.
            IProjectService projectService = ServiceManager.IsServiceRegistered<IProjectService>() ? ServiceManager.Projects : null;
            // Project file patterns are added only to the combined generic pattern list. When
            // the builder is empty here, the generic description is written first so the
            // project patterns still form a description/pattern pair.
            if (projectService != null && (usages & FilterUsages.WithoutAnyFileFilter) != FilterUsages.WithoutAnyFileFilter)
			{
				string[] projExts = projectService.GetProjectExtensions(Guid.Empty);
				if (projExts != null)
				{
					foreach (string projExt in projExts)
					{
						if (builder.Length == 0) builder.Append(GlossaryRes.GenericFileFilter).Append("|");
						else builder.Append(";");
						builder.Append("*.").Append(projExt);
					}
				}
			}
			// The generic entry goes before the rest, joined with "|" so that the string still
			// alternates between description and pattern.
			if (builder.Length > 0)
				return builder.Append("|").Append(strFlt).ToString();
			else
				return strFlt.ToString();
		}

		/// <summary>
		/// Raises DocumentSaved for handlers attached to this service.
		/// </summary>
		internal virtual void OnDocumentSaved(Devart.Shell.IDocument doc, string action)
		{
			if (this.DocumentSaved != null) this.DocumentSaved(doc, action);
		}

		/// <summary>
		/// Lets DocumentClosing handlers veto a close. Returns true when any handler set cancel;
		/// handlers run in order and later ones see the flag set by earlier ones.
		/// </summary>
		internal bool NotifyDocumentListeners(Devart.Shell.IDocument doc)
		{
			bool cancel = false;

			if (this.DocumentClosing != null) this.DocumentClosing(doc, ref cancel);

			return cancel;
		}

		/// <summary>
		/// Called once, from the first LoadFromCache. Overrides that do more setup should keep this
		/// subscription.
		/// </summary>
		protected virtual void Initialize()
		{
			if (InnerFileChangeService != null)
			{
				InnerFileChangeService.FileChanged += new FileSystemEventHandler(OnInnerFileChanged);
			}
		}

		/// <summary>
		/// CollectionBase calls this after the item is stored. New documents are not watched
		/// because they have no file on disk yet.
		/// </summary>
		protected override void OnInsertComplete(int index, Object value)
		{
			Devart.Shell.IDocument doc = (Devart.Shell.IDocument)value;
			if (InnerFileChangeService != null && doc is IPersistFileFormat && !doc.IsNew)
			{
				InnerFileChangeService.AddFile(((IPersistFileFormat)doc).FileName);
			}

			// Handler exceptions are reported here instead of escaping, because an exception
			// leaving OnInsertComplete makes CollectionBase undo the insert.
			try
			{
                if (this.DocumentAdded != null) this.DocumentAdded(doc);
            }
            catch(Exception ex)
            {
                ServiceManager.HandleException(this, ex);
            }
		}

		/// <summary>
		/// Runs after the item has left the list, so DocumentClosed handlers and Count already
		/// reflect the removal.
		/// </summary>
		protected override void OnRemoveComplete(int index, Object value)
		{
			Devart.Shell.IDocument doc = (Devart.Shell.IDocument)value;

			OnDocumentClosed(doc);
			// When the last document closes, the active document is cleared, and the active window
			// too if it still belongs to the removed document.
			if (this.Count == 0)
			{
				this.ActiveDocument = null;
                if (ServiceManager.Windows.ActiveWindow == doc.Window)
                    ServiceManager.Windows.ActiveWindow = null;
			}
            IPropertyBrowserService service = ServiceManager.TryGetService<IPropertyBrowserService>();
            if (service != null)
            {
                // Refreshes the property browser, which may still show an object from the closed
                // document.
                service.UpdateSelectedObject(false);
            }
			// Mirrors OnInsertComplete, so a file is unwatched under the same conditions in which
			// it was watched.
			if (InnerFileChangeService != null && doc is IPersistFileFormat && !doc.IsNew)
			{
				InnerFileChangeService.RemoveFile(((IPersistFileFormat)doc).FileName);
			}
		}

		/// <summary>
		/// Does nothing when doc is already active. The field is set before the events fire, so
		/// Deactivated and Activated handlers already see the new ActiveDocument.
		/// </summary>
		protected void sys_ActivateDocument(Devart.Shell.IDocument doc)
		{
			if (this.activeDocument != doc)
			{
				Devart.Shell.IDocument prevDoc = this.activeDocument;
				this.activeDocument = doc;

				if (prevDoc != null)
				{
					OnDocumentDeactivated(prevDoc);
				}

				if (this.activeDocument != null)
				{
					OnDocumentActivated(this.activeDocument);
				}
				this.delayedDocument = null;
				OnActiveDocumentChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Hook for subclasses to fill in or correct the hierarchy and item for a path. The base
		/// version leaves both as given.
		/// </summary>
		protected virtual void VerifyDocumentHierarchy(string path, ref IHierarchy hierarchy, ref INode item)
		{
		}


		protected virtual void OnActiveDocumentChanged(EventArgs e)
		{
			if (this.ActiveDocumentChanged != null)
				this.ActiveDocumentChanged(this, e);
		}

		protected virtual void OnDocumentActivated(Devart.Shell.IDocument doc)
		{
			if (this.DocumentActivated != null)
				this.DocumentActivated(doc);
		}

		protected virtual void OnDocumentClosed(Devart.Shell.IDocument doc)
		{
			if (this.DocumentClosed != null)
				this.DocumentClosed(doc);
		}

		protected virtual void OnDocumentDeactivated(Devart.Shell.IDocument doc)
		{
			if (this.DocumentDeactivated != null)
				this.DocumentDeactivated(doc);
		}

		/// <summary>
		/// Calls the handlers one at a time and stops at the first that sets isHandled. Options and
		/// action are passed by ref, so changes made by earlier handlers reach later ones and the
		/// caller.
		/// </summary>
		protected virtual bool OnDocumentSaving(Devart.Shell.IDocument doc, ref SaveOptions options, ref string action)
		{
            bool isHandled = false;
            Delegate[] delegates = this.DocumentSaving != null ? this.DocumentSaving.GetInvocationList() : null;
            if (delegates != null)
            {
                foreach (DocumentSavingEventHandler del in delegates)
                {
                    del(doc, ref options, ref action, ref isHandled);
                    if (isHandled)
                        break;
                }
            }
			return isHandled;
		}

		protected virtual void OnDocumentChanged(Devart.Shell.IDocument doc)
		{
			if (this.DocumentChanged != null) this.DocumentChanged(doc);
		}

		/// <summary>
		/// Resolves hierarchy and item again from the moniker before announcing the reload. With
		/// the base VerifyDocumentHierarchy both stay null, so the document's Hierarchy and Item
		/// are reset.
		/// </summary>
		protected virtual void OnDocumentReloaded(Devart.Shell.IDocument doc)
		{
            IHierarchy hierarchy = null;
            INode node = null;
            VerifyDocumentHierarchy(doc.Moniker, ref hierarchy, ref node);
            doc.Hierarchy = hierarchy;
            doc.Item = node;

            if (this.DocumentReloaded != null)
				this.DocumentReloaded(doc);
		}

		/// <summary>
		/// An explicit factory ID bypasses the extension lookup completely, even when that factory
		/// is not registered for the extension.
		/// </summary>
		private IList<Guid> GetFactoryTable(string fileName, Guid factoryId, bool genericOnly)
		{
			if (factoryId != Guid.Empty)
			{
				List<Guid> result = new List<Guid>();
				result.Add(factoryId);
				return result;
			}

			return GetFactoryList(fileName, genericOnly);
		}
		/// <summary>
		/// Reads factory descriptions from the registry into factoryMap only; extensionMap is not
		/// touched here. Each layer of keys is opened, read and closed in its own try block, so one
		/// bad entry is logged and skipped without stopping the rest.
		/// </summary>
		private void BuildFactoryMap()
		{
			RegistryKey configKey = null;
			try
			{
				configKey = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + "Editors", false);
			}
			catch(Exception ex)
			{
				Tracer.WriteException(ex);
			}
			if (configKey == null)
			{
				return;
			}
			string[] subKeys = null;
			try
			{
				subKeys = configKey.GetSubKeyNames();
			}
			catch(Exception ex)
			{
				Tracer.WriteException(ex);
			}
            try
            {
                if (subKeys != null)
                {
                    foreach (string subKey in subKeys)
                    {
                        Guid factoryId = Guid.Empty;
                        try
                        {
                            // Subkey names must be GUIDs. Any other name throws, is logged, and
                            // leaves factoryId empty so the entry is skipped.
                            factoryId = new Guid(subKey);
                        }
                        catch (Exception ex)
                        {
                            Tracer.WriteException(ex);
                        }
                        if (factoryId == Guid.Empty)
                        {
                            continue;
                        }
                        RegistryKey factoryKey = null;
                        try
                        {
                            factoryKey = configKey.OpenSubKey(subKey, false);
                        }
                        catch (Exception ex)
                        {
                            Tracer.WriteException(ex);
                        }
                        if (factoryKey == null)
                        {
                            continue;
                        }

                        try
                        {
                            Guid moduleId = Guid.Empty;
                            try
                            {
                                // A missing Module value gives an empty string, which makes the
                                // Guid constructor throw. The exception is caught and the factory
                                // skipped, as is one whose module is not registered.
                                moduleId = new Guid(factoryKey.GetValue("Module", String.Empty) as string);
                            }
                            catch (Exception ex)
                            {
                                Tracer.WriteException(ex);
                            }
                            if (moduleId == Guid.Empty || !ServiceManager.Modules.IsModuleRegistered(moduleId))
                            {
                                // This continue still runs the finally below, so factoryKey is
                                // closed.
                                continue;
                            }

                            Guid mainModuleId = Guid.Empty;
                            try
                            {
                                string mainModuleStr = factoryKey.GetValue("MainModule", String.Empty) as string;
                                if (!string.IsNullOrEmpty(mainModuleStr))
                                {
                                    // MainModule is optional and stays Guid.Empty when it is
                                    // absent or not a GUID.
                                    mainModuleId = new Guid(mainModuleStr);
                                }
                            }
                            catch (Exception ex)
                            {
                                Tracer.WriteException(ex);
                            }

                            // The key's default value is kept as the plain name, and the "Name"
                            // resource is read with that value as its fallback.
                            string factoryFallBackName = factoryKey.GetValue(null, null) as string;
                            string factoryName = MiscUtils.GetStringResource(factoryKey, "Name", factoryFallBackName);

                            FactoryInfo factoryInfo = new FactoryInfo(factoryFallBackName, factoryName, factoryId, moduleId, mainModuleId);
                            // The indexer overwrites an existing entry with the same ID instead of
                            // throwing, unlike AddFactoryIntoMap.
                            this.factoryMap[factoryId] = factoryInfo;

                            //read extensions
                            RegistryKey extensionsKey = null;
                            try
                            {
                                extensionsKey = factoryKey.OpenSubKey("Extensions", false);
                            }
                            catch (Exception ex)
                            {
                                Tracer.WriteException(ex);
                            }
                            if (extensionsKey != null)
                            {
                                try
                                {
                                    string[] exts = null;
                                    try
                                    {
                                        exts = extensionsKey.GetValueNames();
                                    }
                                    catch (Exception ex)
                                    {
                                        Tracer.WriteException(ex);
                                    }
                                    if (exts != null)
                                    {
                                        foreach (string extension in exts)
                                        {
                                            int extPriority = int.MaxValue;
                                            // Value names are extensions and their values are
                                            // priorities. A value that is not an int fails the
                                            // cast and keeps int.MaxValue, which puts it last.
                                            try { extPriority = (int)extensionsKey.GetValue(extension, extPriority); }
                                            catch { }
                                            factoryInfo.AddExtension(extension, extPriority);
                                        }
                                    }
                                }
                                finally
                                {
                                    extensionsKey.Close();
                                }
                            }

                            //read filters
                            RegistryKey filtersKey = null;
                            try
                            {
                                filtersKey = factoryKey.OpenSubKey("Filters", false);
                            }
                            catch (Exception ex)
                            {
                                Tracer.WriteException(ex);
                            }
                            if (filtersKey != null)
                            {
                                try
                                {
                                    string[] filtersList = null;
                                    try
                                    {
                                        filtersList = filtersKey.GetSubKeyNames();
                                    }
                                    catch (Exception ex)
                                    {
                                        Tracer.WriteException(ex);
                                    }
                                    if (filtersList != null)
                                    {
                                        foreach (string filt in filtersList)
                                        {
                                            RegistryKey filterKey = null;
                                            try
                                            {
                                                filterKey = filtersKey.OpenSubKey(filt, false);
                                            }
                                            catch (Exception ex)
                                            {
                                                Tracer.WriteException(ex);
                                            }
                                            if (filterKey != null)
                                            {
                                                try
                                                {
                                                    //get name
                                                    string filter = MiscUtils.GetStringResource(filterKey, "Filter", null);
                                                    // A filter subkey without a non-empty Filter string
                                                    // is ignored. DisplayPriority defaults to
                                                    // int.MaxValue and Usage to 0 when missing or not an
                                                    // int.
                                                    if (!String.IsNullOrEmpty(filter))
                                                    {
                                                        int displayPriority = int.MaxValue;
                                                        int usage = 0;
                                                        try { displayPriority = (int)filterKey.GetValue("DisplayPriority", displayPriority); }
                                                        catch { }
                                                        try { usage = (int)filterKey.GetValue("Usage", usage); }
                                                        catch { }
                                                        factoryInfo.AddFilter(filter, displayPriority, (FilterUsages)usage);
                                                    }
                                                }
                                                finally
                                                {
                                                    filterKey.Close();
                                                }
                                            }
                                        }
                                    }
                                }
                                finally
                                {
                                    filtersKey.Close();

                                }
                            }
                        }
                        finally
                        {
                            factoryKey.Close();
                        }
                    }
                }
            }
            finally
            {
                configKey.Close();
            }
		}

		/// <summary>
		/// Ignores factories whose module is not registered; a factory with no module (Guid.Empty)
		/// is always accepted. Throws on a duplicate ID before changing either map.
		/// </summary>
		private void AddFactoryIntoMap(FactoryInfo factoryInfo)
		{
			if (factoryInfo.ModuleId != Guid.Empty && !ServiceManager.Modules.IsModuleRegistered(factoryInfo.ModuleId))
			{
				return;
			}
			if (this.factoryMap.ContainsKey(factoryInfo.FactoryId))
			{
				throw new ArgumentException("Another factory with the same ID is already registered.");
			}

			this.factoryMap.Add(factoryInfo.FactoryId, factoryInfo);

			foreach (FactoryExtension extension in factoryInfo.Extensions)
			{
				// Keys are lowercased, although lookups in extensionMap ignore case anyway.
				string ext = extension.Extension.ToLower();
				List<ExtensionInfo> factories = null;
				if (!this.extensionMap.TryGetValue(ext, out factories))
                    this.extensionMap.Add(ext, factories = new List<ExtensionInfo>());
				AddFactoryIntoList(factories, factoryInfo.FactoryId, extension.Priority);
			}
		}

		/// <summary>
		/// Inserts before the first entry whose priority is equal or greater. For example, adding
		/// 20 to [10, 20, 30] gives index 1, ahead of the existing 20.
		/// </summary>
		private void AddFactoryIntoList(List<ExtensionInfo> list, Guid factoryId, int priority)
		{
			int i = 0;
			while (i < list.Count && priority > list[i].Priority)
			{
				i++;
			}

			list.Insert(i, new ExtensionInfo(factoryId, priority));
		}

		/// <summary>
		/// Reacts only to files that match an open file document by full path, ignoring case.
		/// Pending changes are then processed one at a time, and the user's answer carries over
		/// from one file to the next.
		/// </summary>
		private void OnInnerFileChanged(object sender, FileSystemEventArgs e)
		{
			bool found = false;
			foreach (Devart.Shell.IDocument document in this)
			{
				if (IsFileDocument(document.Moniker) &&
					String.Compare(Path.GetFullPath(document.Moniker), e.FullPath, true) == 0)
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				return;
			}

			// When a prompt is already open, the change is only queued; the running loop picks it
			// up through the synchronized wrapper over this same list.
			this.pendingFileChanges.Add(e);
			if (this.innerChanging)
			{
				return;
			}
			try
			{
				this.innerChanging = true;
				if (this.fileChanges == null)
				{
					this.fileChanges = ArrayList.Synchronized(this.pendingFileChanges);
				}

				// 0 means that nothing has been answered yet, so the first file is asked about
				// with Yes as the default.
				int answer = (int)0;
				while (this.fileChanges.Count > 0)
				{
					try
					{
						FileSystemEventArgs fileArgs = (FileSystemEventArgs)this.fileChanges[0];
						// Each continue or break still runs the finally, so the head of the queue
						// is always removed and the loop moves on.
						if (fileArgs == null)
							continue;
						switch (answer)
						{
							// -1 is an answer outside the button range; every remaining queued
							// change is dropped without a reload.
							case -1:
								continue;
							case 0: //ask question
							// After "No" (2), the next file is asked about again, with "No"
							// offered as the default.
							case 2:
								answer = this.AskForReload(fileArgs.FullPath, answer);
								if (answer == 0 || answer == 1)
									this.ReloadDocument(fileArgs.FullPath);
								continue;
							// After "Yes to all", the remaining files reload without asking; after
							// "No to all" (3) they are ignored.
							case 1: //reload
								this.ReloadDocument(fileArgs.FullPath);
								break;
							case 3: //ignore
								break;
						}
					}
					finally
					{
						this.fileChanges.RemoveAt(0);
					}
				}
				return;
			}
			catch (Exception)
			{
				// Any exception ends processing quietly. The finally still resets innerChanging so
				// later changes are handled.
				return;
			}
			finally
			{
				this.innerChanging = false;
			}
		}

		/// <summary>
		/// Shows the path, a blank line, the outside-modification notice and the question, with
		/// defAnswer as the preselected button.
		/// </summary>
		int AskForReload(string fileName, int defAnswer)
		{
			StringBuilder builder = new StringBuilder(fileName);
            builder.AppendLine().AppendLine();
            builder.Append(ShellSR.OutsideEditorFileModification);
			builder.AppendLine();
			builder.Append(ShellSR.ReloadQuestion);
            return ServiceManager.Messages.ShowCustomMessage(null, builder.ToString(),null, buttons, defAnswer, 2, MessageBoxIcon.Question);
        }

		/// <summary>
		/// Reloads every open document whose file matches fullPath, ignoring case. Each failure is
		/// reported on its own, so one failure does not stop the other reloads.
		/// </summary>
		void ReloadDocument(string fullPath)
		{
			for (int i = 0; i < this.Count; i++)
			{
				IPersistFileFormat doc = this[i] as IPersistFileFormat;
				if (doc != null && String.Compare(Path.GetFullPath(doc.FileName), fullPath, true) == 0)
				{
					try
					{
						((Devart.Shell.IDocument)doc).Reload(doc.FileName);
					}
					catch (Exception ex)
					{
                        ServiceManager.HandleException(this, ex);
					}
				}
			}
		}

		/// <summary>
		/// Disposes any resolved factories that are disposable and empties both maps. isInited is
		/// not reset, so a later LoadFromCache does not subscribe to file changes again.
		/// </summary>
		public void DiscardLoadedData()
		{
			foreach (FactoryInfo fi in this.factoryMap.Values)
			{
				if (fi.Factory is IDisposable)
				{
					((IDisposable)fi.Factory).Dispose();
				}
			}
			this.factoryMap.Clear();
			this.extensionMap.Clear();
		}

		#region ICacheable Members

		/// <summary>
		/// Reads exactly the layout SaveToCache writes: a count, then for each factory three GUIDs,
		/// two strings, extension count with (string, int) pairs, and filter count with (string,
		/// int, int) triples. AddFactoryIntoMap throws if an ID is already present, for example
		/// when the cache is loaded twice without DiscardLoadedData.
		/// </summary>
		public void LoadFromCache(Stream stream)
		{
			int n1 = StreamHelper.ReadInt(stream);
			for (int i = 0; i < n1; i++)
			{
				Guid factoryId = StreamHelper.ReadGuid(stream);
				Guid moduleId = StreamHelper.ReadGuid(stream);
				Guid mainModuleId = StreamHelper.ReadGuid(stream);
				string fallbackName = StreamHelper.ReadString(stream);
				string name = StreamHelper.ReadString(stream);

				FactoryInfo factoryInfo = new FactoryInfo(fallbackName, name, factoryId, moduleId, mainModuleId);

				int extCnt = StreamHelper.ReadInt(stream);
				for (int j = 0; j < extCnt; j++)
				{
					string extension = StreamHelper.ReadString(stream);
					int priority = StreamHelper.ReadInt(stream);
					factoryInfo.AddExtension(extension, priority);
				}
				int flterCnt = StreamHelper.ReadInt(stream);
				for (int j = 0; j < flterCnt; j++)
				{
					string filt = StreamHelper.ReadString(stream);
					int priority = StreamHelper.ReadInt(stream);
					FilterUsages usage = (FilterUsages)StreamHelper.ReadInt(stream);
					factoryInfo.AddFilter(filt, priority, usage);
				}
				AddFactoryIntoMap(factoryInfo);
			}

			// Initialize runs only on the first load, which keeps the FileChanged handler from
			// being attached twice.
			if (!isInited)
			{
				isInited = true;
				Initialize();
			}
		}

		/// <summary>
		/// Fills factoryMap from the registry first, so the stream holds the registry data plus any
		/// factories already in the map. Name is written before LocalizedName, matching the
		/// fallbackName, name order that LoadFromCache passes to the FactoryInfo constructor.
		/// </summary>
		public void SaveToCache(Stream stream)
		{
			this.BuildFactoryMap();

			System.Collections.ICollection values = this.factoryMap.Values;
			StreamHelper.WriteInt(stream, values.Count);

			foreach (FactoryInfo fi in this.factoryMap.Values)
			{
				StreamHelper.WriteGuid(stream, fi.FactoryId);
				StreamHelper.WriteGuid(stream, fi.ModuleId);
				StreamHelper.WriteGuid(stream, fi.MainModuleId);
                StreamHelper.WriteString(stream, fi.Name);
                StreamHelper.WriteString(stream, fi.LocalizedName);

                StreamHelper.WriteInt(stream, fi.Extensions.Length);
				foreach (FactoryExtension exti in fi.Extensions)
				{
                    StreamHelper.WriteString(stream, exti.Extension);
                    StreamHelper.WriteInt(stream, exti.Priority);
				}
                StreamHelper.WriteInt(stream, fi.Filters.Length);
                foreach (FilterInfo filt in fi.Filters)
                {
                    StreamHelper.WriteString(stream, filt.Filter);
                    StreamHelper.WriteInt(stream, filt.DisplayPriority);
                    StreamHelper.WriteInt(stream, (int)filt.Usage);
                }
			}
		}

		#endregion

		#region IDocumentService Members

		/// <summary>
		/// Reads InnerList directly, without the CollectionBase hooks.
		/// </summary>
		public virtual IDocument this[int index]
		{
			get { return (IDocument)this.InnerList[index]; }
		}

		public virtual Devart.Shell.IDocument ActiveDocument
		{
			get { return this.activeDocument; }
			set
			{
				// Inside a batch the request is only remembered; activation and its events are
				// left for later.
				if (InBatchEndChanges > 0)
				{
					this.delayedDocument = value;
					return;
				}
				sys_ActivateDocument(value);
			}
		}

		/// <summary>
		/// Returns false both for unknown factories and for known ones whose instance cannot be
		/// found.
		/// </summary>
		public bool IsDocumentViewSupported(Guid factoryId, string view, string logicalView)
		{
			IDocumentFactory factory;
			try { factory = GetFactory(factoryId); }
			catch (OperationAbortedException) { return false; }
			return factory != null && factory.IsDocumentViewSupported(view, logicalView);
		}

		public Devart.Shell.IDocument CreateDocument(string path, string view, Guid factoryId, bool forceCreate,
				Encoding encoding, IHierarchy hierarchy, INode item)
		{
			return CreateDocument(path, view, factoryId, forceCreate, encoding, hierarchy, item, false);
		}

		public Devart.Shell.IDocument CreateDocument(string path, string view, Guid factoryId, bool forceCreate,
				Encoding encoding, IHierarchy hierarchy, INode item, bool useWindowLayout)
		{
			string tmpView = view;
			// The view chosen by the factory is discarded; only the internal overload passes it
			// back by ref.
			return CreateDocument(path, ref tmpView, factoryId, forceCreate, encoding, hierarchy, item, useWindowLayout);
		}

		/// <summary>
		/// First handles a document already open at path, then tries candidate factories in order.
		/// A factory's OperationAbortedException stops the search, NotSupportedException moves on
		/// to the next factory, and the first non-null document is returned, stamped with that
		/// factory's ID if it has none.
		/// </summary>
		internal virtual Devart.Shell.IDocument CreateDocument(string path, ref string view, Guid factoryId, bool forceCreate,
			Encoding encoding, IHierarchy hierarchy, INode item, bool useWindowLayout)
		{
            // open document
            Devart.Shell.IDocument doc = FindDocument(path);
            if (doc != null)
            {
                // A restorable document is only brought forward. The list is searched again after
                // activation instead of returning doc.
                if (doc is IRestorableDocument)
                {
                    doc.Window.Activate();
                    return FindDocument(path);
                }

                // if registered and feature is not supported ask to close doc
                if (!ServiceManager.GetService<IShell>().InitParameters.Features.EnableDuplicateMonikers)
                {
                    bool closeDocument = true;
                    // The open document is reused when no factory or the same factory is requested
                    // and it has a window. A requested view must map to a view the document
                    // already has, which is then switched to.
                    if (factoryId == Guid.Empty || factoryId == doc.EditorFactoryId)
                    {
                        if (doc.Window != null)
                        {
                            if(!String.IsNullOrEmpty(view))
                            {
                                string logicalView = doc.MapLogicalView(view);
                                if (!String.IsNullOrEmpty(logicalView))
                                {
                                    IDocumentView v = doc.Views[logicalView];
                                    if (v != null)
                                    {
                                        doc.Window.ActiveView = v;
                                        closeDocument = false;
                                    }
                                }
                            }
                            else
                            {
                                closeDocument = false;
                            }
                        }
                    }

                    if (closeDocument)
                    {
                        // Returns null when the user declines or the close fails, so no second
                        // document is created for the same moniker.
                        if (!ServiceManager.Messages.AskQuestion(null, string.Format(ShellSR.CloseAlreadyOpenDocument, path))
                            || !CloseDocument(doc, SaveOptions.None))
                            return null;

                        doc = null;
                    }
                    else
                        return doc;
                }
            }

            IList<Guid> docs = this.GetFactoryTable(path, factoryId, false);
            if (docs == null || docs.Count == 0)
                return null;
            // Done once before the loop, so every candidate factory receives the same corrected
            // hierarchy and item.
            VerifyDocumentHierarchy(path, ref hierarchy, ref item);
            foreach (Guid id in docs)
            {
                IDocumentFactory factory = null;
                // A factory that is registered but cannot be found is skipped in favour of the
                // next candidate.
                try { factory = this.GetFactory(id); }
                catch (OperationAbortedException) { continue; }
                if (factory != null)
                {
                    try
                    {
                        doc = factory.CreateDocument(path, ref view, forceCreate, encoding, hierarchy, item,
                            factory.CreateDocData(), useWindowLayout);
                    }
                    catch (OperationAbortedException) { break; }
                    catch (NotSupportedException) { }

                    if (doc != null)
                    {
                        if (doc.EditorFactoryId == Guid.Empty)
                        {
                            doc.EditorFactoryId = id;
                        }
                        break;
                    }
                }
            }
            return doc;
		}

		/// <summary>
		/// Returns the first document whose moniker matches path, or, for unsaved documents, whose
		/// name matches. Null or empty input returns null.
		/// </summary>
		public Devart.Shell.IDocument FindDocument(string path)
		{
			if (path == null || path == string.Empty)
                return null;

			foreach (Devart.Shell.IDocument doc in List)
			{
                if (MiscUtils.CompareMonikers(path, doc.Moniker))
                {
					return doc;
                }

                if (doc.IsNew && MiscUtils.CompareMonikers(doc.Name, path))
                {
					return doc;
                }
			}
            return null;
        }

		/// <summary>
		/// Attaches an instance to an ID. An ID not seen before gets a new FactoryInfo with no
		/// module, which AddFactoryIntoMap always accepts. Throws when an instance is already set,
		/// including one GetFactory has already resolved.
		/// </summary>
		public void RegisterDocumentFactory(Guid factoryId, Devart.Shell.IDocumentFactory factory)
		{
			if (factoryId == Guid.Empty)
			{
				throw new ArgumentException("Invalid factory ID.");
			}
			if (factory == null)
			{
				throw new ArgumentException("Factory cannot be null.");
			}

			FactoryInfo factoryInfo = null;
			if (!this.factoryMap.TryGetValue(factoryId, out factoryInfo))
			{
				factoryInfo = new FactoryInfo(null, null, factoryId, Guid.Empty, Guid.Empty);
				this.AddFactoryIntoMap(factoryInfo);
			}
			if (factoryInfo.Factory != null)
			{
				throw new Exception("Factory instance is already set and cannot be overwritten.");
			}

			factoryInfo.Factory = factory;
		}

		/// <summary>
		/// Unlike GetFactoryFilters, a filter qualifies if it shares any usage bit with usages.
		/// Returns null for an unknown ID and an empty list when nothing matches.
		/// </summary>
		public virtual ICollection GetFactoryDialogFilters(Guid factoryId, Devart.Shell.FilterUsages usages)
		{
			FactoryInfo factoryInfo = null;
			if (!this.factoryMap.TryGetValue(factoryId, out factoryInfo))
			{
				return null;
			}

			ArrayList filters = new ArrayList();
			foreach (FilterInfo filt in factoryInfo.Filters)
			{
				if (((filt.Usage & usages) != FilterUsages.None))
					filters.Add(filt.Filter);
			}
			return filters;
		}

		/// <summary>
		/// Prefers the localized name, then the plain name, then an empty string. Null means only
		/// that the ID is unknown.
		/// </summary>
		public virtual string GetFactoryName(Guid factoryId)
		{
			FactoryInfo factoryInfo = null;
			if (!this.factoryMap.TryGetValue(factoryId, out factoryInfo))
			{
				return null;
			}
			string name = factoryInfo.LocalizedName;
			if (String.IsNullOrEmpty(name))
			{
				name = factoryInfo.Name;
			}
			if (name == null)
				name = string.Empty;
			return name;
		}

		public Guid GetFactoryModuleId(Guid factoryId)
		{
			FactoryInfo factoryInfo = null;
			if (!this.factoryMap.TryGetValue(factoryId, out factoryInfo))
			{
				return Guid.Empty;
			}
			return factoryInfo.ModuleId;
		}

		public Guid GetFactoryMainModuleId(Guid factoryId)
		{
			FactoryInfo factoryInfo = null;
			if (!this.factoryMap.TryGetValue(factoryId, out factoryInfo))
			{
				return Guid.Empty;
			}
			return factoryInfo.MainModuleId;
		}

		/// <summary>
		/// Any non-empty path that does not end in ")" counts as a file. A path ending in ")" is
		/// treated as not being a file.
		/// </summary>
		public bool IsFileDocument(string path)
		{
			return !String.IsNullOrEmpty(path) &&
				path[path.Length - 1] != ')';
		}

		/// <summary>
		/// Documents that are not in the list are ignored, so no events fire for them.
		/// </summary>
		public void NotifyDocumentChanged(Devart.Shell.IDocument doc, bool isReloaded)
		{

			if (!this.InnerList.Contains(doc))
				return;
			if (isReloaded)
				OnDocumentReloaded(doc);
			else
				OnDocumentChanged(doc);
		}

		/// <summary>
		/// A new delegate with the same target and method matches the one added in Initialize, so
		/// this removes it.
		/// </summary>
		public virtual void Unload()
		{
			if (InnerFileChangeService != null)
			{
				InnerFileChangeService.FileChanged -= new FileSystemEventHandler(OnInnerFileChanged);
			}
		}

		public event DocumentEventHandler DocumentAdded;

		public event EventHandler ActiveDocumentChanged;

		public event DocumentClosingEventHandler DocumentClosing;

		public event DocumentEventHandler DocumentClosed;

		public event DocumentEventHandler DocumentActivated;

		public event DocumentEventHandler DocumentDeactivated;

        public event DocumentSavingEventHandler DocumentSaving;

		public event DocumentSavedEventHandler DocumentSaved;

		public event DocumentEventHandler DocumentChanged;

		public event DocumentEventHandler DocumentReloaded;
		#endregion

	}
}
