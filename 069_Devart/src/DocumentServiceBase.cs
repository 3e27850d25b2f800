/*
 * Keeps the shell's list of open documents and the registry of editor factories that create them,
 * and raises document lifecycle events. Factory metadata (extensions with priorities, dialog
 * filters, owning module) is read from the registry by SaveToCache, serialized to a cache stream
 * and rebuilt by LoadFromCache. Factory instances are created lazily, on first use, through
 * GetFactory. CreateDocumentCore reuses or closes an already open document, ranks candidate
 * factories by extension, and tries them in order. After the first cache load, external file
 * changes to open documents are queued and the user is asked whether to reload them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Utils;
using Microsoft.Win32;

internal abstract partial class DocumentServiceBase : CollectionBase, IDocumentService, ICacheable {

	private EventHandler activeDocumentChanged;
	private DocumentEventHandler documentAdded;
	private DocumentEventHandler documentActivated;
	private DocumentClosingEventHandler documentClosing;
	private DocumentEventHandler documentClosed;
	private DocumentEventHandler documentDeactivated;
	private DocumentSavingEventHandler documentSaving;
	private DocumentSavedEventHandler documentSaved;
	private DocumentEventHandler documentChanged;
	private DocumentEventHandler documentReloaded;

	/// <summary>
	/// Current active document; it changes only through SetActiveDocument, which raises the
	/// matching events.
	/// </summary>
	private IDocument activeDocument;

	/// <summary>
	/// Holds a requested activation while GetDeferralLevel reports a positive level;
	/// SetActiveDocument clears it.
	/// </summary>
	private IDocument deferredActiveDocument;

	/// <summary>
	/// Factory id (Guid) to FactoryEntry; an entry's Factory instance stays null until GetFactory
	/// loads it.
	/// </summary>
	private IDictionary factories;

	/// <summary>
	/// Extension key (without dot, or the special keys "*" and ".") to an ArrayList of
	/// FactoryPriority, kept in ascending priority order by AddFactoryToList.
	/// </summary>
	private IDictionary factoriesByExtension;

	/// <summary>
	/// Button order matters: the file-change loop treats answers 0, 1, 2 and 3 as Yes, Yes to all,
	/// No and No to all.
	/// </summary>
	private string[] dialogButtons;

	/// <summary>
	/// Ensures SubscribeFileChanges runs only on the first LoadFromCache.
	/// </summary>
	private bool cacheLoaded;

	/// <summary>
	/// Set while the file-change queue is being drained, so a nested notification only enqueues its
	/// event instead of starting a second loop.
	/// </summary>
	private bool processingFileEvents;

	/// <summary>
	/// Queue of file-change events; synchronizedFileEvents wraps this same list, so events added
	/// during a reload prompt are drained by the running loop.
	/// </summary>
	private ArrayList pendingFileEvents;

	private ArrayList synchronizedFileEvents;

	event DocumentEventHandler IDocumentService.DocumentAdded {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { documentAdded += value; }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { documentAdded -= value; }
	}

	event EventHandler IDocumentService.ActiveDocumentChanged {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { activeDocumentChanged += value; }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { activeDocumentChanged -= value; }
	}

	event DocumentEventHandler IDocumentService.DocumentActivated {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { documentActivated += value; }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { documentActivated -= value; }
	}

	event DocumentClosingEventHandler IDocumentService.DocumentClosing {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { documentClosing += value; }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { documentClosing -= value; }
	}

	event DocumentEventHandler IDocumentService.DocumentClosed {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { documentClosed += value; }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { documentClosed -= value; }
	}

	event DocumentEventHandler IDocumentService.DocumentDeactivated {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { documentDeactivated += value; }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { documentDeactivated -= value; }
	}

	event DocumentSavingEventHandler IDocumentService.DocumentSaving {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { documentSaving += value; }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { documentSaving -= value; }
	}

	event DocumentSavedEventHandler IDocumentService.DocumentSaved {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { documentSaved += value; }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { documentSaved -= value; }
	}

	event DocumentEventHandler IDocumentService.DocumentChanged {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { documentChanged += value; }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { documentChanged -= value; }
	}

	event DocumentEventHandler IDocumentService.DocumentReloaded {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { documentReloaded += value; }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { documentReloaded -= value; }
	}

	IDocument IDocumentService.this[int index] {
		get {
			return (IDocument)this.List[index];
		}
	}

	IDocument IDocumentService.ActiveDocument {
		get {
			return activeDocument;
		}
		set {
			// GetDeferralLevel returns 0 in this class, so activation is immediate unless a
			// subclass overrides the deferral methods.
			if (GetDeferralLevel() > 0) {
				deferredActiveDocument = value;
				return;
			}
			SetActiveDocument(value);
		}
	}

	public DocumentServiceBase()
	{
		this.factories = new Hashtable();
		// Case-insensitive keys let "SQL" and "sql" reach the same factory bucket.
		this.factoriesByExtension = new Hashtable((IEqualityComparer)StringComparer.InvariantCultureIgnoreCase);
		this.dialogButtons = new string[4]{GlossaryRes.YesButton, GlossaryRes.YesToAllButton, GlossaryRes.NoButton, GlossaryRes.NoToAllButton};
		this.pendingFileEvents = new ArrayList();
	}

	public virtual int AddDocument(IDocument document) {
		return List.Add((object)document);
	}

	/// <summary>
	/// Removes only the first matching entry; returns 0 on success and -1 if the document is not in
	/// the list.
	/// </summary>
	public virtual int RemoveDocument(IDocument document) {
		for (int index = 0; index < Count; index++) {
			if (this[index] == document) {
				RemoveAt(index);
				return 0;
			}
		}
		return -1;
	}

	/// <summary>
	/// Builds a Windows dialog filter string of "label|patterns" pairs. Named filters whose usages
	/// contain all requested bits are grouped by DisplayPriority; the "any file" entry is added
	/// unless a project filter is requested. An optional combined entry goes first. Example: with
	/// "SQL|*.sql" (priority 1) and "Text|*.txt" (priority 2), both flagged generic, and the
	/// generic bit requested, the result is "Generic|*.sql;*.txt|SQL|*.sql|Text|*.txt|" followed by
	/// the any-file filter.
	/// </summary>
	internal string BuildFileFilter(FilterUsages usages) {
		string filter = string.Empty;
		int count = 0;
		string genericFilter = null;
		bool includeGeneric = (usages & FilterUsages.c_GenericFileFilter) == FilterUsages.c_GenericFileFilter;
		if (includeGeneric)
			usages &= ~FilterUsages.c_GenericFileFilter;
		SortedList<int, string> sortedFilters = new SortedList<int, string>();
		foreach (FactoryEntry entry in this.factories.Values) {
			foreach (FilterDescriptor descriptor in entry.Filters) {
				// Index just after the first '|'; a descriptor with no '|' yields 0 and is skipped
				// entirely.
				int patternStart = descriptor.Filter.IndexOf('|') + 1;
				if (patternStart != 0) {
					if ((descriptor.Usages & usages) == usages) {
						string existing;
						// Descriptors sharing a DisplayPriority are joined into one slot, so their
						// relative order follows the enumeration of the factories hashtable.
						if (sortedFilters.TryGetValue(descriptor.DisplayPriority, out existing))
							sortedFilters[descriptor.DisplayPriority] = existing + "|" + descriptor.Filter;
						else
							sortedFilters.Add(descriptor.DisplayPriority, descriptor.Filter);
					}
					if (includeGeneric && (descriptor.Usages & FilterUsages.c_GenericFileFilter) == FilterUsages.c_GenericFileFilter) {
						if (genericFilter == null)
							genericFilter = GlossaryRes.GenericFileFilter + "|";
						else
							genericFilter += ";";
						// Only the pattern part after the first '|' is added to the combined
						// entry, separated by ';'.
						genericFilter += descriptor.Filter.Substring(patternStart);
					}
				}
			}
		}
		foreach (string item in sortedFilters.Values) {
			if (count != 0)
				filter += "|";
			filter += item;
			count++;
		}
		if ((usages & FilterUsages.c_ProjectFileFilter) != FilterUsages.c_ProjectFileFilter) {
			if (count != 0)
				filter += "|";
			filter += GlossaryRes.AnyFileFilter;
		}
		// The project service is optional; without it no project extensions are added.
		IProjectService projects = ServiceManager.IsServiceRegistered<IProjectService>() ? ServiceManager.Projects : null;
		if (projects != null && (usages & FilterUsages.c_ProjectFileFilter) != FilterUsages.c_ProjectFileFilter) {
			string[] extensions = projects.GetProjectExtensions(Guid.Empty);
			if (extensions != null) {
				// Project extensions extend the combined entry even when the generic bit was not
				// requested. This creates the combined entry, with its generic label, if none
				// exists yet.
				foreach (string extension in extensions) {
					if (genericFilter == null)
						genericFilter = GlossaryRes.GenericFileFilter + "|";
					else
						genericFilter += ";";
					genericFilter = genericFilter + "*." + extension;
				}
			}
		}
		if (genericFilter != null)
			return genericFilter + "|" + filter;
		return filter;
	}

	/// <summary>
	/// Returns an existing document, a new one from the first factory that produces one, or null.
	/// Null comes back when the user declines closing a conflicting document, the close fails, or
	/// no factory is found. logicalView is passed by ref so the chosen factory can replace it.
	/// </summary>
	public virtual IDocument CreateDocumentCore(string moniker, ref string logicalView, Guid editorFactoryId, bool isPreview, Encoding encoding, IHierarchy hierarchy, INode item, bool suppressIOErrors) {
		IDocument document = this.FindDocument(moniker);
		if (document != null && !ServiceManager.GetService<IShell>().InitParameters.Features.EnableDuplicateMonikers) {
			bool mustClose = true;
			// The open document is reused only if no factory was requested or it matches the
			// document's own. It must also have a window, and either no view is requested or the
			// requested logical view maps to an existing view, which is then activated.
			if (editorFactoryId == Guid.Empty || editorFactoryId == document.EditorFactoryId) {
				if (document.Window != null) {
					if (!string.IsNullOrEmpty(logicalView)) {
						string viewName = document.MapLogicalView(logicalView);
						if (!string.IsNullOrEmpty(viewName)) {
							IDocumentView view = document.Views[viewName];
							if (view != null) {
								document.Window.ActiveView = view;
								mustClose = false;
							}
						}
					} else {
						mustClose = false;
					}
				}
			}
			if (mustClose) {
				if (!ServiceManager.Messages.AskQuestion(null, String.Format(ShellSR.CloseAlreadyOpenDocument, moniker)) ||
					!this.CloseDocument(document, SaveOptions.NoSave))
					return null;
				document = null;
			}
			else {
				return document;
			}
		}
		// An explicit editorFactoryId bypasses extension lookup and yields a one-element list.
		IList<Guid> factoryIds = this.GetFactoryList(moniker, editorFactoryId, false);
		if (factoryIds == null || factoryIds.Count == 0)
			return null;
		// Subclasses may fill in the hierarchy and node for the moniker before any factory sees
		// them.
		this.ResolveHierarchy(moniker, ref hierarchy, ref item);
		foreach (Guid factoryId in factoryIds) {
			// GetFactory sits outside the try, so its OperationAbortedException for an unloadable
			// factory reaches the caller.
			IDocumentFactory factory = this.GetFactory(factoryId);
			if (factory != null) {
				try {
					document = factory.CreateDocument(moniker, ref logicalView, isPreview, encoding, hierarchy, item, suppressIOErrors);
				}
				catch (OperationAbortedException) {
					// A factory aborting stops the search; NotSupportedException instead moves on
					// to the next candidate.
					break;
				}
				catch (NotSupportedException) {
				}
				if (document != null) {
					// Stamps the producing factory's id when the factory left it empty, so a later
					// CreateDocumentCore call for the same moniker can match it.
					if (document.EditorFactoryId == Guid.Empty) {
						document.EditorFactoryId = factoryId;
					}
					break;
				}
			}
		}
		return document;
	}

	protected virtual int GetDeferralLevel() {
		return 0;
	}

	protected virtual void SetDeferralLevel(int value) {
	}

	protected virtual void SubscribeFileChanges() {
		ServiceManager.FileChange.FileChanged += new FileSystemEventHandler(ServiceManager_FileChangingService_FileChanged);
	}

	/// <summary>
	/// Starts file watching for saved, file-backed documents and raises DocumentAdded. Handler
	/// exceptions go to HandleException, so they do not propagate out of the CollectionBase insert.
	/// </summary>
	protected override void OnInsertComplete(int index, object value) {
		IDocument document = (IDocument)value;
		if (document is IPersistFileFormat && !document.IsNew) {
			ServiceManager.FileChange.AddFile(((IPersistFileFormat)document).FileName);
		}
		try
		{
			if (documentAdded != null)
				documentAdded(document);
		}
		catch (Exception ex)
		{
			ServiceManager.HandleException(this, ex);
		}
	}

	/// <summary>
	/// Raises DocumentClosed before any other cleanup. Removing the last document clears the active
	/// document and, if it was that document's window, the active window. File watching stops only
	/// for documents that were saved to a file.
	/// </summary>
	protected override void OnRemoveComplete(int index, object value) {
		IDocument document = (IDocument)value;
		OnDocumentClosed(document);
		if (Count == 0) {
			this.ChangeActiveDocument(null);
			if (ServiceManager.Windows.ActiveWindow == document.Window)
				ServiceManager.Windows.ActiveWindow = null;
		}
		IPropertyBrowserService propertyBrowser = ServiceManager.TryGetService<IPropertyBrowserService>();
		if (propertyBrowser != null)
			propertyBrowser.UpdateSelectedObject(false);
		if (document is IPersistFileFormat && !document.IsNew) {
			ServiceManager.FileChange.RemoveFile(((IPersistFileFormat)document).FileName);
		}
	}

	/// <summary>
	/// activeDocument is assigned before any event fires, so deactivation, activation and
	/// ActiveDocumentChanged handlers all observe the new value.
	/// </summary>
	protected void SetActiveDocument(IDocument document) {
		if (this.activeDocument != document) {
			IDocument previous = this.activeDocument;
			this.activeDocument = document;
			if (previous != null)
				this.OnDocumentDeactivated(previous);
			if (this.activeDocument != null)
				this.OnDocumentActivated(this.activeDocument);
			this.deferredActiveDocument = null;
			this.OnActiveDocumentChanged(EventArgs.Empty);
		}
	}

	/// <summary>
	/// Returns null for an unknown id. Otherwise the factory is resolved lazily: first from the
	/// owning module after loading it, then from the global service table. It is cached in the
	/// entry, and OperationAbortedException is thrown if neither source supplies it.
	/// </summary>
	public IDocumentFactory GetFactory(Guid factoryId) {
		FactoryEntry entry = factories[factoryId] as FactoryEntry;
		if (entry == null)
			return null;
		if (entry.Factory == null) {
			IModule module = ServiceManager.Modules.LoadModule(entry.ModuleId);
			if (entry.Factory == null && module != null) {
				entry.Factory = module.GetService(factoryId) as IDocumentFactory;
			}
			if (entry.Factory == null) {
				entry.Factory = ServiceManager.GetService(factoryId) as IDocumentFactory;
			}
			if (entry.Factory == null) {
				throw new OperationAbortedException();
			}
		}
		return entry.Factory;
	}

	protected virtual void ResolveHierarchy(string moniker, ref IHierarchy hierarchy, ref INode item) {
	}

	internal FactoryEntry GetFactoryEntry(Guid guid) {
		return factories[guid] as FactoryEntry;
	}

	/// <summary>
	/// Collects candidate factory ids for a moniker in ascending priority order, or null if there
	/// are none. File monikers use the bucket for their extension plus, unless isProject, the "*"
	/// bucket. Other monikers use the "." bucket. Example: "C:\x\a.SQL" gives extension "SQL",
	/// which the case-insensitive table matches to the "sql" bucket.
	/// </summary>
	public IList<Guid> GetFactoryList(string moniker, bool isProject) {
		bool isFile = false;
		ArrayList candidates = null;
		string extension = string.Empty;
		if (!string.IsNullOrEmpty(moniker) && this.IsFileDocument(moniker)) {
			try {
				string fileName = System.IO.Path.GetFileName(moniker);
				// A file name with invalid characters keeps the empty extension but still counts
				// as a file. An exception from GetFileName leaves isFile false, so the "." bucket
				// is used.
				if (fileName.IndexOfAny(FileNameCharacters.InvalidChars) < 0)
					extension = System.IO.Path.GetExtension(fileName).TrimStart(new char[]{'.'});
				isFile = true;
			}
			catch {
			}
		}
		if (!isFile) {
			candidates = factoriesByExtension["."] as ArrayList;
		}
		else {
			candidates = new ArrayList();
			ArrayList list = factoriesByExtension[extension] as ArrayList;
			if (list != null)
				candidates.AddRange(list);
			if (!isProject) {
				list = factoriesByExtension["*"] as ArrayList;
				if (list != null)
					candidates.AddRange(list);
			}
		}
		if (candidates != null && candidates.Count > 0) {
			// The extension and wildcard buckets are merged, so the combined list is sorted again
			// to interleave their priorities.
			candidates.Sort(new FactoryPriorityComparer());
			List<Guid> result = new List<Guid>();
			foreach (FactoryPriority priority in candidates) {
				result.Add(priority.FactoryId);
			}
			return result;
		}
		else {
			return null;
		}
	}

	private IList<Guid> GetFactoryList(string moniker, Guid editorFactoryId, bool isProject) {
		if (editorFactoryId != Guid.Empty) {
			List<Guid> result = new List<Guid>();
			result.Add(editorFactoryId);
			return result;
		}
		return this.GetFactoryList(moniker, isProject);
	}

	/// <summary>
	/// Reads factory metadata from HKLM under the shell's RegistryRoot plus "Editors". Each subkey
	/// is named by a factory Guid and holds a "Module" Guid, an optional "Extensions" key (value
	/// name to int priority) and "Filters" subkeys. Any unreadable key or value is traced and
	/// skipped. Entries are written straight into factories, replacing same-id entries, and
	/// factoriesByExtension is left unchanged.
	/// </summary>
	private void UpdateFactories() {
		RegistryKey editorsKey = null;
		try {
			editorsKey = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.RegistryRoot + "Editors", false);
		}
		catch (Exception ex) {
			Tracer.WriteException(ex);
		}
		if (editorsKey == null)
			return;
		string[] factoryKeyNames = null;
		try {
			factoryKeyNames = editorsKey.GetSubKeyNames();
		}
		catch (Exception ex) {
			Tracer.WriteException(ex);
		}
		try {
			if (factoryKeyNames != null) {
				foreach (string factoryKeyName in factoryKeyNames) {
					Guid factoryId = Guid.Empty;
					try {
						factoryId = new Guid(factoryKeyName);
					}
					catch (Exception ex) {
						Tracer.WriteException(ex);
					}
					// Subkey names that do not parse as a Guid leave factoryId empty and are
					// skipped.
					if (factoryId == Guid.Empty)
						continue;
					RegistryKey factoryKey = null;
					try {
						factoryKey = editorsKey.OpenSubKey(factoryKeyName, false);
					}
					catch (Exception ex)
					{
						Tracer.WriteException(ex);
					}
					if (factoryKey != null) {
						try {
							Guid moduleId = Guid.Empty;
							try {
								moduleId = new Guid(factoryKey.GetValue("Module", null) as string);
							}
							catch (Exception ex) {
								Tracer.WriteException(ex);
							}
							// Factories whose module is missing or not registered with the module
							// service are ignored.
							if (moduleId == Guid.Empty || !ServiceManager.Modules.IsModuleRegistered(moduleId))
								continue;
							string name = factoryKey.GetValue(null, null) as string;
							string displayName = MiscUtils.GetStringResource(factoryKey, "Name", name);
							FactoryEntry entry = new FactoryEntry(name, displayName, factoryId, moduleId);
							factories[factoryId] = entry;
							RegistryKey extensionsKey = null;
							try {
								extensionsKey = factoryKey.OpenSubKey("Extensions", false);
							}
							catch (Exception ex) {
								Tracer.WriteException(ex);
							}
							if (extensionsKey != null) {
								try {
									string[] extensionNames = null;
									try {
										extensionNames = extensionsKey.GetValueNames();
									}
									catch (Exception ex) {
										Tracer.WriteException(ex);
									}
									if (extensionNames != null) {
										foreach (string extension in extensionNames) {
											// A missing or non-integer priority leaves
											// int.MaxValue, which ranks the extension last.
											int priority = int.MaxValue;
											try {
												priority = (int)extensionsKey.GetValue(extension, priority);
											}
											catch {
											}
											entry.AddExtension(extension, priority);
										}
									}
								}
								finally {
									extensionsKey.Close();
								}
							}
							RegistryKey filtersKey = null;
							try {
								filtersKey = factoryKey.OpenSubKey("Filters", false);
							}
							catch (Exception ex) {
								Tracer.WriteException(ex);
							}
							if (filtersKey != null) {
								try {
									string[] filterKeyNames = null;
									try {
										filterKeyNames = filtersKey.GetSubKeyNames();
									}
									catch (Exception ex) {
										Tracer.WriteException(ex);
									}
									if (filterKeyNames != null) {
										foreach (string filterKeyName in filterKeyNames) {
											RegistryKey filterKey = null;
											try {
												filterKey = filtersKey.OpenSubKey(filterKeyName, false);
											}
											catch (Exception ex) {
												Tracer.WriteException(ex);
											}
											if (filterKey != null) {
												try {
													string filter = MiscUtils.GetStringResource(filterKey, "Filter", null);
													if (!string.IsNullOrEmpty(filter)) {
														int displayPriority = int.MaxValue;
														// A missing or non-integer Usage leaves 0, which
														// matches only a request with no usage bits in
														// BuildFileFilter.
														int usage = 0;
														try {
															displayPriority = (int)filterKey.GetValue("DisplayPriority", displayPriority);
														}
														catch {
														}
														try {
															usage = (int)filterKey.GetValue("Usage", usage);
														}
														catch {
														}
														entry.AddFilter(filter, displayPriority, (FilterUsages)usage);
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
	/// Silently skips factories of unregistered modules, rejects duplicate ids, and indexes each
	/// extension in lowercase.
	/// </summary>
	private void AddFactory(FactoryEntry data) {
		if (data.ModuleId != Guid.Empty && !ServiceManager.Modules.IsModuleRegistered(data.ModuleId))
			return;
		if (factories[data.Id] != null)
			throw new ArgumentException("Another factory with the same ID is already registered.");
		this.factories.Add(data.Id, data);
		foreach (ExtensionPriority extension in data.Extensions) {
			string key = extension.Extension.ToLower();
			ArrayList list = factoriesByExtension[key] as ArrayList;
			if (list == null)
				factoriesByExtension.Add(key, list = new ArrayList());
			this.AddFactoryToList(list, data.Id, extension.Priority);
		}
	}

	/// <summary>
	/// Keeps the list ascending by priority. A new entry goes before existing entries of equal
	/// priority: inserting 20 into [10, 20] stops at index 1, giving [10, 20(new), 20].
	/// </summary>
	private void AddFactoryToList(ArrayList list, Guid factoryId, int priority) {
		int index = 0;
		while (index < list.Count && priority > ((FactoryPriority)list[index]).Priority)
			index += 1;
		list.Insert(index, new FactoryPriority(factoryId, priority));
	}

	#region ICacheable Members

	/// <summary>
	/// Disposes only factories that were actually instantiated, then empties both lookup tables.
	/// </summary>
	public void DiscardLoadedData() {
		foreach (FactoryEntry entry in this.factories.Values) {
			if (entry.Factory is IDisposable)
				((IDisposable)entry.Factory).Dispose();
		}
		this.factories.Clear();
		this.factoriesByExtension.Clear();
	}

	/// <summary>
	/// The read order must match SaveToCache exactly: factory count, then per factory its id,
	/// module id, name and display name. Next come the extension count and (extension, priority)
	/// pairs, then the filter count and (filter, display priority, usages) triples. AddFactory may
	/// drop an entry or throw on a repeated id.
	/// </summary>
	public void LoadFromCache(Stream stream) {
		int factoryCount = StreamHelper.ReadInt(stream);
		for (int factoryIndex = 0; factoryIndex < factoryCount; factoryIndex++) {
			Guid factoryId = StreamHelper.ReadGuid(stream);
			Guid moduleId = StreamHelper.ReadGuid(stream);
			string name = StreamHelper.ReadString(stream);
			string displayName = StreamHelper.ReadString(stream);
			FactoryEntry entry = new FactoryEntry(name, displayName, factoryId, moduleId);
			int extensionCount = StreamHelper.ReadInt(stream);
			for (int index = 0; index < extensionCount; index++) {
				string extension = StreamHelper.ReadString(stream);
				int priority = StreamHelper.ReadInt(stream);
				entry.AddExtension(extension, priority);
			}
			int filterCount = StreamHelper.ReadInt(stream);
			for (int index = 0; index < filterCount; index++) {
				string filter = StreamHelper.ReadString(stream);
				int displayPriority = StreamHelper.ReadInt(stream);
				FilterUsages usages = (FilterUsages)StreamHelper.ReadInt(stream);
				entry.AddFilter(filter, displayPriority, usages);
			}
			AddFactory(entry);
		}
		if (!cacheLoaded) {
			cacheLoaded = true;
			SubscribeFileChanges();
		}
	}

	public void SaveToCache(Stream stream) {
		// Metadata is refreshed from the registry just before writing, so the cache reflects the
		// current registry state plus any entries already loaded.
		UpdateFactories();
		ICollection values = factories.Values;
		StreamHelper.WriteInt(stream, values.Count);
		foreach (FactoryEntry entry in factories.Values) {
			StreamHelper.WriteGuid(stream, entry.Id);
			StreamHelper.WriteGuid(stream, entry.ModuleId);
			StreamHelper.WriteString(stream, entry.Name);
			StreamHelper.WriteString(stream, entry.DisplayName);
			StreamHelper.WriteInt(stream, entry.Extensions.Count);
			foreach (ExtensionPriority extension in entry.Extensions) {
				StreamHelper.WriteString(stream, extension.Extension);
				StreamHelper.WriteInt(stream, extension.Priority);
			}
			StreamHelper.WriteInt(stream, entry.Filters.Count);
			foreach (FilterDescriptor descriptor in entry.Filters) {
				StreamHelper.WriteString(stream, descriptor.Filter);
				StreamHelper.WriteInt(stream, descriptor.DisplayPriority);
				StreamHelper.WriteInt(stream, (int)descriptor.Usages);
			}
		}
	}

	#endregion

	public Guid GetFactoryModuleId(Guid guidEditorFactory) {
		FactoryEntry data = factories[guidEditorFactory] as FactoryEntry;
		if (data == null)
			return Guid.Empty;
		return data.ModuleId;
	}

	/// <summary>
	/// Unlike BuildFileFilter, a filter qualifies when it shares any bit with usages, not all of
	/// them. Returns null for an unknown factory.
	/// </summary>
	public virtual ICollection GetFactoryDialogFilters(Guid guidEditorFactory, FilterUsages usages) {
		FactoryEntry data = factories[guidEditorFactory] as FactoryEntry;
		if (data == null)
			return null;

		ArrayList list = new ArrayList();
		foreach (FilterDescriptor item in data.Filters)
			if ((item.Usages & usages) != 0)
				list.Add(item.Filter);
		return list;
	}

	/// <summary>
	/// Falls back from display name to name to empty string; only an unknown id gives null.
	/// </summary>
	public virtual string GetFactoryName(Guid guidEditorFactory) {
		FactoryEntry data = factories[guidEditorFactory] as FactoryEntry;
		if (data == null)
			return null;
		string name = data.DisplayName;
		if (string.IsNullOrEmpty(name))
			name = data.Name;
		if (name == null)
			name = string.Empty;
		return name;
	}

	/// <summary>
	/// An unloadable but registered factory makes GetFactory throw rather than return false.
	/// </summary>
	public bool IsDocumentViewSupported(Guid factory, string logicalViewName, string extendedType) {
		IDocumentFactory doc_factory = GetFactory(factory);
		return doc_factory != null && doc_factory.IsDocumentViewSupported(logicalViewName, extendedType);
	}

	public IDocument CreateDocument(string moniker, string logicalView, Guid factoryId, bool isPreview, Encoding encoding, IHierarchy hierarchy, INode item) {
		return CreateDocument(moniker, logicalView, factoryId, isPreview, encoding, hierarchy, item, false);
	}

	public IDocument CreateDocument(string moniker, string logicalView, Guid factoryId, bool isPreview, Encoding encoding, IHierarchy hierarchy, INode item, bool suppressIOErrors) {
		// Works on a copy, so any view name the factory writes back is discarded.
		string view = logicalView;
		return CreateDocumentCore(moniker, ref view, factoryId, isPreview, encoding, hierarchy, item, suppressIOErrors);
	}

	/// <summary>
	/// Matches a document by moniker or, for unsaved documents, by name. Returns the first match in
	/// list order; null or empty input gives null.
	/// </summary>
	public IDocument FindDocument(string moniker) {
		if (moniker == null || moniker == String.Empty)
			return null;

		foreach (IDocument doc in this) {
			if (MiscUtils.CompareMonikers(moniker, doc.Moniker)) {
				return doc;
			}
			else if (doc.IsNew && MiscUtils.CompareMonikers(doc.Name, moniker)) {
				return doc;
			}
		}
		return null;
	}

	/// <summary>
	/// Registers an instance for a Guid, creating a module-less entry when none exists. Throws if
	/// an instance is already set, including one loaded earlier by GetFactory.
	/// </summary>
	public void RegisterDocumentFactory(Guid guid, IDocumentFactory instance) {
		if (guid == Guid.Empty)
			throw new ArgumentException("Invalid factory ID.");
		if(instance == null)
			throw new ArgumentException("Factory cannot be null.");

		FactoryEntry data = factories[guid] as FactoryEntry;
		if(data == null) {
			data = new FactoryEntry(null, null, guid, Guid.Empty);
			AddFactory(data);
		}
		if(data.Factory != null)
			throw new Exception("Factory instance is already set and cannot be overwritten.");
		data.Factory = instance;
	}

	/// <summary>
	/// Monikers ending in ')' are treated as non-file documents; null and empty are not files
	/// either.
	/// </summary>
	public bool IsFileDocument(string moniker) {
		return !string.IsNullOrEmpty(moniker) && !moniker.EndsWith(")");
	}

	/// <summary>
	/// Ignores documents not in the list. true raises DocumentReloaded (after hierarchy refresh)
	/// and false raises DocumentChanged.
	/// </summary>
	public void NotifyDocumentChanged(IDocument document, bool changed) {
		if (!this.InnerList.Contains(document)) {
			return;
		}

		if (changed) {
			OnDocumentReloaded(document);
		}
		else {
			OnDocumentChanged(document);
		}
	}

	public virtual void Unload() {
		// TryGetService avoids failing when the file-change service is already gone during
		// shutdown.
		IFileChangeService changingService = ServiceManager.TryGetService<IFileChangeService>();
		if (changingService != null)
			changingService.FileChanged -= ServiceManager_FileChangingService_FileChanged;
	}

	protected virtual void OnActiveDocumentChanged(EventArgs e) {
		if (activeDocumentChanged != null) {
			activeDocumentChanged(this, e);
		}
	}

	protected virtual void OnDocumentActivated(IDocument document) {
		if (documentActivated != null) {
			documentActivated(document);
		}
	}

	/// <summary>
	/// Returns true when closing should be cancelled. All handlers share the same ref flag, so a
	/// later handler can overwrite an earlier one's decision.
	/// </summary>
	internal bool ConfirmDocumentClosing(IDocument document) {
		bool cancel = false;

		if (documentClosing != null) {
			documentClosing(document, ref cancel);
		}
		return cancel;
	}

	protected virtual void OnDocumentClosed(IDocument document) {
		if (documentClosed != null) {
			documentClosed(document);
		}
	}

	protected virtual void OnDocumentDeactivated(IDocument document) {
		if (documentDeactivated != null) {
			documentDeactivated(document);
		}
	}

	/// <summary>
	/// Unlike closing, each handler is invoked separately and the first one setting cancel stops
	/// the rest; options and saveAs changes carry over to later handlers.
	/// </summary>
	protected virtual bool OnDocumentSaving(IDocument document, ref SaveOptions options, ref string saveAs) {
		bool cancel = false;
		if (documentSaving != null) {

			Delegate[] d = documentSaving.GetInvocationList();
			foreach (DocumentSavingEventHandler h in d) {
				h(document, ref options, ref saveAs, ref cancel);
				if (cancel) break;
			}
		}
		return cancel;
	}

	internal virtual void OnDocumentSaved(IDocument document, string oldMoniker) {
		if (documentSaved != null) {
			documentSaved(document, oldMoniker);
		}
	}

	protected virtual void OnDocumentChanged(IDocument document) {
		if (documentChanged != null) {
			documentChanged(document);
		}
	}

	/// <summary>
	/// Re-resolves hierarchy and node from the moniker before notifying, since a reload may change
	/// where the document belongs.
	/// </summary>
	protected virtual void OnDocumentReloaded(IDocument document) {
		IHierarchy hierarchy = null;
		INode item = null;
		ResolveHierarchy(document.Moniker, ref hierarchy, ref item);
		document.Hierarchy = hierarchy;
		document.Item = item;

		if (documentReloaded != null)
			documentReloaded(document);
	}

	/// <summary>
	/// Ignores changes to files no open document maps to; the match uses a case-insensitive compare
	/// of full paths. Relevant events are queued and drained in arrival order, and the user's
	/// answer carries across events. Yes and No ask again for the next file, Yes to all reloads
	/// without asking, and No to all skips the rest.
	/// </summary>
	private void ServiceManager_FileChangingService_FileChanged(object sender, FileSystemEventArgs e) {

		bool anyRelevantDocument = false;
		foreach (IDocument doc in this) {
			if (IsFileDocument(doc.Moniker) && string.Compare(Path.GetFullPath(doc.Moniker), e.FullPath, true) == 0) {
				anyRelevantDocument = true;
				break;
			}
		}

		if (!anyRelevantDocument) {
			return;
		}

		pendingFileEvents.Add(e);
		if (this.processingFileEvents) {
			return;
		}
		try {
			int result;
			FileSystemEventArgs eventArgs;
			this.processingFileEvents = true;
			if (synchronizedFileEvents == null)
				synchronizedFileEvents = ArrayList.Synchronized(pendingFileEvents);
			result = 0;
			while (synchronizedFileEvents.Count > 0) {
				try {
					// RemoveAt(0) in finally runs on every continue, so each event, even a null
					// one, is dequeued exactly once.
					eventArgs = (FileSystemEventArgs)synchronizedFileEvents[0];
					if (eventArgs == null) {
						continue;
					}
					switch (result) {
						case 0 :
						case 2 :
							// The previous answer is passed in as the dialog's default button.
							result = AskForDocumentReload(eventArgs.FullPath, result);
							if (result == 0 || result == 1)
								ReloadDocuments(eventArgs.FullPath);
							continue;
						case 1 :
							ReloadDocuments(eventArgs.FullPath);
							continue;
						default :
							continue;
					}
				}
				finally {
					synchronizedFileEvents.RemoveAt(0);
				}
			}
		}
		catch (Exception)
		{
		}
		finally {
			// An exception from the loop ends this drain; the flag reset lets the next
			// notification start a new one with any events still queued.
			processingFileEvents = false;
		}
	}

	private int AskForDocumentReload(string fileName, int nLastAnswer) {
		StringBuilder sb = new StringBuilder(fileName);

		sb.Append(Environment.NewLine).Append(Environment.NewLine);
		sb.Append(ShellSR.OutsideEditorFileModification);
		sb.Append(Environment.NewLine);
		sb.Append(ShellSR.ReloadQuestion);

		// Returns the index of the chosen entry in dialogButtons.
		return ServiceManager.Messages.ShowCustomMessage(null, sb.ToString(), null, dialogButtons, nLastAnswer, 2, MessageBoxIcon.Question);
	}

	/// <summary>
	/// Reloads every file-backed document whose full path matches, case-insensitively. A failed
	/// reload is reported and the remaining documents are still processed.
	/// </summary>
	private void ReloadDocuments(string fileName) {
		for (int index = 0; index < this.Count; ++index) {
			IPersistFileFormat doc = this[index] as IPersistFileFormat;
			if (doc != null &&
				string.Compare(Path.GetFullPath(doc.FileName),
				fileName, true) == 0) {
				try {
					((IDocument)doc).Reload(doc.FileName);
				}
				catch (Exception ex)
				{
					ServiceManager.HandleException(this, ex);
				}
			}
		}
	}
}
