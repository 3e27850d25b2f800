using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Devart.Shell.Utils;

namespace Devart.Shell
{
	internal abstract class AbstractDocumentService : CollectionBase, IDocumentService, ICacheable
	{


		/// <summary>
		/// A wildcard file extension that represents all trackable files.
		/// </summary>
		protected const string AllFilesExtension = "*";
		/// <summary>
		/// The extension that represent all documents with no file backing store.
		/// </summary>
		protected const string NonFilesExtension = ".";

		/// <summary>
		/// The currently active document.
		/// </summary>
		protected IDocument activeDocument;

		/// <summary>
		/// Document that we have to activate when SolutionExplorer is closed.
		/// When there are several documents with the same moniker, the last opened document should be activated.
		/// </summary>
		protected IDocument delayedActiveDocument;

		/// <summary>
		/// Holds factories.
		/// </summary>
		protected Hashtable documentFactories = new Hashtable();

		/// <summary>
		/// A collection of factories by extension.
		/// </summary>
		protected Hashtable factoriesByExtension = new Hashtable(StringComparer.InvariantCultureIgnoreCase);

		[NonSerialized]
		private bool initialized;

		// used to prevent recursive calls when more than one file is changed simultaneously
		[NonSerialized]
		private bool busy = false;

		[NonSerialized]
		string[] fileChangeButtons = new string[] { GlossaryRes.YesButton, GlossaryRes.YesToAllButton, GlossaryRes.NoButton, GlossaryRes.NoToAllButton };

		[NonSerialized]
		private ArrayList fileEventsSync;
		private ArrayList fileEvents = new ArrayList();

		#region Constructor


		/// <summary>
		/// Initializes a new instance of the <see cref="T:DocumentService"/> class.
		/// </summary>
		public AbstractDocumentService():base()
		{
		}

		#endregion

		#region Public Methods



		/// <summary>
		/// Closes the specified document.
		/// </summary>
		/// <param name="document">The document.</param>
		/// <param name="saveOptions">The save options.</param>
		/// <returns><see langword="true"/> if the document was closed successfully; otherwise, <see langword="false"/>.</returns>
		public abstract bool CloseDocument(IDocument document, SaveOptions saveOptions);

		/// <summary>
		/// Closes the specified documents collection.
		/// </summary>
		/// <param name="documents">The collection of documents.</param>
		/// <param name="saveOptions">The save options.</param>
		/// <returns><see langword="false"/> if the user interrupted the close operation by canceling the Save dialog; otherwise, <see langword="true"/>.</returns>
		public abstract bool CloseDocuments(ICollection documents, SaveOptions saveOptions);

		/// <summary>
		/// Saves the specified document.
		/// </summary>
		/// <param name="document">The document.</param>
		/// <param name="saveOptions">The save options.</param>
		/// <param name="newFileName">New name of the file.</param>
		/// <returns><c>true</c> if document was saved, otherwise <c>false</c></returns>
		public abstract bool SaveDocument(IDocument document, SaveOptions saveOptions, string newFileName);

		/// <summary>
		/// Saves documents from the specified collection.
		/// </summary>
		/// <param name="documents">The documents.</param>
		/// <param name="saveOptions">The save options.</param>
		/// <returns><c>true</c> if save was successful, otherwise <c>false</c></returns>
		public abstract bool SaveDocuments(ICollection documents, SaveOptions saveOptions);

		/// <summary>
		/// Adds a document to this <see cref="T:AbstractDocumentService"/>.
		/// </summary>
		/// <param name="document">The document to add.</param>
		/// <returns>The position into which the value was inserted.</returns>
		public virtual int Add(IDocument document)
		{
			return List.Add(document);
		}

