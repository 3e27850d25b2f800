/*
 * Manages the shell's open documents. It saves and closes them, groups each document under its
 * project, asks the user through a confirmation dialog and a save-file dialog, and keeps a
 * most-recently-used file list stored in the current user's registry. Every public save or close
 * request builds SaveItem objects and passes them to SaveOrCloseItems. That method can be
 * re-entered: a depth counter and the shared list of in-flight SaveItems let a nested call reuse
 * the same SaveItem and skip any step whose Done flag is already set. In SDI mode the manager also
 * acts as a command target for recent-file menu entries and for per-view activation commands. Text
 * search walks the documents starting from the active editor's document.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Wizard;

internal partial class DocumentManager : DocumentCollectionBase, ITextSearchProvider, ICacheable, ICommandTarget, IRecentFileProvider
{
	/// <summary>
	/// Creates the collections used by view commands, dynamic command-bar controls, the re-entry
	/// guard of PromptSaveInfo and the in-flight save items; later methods use them without null
	/// checks.
	/// </summary>
	public DocumentManager()
	  : base()
	{
		_currentViews = new Hashtable();
		_dynamicCommands = new List<ICommandBarControl>();
		_storedDocumentsForSave = new List<IDocument>();
		_closingDocuments = new List<SaveItem>();
	}

	/// <summary>
	/// Reads the "Documents" value under RegistryRoot + "Folders\" in the current user hive. A
	/// failure to open the key is only logged. A stored value that is empty or names a directory
	/// that does not exist is dropped, and the user's Personal folder is returned instead.
	/// </summary>
	internal string GetDocumentsFolder()
	{
		string directory = null;
		RegistryKey rk = null;
		try
		{
			rk = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.RegistryRoot + @"Folders\", false);
		}
		catch (Exception e)
		{
			ErrorLogger.LogException(e);
		}
		if (rk != null)
		{
			try
			{
				directory = rk.GetValue("Documents", null) as string;
			}
			finally
			{
				rk.Close();
			}
		}
		try
		{
			if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
			{
				directory = null;
			}
		}
		catch (IOException e)
		{
			ErrorLogger.LogException(e);
			directory = null;
		}
		if (string.IsNullOrEmpty(directory))
		{
			directory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		}
		return directory;
	}

	/// <summary>
	/// Creates the key if it is missing and writes the directory unchecked. PromptFileSave calls
	/// this to remember the last directory used for new documents. A failure to create the key is
	/// logged and nothing is written.
	/// </summary>
	internal void SetDocumentsFolder(string directory)
	{
		RegistryKey rk = null;
		try
		{
			rk = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.RegistryRoot + @"Folders\");
		}
		catch (Exception e)
		{
			ErrorLogger.LogException(e);
		}
		if (rk != null)
		{
			try
			{
				rk.SetValue("Documents", directory);
			}
			finally
			{
				rk.Close();
			}
		}
	}

	/// <summary>
	/// Exposes the same counter that DelayClientNotification and RestoreClientNotification nest.
	/// </summary>
	protected override int GetSuspendLevel()
	{
		return _suspendLevel;
	}

	protected override void SetSuspendLevel(int value)
	{
		_suspendLevel = value;
	}

	/// <summary>
	/// Matches by reference equality on Item and returns the first SaveItem that an enclosing
	/// SaveOrCloseItems call is already processing, or null.
	/// </summary>
	private SaveItem FindStoredDocument(object item)
	{
		foreach (SaveItem saveInfo in _closingDocuments)
			if (saveInfo.Item == item)
				return saveInfo;
		return null;
	}

	/// <summary>
	/// Runs the whole save/close pipeline: closing notifications, the confirmation dialog (only
	/// when closing), project pre-save, per-document save prompts, project save, then closing
	/// documents and, if saveProjects, removing projects. The items list is changed in place:
	/// entries may be swapped for in-flight SaveItems, and project placeholders are inserted or
	/// removed. Returns false as soon as any step is cancelled or aborted, and true for a null or
	/// empty list.
	/// </summary>
	internal bool SaveOrCloseItems(IList items, Devart.Shell.SaveOptions saveOptions, bool closeDocuments, bool saveProjects)
	{
		if (items == null || items.Count == 0)
			return true; // there are no items to save

		// _saveDepth counts nested calls. _pendingCloseCount is reset only by the outermost call,
		// so it totals the documents closed across all nested calls.
		_saveDepth++;
		if (_saveDepth == 1)
			_pendingCloseCount = 0;

		List<SaveItem> newItems = new List<SaveItem>();
		for (int i = 0; i < items.Count; i++) 
		{
			// detect similar save items
			SaveItem info1 = (SaveItem)items[i];
			SaveItem info2 = FindStoredDocument(info1.Item);
			if (info2 == null) 
			{
				newItems.Add(info1);
				continue;
			}
			//add stored document
			items[i] = info2;
		}
		_closingDocuments.AddRange(newItems);
		try
		{
			// containerDocuments collects items that belong to no project. groups maps each
			// project to a DictionaryEntry whose key is the project's SaveItem and whose value is
			// the list of that project's document SaveItems.
			ArrayList containerDocuments = new ArrayList();
			Hashtable groups = new Hashtable();
			for (int i = 0; i < items.Count; i++)
			{
				SaveItem info = (SaveItem)items[i];
				IProject project = info.Item as IProject;
				IDocument document = info.Item as IDocument;
				if (closeDocuments) 
				{
					try 
					{
						// ClosingDone makes the closing notifications run once per SaveItem.
						// Project notifications go out only when saveProjects is set. An
						// OperationAbortedException from either cancels the whole call.
						if (!info.ClosingDone) 
						{
							info.ClosingDone = true;
							if (saveProjects && project != null)
								project.OnClosing(ref info.SaveOptions);
							if (document != null)
								document.OnClosing(ref info.SaveOptions);
						}
					} 
					catch (OperationAbortedException) 
					{
						return false;
					}
				}
				// A document whose item's parent hierarchy is a project is grouped under the
				// project returned by document.Hierarchy.
				if (document != null && document.Item != null && document.Item.ParentHierarchy is IProject)
					project = document.Hierarchy as IProject;
				if (project != null) 
				{
					DictionaryEntry entry;
					// On a project's first appearance, a project item becomes its own group key.
					// For a document, a NoSave placeholder for the project is inserted at index 0,
					// and i is incremented so the loop resumes at the same document. Example:
					// [docA] becomes [placeholder, docA] and i moves from 0 to 1.
					if (groups[project] == null) 
					{
						SaveItem pi = null;
						if (document == null) 
						{
							pi = info;
						}
						else 
						{
							pi = new SaveItem(project, SaveOptions.NoSave, null);
							items.Insert(0, pi);
							i++;
						}
						entry = new DictionaryEntry(pi, new ArrayList());
						groups[project] = entry;
					}
					else
						entry = (DictionaryEntry)groups[project];

					if (document != null)
					{
						((ArrayList)entry.Value).Add(info);
					}
					else if (entry.Key != info)
					{
						items.Remove(entry.Key);
						i--;
						entry.Key = info;
						groups[project] = entry;
					}
				}
				else
				{
					containerDocuments.Add(info);
				}
			}
			if (closeDocuments)
			{
				SaveConfirmationDialog dlg = new SaveConfirmationDialog();
				try
				{
					dlg.SetSaveOnly(false);
					// The dialog offers Cancel unless the caller passed NoCancel.
					dlg.SetAllowCancel((saveOptions & Devart.Shell.SaveOptions.NoCancel) == 0);
					ArrayList changedItems = new ArrayList();
					bool forceProjectsSaving = false;
					IDictionaryEnumerator	projects = groups.GetEnumerator();
					while (projects.MoveNext())
					{
						DictionaryEntry entry = (DictionaryEntry)projects.Entry;
						IProject project = (IProject)entry.Key;
						DictionaryEntry docsEntry = (DictionaryEntry)groups[project];
						SaveItem pi = (SaveItem)docsEntry.Key;
						SaveOptions psaveOptions = pi.SaveOptions & SaveOptions.ActionFlagsMask;
						// && binds tighter than ||: the project is listed even without changed
						// documents when it is new or modified with a Save action, or whenever its
						// action is SaveAs.
						bool forceProjectSelected = (project.IsNew || project.Modified) && psaveOptions == SaveOptions.Save || psaveOptions == SaveOptions.SaveAs;
						bool projectSelected = false;
						ArrayList docsList = (ArrayList)docsEntry.Value;
						docsList.Sort(new SaveItemComparer());
						foreach(SaveItem si in docsList) 
						{
							IDocument document = (IDocument)si.Item;
							// DialogDone makes each SaveItem appear in the dialog once, even
							// across nested calls.
							if (!si.DialogDone) 
							{
								si.DialogDone = true;
								SaveOptions dsaveOptions = si.SaveOptions & SaveOptions.ActionFlagsMask;
								// Any flag in the caller's FlagsMask lists every document.
								// Otherwise a document is listed when it is modified with a Save
								// action, or has a SaveAs action.
								if ((saveOptions & Devart.Shell.SaveOptions.FlagsMask) != 0
									|| ((document.Modified && dsaveOptions == SaveOptions.Save || dsaveOptions == SaveOptions.SaveAs)))
								{
									// The project row is added once, just before the first of its
									// listed documents.
									if(!projectSelected) 
									{
										dlg.AddItem(pi, false, (psaveOptions != SaveOptions.NoSave && !pi.DialogDone));
										pi.DialogDone = true;
										changedItems.Add(pi);
										projectSelected = true;
										forceProjectsSaving = true;
									}
									dlg.AddItem(si, true, true);
									changedItems.Add(si);
								}
							}
						}
						// A project that needs saving but has no listed documents still gets its
						// own row.
						if(forceProjectSelected && !projectSelected) 
						{
							dlg.AddItem(pi, false, true);
							changedItems.Add(pi);
							forceProjectsSaving = true;
						}
					}

					bool addedMiscItem = false;
					containerDocuments.Sort(new SaveItemComparer());
					foreach(SaveItem info in containerDocuments) 
					{
						if(!info.DialogDone) 
						{
							info.DialogDone = true;
							SaveOptions psaveOptions = info.SaveOptions & SaveOptions.ActionFlagsMask;
							if ((saveOptions & Devart.Shell.SaveOptions.FlagsMask) != 0
								|| (((IDocument)info.Item).IsNew || ((IDocument)info.Item).Modified) && psaveOptions == SaveOptions.Save || psaveOptions == SaveOptions.SaveAs)
							{
								// The miscellaneous-files heading row is added once, and only when
								// at least one project row was added.
								if (!addedMiscItem) 
								{
									if (forceProjectsSaving) 
									{
										dlg.AddItem(ShellSR.MiscellaneousFiles, false, true);
										addedMiscItem = true;
									}
								}
								dlg.AddItem(info, forceProjectsSaving, true);
								changedItems.Add(info);

							}
						}
					}
					// The dialog is shown only when something was listed. Every listed item is
					// first reset to NoSave. Only a Yes result sets the returned SaveItems to
					// Save, so any other non-Cancel result saves nothing that was listed.
					if (changedItems.Count > 0)
					{
						DialogResult result = dlg.ShowDialog(ServiceManager.MainWindow);
						if(result == DialogResult.Cancel)
							return false;
						foreach (SaveItem info in changedItems)
							info.SaveOptions = Devart.Shell.SaveOptions.NoSave;
						if (result == DialogResult.Yes)
						{
							foreach (DialogResultEntry o in dlg.GetItems())
							{
								if (o.Tag is SaveItem)
									((SaveItem)o.Tag).SaveOptions = Devart.Shell.SaveOptions.Save;
							}
						}
					}
				}
				finally
				{
					if (dlg != null)
						dlg.Dispose();
				}
			}
			// The active tool window and the document count are captured before closing. The
			// finally block uses them to decide whether to reactivate that window.
			IToolWindow curWindow = ServiceManager.Windows.ActiveWindow as IToolWindow;
			int documentCount = Count;
			// Client notification and, in SDI mode, UI-context changes are suspended only by the
			// outermost call, which also restores them.
			if (_saveDepth == 1) 
			{
				DelayClientNotification();
				if (ServiceManager.UIShell.GUIMode == GUIMode.SDI)
					ServiceManager.UIContexts.SetUIContextChangesSuspense(true);
			}
			try 
			{
				// The project steps run only when a project service is available. If it is not an
				// IProjectWorkspace, the helpers return false and the call aborts.
				object projectWorkspace = ServiceManager.TryGetService<IProjectService>(); 
				if (projectWorkspace != null) 
				{
					IDictionaryEnumerator	projectsEnum = groups.GetEnumerator();
					while (projectsEnum.MoveNext())
					{
						DictionaryEntry entry = (DictionaryEntry)projectsEnum.Entry;
						IProject project = (IProject)entry.Key;
						DictionaryEntry docsEntry = (DictionaryEntry)groups[project];
						SaveItem pi = (SaveItem)docsEntry.Key;
						// PreSaveInfo runs once per project SaveItem and may change its
						// SaveOptions and SaveFilePath by ref. The project's directory then
						// becomes the starting folder for its documents. A null directory makes
						// PromptFileSave fall back to the documents folder.
						if (!pi.PreSaveInfoDone) 
						{
							pi.PreSaveInfoDone = true;
							if (!PreSaveInfo(projectWorkspace, project,ref pi)) 
							{
								return false;
							}
						}
						if (!PromptFileSave((ArrayList)docsEntry.Value, Path.GetDirectoryName(pi.SaveFilePath))) 
						{
							return false;
						}
					}
				}
				// Documents with no project always start from the stored documents folder.
				if (!PromptFileSave(containerDocuments, String.Empty)) 
				{
					return false;
				}
				if (projectWorkspace != null) 
				{
					IDictionaryEnumerator	projectsEnum = groups.GetEnumerator();
					while (projectsEnum.MoveNext())
					{
						DictionaryEntry entry = (DictionaryEntry)projectsEnum.Entry;
						IProject project = (IProject)entry.Key;
						DictionaryEntry docsEntry = (DictionaryEntry)groups[project];
						SaveItem pi = (SaveItem)docsEntry.Key;
						if (!pi.SaveInfoDone) 
						{
							// Both flags are set before the call, so a nested call that meets this
							// SaveItem skips it instead of saving the project again.
							pi.SaveInfoDone = true;
							pi.SaveInfoOk = true;
							pi.SaveInfoOk = PostSaveInfo(projectWorkspace, project,ref pi);
							if (!pi.SaveInfoOk) 
							{
								return false;
							}
						}
					}
					// Only the outermost call reports that the workspace was saved.
					if (_saveDepth == 1) 
						UpdateProjectWorkspaceFinish(projectWorkspace);
				}
				if (closeDocuments) 
				{
					// Documents close in list order and at most once each. The first failure stops
					// the remaining closes. Every success is counted for the window-reactivation
					// check.
					foreach (SaveItem info in items)
					{
						IDocument document = info.Item as IDocument;
						if (document != null && !info.CloseDone) 
						{
							info.CloseDone = true;
							if (!CompleteClosing(document))
							{
								return false;
							}
							_pendingCloseCount++;
						}
					}
					if (projectWorkspace != null) 
					{
						if (saveProjects) 
						{
							// Projects are removed only after all their documents have closed.
							foreach (SaveItem info in items)
							{
								IProject project = info.Item as IProject;
								if (project != null && !info.CloseDone) 
								{
									info.CloseDone = true;
									if (!RemoveProject(projectWorkspace, project))
									{
										return false;
									}
								}
							}
						}
					}
				}
			} 
			finally 
			{
				if (_saveDepth == 1) 
				{
					try 
					{
						// The window is reactivated only when the drop in Count equals the closes
						// counted. Example: 5 documents with 2 closed gives Count 3, and 5 == 3 +
						// 2. If the counts differ, focus is left where the closing left it.
						if(curWindow != null && documentCount == Count + _pendingCloseCount) 
						{
							curWindow.Activate();
						}
						RestoreClientNotification();
					} 
					catch (Exception e) 
					{
						ErrorLogger.LogException(e);
					}
					if (ServiceManager.UIShell.GUIMode == GUIMode.SDI)
						ServiceManager.UIContexts.SetUIContextChangesSuspense(false);
				}
			}
		} 
		finally 
		{
			// Runs on every exit, including the early returns, so the depth and the in-flight list
			// stay balanced.
			_saveDepth--;
			if (_saveDepth == 0)
				_pendingCloseCount = 0;
			foreach (SaveItem item in newItems)
				_closingDocuments.Remove(item);
		}

		return true;
	}

	/// <summary>
	/// Returns false when the service is not an IProjectWorkspace. The workspace may rewrite the
	/// SaveItem's options and target path.
	/// </summary>
	private bool PreSaveInfo(object projectWorkspace, IProject project, ref SaveItem pi) 
	{
		IProjectWorkspace pws = projectWorkspace as IProjectWorkspace;
		if (pws == null)
			return false;
		return pws.PreSaveProject(project, ref pi.SaveOptions, ref pi.SaveFilePath);
	}

	/// <summary>
	/// Same contract as PreSaveInfo, but performs the actual project save.
	/// </summary>
	private bool PostSaveInfo(object projectWorkspace, IProject project, ref SaveItem pi) 
	{
		IProjectWorkspace pws = projectWorkspace as IProjectWorkspace;
		if (pws == null)
			return false;
		return pws.SaveProject(project, ref pi.SaveOptions, ref pi.SaveFilePath);
	}

	private void UpdateProjectWorkspaceFinish(object projectWorkspace) 
	{
		IProjectWorkspace pws = projectWorkspace as IProjectWorkspace;
		if (pws == null)
			return;
		pws.OnWorkspaceSaved();
	}

	/// <summary>
	/// Returns false, which aborts closing, when the service is not an IProjectWorkspace.
	/// </summary>
	private bool RemoveProject(object projectWorkspace, IProject project) 
	{
		IProjectWorkspace pws = projectWorkspace as IProjectWorkspace;
		if (pws == null)
			return false;
		return pws.RemoveProject(project);
	}

	/// <summary>
	/// Registers the built-in document factory, then creates the MRU list. Its change handler
	/// writes it back to the registry. The Shell options are applied before the stored list is
	/// loaded, so the list size is already set.
	/// </summary>
	protected override void InitializeManager()
	{
		base.InitializeManager();
		RegisterDocumentFactory(typeof(DocumentFactory).GUID, new DocumentFactory());
		_mru = new RecentFileList();
		_mru.SetStrictMru(true);
		_mru.AddChangedHandler(new RecentFileList.RecentFileOptionHandler(OnRecentFilesChanged));
		OnOptionsChanged("Shell");
		ServiceManager.Options.OptionsChanged += new OptionsChangedEventHandler(OnOptionsChanged);
		RegistryKey rk = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.RegistryRoot + @"MRU Lists\");
		if (rk != null)
		{
			try
			{
				_mru.QueryMetadata(rk, @"Recent Files");
			}
			finally
			{
				rk.Close();
			}
		}
		// The command handler registry has to be created before any RegisterCommandHandlers call,
		// because that method forwards to it.
		if (ServiceManager.UIShell.GUIMode == GUIMode.SDI)
		{
			_documentTargetsBar = ServiceManager.CommandBars["CRViewMenu"];
			_handler = new CommandHandlerRegistry();
			(ServiceManager.UIShell as IFilterCommands).AddCommandsFilter(this);
			ICommandService cmdService = ServiceManager.Commands;
			_recentItems = new Hashtable();
			int i = 0;
			// Registers RecentFile0, RecentFile1 and so on until the first missing name, and maps
			// each command to its index. For example, nine such commands get indices 0 to 8.
			while ( true)
			{
				ICommand cmd = cmdService.FindCommand("RecentFile" + i, "Standard");
				if (cmd == null)
					break;
				this.RegisterCommandHandlers(cmd.Name, cmd.Group, new CommandHandler(OnRecentFileAction), new CommandHandler(OnRecentFileStatus));
				_recentItems.Add(cmd, i);
				i++;
			}				
			RegisterCommandHandlers("RecentFilesMenu", "Standard", null, new CommandHandler(OnRecentFilesMenuStatus));
		}
	}

	/// <summary>
	/// When the hierarchy is not a project or the item is unresolved, each loaded project is asked
	/// for the moniker, and the first match wins. The project service is consulted only if it is
	/// already loaded. A resolved item's parent hierarchy replaces pHier.
	/// </summary>
	protected override void ResolveMoniker(string mkDocument, ref IHierarchy pHier, ref INode item)
	{
		if (!(pHier is IProject) || item == null)
		{
			if (ServiceManager.IsServiceLoaded(typeof(IProjectService)))
			{
				foreach (IProject project in ServiceManager.Projects.Projects)
				{
					if (project != null)
					{
						item = project.GetItemByMoniker(mkDocument, false);
						if (item != null)
							break;
					}
				}
			}
		}
		if (item != null)
			pHier = item.ParentHierarchy;
	}

	/// <summary>
	/// Only views persisted to an existing rooted file are added to the MRU list.
	/// </summary>
	protected override void OnInsertComplete(int item, object view)
	{
		if (view is IPersistFileFormat)
		{
			IPersistFileFormat persistFileFormat = view as IPersistFileFormat;
			if (Path.IsPathRooted(persistFileFormat.FileName) && File.Exists(persistFileFormat.FileName))
				_mru.AddAsFileName(persistFileFormat.FileName);
		}
		base.OnInsertComplete(item, view);
	}

	/// <summary>
	/// Removal also records the file, so a closed document stays at the top of the recent list.
	/// </summary>
	protected override void OnRemoveComplete(int item, object view)
	{
		if (view is IPersistFileFormat)
		{
			IPersistFileFormat persistFileFormat = view as IPersistFileFormat;
			if (Path.IsPathRooted(persistFileFormat.FileName) && File.Exists(persistFileFormat.FileName))
				_mru.AddAsFileName(persistFileFormat.FileName);
		}
		base.OnRemoveComplete(item, view);
	}

	/// <summary>
	/// A rename or Save As records the new file name.
	/// </summary>
	internal override void OnDocumentMonikerChanged(IDocument window, string oldName)
	{
		if (window is IPersistFileFormat)
		{
			IPersistFileFormat persistFileFormat = window as IPersistFileFormat;
			if (Path.IsPathRooted(persistFileFormat.FileName) && File.Exists(persistFileFormat.FileName))
				_mru.AddAsFileName(persistFileFormat.FileName);
		}
		base.OnDocumentMonikerChanged(window, oldName);
	}

	/// <summary>
	/// Only when the view menu bar exists (SDI) and the document has several views: one command per
	/// view is created, its control is inserted at the view's position, and both are tracked so
	/// OnDocumentRemoved can delete them.
	/// </summary>
	protected override void OnDocumentAdded(IDocument window)
	{
		if (_documentTargetsBar != null && ((ICollection)window.Views).Count > 1)
		{
			ICommandService cmdService = ServiceManager.Commands;

			for (int i = 0; i < ((ICollection)window.Views).Count; i++)
			{
				IDocumentView view = window.Views[i];
				ICommand cmd = cmdService.AddCommand("MenuViewActivateDocumentView" + view.Name,
					"Standard", null, view.Caption, view.Caption,
					view.ImageId, CommandBehaviour.TransactionCommand);
				_currentViews.Add(cmd, view);
				ICommandBarControl cmdBarCtrl = _documentTargetsBar.AddControl(cmd, CommandBarControlType.Button, i);
				_dynamicCommands.Add(cmdBarCtrl);
				this.RegisterCommandHandlers(cmd.Name, cmd.Group,
					new CommandHandler(OnShowViewExec), new CommandHandler(OnShowViewStatus));
			}
		}
		base.OnDocumentAdded(window);
	}

	/// <summary>
	/// Every dynamic view command is removed whichever document closed. The status bar returns to
	/// Ready once no documents remain.
	/// </summary>
	protected override void OnDocumentRemoved(IDocument doc)
	{
		if (((ICollection)ServiceManager.Documents).Count == 0)
			ServiceManager.StatusBar.SetText(GlossaryRes.Ready);
		foreach (ICommandBarControl ctrl in _dynamicCommands)
		{
			_documentTargetsBar.RemoveControl(ctrl);
		}
		_dynamicCommands.Clear();
		ICommandService cmdService = ServiceManager.Commands;
		foreach (ICommand cmd in _currentViews.Keys)
		{
			_handler.UnregisterCommandHandlers(cmd.Name, cmd.Group);
			cmdService.RemoveCommand(cmd); 
		}
		_currentViews.Clear();
		base.OnDocumentRemoved(doc);
	}

	#region Delayed Notification

	/// <summary>
	/// Only the outermost call captures the active document. Nested calls just raise the level.
	/// </summary>
	private void DelayClientNotification()
	{
		if (_suspendLevel == 0)
			_delayedNotification = _active;
		_suspendLevel++;
	}

	/// <summary>
	/// Restoring at level 0 does nothing. The captured document is applied only when the level
	/// returns to 0.
	/// </summary>
	private void RestoreClientNotification()
	{
		if (_suspendLevel > 0)
		{
			_suspendLevel--;
			if (_suspendLevel == 0)
				SetClientNotification(_delayedNotification);
		}
	}

	#endregion

	#region Collection Container

	/// <summary>
	/// Guid.Empty stands for the built-in DocumentFactory.
	/// </summary>
	public override ICollection GetFactoryDialogFilters(Guid factory, FilterUsages fuUsage)
	{
		if (factory == Guid.Empty)
			factory = typeof(DocumentFactory).GUID;
		return base.GetFactoryDialogFilters(factory, fuUsage);
	}

	/// <summary>
	/// Guid.Empty maps to the built-in DocumentFactory, as in GetFactoryDialogFilters.
	/// </summary>
	public override string GetFactoryName(Guid factory)
	{
		if (factory == Guid.Empty)
			factory = typeof(DocumentFactory).GUID;
		return base.GetFactoryName(factory);
	}

	/// <summary>
	/// A null document returns false. Otherwise the single item is saved without closing or
	/// touching projects.
	/// </summary>
	public override bool SaveDocument(IDocument window, Devart.Shell.SaveOptions saveOptions, string mkDocument)
	{
		if (window == null)
			return false;
		ArrayList items = new ArrayList(1);
		items.Add(new SaveItem(window, saveOptions, mkDocument));
		return SaveOrCloseItems(items, saveOptions, false, false);
	}

	/// <summary>
	/// A null collection means every document in this manager.
	/// </summary>
	public override bool SaveDocuments(ICollection windows, Devart.Shell.SaveOptions saveOptions)
	{
		ArrayList items = new ArrayList();
		if (windows != null)
		{
			foreach (IDocument doc in windows)
				items.Add(new SaveItem(doc, saveOptions, null));
		}
		else
		{
			foreach (IDocument doc in InnerList)
				items.Add(new SaveItem(doc, saveOptions, null));
		}
		return SaveOrCloseItems(items, saveOptions, false, false);
	}

	/// <summary>
	/// Returns false for a document that this manager does not hold.
	/// </summary>
	public override bool CloseDocument(IDocument window, Devart.Shell.SaveOptions saveOptions)
	{
		if (window == null || InnerList.IndexOf(window) < 0)
			return false;
		ArrayList items = new ArrayList(1);
		items.Add(new SaveItem(window, saveOptions, null));
		return SaveOrCloseItems(items, saveOptions, true, false);
	}

	/// <summary>
	/// A null collection closes every document. Projects are not closed.
	/// </summary>
	public override bool CloseDocuments(ICollection windows, Devart.Shell.SaveOptions saveOptions)
	{
		ArrayList items = new ArrayList();
		if (windows != null)
		{
			foreach (IDocument doc in windows)
				items.Add(new SaveItem(doc, saveOptions, null));
		}
		else
		{
			foreach (IDocument doc in InnerList)
				items.Add(new SaveItem(doc, saveOptions, null));
		}
		return SaveOrCloseItems(items, saveOptions, true, false);
	}

	public override void Unload()
	{
		(ServiceManager.UIShell as IFilterCommands).RemoveCommandsFilter(this);
		base.Unload();
	}

	#endregion

	#region ITextSearchProvider

	int ITextSearchProvider.ItemCount
	{
		get { return this.Count; }
	}

	/// <summary>
	/// Scans forward from the document after _currentSearchTarget, wrapping to the start, and
	/// returns the first one with a search provider. It returns null on reaching _searchTarget
	/// again. Example with [A,B,C] starting at B: C, then A, then back at B returns null. With
	/// fewer than two documents it returns null.
	/// </summary>
	ITextSearchProvider ITextSearchProvider.NextTarget
	{
		get
		{
			IDocument start = _currentSearchTarget;
			if (this.Count < 2 || start == null)
				return null;

			bool reached = false;
			for (int i = 0; i < this.Count; i++)
			{
				IDocument doc = GetDocument(i);
				if (reached)
				{
					bool hasReturned = doc == _searchTarget;
					ITextSearchProvider tsp = hasReturned ? null : GetSearchProvider(doc);
					_currentSearchTarget = tsp != null ? doc : null;
					if (tsp != null || hasReturned)
						return tsp;
					// Setting i to -1 makes the scan wrap to index 0 after the last document. The
					// scan ends when it returns to _searchTarget. If the start document is
					// missing, the scan stops after one pass.
					if (i == this.Count - 1)
						i = -1;
				}
				else
				{
					// If the start document is the last one, the scan wraps so the documents
					// before it are checked.
					reached = doc == start;
					if (i == this.Count - 1 && reached)
						i = -1;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// The start document comes from the active editor's moniker. If none matches, it falls back to
	/// the active document, except while CompleteClosing runs. The result also seeds NextTarget.
	/// </summary>
	ITextSearchProvider ITextSearchProvider.SearchTarget
	{
		get 
		{
			ITextSearchProvider tsp = ServiceManager.TextEditors.ActiveEditor as ITextSearchProvider;
			_searchTarget = tsp is ISearchable ? FindDocument((tsp as ISearchable).DocumentMoniker) : null;
			if (!_reentrancePrevention && _searchTarget == null && _active != null && _active.Window != null)
			{
				tsp = GetSearchProvider(_active);
				_searchTarget = _active;
			}
			_currentSearchTarget = _searchTarget;
			if (_searchTarget != null && tsp != null)
				return tsp.SearchTarget;
			return null;
		}
	}

	public void SetSearchFilter(string text)
	{
		// no filters here 
	}

	/// <summary>
	/// Uses the active view's control, so a document whose current view does not search returns
	/// null.
	/// </summary>
	private ITextSearchProvider GetSearchProvider(IDocument document) 
	{
		if (document == null || document.Window == null)
			return null;
		ITextSearchProvider tsp = document.Window.ActiveView.Control as ITextSearchProvider;
		if (tsp != null)
			return tsp.SearchTarget;
		return null;
	}

	#endregion

	#region Recent File Management


	#region Commands

	/// <summary>
	/// _currentViews maps each dynamic command to its view. Executing it brings the current
	/// document's window forward and switches to that view.
	/// </summary>
	private void OnShowViewExec(ICommand command, ref CommandStatus status, object param)
	{
		IDocumentView view = _currentViews[command] as IDocumentView;
		if (view == null)
			return;
		IDocument window = GetCurrentDocument();
		if (window == null || window.Window == null)
			return;
		((IWindow)window.Window).Activate();
		window.Window.ActiveView = view;
	}

	/// <summary>
	/// Checks the command whose view is the current document's active view.
	/// </summary>
	private void OnShowViewStatus(ICommand command, ref CommandStatus status, object param)
	{
		IDocumentView view = _currentViews[command] as IDocumentView;
		if (view == null)
			return;
		IDocument window = GetCurrentDocument();
		if (window == null || window.Window == null)
			return;
		command.Checked = (window.Window.ActiveView == view);
	}

	private void OnRecentFilesMenuStatus(ICommand command, ref CommandStatus status, object param)
	{
		command.Enabled = _mru.GetItems().Count > 0;
	}

	/// <summary>
	/// Commands at or beyond the smaller of the MRU count and the numbered count are hidden.
	/// Otherwise the text is "&amp;N name", e.g. index 0 gives "&amp;1 file.sql", with the full
	/// path as the tooltip.
	/// </summary>
	private void OnRecentFileStatus(ICommand command, ref CommandStatus status, object param)
	{
		int index = (int)_recentItems[command];
		if (index >= Math.Min(_mru.GetItems().Count, _numberedItemsCount))
		{
			command.Enabled = true;
			command.Visible = false;
			return;
		}
		String file = _mru.GetItems()[index];
		command.Enabled = true;
		command.Visible = true;
		command.ToolTip = file;
		command.Text = String.Format(CultureInfo.CurrentCulture, "&{0} {1}", index + 1, EncodingDetector.EscapeAmpersands(EncodingDetector.ExtractFilename(file)));
	}

	/// <summary>
	/// Uses the same command-to-index map. Status handling hides commands whose index has no file.
	/// </summary>
	private void OnRecentFileAction(ICommand command, ref CommandStatus status, object param)
	{
		int index = (int)_recentItems[command];
		string file = _mru.GetItems()[index];
		OpenRecentFile(file, null);
	}

	#endregion

	/// <summary>
	/// Each MRU change is written to the registry under "MRU Lists\" and then reported through
	/// ListChanged.
	/// </summary>
	private void OnRecentFilesChanged(object sender, EventArgs e)
	{
		RegistryKey rk = null;
		try
		{
			rk = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.RegistryRoot + @"MRU Lists\");
		}
		catch (Exception ex)
		{
			ErrorLogger.LogException(ex);
		}
		if (rk != null)
		{
			try
			{
				_mru.SaveMetadata(rk, @"Recent Files");
			}
			finally
			{
				rk.Close();
			}
		}
		OnListChanged();
	}

	/// <summary>
	/// The list keeps three times the numbered count. For example, MruItemsCount 10 keeps 30 files,
	/// numbers 10 in the menu, and RecentFiles returns all 30.
	/// </summary>
	private void OnOptionsChanged(string page)
	{
		if (page == "Shell")
		{
			_numberedItemsCount = (int)ServiceManager.Options.GetValue(page, "MruItemsCount");
			_mru.SetSize(_numberedItemsCount * 3);
		}
	}

	/// <summary>
	/// dirPath is the starting folder for new documents. An empty or missing one is replaced by the
	/// documents folder. In that case the directory last used, which PromptSaveInfo updates by ref,
	/// is stored back when done. Non-document items are skipped, and the first failure stops the
	/// loop.
	/// </summary>
	private bool PromptFileSave(IList itemList, string dirPath)
	{
		bool restoreDirectory = false;
		if (string.IsNullOrEmpty(dirPath) || !Directory.Exists(dirPath)) 
		{
			dirPath = GetDocumentsFolder();
			restoreDirectory = true;
		}
		try 
		{
			foreach (SaveItem info in itemList)
			{
				IDocument doc = info.Item as IDocument;
				if (doc != null)
				{
					if (!info.SaveInfoDone)
					{
						info.SaveInfoDone = true;
						// The flags are set before prompting, so a nested call meeting this item
						// skips it and treats it as successful.
						info.SaveInfoOk = true;
						info.SaveInfoOk = PromptSaveInfo(doc, info.SaveOptions, info.SaveFilePath, ref dirPath);
					}
					if (!info.SaveInfoOk)
						return false;
				}
			}
		}
		finally 
		{
			if(restoreDirectory)
				SetDocumentsFolder(dirPath);
		}
		return true;
	}

	/// <summary>
	/// Saves one document by its SaveOptions, showing the save dialog when needed. Returns false on
	/// cancel or abort. A document already being saved higher up the call stack returns true at
	/// once, so re-entry cannot prompt twice.
	/// </summary>
	private bool PromptSaveInfo(IDocument document, Devart.Shell.SaveOptions saveOptions, string saveFilePath, ref string dirPath) 
	{
		if (document == null)
		{
			throw new ArgumentException("Document cannot be null.");
		}
		if (_storedDocumentsForSave.Contains(document))
			return true;

		_storedDocumentsForSave.Add(document);
		try
		{
			string oldName = document.Moniker;
			IPersistFileFormat ppf = document as IPersistFileFormat;
			// A new file-backed document with no target is placed in dirPath under its current
			// file name, e.g. C:\Work plus Untitled1.sql gives C:\Work\Untitled1.sql.
			if (ppf != null && document.IsNew && string.IsNullOrEmpty(saveFilePath))
			{
				saveFilePath = Path.Combine(dirPath, Path.GetFileName(document.Moniker));
			}
			if (saveOptions == SaveOptions.NoSave)
			{
				return true;
			}
			// A plain Save of an unmodified, existing document does nothing.
			if (saveOptions == SaveOptions.Save && !document.Modified && !document.IsNew )
			{
				return true;
			}
			// This check may also change the options and the target path.
			if (IsDocumentSavingCancelled(document, ref saveOptions, ref saveFilePath))
			{
				return false;
			}


			bool saveIt;
			// Documents that are not file-backed, or virtual ones not being saved as, save
			// themselves only when modified or with ForceSave.
			if (ppf == null || (document.Virtual && (saveOptions != SaveOptions.SaveAs)))
			{
				if (document.Modified || saveOptions == SaveOptions.ForceSave)
				{
					try
					{
						document.Save();
					}
					catch(OperationAbortedException) 
					{
						return false;
					}
				}
			}
			else	
			{
				// A dialog is needed for SaveAs, or for a new document with no path or with a
				// plain Save. Example: a new document with a path and ForceSave is written with no
				// dialog.
				saveIt = (document.IsNew && (string.IsNullOrEmpty(saveFilePath) || saveOptions == SaveOptions.Save)) || saveOptions == SaveOptions.SaveAs;
				// An existing read-only file offers three buttons. Button 0 switches to the save
				// dialog, button 1 clears the attribute and overwrites, and anything else cancels.
				if (!saveIt && !document.IsNew && File.Exists(ppf.FileName))
				{
					FileAttributes attributes = File.GetAttributes(ppf.FileName);
					document.ReadOnly = (attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
					if (document.ReadOnly)
					{
						string message = string.Format(CultureInfo.CurrentCulture, StringsRes.SaveReadOnlyFileText,
							document.Name, ServiceManager.Shell.ApplicationName);
						int result = ServiceManager.Messages.ShowCustomMessage(null, message,
							StringsRes.SaveReadOnlyFileCaption, MessageStrings.SaveReadOnlyFileLinkText,
							new string[] {GlossaryRes.SaveAsButton, GlossaryRes.OverwriteButton, GlossaryRes.CancelButton},
							0, 2, MessageBoxIcon.Warning);
						if (result == 0)
							saveIt =  true;
						else if (result == 1)
						{
							EncodingDetector.ClearReadOnly(ppf.FileName);
							document.ReadOnly = false;
						}
						else
						{
							// if the user has chosen to cancel get out
							return false;
						}
					}
				}
				int formatIndex = -1;
				Encoding encoding = null;
				ISupportEncoding etp = ppf as ISupportEncoding;
				if (etp != null)
					encoding = etp.Encoding;
				if (saveIt)
				{
					if (!DoSaveDialog(document, ppf, ref saveFilePath, ref formatIndex, ref encoding, (etp != null)))
					{
						return false;
					}
				}
				// The file leaves file-change tracking for the write. The finally block adds
				// ppf.FileName back, which may be the new name, even when the save aborts.
				ServiceManager.FileChange.RemoveFile(ppf.FileName);
				try 
				{
					if(etp != null)
						etp.Encoding = encoding;
					// With no target path, the document is written over its old moniker.
					string filename = string.IsNullOrEmpty(saveFilePath) ? oldName : saveFilePath;
					ppf.Save(filename, formatIndex, false);
				}
				catch(OperationAbortedException) 
				{
					return false;
				}
				finally 
				{
					ServiceManager.FileChange.AddFile(ppf.FileName);
				}
				// The saved document's folder becomes the default for the next new document in the
				// batch and is what PromptFileSave stores.
				dirPath = Path.GetDirectoryName(document.Moniker);
			}
			try 
			{
				// Raised after every real save, so the MRU list records the file even when the
				// name did not change.
				OnDocumentMonikerChanged(document, oldName);
			} 
			catch(OperationAbortedException) 
			{
				return false;
			}
		}
		finally 
		{
			// The re-entry guard is cleared on every exit path.
			_storedDocumentsForSave.Remove(document);
		}
		return true;
	}

	/// <summary>
	/// The filter list starts with the any-file filter, and the persistence object appends its
	/// formats and may choose formatIndex. An out-of-range index falls back to 0. The dialog's
	/// FilterIndex is 1-based, so 1 is added on the way in and subtracted on the way out. Results
	/// are written back only on OK.
	/// </summary>
	private bool DoSaveDialog(IDocument document, IPersistFileFormat persistence, 
		ref string saveFilePath, ref int formatIndex, ref Encoding encoding,
		bool showEncodingSwitch)
	{
		List<string> filterItems = new List<string>();
		filterItems.Add(GlossaryRes.AnyFileFilter);
		try
		{
			persistence.GetFormatList(filterItems, ref formatIndex);
			if (filterItems.Count == 0)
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
		if (formatIndex < 0 || formatIndex >= filterItems.Count)
			formatIndex = 0;
		if (string.IsNullOrEmpty(saveFilePath))
			saveFilePath = persistence.FileName;

		_supportedExtensions = new Dictionary<int, string[]>();
		// Each filter's pattern part, after the last '|', is lowercased, split on ';' and stripped
		// of leading '*'. For example "*.sql;*.txt" becomes [".sql", ".txt"] and "*.*" becomes
		// [".*"].
		for (int i = 0; i < filterItems.Count; i++)
		{
			string item = filterItems[i];
			int index = item.LastIndexOf('|');
			item = item.Substring(index + 1, item.Length - index - 1).ToLower();
			string[] extArray = item.Split(';');
			string[] exts = new string[extArray.Length];
			for (int j = 0; j < extArray.Length; j++)
				exts[j] = extArray[j].TrimStart('*');
			_supportedExtensions.Add(i, exts);
		}

		string filters = string.Join("|", filterItems.ToArray());
		FileOpenDialog dlg = new FileOpenDialog();
		dlg.ShowEncodingSwitch = showEncodingSwitch;
		dlg.ShowFeaturesButton = false;
		dlg.BeforeSaving += new CancelEventHandler(OnSaveDialogBeforeSaving);
		dlg.Filter = filters;
		dlg.InitialDirectory = Path.GetDirectoryName(saveFilePath);
		// The built-in overwrite prompt is off because OnSaveDialogBeforeSaving asks instead.
		dlg.OverwritePrompt = false;
		dlg.FilterIndex = formatIndex + 1;
		dlg.FileName = saveFilePath;
		dlg.DefaultExt = "";
		dlg.CreateEntryFolder = true;
		dlg.Encoding = encoding;

		// _savingDocument and _supportedExtensions are valid only while the dialog is open, which
		// is when OnSaveDialogBeforeSaving reads them.
		_savingDocument = document;
		IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
		if (windowService != null)
			windowService.EnterModalMode(IntPtr.Zero);
		DialogResult result;
		try 
		{
			result = dlg.ShowDialog((windowService != null) ? windowService.DialogOwner : ServiceManager.MainWindow);
		} 
		finally 
		{
			if (windowService != null)
				windowService.LeaveModalMode();
		}
		_savingDocument = null;
		_supportedExtensions.Clear();
		_supportedExtensions = null;
		if (result != DialogResult.OK)
		{
			return false;
		}
		saveFilePath = dlg.FileName;
		formatIndex = dlg.FilterIndex - 1;
		encoding = dlg.Encoding;
		return true;
	}

	/// <summary>
	/// Adjusts the chosen name to the selected filter's first extension, then cancels the save for
	/// a read-only file or a name already open in another document, and otherwise asks before
	/// overwriting an existing file.
	/// </summary>
	private void OnSaveDialogBeforeSaving(object sender, CancelEventArgs e)
	{
		FileOpenDialog dlg = (FileOpenDialog)sender;
		string fileName = dlg.FileName;
		string[] fileExtensions = null;
		_supportedExtensions.TryGetValue(dlg.FilterIndex - 1, out fileExtensions);
		if (fileExtensions != null && fileExtensions.Length > 0) {
			string fileExtension = string.Empty;
			string fileExtensionNew = string.Empty;
			fileExtensionNew = fileExtensions[0];
			// Filters such as ".*" contain '*' and leave the name alone. Example with a .sql
			// filter: "report" becomes "report.sql", and "report.bak", which is in no filter,
			// becomes "report.bak.sql".
			if (!fileExtensionNew.Contains("*"))
			{
				fileExtension = Path.GetExtension(fileName).ToLowerInvariant();
				if (string.IsNullOrEmpty(fileExtension))
				{
					fileName += fileExtensionNew;
				}
				else if (fileExtensionNew != fileExtension)
				{
					bool supportedExtension = false;
					foreach (string[] exts in _supportedExtensions.Values)
					{
						if (Array.IndexOf<string>(exts, fileExtension) >= 0)
						{
							supportedExtension = true;
							break;
						}
					}
					if (!supportedExtension)
					{
						fileName += fileExtensionNew;
					}
					else if (!ServiceManager.Shell.InitParameters.Features.EnableSaveDialogFilterVSBehaviour)
					{
						fileName = fileName.Substring(0, fileName.Length - fileExtension.Length) + fileExtensionNew;
					}
				}
			}
		}

		dlg.FileName = fileName;
		if (File.Exists(fileName))
		{
			FileAttributes attributes = File.GetAttributes(fileName);
			if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				ServiceManager.Messages.ShowWarning(null, ShellSR.CannotSaveReadOnlyFile, fileName);
				e.Cancel = true;
				return;
			}
		}
		foreach (IDocument doc in this)
		{
			// Monikers are compared case-insensitively, and the document being saved is skipped so
			// it can be saved over its own file.
			if ((doc != _savingDocument) && (String.Compare(doc.Moniker, fileName, true) == 0))
			{
				ServiceManager.Messages.ShowWarning(null, ShellSR.FileInUse);
				e.Cancel = true;
				return;
			}
		}
		e.Cancel = File.Exists(fileName) &&
			(!ServiceManager.Messages.AskQuestionFormatted(null, ShellSR.AskFileOverwrite, fileName));
	}

	/// <summary>
	/// Returns false without closing when IsDocumentOpened reports true. Otherwise it notifies the
	/// document and its window, removes it, and disposes it. _reentrancePrevention stops
	/// SearchTarget from falling back to the active document meanwhile.
	/// </summary>
	private bool CompleteClosing(IDocument document)
	{
		if (IsDocumentOpened(document))
			return false;
		_reentrancePrevention = true;
		try 
		{
			document.OnClose();
			if (document.Window != null)
			{
				document.Window.OnDocumentClosed();
			}
			RemoveWindow(document);
			((IDisposable)document).Dispose();
		} 
		catch(OperationAbortedException) 
		{
			return false;
		}
		finally 
		{
			_reentrancePrevention = false;
		}
		return true;
	}
	#endregion

	string ICommandTarget.ShortcutContext
	{
		get { return string.Empty; }
	}

	/// <summary>
	/// Forwards to the handler registry, which InitializeManager creates only in SDI mode.
	/// </summary>
	public void RegisterCommandHandlers(string name, string grpName,
		CommandHandler execHandler, CommandHandler statusHandler)
	{
		_handler.RegisterCommandHandlers(name, grpName, execHandler, statusHandler);
	}

	/// <summary>
	/// Command status queries are delegated to the same registry.
	/// </summary>
	public CommandStatus UpdateCommand(ICommand cmd, object param)
	{
		return _handler.UpdateCommand(cmd, param);
	}

	public CommandStatus InvokeCommand(ICommand cmd, object param)
	{
		return _handler.InvokeCommand(cmd, param);
	}

	/// <summary>
	/// Returns a new array, so callers get a snapshot of the full MRU list rather than only the
	/// numbered part.
	/// </summary>
	string[] IRecentFileProvider.RecentFiles
	{
		get
		{
			String[] fileArray = new String[_mru.GetItems().Count];
			_mru.GetItems().CopyTo(fileArray, 0);
			return fileArray;
		}
	}

	/// <summary>
	/// A path that no longer exists is reported and removed from the MRU list instead of being
	/// opened.
	/// </summary>
	public void OpenRecentFile(String path, string group)
	{
		if (!File.Exists(path))
		{
			ServiceManager.Messages.ShowError(null, ShellSR.InvalidRecentFile, path);
			_mru.RemoveAsFileName(path);
			return;
		}
		ServiceManager.UIShell.OpenEditor(path, group, Guid.Empty, null, null, null);
	}

	/// <summary>
	/// Synchronized accessors lock on this instance while the handler list changes.
	/// </summary>
	event EventHandler IRecentFileProvider.ListChanged
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { _listChanged += value; }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { _listChanged -= value; }
	}

	/// <summary>
	/// Raised after each MRU change has been written to the registry.
	/// </summary>
	private void OnListChanged()
	{
		if (_listChanged != null)
			_listChanged(this, EventArgs.Empty);
	}
}
