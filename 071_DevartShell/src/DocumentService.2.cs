/*
 * Saves and closes documents and projects, keeps a most-recently-used file list, adds per-document
 * view commands to the View menu and walks open documents for text search. The public save and
 * close methods wrap their arguments in ItemSaveInfo entries and hand them to SaveItems. SaveItems
 * groups the entries by project, may show one save prompt, saves project contents before loose
 * documents, saves projects, and then closes documents before projects. SaveItems can be
 * re-entered from the hooks it calls, so a call depth counter and the shared savingItems list let
 * nested calls reuse the outer call's entries and flags. The recent-file list is written to the
 * registry on each change, and its size follows the Shell options group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;

using Microsoft.Win32;

namespace Devart.Shell
{
	internal partial class DocumentService : AbstractDocumentService, ITextSearchProviderEx, ITextSearchProvider, ICacheable,
		ICommandTarget, IRecentFileProvider
	{
		/// <summary>
		/// Nesting depth of SaveItems; only the outermost call (depth 1) starts and ends the update
		/// batch, notifies the workspace and resets numClosedEditors.
		/// </summary>
		private int saveItemsCallDepth;
		/// <summary>
		/// Editors closed across the outermost SaveItems call and any nested calls; it is compared
		/// with the drop in Count to decide whether to reactivate the previous tool window.
		/// </summary>
		private int numClosedEditors;
		/// <summary>
		/// Entries currently being processed by any active SaveItems call, shared so that nested
		/// calls see the outer call's progress flags.
		/// </summary>
		private List<ItemSaveInfo> savingItems = new List<ItemSaveInfo>();

		public DocumentService()
		{
			recentFiles = new MruList();
			recentFiles.IgnoreCase = true;
		}
		/// <summary>
		/// Compares by reference and returns the first entry an active SaveItems call registered
		/// for this item, or null if none did.
		/// </summary>
		private ItemSaveInfo GetSavingItemInfo(object item)
		{
			foreach (ItemSaveInfo itemInfo in savingItems)
				if (itemInfo.Item == item)
					return itemInfo;
			return null;
		}
		/// <summary>
		/// Returns false as soon as a closing hook, the prompt, a save, a close or a project step
		/// is cancelled or fails, and true otherwise. Null or empty input returns true at once. The
		/// caller's list is rewritten in place: entries are swapped, project placeholders are
		/// inserted and removed, and the active document is moved to the end.
		/// </summary>
		internal bool SaveItems(IList<ItemSaveInfo> items, SaveOptions defaultSaveOptions, bool closeAfterSave,
			bool closeProjects, Action beforeCloseDocumentsCallback = null)
		{
			if (items == null || items.Count == 0)
				return true;
			// Nested calls come from hooks run by this method; the counter lets them share
			// numClosedEditors while only the outermost call resets it.
			saveItemsCallDepth++;
			if (saveItemsCallDepth == 1)
				numClosedEditors = 0;
			List<ItemSaveInfo> addedItems = new List<ItemSaveInfo>();
			// An item that an outer call is already handling is replaced by the outer entry, so
			// its SaveCalled, CloseCalled and similar flags carry over and it is not saved or
			// closed twice. Only new entries are registered, and the final finally removes only
			// those.
			for (int i = 0; i < items.Count; i++)
			{
				ItemSaveInfo itemInfo = items[i];
				ItemSaveInfo savingInfo = GetSavingItemInfo(itemInfo.Item);
				if (savingInfo == null)
					addedItems.Add(itemInfo);
				else
					items[i] = savingInfo;
			}
			savingItems.AddRange(addedItems);
			try
			{
				List<ItemSaveInfo> documents = new List<ItemSaveInfo>();
				Dictionary<IProject, KeyValuePair<ItemSaveInfo, List<ItemSaveInfo>>> projectToDocuments =
					new Dictionary<IProject, KeyValuePair<ItemSaveInfo, List<ItemSaveInfo>>>();
				for (int i = 0; i < items.Count; i++)
				{
					ItemSaveInfo saveInfo = items[i];
					IProject project = saveInfo.Item as IProject;
					IDocument document = saveInfo.Item as IDocument;
					// Closing hooks run at most once per entry. A hook can change the entry's
					// SaveOptions by reference, or throw OperationCanceledException to abort the
					// whole call; the outer finally still unwinds the depth counter.
					if (closeAfterSave)
					{
						try
						{
							if (!saveInfo.OnClosingCalled)
							{
								saveInfo.OnClosingCalled = true;
								if (closeProjects && project != null)
									project.OnClosing(ref saveInfo.SaveOptions);
								if (document != null)
									document.OnClosing(ref saveInfo.SaveOptions);
							}
						}
						catch (OperationCanceledException)
						{
							return false;
						}
					}
					// A document whose node belongs to a project is grouped under its hierarchy
					// rather than treated as a loose document.
					if (document != null && document.Item != null && document.Item.ParentHierarchy is IProject)
						project = document.Hierarchy as IProject;
					if (project != null)
					{
						KeyValuePair<ItemSaveInfo, List<ItemSaveInfo>> pair;
						if (!projectToDocuments.ContainsKey(project))
						{
							// If a project is first reached through one of its documents, a
							// DoNotSave placeholder entry stands in for it and is inserted at the
							// front. The i++ keeps the loop on the current document: [docA] at i=0
							// becomes [placeholder, docA] with i=1.
							ItemSaveInfo fakeInfo = null;
							if (document == null)
								fakeInfo = saveInfo;
							else
							{
								fakeInfo = new ItemSaveInfo(project, SaveOptions.DoNotSave, null);
								items.Insert(0, fakeInfo);
								i++;
							}
							pair = new KeyValuePair<ItemSaveInfo, List<ItemSaveInfo>>(fakeInfo,
								new List<ItemSaveInfo>());
							projectToDocuments[project] = pair;
						}
						else
							pair = projectToDocuments[project];
						if (document != null)
							pair.Value.Add(saveInfo);
						else if (pair.Key != saveInfo)
						{
							items.Remove(pair.Key);
							i--;
							pair = new KeyValuePair<ItemSaveInfo, List<ItemSaveInfo>>(saveInfo, pair.Value);
							projectToDocuments[project] = pair;
						}
					}
					else
						documents.Add(saveInfo);
				}
				if (closeAfterSave)
				{
					using (SavePromptForm savePrompt = new SavePromptForm())
					{
						savePrompt.AllowSelectItems = false;
						// A Cancel button is offered only when the caller did not pass PromptSave.
						savePrompt.ShowCancelButton = ((defaultSaveOptions & SaveOptions.PromptSave) == 0);

						ArrayList realItems = new ArrayList();
						bool hasProjects = false;
						foreach (IProject project in projectToDocuments.Keys)
						{
							KeyValuePair<ItemSaveInfo, List<ItemSaveInfo>> pair = projectToDocuments[project];
							ItemSaveInfo projectInfo = pair.Key;
							// A project is listed when it is new or modified and has no explicit
							// option, or when SaveAs was requested.
							SaveOptions projectSaveOption = projectInfo.SaveOptions & SaveOptions.SaveOptionMask;
							bool projectAdded = ((project.IsNew || project.Modified) &&
								projectSaveOption == SaveOptions.None) || projectSaveOption == SaveOptions.SaveAs;
							bool projectItemAdded = false;

							List<ItemSaveInfo> projectItems = pair.Value;
							projectItems.Sort(new ItemSaveInfoComparer());
							// A project document is listed when PromptAll is set, when it is
							// modified with no explicit option, or when SaveAs was requested.
							// SavePrompted keeps nested calls from listing it again. The project
							// row is added once, before its first listed document.
							foreach (ItemSaveInfo itemInfo in projectItems)
							{
								if (itemInfo.SavePrompted)
									continue;
								itemInfo.SavePrompted = true;
								SaveOptions itemSaveOption = itemInfo.SaveOptions & SaveOptions.SaveOptionMask;
								if ((defaultSaveOptions & SaveOptions.PromptAll) != 0 || 
									(((IDocument)itemInfo.Item).Modified && itemSaveOption == SaveOptions.None) ||
									itemSaveOption == SaveOptions.SaveAs)
								{
									if (!projectItemAdded)
									{
										savePrompt.AddItem(projectInfo, false, (projectSaveOption != SaveOptions.DoNotSave) &&
											!projectInfo.SavePrompted);
										projectInfo.SavePrompted = true;
										realItems.Add(projectInfo);
										projectItemAdded = true;
										hasProjects = true;
									}
									savePrompt.AddItem(itemInfo, true, true);
									realItems.Add(itemInfo);
								}
							}
							// A project that needs saving is still listed when none of its
							// documents were.
							if (projectAdded && !projectItemAdded)
							{
								savePrompt.AddItem(projectInfo, false, true);
								realItems.Add(projectInfo);
								hasProjects = true;
							}
						}
						bool miscellaneousItemsAdded = false;
						documents.Sort(new ItemSaveInfoComparer());
						// Loose documents also qualify when they are new, not only when modified.
						// The Miscellaneous Files header string is added only when project rows
						// exist, and it is not an ItemSaveInfo, so it never enters realItems.
						foreach (ItemSaveInfo saveInfo in documents)
						{
							if (saveInfo.SavePrompted)
								continue;
							saveInfo.SavePrompted = true;
							SaveOptions documentSaveOption = saveInfo.SaveOptions & SaveOptions.SaveOptionMask;
							if ((defaultSaveOptions & SaveOptions.PromptAll) != 0 || 
								(((((IDocument)saveInfo.Item).IsNew || ((IDocument)saveInfo.Item).Modified) &&
								documentSaveOption == SaveOptions.None) || documentSaveOption == SaveOptions.SaveAs))
							{
								if ((!miscellaneousItemsAdded) && hasProjects)
								{
									savePrompt.AddItem(ShellSR.MiscellaneousFiles, false, true);
									miscellaneousItemsAdded = true;
								}
								savePrompt.AddItem(saveInfo, hasProjects, true);
								realItems.Add(saveInfo);
							}
						}
						// No dialog is shown when nothing qualified; every entry then keeps the
						// options it already had.
						if (realItems.Count > 0)
						{
							DialogResult result = savePrompt.ShowDialog(ServiceManager.MainWindow);
							if (result == DialogResult.Cancel)
								return false;
							// Every listed entry is first set to DoNotSave, and after Yes only the
							// selected ones go back to None. So any other result, such as No,
							// skips all listed items, while unlisted entries keep their options.
							foreach (object item in realItems)
								((ItemSaveInfo)item).SaveOptions = SaveOptions.DoNotSave;
							if (result == DialogResult.Yes)
							{
								SaveItem[] selectedItems = savePrompt.GetSelectedItems();
								foreach (SaveItem selectedItem in selectedItems)
								{
									if (selectedItem.Item is ItemSaveInfo)
										((ItemSaveInfo)selectedItem.Item).SaveOptions = SaveOptions.None;
								}
							}
						}
					}
				}
				// The active tool window and the document count are captured before anything is
				// closed, for the reactivation check in the finally block.
				IToolWindow activeWindow = ServiceManager.Windows.ActiveWindow as IToolWindow;
				int closedItems = Count;
				// BeginUpdate defers active-document changes until the matching EndUpdate. Outside
				// Visual Studio, UI context changes are suspended for the same span.
				if (saveItemsCallDepth == 1)
				{
					BeginUpdate();
					if (ServiceManager.Shell.IdeType != IdeType.VisualStudio)
						ServiceManager.UIContexts.SetUIContextChangesSuspense(true);
				}
				try
				{
					// Order of work: for each project, PreSaveProject runs and then its documents
					// are saved. Loose documents are saved next, then each project is saved.
					// Per-entry flags stop nested calls from repeating any step.
					object projectService = ServiceManager.TryGetService<IProjectService>();
					if (projectService != null)
					{
						foreach (IProject project in projectToDocuments.Keys)
						{
							KeyValuePair<ItemSaveInfo, List<ItemSaveInfo>> pair = projectToDocuments[project];
							ItemSaveInfo projectInfo = pair.Key;
							if (projectInfo.PreSaveCalled)
								continue;
							projectInfo.PreSaveCalled = true;
							if (!PreSaveProject(projectService, project, ref projectInfo))
								return false;
							// Project documents default to the directory of the project's
							// NewFileName. A null name gives a null directory, so SaveEditors
							// falls back to the stored default directory.
							if (!SaveEditors(pair.Value, Path.GetDirectoryName(projectInfo.NewFileName)))
								return false;
						}
					}
					// Loose documents start from the stored default file directory.
					if (!SaveEditors(documents, string.Empty))
						return false;
					if (projectService != null)
					{
						foreach (IProject project in projectToDocuments.Keys)
						{
							KeyValuePair<ItemSaveInfo, List<ItemSaveInfo>> pair = projectToDocuments[project];
							ItemSaveInfo projectInfo = pair.Key;
							if (projectInfo.SaveCalled)
								continue;
							projectInfo.SaveCalled = true;
							// SaveSucceeded is preset to true so that a nested call that meets
							// this shared entry while the save is still running treats it as
							// succeeded.
							projectInfo.SaveSucceeded = true;
							projectInfo.SaveSucceeded = SaveProject(projectService, project, ref projectInfo);
							if (!projectInfo.SaveSucceeded)
								return false;
						}
						if (saveItemsCallDepth == 1)
							OnWorkspaceSaved(projectService);
					}
					if (closeAfterSave)
					{
						// The callback runs after all saves and before any document is closed.
						if (beforeCloseDocumentsCallback != null)
							beforeCloseDocumentsCallback();
						foreach (ItemSaveInfo saveInfo in items)
						{
							IDocument document = saveInfo.Item as IDocument;
							if (document != null && ServiceManager.Documents.ActiveDocument == document)
							{
								// save active document to the end of list
								// to prevent it from activation during closing another documents
								items.Remove(saveInfo);
								items.Add(saveInfo);
								break;
							}
						}
						foreach (ItemSaveInfo saveInfo in items)
						{
							IDocument document = saveInfo.Item as IDocument;
							// Documents are closed in list order, with the active one last. The
							// first failed close returns false and leaves the remaining items
							// open.
							if (document != null && !saveInfo.CloseCalled)
							{
								saveInfo.CloseCalled = true;
								if (!CloseEditor(document))
									return false;
								numClosedEditors++;
							}
						}
						if (projectService != null && closeProjects)
						{
							// first close all documents and then close all projects
							foreach (ItemSaveInfo saveInfo in items)
							{
								IProject project = saveInfo.Item as IProject;
								if (project != null && !saveInfo.CloseCalled)
								{
									saveInfo.CloseCalled = true;
									if (!RemoveProject(projectService, project))
										return false;
								}
							}
						}
					}
				}
				finally
				{
					// The update batch ends only at the outermost level. Errors from reactivation
					// or EndUpdate are traced so the UI context suspension is still lifted.
					if (saveItemsCallDepth == 1)
					{
						try
						{
							// The counts match only when every removal came from editors closed
							// here. For example, 5 documents with 2 closed gives 3 + 2 = 5, so the
							// old tool window is reactivated.
							if (activeWindow != null && closedItems == (Count + numClosedEditors))
								activeWindow.Activate(); // reactivate the previously active window if it was deactivated
							EndUpdate();
						}
						catch (Exception ex)
						{
							Tracer.WriteException(ex);
						}
						if (ServiceManager.Shell.IdeType != IdeType.VisualStudio)
							ServiceManager.UIContexts.SetUIContextChangesSuspense(false);
					}
				}
			}
			finally
			{
				// Only entries this call added are unregistered, so an outer call still finds its
				// own.
				saveItemsCallDepth--;
				if (saveItemsCallDepth == 0)
					numClosedEditors = 0;
				foreach (ItemSaveInfo saveInfo in addedItems)
					savingItems.Remove(saveInfo);
			}
			return true;
		}
		/// <summary>
		/// This and the three helpers below do nothing useful unless the project service implements
		/// IProjectWorkspace. Three of them return false otherwise, which the callers treat as
		/// failure. The save helpers pass the entry's SaveOptions and NewFileName by reference, so
		/// the workspace can change them.
		/// </summary>
		private bool PreSaveProject(object projectService, IProject project, ref ItemSaveInfo saveInfo)
		{
			IProjectWorkspace projectWorkspace = projectService as IProjectWorkspace;
			if (projectWorkspace == null)
				return false;
			return projectWorkspace.PreSaveProject(project, ref saveInfo.SaveOptions, ref saveInfo.NewFileName);
		}
		private bool SaveProject(object projectService, IProject project, ref ItemSaveInfo saveInfo)
		{
			IProjectWorkspace projectWorkspace = projectService as IProjectWorkspace;
			if (projectWorkspace == null)
				return false;
			return projectWorkspace.SaveProject(project, ref saveInfo.SaveOptions, ref saveInfo.NewFileName);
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

		/// <summary>
		/// Registers the default factory, applies the current Shell options once, then subscribes
		/// to later changes, so MaxCount is set before the MRU list is loaded from the registry.
		/// Outside Visual Studio it also wires up the View menu, the command filter and the
		/// recent-file commands.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			RegisterDocumentFactory(typeof(DefaultDocumentFactory).GUID, new DefaultDocumentFactory());
			recentFiles.MruListChanged += RecentFilesList_Changed;
			Options_OptionsChanged(null, new OptionsChangedEventArgs("Shell",
				ServiceManager.Options.GetOptionGroup("Shell")));
			ServiceManager.Options.OptionsChanged += Options_OptionsChanged;
			RegistryKey key = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) +
				"MRU Lists\\");
			if (key != null)
			{
				try
				{
					recentFiles.LoadFromRegistry(key, "Recent Files");
				}
				finally
				{
					key.Close();
				}
			}
			if (ServiceManager.Shell.IdeType != IdeType.VisualStudio)
			{
				viewMenu = ServiceManager.CommandBars["CRViewMenu"];
				commandTargetHelper = new CommandTargetHelper();
				((IFilterCommands)ServiceManager.UIShell).AddCommandsFilter(this);
				ICommandService cmdService = ServiceManager.Commands;
				commandToRecentFile = new Hashtable();
				// Commands RecentFile0, RecentFile1 and so on are bound in sequence until the
				// first missing index; each command maps to its index in the MRU list.
				int index = 0;
				while (true)
				{
					ICommand command = cmdService.FindCommand("RecentFile" + index, "Standard");
					if (command == null)
						break;
					RegisterCommandHandlers(command.Name, command.Group, RecentFile_Invoke, RecentFile_Update);
					commandToRecentFile.Add(command, index);
					index++;
				}
				RegisterCommandHandlers("RecentFilesMenu", "Standard", null, RecentFilesMenu_Update);
			}
		}
		/// <summary>
		/// When the hierarchy is not a project or no node was given, loaded projects are searched
		/// by moniker and the first match wins. Whenever a node is known, the hierarchy is replaced
		/// by that node's parent.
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
		/// <summary>
		/// Rooted paths of existing files are added to the MRU list on insert, removal and save.
		/// Reset drops any search enumeration in progress, because the document set has changed.
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			IPersistFileFormat persistFileFormat = value as IPersistFileFormat;
			if (persistFileFormat != null && Path.IsPathRooted(persistFileFormat.FileName) &&
				File.Exists(persistFileFormat.FileName))
			{
				recentFiles.AddItem(persistFileFormat.FileName);
			}
			base.OnInsertComplete(index, value);
			Reset();
		}
		protected override void OnRemoveComplete(int index, object value)
		{
			IPersistFileFormat persistFileFormat = value as IPersistFileFormat;
			if (persistFileFormat != null && Path.IsPathRooted(persistFileFormat.FileName) &&
				File.Exists(persistFileFormat.FileName))
			{
				recentFiles.AddItem(persistFileFormat.FileName);
			}
			base.OnRemoveComplete(index, value);
			Reset();
		}
		internal override void OnDocumentSaved(IDocument document, string oldMoniker)
		{
			IPersistFileFormat persistFileFormat = document as IPersistFileFormat;
			if (persistFileFormat != null && Path.IsPathRooted(persistFileFormat.FileName) &&
				File.Exists(persistFileFormat.FileName))
			{
				recentFiles.AddItem(persistFileFormat.FileName);
			}
			base.OnDocumentSaved(document, oldMoniker);
		}

		/// <summary>
		/// Only documents with more than one view get dynamic commands, each inserted at its view
		/// index in the View menu. Outside Visual Studio no menu exists, so nothing is added, and
		/// the deactivation loops below then find empty collections.
		/// </summary>
		protected override void OnDocumentActivated(IDocument document)
		{
			if (viewMenu != null && document.Views.Count > 1)
			{
				ICommandService cmdService = ServiceManager.Commands;
				for (int viewIdx = 0; viewIdx < document.Views.Count; viewIdx++)
				{
					IDocumentView documentView = document.Views[viewIdx];
					ICommand cmd = cmdService.AddCommand("MenuViewActivateDocumentView" + documentView.Name, "Standard", null,
						documentView.Caption, documentView.Caption, documentView.ImageId, CommandBehaviour.DynamicMenuItem);
					viewCommandToDocumentView.Add(cmd, documentView);
					ICommandBarControl commandControl = viewMenu.AddControl(cmd, CommandBarControlType.Button, viewIdx);
					docViewControls.Add(commandControl);
					RegisterCommandHandlers(cmd.Name, cmd.Group, DocumentView_Invoke, DocumentView_Update);
				}
			}
			base.OnDocumentActivated(document);
		}
		/// <summary>
		/// Removes every control and command added on activation and unregisters their handlers, so
		/// the next activation starts from an empty set.
		/// </summary>
		protected override void OnDocumentDeactivated(IDocument document)
		{
			if (ServiceManager.Documents.Count == 0)
				ServiceManager.StatusBar.SetText(GlossaryRes.Ready);
			foreach (ICommandBarControl command in docViewControls)
				viewMenu.RemoveControl(command);
			docViewControls.Clear();
			ICommandService cmdService = ServiceManager.Commands;
			foreach (ICommand cmd in viewCommandToDocumentView.Keys)
			{
				commandTargetHelper.UnregisterCommandHandlers(cmd.Name, cmd.Group);
				cmdService.RemoveCommand(cmd);
			}
			viewCommandToDocumentView.Clear();
			base.OnDocumentDeactivated(document);
		}

		/// <summary>
		/// UpdateCount nests. Only the first BeginUpdate records the active document, and only the
		/// last EndUpdate restores it and runs any deferred memory release.
		/// </summary>
		private void BeginUpdate()
		{
			if (UpdateCount == 0)
				delayedActiveDocument = activeDocument;
			UpdateCount++;
		}
		private void EndUpdate()
		{
			if (UpdateCount > 0)
			{
				UpdateCount--;
				if (UpdateCount == 0)
				{
					SetActiveDocument(delayedActiveDocument);
					if (releaseMemory)
						ReleaseMemory();
				}
			}
		}
		/// <summary>
		/// Inside an update batch the collection is only flagged, so closing many editors triggers
		/// one collection at EndUpdate. The second GC.Collect reclaims objects freed by the
		/// finalizers that ran in between.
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

		/// <summary>
		/// An empty factory id stands for the default document factory in both lookups.
		/// </summary>
		public override ICollection GetFactoryDialogFilters(Guid factoryId, FilterUsages usageMask)
		{
			if (factoryId == Guid.Empty)
				factoryId = typeof(DefaultDocumentFactory).GUID;
			return base.GetFactoryDialogFilters(factoryId, usageMask);
		}
		public override string GetFactoryName(Guid factoryId)
		{
			if (factoryId == Guid.Empty)
				factoryId = typeof(DefaultDocumentFactory).GUID;
			return base.GetFactoryName(factoryId);
		}
		/// <summary>
		/// Returns false for a null document; otherwise it saves one entry without closing it.
		/// </summary>
		public override bool SaveDocument(IDocument document, SaveOptions saveOptions, string newFileName)
		{
			if (document == null)
				return false;
			List<ItemSaveInfo> items = new List<ItemSaveInfo>(1);
			items.Add(new ItemSaveInfo(document, saveOptions, newFileName));
			return SaveItems(items, saveOptions, false, false);
		}
		/// <summary>
		/// A null collection means every open document.
		/// </summary>
		public override bool SaveDocuments(ICollection<IDocument> documents, SaveOptions saveOptions)
		{
			List<ItemSaveInfo> items = new List<ItemSaveInfo>();
			if (documents != null)
			{
				foreach (IDocument document in documents)
					items.Add(new ItemSaveInfo(document, saveOptions, null));
			}
			else
			{
				foreach (IDocument document in InnerList)
					items.Add(new ItemSaveInfo(document, saveOptions, null));
			}
			return SaveItems(items, saveOptions, false, false);
		}
		/// <summary>
		/// Returns false for a null document or one not in this collection; otherwise it saves as
		/// needed and closes.
		/// </summary>
		public override bool CloseDocument(IDocument document, SaveOptions saveOptions)
		{
			if (document == null || InnerList.IndexOf(document) < 0)
				return false;
			List<ItemSaveInfo> items = new List<ItemSaveInfo>(1);
			items.Add(new ItemSaveInfo(document, saveOptions, null));
			return SaveItems(items, saveOptions, true, false);
		}
		/// <summary>
		/// A null collection means every open document; each one is saved as needed and then
		/// closed.
		/// </summary>
		public override bool CloseDocuments(IEnumerable<IDocument> documents, SaveOptions saveOptions)
		{
			List<ItemSaveInfo> items = new List<ItemSaveInfo>();
			if (documents != null)
			{
				foreach (IDocument document in documents)
					items.Add(new ItemSaveInfo(document, saveOptions, null));
			}
			else
			{
				foreach (IDocument document in InnerList)
					items.Add(new ItemSaveInfo(document, saveOptions, null));
			}
			return SaveItems(items, saveOptions, true, false);
		}

		public override void Unload()
		{
			((IFilterCommands)ServiceManager.UIShell).RemoveCommandsFilter(this);
			base.Unload();
		}

		#region IDocumentSearchableProvider members
		public int ItemCount
		{
			get { return Count; }
		}
		/// <summary>
		/// Advances the shared enumerator and returns null once it is exhausted or before
		/// SearchTarget has created it.
		/// </summary>
		public ITextSearchProvider NextTarget
		{
			get
			{
				if (searchableEnumerator == null)
					return null;
				if (!searchableEnumerator.MoveNext())
					return null;
				return searchableEnumerator.Current;
			}
		}
		/// <summary>
		/// The first access builds the enumeration and returns its first provider, or returns null
		/// and leaves no enumerator when there is none. Later accesses return the current provider
		/// until Reset.
		/// </summary>
		public ITextSearchProvider SearchTarget
		{
			get
			{
				if (searchableEnumerator == null)
				{
					searchableEnumerator = GetNextTextSearchProvider().GetEnumerator();
					ITextSearchProvider nextTextSearchProvider = NextTarget;
					if (nextTextSearchProvider == null)
						searchableEnumerator = null;
					return nextTextSearchProvider;
				}
				else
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

		#region ICommandTarget Members
		readonly Hashtable viewCommandToDocumentView = new Hashtable();
		readonly List<ICommandBarControl> docViewControls = new List<ICommandBarControl>();
		/// <summary>
		/// Activates the active document's window and switches it to the view bound to the command;
		/// it does nothing for unknown commands or documents without a window.
		/// </summary>
		private void DocumentView_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			IDocumentView documentView = viewCommandToDocumentView[command] as IDocumentView;
			if (documentView == null)
				return;
			IDocument doc = ActiveDocument;
			if (doc == null || doc.Window == null)
				return;
			doc.Window.Activate();
			doc.Window.ActiveView = documentView;
		}
		private void DocumentView_Update(ICommand command, ref CommandStatus status, object instance)
		{
			IDocumentView documentView = viewCommandToDocumentView[command] as IDocumentView;
			if (documentView == null)
				return;
			IDocument doc = ActiveDocument;
			if (doc == null || doc.Window == null)
				return;
			// The command is checked for the view being shown, and visible when the view is
			// visible or can be shown while hidden.
			command.Checked = doc.Window.ActiveView == documentView;
			command.Visible = documentView.Visible || documentView.CanShowWhenHidden;
		}

		private void RecentFilesMenu_Update(ICommand command, ref CommandStatus status, object instance)
		{
			command.Enabled = recentFiles.ItemList.Count > 0;
		}

		/// <summary>
		/// The MRU list holds more paths than the menu shows. Commands at or beyond the smaller of
		/// the list size and the display count are hidden; the others show a numbered mnemonic and
		/// the path, with the full path as tooltip.
		/// </summary>
		private void RecentFile_Update(ICommand command, ref CommandStatus status, object instance)
		{
			int index = (int)commandToRecentFile[command];
			if (index >= Math.Min(recentFiles.ItemList.Count, recentFilesDisplayCount))
			{
				command.Enabled = true;
				command.Visible = false;
				return;
			}
			string path = recentFiles.ItemList[index];
			command.Enabled = true;
			command.Visible = true;
			command.ToolTip = path;
			// Index 0 is shown as "&1" followed by the path after the FileUtils formatting.
			command.Text = string.Format(CultureInfo.CurrentCulture, "&{0} {1}", index + 1,
				FileUtils.GetShortPath(FileUtils.DuplicateMnemonicChar(path)));
		}
		private void RecentFile_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			int index = (int)commandToRecentFile[command];
			string path = recentFiles.ItemList[index];
			OpenRecentFile(path, null);
		}
		#endregion

		#region ICommandTargetHelper Members

		private CommandTargetHelper commandTargetHelper;

		public string ShortcutContext
		{
			get { return string.Empty; }
		}
		public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
		{
			commandTargetHelper.RegisterCommandHandlers(commandName, commandGroup, invoke, update);
		}
		public CommandStatus UpdateCommand(ICommand command, object instance)
		{
			return commandTargetHelper.UpdateCommand(command, instance);
		}
		public CommandStatus InvokeCommand(ICommand command, object instance)
		{
			return commandTargetHelper.InvokeCommand(command, instance);
		}
		#endregion

		#region IRecentFileProvider Members

		private readonly MruList recentFiles;
		private int recentFilesDisplayCount;
		private Hashtable commandToRecentFile;
		private ICommandBar viewMenu;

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
		/// A path that no longer exists is reported and dropped from the list instead of being
		/// opened.
		/// </summary>
		public void OpenRecentFile(string filePath, string initialView)
		{
			if (!File.Exists(filePath))
			{
				ServiceManager.Messages.ShowError(null, ShellSR.InvalidRecentFile, filePath);
				recentFiles.RemoveItem(filePath);
				return;
			}
			ServiceManager.UIShell.OpenEditor(filePath, initialView, Guid.Empty, null, null,
				null, true);
		}
		public event EventHandler ListChanged;
		private void OnListChanged()
		{
			if (ListChanged != null)
				ListChanged(this, EventArgs.Empty);
		}

		#endregion

		#region MRU files
		/// <summary>
		/// Each MRU change is written to the registry. A failure to create the key is traced and
		/// skips the write, but ListChanged is still raised.
		/// </summary>
		private void RecentFilesList_Changed(object sender, EventArgs e)
		{
			RegistryKey key = null;
			try
			{
				key = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) +
					"MRU Lists\\");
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
		/// The list keeps three times the number of items shown; for example, MruItemsCount 10
		/// keeps up to 30 paths and shows 10.
		/// </summary>
		private void Options_OptionsChanged(object sender, OptionsChangedEventArgs args)
		{
			if (args.OptionGroupId == "Shell")
			{
				recentFilesDisplayCount = args.OptionGroup.GetValue<int>("MruItemsCount");
				recentFiles.MaxCount = recentFilesDisplayCount * 3;
			}
		}
		#endregion

		#region Saving

		private IDocument savingDocument;
		private Dictionary<int, string[]> filterToExtensions;

		/// <summary>
		/// Saves documents in order and stops at the first failure, including an earlier recorded
		/// failure on a shared entry. When the given directory is empty or missing, the stored
		/// default is used, and the directory of the last file saved is written back to it.
		/// </summary>
		private bool SaveEditors(IList saveInfoList, string defaultDirectory)
		{
			bool saveDefaultFileDirectory = false;
			if (string.IsNullOrEmpty(defaultDirectory) || !Directory.Exists(defaultDirectory))
			{
				defaultDirectory = RegUtils.DefaultFileDirectory;
				saveDefaultFileDirectory = true;
			}
			try
			{
				foreach (ItemSaveInfo saveInfo in saveInfoList)
				{
					IDocument document = saveInfo.Item as IDocument;
					if (document != null)
					{
						if (!saveInfo.SaveCalled)
						{
							saveInfo.SaveCalled = true;
							saveInfo.SaveSucceeded = true;
							saveInfo.SaveSucceeded = SaveEditor(document, saveInfo.SaveOptions, saveInfo.NewFileName,
								ref defaultDirectory);
						}
						if (!saveInfo.SaveSucceeded)
							return false;
					}
				}
			}
			finally
			{
				if (saveDefaultFileDirectory)
					RegUtils.DefaultFileDirectory = defaultDirectory;
			}
			return true;
		}
		/// <summary>
		/// Documents whose SaveEditor call is in progress; a re-entrant call for the same document
		/// returns true at once.
		/// </summary>
		private List<IDocument> savingDocuments = new List<IDocument>();
		private bool SaveEditor(IDocument document, SaveOptions saveOptions, string newMoniker,
			ref string defaultDirectory)
		{
			if (document == null)
				throw new ArgumentException("Document cannot be null.");
			if (savingDocuments.Contains(document))
				return true;
			savingDocuments.Add(document);
			try
			{
				#region Set new moniker if necessary
				string oldMoniker = document.Moniker;
				IPersistFileFormat persistFileFormat = document as IPersistFileFormat;
				// New file-backed documents without a target name from the caller are given a
				// moniker in the default directory that keeps their current file name.
				if (persistFileFormat != null && document.IsNew && string.IsNullOrEmpty(newMoniker))
					newMoniker = Path.Combine(defaultDirectory, Path.GetFileName(document.Moniker));
				#endregion

				#region Determine actual save option
				if (saveOptions == SaveOptions.DoNotSave)
					// no save requested
					return true;
				if (saveOptions == SaveOptions.None && !document.Modified && !document.IsNew)
					// document doesn't need saving
					return true;
				#endregion

				#region Call DocumentSaving
				// OnDocumentSaving returning true means the save was cancelled; it may also change
				// the options and moniker.
				if (OnDocumentSaving(document, ref saveOptions, ref newMoniker))
					return false;
				#endregion

				#region Save document
				// Documents without file persistence, and virtual documents unless SaveAs was
				// requested, save themselves. This happens only when modified or when Save was
				// requested explicitly.
				if (persistFileFormat == null || document.Virtual && saveOptions != SaveOptions.SaveAs)
				{
					if (document.Modified || saveOptions == SaveOptions.Save)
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
					// A file dialog is needed for SaveAs, or for a new document when no name is
					// set or no explicit option was given.
					bool prompt = ((document.IsNew && (string.IsNullOrEmpty(newMoniker) ||
						saveOptions == SaveOptions.None)) || (saveOptions == SaveOptions.SaveAs));
					if (!prompt && !document.IsNew && File.Exists(persistFileFormat.FileName))
					{
						FileAttributes attributes = File.GetAttributes(persistFileFormat.FileName);
						document.ReadOnly = (attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
						if (document.ReadOnly)
						{
							string text = string.Format(CultureInfo.CurrentCulture, StringsRes.SaveReadOnlyFileText,
								document.Name, ServiceManager.Shell.ApplicationName);
							// Button 0 switches to Save As, button 1 clears the read-only
							// attribute and overwrites, and any other result cancels the save.
							int result = ServiceManager.Messages.ShowCustomMessage(null, text,
								StringsRes.SaveReadOnlyFileCaption, CommonHelpKeywords.SaveReadOnly,
								new[] { GlossaryRes.SaveAsButton, GlossaryRes.OverwriteButton, GlossaryRes.CancelButton },
								0, 2, MessageBoxIcon.Warning);
							if (result == 0)
								prompt = true;
							else if (result == 1)
							{
								FileUtils.ClearReadOnlyAttribute(persistFileFormat.FileName);
								document.ReadOnly = false;
							}
							else
								return false;
						}
					}
					int formatIndex = -1;
					Encoding encoding = null;
					ISupportEncoding supportEncoding = persistFileFormat as ISupportEncoding;
					if (supportEncoding != null)
						encoding = supportEncoding.Encoding;
					if (prompt && !PromptFileName(document, persistFileFormat, ref newMoniker, ref formatIndex,
						ref encoding, supportEncoding != null))
					{
						return false;
					}
					// The file is taken off the file-change service during the write and added
					// back afterwards, even when the write fails. After the write, FileName may be
					// the new path.
					if (this.FileChangeService != null)
						this.FileChangeService.RemoveFile(persistFileFormat.FileName);
					try
					{
						if (supportEncoding != null)
							supportEncoding.Encoding = encoding;
						string savedMoniker = (string.IsNullOrEmpty(newMoniker) ? oldMoniker : newMoniker);
						persistFileFormat.Save(savedMoniker, formatIndex, false);
					}
					catch (OperationCanceledException)
					{
						return false;
					}
					finally
					{
						if (this.FileChangeService != null)
							this.FileChangeService.AddFile(persistFileFormat.FileName);
					}
					// Later new documents in the same batch default to the directory this one was
					// saved to.
					defaultDirectory = Path.GetDirectoryName(document.Moniker);
				}
				#endregion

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
		/// Returns false when the user cancels, or when the format list is not implemented or is
		/// cancelled. On OK it returns the chosen name, the 0-based format index and the encoding.
		/// The dialog's FilterIndex is 1-based, so formatIndex 2 selects FilterIndex 3.
		/// </summary>
		private bool PromptFileName(IDocument document, IPersistFileFormat persistFileFormat, ref string fileName,
									ref int formatIndex, ref Encoding encoding, bool allowChangeEncoding)
		{
			List<string> filterList = new List<string>();
			filterList.Add(GlossaryRes.AnyFileFilter);
			try
			{
				persistFileFormat.GetFormatList(filterList, ref formatIndex);
				if (filterList.Count == 0)
					return true;
			}
			catch (NotImplementedException)
			{
				return false;
			}
			catch (OperationCanceledException)
			{
				return false;
			}
			if (formatIndex < 0 || formatIndex >= filterList.Count)
				formatIndex = 0;

			if (string.IsNullOrEmpty(fileName))
				fileName = persistFileFormat.FileName;

			// parse file extensions
			filterToExtensions = new Dictionary<int, string[]>();
			// Each filter's pattern part, after its last '|', is lowercased, split on ';' and
			// stripped of leading '*'. For example, "Text|*.txt;*.log" gives ".txt" and ".log",
			// keyed by the 0-based filter index for the FileOk handler.
			for (int i = 0; i < filterList.Count; i++)
			{
				String filter = filterList[i];
				int lastDivider = filter.LastIndexOf('|');
				filter = filter.Substring(lastDivider + 1, filter.Length - lastDivider - 1).ToLower();
				String[] filterExtensions = filter.Split(';');
				string[] extensions = new string[filterExtensions.Length];
				for (int j = 0; j < filterExtensions.Length; j++)
					extensions[j] = filterExtensions[j].TrimStart('*');
				filterToExtensions.Add(i, extensions);
			}

			string fileTypes = string.Join("|", filterList.ToArray());

			FileDialogWithEncoding dlg = new FileDialogWithEncoding();
			dlg.AllowChangeEncoding = allowChangeEncoding;
			// The dialog's own overwrite prompt is off because the FileOk handler asks instead,
			// after adjusting the extension.
			dlg.OverwritePrompt = false;
			dlg.FileOk += saveDialog_FileOk;
			dlg.Filter = fileTypes;
			dlg.InitialDirectory = Path.GetDirectoryName(fileName);
			dlg.AddExtension = false;
			dlg.FilterIndex = formatIndex + 1;
			dlg.FileName = fileName;
			dlg.DefaultExt = string.Empty; // dlg.Filter is always specified
			dlg.RestoreDirectory = true;
			dlg.Encoding = encoding;

			// The FileOk handler uses savingDocument to skip the document being saved when it
			// checks for name clashes.
			savingDocument = document;
			IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
			if (windowService != null)
			{
				windowService.EnterModalMode(IntPtr.Zero);
			}
			DialogResult result;
			try
			{
				result = dlg.ShowDialog((windowService != null) ? windowService.DialogOwner : ServiceManager.MainWindow);
			}
			finally
			{
				if (windowService != null)
				{
					windowService.LeaveModalMode();
				}
			}
			savingDocument = null;
			filterToExtensions.Clear();
			filterToExtensions = null;

			if (result != DialogResult.OK)
				return false;

			fileName = dlg.FileName;
			formatIndex = dlg.FilterIndex - 1;
			encoding = dlg.Encoding;
			return true;
		}
		/// <summary>
		/// Fixes the extension from the selected filter, then rejects read-only targets and names
		/// already open in another document, and finally asks before overwriting an existing file.
		/// Setting e.Cancel keeps the dialog open.
		/// </summary>
		private void saveDialog_FileOk(object sender, CancelEventArgs e)
		{
			FileDialogWithEncoding fileDialog = (FileDialogWithEncoding)sender;
			
			#region Modify file moniker (extension) according to selected filter
			string fileName = fileDialog.FileName;
			string[] extensions = null;
			filterToExtensions.TryGetValue(fileDialog.FilterIndex - 1, out extensions);
			if (extensions != null && extensions.Length != 0)
			{
				String fileExtension = String.Empty;
				String filterExtension = String.Empty;
				filterExtension = extensions[0];
				// Only the first extension of the selected filter is used. A pattern such as *.*
				// becomes .*, still contains '*', and leaves the name unchanged.
				if (!filterExtension.Contains("*"))
				{
					fileExtension = Path.GetExtension(fileName).ToLowerInvariant();
					if (string.IsNullOrEmpty(fileExtension))
						fileName += filterExtension;
					else if (filterExtension != fileExtension)
					{
						bool multiFilter = false;
						foreach (string[] filterExtensions in filterToExtensions.Values)
						{
							if (Array.IndexOf(filterExtensions, fileExtension) >= 0)
							{
								multiFilter = true;
								break;
							}
						}
						// With .txt selected: "report" becomes "report.txt", and "report.v2"
						// becomes "report.v2.txt" because .v2 belongs to no filter. "report.log"
						// becomes "report.txt" unless the Visual Studio-style feature flag keeps
						// .log.
						if (!multiFilter)
							fileName += filterExtension;
						else if (!ServiceManager.Shell.InitParameters.Features.EnableSaveDialogFilterVSBehaviour)
						{
							fileName = fileName.Substring(0, fileName.Length - fileExtension.Length) + filterExtension;
						}
					}
				}
			}
			fileDialog.FileName = fileName;
			#endregion

			bool fileExists = File.Exists(fileName);
			if (fileExists && (File.GetAttributes(fileName) &
				FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				ServiceManager.Messages.ShowWarning(null, ShellSR.CannotSaveReadOnlyFile, fileName);
				e.Cancel = true;
				return;
			}
			foreach (IDocument openedDocument in this)
			{
				// Monikers are compared case-insensitively.
				if (openedDocument != savingDocument &&
					string.Compare(openedDocument.Moniker, fileName, true) == 0)
				{
					ServiceManager.Messages.ShowWarning(null, ShellSR.FileInUse);
					e.Cancel = true;
					return;
				}
			}
			e.Cancel = fileExists && !ServiceManager.Messages.AskQuestionFormatted(null,
				ShellSR.AskFileOverwrite, fileName);
		}
		#endregion

		#region Closing

		private bool releaseMemory;
		/// <summary>
		/// OnDocumentClosing returning true cancels the close. Otherwise the document is notified,
		/// its window is told, it is removed from the collection and disposed, and then memory
		/// release is requested.
		/// </summary>
		private bool CloseEditor(IDocument document)
		{
			if (OnDocumentClosing(document))
				return false;
			try
			{
				document.OnClose();
				if (document.Window != null)
					document.Window.OnDocumentClosed();
				Remove(document);
				document.Dispose();
				ReleaseMemory();
			}
			catch (OperationCanceledException)
			{
				return false;
			}
			return true;
		}

		#endregion


		#region ITextSearchProviderEx members

		private IEnumerator<ITextSearchProvider> searchableEnumerator;

		/// <summary>
		/// Yields providers for the document in the active document window first, then for the
		/// documents after it in the list, then wraps around to those before it. With no active
		/// document, IndexOf gives -1 and every document is visited from index 0.
		/// </summary>
		private IEnumerable<ITextSearchProvider> GetNextTextSearchProvider()
		{
			IDocumentWindow window = ServiceManager.Windows.ActiveDocumentWindow as IDocumentWindow;
			IDocument startDocument = (window == null) ? null : window.Document;
			if (startDocument != null)
			{
				foreach (ITextSearchProvider textSearchProvider in GetNextTextSearchProvider(startDocument))
					yield return textSearchProvider;
			}
			int indexStart = InnerList.IndexOf(startDocument);
			for (int i = indexStart + 1; i < Count; i++)
			{
				foreach (ITextSearchProvider textSearchProvider in GetNextTextSearchProvider(this[i]))
					yield return textSearchProvider;
			}
			for (int i = 0; i < indexStart; i++)
			{
				foreach (ITextSearchProvider textSearchProvider in GetNextTextSearchProvider(this[i]))
					yield return textSearchProvider;
			}
		}

		/// <summary>
		/// A document without a window uses the control of its initial view; otherwise the active
		/// view's control is used. The control itself is filtered out of what GetNextSearchable
		/// yields, and the other visible views of a split layout are walked the same way.
		/// </summary>
		private IEnumerable<ITextSearchProvider> GetNextTextSearchProvider(IDocument document)
		{
			ITextSearchProvider provider = null;
			if (document.Window == null)
			{
				IDocumentView documentView = document.Views[document.InitialView];
				if (documentView == null)
					yield break;
				provider = documentView.Control as ITextSearchProvider;
				if (provider == null)
					yield break;
			}
			if ((provider == null) && (document.Window.ActiveView != null))
				provider = document.Window.ActiveView.Control as ITextSearchProvider;
			if (provider != null)
			{
				foreach (ITextSearchProvider textSearchProvider in GetNextSearchable(provider))
				{
					if (textSearchProvider != provider)
						yield return textSearchProvider;
				}
			}
			ISupportSplittedLayout splittedLayout = document as ISupportSplittedLayout;
			if (splittedLayout != null && document.Window != null)
			{
				for (int i = 0; i < splittedLayout.VisibleViews.Count; i++)
				{
					if (splittedLayout.VisibleViews[i] != document.Window.ActiveView)
					{
						provider = splittedLayout.VisibleViews[i].Control as ITextSearchProvider;
						if (provider != null)
						{
							foreach (ITextSearchProvider textSearchProvider in GetNextSearchable(provider))
							{
								if (textSearchProvider != provider)
									yield return textSearchProvider;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Depth-first walk: the provider itself if it is ISearchable, then everything reachable
		/// from its SearchTarget (unless that is the provider itself), then each target from
		/// repeated NextTarget calls until one returns null.
		/// </summary>
		private IEnumerable<ITextSearchProvider> GetNextSearchable(ITextSearchProvider textSearchProvider)
		{
			if (textSearchProvider is ISearchable)
				yield return textSearchProvider;
			ITextSearchProvider searchTarget = textSearchProvider.SearchTarget;
			if ((searchTarget != null) && (searchTarget != textSearchProvider))
			{
				foreach (ITextSearchProvider provider in GetNextSearchable(searchTarget))
					yield return provider;
			}
			while ((searchTarget = textSearchProvider.NextTarget) != null)
			{
				foreach (ITextSearchProvider provider in GetNextSearchable(searchTarget))
					yield return provider;
			}
		}
		#endregion
	}
}
