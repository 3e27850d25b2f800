/*
 * Saves and closes the shell's open documents, along with the projects that own them, and walks
 * the documents for text search. Public save and close requests each become a list of SaveItemInfo
 * entries passed to SaveItems. SaveItems groups the entries by project, can show a single save
 * prompt, and then saves project editors, loose files and projects, in that order. A shared
 * registry and a call-depth counter let nested SaveItems calls reuse the same entries, so no
 * document is prompted, saved or closed twice. The search members build a lazy enumerator that
 * begins at the active document and wraps around through the other documents.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Devart.Common;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Trace = Devart.Shell.Common.Tracer;

namespace Devart.Shell
{
	/// <summary>
	/// Manages all open documents in the shell.
	/// </summary>
	internal class DocumentService : AbstractDocumentService, ITextSearchProviderEx
	{
		#region Fields

		// mask of the save mode bits in SaveOptions
		private const SaveOptions SaveOptionsMask = (SaveOptions)0xFF;

		// Helper for supporting VS-compatible commands in File>Recent tooltips
		private CommandTargetHelper commandTargetHelper;
		/// <summary>
		/// Created only in Initialize, and only when the IDE type isn't Visual Studio; otherwise it
		/// stays null.
		/// </summary>
		private RecentFilesMenu recentFilesMenu;

		// list of documents that are being saved during DocumentService.SaveEditor call
		private List<IDocument> savingDocuments = new List<IDocument>();

		// list of items that are being saved during DocumentService.SaveItems call
		private List<SaveItemInfo> savingItems = new List<SaveItemInfo>();

		// document for file save dialog
		private IDocument savingDocument;

		// maps the wild card from the filter to an extensions
		private Dictionary<int, string[]> filterToExtensions;

		// access counter
		private int saveItemsCallDepth;

		// time to release memory
		private bool releaseMemory;

		// RecentFileMonitor instance
		private CRecentFileMonitor recentFileMonitor;

		// used for document enumeration; for text searching
		private IEnumerator<ITextSearchProvider> searchableEnumerator;
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets UpdateCount property value.
		/// </summary>
		/// <value>
		/// UpdateCount property value.
		/// </value>
		protected int UpdateCount { get; set; }

		#endregion

		#region Private Methods

		/// <summary>
		/// Linear search by reference over the entries registered by running SaveItems calls;
		/// returns null when no running call owns the item.
		/// </summary>
		private SaveItemInfo GetSavingItemInfo(object item)
		{
			foreach (SaveItemInfo saveInfo in savingItems)
				if (saveInfo.Item == item)
					return saveInfo;
			return null;
		}

		/// <summary>
		/// Adds the document to the document list.
		/// </summary>
		/// <param name="document">document to add.</param>
		internal void AddDocument(IDocument document)
		{
			// Goes straight to the list, so OnDocumentAdded fires and the search enumerator is
			// reset.
			DocumentList.Add(document);
		}

		/// <summary>
		/// Removes the document from the document list.
		/// </summary>
		/// <param name="document">document to remove.</param>
		internal void RemoveDocument(IDocument document)
		{
			DocumentList.Remove(document);
		}

		/// <summary>
		/// Saves, and optionally closes, the given items in phases. It runs close-time hooks,
		/// groups items by project, prompts the user when closing, saves per-project editors, loose
		/// files and projects, and finally closes documents and then projects. It returns false as
		/// soon as any hook, prompt, save or close is cancelled or fails. Entries already owned by
		/// an outer call are swapped into the list, so shared flags such as SavePrompted, Finished
		/// and Closed stop repeated work. The items list is modified in place.
		/// </summary>
		internal bool SaveItems(IList<SaveItemInfo> items, SaveOptions defaultSaveOptions, bool closeAfterSave, bool closeProjects, Action beforeCloseDocumentsCallback = null)
		{
			// An empty or null request counts as success and touches no state.
			if (items == null || items.Count == 0) return true;
			// Nesting depth; only the outermost call (depth 1) brackets the work with
			// BeginUpdate/EndUpdate and suspends UI contexts.
			saveItemsCallDepth++;
			List<SaveItemInfo> localSavingItems = new List<SaveItemInfo>();

			for (int i = 0; i < items.Count; i++)
			{
				SaveItemInfo saveInfo = items[i];
				// If an outer call already registered this item, reuse its entry so both calls see
				// the same progress flags. Only entries new to this call are registered, and only
				// they are removed in the outer finally.
				SaveItemInfo savingItem = GetSavingItemInfo(saveInfo.Item);
				if (savingItem == null)
					localSavingItems.Add(saveInfo);
				else
					items[i] = savingItem;
			}
			savingItems.AddRange(localSavingItems);
			IProjectService projectService = ServiceManager.TryGetService<IProjectService>();
			try
			{
				List<SaveItemInfo> filesToSave = new List<SaveItemInfo>();
				// Maps each project to its own entry (Key) and the document entries that belong to
				// it (Value).
				Dictionary<IProject, KeyValuePair<SaveItemInfo, List<SaveItemInfo>>> projectsToSave = new Dictionary<IProject, KeyValuePair<SaveItemInfo, List<SaveItemInfo>>>();
				for (int i = 0; i < items.Count; i++)
				{
					SaveItemInfo saveInfo = items[i];
					IProject project = saveInfo.Item as IProject;
					IDocument document = saveInfo.Item as IDocument;
					if (closeAfterSave)
					{
						try
						{
							// Each entry runs its closing hooks at most once, even across nested
							// calls. A hook can change the entry's save options by ref, or cancel
							// by throwing OperationCanceledException.
							if (!saveInfo.UIContextClosed)
							{
								saveInfo.UIContextClosed = true;
								if (closeProjects && project != null)
									project.OnClosing(ref saveInfo.SaveOptions);
								IDocumentInteraction interaction = document as IDocumentInteraction;
								if (interaction != null)
									interaction.OnSaving(ref saveInfo.SaveOptions);
							}
						}
						catch (OperationCanceledException)
						{
							return false;
						}
					}
					// A document whose node sits under a project is grouped with that project
					// instead of being saved as a loose file.
					if (document != null && document.Item != null && document.Item.ParentHierarchy is IProject)
						project = document.Hierarchy as IProject;
					if (project != null)
					{
						KeyValuePair<SaveItemInfo, List<SaveItemInfo>> projectItems;
						if (!projectsToSave.ContainsKey(project))
						{
							SaveItemInfo projectItem = null;
							if (document != null)
							{
								// No entry exists yet for the document's project, so a project
								// entry with Suppress options is made and put at the front. The
								// i++ keeps i on the current document, which the insert moved one
								// slot right.
								projectItem = new SaveItemInfo(project, SaveOptions.Suppress, null);
								items.Insert(0, projectItem);
								i++;
							}
							else
								projectItem = saveInfo;
							projectItems = new KeyValuePair<SaveItemInfo, List<SaveItemInfo>>(projectItem, new List<SaveItemInfo>());
							projectsToSave[project] = projectItems;
						}
						else
							projectItems = projectsToSave[project];
						// Document entries of projects are saved after solution items are saved.
						if (document != null)
							// Document entries of projects will be saved after solution items are saved
							projectItems.Value.Add(saveInfo);
						else if (projectItems.Key != saveInfo)
						{
							// If a project was not marked as modified but we save a solution (for example New Project dialog is opened the first time)!
							int keyIndex = items.IndexOf(projectItems.Key);
							// The request itself names the project, so its entry takes the place
							// of the synthesized one. If the removed entry came before index i, i
							// is decremented so no item is skipped. For example, a synthesized
							// entry at 0 and the project's own entry at 3 leave the loop at 2, and
							// the next pass reads the item that moved from 4 to 3.
							items.Remove(projectItems.Key);	// Prevent from saving the same project twice!
							if (keyIndex >= 0 && keyIndex < i)
								i--;
							projectItems = new KeyValuePair<SaveItemInfo, List<SaveItemInfo>>(saveInfo, projectItems.Value);
							projectsToSave[project] = projectItems;
						}
					}
					else
						filesToSave.Add(saveInfo);
				}
				// The prompt is built only when closing. Plain save calls go straight to saving
				// with each entry's own options.
				if (closeAfterSave)
				{
					List<SaveItem> saveItems = new List<SaveItem>();
					ArrayList savedItems = new ArrayList();
					bool hasItsProjects = false;
					foreach (IProject project in projectsToSave.Keys)
					{
						KeyValuePair<SaveItemInfo, List<SaveItemInfo>> projectItems = projectsToSave[project];
						SaveItemInfo saveInfo = projectItems.Key;
						SaveOptions itemSaveOpts = saveInfo.SaveOptions & SaveOptionsMask;
						// A project needs saving when it is new or modified under ModifiedOnly, or
						// whenever ForceSaveAs is set.
						bool saveSolution = (project.IsNew || project.Modified) && itemSaveOpts == SaveOptions.ModifiedOnly || itemSaveOpts == SaveOptions.ForceSaveAs;
						bool saveProject = false;
						List<SaveItemInfo> projectEditors = projectItems.Value;
						// Sorted so that entries appear in a stable order in the prompt.
						projectEditors.Sort(new SaveInfoComparer());
						foreach (SaveItemInfo editorInfo in projectEditors)
						{
							if (editorInfo.SavePrompted) continue;
							editorInfo.SavePrompted = true;
							SaveOptions itemSaveOpts1 = editorInfo.SaveOptions & SaveOptionsMask;
							// An editor is listed if PromptUserToSaveAll is set, if it is modified
							// under ModifiedOnly, or if it is ForceSaveAs. Its project's entry is
							// added once, in front of the first listed editor.
							if (defaultSaveOptions.HasFlag(SaveOptions.PromptUserToSaveAll) ||
								((IDocument)editorInfo.Item).Modified && itemSaveOpts1 == SaveOptions.ModifiedOnly || itemSaveOpts1 == SaveOptions.ForceSaveAs)
							{
								if (!saveProject)
								{
									saveItems.Add(new SaveItem(saveInfo, false, itemSaveOpts != SaveOptions.Suppress && !saveInfo.SavePrompted));
									saveInfo.SavePrompted = true;
									savedItems.Add(saveInfo);
									saveProject = true;
									hasItsProjects = true;
								}
								saveItems.Add(new SaveItem(editorInfo, true, true));
								savedItems.Add(editorInfo);
							}
						}
						// The project needs saving but none of its editors were listed, so only
						// the project is added.
						if (saveSolution && !saveProject)	// nothing to save int the project
						{
							saveItems.Add(new SaveItem(saveInfo, false, true));
							savedItems.Add(saveInfo);
							hasItsProjects = true;
						}
					}
					bool fileCategorySaved = false;
					// sort documents to save
					filesToSave.Sort(new SaveInfoComparer());
					foreach (SaveItemInfo saveInfo in filesToSave)
					{
						if (saveInfo.SavePrompted) continue;
						saveInfo.SavePrompted = true;
						SaveOptions itemSaveOpts = saveInfo.SaveOptions & SaveOptionsMask;
						// Loose files also count when new, not only when modified. When project
						// entries exist, the loose files are shown under one Miscellaneous Files
						// heading.
						if (defaultSaveOptions.HasFlag(SaveOptions.PromptUserToSaveAll) ||
							((((IDocument)saveInfo.Item).IsNew || ((IDocument)saveInfo.Item).Modified) && itemSaveOpts == SaveOptions.ModifiedOnly || itemSaveOpts == SaveOptions.ForceSaveAs))
						{
							if (!fileCategorySaved && hasItsProjects)
							{
								saveItems.Add(new SaveItem(ShellSR.MiscellaneousFiles, false, true));
								fileCategorySaved = true;
							}
							saveItems.Add(new SaveItem(saveInfo, hasItsProjects, true));
							savedItems.Add(saveInfo);
						}
					}
					// show SavePromptForm
					if (savedItems.Count > 0)
					{
						using (SavePromptForm savePrompt = new SavePromptForm(saveItems))
						{
							savePrompt.AllowSelectItems = false;
							savePrompt.ShowCancelButton = !defaultSaveOptions.HasFlag(SaveOptions.HideCancelButton);
							DialogResult result = savePrompt.ShowDialog(ServiceManager.MainWindow);
							// Cancel aborts the whole request, so nothing is saved or closed.
							if (result == DialogResult.Cancel)
								return false;
							// clear save options info
							foreach (SaveItemInfo saveInfo in savedItems)
								saveInfo.SaveOptions = SaveOptions.Suppress;
							if (result == DialogResult.Yes)
							{
								foreach (SaveItem saveItem in savePrompt.GetSelectedItems())
									if (saveItem.Item is SaveItemInfo)
										((SaveItemInfo)saveItem.Item).SaveOptions = SaveOptions.ModifiedOnly;
							}
						}
					}
				}
				// The outermost call batches updates. Memory release requested by CloseEditor is
				// put off until the matching EndUpdate.
				if (saveItemsCallDepth == 1)
				{
					BeginUpdate();
					if (ServiceManager.UIContexts != null)
						ServiceManager.UIContexts.Suspend();
				}
				try
				{
					if (projectService != null)
					{
						foreach (IProject project in projectsToSave.Keys)
						{
							KeyValuePair<SaveItemInfo, List<SaveItemInfo>> projectItems = projectsToSave[project];
							SaveItemInfo saveInfo = projectItems.Key;
							// IterationFinished makes sure PreSaveProject runs once per project
							// entry. PreSaveProject can set WorkspaceFilePath, whose directory
							// then becomes the default folder for that project's new editors.
							if (!saveInfo.IterationFinished)
							{
								saveInfo.IterationFinished = true;
								if (!PreSaveProject(projectService, project, ref saveInfo))
									return false;
							}
							if (!SaveEditors(projectItems.Value, Path.GetDirectoryName(saveInfo.WorkspaceFilePath)))
								return false;
						}
					}
					// Loose files get an empty default directory, so SaveEditors falls back to the
					// stored default file directory.
					if (!SaveEditors(filesToSave, String.Empty))
						return false;
					if (projectService != null)
					{
						foreach (IProject project in projectsToSave.Keys)
						{
							KeyValuePair<SaveItemInfo, List<SaveItemInfo>> projectItems = projectsToSave[project];
							SaveItemInfo saveInfo = projectItems.Key;
							// Projects are saved after all editors. Finished keeps a project from
							// being saved again by a nested or outer call.
							if (!saveInfo.Finished)
							{
								saveInfo.Finished = true;
								saveInfo.Succeeded = true;
								saveInfo.Succeeded = SaveProject(projectService, project, ref saveInfo);
								if (!saveInfo.Succeeded)
									return false;
							}
						}
						// Workspace-saved notification is sent only once, by the outermost call.
						if (saveItemsCallDepth == 1)
							OnWorkspaceSaved(projectService);
					}
					if (closeAfterSave)
					{
						if (beforeCloseDocumentsCallback != null)
							beforeCloseDocumentsCallback();
						// Make sure that the active document is closed last - this will also remove the active document from the Recently Used Files list!
						foreach (SaveItemInfo item in items)
						{
							IDocument document = item.Item as IDocument;
							// The active document is moved to the end so it closes last. The
							// foreach is left with break right after changing the list, so the
							// enumeration isn't used again.
							if (document != null && ServiceManager.Documents.ActiveDocument == document)
							{
								items.Remove(item);
								items.Add(item);
								break;
							}
						}
						foreach (SaveItemInfo item in items)
						{
							IDocument document = item.Item as IDocument;
							// Closed is set before closing, so a nested call never closes the same
							// document again. A refused close stops the loop and returns false.
							if (document != null && !item.Closed)
							{
								item.Closed = true;
								if (!CloseEditor(document))
									return false;
							}
						}
						// Projects are closed only after all their documents, and only when the
						// caller asked for it.
						if (projectService != null && closeProjects)
						{
							foreach (SaveItemInfo item in items)
							{
								IProject project = item.Item as IProject;
								if (project != null && !item.Closed)
								{
									item.Closed = true;
									if (!RemoveProject(projectService, project))
										return false;
								}
							}
						}
					}
				}
				finally
				{
					if (saveItemsCallDepth == 1)
					{
						try
						{
							// Runs only at depth 1, matching the BeginUpdate above. An exception
							// here is traced so that UI contexts are still resumed.
							EndUpdate();
						}
						catch (Exception ex)
						{
							Trace.WriteException(ex);
						}
						if (ServiceManager.UIContexts != null)
							ServiceManager.UIContexts.Resume();
					}
				}
			}
			finally
			{
				// Always undone, even on early return or exception. This keeps the depth and the
				// shared registry balanced for later calls.
				saveItemsCallDepth--;
				foreach (SaveItemInfo saveInfo in localSavingItems)
					savingItems.Remove(saveInfo);
			}
			return true;
		}

		/// <summary>
		/// Passes the entry's options and workspace path by ref to the workspace, so it can change
		/// both. It reports failure when the project service isn't an IProjectWorkspace.
		/// </summary>
		private bool PreSaveProject(object projectService, IProject project, ref SaveItemInfo saveInfo)
		{
			IProjectWorkspace projectWorkspace = projectService as IProjectWorkspace;
			if (projectWorkspace == null)
				return false;
			return projectWorkspace.PreSaveProject(project, ref saveInfo.SaveOptions, ref saveInfo.WorkspaceFilePath);
		}

		private bool SaveProject(object projectService, IProject project, ref SaveItemInfo saveInfo)
		{
			IProjectWorkspace projectWorkspace = projectService as IProjectWorkspace;
			if (projectWorkspace == null)
				return false;
			return projectWorkspace.SaveProject(project, ref saveInfo.SaveOptions, ref saveInfo.WorkspaceFilePath);
		}

		private void OnWorkspaceSaved(object projectService)
		{
			IProjectWorkspace projectWorkspace = projectService as IProjectWorkspace;
			if (projectWorkspace == null)
				return;
			projectWorkspace.OnWorkspaceSaved();
		}

		private bool RemoveProject(object projectService, IProject project)
		{
			IProjectWorkspace projectWorkspace = projectService as IProjectWorkspace;
			if (projectWorkspace == null)
				return false;
			return projectWorkspace.RemoveProject(project);
		}

		#endregion

		#region Framework Methods

		/// <summary>
		/// Subscribes to window activation so ActiveDocument follows the focused document window.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			this.recentFileMonitor = new CRecentFileMonitor(this);
			ServiceManager.Windows.WindowActivated += Windows_WindowActivated;
			ServiceManager.Windows.WindowDeactivated += Windows_WindowDeactivated;
			if (ServiceManager.Shell.IdeType != IdeType.VisualStudio)
			{
				commandTargetHelper = new CommandTargetHelper();
				(ServiceManager.UIShell as IFilterCommands).AddCommandsFilter(commandTargetHelper);
				recentFilesMenu = new RecentFilesMenu(ServiceManager.GetService<IRecentFilesService>() as CMRUFileList, commandTargetHelper);
			}
		}

		/// <summary>
		/// When the given hierarchy isn't a project, or no node is known, the loaded projects are
		/// searched for the moniker and the first match wins. If a node is found, the hierarchy
		/// becomes that node's parent. Projects are checked only if the project service is already
		/// loaded.
		/// </summary>
		protected override void VerifyDocumentHierarchy(string moniker, ref IHierarchy hierarchy, ref INode item)
		{
			if (!(hierarchy is IProject) || item == null)
			{
				if (ServiceManager.IsServiceLoaded<IProjectService>())
				{
					foreach (IProject project in ServiceManager.Projects.Projects)
					{
						if (project != null)
						{
							item = project.GetItemByMoniker(moniker, false);
							if (item != null)
								break;
						}
					}
				}
			}
			if (item != null)
				hierarchy = item.ParentHierarchy;
		}

		/// <summary>
		/// Any change to the document list invalidates the search enumerator, so the next search
		/// starts over.
		/// </summary>
		protected override void OnDocumentAdded(int index, object value)
		{
			base.OnDocumentAdded(index, value);
			Reset();
		}

		protected override void OnDocumentRemoved(int index, object value)
		{
			base.OnDocumentRemoved(index, value);
			Reset();
			// Once the last document is gone, the status bar goes back to the ready text.
			if (DocumentList.Count == 0)
				ServiceManager.StatusBar.SetText(GlossaryRes.Ready);
		}

		private void BeginUpdate()
		{
			UpdateCount++;
		}

		/// <summary>
		/// Once the count drops to zero, a memory release that was put off during the batch is
		/// carried out.
		/// </summary>
		private void EndUpdate()
		{
			// Because of sometimes misplaced BeginUpdate/EndUpdate calls guard against unbalanced EndUpdate
			if (UpdateCount > 0)
			{
				UpdateCount--;
				if (UpdateCount == 0 && releaseMemory)
					ReleaseMemory();
			}
		}

		/// <summary>
		/// Outside an update batch, runs a full collection, waits for finalizers, and collects
		/// again to reclaim objects the finalizers freed. Inside a batch, it only records the
		/// request for EndUpdate.
		/// </summary>
		private void ReleaseMemory()
		{
			if (UpdateCount == 0)
			{
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
				releaseMemory = false;
			}
			else
				releaseMemory = true;
		}

		#endregion

		#region Event Handlers

		private void Windows_WindowActivated(IWindow window)
		{
			IDocumentWindow documentWindow = window as IDocumentWindow;
			if (documentWindow != null)
				ActiveDocument = documentWindow.Document;
		}

		/// <summary>
		/// Any document window losing focus clears ActiveDocument, even if another document window
		/// is activated next.
		/// </summary>
		private void Windows_WindowDeactivated(IWindow window)
		{
			if (window is IDocumentWindow)
				ActiveDocument = null;
		}

		#endregion

		#region Implement IDocumentService

		public override ICollection GetFactoryDialogFilters(Guid factoryId, FilterUsages usageMask)
		{
			// An empty factory id falls back to the C# program file factory.
			if (factoryId == Guid.Empty)
				factoryId = typeof(CSharpProgramFileDocumentFactory).GUID;
			return base.GetFactoryDialogFilters(factoryId, usageMask);
		}

		public override string GetFactoryName(Guid factoryId)
		{
			if (factoryId == Guid.Empty)
				factoryId = typeof(CSharpProgramFileDocumentFactory).GUID;
			return base.GetFactoryName(factoryId);
		}

		/// <summary>
		/// Saves a single document without closing it, with an optional new file name.
		/// </summary>
		public override bool SaveDocument(IDocument document, SaveOptions saveOptions, string newFileName)
		{
			if (document == null) return false;
			List<SaveItemInfo> items = new List<SaveItemInfo>(1);
			items.Add(new SaveItemInfo(document, saveOptions, newFileName));
			return SaveItems(items, saveOptions, false, false);
		}

		/// <summary>
		/// A null collection means every open document.
		/// </summary>
		public override bool SaveDocuments(ICollection<IDocument> documents, SaveOptions saveOptions)
		{
			List<SaveItemInfo> items = new List<SaveItemInfo>();
			if (documents != null)
				foreach (IDocument document in documents)
					items.Add(new SaveItemInfo(document, saveOptions, null));
			else
				foreach (IDocument document in DocumentList)
					items.Add(new SaveItemInfo(document, saveOptions, null));
			return SaveItems(items, saveOptions, false, false);
		}

		public override bool CloseDocument(IDocument document, SaveOptions saveOptions)
		{
			// Refuses documents that aren't open, then saves as the options direct and closes the
			// document.
			if (document == null || DocumentList.IndexOf(document) < 0) return false;
			List<SaveItemInfo> items = new List<SaveItemInfo>(1);
			items.Add(new SaveItemInfo(document, saveOptions, null));
			return SaveItems(items, saveOptions, true, false);
		}

		/// <summary>
		/// A null sequence closes every open document.
		/// </summary>
		public override bool CloseDocuments(IEnumerable<IDocument> documents, SaveOptions saveOptions)
		{
			List<SaveItemInfo> items = new List<SaveItemInfo>();
			if (documents != null)
				foreach (IDocument document in documents)
					items.Add(new SaveItemInfo(document, saveOptions, null));
			else
				foreach (IDocument document in DocumentList)
					items.Add(new SaveItemInfo(document, saveOptions, null));
			return SaveItems(items, saveOptions, true, false);
		}

		#endregion

		#region ITextSearchProvider Members

		public int ItemCount
		{
			get { return Count; }
		}

		/// <summary>
		/// Advances the shared enumerator. It returns null once the sequence is exhausted or before
		/// SearchTarget has started it.
		/// </summary>
		public ITextSearchProvider NextTarget
		{
			get
			{
				if (searchableEnumerator != null && searchableEnumerator.MoveNext())
					return searchableEnumerator.Current;
				return null;
			}
		}

		/// <summary>
		/// On first use, creates the enumerator and moves to its first provider. If there is none,
		/// the enumerator is dropped, so the next call tries again. Later calls return the current
		/// provider without moving.
		/// </summary>
		public ITextSearchProvider SearchTarget
		{
			get
			{
				if (searchableEnumerator == null)
				{
					searchableEnumerator = GetNextTextSearchProvider().GetEnumerator();
					ITextSearchProvider result = NextTarget;
					if (result == null)
						searchableEnumerator = null;
					return result;
				}
				return searchableEnumerator.Current;
			}
		}

		public void Reset()
		{
			searchableEnumerator = null;
		}

		public bool ChangeTarget(ITextSearchProvider target)
		{
			return false;
		}

		#endregion

		#region Private Methods: Save

		/// <summary>
		/// Saves each document entry in order and stops at the first failure. An entry already
		/// marked Finished by another call reuses its recorded result instead of being saved again.
		/// The default directory is handed to SaveEditor by ref, so each saved file moves it to
		/// that file's folder.
		/// </summary>
		private bool SaveEditors(IList saveInfoList, string defaultDirectory)
		{
			bool defaultDirectorySet = false;

			// A missing or nonexistent folder falls back to the stored default file directory.
			// Only in that case is the last directory used written back at the end.
			if (String.IsNullOrEmpty(defaultDirectory) || !Directory.Exists(defaultDirectory))
			{
				defaultDirectory = RegUtils.DefaultFileDirectory;
				defaultDirectorySet = true;
			}
			try
			{
				foreach (SaveItemInfo saveInfo in saveInfoList)
				{
					IDocument document = saveInfo.Item as IDocument;
					if (document != null)
					{
						if (!saveInfo.Finished)
						{
							saveInfo.Finished = true;
							saveInfo.Succeeded = true;
							saveInfo.Succeeded = SaveEditor(document, saveInfo.SaveOptions, saveInfo.WorkspaceFilePath, ref defaultDirectory);
						}
						if (!saveInfo.Succeeded)
							return false;
					}
				}
			}
			finally
			{
				if (defaultDirectorySet)
					RegUtils.DefaultFileDirectory = defaultDirectory;
			}
			return true;
		}

		/// <summary>
		/// Saves one document as its options direct. It returns true when there was nothing to do
		/// or the save succeeded, and false on cancellation or refusal. Documents already being
		/// saved further up the call stack are skipped with success to stop recursion.
		/// </summary>
		private bool SaveEditor(IDocument document, SaveOptions saveOptions, string newMoniker, ref string defaultDirectory)
		{
			if (document == null)
				throw new ArgumentException("Document cannot be null.");
			if (savingDocuments.Contains(document)) return true;
			savingDocuments.Add(document);
			try
			{
				string oldMoniker = document.Moniker;
				IPersistFileFormat persistFileFormat = document as IPersistFileFormat;

				// A new file-backed document with no target name gets a proposed path: its current
				// file name in the default directory.
				if (persistFileFormat != null && document.IsNew && String.IsNullOrEmpty(newMoniker))
					newMoniker = Path.Combine(defaultDirectory, Path.GetFileName(document.Moniker));

				if (saveOptions == SaveOptions.Suppress)
					return true;
				// ModifiedOnly skips documents that are unchanged and already saved to disk.
				if (saveOptions == SaveOptions.ModifiedOnly && !document.Modified && !document.IsNew)
					return true;
				// A true result from the saving notification stops the save and reports failure.
				if (OnDocumentSaving(document, ref saveOptions, ref newMoniker))
					return false;
				// Documents without file persistence, and virtual ones not forced through Save As,
				// save themselves, but only when modified or forced.
				if (persistFileFormat == null || (document.Virtual && saveOptions != SaveOptions.ForceSaveAs))
				{
					if (document.Modified || saveOptions == SaveOptions.ForceSave)
					{
						try
						{
							document.Save();
						}
						catch (OperationCanceledException)
						{
							return false;
						}
					}
				}
				else
				{
					// A new document is asked for a name under ModifiedOnly even when a proposed
					// path was filled in above. ForceSaveAs always asks.
					bool promptForFileName = (document.IsNew && (String.IsNullOrEmpty(newMoniker) || saveOptions == SaveOptions.ModifiedOnly) || saveOptions == SaveOptions.ForceSaveAs);
					if (!promptForFileName && !document.IsNew && File.Exists(persistFileFormat.FileName))
					{
						FileAttributes attributes = File.GetAttributes(persistFileFormat.FileName);
						document.ReadOnly = (attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
						if (document.ReadOnly)
						{
							string errorText = string.Format(CultureInfo.CurrentCulture, StringsRes.SaveReadOnlyFileText, document.Name, ServiceManager.Shell.ApplicationName);
							// The three buttons map to results 0 (Save As, which turns on the name
							// prompt), 1 (clear the read-only attribute and overwrite) and
							// anything else (give up).
							int result = ServiceManager.Messages.ShowMessage(null, errorText, StringsRes.SaveReadOnlyFileCaption, CommonHelpKeywords.SaveReadOnly,
								new string[] {GlossaryRes.SaveAsButton, GlossaryRes.OverwriteButton, GlossaryRes.CancelButton}, 0, 2, MessageIcon.Warning);
							if (result == 0)
								promptForFileName = true;
							else if (result == 1)
							{
								FileUtils.ClearReadOnlyAttribute(persistFileFormat.FileName);
								document.ReadOnly = false;
							}
							else
								return false;
						}
					}

					// show save dialog
					int currentFormatIndex = 0;
					Encoding currentEncoding = null;
					ISupportEncoding supportEncoding = persistFileFormat as ISupportEncoding;
					if (supportEncoding != null)
						currentEncoding = supportEncoding.Encoding;
					if (promptForFileName && !PromptFileName(document, persistFileFormat, ref newMoniker, ref currentFormatIndex, ref currentEncoding, supportEncoding != null))
						return false;
					else
					{
						// prevent file changed dialog
						GetFileChangeMonitor().SetIgnoreReloadSuspended(persistFileFormat.FileName, true);
						// The file change monitor ignores reloads only while the write runs, so
						// the shell's own save doesn't raise a file-changed prompt.
						try
						{
							if (supportEncoding != null)
								supportEncoding.Encoding = currentEncoding;
							// Without a new name, the document is written back to its existing
							// moniker.
							string fileName = string.IsNullOrEmpty(newMoniker) ? oldMoniker : newMoniker;
							persistFileFormat.Save(fileName, currentFormatIndex, false);
						}
						catch (OperationCanceledException)
						{
							return false;
						}
						finally
						{
							GetFileChangeMonitor().SetIgnoreReloadSuspended(persistFileFormat.FileName, false);
						}
					}

					// Later new files in the same SaveEditors pass will propose this document's
					// folder.
					defaultDirectory = Path.GetDirectoryName(document.Moniker);
				}
				try
				{
					OnDocumentSaved(document, oldMoniker);
				}
				catch (OperationCanceledException)
				{
					return false;
				}
			}
			finally
			{
				savingDocuments.Remove(document);
			}
			return true;
		}

		/// <summary>
		/// Shows the save dialog. The document's own formats come first and the any-file filter
		/// last. On OK it returns the chosen path, the zero-based format index and the encoding
		/// through the ref parameters. Cancelling, or a persister that can't list formats, returns
		/// false.
		/// </summary>
		private bool PromptFileName(IDocument document, IPersistFileFormat persistFileFormat, ref string fileName, ref int formatIndex, ref Encoding encoding, bool allowChangeEncoding)
		{
			List<string> filters = new List<string>();
			filters.Add(GlossaryRes.AnyFileFilter);
			try
			{
				filters.InsertRange(0, persistFileFormat.GetFormatList());
			}
			catch (NotImplementedException)
			{
				return false;
			}
			catch (OperationCanceledException)
			{
				return false;
			}
			if (String.IsNullOrEmpty(fileName))
				fileName = persistFileFormat.FileName;

			// Maps each zero-based filter index to its lower-cased extensions, for use by
			// saveDialog_FileOk while the dialog is open. For example, a pattern part of
			// "*.txt;*.log" becomes [".txt", ".log"].
			filterToExtensions = new Dictionary<int, string[]>();
			for (int i = 0; i < filters.Count; i++)
			{
				string filter = filters[i];
				int lastIndexOf = filter.LastIndexOf('|');
				filter = filter.Substring(lastIndexOf + 1, filter.Length - lastIndexOf - 1).ToLower();
				string[] forwardSlash = filter.Split(';');
				string[] delimiter = new string[forwardSlash.Length];
				for (int j = 0; j < forwardSlash.Length; j++)
				{
					delimiter[j] = forwardSlash[j].TrimStart('*');
				}

				filterToExtensions.Add(i, delimiter);
			}

			string filterText = string.Join("|", filters.ToArray());

			FileDialogWithEncoding saveDialog = new FileDialogWithEncoding();
			saveDialog.AllowChangeEncoding = allowChangeEncoding;
			// Overwrite confirmation is handled in saveDialog_FileOk instead, after the extension
			// may have been changed.
			saveDialog.OverwritePrompt = false;
			saveDialog.FileOk += new CancelEventHandler(saveDialog_FileOk);
			saveDialog.Filter = filterText;
			saveDialog.InitialDirectory = Path.GetDirectoryName(fileName);
			saveDialog.AddExtension = false;
			// The dialog's filter index is one-based, while format indexes are zero-based.
			saveDialog.FilterIndex = formatIndex + 1;
			saveDialog.FileName = fileName;
			saveDialog.DefaultExt = "";
			saveDialog.RestoreDirectory = true;
			saveDialog.Encoding = encoding;
			// Lets saveDialog_FileOk tell the document being saved apart from others with the same
			// name.
			savingDocument = document;
			IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
			DialogResult result = saveDialog.ShowDialog(windowService != null ? windowService.DialogOwner : ServiceManager.MainWindow);
			savingDocument = null;
			filterToExtensions.Clear();
			filterToExtensions = null;
			if (result != DialogResult.OK)
				return false;
			fileName = saveDialog.FileName;
			formatIndex = saveDialog.FilterIndex - 1;
			encoding = saveDialog.Encoding;
			return true;
		}

		/// <summary>
		/// Event handler allows only select non-read-only and also not opened from other place file.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void saveDialog_FileOk(object sender, CancelEventArgs e)
		{
			// Fixes the extension to match the selected filter, then rejects read-only targets and
			// files open in other documents. It asks before overwriting. Setting e.Cancel keeps
			// the dialog open.
			FileDialogWithEncoding saveDg = (FileDialogWithEncoding)sender;
			string fileName = saveDg.FileName;
			string[] extension = null;
			filterToExtensions.TryGetValue(saveDg.FilterIndex - 1, out extension);

			if (extension != null && extension.Length != 0)
			{
				string oldExtension = string.Empty;
				string newExtension = string.Empty;
				newExtension = extension[0];
				// Wildcard filters are left alone; "*.*" trims to ".*", which still contains a
				// star. A name without an extension gets the filter's first extension.
				if (!newExtension.Contains("*"))
				{
					oldExtension = Path.GetExtension(fileName).ToLowerInvariant();
					if (string.IsNullOrEmpty(oldExtension))
						fileName += newExtension;
					else if (newExtension != oldExtension)
					{
						// Checks whether the typed extension appears in any filter's list,
						// including the selected one. For example, "notes.bak" with a ".txt"
						// filter becomes "notes.bak.txt" when ".bak" is in no list. If ".log" is
						// listed, "a.log" becomes "a.txt" unless the SaveDialogFilterLikeVS
						// feature is available, in which case it is kept.
						bool belongsToOtherFilter = false;
						foreach (string[] rExtensions in filterToExtensions.Values)
						{
							if (Array.IndexOf(rExtensions, oldExtension) >= 0)
							{
								belongsToOtherFilter = true;
								break;
							}
						}

						if (!belongsToOtherFilter)
							fileName += newExtension;
						else if (!ServiceManager.GetService<IFeaturesService>().IsAvailable("SaveDialogFilterLikeVS"))
							fileName = fileName.Substring(0, fileName.Length - oldExtension.Length) + newExtension;
					}
				}
			}
			saveDg.FileName = fileName;

			bool isFileExisted = File.Exists(fileName);
			if (isFileExisted && (File.GetAttributes(fileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				ServiceManager.Messages.ShowWarning(null, ShellSR.CannotSaveReadOnlyFile, fileName);
				e.Cancel = true;
				return;
			}
			foreach (IDocument document in DocumentList)
			{
				// Case-insensitive moniker comparison; the document being saved may keep its own
				// name.
				if (document != savingDocument && String.Compare(document.Moniker, fileName, true) == 0)
				{
					ServiceManager.Messages.ShowWarning(null, ShellSR.FileInUse);
					e.Cancel = true;
					return;
				}
			}
			e.Cancel = (isFileExisted && !ServiceManager.Messages.AskQuestion(null, ShellSR.AskFileOverwrite, fileName));
		}

		/// <summary>
		/// Asks for permission to close, then closes the window, notifies the document, takes it
		/// out of the list and disposes it. A true result from the closing notification or an
		/// OperationCanceledException means the document stays open.
		/// </summary>
		private bool CloseEditor(IDocument document)
		{
			if (OnDocumentClosing(document))
				return false;
			try
			{
				IWindow window = document.Window;
				if (window != null)
					window.Close();
				IDocumentInteraction interaction = document as IDocumentInteraction;
				if (interaction != null)
					interaction.OnClosing();
				DocumentList.Remove(document);
				((IDisposable)document).Dispose();
				// Inside a SaveItems batch, this only flags a release for the final EndUpdate.
				ReleaseMemory();
			}
			catch (OperationCanceledException)
			{
				return false;
			}
			return true;
		}
		#endregion

		#region Iterators

		/// <summary>
		/// The active document's providers come first, then the documents after it in list order,
		/// wrapping around to those before it. With no active document, the index is negative, as
		/// CloseDocument relies on for absent entries, so the second loop covers every document.
		/// </summary>
		private IEnumerable<ITextSearchProvider> GetNextTextSearchProvider()
		{
			IDocumentWindow activeWindow = ServiceManager.Windows.ActiveDocumentWindow as IDocumentWindow;
			IDocument activeDocument = activeWindow != null ? activeWindow.Document : null;
			if (activeDocument != null)
				foreach (ITextSearchProvider searchable in GetNextTextSearchProvider(activeDocument))
					yield return searchable;
			int activeDocumentIndex = DocumentList.IndexOf(activeDocument);
			for (int i = activeDocumentIndex + 1; i < Count; i++)
				foreach (ITextSearchProvider searchable in GetNextTextSearchProvider(DocumentList[i]))
					yield return searchable;
			for (int i = 0; i < activeDocumentIndex; i++)
				foreach (ITextSearchProvider searchable in GetNextTextSearchProvider(DocumentList[i]))
					yield return searchable;
		}

		/// <summary>
		/// A document without a window is searched through its initial view. Otherwise the window's
		/// active view is used. Documents with a split layout then add their other visible views.
		/// The top-level provider of each view is skipped, and only the targets reached through it
		/// are yielded.
		/// </summary>
		private IEnumerable<ITextSearchProvider> GetNextTextSearchProvider(IDocument document)
		{
			ITextSearchProvider textSearchProvider = null;
			if (document.Window == null)
			{
				IDocumentViewProvider documentViewProvider = document as IDocumentViewProvider;
				if (documentViewProvider != null)
				{
					IDocumentView view = documentViewProvider.Views.Find(documentViewProvider.InitialView);
					if (view == null)
						yield break;
					textSearchProvider = view.Control as ITextSearchProvider;
					if (textSearchProvider == null)
						yield break;
				}
			}
			if (textSearchProvider == null && document.Window != null && document.Window.ActiveView != null)
				textSearchProvider = document.Window.ActiveView.Control as ITextSearchProvider;
			if (textSearchProvider != null)
			{
				foreach (ITextSearchProvider searchable in GetNextSearchable(textSearchProvider))
				{
					// do not repeat
					if (searchable == textSearchProvider)
						continue;
					yield return searchable;
				}
			}
			ISupportSplittedLayout supportSplittedLayout = document as ISupportSplittedLayout;
			if (supportSplittedLayout == null) yield break;
			for (int i = 0; i < supportSplittedLayout.VisibleViews.Count; i++)
			{
				// repetition occurs, if active view is splitted
				if (supportSplittedLayout.VisibleViews[i] == document.Window.ActiveView) continue;
				textSearchProvider = supportSplittedLayout.VisibleViews[i].Control as ITextSearchProvider;
				if (textSearchProvider == null) continue;
				foreach (ITextSearchProvider searchable in GetNextSearchable(textSearchProvider))
				{
					// do not repeat
					if (searchable == textSearchProvider)
						continue;
					yield return searchable;
				}
			}
		}

		/// <summary>
		/// Depth-first walk of nested search providers. Yields the provider if it is ISearchable,
		/// then follows its SearchTarget/NextTarget chain recursively. It stops at null, or when
		/// the chain comes back to the provider itself.
		/// </summary>
		private IEnumerable<ITextSearchProvider> GetNextSearchable(ITextSearchProvider textSearchProvider)
		{
			if (!(textSearchProvider is ISearchable))
				yield break;
			yield return textSearchProvider;
			ITextSearchProvider searchTarget = textSearchProvider.SearchTarget;
			while (searchTarget != null && searchTarget != textSearchProvider)
			{
				foreach (ITextSearchProvider item in GetNextSearchable(searchTarget))
					yield return item;
				searchTarget = textSearchProvider.NextTarget;
			}
		}

		#endregion
	}
}