		/// <summary>
		/// Removes the specified document from this <see cref="AbstractDocumentService"/>.
		/// </summary>
		/// <param name="document">The document to remove.</param>
		/// <returns>0 if the document was removed; otherwise -1.</returns>
		public virtual int Remove(IDocument document)
		{
			// Removes the first entry that is the same reference; a document added twice needs two
			// calls.
			for (int i = 0; i < Count; i++)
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
		/// Gets a string containing all concatenated filters suitable for calling the Open File dialog box.
		/// </summary>
		/// <param name="usageMask">Only filters whose usage value is a superset of a mask are retrieved.</param>
		/// <returns>A filter list suitable for <see cref="FileDialog.Filter">FileDialog.Filter</see> property.</returns>

		internal string GetOpenDialogFilter(FilterUsages usageMask)
		{
			string res = String.Empty;
			int openingFilterCount = 0;
			string openingFilter = null;

			// The Open bit is cleared from the mask so it does not restrict which filters are
			// listed; it only asks for the combined "all supported files" entry built below.
			bool useAccepted = ((usageMask & FilterUsages.Open) == FilterUsages.Open);
			if (useAccepted)
				usageMask &= ~FilterUsages.Open;

			SortedList<int, string> filters = new SortedList<int, string>();
			foreach (DocumentFactoryInfo factoryInfo in this.documentFactories.Values)
			{
				foreach (DialogFilter filter in factoryInfo.Filters)
				{
					// Position just past the first '|', so Substring(separatorPos) is the pattern
					// part. For "Text Files|*.txt" this is 11 and the pattern is "*.txt". Filters
					// without a '|' give 0 and are skipped entirely.
					int separatorPos = filter.Filter.IndexOf('|') + 1;
					if (separatorPos == 0)
						continue;

					// A filter is listed only if its usage contains every bit of the mask. An
					// empty mask matches every filter.
					if ((filter.Usage & usageMask) == usageMask)
						filters.Add(filter.DisplayPosition, filter.Filter);

					if (useAccepted)
					{
						if ((filter.Usage & FilterUsages.Open) == FilterUsages.Open)
						{
							if (openingFilter == null)
								openingFilter = GlossaryRes.GenericFileFilter + "|";
							else
								openingFilter += ";";

							// Patterns are joined with ';' into a single entry. Two factories with
							// "*.txt" and "*.sql" give "<generic label>|*.txt;*.sql".
							openingFilter += filter.Filter.Substring(separatorPos);
						}
					}
				}
			}

			foreach (string filter in filters.Values)
			{
				if (openingFilterCount != 0)
					res += '|';
				res += filter;
				openingFilterCount++;
			}

			// The "any file" entry is appended only when the mask does not already require
			// AnyFile.
			if ((usageMask & FilterUsages.AnyFile) != FilterUsages.AnyFile)
			{
				if (openingFilterCount != 0)
					res += '|';
				res += GlossaryRes.AnyFileFilter;
			}

			IProjectService projectService = (ServiceManager.IsServiceRegistered<IProjectService>() ? ServiceManager.Projects : null);
			if (projectService != null && (usageMask & FilterUsages.AnyFile) != FilterUsages.AnyFile)
			{
				string[] extensions = projectService.GetProjectExtensions(Guid.Empty);
				if (extensions != null)
				{
					// Starts from "" when no factory filter had the Open bit, so the first project
					// extension gets no leading ';'. The resulting entry then has no label before
					// its '|'.
					if (openingFilter == null)
						openingFilter = "";

					foreach (string projectExtension in extensions)
					{
						if (openingFilter != string.Empty)
							openingFilter += ";";
						openingFilter += "*." + projectExtension;
					}
				}
			}

			if (openingFilter != null)
				return openingFilter + "|" + res; // Always show "all filter" on the bottom
			else
				return res;
		}

		/// <summary>
		/// Retrives an existing document or opens a new one.
		/// </summary>
		/// <param name="moniker">The moniker name.</param>
		/// <param name="view">Name of the logical view. If the name is set to NULL or an empty string, the view will be set to a value provided by the editor factory. Note: the logical view value is limited to 250 characters.</param>
		/// <param name="factoryId">The identifier of the editor factory. If this parametr is set to Guid.Empty, all registered factories for this document service will be checked until one is able to create such a document.</param>
		/// <param name="createNew">if set to <c>true</c> if a new document should be created.</param>
		/// <param name="encoding">The encoding.</param>
		/// <param name="hierarchy">The parent hierarchy, if any.</param>
		/// <param name="item">Item id within the parent hierarchy, if any.</param>
		/// <param name="isModal">If <c>true</c>, window associated with the document is opened in modal mode.</param>
		/// <returns>New or opened document.</returns>

		public virtual IDocument InternalCreateDocument(string moniker, ref string view, Guid factoryId, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item, bool isModal)
		{
			IDocument document = FindDocument(moniker);
			if (document != null && !ServiceManager.GetService<IShell>().InitParameters.Features.EnableDuplicateMonikers)
			{
				bool closeDocument = true;

				// The existing document is reused only if it was made by the requested factory (or
				// any factory was allowed) and has a window. With a view name it is also reused
				// only when that view maps to a real view, which is then activated. Otherwise the
				// user is asked to close it.
				if (factoryId == Guid.Empty || factoryId == document.EditorFactoryId)
					if (document.Window != null)
						if (!String.IsNullOrEmpty(view))
						{
							string mappedView = document.MapLogicalView(view);
							if (!String.IsNullOrEmpty(mappedView))
							{
								IDocumentView viewObject = document.Views[mappedView];
								if (viewObject != null)
								{
									document.Window.ActiveView = viewObject;
									closeDocument = false;
								}
							}
						}
						else
							closeDocument = false;

				// Declining the question or a failed close returns null. A successful close clears
				// document so creation continues below.
				if (closeDocument)
					if (!ServiceManager.Messages.AskQuestion(null, String.Format(ShellSR.CloseAlreadyOpenDocument, moniker)) ||
						!CloseDocument(document, SaveOptions.Default))
						return null;
					else
						document = null;
				else
					return document;
			}

			// A non-empty factoryId bypasses extension lookup and is tried alone, even if it is
			// not registered.
			IList<Guid> factoryList = InternalGetFactoryList(moniker, factoryId, false);
			if (factoryList == null || factoryList.Count == 0)
				return null;

			VerifyDocumentHierarchy(moniker, ref hierarchy, ref item);

			document = null;
			foreach (Guid id in factoryList)
			{
				// GetFactory throws OperationAbortedException when a registered factory cannot be
				// instantiated, and this throw is outside the try below, so it propagates to the
				// caller.
				IDocumentFactory factory = GetFactory(id);
				if (factory != null)
				{
					try
					{
						document = factory.CreateDocument(moniker, ref view, createNew, encoding, hierarchy, item, isModal);
					}
					catch (OperationAbortedException)
					{
						// Abort means stop trying further factories. NotSupportedException just
						// moves on to the next one in priority order.
						break;
					}
					catch (NotSupportedException)
					{
					}

					if (document != null)
					{
						// The id is stamped only when the factory left it empty, so a factory may
						// report a different id itself.
						if (document.EditorFactoryId == Guid.Empty)
							document.EditorFactoryId = id;
						break;
					}
				}
			}

			return document;
		}

		#endregion

		#region Protected Methods



		/// <summary>
		/// Gets or sets the update count.
		/// </summary>
		/// <value>The update count.</value>
		protected virtual int UpdateCount
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}

		/// <summary>
		/// Platform should call this method after all factories are registered. Note that factories can cache and register factories later
		/// (mostly for perfomance reasons).
		/// </summary>
		protected virtual void Initialize()
		{
			ServiceManager.FileChange.FileChanged += new FileSystemEventHandler(OnFileChanged);
		}

