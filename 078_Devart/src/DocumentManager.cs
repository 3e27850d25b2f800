/*
 * Keeps the open documents as a collection and, next to them, a registry of document factories
 * indexed by factory id and by file extension. The registry is filled from the Windows registry or
 * from a binary cache stream, and a factory instance is loaded lazily on first use. CreateDocument
 * first looks for an open document with the same moniker. It then takes the candidate factory ids,
 * either the one given or those matched by extension and ordered by priority, and tries each until
 * one returns a document. Collection insert and remove hooks register files with the file change
 * service and raise the document events. Outside edits to open files are queued and the user is
 * asked whether to reload each one.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Utils;
using Microsoft.Win32;

/// <summary>
/// Abstract: subclasses supply closing and saving. Every item in the underlying list is treated as
/// an IDocument, and the casts here assume that.
/// </summary>
internal abstract class DocumentManager: CollectionBase, IDocumentService, ICacheable
{
	public abstract bool CloseDocument(IDocument document, SaveOptions saveOptions);
	public abstract bool CloseDocuments(IEnumerable<IDocument> documents, SaveOptions saveOptions);
	public abstract bool SaveDocument(IDocument document, SaveOptions saveOptions, string newFileName);
	public abstract bool SaveDocuments(ICollection<IDocument> documents, SaveOptions saveOptions);

	/// <summary>
	/// One registration per factory id. Its Factory instance stays null until GetFactory or
	/// RegisterDocumentFactory sets it.
	/// </summary>
	protected Dictionary<Guid, FactoryRegistration> factoriesById = new Dictionary<Guid, FactoryRegistration>();
	/// <summary>
	/// Keys are compared case-insensitively. Each list is kept in ascending priority order by
	/// InsertIntoExtensionsList. The "*" key holds universal factories and the "." key holds
	/// factories for non-file monikers.
	/// </summary>
	protected Dictionary<string, List<PrioritizedFactory>> factoriesByExtension = new Dictionary<string, List<PrioritizedFactory>>(StringComparer.InvariantCultureIgnoreCase);
	protected IDocument activeDocument;
	/// <summary>
	/// Receives the value assigned to ActiveDocument while the suspend count is positive.
	/// SetActiveDocument clears it whenever the active document actually changes.
	/// </summary>
	protected IDocument deferredActiveDocument;

	public const string UniversalExtensionKey = "*";
	public const string NonFileKey = ".";

	public DocumentManager()
	{
		// The service is fetched once here and may be null, so every use below checks it first.
		SetFileChangeService(ServiceManager.GetService<IFileChangeService>());
	}

	protected IFileChangeService GetFileChangeService()
	{
		return _fileWatchService;
	}

	private void SetFileChangeService(IFileChangeService value)
	{
		_fileWatchService = value;
	}

	/// <summary>
	/// While this count is greater than zero, the ActiveDocument setter only records the value in
	/// deferredActiveDocument.
	/// </summary>
	protected int GetSuspendCount()
	{
		return _eventsLocked;
	}

	protected void SetSuspendCount(int value)
	{
		_eventsLocked = value;
	}

	/// <summary>
	/// List.Add runs OnInsertComplete, so file watching and the DocumentAdded event happen inside
	/// this call. The return value is the new index.
	/// </summary>
	public int AddDocument(IDocument document)
	{
		return List.Add(document);
	}

	/// <summary>
	/// Matches by reference with a linear scan. It returns 0 when the document is removed, not its
	/// index, and -1 when it is absent. RemoveAt runs OnRemoveComplete.
	/// </summary>
	public int RemoveDocument(IDocument document)
	{
		for (int i=0; i<Count; i++)
		{
			if (this[i] == document)
			{
				RemoveAt(i);
				return 0;
			}
		}
		return -1;
	}

	#region IDocumentService Members

	/// <summary>
	/// An unknown id gives null. For a known id without an instance, the code loads its module and
	/// asks the module's services, then the global services. If neither yields a factory it throws
	/// OperationAbortedException. A found instance is stored in the registration, so later calls
	/// skip loading.
	/// </summary>
	public IDocumentFactory GetFactory(Guid factoryId)
	{
		FactoryRegistration item = null;
		factoriesById.TryGetValue(factoryId, out item);
		if (item == null)
		{
			return null;
		}
		if (item.Factory == null)
		{
			IModule module = ServiceManager.Modules.LoadModule(item.ModuleId);
			if (item.Factory == null && module != null)
			{
				item.Factory = module.GetService(factoryId) as IDocumentFactory;
			}
			if (item.Factory == null)
			{
				item.Factory = ServiceManager.GetService(factoryId) as IDocumentFactory;
			}
			if (item.Factory == null)
			{
				throw new OperationAbortedException();
			}
		}
		return item.Factory;
	}

	public Guid[] GetFactoryList()
	{
		List<Guid> list = new List<Guid>(factoriesById.Keys);
		return list.ToArray();
	}

	/// <summary>
	/// For a file moniker, the extension is taken without its dot: "C:\q\a.SQL" gives "SQL", which
	/// matches a "sql" key. Universal factories are added unless excluded. Empty or non-file
	/// monikers, or a path that makes Path throw, use the "." list. The result is null when no
	/// factory matches.
	/// </summary>
	public Guid[] GetFactoryList(string moniker, bool excludeUniversalFactories)
	{
		bool allFilters = false;
		List<PrioritizedFactory> factoryExtensions = null;

		string extension = String.Empty;
		// trying to retrieve extension of the file name
		if (!String.IsNullOrEmpty(moniker) && IsFileDocument(moniker))
		{
			try
			{
				string fileName = Path.GetFileName(moniker);
				// If the name holds invalid path characters, extension stays empty while
				// allFilters is still set, so the lookup below uses the empty key.
				if (fileName.IndexOfAny(Path.GetInvalidPathChars()) < 0)
				{
					extension = Path.GetExtension(fileName).TrimStart(new char[] {'.'});
				}
				allFilters = true;
			}
			catch
			{
			}
		}
		// retrieve all supported factories for given extension
		if (!allFilters)
		{
			factoriesByExtension.TryGetValue(NonFileKey, out factoryExtensions);
		}
		else
		{
			// A fresh list is built so that appending the universal factories does not alter the
			// lists stored in the dictionary.
			factoryExtensions = new List<PrioritizedFactory>();
			List<PrioritizedFactory> tmpList = null;
			if (factoriesByExtension.TryGetValue(extension, out tmpList))
			{
				factoryExtensions.AddRange(tmpList);
			}
			if (!excludeUniversalFactories && factoriesByExtension.TryGetValue(UniversalExtensionKey, out tmpList))
			{
				factoryExtensions.AddRange(tmpList);
			}
		}
		
		if (factoryExtensions != null && factoryExtensions.Count > 0)
		{
			// The merged list is reordered with PrioritizedFactoryComparer so that
			// extension-specific and universal factories interleave by priority.
			factoryExtensions.Sort(new PrioritizedFactoryComparer());
			List<Guid> factoryIds = new List<Guid>();
			foreach (PrioritizedFactory factoryExtension in factoryExtensions)
			{
				factoryIds.Add(factoryExtension.FactoryId);
			}
			return factoryIds.ToArray();
		}

		return null;
	}

	/// <summary>
	/// Returns the registration only; unlike GetFactory it never loads a module or a factory
	/// instance.
	/// </summary>
	internal FactoryRegistration FindFactory(Guid factoryId)
	{
		FactoryRegistration item = null;
		factoriesById.TryGetValue(factoryId, out item);
		return item;
	}

	/// <summary>
	/// Filters use the "Description|pattern" form. A filter is listed only if its Usage contains
	/// every requested bit, and entries are ordered by DisplayPriority. When two filters share a
	/// priority, the first one seen wins and the other is dropped. With AppendGeneric, the patterns
	/// of filters flagged AppendGeneric are joined into one combined entry placed first, for
	/// example "generic|*.sql;*.txt|" followed by the rest. NoGeneric suppresses both the any-file
	/// entry and the project extensions.
	/// </summary>
	internal string BuildFileFilter(FilterUsages usages)
	{
		StringBuilder filter = new StringBuilder();
		int index = 0;
		StringBuilder genericFilterBuilder = new StringBuilder();
		// AppendGeneric is removed from usages so the all-bits test below does not require every
		// listed filter to carry it.
		bool append = (usages & FilterUsages.AppendGeneric) == FilterUsages.AppendGeneric;
		if (append)
		{
			usages &= ~FilterUsages.AppendGeneric;
		}

		SortedList<int, string> sortedFilters = new SortedList<int, string>();
		foreach (FactoryRegistration factory in factoriesById.Values)
		{
			foreach (FileDialogFilter df in factory.Filters)
			{
				// idx is the position just after the first '|'. Filters without a '|' give 0 and
				// are skipped entirely.
				int idx = df.Filter.IndexOf('|') + 1;
				if (idx > 0)
				{
					// A subset test: asking for two usage bits lists only filters that have both
					// of them.
					if ((df.Usage & usages) == usages && !sortedFilters.ContainsKey(df.DisplayPriority))
					{
						sortedFilters.Add(df.DisplayPriority, df.Filter);
					}
					if (append && ((df.Usage & FilterUsages.AppendGeneric) == FilterUsages.AppendGeneric))
					{
						if (genericFilterBuilder.Length == 0)
						{
							genericFilterBuilder.Append(GlossaryRes.GenericFileFilter).Append("|");
						}
						else
						{
							genericFilterBuilder.Append(";");
						}
						genericFilterBuilder.Append(df.Filter.Substring(idx));
					}
				}
			}
		}
		foreach (string item in sortedFilters.Values)
		{
			if (index > 0)
			{
				filter.Append("|");
			}
			filter.Append(item);
			index++;
		}

		// The any-file entry always comes after the factory filters, separated by a '|' only when
		// filters precede it.
		if ((usages & FilterUsages.NoGeneric) != FilterUsages.NoGeneric)
		{
			if(index > 0)
			{
				filter.Append("|"); // add last delimiter
			}
			filter.Append(GlossaryRes.AnyFileFilter); 
		}

		// Project file extensions join the combined entry as "*.ext" patterns, and they can start
		// that entry even when no factory filter asked for AppendGeneric.
		IProjectService ps = ServiceManager.IsServiceRegistered<IProjectService>() ? ServiceManager.Projects : null;
		if (ps != null && ((usages & FilterUsages.NoGeneric) != FilterUsages.NoGeneric))
		{
			string[] extensions = ps.GetProjectExtensions(Guid.Empty);
			if (extensions != null)
			{
				foreach(string extension in extensions)
				{
					if (genericFilterBuilder.Length > 0)
					{
						genericFilterBuilder.Append(";");
					}
					else
					{
						genericFilterBuilder.Append(GlossaryRes.GenericFileFilter).Append("|");
					}
					genericFilterBuilder.Append("*.").Append(extension);
				}
			}
		}

		if (genericFilterBuilder.Length > 0)
		{
			// The combined entry is prepended so it becomes the first choice in the dialog filter.
			return genericFilterBuilder.Append("|").Append(filter).ToString();
		}

		return filter.ToString();
	}

	internal virtual void OnDocumentSaved(IDocument document, string oldMoniker)
	{
		if (DocumentSaved != null)
		{
			DocumentSaved(document, oldMoniker);
		}
	}

	/// <summary>
	/// Handlers share the cancel flag by reference, so the result is whatever value the handlers
	/// leave in it.
	/// </summary>
	internal bool RaiseDocumentClosing(IDocument document)
	{
		bool cancel = false;
		if (DocumentClosing != null)
		{
			DocumentClosing(document, ref cancel);
		}
		return cancel;
	}
	#endregion

	#region Events
	/// <summary>
	/// Hooks outside file changes to OnFileChanged. LoadFromCache calls this only on its first run.
	/// </summary>
	protected virtual void Initialize()
	{
		if (GetFileChangeService() != null)
		{
			GetFileChangeService().FileChanged += new FileSystemEventHandler(OnFileChanged);
		}
	}

	/// <summary>
	/// Only persisted documents that are not new have their file watched. CollectionBase removes
	/// the item again if this hook throws, so exceptions from DocumentAdded handlers are reported
	/// instead, which keeps the document in the list.
	/// </summary>
	protected override void OnInsertComplete(int index, object value)
	{
		IDocument document = (IDocument)value;
		if (GetFileChangeService() != null && document is IPersistFileFormat && !document.IsNew)
		{
			GetFileChangeService().AddFile(((IPersistFileFormat)document).FileName);
		}
		try
		{
			if (DocumentAdded != null)
			{
				DocumentAdded(document);
			}
		}
		catch (Exception ex)
		{
			ServiceManager.HandleException(this, ex);
		}
	}

	/// <summary>
	/// DocumentClosed is raised before any cleanup. Removing the last document clears the active
	/// document, and clears the active window if it still belongs to that document. Watching of the
	/// document's file stops afterwards.
	/// </summary>
	protected override void OnRemoveComplete(int index, object value)
	{
		IDocument document = (IDocument)value;
		OnDocumentClosed(document);
		if (Count == 0)
		{
			ActiveDocument = null;
			if (ServiceManager.Windows.ActiveWindow == document.Window)
			{
				ServiceManager.Windows.ActiveWindow = null;
			}
		}

		IPropertyBrowserService pb = ServiceManager.TryGetService<IPropertyBrowserService>();
		if (pb != null)
		{
			pb.UpdateSelectedObject(false);
		}

		if (GetFileChangeService() != null && document is IPersistFileFormat && !document.IsNew)
		{
			GetFileChangeService().RemoveFile(((IPersistFileFormat)document).FileName);
		}
	}

	/// <summary>
	/// Does nothing when the value is unchanged. The field is updated before any event fires, so
	/// handlers already see the new ActiveDocument. Deactivation is raised before activation, and
	/// ActiveDocumentChanged comes last.
	/// </summary>
	protected void SetActiveDocument(IDocument value)
	{
		if (activeDocument != value)
		{
			IDocument last = activeDocument;
			activeDocument = value;
			if (last != null)
			{
				OnDocumentDeactivated(last);
			}
			if (activeDocument != null)
			{
				OnDocumentActivated(activeDocument);
			}
			deferredActiveDocument = null;
			OnActiveDocumentChanged(EventArgs.Empty);
		}
	}

	/// <summary>
	/// Hook for subclasses to correct the hierarchy and node for a moniker; the base version leaves
	/// both unchanged.
	/// </summary>
	protected virtual void VerifyDocumentHierarchy(string moniker, ref IHierarchy hierarchy, ref INode item)
	{
	}

	/// <summary>Raises the <see cref="ActiveDocumentChanged"/> event.</summary>
	/// <param name="e">Event data.</param>
	protected virtual void OnActiveDocumentChanged(EventArgs e)
	{
		if (ActiveDocumentChanged != null)
		{
			ActiveDocumentChanged(this, e);
		}
	}

	/// <summary>Raises the <see cref="DocumentActivated"/> event.</summary>
	/// <param name="document">Document that has been activated.</param>
	protected virtual void OnDocumentActivated(IDocument document)
	{
		if (DocumentActivated != null)
		{
			DocumentActivated(document);
		}
	}

	/// <summary>Raises the <see cref="DocumentClosed"/> event.</summary>
	/// <param name="document">Document that has been closed.</param>
	protected virtual void OnDocumentClosed(IDocument document)
	{
		if (DocumentClosed != null)
		{
			DocumentClosed(document);
		}
	}

	/// <summary>Raises the <see cref="DocumentDeactivated"/> event.</summary>
	/// <param name="document">Document that has been deactivated.</param>
	protected virtual void OnDocumentDeactivated(IDocument document)
	{
		if (DocumentDeactivated != null)
		{
			DocumentDeactivated(document);
		}
	}

	/// <summary>
	/// Handlers are invoked one by one so the first one that sets cancel stops the rest. Changes a
	/// handler makes to saveOptions or targetMoniker reach the later handlers and the caller.
	/// </summary>
	protected virtual bool OnDocumentSaving(IDocument document, ref SaveOptions saveOptions, ref string targetMoniker)
	{
		bool cancel = false;
		if (DocumentSaving != null)
		{
			Delegate[] handlers = DocumentSaving.GetInvocationList();
			foreach (DocumentSavingEventHandler h in handlers)
			{
				h(document, ref saveOptions, ref targetMoniker, ref cancel);
				if (cancel) break;
			}
		}
		return cancel;
	}

	protected virtual void OnDocumentChanged(IDocument document)
	{
		if (DocumentChanged != null)
		{
			DocumentChanged(document);
		}
	}

	/// <summary>
	/// Hierarchy and item start as null and are replaced by whatever VerifyDocumentHierarchy sets.
	/// With the base hook, both end up null on the document.
	/// </summary>
	protected virtual void OnDocumentReloaded(IDocument document)
	{
		IHierarchy hierarchy = null;
		INode item = null;
		VerifyDocumentHierarchy(document.Moniker, ref hierarchy, ref item);
		document.Hierarchy = hierarchy;
		document.Item = item;
		if (DocumentReloaded != null)
		{
			DocumentReloaded(document);
		}
	}
	#endregion

	/// <summary>
	/// An explicit factory id is used alone, with no extension lookup. Otherwise the moniker-based
	/// list is returned, which may be null.
	/// </summary>
	private IList<Guid> GetFactoriesForCreating(string moniker, Guid factoryId, bool excludeUniversalFactories)
	{
		if (factoryId != Guid.Empty)
		{
			List<Guid> factoryList = new List<Guid>();
			factoryList.Add(factoryId);
			return factoryList;
		}

		return GetFactoryList(moniker, excludeUniversalFactories);
	}

	/// <summary>
	/// Reads the "Editors" key under the shell's LocalMachine registry root. Each subkey name must
	/// parse as a factory guid, and its "Module" value must name a registered module. The
	/// registration stores extensions and filters, but here it is written only into factoriesById;
	/// the extension index is built when the cache is loaded. Any step that throws is traced, and
	/// that item or section is skipped.
	/// </summary>
	private void GetRegisteredEditors()
	{
		RegistryKey key = null;
		try
		{
			key = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + "Editors", false);
		}
		catch (Exception ex)
		{
			Tracer.WriteException(ex);
		}
		if (key == null)
		{
			return;
		}

		string[] subKeysNames = null;
		try
		{
			subKeysNames = key.GetSubKeyNames();
		}
		catch (Exception ex)
		{
			Tracer.WriteException(ex);
		}

		try
		{
			if (subKeysNames != null)
			{
				foreach(string keyName in subKeysNames)
				{
					Guid factoryId = Guid.Empty;
					try
					{
						factoryId = new Guid(keyName);
					}
					catch (Exception ex)
					{
						Tracer.WriteException(ex);
					}
					// Subkey names that are not guids leave factoryId empty and are skipped.
					if (factoryId == Guid.Empty)
					{
						continue;
					}
					RegistryKey keyEditor = null;
					try
					{
						keyEditor = key.OpenSubKey(keyName, false);
					}
					catch (Exception ex)
					{
						Tracer.WriteException(ex);
					}
					if (keyEditor != null)
					{
						try
						{
							Guid moduleId = Guid.Empty;
							try
							{
								moduleId = new Guid(keyEditor.GetValue("Module", String.Empty) as string);
							}
							catch (Exception ex)
							{
								Tracer.WriteException(ex);
							}
							// The continue still runs the finally below, so keyEditor is closed
							// for rejected editors too.
							if (moduleId == Guid.Empty || !ServiceManager.Modules.IsModuleRegistered(moduleId))
							{
								continue;
							}
							Guid mainModuleId = Guid.Empty;
							try
							{
								string guidStr = keyEditor.GetValue("MainModule", String.Empty) as string;
								if (!String.IsNullOrEmpty(guidStr))
								{
									mainModuleId = new Guid(guidStr);
								}
							}
							catch (Exception ex)
							{
								Tracer.WriteException(ex);
							}

							// The key's default value becomes the name. The title comes from the
							// "Name" value through MiscUtils.GetStringResource, falling back to
							// that name.
							string defaultName = keyEditor.GetValue(null, null) as string;
							string title = MiscUtils.GetStringResource(keyEditor, "Name", defaultName);
							FactoryRegistration fileListItem = new FactoryRegistration(defaultName, title, factoryId, moduleId, mainModuleId);
							// The indexer replaces any existing registration with the same id
							// instead of throwing.
							factoriesById[factoryId] = fileListItem;

							//  main section end
							// open extensions section
							RegistryKey keyExtensions = null;
							try
							{
								keyExtensions = keyEditor.OpenSubKey("Extensions", false);
							}
							catch (Exception ex)
							{
								Tracer.WriteException(ex);
							}
							if (keyExtensions != null)
							{
								try
								{
									string[] extValueNames = null;
									try
									{
										extValueNames = keyExtensions.GetValueNames();
									}
									catch (Exception ex)
									{
										Tracer.WriteException(ex);
									}
									if (extValueNames != null)
									{
										foreach(string extValueName in extValueNames)
										{
											// A missing or non-integer priority leaves
											// Int32.MaxValue, which sorts after every other
											// priority.
											int extensionPriority = Int32.MaxValue;
											try
											{
												extensionPriority = (int)keyExtensions.GetValue(extValueName, extensionPriority);
											}
											catch{}
											fileListItem.AddExtension(extValueName, extensionPriority);
										}
									}
								}
								finally
								{
									keyExtensions.Close();
								}
							}

							// open filters section
							RegistryKey keyFilter = null;
							try
							{
								keyFilter = keyEditor.OpenSubKey("Filters", false);
							}
							catch (Exception ex)
							{
								Tracer.WriteException(ex);
							}
							if (keyFilter != null)
							{
								try
								{
									string[] subKeys = null;
									try
									{
										subKeys = keyFilter.GetSubKeyNames();
									}
									catch (Exception ex)
									{
										Tracer.WriteException(ex);
									}
									if (subKeys != null)
									{
										foreach(string subKey in subKeys)
										{
											RegistryKey childKey = null;
											try
											{
												childKey = keyFilter.OpenSubKey(subKey, false);
											}
											catch (Exception ex)
											{
												Tracer.WriteException(ex);
											}
											if (childKey != null)
											{
												try
												{
													string filterLocalizable = MiscUtils.GetStringResource(childKey, "Filter", null);
													if (!String.IsNullOrEmpty(filterLocalizable))
													{
														// A missing DisplayPriority also defaults to
														// Int32.MaxValue, and a missing Usage defaults to 0,
														// meaning no usage bits.
														int displayPriority = Int32.MaxValue;
														int usage = 0;
														try
														{
															displayPriority = (int)childKey.GetValue("DisplayPriority", displayPriority);
														}
														catch{}
														try
														{
															usage = (int)childKey.GetValue("Usage", usage);
														}
														catch{}
														fileListItem.AddFilter(filterLocalizable, displayPriority, (FilterUsages)usage);
													}
												}
												finally
												{
													childKey.Close();
												}
											}
										}
									}
								}
								finally
								{
									keyFilter.Close();
								}
							}
						}
						finally
						{
							keyEditor.Close();
						}
					}
				}
			}
		}
		finally
		{
			key.Close();
		}
	}

	/// <summary>
	/// Registrations whose non-empty module is not registered are silently ignored. A duplicate id
	/// throws. Extension keys are lower-cased before indexing.
	/// </summary>
	private void AddInternalRegisteredFactory(FactoryRegistration item)
	{
		if (item.ModuleId != Guid.Empty)
		{
			if (!ServiceManager.Modules.IsModuleRegistered(item.ModuleId))
			{
				return;
			}
		}
		
		if (factoriesById.ContainsKey(item.Id))
		{
			throw new ArgumentException("Another factory with the same ID is already registered.");
		}
		
		factoriesById.Add(item.Id, item);
		foreach(ExtensionPriority extension in item.Extensions)
		{
			string e = extension.Extension.ToLower();
			List<PrioritizedFactory> extensionsList = null;
			if (!factoriesByExtension.TryGetValue(e, out extensionsList))
			{
				factoriesByExtension.Add(e, extensionsList = new List<PrioritizedFactory>());
			}
			InsertIntoExtensionsList(extensionsList, item.Id, extension.Priority);
		}
	}

	/// <summary>
	/// Inserts before the first entry whose priority is not lower. For example, inserting 5 into
	/// [1,5,9] lands at index 1, so among equal priorities the most recently added comes first.
	/// </summary>
	private void InsertIntoExtensionsList(List<PrioritizedFactory> list, Guid factoryId, int priority)
	{
		int i=0;
		for (; i<list.Count && priority>list[i].DisplayPriority; i++) continue;
		list.Insert(i, new PrioritizedFactory(factoryId, priority));
	}

	/// <summary>
	/// Events for paths with no open file document are ignored. Events are queued, and if a loop is
	/// already running, for example re-entered while the dialog is shown, only the enqueue happens
	/// and that loop picks the event up. The finally block removes the head item on every pass,
	/// including after continue. Exceptions end the loop silently, and the flag is reset in the
	/// finally block.
	/// </summary>
	private void OnFileChanged(object sender, FileSystemEventArgs e)
	{
		bool found = false;
		foreach(IDocument document in this)
		{
			if (IsFileDocument(document.Moniker)
				&& string.Compare(Path.GetFullPath(document.Moniker), e.FullPath, true) == 0)
			{
				found = true;
				break;
			}
		}
		if (!found)
		{
			return;
		}

		_fileChangedQueue.Add(e);
		if (_fileChangesStarted)
		{
			return;
		}
		try
		{
			_fileChangesStarted = true;
			if (_cachedList == null)
			{
				// The synchronized wrapper is created once over the same queue, so items added
				// above are visible through it.
				_cachedList = ArrayList.Synchronized(_fileChangedQueue);
			}
			// 0 - Yes, 1 - Yes to all, 2 - No, 3 - No to all
			int msgResult = 0;
			while (_cachedList.Count > 0)
			{
				try
				{
					FileSystemEventArgs ev = (FileSystemEventArgs)_cachedList[0];
					if (ev == null)
					{
						continue;
					}
					// Answer 0 (Yes) or 2 (No) asks again about the next file with the previous
					// answer as the default. Answer 1 (Yes to all) reloads the remaining files
					// without asking. Answer 3 (No to all) drains the rest of the queue without
					// reloading.
					switch (msgResult)
					{
						case -1:
							continue;
						case 0:
						case 2:
							msgResult = AskReload(ev.FullPath, msgResult);
							if (msgResult == 0 || msgResult == 1)
							{
								ReloadFile(ev.FullPath);
							}
							continue;
						case 1:
							ReloadFile(ev.FullPath);
							break;
						case 3:
							break;
					}
				}
				finally
				{
					_cachedList.RemoveAt(0);
				}
			}
		}
		catch (Exception)
		{
		}
		finally
		{
			_fileChangesStarted = false;
		}
	}

	/// <summary>
	/// Builds the message from the path, a blank line, and two resource strings. The returned index
	/// refers to _reloadQuestionButtons, whose order matches the codes used in OnFileChanged.
	/// </summary>
	private int AskReload(string moniker, int lastResult)
	{
		StringBuilder text = new StringBuilder(moniker);
		text.AppendLine().AppendLine();
		text.Append(ShellSR.OutsideEditorFileModification);
		text.AppendLine();
		text.Append(ShellSR.ReloadQuestion);

		return ServiceManager.Messages.ShowCustomMessage(null, text.ToString(), null, _reloadQuestionButtons, lastResult, 2, MessageBoxIcon.Question);
	}

	/// <summary>
	/// Each persistent document whose full file path equals the moniker, compared ignoring case, is
	/// reloaded. A failure is reported per document so the remaining matches still reload.
	/// </summary>
	private void ReloadFile(string moniker)
	{
		for (int i=0; i<Count; i++)
		{
			IPersistFileFormat document = this[i] as IPersistFileFormat;
			if (document != null
				&& string.Compare(Path.GetFullPath(document.FileName), moniker, true) == 0)
			{
				try
				{
					((IDocument)document).Reload(document.FileName);
				}
				catch (Exception ex)
				{
					ServiceManager.HandleException(this, ex);
				}
			}
		}
	}

	#region ICacheable Members

	/// <summary>
	/// Disposes any loaded factory instances and empties both indexes; the open documents are left
	/// alone.
	/// </summary>
	public void DiscardLoadedData()
	{
		foreach(FactoryRegistration item in factoriesById.Values)
		{
			if (item.Factory is IDisposable)
			{
				((IDisposable)item.Factory).Dispose();
			}
		}
		factoriesById.Clear();
		factoriesByExtension.Clear();
	}

	/// <summary>
	/// Reads the layout written by SaveToCache: a count, then per factory three guids, two strings,
	/// counted extension pairs, and counted filter triples. A duplicate id throws from
	/// AddInternalRegisteredFactory, so this needs empty indexes, for example after
	/// DiscardLoadedData. Factories for unregistered modules are dropped.
	/// </summary>
	public void LoadFromCache(Stream stream)
	{
		int factoriesCount = StreamHelper.ReadInt(stream);
		for (int i=0; i<factoriesCount; i++)
		{
			Guid factoryId = StreamHelper.ReadGuid(stream);
			Guid moduleId = StreamHelper.ReadGuid(stream);
			Guid mainModuleId = StreamHelper.ReadGuid(stream);
			string title = StreamHelper.ReadString(stream);
			string localizedTitle = StreamHelper.ReadString(stream);

			FactoryRegistration item = new FactoryRegistration(title, localizedTitle, factoryId, moduleId, mainModuleId);
			
			int extensionsCount = StreamHelper.ReadInt(stream);
			for (int j=0; j<extensionsCount; j++)
			{
				string ext = StreamHelper.ReadString(stream);
				int extPriority = StreamHelper.ReadInt(stream);
				item.AddExtension(ext, extPriority);
			}

			int filtersCount = StreamHelper.ReadInt(stream);
			for (int j=0; j<filtersCount; j++)
			{
				string filter = StreamHelper.ReadString(stream);
				int filterDisplayPriority = StreamHelper.ReadInt(stream);
				FilterUsages usage = (FilterUsages)StreamHelper.ReadInt(stream);
				item.AddFilter(filter, filterDisplayPriority, usage);
			}

			AddInternalRegisteredFactory(item);
		}

		if (!_eventsInitialized)
		{
			_eventsInitialized = true;
			Initialize();
		}
	}

	public void SaveToCache(Stream stream)
	{
		// Registry entries are merged in first, so the cache also holds factories found only in
		// the registry.
		GetRegisteredEditors();
		ICollection list = factoriesById.Values;
		StreamHelper.WriteInt(stream, list.Count);
		foreach(FactoryRegistration item in factoriesById.Values)
		{
			StreamHelper.WriteGuid(stream, item.Id);
			StreamHelper.WriteGuid(stream, item.ModuleId);
			StreamHelper.WriteGuid(stream, item.MainModuleId);
			StreamHelper.WriteString(stream, item.Name);
			StreamHelper.WriteString(stream, item.Title);

			// save extensions
			StreamHelper.WriteInt(stream, item.Extensions.Length);
			foreach(ExtensionPriority extension in item.Extensions)
			{
				StreamHelper.WriteString(stream, extension.Extension);
				StreamHelper.WriteInt(stream, extension.Priority);
			}

			// save filters
			StreamHelper.WriteInt(stream, item.Filters.Length);
			foreach(FileDialogFilter filter in item.Filters)
			{
				StreamHelper.WriteString(stream, filter.Filter);
				StreamHelper.WriteInt(stream, filter.DisplayPriority);
				StreamHelper.WriteInt(stream, (int)filter.Usage);
			}
		}
	}
	#endregion

	/// <summary>
	/// The cast assumes every stored item is an IDocument.
	/// </summary>
	public virtual IDocument this[int index]
	{
		get
		{
			return (IDocument)List[index];
		}
	}

	public virtual IDocument ActiveDocument
	{
		get{ return activeDocument; }

		// While the suspend count is positive, the assignment is only recorded in
		// deferredActiveDocument and no events are raised.
		set
		{
			if (GetSuspendCount() > 0)
			{
				deferredActiveDocument = value;
				return;
			}
			SetActiveDocument(value);
		}
	}

	/// <summary>
	/// GetFactory can throw OperationAbortedException for a registered factory whose instance
	/// cannot be found.
	/// </summary>
	public bool IsDocumentViewSupported(Guid factoryId, string moniker, string documentView)
	{
		IDocumentFactory factory = GetFactory(factoryId);
		return factory != null && factory.IsDocumentViewSupported(moniker, documentView);
	}

	public IDocument CreateDocument(string moniker, string view, Guid factoryId, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item)
	{
		return CreateDocument(moniker, view, factoryId, createNew, encoding, hierarchy, item,false);
	}

	public IDocument CreateDocument(string moniker, string view, Guid factoryId, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item, bool isModal)
	{
		string v = view;
		return CreateDocument(moniker, ref v, factoryId, createNew, encoding, hierarchy, item, isModal);
	}

	/// <summary>
	/// A restorable open document is activated and returned. When duplicate monikers are disabled,
	/// the open document is reused if the factory matches or none was requested, the document has a
	/// window, and either no view was asked for or that view exists. Otherwise the user is asked to
	/// close it, and refusing or a failed close returns null. When duplicates are enabled, a second
	/// document is created. The view is passed by reference so the factory can change it for the
	/// caller.
	/// </summary>
	internal virtual IDocument CreateDocument(string moniker, ref string view, Guid factoryId, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item, bool isModal)
	{
		IDocument document = FindDocument(moniker);
		if (document != null)
		{
			if (document is IRestorableDocument)
			{
				((IWindow)document.Window).Activate();
				return FindDocument(moniker);
			}
			if (!ServiceManager.GetService<IShell>().InitParameters.Features.EnableDuplicateMonikers)
			{
				bool close = true;
				if (factoryId == Guid.Empty || factoryId == document.EditorFactoryId)
				{
					if (document.Window != null)
					{
						if (!string.IsNullOrEmpty(view))
						{
							string logicalViewId = document.MapLogicalView(view);
							if (!string.IsNullOrEmpty(logicalViewId))
							{
								IDocumentView documentView = document.Views[logicalViewId];
								if (documentView != null)
								{
									document.Window.ActiveView = documentView;
									close = false;
								}
							}
						}
						else
						{
							close = false;
						}
					}
				}
				if (close)
				{
					if (!ServiceManager.Messages.AskQuestion(null, string.Format(ShellSR.CloseAlreadyOpenDocument, moniker)) || !CloseDocument(document, SaveOptions.NoSave))
					{
						return null;
					}
					document = null;
				}
				else
				{
					return document;
				}
			}
		}
		IList<Guid> factories = GetFactoriesForCreating(moniker, factoryId, false);
		if (factories == null || factories.Count == 0)
		{
			return null;
		}
		VerifyDocumentHierarchy(moniker, ref hierarchy, ref item);
		document = null;
		// Factories are tried in order. OperationAbortedException stops the search,
		// NotSupportedException moves to the next factory, and the first non-null document wins.
		foreach (Guid g in factories)
		{
			IDocumentFactory factory = GetFactory(g);
			if (factory == null)
			{
				continue;
			}
			try
			{
				document = factory.CreateDocument(moniker, ref view, createNew, encoding, hierarchy, item, factory.CreateDocData(), isModal);
			}
			catch (OperationAbortedException)
			{
				break;
			}
			catch (System.NotSupportedException)
			{
			}
			if (document != null)
			{
				// If the factory did not set EditorFactoryId on the document, it is stamped with
				// the id that produced it.
				if (document.EditorFactoryId != Guid.Empty)
				{
					break;
				}
				document.EditorFactoryId = g;
				break;
			}
		}
		return document;
	}

	/// <summary>
	/// Matches the moniker, or for a new unsaved document its name, and returns the first match. A
	/// null or empty moniker gives null.
	/// </summary>
	public IDocument FindDocument(string moniker)
	{
		if (moniker == null || moniker == string.Empty)
		{
			return null;
		}
		foreach (IDocument document in this.List)
		{
			if (MiscUtils.CompareMonikers(moniker, document.Moniker))
			{
				return document;
			}
			if (document.IsNew && MiscUtils.CompareMonikers(document.Name, moniker))
			{
				return document;
			}
		}
		return null;
	}

	/// <summary>
	/// Attaches the instance to a registration already read from the registry or the cache, or
	/// creates a bare one with no extensions or filters. Setting an instance a second time throws.
	/// </summary>
	public void RegisterDocumentFactory(Guid factoryId, IDocumentFactory factory)
	{
		if (factoryId == Guid.Empty)
		{
			throw new ArgumentException("Invalid factory ID.");
		}
		if (factory == null)
		{
			throw new ArgumentException("Factory cannot be null.");
		}
		FactoryRegistration info = null;
		if (!factoriesById.TryGetValue(factoryId, out info))
		{
			info = new FactoryRegistration(null, null, factoryId, Guid.Empty, Guid.Empty);
			AddInternalRegisteredFactory(info);
		}
		if (info.Factory != null)
		{
			throw new Exception("Factory instance is already set and cannot be overwritten.");
		}
		info.Factory = factory;
	}

	/// <summary>
	/// Unlike BuildFileFilter, any overlapping usage bit is enough here. An unknown id returns null
	/// rather than an empty collection.
	/// </summary>
	public virtual ICollection GetFactoryDialogFilters(Guid factoryId, FilterUsages usageMask)
	{
		FactoryRegistration item = null;
		if (!factoriesById.TryGetValue(factoryId, out item))
		{
			return null;
		}
		ArrayList filters = new ArrayList();
		foreach (FileDialogFilter filter in item.Filters)
		{
			if ((filter.Usage & usageMask) != FilterUsages.None)
			{
				filters.Add(filter.Filter);
			}
		}
		return filters;
	}

	/// <summary>
	/// Falls back from title to name to an empty string; an unknown id returns null.
	/// </summary>
	public virtual string GetFactoryName(Guid factoryId)
	{
		FactoryRegistration item = null;
		if (!factoriesById.TryGetValue(factoryId, out item))
		{
			return null;
		}
		string displayName = item.Title;
		if (String.IsNullOrEmpty(displayName))
		{
			displayName = item.Name;
		}
		if (displayName == null)
		{
			displayName = string.Empty;
		}
		return displayName;
	}

	public Guid GetFactoryModuleId(Guid factoryId)
	{
		FactoryRegistration item = null;
		if (!factoriesById.TryGetValue(factoryId, out item))
		{
			return Guid.Empty;
		}
		return item.ModuleId;
	}

	public Guid GetFactoryMainModuleId(Guid factoryId)
	{
		FactoryRegistration item = null;
		if (!factoriesById.TryGetValue(factoryId, out item))
		{
			return Guid.Empty;
		}
		return item.MainModuleId;
	}

	/// <summary>
	/// Any non-empty moniker not ending in ")" counts as a file; "Query1 (local)" does not.
	/// </summary>
	public bool IsFileDocument(string moniker)
	{
		return !string.IsNullOrEmpty(moniker) && !moniker.EndsWith(")");
	}

	/// <summary>
	/// Documents not held in this collection are ignored.
	/// </summary>
	public void NotifyDocumentChanged(IDocument document, bool reloaded)
	{
		if (!InnerList.Contains(document))
		{
			return;
		}
		if (reloaded)
		{
			OnDocumentReloaded(document);
		}
		else
		{
			OnDocumentChanged(document);
		}
	}

	/// <summary>
	/// A new delegate for the same target and method compares equal, so this removes the handler
	/// added in Initialize.
	/// </summary>
	public virtual void Unload()
	{
		if (GetFileChangeService() != null)
		{
			GetFileChangeService().FileChanged -= new FileSystemEventHandler(OnFileChanged);
		}
	}

	#region Events

	/// <summary>
	/// Occurs when a document has been added.
	/// </summary>
	public event DocumentEventHandler DocumentAdded;

	/// <summary>Occurs when the active document has been changed.</summary>
	public event EventHandler ActiveDocumentChanged;

	/// <summary>
	/// Occurs when a document is about to close.
	/// </summary>
	public event DocumentClosingEventHandler DocumentClosing;

	/// <summary>
	/// This event is raised after the specified document is closed.
	/// </summary>
	public event DocumentEventHandler DocumentClosed;

	/// <summary>
	/// Occurs when a document gains focus.
	/// </summary>
	public event DocumentEventHandler DocumentActivated;

	/// <summary>
	/// Occurs after a document has lost focus.
	/// </summary>
	public event DocumentEventHandler DocumentDeactivated;

	/// <summary>
	/// Occurs when document is trying to save.
	/// </summary>
	public event DocumentSavingEventHandler DocumentSaving;

	/// <summary>
	/// Occurs after document is saved.
	/// </summary>
	public event DocumentSavedEventHandler DocumentSaved;

	/// <summary>
	/// Occurs when the contents or metadata of a saveable document has been changed.
	/// </summary>
	public event DocumentEventHandler DocumentChanged;

	/// <summary>
	/// Occurs when a document has been synchronized with its contents on an external storage device.
	/// </summary>
	public event DocumentEventHandler DocumentReloaded;

	#endregion

	#region Fields
	private IFileChangeService _fileWatchService = null;

	private int _eventsLocked = 0;
	/// <summary>
	/// Set while OnFileChanged is draining the queue, so re-entrant calls only enqueue.
	/// </summary>
	private bool _fileChangesStarted;
	/// <summary>
	/// Ensures LoadFromCache calls Initialize, and so subscribes to file changes, only once.
	/// </summary>
	private bool _eventsInitialized;
	private ArrayList _fileChangedQueue = new ArrayList();
	private ArrayList _cachedList = null;
	/// <summary>
	/// Button order defines the answer codes 0 to 3 used by OnFileChanged.
	/// </summary>
	private readonly string[] _reloadQuestionButtons = new string[] { GlossaryRes.YesButton,
		GlossaryRes.YesToAllButton, GlossaryRes.NoButton, GlossaryRes.NoToAllButton };
	#endregion
}
