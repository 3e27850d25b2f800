/*
 * Keeps the list of open documents and a table of document factories, with each factory found by
 * id or, through an extension index, by file extension with a priority. SaveToCache reads factory
 * entries from the registry and writes them to a stream. LoadFromCache reads them back, registers
 * and indexes them, and on its first call subscribes to file change notifications. CreateDocument
 * either reuses a document already open under the same moniker or tries candidate factories in
 * ranked order, and GetFactory loads a factory's module the first time the factory is needed.
 * Adding and removing list items goes through CollectionBase hooks that watch files and raise
 * events, and an outside change to an open file leads to a prompt to reload it.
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
using FilterSettings;
using Microsoft.Win32;
using Modules;
using NamedIndexing;

namespace DocumentManagement
{
	/// <summary>
	/// Open documents live in the CollectionBase list, and factory metadata lives in Factories and
	/// ExtensionIndex.
	/// </summary>
	internal class DocumentCollection : CollectionBase, IDocumentService, IService, ICollection, IEnumerable, ICacheable
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DocumentCollection()
		{
			// The service is only stored here; Initialize subscribes to its FileChanged event and
			// Unload unsubscribes.
			this.SetFileChangeService(ServiceManager.GetService<IFileChangeService>());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		protected IFileChangeService GetFileChangeService()
		{
			return this.fileChangeService;
		}

		[SpecialName]
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetFileChangeService(IFileChangeService service)
		{
			this.fileChangeService = service;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		protected int GetDeferCount()
		{
			return this.deferCount;
		}

		[SpecialName]
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetDeferCount(int count)
		{
			this.deferCount = count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int AddDocument(IDocument document)
		{
			// Adding through List makes CollectionBase call OnInsertComplete, which starts
			// watching the file and raises DocumentAdded.
			return base.List.Add(document);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int RemoveDocument(IDocument document)
		{
			// Matches by reference and removes only the first occurrence. It returns 0 on success
			// and -1 when the document is absent, never an index. RemoveAt triggers
			// OnRemoveComplete.
			for (int i = 0; i < base.Count; i++)
			{
				if (this[i] == document)
				{
					base.RemoveAt(i);
					return 0;
				}
			}
			return -1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IDocumentFactory GetFactory(Guid factoryId)
		{
			// An unknown id gives null. A known id gives the instance cached in its FactoryInfo,
			// which is created on first use.
			FactoryInfo info = null;
			this.Factories.TryGetValue(factoryId, out info);
			if (info == null)
			{
				return null;
			}
			if (info.GetFactory() == null)
			{
				// First the module is loaded and asked for a service under the factory id, then
				// the global service manager is tried.
				IModule module = ServiceManager.Modules.LoadModule(info.ModuleId);
				if (info.GetFactory() == null && module != null)
				{
					info.SetFactory(module.GetService(factoryId) as IDocumentFactory);
				}
				if (info.GetFactory() == null)
				{
					info.SetFactory(ServiceManager.GetService(factoryId) as IDocumentFactory);
				}
				if (info.GetFactory() == null)
				{
					// A registered id whose instance cannot be obtained throws. Callers such as
					// CreateDocument and IsDocumentViewSupported call this outside their try
					// blocks, so the exception reaches their callers.
					throw new OperationCanceledException();
				}
			}
			return info.GetFactory();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Guid[] GetFactoryList()
		{
			return new List<Guid>(this.Factories.Keys).ToArray();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Guid[] GetFactoryList(string moniker, bool exactOnly)
		{
			// Example: "C:\x\a.sql" is looked up under "sql", plus the "*" list unless exactOnly
			// is set. A moniker ending in ")" is looked up under ".". The result is null, not an
			// empty array, when nothing matches.
			bool isFile = false;
			List<FactoryRank> ranks = null;
			string extension = string.Empty;
			if (!string.IsNullOrEmpty(moniker) && this.IsFileDocument(moniker))
			{
				try
				{
					string fileName = Path.GetFileName(moniker);
					// If the name holds invalid characters, extension stays empty but isFile is
					// still set, so the lookup uses the "" key. If GetFileName throws, isFile
					// stays false and the "." list is used.
					if (fileName.IndexOfAny(ModuleIds.InvalidFileNameChars) < 0)
					{
						extension = Path.GetExtension(fileName).TrimStart(new char[]
						{
							'.'
						});
					}
					isFile = true;
				}
				catch
				{
				}
			}
			if (!isFile)
			{
				// In this branch ranks is the list stored in ExtensionIndex itself, so the Sort
				// below reorders that stored list.
				this.ExtensionIndex.TryGetValue(".", out ranks);
			}
			else
			{
				ranks = new List<FactoryRank>();
				List<FactoryRank> matches = null;
				if (this.ExtensionIndex.TryGetValue(extension, out matches))
				{
					ranks.AddRange(matches);
				}
				if (!exactOnly && this.ExtensionIndex.TryGetValue("*", out matches))
				{
					ranks.AddRange(matches);
				}
			}
			if (ranks != null && ranks.Count > 0)
			{
				ranks.Sort(new FactoryRankComparer());
				List<Guid> ids = new List<Guid>();
				foreach (FactoryRank rank in ranks)
				{
					ids.Add(rank.GetFactoryId());
				}
				return ids.ToArray();
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal FactoryInfo FindFactoryEntry(Guid factoryId)
		{
			FactoryInfo result = null;
			this.Factories.TryGetValue(factoryId, out result);
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string BuildFileFilter(FilterUsages usage)
		{
			// Builds a Windows Forms dialog filter string of "label|pattern" pairs. The string is
			// ordered by display priority and always ends with the any-file filter.
			StringBuilder filters = new StringBuilder();
			int count = 0;
			StringBuilder multiFilter = new StringBuilder();
			bool allowMultiple = (usage & FilterUsages.AllowMultiple) == FilterUsages.AllowMultiple;
			if (allowMultiple)
			{
				// The AllowMultiple bit is removed so that a setting only has to match the
				// remaining usage bits.
				usage &= ~FilterUsages.AllowMultiple;
			}
			SortedList<int, string> sortedFilters = new SortedList<int, string>();
			foreach (FactoryInfo info in this.Factories.Values)
			{
				foreach (FilterSetting setting in info.Filters)
				{
					// Example: "SQL files|*.sql" gives patternStart 10, and the pattern is
					// "*.sql". A filter with no '|' gives 0 and is skipped.
					int patternStart = setting.Filter.IndexOf('|') + 1;
					if (patternStart != 0)
					{
						// A setting must carry every requested usage bit. Settings are keyed by
						// display priority, so when two share a priority the first one met wins
						// and the other is dropped.
						if ((setting.Usage & usage) == usage && !sortedFilters.ContainsKey(setting.GetCount()))
						{
							sortedFilters.Add(setting.GetCount(), setting.Filter);
						}
						// The combined entry collects the patterns of every AllowMultiple setting,
						// joined by ';', whatever the other usage bits are.
						if (allowMultiple && (setting.Usage & FilterUsages.AllowMultiple) == FilterUsages.AllowMultiple)
						{
							if (multiFilter.Length == 0)
							{
								multiFilter.Append(GlossaryRes.GenericFileFilter).Append("|");
							}
							else
							{
								multiFilter.Append(";");
							}
							multiFilter.Append(setting.Filter.Substring(patternStart));
						}
					}
				}
			}
			foreach (string value in sortedFilters.Values)
			{
				if (count != 0)
				{
					filters.Append("|");
				}
				filters.Append(value);
				count++;
			}
			if (count != 0)
			{
				filters.Append("|");
			}
			filters.Append(GlossaryRes.AnyFileFilter);
			IProjectService projectService = ServiceManager.IsServiceRegistered<IProjectService>() ? ServiceManager.Projects : null;
			if (projectService != null)
			{
				IList<string> projectExtensions = projectService.GetProjectExtensions(Guid.Empty);
				if (projectExtensions != null)
				{
					foreach (string projectExtension in projectExtensions)
					{
						if (multiFilter.Length > 0)
						{
							// Project extensions extend the combined pattern with ';' when
							// multiple selection is allowed, and are appended as separate '|'
							// parts otherwise.
							multiFilter.Append(allowMultiple ? ";" : "|");
						}
						multiFilter.Append(projectExtension);
					}
				}
			}
			if (multiFilter.Length > 0)
			{
				// The combined entry, when present, comes first, followed by the per-factory
				// filters.
				return multiFilter.Append("|").Append(filters.ToString()).ToString();
			}
			return filters.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual void OnDocumentSaved(IDocument document, string fileName)
		{
			if (this.DocumentSaved != null)
			{
				this.DocumentSaved(document, fileName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsCloseCancelled(IDocument document)
		{
			// All handlers share one flag, so a later handler sees, and can reset, an earlier
			// handler's cancel.
			bool cancel = false;
			if (this.DocumentClosing != null)
			{
				this.DocumentClosing(document, ref cancel);
			}
			return cancel;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void Initialize()
		{
			// Runs once, from the first LoadFromCache call, guarded by initialized.
			if (this.GetFileChangeService() != null)
			{
				this.GetFileChangeService().FileChanged += this.OnFileChanged;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnInsertComplete(int index, object value)
		{
			IDocument document = (IDocument)value;
			// New documents have no file on disk yet, so they are not watched.
			if (this.GetFileChangeService() != null && document is IPersistFileFormat && !document.IsNew)
			{
				this.GetFileChangeService().AddFile(((IPersistFileFormat)document).FileName);
			}
			// Handler failures are reported and do not undo the insert that has already happened.
			try
			{
				if (this.DocumentAdded != null)
				{
					this.DocumentAdded(document);
				}
			}
			catch (Exception exception)
			{
				ServiceManager.HandleException(this, exception);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnRemoveComplete(int index, object value)
		{
			IDocument document = (IDocument)value;
			// DocumentClosed is raised before any cleanup, while the document's window and file
			// are still registered.
			this.OnDocumentClosed(document);
			if (base.Count == 0)
			{
				// This goes through the ActiveDocument setter, so while the defer count is
				// positive it only sets PendingDocument.
				this.ActiveDocument = null;
				if (ServiceManager.Windows.ActiveWindow == document.Window)
				{
					ServiceManager.Windows.ActiveWindow = null;
				}
			}
			IPropertyBrowserService propertyBrowserService = ServiceManager.TryGetService<IPropertyBrowserService>();
			if (propertyBrowserService != null)
			{
				propertyBrowserService.UpdateSelectedObject(false);
			}
			if (this.GetFileChangeService() != null && document is IPersistFileFormat && !document.IsNew)
			{
				this.GetFileChangeService().RemoveFile(((IPersistFileFormat)document).FileName);
			}
			// Errors listed under the document's moniker are cleared last.
			ServiceManager.ErrorList.RemoveErrors(document.Moniker);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void ChangeActiveDocument(IDocument document)
		{
			// Setting the same document again does nothing. CurrentDocument is updated before the
			// deactivated and activated events, so their handlers already see the new document.
			if (this.CurrentDocument != document)
			{
				IDocument previous = this.CurrentDocument;
				this.CurrentDocument = document;
				if (previous != null)
				{
					this.OnDocumentDeactivated(previous);
				}
				if (this.CurrentDocument != null)
				{
					this.OnDocumentActivated(this.CurrentDocument);
				}
				// Any deferred pending choice is dropped once a change is applied.
				this.PendingDocument = null;
				this.OnActiveDocumentChanged(EventArgs.Empty);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void VerifyDocumentHierarchy(string moniker, ref IHierarchy hierarchy, ref INode item)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnActiveDocumentChanged(EventArgs e)
		{
			if (this.ActiveDocumentChanged != null)
			{
				this.ActiveDocumentChanged(this, e);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnDocumentActivated(IDocument document)
		{
			if (this.DocumentActivated != null)
			{
				this.DocumentActivated(document);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnDocumentClosed(IDocument document)
		{
			if (this.DocumentClosed != null)
			{
				this.DocumentClosed(document);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnDocumentDeactivated(IDocument document)
		{
			if (this.DocumentDeactivated != null)
			{
				this.DocumentDeactivated(document);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool OnDocumentSaving(IDocument document, ref SaveOptions options, ref string fileName)
		{
			bool cancel = false;
			// Each handler is called on its own so that the loop stops at the first cancel.
			// Options and fileName are passed by ref, so later handlers and the caller see any
			// changes made to them.
			MulticastDelegate handlers = this.DocumentSaving;
			if (handlers != null)
			{
				foreach (Delegate @delegate in handlers.GetInvocationList())
				{
					DocumentSavingEventHandler handler = (DocumentSavingEventHandler)@delegate;
					handler(document, ref options, ref fileName, ref cancel);
					if (cancel)
					{
						break;
					}
				}
			}
			return cancel;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnDocumentChanged(IDocument document)
		{
			if (this.DocumentChanged != null)
			{
				this.DocumentChanged(document);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnDocumentReloaded(IDocument document)
		{
			// Starts from nulls, so in this class a reloaded document ends up with no hierarchy
			// and no item.
			IHierarchy hierarchy = null;
			INode item = null;
			this.VerifyDocumentHierarchy(document.Moniker, ref hierarchy, ref item);
			document.Hierarchy = hierarchy;
			document.Item = item;
			if (this.DocumentReloaded != null)
			{
				this.DocumentReloaded(document);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IList<Guid> GetFactoryCandidates(string moniker, Guid factoryId, bool exactOnly)
		{
			// An explicit id skips the extension lookup and is not checked here. An unknown id
			// later makes GetFactory return null.
			if (factoryId != Guid.Empty)
			{
				IList<Guid> list = new List<Guid>();
				list.Add(factoryId);
				return list;
			}
			return this.GetFactoryList(moniker, exactOnly);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadFromRegistry()
		{
			RegistryKey editorsKey = null;
			try
			{
				editorsKey = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + "Editors", false);
			}
			catch (Exception exception)
			{
				Tracer.WriteException(exception);
			}
			if (editorsKey == null)
			{
				return;
			}
			string[] editorNames = null;
			try
			{
				editorNames = editorsKey.GetSubKeyNames();
			}
			catch (Exception exception)
			{
				Tracer.WriteException(exception);
			}
			try
			{
				if (editorNames != null)
				{
					foreach (string editorName in editorNames)
					{
						Guid factoryId = Guid.Empty;
						try
						{
							// Subkey names must be GUIDs. A name that does not parse is logged and
							// leaves factoryId empty, so that subkey is skipped.
							factoryId = new Guid(editorName);
						}
						catch (Exception exception)
						{
							Tracer.WriteException(exception);
						}
						if (!(factoryId == Guid.Empty))
						{
							RegistryKey editorKey = null;
							try
							{
								editorKey = editorsKey.OpenSubKey(editorName, false);
							}
							catch (Exception exception)
							{
								Tracer.WriteException(exception);
							}
							if (editorKey != null)
							{
								try
								{
									Guid moduleId = Guid.Empty;
									try
									{
										// A missing Module value reaches the Guid constructor as
										// null, which throws; the exception is logged and the
										// editor is skipped.
										moduleId = new Guid(editorKey.GetValue("Module", string.Empty) as string);
									}
									catch (Exception exception)
									{
										Tracer.WriteException(exception);
									}
									// Only editors whose module is registered are kept. MainModule
									// is optional and stays Guid.Empty when absent.
									if (!(moduleId == Guid.Empty) && ServiceManager.Modules.IsModuleRegistered(moduleId))
									{
										Guid mainModuleId = Guid.Empty;
										try
										{
											string mainModuleText = editorKey.GetValue("MainModule", string.Empty) as string;
											if (!string.IsNullOrEmpty(mainModuleText))
											{
												mainModuleId = new Guid(mainModuleText);
											}
										}
										catch (Exception exception)
										{
											Tracer.WriteException(exception);
										}
										// The default value is the name. The Name resource value,
										// when present, gives the display name, and the name is
										// its fallback.
										string name = editorKey.GetValue(null, null) as string;
										string displayName = MiscUtils.GetStringResource(editorKey, "Name", name);
										FactoryInfo info = new FactoryInfo(name, displayName, factoryId, moduleId, mainModuleId);
										this.Factories[factoryId] = info;
										RegistryKey extensionsKey = null;
										try
										{
											extensionsKey = editorKey.OpenSubKey("Extensions", false);
										}
										catch (Exception exception)
										{
											Tracer.WriteException(exception);
										}
										if (extensionsKey != null)
										{
											try
											{
												string[] valueNames = null;
												try
												{
													valueNames = extensionsKey.GetValueNames();
												}
												catch (Exception exception)
												{
													Tracer.WriteException(exception);
												}
												if (valueNames != null)
												{
													foreach (string key in valueNames)
													{
														int priority = int.MaxValue;
														try
														{
															// Each value name is an extension and its integer
															// data is the priority. Missing or non-integer data
															// leaves int.MaxValue.
															priority = (int)extensionsKey.GetValue(key, priority);
														}
														catch
														{
														}
														info.AddExtension(key, priority);
													}
												}
											}
											finally
											{
												extensionsKey.Close();
											}
										}
										RegistryKey filtersKey = null;
										try
										{
											filtersKey = editorKey.OpenSubKey("Filters", false);
										}
										catch (Exception exception)
										{
											Tracer.WriteException(exception);
										}
										if (filtersKey != null)
										{
											try
											{
												string[] filterNames = null;
												try
												{
													filterNames = filtersKey.GetSubKeyNames();
												}
												catch (Exception exception)
												{
													Tracer.WriteException(exception);
												}
												if (filterNames != null)
												{
													foreach (string subKeyName in filterNames)
													{
														RegistryKey filterKey = null;
														try
														{
															filterKey = filtersKey.OpenSubKey(subKeyName, false);
														}
														catch (Exception exception)
														{
															Tracer.WriteException(exception);
														}
														if (filterKey != null)
														{
															try
															{
																// Each Filters subkey holds a Filter string and
																// optional DisplayPriority and Usage integers, which
																// default to int.MaxValue and 0.
																string filter = MiscUtils.GetStringResource(filterKey, "Filter", null);
																if (!string.IsNullOrEmpty(filter))
																{
																	int displayPriority = int.MaxValue;
																	int usage = 0;
																	try
																	{
																		displayPriority = (int)filterKey.GetValue("DisplayPriority", displayPriority);
																	}
																	catch
																	{
																	}
																	try
																	{
																		usage = (int)filterKey.GetValue("Usage", usage);
																	}
																	catch
																	{
																	}
																	info.AddFilter(filter, displayPriority, (FilterUsages)usage);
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
								}
								finally
								{
									editorKey.Close();
								}
							}
						}
					}
				}
			}
			finally
			{
				editorsKey.Close();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RegisterFactory(FactoryInfo info)
		{
			// A factory whose module is not registered is ignored without an error, while an empty
			// ModuleId is accepted. Entries loaded from the registry must be cleared with
			// DiscardLoadedData before the cache is read back, because otherwise this check throws
			// on their ids.
			if (info.ModuleId != Guid.Empty && !ServiceManager.Modules.IsModuleRegistered(info.ModuleId))
			{
				return;
			}
			if (this.Factories.ContainsKey(info.GetId()))
			{
				throw new ArgumentException("Another factory with the same ID is already registered.");
			}
			this.Factories.Add(info.GetId(), info);
			foreach (NamedIndex extension in info.Extensions)
			{
				// Index keys are lowercased, and ExtensionIndex also compares them
				// case-insensitively.
				string key = extension.GetName().ToLower();
				List<FactoryRank> ranks = null;
				if (!this.ExtensionIndex.TryGetValue(key, out ranks))
				{
					this.ExtensionIndex.Add(key, ranks = new List<FactoryRank>());
				}
				this.InsertFactoryRank(ranks, info.GetId(), extension.GetIndex());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InsertFactoryRank(List<FactoryRank> list, Guid factoryId, int priority)
		{
			int i;
			// Keeps the list in ascending priority order, and an equal priority goes after the
			// existing ones. Example: with priorities [10, 20], inserting 20 steps past both and
			// lands at index 2.
			for (i = 0; i < list.Count && priority >= list[i].GetPriority(); i++)
			{
			}
			list.Insert(i, new FactoryRank(factoryId, priority));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnFileChanged(object sender, FileSystemEventArgs e)
		{
			bool isOpen = false;
			foreach (IDocument document in this)
			{
				// Only events for a path that an open file document has, compared
				// case-insensitively on full paths, are queued.
				if (this.IsFileDocument(document.Moniker) && string.Compare(Path.GetFullPath(document.Moniker), e.FullPath, true) == 0)
				{
					isOpen = true;
					break;
				}
			}
			if (!isOpen)
			{
				return;
			}
			this.pendingChanges.Add(e);
			// A nested call, such as one during the reload prompt, only queues its change; the
			// loop already running picks it up.
			if (this.processingChanges)
			{
				return;
			}
			try
			{
				this.processingChanges = true;
				if (this.synchronizedChanges == null)
				{
					this.synchronizedChanges = ArrayList.Synchronized(this.pendingChanges);
				}
				// answer holds the last prompt result for the rest of this run. 0 reloads and asks
				// again with Yes as default, 1 reloads every later change without asking, 2 skips
				// and asks again with No as default, and 3 or -1 skip all remaining changes.
				int answer = 0;
				while (this.synchronizedChanges.Count > 0)
				{
					try
					{
						FileSystemEventArgs change = (FileSystemEventArgs)this.synchronizedChanges[0];
						if (change != null)
						{
							switch (answer)
							{
							case -1:
								continue;
							case 0:
							case 2:
								answer = this.AskReload(change.FullPath, answer);
								if (answer == 0 || answer == 1)
								{
									this.ReloadDocuments(change.FullPath);
								}
								continue;
							case 1:
								this.ReloadDocuments(change.FullPath);
								continue;
							case 3:
								continue;
							default:
								continue;
							}
						}
						continue;
					}
					finally
					{
						// The head of the queue is removed even when a case continues or throws,
						// so the loop always moves forward.
						this.synchronizedChanges.RemoveAt(0);
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				// The guard is cleared even when the loop ends through a swallowed exception.
				this.processingChanges = false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int AskReload(string fileName, int defaultButton)
		{
			// The message is the path, a blank line, the outside-modification text, then the
			// reload question. The result is read by OnFileChanged's switch in the order of
			// reloadButtons.
			StringBuilder message = new StringBuilder(fileName);
			message.AppendLine().AppendLine();
			message.Append(ShellSR.OutsideEditorFileModification);
			message.AppendLine();
			message.Append(ShellSR.ReloadQuestion);
			return ServiceManager.Messages.ShowCustomMessage(null, message.ToString(), null, this.reloadButtons, defaultButton, 2, MessageBoxIcon.Question);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReloadDocuments(string fileName)
		{
			for (int i = 0; i < base.Count; i++)
			{
				IPersistFileFormat persistFileFormat = this[i] as IPersistFileFormat;
				// Every open document saved at that path is reloaded, not only the first one. A
				// failure is reported per document so the others still reload.
				if (persistFileFormat != null && !string.IsNullOrEmpty(persistFileFormat.FileName) && string.Compare(Path.GetFullPath(persistFileFormat.FileName), fileName, true) == 0)
				{
					try
					{
						((IDocument)persistFileFormat).Reload(persistFileFormat.FileName);
					}
					catch (Exception exception)
					{
						ServiceManager.HandleException(this, exception);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DiscardLoadedData()
		{
			// Factory instances that were created and are disposable are disposed before both
			// tables are emptied. Open documents are left as they are.
			foreach (FactoryInfo info in this.Factories.Values)
			{
				if (info.GetFactory() is IDisposable)
				{
					((IDisposable)info.GetFactory()).Dispose();
				}
			}
			this.Factories.Clear();
			this.ExtensionIndex.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadFromCache(Stream stream)
		{
			// The stream layout must mirror SaveToCache: a count, then for each factory its id,
			// module id, main module id, name and display name. Next come an extension count with
			// (name, priority) pairs, then a filter count with (filter, display priority, usage)
			// triples.
			int count = StreamHelper.ReadInt(stream);
			for (int i = 0; i < count; i++)
			{
				Guid id = StreamHelper.ReadGuid(stream);
				Guid moduleId = StreamHelper.ReadGuid(stream);
				Guid mainModuleId = StreamHelper.ReadGuid(stream);
				string name = StreamHelper.ReadString(stream);
				string displayName = StreamHelper.ReadString(stream);
				FactoryInfo info = new FactoryInfo(name, displayName, id, moduleId, mainModuleId);
				int extensionCount = StreamHelper.ReadInt(stream);
				for (int j = 0; j < extensionCount; j++)
				{
					string ext = StreamHelper.ReadString(stream);
					int priority = StreamHelper.ReadInt(stream);
					info.AddExtension(ext, priority);
				}
				int filterCount = StreamHelper.ReadInt(stream);
				for (int k = 0; k < filterCount; k++)
				{
					string filter = StreamHelper.ReadString(stream);
					int displayPriority = StreamHelper.ReadInt(stream);
					FilterUsages usage = (FilterUsages)StreamHelper.ReadInt(stream);
					info.AddFilter(filter, displayPriority, usage);
				}
				// RegisterFactory drops entries whose module is no longer registered, and it
				// throws on an id already present.
				this.RegisterFactory(info);
			}
			if (!this.initialized)
			{
				this.initialized = true;
				this.Initialize();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SaveToCache(Stream stream)
		{
			// Refreshes Factories from the registry first, so the stream holds the registry
			// entries together with any entries already held.
			this.LoadFromRegistry();
			ICollection values = this.Factories.Values;
			StreamHelper.WriteInt(stream, values.Count);
			foreach (FactoryInfo info in this.Factories.Values)
			{
				StreamHelper.WriteGuid(stream, info.GetId());
				StreamHelper.WriteGuid(stream, info.ModuleId);
				StreamHelper.WriteGuid(stream, info.MainModuleId);
				StreamHelper.WriteString(stream, info.Name);
				StreamHelper.WriteString(stream, info.GetDisplayName());
				StreamHelper.WriteInt(stream, info.Extensions.Length);
				foreach (NamedIndex extension in info.Extensions)
				{
					StreamHelper.WriteString(stream, extension.GetName());
					StreamHelper.WriteInt(stream, extension.GetIndex());
				}
				StreamHelper.WriteInt(stream, info.Filters.Length);
				foreach (FilterSetting setting in info.Filters)
				{
					StreamHelper.WriteString(stream, setting.Filter);
					// GetCount is written where LoadFromCache reads the display priority.
					StreamHelper.WriteInt(stream, setting.GetCount());
					StreamHelper.WriteInt(stream, (int)setting.Usage);
				}
			}
		}

		public virtual IDocument this[int index]
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (IDocument)this.List[index];
			}
		}

		public virtual IDocument ActiveDocument
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.CurrentDocument;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// While the defer count is positive, the value is only remembered in
				// PendingDocument and no events are raised.
				if (this.GetDeferCount() > 0)
				{
					this.PendingDocument = value;
					return;
				}
				this.ChangeActiveDocument(value);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsDocumentViewSupported(Guid factoryId, string moniker, string view)
		{
			IDocumentFactory factory = this.GetFactory(factoryId);
			// An unknown id gives false. A registered factory that cannot be created makes
			// GetFactory throw.
			return factory != null && factory.IsDocumentViewSupported(moniker, view);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CloseDocument(IDocument document, SaveOptions options)
		{
			// The document is checked by moniker. Removal raises the OnRemoveComplete events and
			// stops the file watch, and only then is the window notified and disposed. False means
			// no document with that moniker is open.
			if (this.FindDocument(document.Moniker) != null)
			{
				base.List.Remove(document);
				if (document.Window != null)
				{
					document.Window.OnDocumentClosed();
					((IDisposable)document.Window).Dispose();
				}
				return true;
			}
			return false;
		}

		int IDocumentService.Add(IDocument document)
		{
			return this.AddDocument(document);
		}

		int IDocumentService.Remove(IDocument document)
		{
			return this.RemoveDocument(document);
		}

		public bool Contains(IDocument document)
		{
			return base.List.Contains(document);
		}

		public string GetOpenDialogFilter(FilterUsages usageMask)
		{
			return this.BuildFileFilter(usageMask);
		}

		/// <summary>
		/// Saves the document where it stands (the saving handlers may cancel or change the
		/// options); NoSave saves nothing and SaveIfModified only a modified document.
		/// </summary>
		public bool SaveDocument(IDocument document, SaveOptions saveOptions, string newFileName)
		{
			if (this.OnDocumentSaving(document, ref saveOptions, ref newFileName))
				return false;
			// Only the bits under OptionsMask choose the action.
			SaveOptions action = saveOptions & SaveOptions.OptionsMask;
			if (action == SaveOptions.NoSave || (action == SaveOptions.SaveIfModified && !document.Modified))
				return true;
			// Save takes no name. newFileName, possibly changed by the saving handlers, only
			// reaches DocumentSaved, and the moniker is used when it is null.
			document.Save();
			this.OnDocumentSaved(document, newFileName ?? document.Moniker);
			return true;
		}

		public bool SaveDocuments(ICollection<IDocument> documents, SaveOptions saveOptions)
		{
			bool result = true;
			// Every document is tried even after one is cancelled. The result is false if any save
			// was cancelled.
			foreach (IDocument document in documents)
			{
				if (!this.SaveDocument(document, saveOptions, null))
					result = false;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CloseDocuments(IEnumerable<IDocument> documents, SaveOptions options)
		{
			bool result = true;
			// Every document is tried. The result is false if any of them was not open under its
			// moniker.
			foreach (IDocument document in documents)
			{
				if (!this.CloseDocument(document, options))
				{
					result = false;
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IDocument CreateDocument(string moniker, string view, Guid factoryId, bool isNew, Encoding encoding, IHierarchy hierarchy, INode item)
		{
			return this.CreateDocument(moniker, view, factoryId, isNew, encoding, hierarchy, item, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IDocument CreateDocument(string moniker, string view, Guid factoryId, bool isNew, Encoding encoding, IHierarchy hierarchy, INode item, bool reopen)
		{
			// The view is copied because the inner overload takes it by ref and factories may
			// change it.
			string viewName = view;
			return this.CreateDocument(moniker, ref viewName, factoryId, isNew, encoding, hierarchy, item, reopen);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual IDocument CreateDocument(string moniker, ref string view, Guid factoryId, bool isNew, Encoding encoding, IHierarchy hierarchy, INode item, bool reopen)
		{
			IDocument document = this.FindDocument(moniker);
			if (document != null)
			{
				// A restorable document is brought forward and looked up again by moniker.
				if (document is IRestorableDocument)
				{
					document.Window.Activate();
					return this.FindDocument(moniker);
				}
				if (!ServiceManager.GetService<IShell>().InitParameters.Features.EnableDuplicateMonikers)
				{
					bool mustClose = true;
					// The open document is reused when no factory or the same factory is asked for
					// and it has a window. If a view is requested, it must map to a view the
					// document already has, and that view becomes the active one.
					if (factoryId == Guid.Empty || factoryId == document.EditorFactoryId)
					{
						if (document.Window != null)
						{
							if (!string.IsNullOrEmpty(view))
							{
								string logicalView = document.MapLogicalView(view);
								if (!string.IsNullOrEmpty(logicalView))
								{
									IDocumentView documentView = document.Views[logicalView];
									if (documentView != null)
									{
										document.Window.ActiveView = documentView;
										mustClose = false;
									}
								}
							}
							else
							{
								mustClose = false;
							}
						}
					}
					if (!mustClose)
					{
						return document;
					}
					// Otherwise the user is asked to close the open document without saving, and
					// the result is null if they decline or the close fails.
					if (!ServiceManager.Messages.AskQuestion(null, string.Format(ShellSR.CloseAlreadyOpenDocument, moniker)) || !this.CloseDocument(document, SaveOptions.NoSave))
					{
						return null;
					}
					document = null;
				}
			}
			// Candidates use non-exact lookup, so "*" factories follow the extension-specific
			// ones.
			IList<Guid> factoryIds = this.GetFactoryCandidates(moniker, factoryId, false);
			if (factoryIds == null || factoryIds.Count == 0)
			{
				return null;
			}
			this.VerifyDocumentHierarchy(moniker, ref hierarchy, ref item);
			foreach (Guid id in factoryIds)
			{
				IDocumentFactory factory = this.GetFactory(id);
				if (factory != null)
				{
					try
					{
						document = factory.CreateDocument(moniker, ref view, isNew, encoding, hierarchy, item, factory.CreateDocData(), reopen);
					}
					catch (OperationCanceledException)
					{
						// A cancel from a factory stops the search. A NotSupportedException passes
						// the moniker on to the next candidate.
						break;
					}
					catch (NotSupportedException)
					{
					}
					if (document != null)
					{
						// The first document created wins, and it is stamped with the id of the
						// factory that made it unless it already carries one.
						if (!(document.EditorFactoryId == Guid.Empty))
						{
							break;
						}
						document.EditorFactoryId = id;
						break;
					}
				}
			}
			return document;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IDocument FindDocument(string moniker)
		{
			// Null or empty monikers match nothing. Otherwise the first document in list order
			// matches, either by moniker or, when still unsaved, by its name.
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

		[MethodImpl(MethodImplOptions.NoInlining)]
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
			FactoryInfo info = null;
			// An id with no entry gets a bare one with no module, extensions or filters. Such an
			// entry shows up in GetFactoryList() but in no extension lookup.
			if (!this.Factories.TryGetValue(factoryId, out info))
			{
				info = new FactoryInfo(null, null, factoryId, Guid.Empty, Guid.Empty);
				this.RegisterFactory(info);
			}
			// Throws for any instance already set, including one that GetFactory created lazily.
			if (info.GetFactory() != null)
			{
				throw new Exception("Factory instance is already set and cannot be overwritten.");
			}
			info.SetFactory(factory);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual ICollection GetFactoryDialogFilters(Guid factoryId, FilterUsages usage)
		{
			FactoryInfo info = null;
			if (!this.Factories.TryGetValue(factoryId, out info))
			{
				return null;
			}
			ArrayList result = new ArrayList();
			foreach (FilterSetting setting in info.Filters)
			{
				// Any shared usage bit is enough here, unlike BuildFileFilter, which needs every
				// requested bit. An empty list means the factory has no matching filter.
				if ((setting.Usage & usage) != FilterUsages.None)
				{
					result.Add(setting.Filter);
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual string GetFactoryName(Guid factoryId)
		{
			FactoryInfo info = null;
			if (!this.Factories.TryGetValue(factoryId, out info))
			{
				return null;
			}
			// Falls back from the display name to the name, then to an empty string, so null means
			// only that the id is unknown.
			string name = info.GetDisplayName();
			if (string.IsNullOrEmpty(name))
			{
				name = info.Name;
			}
			if (name == null)
			{
				name = string.Empty;
			}
			return name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Guid GetFactoryModuleId(Guid factoryId)
		{
			FactoryInfo info = null;
			if (!this.Factories.TryGetValue(factoryId, out info))
			{
				// Guid.Empty is returned for an unknown id and also for entries created by
				// RegisterDocumentFactory.
				return Guid.Empty;
			}
			return info.ModuleId;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Guid GetFactoryMainModuleId(Guid factoryId)
		{
			FactoryInfo info = null;
			if (!this.Factories.TryGetValue(factoryId, out info))
			{
				return Guid.Empty;
			}
			return info.MainModuleId;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsFileDocument(string moniker)
		{
			// Example: "C:\data\a.sql" counts as a file, while "Results (2)" does not, because it
			// ends with ")".
			return !string.IsNullOrEmpty(moniker) && !moniker.EndsWith(")");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void NotifyDocumentChanged(IDocument document, bool reloaded)
		{
			// Documents not in this collection are ignored. A reload also rebinds the hierarchy
			// and item through OnDocumentReloaded.
			if (!base.InnerList.Contains(document))
			{
				return;
			}
			if (reloaded)
			{
				this.OnDocumentReloaded(document);
				return;
			}
			this.OnDocumentChanged(document);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void Unload()
		{
			if (this.GetFileChangeService() != null)
			{
				this.GetFileChangeService().FileChanged -= this.OnFileChanged;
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

		protected IDocument CurrentDocument;

		/// <summary>
		/// Holds the value set through ActiveDocument while changes are deferred.
		/// ChangeActiveDocument clears it.
		/// </summary>
		protected IDocument PendingDocument;

		private bool initialized;

		/// <summary>
		/// Guards OnFileChanged against nested runs of its queue loop.
		/// </summary>
		private bool processingChanges;

		/// <summary>
		/// A synchronized wrapper around pendingChanges, created on first use. The loop reads and
		/// removes items through it.
		/// </summary>
		private ArrayList synchronizedChanges;

		private IFileChangeService fileChangeService;

		private int deferCount;

		protected Dictionary<Guid, FactoryInfo> Factories = new Dictionary<Guid, FactoryInfo>();

		/// <summary>
		/// Keys are lowercased extensions, "*" for factories that accept any file, and "." for
		/// monikers that are not files. Each list is kept in ascending priority.
		/// </summary>
		protected Dictionary<string, List<FactoryRank>> ExtensionIndex = new Dictionary<string, List<FactoryRank>>(StringComparer.InvariantCultureIgnoreCase);

		/// <summary>
		/// Button order gives the indexes 0 to 3 that OnFileChanged's switch relies on.
		/// </summary>
		private string[] reloadButtons = new string[]
		{
			GlossaryRes.YesButton,
			GlossaryRes.YesToAllButton,
			GlossaryRes.NoButton,
			GlossaryRes.NoToAllButton
		};

		private ArrayList pendingChanges = new ArrayList();
	}
}