		/// <summary>
		/// Performs additional custom processes after inserting a new element into the <see cref="CollectionBase"/> instance.
		/// </summary>
		/// <param name="index">The zero-based index at which to insert <c>value</c>.</param>
		/// <param name="value">The new value of the element at <c>index</c>.</param>
		protected override void OnInsertComplete(int index, object value)
		{
			IDocument document = (IDocument)value;
			// New (unsaved) documents have no file on disk to watch. OnRemoveComplete uses the
			// same test, so add and remove stay paired as long as IsNew and FileName do not change
			// while the document is open.
			if (document is IPersistFileFormat && !document.IsNew)
				ServiceManager.FileChange.AddFile(((IPersistFileFormat)document).FileName);

			try
			{
				// Handler exceptions are reported, not rethrown, so a failing subscriber cannot
				// undo an insert that already happened.
				if (DocumentAdded != null)
					DocumentAdded(document);
			}
			catch (Exception ex)
			{
				ServiceManager.HandleException(this, ex);
			}
		}

		/// <summary>
		/// Performs additional custom processes after removing an element from the <see cref="CollectionBase"/> instance.
		/// </summary>
		/// <param name="index">The zero-based index at which <c>value</c> can be found.</param>
		/// <param name="value">The value of the element to remove from <c>index</c>.</param>
		protected override void OnRemoveComplete(int index, object value)
		{
			IDocument closed = (IDocument)value;
			OnDocumentClosed(closed);
			// When the last document goes, the active document is cleared and its window is
			// deactivated if it is still the active one.
			if (Count == 0)
			{
				ActiveDocument = null;
				if (ServiceManager.Windows.ActiveWindow == closed.Window)
					ServiceManager.Windows.ActiveWindow = null;
			}
			
			IPropertyBrowserService propertyService = ServiceManager.TryGetService<IPropertyBrowserService>();
			if (propertyService != null)
				propertyService.UpdateSelectedObject(false);

			if (closed is IPersistFileFormat && !closed.IsNew)
				ServiceManager.FileChange.RemoveFile(((IPersistFileFormat)closed).FileName);
		}

