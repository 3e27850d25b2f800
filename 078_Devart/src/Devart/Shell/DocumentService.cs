/*
 * Manages the shell's open documents. It saves and closes them together with the projects that own
 * them, shows one prompt listing unsaved items, picks file names through a save dialog, moves text
 * search across documents and keeps a recent-file list. Each save or close entry point wraps its
 * documents in ItemSaveInfo records and hands them to SaveItems, which runs these steps in order:
 * prompt, pre-save projects, save editors, save projects, close editors, close projects. SaveItems
 * can re-enter itself, and the shared savingItems list lets nested calls reuse one record per
 * item. BeginUpdate and EndUpdate hold back active-document changes until the batch ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Ole.UndoManager;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.Shell.Utils;
using Recdisp = Microsoft.VisualStudio.Shell.Interop.__RECDIRTYFLAGS;
using VSConstants = Microsoft.VisualStudio.VSConstants;
using System.Text;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.Shell
{
	/// <summary>
	/// Document collection service built on AbstractDocumentService that also serves as text search
	/// provider, command target and recent-file provider.
	/// </summary>
	internal class DocumentService : AbstractDocumentService, ITextSearchProvider, ICacheable, ICommandTarget, IRecentFileProvider
	{
        /// <summary>
        /// Maps each view-switch command to the document view it selects; read by
        /// DocumentView_Invoke and DocumentView_Update.
        /// </summary>
        Hashtable viewCommandToDocumentView = new Hashtable();
        List<ICommandBarControl> docViewControls = new List<ICommandBarControl>();
        /// <summary>
        /// Most-recently-used file paths; Options_OptionsChanged sets its MaxCount to three times
        /// the display count, so entries beyond the visible menu are kept.
        /// </summary>
        MruList recentFiles;
        /// <summary>
        /// How many recent-file commands are shown, taken from the Shell option MruItemsCount.
        /// </summary>
        int recentFilesDisplayCount;
        /// <summary>
        /// Maps each recent-file menu command to its zero-based index in recentFiles.ItemList.
        /// </summary>
        Hashtable commandToRecentFile;
        /// <summary>
        /// Receives handler registrations and dispatches the ICommandTarget calls.
        /// </summary>
        CommandTargetHelper commandTargetHelper;
        ICommandBar viewMenu;
        /// <summary>
        /// Document whose save dialog is open; saveDialog_FileOk skips it when checking whether the
        /// chosen name already belongs to another open document.
        /// </summary>
        IDocument savingDocument;
        /// <summary>
        /// Lives only while one save dialog is open: maps a zero-based filter index to that
        /// filter's lowercase extensions with leading asterisks removed.
        /// </summary>
        Dictionary<int, string[]> filterToExtensions;
        /// <summary>
        /// Documents currently inside SaveEditor; a re-entrant request to save the same document
        /// returns success at once instead of saving it twice.
        /// </summary>
        List<IDocument> savingDocuments = new List<IDocument>();
        /// <summary>
        /// Records of all SaveItems calls in progress, so a nested call reuses the outer call's
        /// record together with its flags for prompting, pre-saving, saving and closing.
        /// </summary>
        List<ItemSaveInfo> savingItems = new List<ItemSaveInfo>();
        /// <summary>
        /// Nesting depth of SaveItems; only the outermost call (depth 1) resets counters, suspends
        /// UI updates and restores the active tool window.
        /// </summary>
        int saveItemsCallDepth;
        /// <summary>
        /// Editors closed during the whole outermost SaveItems call, nested calls included; used to
        /// tell whether the document count changed only through these closes.
        /// </summary>
        int numClosedEditors;
        /// <summary>
        /// True while CloseEditor runs; SearchTarget then does not fall back to the active
        /// document.
        /// </summary>
        bool closing;

		public DocumentService()
		{
		}

		/// <summary>
		/// Folder offered for new files. It is the Documents value under the shell's registry
		/// Folders key when that names an existing directory, and otherwise the user's Personal
		/// folder. Setting it writes the value back and creates the key if needed; registry
		/// failures are only traced.
		/// </summary>
		internal string DefaultFileDirectory
		{
			get
			{
				string defaultDirectory = null;

				Microsoft.Win32.RegistryKey key = null;

				try
				{
					// Opened read-only; a failure leaves key null and the getter falls through to
					// the Personal folder.
					key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                        ServiceManager.Shell.RegistryRoot + @"Folders\", false);
				}
				catch (Exception e)
				{
					Tracer.WriteException(e);
				}

				if (key != null)
				{
					try
					{
						defaultDirectory = key.GetValue(@"Documents", null) as string;
					}
					finally
					{
						// Closed in finally so the registry handle is released even when reading
						// the value throws.
						key.Close();
					}
				}

				try
				{
					// An empty value, or one naming a directory that no longer exists, counts as
					// unset.
					if ((defaultDirectory == null) || (defaultDirectory.Length == 0)
						|| (!Directory.Exists(defaultDirectory)))
					{
						defaultDirectory = null;
					}
				}
				catch (IOException e)
				{
					Tracer.WriteException(e);
					defaultDirectory = null;
				}

				if (string.IsNullOrEmpty(defaultDirectory))
					defaultDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

				return defaultDirectory;
			}
			set
			{
				Microsoft.Win32.RegistryKey key = null;

				try
				{
					key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(
						ServiceManager.Shell.RegistryRoot + @"Folders\");
				}
				catch (Exception e)
				{
					Tracer.WriteException(e);
				}

				if (key != null)
				{
					try
					{
						// Stored under the same Documents value that the getter reads.
						key.SetValue(@"Documents", value);
					}
					finally
					{
						key.Close();
					}
				}
			}
		}

		/// <summary>
		/// Nesting depth of BeginUpdate/EndUpdate, exposed to the base class through the
		/// UpdateCount override.
		/// </summary>
		int updateCount = 0;
		protected override int UpdateCount
		{
			get
			{
				return updateCount;
			}
			set
			{
				updateCount = value;
			}
		}

		/// <summary>
		/// Finds, by reference, the record that a SaveItems call in progress already holds for
		/// item; returns null when there is none.
		/// </summary>
		ItemSaveInfo GetSavingItemInfo(object item)
		{
			foreach (ItemSaveInfo saveItem in savingItems)
				if (saveItem.Item == item)
					return saveItem;
			return null;
		}

		/// <summary>
		/// Saves the ItemSaveInfo records in items and, when closeAfterSave is set, closes them;
		/// closeProjects lets project records be closed as well. Returns true for a null or empty
		/// list or when every step finishes, and false as soon as one is cancelled or fails. The
		/// list is changed in place: records are swapped for ones an outer call holds, and project
		/// records are inserted or removed.
		/// </summary>
		internal bool SaveItems(IList items, SaveOptions defaultSaveOptions, bool closeAfterSave, bool closeProjects)
		{
			if (items == null || items.Count == 0)
				return true;

			// Raised before the try block whose outer finally lowers it again.
			saveItemsCallDepth++;

			// Only the outermost call starts a fresh count of closed editors.
			if (saveItemsCallDepth == 1)
				numClosedEditors = 0;

			List<ItemSaveInfo> itemsAdded = new List<ItemSaveInfo>();
			// Replaces each record with one an enclosing SaveItems call already created for the
			// same item, so flags set there (SavePrompted, SaveCalled, CloseCalled) are honoured
			// here. Only records new to this call are registered, and only those are unregistered
			// at the end.
			for (int i = 0; i < items.Count; i++)
			{
				ItemSaveInfo itemSaveInfo = (ItemSaveInfo)items[i];
				ItemSaveInfo savingItemInfo = GetSavingItemInfo(itemSaveInfo.Item);
				if (savingItemInfo == null)
					itemsAdded.Add(itemSaveInfo);
				else
					items[i] = savingItemInfo;
			}
			savingItems.AddRange(itemsAdded);

			try
			{
				// Sorts the items. Documents inside a project go under that project's entry in
				// projects, a DictionaryEntry of (project save record, list of document records);
				// all other items go to miscSaveInfoList.
				ArrayList miscSaveInfoList = new ArrayList();
				Hashtable projects = new Hashtable();
				for (int i = 0; i < items.Count; i++)
				{
					ItemSaveInfo itemSaveInfo = (ItemSaveInfo)items[i];
					IProject project = itemSaveInfo.Item as IProject;
					IDocument document = itemSaveInfo.Item as IDocument;
					// OnClosing runs once per record, even across nested calls, and may change the
					// record's SaveOptions; an OperationAbortedException from it cancels the whole
					// operation.
					if (closeAfterSave)
						try
						{
							if (!itemSaveInfo.OnClosingCalled)
							{
								itemSaveInfo.OnClosingCalled = true;
								if (closeProjects && project != null)
									project.OnClosing(ref itemSaveInfo.SaveOptions);
								if (document != null)
									document.OnClosing(ref itemSaveInfo.SaveOptions);
							}
						}
						catch (OperationAbortedException)
						{
							return false;
						}
					// A document whose item sits in a project hierarchy is filed under that
					// project.
					if (document != null && document.Item != null && document.Item.ParentHierarchy is IProject)
						project = document.Hierarchy as IProject;
					if (project != null)
					{
						DictionaryEntry projectInfo;
						if (projects[project] == null)
						{
							ItemSaveInfo projectSaveInfo = null;
							// The first time a project is reached through one of its documents, a
							// NoSave project record goes to the front of items and i is raised so
							// the loop stays on the current document. Example: items [docA]
							// becomes [projP, docA] and i moves from 0 to 1.
							if (document == null)
								projectSaveInfo = itemSaveInfo;
							else
							{
								projectSaveInfo = new ItemSaveInfo(project, SaveOptions.NoSave, null);
								items.Insert(0, projectSaveInfo);
								i++;
							}
							projectInfo = new DictionaryEntry(projectSaveInfo, new ArrayList());
							projects[project] = projectInfo;
						}
						else
							projectInfo = (DictionaryEntry)projects[project];
						if (document != null)
							((ArrayList)projectInfo.Value).Add(itemSaveInfo);
						else
						{
							// When the project's own record comes after a placeholder made for it,
							// the placeholder is removed from items, i steps back to stay on the
							// same element, and the project's record replaces it in the map.
							if (projectInfo.Key != itemSaveInfo)
							{
								items.Remove(projectInfo.Key);
								i--;
								projectInfo.Key = itemSaveInfo;
								projects[project] = projectInfo;
							}
						}
					}
					else
						miscSaveInfoList.Add(itemSaveInfo);
				}

				// Builds one prompt listing the projects and documents that would be saved; the
				// dialog is shown only when at least one item qualifies.
				if (closeAfterSave)
				{
					using (SavePromptForm savePromptForm = new SavePromptForm())
					{
						savePromptForm.AllowSelectItems = false;
						// SilentCancel hides the Cancel button.
						savePromptForm.ShowCancelButton = (defaultSaveOptions & SaveOptions.SilentCancel) == 0;
						ArrayList savedItems = new ArrayList();
						bool groupItems = false;
						foreach (IProject project in projects.Keys)
						{
							DictionaryEntry projectInfo = (DictionaryEntry)projects[project];
							ItemSaveInfo projectSaveInfo = (ItemSaveInfo)projectInfo.Key;
							// Only the modeless part of the options counts: RequireSave saves a
							// new or modified project, and SaveAs always saves it.
							SaveOptions projectSaveOptions = projectSaveInfo.SaveOptions & SaveOptions.ModelessSaveMask;
							bool saveProject =
								((project.IsNew || project.Modified) && projectSaveOptions == SaveOptions.RequireSave) ||
								projectSaveOptions == SaveOptions.SaveAs;
							bool projectAdded = false;
							ArrayList documents = (ArrayList)projectInfo.Value;
							documents.Sort(new ItemSaveInfoComparer());
							foreach (ItemSaveInfo documentSaveInfo in documents)
								if (!documentSaveInfo.SavePrompted)
								{
									documentSaveInfo.SavePrompted = true;
									SaveOptions documentSaveOptions = documentSaveInfo.SaveOptions & SaveOptions.ModelessSaveMask;
									if (
										(defaultSaveOptions & SaveOptions.PromptSave) != 0 ||
										(((IDocument)documentSaveInfo.Item).Modified &&
											documentSaveOptions == SaveOptions.RequireSave) ||
										documentSaveOptions == SaveOptions.SaveAs)
									{
										// The project record is added once, just before its first
										// listed document, and marks the prompt as grouped so
										// miscellaneous files later get their own heading.
										if (!projectAdded)
										{
											savePromptForm.AddItem(
												projectSaveInfo,
												false,
												projectSaveOptions != SaveOptions.NoSave && !projectSaveInfo.SavePrompted);
											projectSaveInfo.SavePrompted = true;
											savedItems.Add(projectSaveInfo);
											projectAdded = true;
											groupItems = true;
										}
										savePromptForm.AddItem(documentSaveInfo, true, true);
										savedItems.Add(documentSaveInfo);
									}
								}
							// A project that needs saving but has no listed documents is still
							// offered on its own.
							if (saveProject && !projectAdded)
							{
								savePromptForm.AddItem(projectSaveInfo, false, true);
								savedItems.Add(projectSaveInfo);
								groupItems = true;
							}
						}
						bool miscGroupAdded = false;
						miscSaveInfoList.Sort(new ItemSaveInfoComparer());
						foreach (ItemSaveInfo miscSaveInfo in miscSaveInfoList)
							if (!miscSaveInfo.SavePrompted)
							{
								miscSaveInfo.SavePrompted = true;
								SaveOptions miscSaveOptions = miscSaveInfo.SaveOptions & SaveOptions.ModelessSaveMask;
								// Unlike project documents, a new but unmodified loose file also
								// qualifies under RequireSave.
								if (
									(defaultSaveOptions & SaveOptions.PromptSave) != 0 ||
									(((((IDocument)miscSaveInfo.Item).IsNew || ((IDocument)miscSaveInfo.Item).Modified) &&
										miscSaveOptions == SaveOptions.RequireSave) ||
									miscSaveOptions == SaveOptions.SaveAs))
								{
									if (!miscGroupAdded)
									{
										// The Miscellaneous Files heading is added only when
										// projects were listed, so a prompt with loose files alone
										// stays flat.
										if (groupItems)
										{
											savePromptForm.AddItem(ShellSR.MiscellaneousFiles, false, true);
											miscGroupAdded = true;
										}
									}
									savePromptForm.AddItem(miscSaveInfo, groupItems, true);
									savedItems.Add(miscSaveInfo);
								}
							}
						if (savedItems.Count > 0)
						{
							// Cancel aborts everything. Otherwise every listed record is first set
							// to NoSave, and on Yes only the records left selected go back to
							// RequireSave; any other result saves nothing that was listed, while
							// closing still goes on.
							DialogResult saveDialogResult = savePromptForm.ShowDialog(ServiceManager.MainWindow);
							if (saveDialogResult == DialogResult.Cancel)
								return false;
							foreach (ItemSaveInfo itemSaveInfo in savedItems)
								itemSaveInfo.SaveOptions = SaveOptions.NoSave;
							if (saveDialogResult == DialogResult.Yes)
								foreach (SaveItem saveItem in savePromptForm.GetSelectedItems())
									if (saveItem.Item is ItemSaveInfo)
										((ItemSaveInfo)saveItem.Item).SaveOptions = SaveOptions.RequireSave;
						}
					}
				}

				// Remembered so focus can return to this tool window after the batch.
				IToolWindow activeTool = ServiceManager.Windows.ActiveWindow as IToolWindow;
				int savedItemCount = Count;
				// The outermost call holds back active-document changes and, in Document GUI mode,
				// suspends UI context changes until its finally block.
				if (saveItemsCallDepth == 1)
				{
					BeginUpdate();
					if (ServiceManager.UIShell.GUIMode == GUIMode.Document)
						ServiceManager.UIContexts.SetUIContextChangesSuspense(true);
				}
				try
				{
					// Project steps run only when a project service is loaded; its calls go
					// through IProjectWorkspace.
					object projectService = (object)ServiceManager.TryGetService<IProjectService>();
					if (projectService != null)
					{
						// For each project, it is pre-saved once, which may change its target file
						// name, and then its documents are saved with the project's folder as the
						// default for new files.
						foreach (IProject project in projects.Keys)
						{
							DictionaryEntry projectInfo = (DictionaryEntry)projects[project];
							ItemSaveInfo projectSaveInfo = (ItemSaveInfo)projectInfo.Key;
							if (!projectSaveInfo.PreSaveCalled)
							{
								projectSaveInfo.PreSaveCalled = true;
								if (!PreSaveProject(projectService, project, ref projectSaveInfo))
									return false;
							}
							if (!SaveEditors((ArrayList)projectInfo.Value, Path.GetDirectoryName(projectSaveInfo.NewFileName)))
								return false;
						}
					}
					// Loose documents get an empty default directory, so SaveEditors falls back to
					// DefaultFileDirectory.
					if (!SaveEditors(miscSaveInfoList, string.Empty)) return false;
					if (projectService != null)
					{
						foreach (IProject project in projects.Keys)
						{
							DictionaryEntry projectInfo = (DictionaryEntry)projects[project];
							ItemSaveInfo projectSaveInfo = (ItemSaveInfo)projectInfo.Key;
							// Projects are saved only after all documents, and each one at most
							// once across nested calls.
							if (!projectSaveInfo.SaveCalled)
							{
								projectSaveInfo.SaveCalled = true;
								projectSaveInfo.SaveSucceeded = true;
								projectSaveInfo.SaveSucceeded = SaveProject(projectService, project, ref projectSaveInfo);
								if (!projectSaveInfo.SaveSucceeded)
									return false;
							}
						}
						// The workspace is notified only by the outermost call.
						if (saveItemsCallDepth == 1)
							OnWorkspaceSaved(projectService);
					}
					// Closing starts only after every save succeeded: editors first, then projects
					// if closeProjects is set; CloseCalled keeps nested calls from closing an item
					// twice.
					if (closeAfterSave)
					{
						foreach (ItemSaveInfo itemSaveInfo in items)
						{
							IDocument document = itemSaveInfo.Item as IDocument;
							if (document != null && !itemSaveInfo.CloseCalled)
							{
								itemSaveInfo.CloseCalled = true;
								if (!CloseEditor(document)) return false;
								numClosedEditors++;
							}
						}
						if (projectService != null)
						{
							if (closeProjects)
							{
								foreach (ItemSaveInfo itemSaveInfo in items)
								{
									IProject project = itemSaveInfo.Item as IProject;
									if (project != null && !itemSaveInfo.CloseCalled)
									{
										itemSaveInfo.CloseCalled = true;
										if (!RemoveProject(projectService, project))
											return false;
									}
								}
							}
						}
					}
				}
				finally
				{
					// Only the outermost call undoes the batching; errors while restoring are
					// traced, so UI context suspension is still lifted.
					if (saveItemsCallDepth == 1)
					{
						try
						{
							// The tool window is reactivated only when the document count fell by
							// exactly the number of editors closed. Example: 5 documents before, 2
							// closed and 3 left gives 5 == 3 + 2.
							if (activeTool != null && savedItemCount == Count + numClosedEditors)
								activeTool.Activate();
							EndUpdate();
						}
						catch (Exception ex)
						{
							Tracer.WriteException(ex);
						}
						if (ServiceManager.UIShell.GUIMode == GUIMode.Document)
							ServiceManager.UIContexts.SetUIContextChangesSuspense(false);
					}
				}
			}
			finally
			{
				// Records this call added are unregistered, and those of an outer call stay for
				// it.
				saveItemsCallDepth--;
				if (saveItemsCallDepth == 0)
					numClosedEditors = 0;
				foreach (ItemSaveInfo itemInfo in itemsAdded)
					savingItems.Remove(itemInfo);
			}

			return true;
		}

        /// <summary>
        /// Casts the project service to IProjectWorkspace and treats a service without it as
        /// failure; the ref options and file name let the workspace change the record.
        /// </summary>
        bool PreSaveProject(object projectService, IProject project, ref ItemSaveInfo saveInfo)
		{
            IProjectWorkspace pw = projectService as IProjectWorkspace;
            if (pw == null) return false;
            return pw.PreSaveProject(project, ref saveInfo.SaveOptions, ref saveInfo.NewFileName);
        }

        bool SaveProject(object projectService, IProject project, ref ItemSaveInfo saveInfo)
		{
            IProjectWorkspace pw = projectService as IProjectWorkspace;
            if (pw == null) return false;
            return pw.SaveProject(project, ref saveInfo.SaveOptions, ref saveInfo.NewFileName);
        }

        /// <summary>
        /// Does nothing when the service is not an IProjectWorkspace.
        /// </summary>
        void OnWorkspaceSaved(object projectService)
		{
            IProjectWorkspace pw = projectService as IProjectWorkspace;
            if (pw == null) return;
            pw.OnWorkspaceSaved();
        }

        /// <summary>
        /// Returns false when the service is not an IProjectWorkspace.
        /// </summary>
        bool RemoveProject(object projectService, IProject project)
        {
            IProjectWorkspace pw = projectService as IProjectWorkspace;
            if (pw == null) return false;
            return pw.RemoveProject(project);
        }

		protected override void Initialize()
		{
			base.Initialize();
		}

		/// <summary>
		/// Finds the project that owns a document. When hierarchy is not a project or item is null,
		/// the loaded projects are searched by moniker and the first match wins; the parent
		/// hierarchy of any item found then replaces hierarchy.
		/// </summary>
		protected override void VerifyDocumentHierarchy(string moniker, ref IHierarchy hierarchy, ref INode item)
		{
			if (!(hierarchy is IProject) || item == null)
			{
				if (ServiceManager.IsServiceLoaded(typeof(IProjectService)))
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

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
		}

		internal override void OnDocumentSaved(IDocument document, string oldMoniker)
		{
			base.OnDocumentSaved(document, oldMoniker);
		}

		protected override void OnDocumentActivated(IDocument document)
		{
			base.OnDocumentActivated(document);
		}

		protected override void OnDocumentDeactivated(IDocument document)
		{
			base.OnDocumentDeactivated(document);
		}

		/// <summary>
		/// The first BeginUpdate stores the current active document; nested calls only increase the
		/// count.
		/// </summary>
		private void BeginUpdate()
		{
			if (updateCount == 0)
				delayedActiveDocument = activeDocument;
			updateCount++;
		}

		/// <summary>
		/// Extra EndUpdate calls are ignored; the call that brings the count back to zero applies
		/// delayedActiveDocument.
		/// </summary>
		private void EndUpdate()
		{
			if (updateCount > 0)
			{
				updateCount--;
				if (updateCount == 0)
					SetActiveDocument(delayedActiveDocument);
			}
		}

		/// <summary>
		/// A single record saved without closing, so no prompt is shown; a null document yields
		/// false.
		/// </summary>
		public override bool SaveDocument(IDocument document, SaveOptions saveOptions, string newFileName)
		{
			if (document == null)
				return false;
			ArrayList items = new ArrayList(1);
			items.Add(new ItemSaveInfo(document, saveOptions, newFileName));
            return SaveItems(items, saveOptions, false, false);
		}

		/// <summary>
		/// A null collection means every open document.
		/// </summary>
		public override bool SaveDocuments(ICollection documents, SaveOptions saveOptions)
		{
            ArrayList items = new ArrayList();
			if (documents != null)
				foreach (IDocument document in documents)
					items.Add(new ItemSaveInfo(document, saveOptions, null));
			else
				foreach (IDocument document in InnerList)
					items.Add(new ItemSaveInfo(document, saveOptions, null));
            return SaveItems(items, saveOptions, false, false);
		}

		/// <summary>
		/// Returns false for a document not in this collection; otherwise it is prompted for, saved
		/// and closed through SaveItems.
		/// </summary>
		public override bool CloseDocument(IDocument document, SaveOptions saveOptions)
		{
			if (document == null || InnerList.IndexOf(document) < 0)
				return false;
			ArrayList items = new ArrayList(1);
			items.Add(new ItemSaveInfo(document, saveOptions, null));
            return SaveItems(items, saveOptions, true, false);
		}

		public override bool CloseDocuments(ICollection documents, SaveOptions saveOptions)
		{
            ArrayList items = new ArrayList();
            if (documents != null)
                foreach (IDocument document in documents)
					items.Add(new ItemSaveInfo(document, saveOptions, null));
            else
                foreach (IDocument document in InnerList)
					items.Add(new ItemSaveInfo(document, saveOptions, null));
            return SaveItems(items, saveOptions, true, false);
		}

        /// <summary>
        /// Removes this service's command filter before the base unload.
        /// </summary>
        public override void Unload()
        {
            (ServiceManager.UIShell as IFilterCommands).RemoveCommandsFilter(this);
            base.Unload();
        }

        #region ITextSearchProvider Members

        /// <summary>
        /// Number of open documents that a search can visit.
        /// </summary>
        public int ItemCount
        {
            get { return Count; }
        }

        /// <summary>
        /// startSearchDoc is where a search cycle began and curSearchDoc the document it has
        /// reached; SearchTarget sets both and NextTarget advances the second.
        /// </summary>
        IDocument startSearchDoc = null;
        IDocument curSearchDoc = null;
        /// <summary>
        /// Walks the documents in a circle, starting after curSearchDoc, and returns the next
        /// document's search target, skipping documents that have none. Reaching startSearchDoc
        /// ends the cycle with null. At the end i wraps to -1 so the scan continues at 0. Example:
        /// documents A, B, C with start and current A, and B without a target, gives C's target;
        /// the next call reaches A and returns null.
        /// </summary>
        public ITextSearchProvider NextTarget
        {
            get
            {
                IDocument doc = curSearchDoc;
                if (Count < 2 || doc == null)
                    return null;

                bool currentFound = false;
                for (int i = 0, steps = 0; i < Count && steps < 2 * Count; i++, steps++)
                {
                    IDocument curDoc = (IDocument)this[i];
                    if (currentFound)
                    {
                        bool startDoc = (curDoc == startSearchDoc);
                        ITextSearchProvider target = (startDoc) ? null : GetSearchTarget(curDoc);
                        curSearchDoc = (target != null) ? curDoc : null;

                        if (target != null || startDoc)
                            return target;
                        if (i == Count - 1)
                            i = -1;
                    }
                    else
                    {
                        currentFound = (curDoc == doc);
                        if (i == Count - 1)
                            i = -1;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Starts a search cycle. It uses the active text editor when that is an ISearchable whose
        /// moniker matches an open document. Otherwise, unless an editor is closing, it uses the
        /// active document's active view. Returns null when no document or provider is found.
        /// </summary>
        public ITextSearchProvider SearchTarget
        {
            get
            {
                ITextSearchProvider curProvider = ServiceManager.TextEditors.ActiveEditor as ITextSearchProvider;
                // если это документ, запоминаем его как доступный для поиска по нему текста
                startSearchDoc = (curProvider is ISearchable) ? FindDocument((curProvider as ISearchable).DocumentMoniker) : null;
                if (!closing && startSearchDoc == null && activeDocument != null && activeDocument.Window != null)
                {
                    curProvider = GetSearchTarget(activeDocument);
                    startSearchDoc = activeDocument;
                }
                curSearchDoc = startSearchDoc;

                return (startSearchDoc != null && curProvider != null) ? curProvider.SearchTarget : null;
            }
        }

        public void SetSearchFilter(string filter)
        {
        }

        /// <summary>
        /// Asks the control of the document window's active view for its search target; null when
        /// that control is not a search provider.
        /// </summary>
        ITextSearchProvider GetSearchTarget(IDocument doc)
        {
            if (doc == null)
                return null;
            IView view = doc.Window.ActiveView;
            ITextSearchProvider tsp = view.Control as ITextSearchProvider;
            return (tsp == null) ? null : tsp.SearchTarget;
        }
        #endregion

        /// <summary>
        /// Activates the active document's window, then switches it to the view bound to this
        /// command.
        /// </summary>
        void DocumentView_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			IDocumentView docView = viewCommandToDocumentView[command] as IDocumentView;
			if (docView == null) return;

			IDocument doc = ActiveDocument;
			if (doc == null || doc.Window == null)
				return;

			doc.Window.Activate();
			doc.Window.ActiveView = docView;
		}

        /// <summary>
        /// Checks the command whose bound view is the active one.
        /// </summary>
        void DocumentView_Update(ICommand command, ref CommandStatus status, object instance)
		{
			IDocumentView docView = viewCommandToDocumentView[command] as IDocumentView;
			if (docView == null)
				return;

			IDocument doc = ActiveDocument;
			if (doc == null || doc.Window == null)
				return;

			command.Checked = (doc.Window.ActiveView == docView);
		}

		/// <summary>
		/// The recent-files menu is enabled only while the list has entries.
		/// </summary>
		void RecentFilesMenu_Update(ICommand command, ref CommandStatus status, object instance)
		{
			command.Enabled = recentFiles.ItemList.Count > 0;
		}

        /// <summary>
        /// Commands past the shown count or past the list length are hidden. A visible command
        /// shows the full path as tooltip and a label made of a 1-based mnemonic number plus the
        /// path passed through DuplicateMnemonicChar and GetShortPath. Example: index 0 gets a
        /// label starting with &amp;1.
        /// </summary>
        void RecentFile_Update(ICommand command, ref CommandStatus status, object instance)
		{
			int index = (int)commandToRecentFile[command];
			if (index >= Math.Min(recentFiles.ItemList.Count, recentFilesDisplayCount))
			{
				command.Enabled = true;
				command.Visible = false;
				return;
			}

			string fullPath = recentFiles.ItemList[index];

			command.Enabled = true;
			command.Visible = true;
			command.ToolTip = fullPath;
			command.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, "&{0} {1}",
			  index + 1, FileUtils.GetShortPath(FileUtils.DuplicateMnemonicChar(fullPath)));
		}

		void RecentFile_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			int index = (int)commandToRecentFile[command];
			string fullPath = recentFiles.ItemList[index];
			OpenRecentFile(fullPath, null);
		}

		/// <summary>
		/// Writes the list under the shell's MRU Lists registry key after each change, then raises
		/// ListChanged; if the key cannot be created, only the writing is skipped.
		/// </summary>
		void RecentFilesList_Changed(object sender, EventArgs e)
		{
			Microsoft.Win32.RegistryKey key = null;

			try
			{
				key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(
					ServiceManager.Shell.RegistryRoot + @"MRU Lists\");
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
			}

			if (key != null)
			{
				try
				{
					recentFiles.SaveToRegistry(key, "Recent Files");
				}
				finally
				{
					key.Close();
				}
			}
			OnListChanged();
		}

		/// <summary>
		/// Only the Shell group is handled. Example: a display count of 10 keeps up to 30 entries.
		/// </summary>
		void Options_OptionsChanged(string groupId)
		{
			if (groupId == "Shell")
			{
				recentFilesDisplayCount = (int)ServiceManager.Options.GetValue(
					groupId, "MruItemsCount");
				recentFiles.MaxCount = recentFilesDisplayCount * 3;
			}
		}

		/// <summary>
		/// Saves each document record once and stops at the first failure. defaultDirectory is the
		/// folder offered for new files. When it is empty or missing, DefaultFileDirectory is used,
		/// and the folder the saves end in is written back to it, even when a save fails.
		/// </summary>
		private bool SaveEditors(IList saveInfoList, string defaultDirectory)
		{
			bool defaultDirectoryChanged = false;
			if (string.IsNullOrEmpty(defaultDirectory) || !Directory.Exists(defaultDirectory))
			{
				defaultDirectory = DefaultFileDirectory;
				defaultDirectoryChanged = true;
			}

            try
            {
                foreach (ItemSaveInfo itemSaveInfo in saveInfoList)
                {
                    IDocument document = itemSaveInfo.Item as IDocument;
                    if (document != null)
                    {
                        if (!itemSaveInfo.SaveCalled)
                        {
                            itemSaveInfo.SaveCalled = true;
                            // SaveSucceeded is set before saving, so a re-entrant pass that
                            // reaches this record during the save sees success at the check below
                            // rather than failure.
                            itemSaveInfo.SaveSucceeded = true;
                            itemSaveInfo.SaveSucceeded = SaveEditor(document, itemSaveInfo.SaveOptions,
                                itemSaveInfo.NewFileName, ref defaultDirectory);
                        }
                        if (!itemSaveInfo.SaveSucceeded)
                            return false;
                    }
                }
            }
            finally
            {
                if (defaultDirectoryChanged)
                    DefaultFileDirectory = defaultDirectory;
            }

			return true;
		}


		/// <summary>
		/// Saves one document according to saveOptions. Returns true when nothing had to be saved
		/// or the save finished, and false when it was vetoed, cancelled or aborted. A file-based
		/// save moves defaultDirectory to the saved file's folder, so the next new document
		/// defaults there.
		/// </summary>
		private bool SaveEditor(IDocument document, SaveOptions saveOptions, string newMoniker, ref string defaultDirectory)
		{
			if (document == null)
				throw new ArgumentException("Document cannot be null.");

            // Re-entrant requests for the same document succeed at once; the finally block removes
            // the document again.
            if (savingDocuments.Contains(document))
                return true;
            savingDocuments.Add(document);
			try
			{
			string moniker = document.Moniker;

			IPersistFileFormat persistFileFormat = document as IPersistFileFormat;
			// A new file-backed document is proposed under defaultDirectory with its current file
			// name.
			if (persistFileFormat != null && document.IsNew)
				newMoniker = Path.Combine(defaultDirectory, Path.GetFileName(document.Moniker));

			// NoSave skips the document; RequireSave skips it when it is neither modified nor new.
			if (saveOptions == SaveOptions.NoSave)
				return true;
			if (saveOptions == SaveOptions.RequireSave && !document.Modified && !document.IsNew)
				return true;

			// A true result from OnDocumentSaving vetoes the save.
			if (OnDocumentSaving(document, ref saveOptions, ref newMoniker))
				return false;

			// Documents without file persistence, and virtual ones unless SaveAs is asked, save
			// themselves, and only when modified or forced.
			if (persistFileFormat == null || (document.Virtual && saveOptions != SaveOptions.SaveAs))
			{
				if (document.Modified || saveOptions == SaveOptions.ForceSave)
					try
					{
						document.Save();
					}
					catch (OperationAbortedException)
					{
						return false;
					}
			}
			else
			{
				// The name is asked for on SaveAs, and for a new document that has no proposed
				// name or is saved under RequireSave.
				bool promptFileName =
					((document.IsNew && (newMoniker == null || newMoniker.Length == 0 || saveOptions == SaveOptions.RequireSave)) || saveOptions == SaveOptions.SaveAs);
				// For an existing file the read-only attribute is read again. If it is set, the
				// user picks Save As (0), Overwrite (1), which clears the attribute, or Cancel.
				if (!promptFileName && !document.IsNew && File.Exists(persistFileFormat.FileName))
				{
					FileAttributes fileAttributes = File.GetAttributes(persistFileFormat.FileName);
					document.ReadOnly = ((fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);
					if (document.ReadOnly)
					{
						string message = string.Format(System.Globalization.CultureInfo.CurrentCulture,
							StringsRes.SaveReadOnlyFileText, document.Name, ServiceManager.Shell.ApplicationName);
						int saveResult = ServiceManager.Messages.ShowCustomMessage(
                            null, message, StringsRes.SaveReadOnlyFileCaption,
							CommonHelpKeywords.SaveReadOnly,
							new string[] { GlossaryRes.SaveAsButton, GlossaryRes.OverwriteButton, GlossaryRes.CancelButton },
							0, 2, MessageBoxIcon.Warning);
						if (saveResult == 0)
							promptFileName = true;
						else if (saveResult == 1)
						{
							FileUtils.ClearReadOnlyAttribute(persistFileFormat.FileName);
							document.ReadOnly = false;
						}
						else return false;
					}
				}

                // A formatIndex of -1 leaves the choice to the format list; the dialog offers an
                // encoding only when the persistence object supports encodings.
                int formatIndex = -1;
                System.Text.Encoding encoding = null;
                ISupportEncoding supportEncoding = persistFileFormat as ISupportEncoding;
                if (supportEncoding != null)
                    encoding = supportEncoding.Encoding;
				if (promptFileName && !PromptFileName(document, persistFileFormat, ref newMoniker, ref formatIndex, ref encoding, supportEncoding != null))
					return false;

                // File-change tracking is removed during the write and added back in finally for
                // FileName as it stands after the save, which may be the new name.
                ServiceManager.FileChange.RemoveFile(persistFileFormat.FileName);
                try
                {
					try
					{
                        if (supportEncoding != null)
                            supportEncoding.Encoding = encoding;
                        // An empty target keeps the moniker captured at the start.
                        string realSaveMoniker = (string.IsNullOrEmpty(newMoniker)) ? moniker : newMoniker;
                        persistFileFormat.Save(realSaveMoniker, formatIndex, false);
					}
					catch (OperationAbortedException)
					{
						return false;
					}
				}
				finally
				{
					ServiceManager.FileChange.AddFile(persistFileFormat.FileName);
				}
				defaultDirectory = Path.GetDirectoryName(document.Moniker);
			}

			// Gets the moniker from before the save as the old one.
			try
			{
				OnDocumentSaved(document, moniker);
			}
			catch (OperationAbortedException)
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
        /// Shows the save dialog. The filter list starts with the any-file filter, and the format
        /// provider appends its own and may set formatIndex. Returns true without a dialog when the
        /// list is empty, and false when the provider is not implemented or aborts or the user
        /// cancels. On OK, fileName, formatIndex (zero-based) and encoding take the dialog's
        /// values.
        /// </summary>
        private bool PromptFileName(IDocument document, IPersistFileFormat persistFileFormat,
			ref string fileName, ref int formatIndex, ref Encoding encoding, bool allowChangeEncoding)
		{
			List<string> formatList = new List<string>();
			formatList.Add(GlossaryRes.AnyFileFilter);

			try
			{
                persistFileFormat.GetFormatList(formatList, ref formatIndex);

				if (formatList.Count == 0)
					return true;
			}
			catch (NotImplementedException)
			{
				return false;
			}
			catch (OperationAbortedException)
			{
				return false;
			}

			// An out-of-range index selects the first filter; the dialog's FilterIndex is 1-based,
			// hence the +1 and -1 conversions below.
			if (formatIndex < 0 || formatIndex >= formatList.Count)
				formatIndex = 0;

			if (fileName == null || fileName.Length == 0)
				fileName = persistFileFormat.FileName;

            // The pattern part of each filter, after its last '|', is lowercased, split on ';' and
            // stripped of leading asterisks. Example: 'Text|*.txt;*.log' gives ['.txt', '.log'].
            filterToExtensions = new Dictionary<int, string[]>();
            for (int i = 0; i < formatList.Count; i++)
            {
                string arr = formatList[i];
                int indexOfDelim = arr.LastIndexOf('|');
                arr = arr.Substring(indexOfDelim + 1, arr.Length - indexOfDelim - 1).ToLower();
                string[] arrex = arr.Split(';');
                string[] exts = new string[arrex.Length];
                for (int j = 0; j < arrex.Length; j++)
                    exts[j] = arrex[j].TrimStart('*');
                filterToExtensions.Add(i, exts);
            }
			string filter = string.Join("|", formatList.ToArray());

            CustomFileDialog saveDialog = new CustomFileDialog();
            saveDialog.AllowChangeEncoding = allowChangeEncoding;
            // Overwrite prompts and extension handling are off here because saveDialog_FileOk
            // handles both itself.
            saveDialog.OverwritePrompt = false;
            saveDialog.FileOk += new System.ComponentModel.CancelEventHandler(saveDialog_FileOk);
            saveDialog.Filter = filter;
            saveDialog.InitialDirectory = Path.GetDirectoryName(fileName);
            saveDialog.AddExtension = false;
            saveDialog.FilterIndex = formatIndex + 1;
            saveDialog.FileName = fileName;
            saveDialog.DefaultExt = "";
            saveDialog.RestoreDirectory = true;
            saveDialog.Encoding = encoding;
            // Read by saveDialog_FileOk; both it and filterToExtensions are cleared once the
            // dialog closes.
            this.savingDocument = document; 
			DialogResult saveDialogResult;
            // When a window service exists, modal mode brackets the dialog and the service's
            // DialogOwner owns it; otherwise the main window does.
            IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
            if (windowService != null)
                windowService.EnterModalMode(IntPtr.Zero);
            try
            {
                saveDialogResult = saveDialog.ShowDialog(
                    (windowService != null) ? windowService.DialogOwner : ServiceManager.MainWindow);
            }
            finally
            {
                if (windowService != null)
                    windowService.LeaveModalMode();
            }
            savingDocument = null;
            filterToExtensions.Clear();
            filterToExtensions = null;
			if (saveDialogResult != DialogResult.OK)
				return false;

			fileName = saveDialog.FileName;
			formatIndex = saveDialog.FilterIndex - 1;
            encoding = saveDialog.Encoding;
			return true;
		}

        /// <summary>
        /// Checks the chosen name before the dialog closes; setting e.Cancel keeps the dialog open.
        /// </summary>
        private void saveDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CustomFileDialog saveDialog = (CustomFileDialog)(sender);
            string fileName = saveDialog.FileName;
            string[] exts = null;
            filterToExtensions.TryGetValue(saveDialog.FilterIndex - 1, out exts);

            // The first extension of the selected filter drives the fix-up unless it still holds a
            // wildcard. A name without an extension gets it appended. A different extension that
            // no filter knows gets the new one appended, and a known one is replaced unless the
            // VS-style filter feature is enabled. Example: filter .sql with 'a.txt', where .txt
            // belongs to another filter, gives 'a.sql'; 'a.bak' with no .bak filter gives
            // 'a.bak.sql'.
            if (exts != null && exts.Length > 0)
            {
                string oldFileExt = string.Empty;
                string newFileExt = string.Empty;
                newFileExt = exts[0];

                if (!newFileExt.Contains("*"))
                {
                    oldFileExt = System.IO.Path.GetExtension(fileName).ToLowerInvariant();
                    if (oldFileExt == string.Empty)
                        fileName += newFileExt;
						else if (newFileExt != oldFileExt)
						{
                            bool containsOldExt = false;
                            foreach (var arr in filterToExtensions.Values)
							{
                                if (Array.IndexOf(arr, oldFileExt) >= 0)
								{
                                    containsOldExt = true;
									break;
								}
							}
                            if (!containsOldExt)
								fileName += newFileExt;
                            else if (!ServiceManager.Shell.InitParameters.Features.EnableSaveDialogFilterVSBehaviour)
                                fileName = fileName.Substring(0, fileName.Length - oldFileExt.Length) + newFileExt;
                        }
                }
            }
            
		saveDialog.FileName = fileName;
            {
                // A read-only target is refused with a warning.
                bool fileExists = File.Exists(fileName);
                if (fileExists)
                {
                    FileAttributes fileAttributes = File.GetAttributes(fileName);
                    if ((fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        ServiceManager.Messages.ShowWarning(null, ShellSR.CannotSaveReadOnlyFile, fileName);

                        e.Cancel = true;
                        return;
                    }
                }

                // A name already used by another open document is refused, compared
                // case-insensitively; the document being saved may keep its own name.
                foreach (IDocument document in this)
                    if (document != savingDocument && string.Compare(document.Moniker, fileName, true) == 0)
                    {
                        ServiceManager.Messages.ShowWarning(null, ShellSR.FileInUse);
                        e.Cancel = true;
                        return;
                    }

                // Overwriting an existing file needs the user's confirmation.
                e.Cancel = fileExists && !ServiceManager.Messages.AskQuestionFormatted(null, ShellSR.AskFileOverwrite, fileName);
            }
        }

		/// <summary>
		/// Closes one editor unless OnDocumentClosing vetoes it. It notifies the document and its
		/// window, removes the document from the collection and disposes it. closing stays true
		/// meanwhile, and an OperationAbortedException returns false.
		/// </summary>
		private bool CloseEditor(IDocument document)
		{
			if (OnDocumentClosing(document))
				return false;
            closing = true;
            try
            {
			try
			{
				document.OnClose();
				if (document.Window != null)
					document.Window.OnDocumentClosed();
				Remove(document);
				((IDisposable)document).Dispose();
			}
			catch (OperationAbortedException)
			{
				return false;
            }
			}
            finally
            {
                closing = false;
            }

			return true;
        }

		public string ShortcutContext
		{
			get { return string.Empty; }
		}

        /// <summary>
        /// The ICommandTarget members forward to commandTargetHelper.
        /// </summary>
        public void RegisterCommandHandlers(string commandName, string commandGroup,
            CommandHandler invoke, CommandHandler update)
        {
            commandTargetHelper.RegisterCommandHandlers(commandName,commandGroup, invoke, update);
        }

        public CommandStatus UpdateCommand(ICommand command, object instance)
        {
            return commandTargetHelper.UpdateCommand(command, instance);
        }

        public CommandStatus InvokeCommand(ICommand command, object instance)
        {
            return commandTargetHelper.InvokeCommand(command, instance);
        }

        #region IRecentFileProvider Members

        /// <summary>
        /// Returns a copy of the paths, so callers do not change the list through it.
        /// </summary>
        public string[] RecentFiles
        {
            get
            {
                string[] list = new string[recentFiles.ItemList.Count];
                recentFiles.ItemList.CopyTo(list, 0);
                return list;
            }
        }

        /// <summary>
        /// A missing file is reported and removed from the recent list; an existing one opens in an
        /// editor with the requested initial view.
        /// </summary>
        public void OpenRecentFile(string filePath, string initialView)
        {
            if (!File.Exists(filePath))
            {
                ServiceManager.Messages.ShowError(null, ShellSR.InvalidRecentFile, filePath);
                recentFiles.RemoveItem(filePath);
            }
            else
                ServiceManager.UIShell.OpenEditor(filePath, initialView, Guid.Empty, null, null, null);
        }

        #endregion

        #region IRecentFileProvider Members

        EventHandler listChanged;
		/// <summary>
		/// Synchronized accessors lock on this instance while the handler list changes.
		/// </summary>
		public event EventHandler ListChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				listChanged += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				listChanged -= value;
			}
		}

		/// <summary>
		/// Raises ListChanged once the recent-file list has been written to the registry.
		/// </summary>
		void OnListChanged()
		{
			if (listChanged != null)
				listChanged(this, EventArgs.Empty);
		}

        #endregion

    }
}