		/// <summary>
		/// Sets the active document.
		/// </summary>
		/// <param name="value">The active document.</param>
		protected void SetActiveDocument(IDocument value)
		{
			if (activeDocument != value)
			{
				IDocument oldDocument = activeDocument;
				activeDocument = value;
				// Deactivation is raised before activation, and both precede
				// ActiveDocumentChanged.
				if (oldDocument != null)
					OnDocumentDeactivated(oldDocument);
				if (activeDocument != null)
					OnDocumentActivated(activeDocument);
				// Any direct activation overrides a pending delayed one.
				delayedActiveDocument = null;
				OnActiveDocumentChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets an instance of factory by id.
		/// </summary>
		/// <param name="factoryId">The factory id.</param>
		/// <returns>A factory with specified id or null if not found.</returns>

		public IDocumentFactory GetFactory(Guid factoryId)
		{
			DocumentFactoryInfo factoryInfo = documentFactories[factoryId] as DocumentFactoryInfo;
			if (factoryInfo == null)
				return null;

			// Factories are created lazily on first request: first from their module's services,
			// then from the global service registry. The re-check after LoadModule covers a module
			// that registers the instance while it loads.
			if (factoryInfo.Factory == null)
			{
				IModule module = ServiceManager.Modules.LoadModule(factoryInfo.ModuleId);
				if (factoryInfo.Factory == null && module != null)
					factoryInfo.Factory = module.GetService(factoryId) as IDocumentFactory;
				if (factoryInfo.Factory == null)
					factoryInfo.Factory = ServiceManager.GetService(factoryId) as IDocumentFactory;
				if (factoryInfo.Factory == null)
					throw new OperationAbortedException();
			}
			return factoryInfo.Factory;
		}

		/// <summary>
		/// Checks if parent hierarchy should be used.
		/// </summary>
		/// <param name="moniker">The moniker.</param>
		/// <param name="hierarchy">Parent <see cref="IHierarchy">hierarchy</see>.</param>
		/// <param name="item">Node in parent <see cref="IHierarchy">hierarchy</see>.</param>
		
		protected virtual void VerifyDocumentHierarchy(string moniker, ref IHierarchy hierarchy, ref INode item)
		{
		}

		/// <summary>
		/// Gets the <see cref="DocumentFactoryInfo"/> for the specified factory id.
		/// </summary>
		/// <param name="factoryId">The factory id.</param>
		/// <returns>Information about the factory</returns>

		internal DocumentFactoryInfo GetFactoryInfo(Guid factoryId)
		{
			return documentFactories[factoryId] as DocumentFactoryInfo;
		}

		/// <summary>
		/// Gets the factory list.
		/// </summary>
		/// <param name="moniker">The moniker.</param>
		/// <param name="excludeUniversalFactories">if set to <c>true</c> universal factories would be excluded from the list.</param>
		/// <returns>The list of factories.</returns>
		
		public IList<Guid> GetFactoryList(string moniker, bool excludeUniversalFactories)
		{
			bool isFile = false;
			ArrayList array = null;
			string extension = string.Empty;

			// IsFileDocument dereferences the moniker, so the null check must come first. Null or
			// empty monikers are treated as non-file documents.
			if (!string.IsNullOrEmpty(moniker) && IsFileDocument(moniker))
			{
				try
				{
					string fileName = System.IO.Path.GetFileName(moniker);
					// Names with invalid characters keep an empty extension, so only universal
					// factories apply. Exceptions from Path calls are swallowed, but isFile stays
					// false in that case and the non-file factories are used.
					if (fileName.IndexOfAny(Constants.InvalidCharacters) < 0)
						extension = System.IO.Path.GetExtension(fileName).TrimStart('.');

					isFile = true;
				}
				catch
				{
				}
			}

			if (!isFile)
				array = this.factoriesByExtension[NonFilesExtension] as ArrayList;
			else
			{
				// collecting the specific factories
				array = new ArrayList();
				ArrayList fromFactories = this.factoriesByExtension[extension] as ArrayList;
				if (fromFactories != null)
					array.AddRange(fromFactories);
				// Universal factories are added after the specific ones. The sort that follows
				// orders by FactoryComparer, so the final order depends on priority rather than on
				// this append order.
				if (!excludeUniversalFactories)
				{
					fromFactories = this.factoriesByExtension[AllFilesExtension] as ArrayList; // universal factories
					if (fromFactories != null)
						array.AddRange(fromFactories);
				}
			}

			if (array != null && array.Count > 0)
			{
				array.Sort(new FactoryComparer());

				IList<Guid> ids = new List<Guid>();
				foreach (FactoryIdWithPriority fip in array)
					ids.Add(fip.FactoryId);
				return ids;
			}

			return null;
		}

		private IList<Guid> InternalGetFactoryList(string moniker, Guid factoryId, bool excludeUniversalFactories)
		{
			if (factoryId != Guid.Empty)
			{
				IList<Guid> factoryList = new List<Guid>();
				factoryList.Add(factoryId);
				return factoryList;
			}
			else
				return GetFactoryList(moniker, excludeUniversalFactories);
		}

		#endregion

		#region Private Methods



		/// <summary>
		/// Fills internal structures with factories from the registry.
		/// </summary>

		private void LoadRegistryInfo()
		{
			RegistryKey editorsKey = null;
			
			try
			{
				editorsKey = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.RegistryRoot + "Editors", false);
			}
			catch(Exception ex)
			{
				Tracer.WriteException(ex);
			}

			if (editorsKey == null)
				return;

			string[] editors = null;

			try
			{
				editors = editorsKey.GetSubKeyNames();
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
			}

			try
			{
				if (editors != null)
				{
					foreach (string editor in editors)
					{
						Guid id = Guid.Empty;
						try
						{
							id = new Guid(editor);
						}
						catch (Exception ex)
						{
							Tracer.WriteException(ex);
						}

						if (id != Guid.Empty)
						{
							RegistryKey editorKey = null;
							try
							{
								editorKey = editorsKey.OpenSubKey(editor, false);
							}
							catch (Exception ex)
							{
								Tracer.WriteException(ex);
							}

							if (editorKey != null)
							{
								try
								{
									Guid moduleId = Guid.Empty;
									try
									{
										moduleId = new Guid(editorKey.GetValue("Module", null) as string);
									}
									catch (Exception ex)
									{
										Tracer.WriteException(ex);
									}

									// Editors without a readable Module GUID, or whose module is
									// not registered, are skipped. The continue still runs the
									// finally that closes editorKey.
									if (moduleId == Guid.Empty || !ServiceManager.Modules.IsModuleRegistered(moduleId))
										continue;

									string name = editorKey.GetValue(null, null) as string;
									string localizedName = MiscUtils.GetStringResource(editorKey, "Name", name);
									DocumentFactoryInfo factoryInfo = new DocumentFactoryInfo(name, localizedName, id, moduleId);
									// Assigned with the indexer rather than Add, so a repeated
									// registry read replaces an entry instead of throwing. Unlike
									// AddFactoryInfo, this does not fill factoriesByExtension.
									documentFactories[id] = factoryInfo;

									// extensions
									RegistryKey extkey = null;
									try
									{
										extkey = editorKey.OpenSubKey("Extensions", false);
									}
									catch (Exception ex)
									{
										Tracer.WriteException(ex);
									}

									if (extkey != null)
									{
										try
										{
											string[] extensions = null;
											try
											{
												extensions = extkey.GetValueNames();
											}
											catch (Exception ex)
											{
												Tracer.WriteException(ex);
											}

											if (extensions != null)
											{
												foreach (string extension in extensions)
												{
													// A missing or non-integer priority falls back to
													// Int32.MaxValue, the lowest priority, which is
													// sorted last.
													int priority = Int32.MaxValue;
													try
													{
														priority = (int)extkey.GetValue(extension, priority);
													}
													catch
													{
													}
													factoryInfo.AddExtension(extension, priority);
												}
											}
										}
										finally
										{
											extkey.Close();
										}
									}

									// filters
									RegistryKey filterkey = null;
									try
									{
										filterkey = editorKey.OpenSubKey("Filters", false);
									}
									catch (Exception ex)
									{
										Tracer.WriteException(ex);
									}

									if (filterkey != null)
									{
										try
										{
											string[] viewNames = null;
											try
											{
												viewNames = filterkey.GetSubKeyNames();
											}
											catch (Exception ex)
											{
												Tracer.WriteException(ex);
											}

											if (viewNames != null)
											{
												foreach (string viewName in viewNames)
												{
													RegistryKey viewKey = null;
													try
													{
														viewKey = filterkey.OpenSubKey(viewName, false);
													}
													catch (Exception ex)
													{
														Tracer.WriteException(ex);
													}

													if (viewKey != null)
													{
														try
														{
															string filter = MiscUtils.GetStringResource(viewKey, "Filter", null);
															if (!String.IsNullOrEmpty(filter))
															{
																int displayPriority = Int32.MaxValue;
																int usage = 0;

																try
																{
																	displayPriority = (int)viewKey.GetValue("DisplayPriority", displayPriority);
																}
																catch
																{
																}

																try
																{
																	// Usage must be stored as a DWORD; any other type
																	// leaves it 0, which matches only an empty mask in
																	// GetOpenDialogFilter.
																	usage = (int)viewKey.GetValue("Usage", usage);
																}
																catch
																{
																}

																factoryInfo.AddFilter(filter, displayPriority, (FilterUsages)usage);
															}
														}
														finally
														{
															viewKey.Close();
														}
													}
												}
											}
										}
										finally
										{
											filterkey.Close();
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

		/// <summary>
		/// Adds information about a factory to the internal collection.
		/// </summary>
		/// <param name="info">The factory information.</param>

		private void AddFactoryInfo(DocumentFactoryInfo info)
		{
			// Factories whose module is not registered are silently dropped. Module-less factories
			// (ModuleId empty) are always accepted.
			if (info.ModuleId != Guid.Empty && !ServiceManager.Modules.IsModuleRegistered(info.ModuleId))
				return;

			// Duplicate ids throw, so LoadFromCache fails if factories are already loaded and
			// DiscardLoadedData was not called first.
			if (documentFactories[info.FactoryId] != null)
				throw new ArgumentException("Another factory with the same ID is already registered.");

			documentFactories.Add(info.FactoryId, info);
			foreach (FactoryExtension fileExtension in info.Extensions)
			{
				// Keys are lowercased here, and the table also compares case-insensitively.
				string ext = fileExtension.Extension.ToLower();
				ArrayList extList = factoriesByExtension[ext] as ArrayList;
				if (extList == null)
				{
					extList = new ArrayList();
					factoriesByExtension.Add(ext, extList);
				}
				AddFactoryExtension(extList, info.FactoryId, fileExtension.Priority);
			}
		}

		/// <summary>
		/// Adds a new factory extension information.
		/// </summary>
		/// <param name="list">List of extensions.</param>
		/// <param name="factoryId">The factory id.</param>
		/// <param name="extPriority">Extension priority.</param>
		private void AddFactoryExtension(ArrayList list, Guid factoryId, int extPriority)
		{
			int index = 0;
			// Inserts before the first entry with equal or higher priority, keeping the list
			// ascending. A new entry goes before existing entries of equal priority; for example,
			// inserting priority 5 into [3,5,7] puts it before the existing 5.
			while (index < list.Count && extPriority > ((FactoryIdWithPriority)list[index]).Priority)
				index++;
			list.Insert(index, new FactoryIdWithPriority(factoryId, extPriority));
		}

		#endregion

		#region Utility Methods


		/// <summary>
		/// Disposes all created editors and clears the loaded data.
		/// </summary>
		
		public void DiscardLoadedData()
		{
			// Dispose factories
			foreach (DocumentFactoryInfo factoryInfo in this.documentFactories.Values)
			{
				if (factoryInfo.Factory is IDisposable)
					((IDisposable)factoryInfo.Factory).Dispose();
			}

			// Remove factories
			this.documentFactories.Clear();
			this.factoriesByExtension.Clear();
		}

		/// <summary>
		/// Reads internal collection of factories from stream.
		/// </summary>
		/// <param name="stream">The stream with cached information.</param>

		public void LoadFromCache(Stream stream)
		{
			// Load all data
			int factoryCount = StreamHelper.ReadInt(stream);

			for (int i = 0; i < factoryCount; i++)
			{
				Guid factoryId = StreamHelper.ReadGuid(stream);
				Guid moduleId = StreamHelper.ReadGuid(stream);
				string strid = StreamHelper.ReadString(stream);
				string localizedName = StreamHelper.ReadString(stream);
				DocumentFactoryInfo factoryInfo = new DocumentFactoryInfo(strid, localizedName, factoryId, moduleId);

				int extCount = StreamHelper.ReadInt(stream);
				for (int j = 0; j < extCount; j++)
				{
					string ext = StreamHelper.ReadString(stream);
					int pri = StreamHelper.ReadInt(stream);
					factoryInfo.AddExtension(ext, pri);
				}

				int dialogFilterCount = StreamHelper.ReadInt(stream);
				for (int j = 0; j < dialogFilterCount; j++)
				{
					string fltr = StreamHelper.ReadString(stream);
					int pri = StreamHelper.ReadInt(stream);
					FilterUsages usage = (FilterUsages)StreamHelper.ReadInt(stream);
					factoryInfo.AddFilter(fltr, pri, usage);
				}

				// Registration goes through AddFactoryInfo, so cached factories of unregistered
				// modules are dropped and their stream data is just consumed.
				AddFactoryInfo(factoryInfo);
			}

			// Initialize only once when we are guaranteed that all factories are registered
			if (!initialized)
			{
				initialized = true;
				Initialize();
			}
		}

		/// <summary>
		/// Writes internal collection of factories to stream.
		/// </summary>
		/// <param name="stream">The stream to cache factories in.</param>

		public void SaveToCache(Stream stream)
		{
			// Refreshes documentFactories from the registry before writing, so the cache reflects
			// the registry plus anything already registered in code.
			LoadRegistryInfo();

			ICollection col = documentFactories.Values;
			// The count is written before the entries; LoadFromCache reads the fields in exactly
			// this order, so the two methods must change together.
			StreamHelper.WriteInt(stream, col.Count);
			foreach (DocumentFactoryInfo factoryInfo in documentFactories.Values)
			{
				StreamHelper.WriteGuid(stream, factoryInfo.FactoryId);
				StreamHelper.WriteGuid(stream, factoryInfo.ModuleId);
				StreamHelper.WriteString(stream, factoryInfo.Name);
				StreamHelper.WriteString(stream, factoryInfo.LocalizedName);
				StreamHelper.WriteInt(stream, factoryInfo.Extensions.Count);
				foreach (FactoryExtension ext in factoryInfo.Extensions)
				{
					StreamHelper.WriteString(stream, ext.Extension);
					StreamHelper.WriteInt(stream, ext.Priority);
				}
				StreamHelper.WriteInt(stream, factoryInfo.Filters.Count);
				foreach (DialogFilter filter in factoryInfo.Filters)
				{
					StreamHelper.WriteString(stream, filter.Filter);
					StreamHelper.WriteInt(stream, filter.DisplayPosition);
					StreamHelper.WriteInt(stream, (int)filter.Usage);
				}
			}
		}
		#endregion

		#region Properties

		#region Public Properties

		/// <summary>
		/// Gets or sets the active document.
		/// </summary>
		/// <value>The active document.</value>
		public virtual IDocument ActiveDocument
		{
			get { return activeDocument; }
			set
			{
				// While an update is in progress the request is only remembered. UpdateCount is
				// always 0 here, so only subclasses can take this path.
				if (UpdateCount > 0)
				{
					delayedActiveDocument = value;
					return;
				}

				SetActiveDocument(value);
			}
		}

		/// <summary>
		/// Gets the specified document.
		/// </summary>
		/// <value></value>
		public virtual IDocument this[int index]
		{
			get { return (IDocument)List[index]; }
		}

		#endregion

		#endregion

		#region IDocumentService Members



		/// <summary>
		/// Determines if the document view is supported.
		/// </summary>
		/// <param name="factoryId">The factory id.</param>
		/// <param name="moniker">The moniker.</param>
		/// <param name="documentView">The logical document view.</param>
		/// <returns><c>true</c> if the view is supported, otherwise <c>false</c>.</returns>
		public bool IsDocumentViewSupported(Guid factoryId, string moniker, string documentView)
		{
			IDocumentFactory factory = GetFactory(factoryId);
			return (factory != null && factory.IsDocumentViewSupported(moniker, documentView));
		}

		/// <summary>
		/// Retrives an existing document or opens a new one.
		/// </summary>
		/// <param name="moniker">The moniker name.</param>
		/// <param name="view">Name of the logical view. If the name is set to NULL or an empty string, the view will be set to a value provided by the editor factory. Note: the logical view value is limited to 250 characters.</param>
		/// <param name="factoryId">The identifier of the editor factory. If this parametr is set to Guid.Empty, all registered factories for this document service will be checked until one is able to create such a document.</param>
		/// <param name="createNew">if set to <c>true</c> if a new document should be created.</param>
		/// <param name="encoding">The encoding.</param>
		/// <param name="hierarchy">The parent hierarchy, if any.</param>
		/// <param name="item">Item id within the parent hierarchy, if any.</param>
		/// <returns>New or opened document.</returns>
		public IDocument CreateDocument(string moniker, string view, Guid factoryId, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item)
		{
			return CreateDocument(moniker, view, factoryId, createNew, encoding, hierarchy, item, false);
		}

		/// <summary>
		/// Retrives an existing document or opens a new one.
		/// </summary>
		/// <param name="moniker">The moniker name.</param>
		/// <param name="view">Name of the logical view. If the name is set to NULL or an empty string, the view will be set to a value provided by the editor factory. Note: the logical view value is limited to 250 characters.</param>
		/// <param name="factoryId">The identifier of the editor factory. If this parametr is set to Guid.Empty, all registered factories for this document service will be checked until one is able to create such a document.</param>
		/// <param name="createNew">if set to <c>true</c> if a new document should be created.</param>
		/// <param name="encoding">The encoding.</param>
		/// <param name="hierarchy">The parent hierarchy, if any.</param>
		/// <param name="item">Item id within the parent hierarchy, if any.</param>
		/// <param name="isModal">If <c>true</c>, window associated with the document is opened in modal mode.</param>
		/// <returns>New or opened document.</returns>
		/// 
		public IDocument CreateDocument(string moniker, string view, Guid factoryId, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item, bool isModal)
		{
			string outView = view;
			return InternalCreateDocument(moniker, ref outView, factoryId, createNew, encoding, hierarchy, item, isModal);
		}

		/// <summary>
		/// Finds the specified document.
		/// </summary>
		/// <param name="moniker">The moniker.</param>
		/// <returns>The document or <c>null</c> if not found.</returns>
		public IDocument FindDocument(string moniker)
		{
			if (moniker == null || moniker == string.Empty)
				return null;

			foreach (IDocument document in List)
			{
				if (MiscUtils.CompareMonikers(moniker, document.Moniker))
					return document;
				// Unsaved documents are also matched by display name, compared with the extra
				// false argument.
				if (document.IsNew && MiscUtils.CompareMonikers(document.Name, moniker, false))
					return document;
			}

			return null;
		}

		/// <summary>
		/// Registers a document factory.
		/// </summary>
		/// <param name="factoryId">The factory id.</param>
		/// <param name="factory">The factory.</param>
		public void RegisterDocumentFactory(Guid factoryId, IDocumentFactory factory)
		{
			if (factoryId == Guid.Empty)
				throw new ArgumentException("Invalid factory ID.");
			if (factory == null)
				throw new ArgumentException("Factory cannot be null.");

			DocumentFactoryInfo factoryInfo = documentFactories[factoryId] as DocumentFactoryInfo;
			if (factoryInfo == null)
			{
				// Code-registered factories get no module, so AddFactoryInfo always accepts them.
				// They also have no extensions until they are added elsewhere.
				factoryInfo = new DocumentFactoryInfo(null, null, factoryId, Guid.Empty);
				AddFactoryInfo(factoryInfo);
			}

			// An instance is set only once. A factory created lazily by GetFactory also blocks
			// later registration.
			if (factoryInfo.Factory != null)
				throw new Exception("Factory instance is already set and cannot be overwritten.");

			factoryInfo.Factory = factory;
		}

		/// <summary>
		/// Gets a list of filters for a factory.
		/// </summary>
		/// <param name="factoryId">The factory id.</param>
		/// <param name="usageMask">Only filters whose usage value is a superset of a mask are retreived.</param>
		/// <returns>Colletion of filters as a string.</returns>
		public virtual ICollection GetFactoryDialogFilters(Guid factoryId, FilterUsages usageMask)
		{
			DocumentFactoryInfo factoryInfo = documentFactories[factoryId] as DocumentFactoryInfo;
			if (factoryInfo == null)
				return null;

			ArrayList res = new ArrayList();

			foreach (DialogFilter filter in factoryInfo.Filters)
			{
				// Unlike GetOpenDialogFilter, a filter matches here if it shares any bit with the
				// mask.
				if ((filter.Usage & usageMask) != FilterUsages.None)
					res.Add(filter.Filter);
			}

			return res;
		}

		/// <summary>
		/// Returns document factory name.
		/// </summary>
		/// <param name="factoryId">The factory id.</param>
		/// <returns>Factory name.</returns>
		public virtual string GetFactoryName(Guid factoryId)
		{
			DocumentFactoryInfo factoryInfo = documentFactories[factoryId] as DocumentFactoryInfo;
			if (factoryInfo == null)
				return null;

			string res = factoryInfo.LocalizedName;
			// Falls back from localized name to name to "", so a known factory never yields null.
			if (String.IsNullOrEmpty(res))
				res = factoryInfo.Name;
			if (res == null)
				res = string.Empty;

			return res;
		}

		/// <summary>
		/// Returns the document factory module ID.
		/// </summary>
		/// <param name="factoryId">The factory id.</param>
		/// <returns>Module id.</returns>
		public Guid GetFactoryModuleId(Guid factoryId)
		{
			DocumentFactoryInfo factoryInfo = documentFactories[factoryId] as DocumentFactoryInfo;
			if (factoryInfo == null)
				return Guid.Empty;

			return factoryInfo.ModuleId;
		}

		/// <summary>
		/// Determines whether document represents a file backing store.
		/// </summary>
		/// <param name="moniker">The moniker.</param>
		/// <returns>
		/// 	<c>true</c> if document is a file document, otherwise <c>false</c>.
		/// </returns>
		public bool IsFileDocument(string moniker)
		{
			// Monikers ending in ')' are treated as non-file documents. A null moniker throws.
			return !moniker.EndsWith(")");
		}

		/// <summary>
		/// Notifies the document service that document has changed state and fires corresponding events.
		/// </summary>
		/// <param name="document">The document.</param>
		/// <param name="reloaded">If set to <c>true</c> reloaded.</param>
		/// <seealso cref="E:DocumentChanged"/>
		/// <seealso cref="E:DocumentReloaded"/>
		public void NotifyDocumentChanged(IDocument document, bool reloaded)
		{
			// Only documents held by this service raise events.
			if (!InnerList.Contains(document))
				return;

			if (reloaded)
				OnDocumentReloaded(document);
			else
				OnDocumentChanged(document);
		}

		/// <summary>
		/// Notifies the document service when it is deactivated.
		/// </summary>
		public virtual void Unload()
		{
			IFileChangeService fileChange = ServiceManager.TryGetService<IFileChangeService>();
			if (fileChange != null)
				fileChange.FileChanged -= new FileSystemEventHandler(OnFileChanged);
		}

		#endregion

		#region Events



		/// <summary>
		/// Represents the method that will handle the <c>DocumentEventHandler</c> event of a <see cref="IDocumentService"/>.
		/// </summary>
		public event DocumentEventHandler DocumentAdded;

		/// <summary>
		/// Occurs when <see cref="P:AbstractDocumentService.ActiveDocument"/> has been changed.
		/// </summary>
		public event EventHandler ActiveDocumentChanged;

		/// <summary>
		/// Occurs when a document has been activated.
		/// </summary>
		public event DocumentEventHandler DocumentActivated;

		/// <summary>
		/// Occurs when a document is closing.
		/// </summary>
		public event DocumentClosingEventHandler DocumentClosing;

		/// <summary>
		/// Occurs when a document has been closed.
		/// </summary>
		public event DocumentEventHandler DocumentClosed;

		/// <summary>
		/// Occurs when a document has been deactivated.
		/// </summary>
		public event DocumentEventHandler DocumentDeactivated;

		/// <summary>
		/// Occurs when a document is saving.
		/// </summary>
		public event DocumentSavingEventHandler DocumentSaving;

		/// <summary>
		/// Occurs when a document has been saved.
		/// </summary>
		public event DocumentSavedEventHandler DocumentSaved;

		/// <summary>
		/// Occurs when a document data has changed due to an external process. Note that notification must be implemented by the registered document provider.
		/// </summary>
		/// 
		public event DocumentEventHandler DocumentChanged;

		/// <summary>
		/// Occurs when a document is reloaded from the backing store.
		/// </summary>
		public event DocumentEventHandler DocumentReloaded;

		protected virtual void OnActiveDocumentChanged(EventArgs e)
		{
			if (ActiveDocumentChanged != null)
				ActiveDocumentChanged(this, e);
		}

		/// <summary>
		/// Raises the <see cref="E:DocumentActivated"/> event.
		/// </summary>
		/// <param name="document">The document.</param>
		protected virtual void OnDocumentActivated(IDocument document)
		{
			if (DocumentActivated != null)
				DocumentActivated(document);
		}

		internal bool OnDocumentClosing(IDocument document)
		{
			// Every subscriber runs with the same flag, so a later handler can clear a cancel set
			// by an earlier one.
			bool cancel = false;
			if (DocumentClosing != null)
				DocumentClosing(document, ref cancel);
			return cancel;
		}

		/// <summary>
		/// Raises the <see cref="E:DocumentClosed"/> event.
		/// </summary>
		/// <param name="document">The document.</param>
		protected virtual void OnDocumentClosed(IDocument document)
		{
			if (DocumentClosed != null)
				DocumentClosed(document);
		}

		/// <summary>
		/// Raises the <see cref="E:DocumentDeactivated"/> event.
		/// </summary>
		/// <param name="document">The document.</param>
		protected virtual void OnDocumentDeactivated(IDocument document)
		{
			if (DocumentDeactivated != null)
				DocumentDeactivated(document);
		}

		/// <summary>
		/// Raises the <see cref="E:DocumentSaving"/> event.
		/// </summary>
		/// <param name="document">The document.</param>
		/// <param name="saveOptions">The save options.</param>
		/// <param name="targetMoniker">Document destination moniker.</param>
		/// <returns>Return <c>true</c> if saved. Otherwise return <c>false</c>.</returns>
		protected virtual bool OnDocumentSaving(IDocument document, ref SaveOptions saveOptions, ref string targetMoniker)
		{
			bool res = false;
			Delegate d = DocumentSaving;
			if (d != null)
			{
				// Handlers run one at a time and stop at the first one that reports the save as
				// handled. saveOptions and targetMoniker changed by earlier handlers are passed on
				// to later ones.
				Delegate[] listeners = d.GetInvocationList();
				foreach (Delegate listener in listeners)
				{
					DocumentSavingEventHandler handler = (DocumentSavingEventHandler)listener;
					handler(document, ref saveOptions, ref targetMoniker, ref res);
					if (res)
						break;
				}
			}
			return res;
		}

		/// <summary>
		/// Raises the <see cref="E:DocumentSaved"/> event.
		/// </summary>
		/// <param name="document">The document.</param>
		/// <param name="oldMoniker">The old moniker.</param>
		internal virtual void OnDocumentSaved(IDocument document, string oldMoniker)
		{
			if (DocumentSaved != null)
				DocumentSaved(document, oldMoniker);
		}

		/// <summary>
		/// Raises the <see cref="E:DocumentChanged"/> event.
		/// </summary>
		/// <param name="document">The document.</param>
		protected virtual void OnDocumentChanged(IDocument document)
		{
			if (DocumentChanged != null)
				DocumentChanged(document);
		}

		/// <summary>
		/// Raises the <see cref="E:DocumentReloaded"/> event.
		/// </summary>
		/// <param name="document">The document.</param>
		protected virtual void OnDocumentReloaded(IDocument document)
		{
			// Starts from null so VerifyDocumentHierarchy decides afresh. The base version does
			// nothing, which leaves the document with no hierarchy.
			IHierarchy hierarchy = null;
			INode item = null;
			// It might happen that the hierarchy is already closed. Recheck that
			VerifyDocumentHierarchy(document.Moniker, ref hierarchy, ref item);
			document.Hierarchy = hierarchy;
			document.Item = item;

			if (DocumentReloaded != null)
				DocumentReloaded(document);
		}

		/// <summary>
		/// Handles the FileChange event of the documentService control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.IO.FileSystemEventArgs"/> instance containing the event data.</param>

		private void OnFileChanged(object sender, FileSystemEventArgs e)
		{
			bool fileChanged = false;
			foreach (IDocument document in this)
			{
				// Path.GetFullPath throws on monikers that are not valid paths (for example
				// non-file documents); the outer handler does not cover this loop, so such a throw
				// leaves OnFileChanged.
				if (string.Compare(System.IO.Path.GetFullPath(document.Moniker), e.FullPath, true) == 0)
				{
					fileChanged = true;
					break;
				}
			}

			if (!fileChanged)
				return;

			// Each matching event is queued before the busy check. A change that arrives while a
			// reload prompt is open is still handled by the loop that is already running, not by a
			// nested call.
			fileEvents.Add(e);

			// Re-entry happens because the modal prompt pumps messages and can deliver further
			// change notifications on the same thread.
			if (busy)
				return;

			try
			{
				busy = true;
				// The synchronized wrapper shares the same backing list, so entries added to
				// fileEvents during the loop show up in fileEventsSync.Count.
				if (fileEventsSync == null)
					fileEventsSync = ArrayList.Synchronized(fileEvents);

				int dialogResult = 0;

				// dialogResult also working as default value for dialog 
				while (fileEventsSync.Count > 0)
				{
					try
					{
						// Always reads the head entry; the finally block removes it, so a
						// "continue" still advances the queue instead of looping on the same
						// event.
						FileSystemEventArgs fileEvent = (FileSystemEventArgs)fileEventsSync[0];
						if (fileEvent == null)
							continue;

						// dialogResult is the index of the last button pressed: 0 Yes, 1 Yes To
						// All, 2 No, 3 No To All. It is also passed back as the default button for
						// the next prompt, so after "No" the next dialog opens with "No"
						// preselected.
						switch (dialogResult)
						{
							case -1:
								// The dialog never returns -1 in the shown code, so this case only
								// drops the entry; the finally block still removes it.
								continue;
							case 0:		// Yes
							case 2:		// No
								dialogResult = AskFileEnvent(fileEvent.FullPath, dialogResult);

								// Index 1 (Yes To All) reloads this file too, and later entries
								// then go to case 1 without asking again.
								if (dialogResult == 0 || dialogResult == 1)
									ReloadByFileEvent(fileEvent.FullPath);
								break;
							case 1:		// Yes To All
								ReloadByFileEvent(fileEvent.FullPath);
								break;
							case 3:		// No To All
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
				// Reset in finally so an exception cannot leave the service blocked from handling
				// later changes.
				busy = false;
			}
		}

		/// <summary>
		/// Shows a dialog about the file modification with <paramref name="fileName"/>
		/// </summary>
		/// <param name="fileName">The name of the changed file.</param>
		/// <param name="defaultIndex">Index of button for default result.</param>
		/// <returns>Index of button, a user has pressed.</returns>

		private int AskFileEnvent(string fileName, int defaultIndex)
		{
			StringBuilder builder = new StringBuilder(fileName);
			builder.Append(Environment.NewLine).Append(Environment.NewLine);
			builder.Append(ShellSR.OutsideEditorFileModification);
			builder.Append(Environment.NewLine);
			builder.Append(ShellSR.ReloadQuestion);

			// The last two numeric arguments are the default button index and 2, the index of
			// "No".
			return ServiceManager.Messages.ShowCustomMessage(null, builder.ToString(), null, fileChangeButtons, defaultIndex, 2, MessageBoxIcon.Question);
		}
		/// <summary>
		/// Checks documents and reloading the document with the <paramref name="fileName"/>
		/// </summary>
		/// <param name="fileName">The name of the changed file.</param>
		private void ReloadByFileEvent(string fileName)
		{
			for (int i = 0; i < Count; i++)
			{
				// Search for opened documents
				IPersistFileFormat document = this[i] as IPersistFileFormat;

				// Check equality of document file name and fileName.
				if (document != null && string.Compare(System.IO.Path.GetFullPath(document.FileName), fileName, true) == 0)
				{
					try
					{
						// Reloading the document with the specify Full File Name.
						((IDocument)document).Reload(document.FileName);
					}
					catch (Exception ex)
					{
						// Report the error.
						ServiceManager.HandleException(this, ex);
					}
				}
			}
		}

		#endregion
	}
}
