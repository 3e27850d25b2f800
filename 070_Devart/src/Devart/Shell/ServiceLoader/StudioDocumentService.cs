/*
 * Saves and closes open documents and their projects, and also feeds the recent-files list, builds
 * per-view menu commands and enumerates text-search targets. The public save and close methods
 * wrap each document in an OpenedItem record and pass the list to SaveOpenedItems. That method
 * groups records by owning project and, when closing, asks which items to save in one dialog. It
 * then saves project documents, then loose documents, then projects, and finally closes documents
 * and removes projects. Nested save calls share pendingItems, saveNestingLevel and savingDocuments
 * so the same item is not prompted, saved or closed twice. Only the outermost call batches
 * active-document changes and garbage collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;

namespace Devart.Shell.ServiceLoader
{
   /// <summary>
   /// Implements IDocumentService interface.
   /// </summary>
   internal class StudioDocumentService : AbstractDocumentService, ITextSearchProviderEx, ICommandTarget
   {
      /// <summary>
      /// View menu command bar, fetched only outside VS extension mode; while it is null,
      /// OnDocumentActivated builds no per-view commands.
      /// </summary>
      private ICommandBar recentItemsMenu;
      /// <summary>
      /// Holds the command handler registrations used by the ICommandTarget members; it is created
      /// only in Initialize outside VS extension mode.
      /// </summary>
      private CommandTargetHelper commandTargetHelper;
      /// <summary>
      /// Null in VS extension mode or when the registered service is not a RecentFilesService;
      /// InsertFileToRecentDocuments then does nothing.
      /// </summary>
      private RecentFilesService recentFilesService;
      private RecentFilesMenuHandler recentFilesHandler;
      /// <summary>
      /// Document whose Save As dialog is open; HandleFileOk uses it to leave this document out of
      /// the "file in use" check.
      /// </summary>
      private IDocument savingDocument;
      /// <summary>
      /// Maps each zero-based filter index to its lowercase extensions with leading asterisks
      /// stripped; it exists only while ShowSaveAsDialog has its dialog open.
      /// </summary>
      private Dictionary<int, string[]> refExtList;
      /// <summary>
      /// Depth of SaveOpenedItems calls in progress; only level 1 suspends updates and notifies the
      /// workspace.
      /// </summary>
      private int saveNestingLevel;
      /// <summary>
      /// Set when CollectGarbage runs during an update batch, so that EndUpdate runs the collection
      /// once the batch ends.
      /// </summary>
      private bool collectPending;
      /// <summary>
      /// Cursor of the search walk served through SearchTarget and NextTarget; null means no walk
      /// has started, and Reset sets it back to null.
      /// </summary>
      private System.Collections.Generic.IEnumerator<ITextSearchProvider> searchableWindowEnumerator;
      /// <summary>
      /// Maps each per-view menu command to the IDocumentView it activates; it is filled on
      /// activation and emptied on deactivation.
      /// </summary>
      private Hashtable commandViewInfo = new Hashtable();
      private List<ICommandBarControl> createdControls = new List<ICommandBarControl>();
      /// <summary>
      /// Documents currently inside SaveDocumentItem; a re-entrant save of the same document
      /// returns true without saving again.
      /// </summary>
      private List<IDocument> savingDocuments = new List<IDocument>();
      /// <summary>
      /// Records owned by the SaveOpenedItems calls in progress; nested calls reuse them so their
      /// prompted, saved and closed flags carry over.
      /// </summary>
      private List<OpenedItem> pendingItems = new List<OpenedItem>();

      public StudioDocumentService()
      {
      }

      /// <summary>
      /// Linear scan of pendingItems for the record wrapping the given item; returns the first
      /// match, or null.
      /// </summary>
      private OpenedItem FindOpenedItem(object item)
      {
         foreach (OpenedItem openedItem in pendingItems)
            if (openedItem.Item == item)
               return openedItem;
         return null;
      }

      /// <summary>
      /// Runs in phases: reuse known records, group records by project, prompt (close only),
      /// pre-save projects and save their documents, save loose documents, save projects, then
      /// close documents and remove projects. Returns false as soon as a step is cancelled or
      /// fails, and true otherwise. The caller's list is changed in place: records are replaced,
      /// project records are inserted or removed, and the active document is moved to the end.
      /// </summary>
      internal bool SaveOpenedItems(IList<OpenedItem> openedItems, SaveOptions saveOption, bool close, bool closeProjects, Action PreSaveProjectAction = null)
      {
         // Nothing to do counts as success, and the nesting level is left untouched.
         if (openedItems == null || openedItems.Count == 0)
            return true;
         // Incremented before any work; the outer finally always decrements it, including on early
         // returns.
         saveNestingLevel++;
         List<OpenedItem> temporaryOpenedItems = new List<OpenedItem>();
         // Records already owned by an outer call replace the caller's new ones. Records not yet
         // known are tracked in pendingItems only for the length of this call.
         for (int i = 0; i < openedItems.Count; i++)
         {
            OpenedItem openedItem = openedItems[i];
            OpenedItem knownOpenedItem = FindOpenedItem(openedItem.Item);
            if (knownOpenedItem == null)
               temporaryOpenedItems.Add(openedItem);
            else
               openedItems[i] = knownOpenedItem;
         }
         pendingItems.AddRange(temporaryOpenedItems);
         try
         {
            List<OpenedItem> loadedItems = new List<OpenedItem>();
            Dictionary<IProject, KeyValuePair<OpenedItem, List<OpenedItem>>> projectMap = new Dictionary<IProject, KeyValuePair<OpenedItem, List<OpenedItem>>>();
            // Grouping pass: projectMap maps each project to its own record plus the records of
            // its documents, and records with no project go to loadedItems.
            for (int i = 0; i < openedItems.Count; i++)
            {
               OpenedItem openedItem = openedItems[i];

               IProject project = openedItem.Item as IProject;
               IDocument document = openedItem.Item as IDocument;

               // Closing notification is sent once per record. A handler may change SaveOption
               // through the ref, or cancel by throwing OperationCanceledException.
               if (close)
               {
                  try
                  {
                     if (!openedItem.IsClosingNotified)
                     {
                        openedItem.IsClosingNotified = true;
                        if (closeProjects && project != null)
                           project.OnClosing(ref openedItem.SaveOption);
                        if (document != null)
                           document.OnClosing(ref openedItem.SaveOption);
                     }
                  }
                  catch (OperationCanceledException)
                  {
                     return false;
                  }
               }

               // A document whose item's parent hierarchy is a project is grouped under the
               // project taken from document.Hierarchy.
               if (document != null && document.Item != null && document.Item.ParentHierarchy is IProject)
                  project = document.Hierarchy as IProject;

               if (project != null)
               {
                  KeyValuePair<OpenedItem, List<OpenedItem>> projectCounterPart;
                  // The first record seen for a project is its key. For a document, a LeaveAsIs
                  // project record is inserted at index 0 and i is advanced so the current record
                  // keeps its place. Example: [docA] becomes [P*, docA], and i moves from 0 to 1.
                  if (!projectMap.ContainsKey(project))
                  {
                     //insert project to list before current index
                     OpenedItem keyProject = null;
                     //project can come into project group without document
                     if (document == null)
                        keyProject = openedItem;
                     else
                     {
                        keyProject = new OpenedItem(project, SaveOptions.LeaveAsIs, null);
                        openedItems.Insert(0, keyProject);
                        i++;
                     }
                     projectCounterPart = new KeyValuePair<OpenedItem, List<OpenedItem>>(keyProject, new List<OpenedItem>());
                     projectMap[project] = projectCounterPart;
                  }
                  else
                     projectCounterPart = projectMap[project];

                  if (document != null)
                     projectCounterPart.Value.Add(openedItem);
                  else
                     if (projectCounterPart.Key != openedItem)
                  {
                     openedItems.Remove(projectCounterPart.Key);
                     i--;
                     projectCounterPart = new KeyValuePair<OpenedItem, List<OpenedItem>>(openedItem, projectCounterPart.Value);
                     projectMap[project] = projectCounterPart;
                  }
               }
               else
               {
                  loadedItems.Add(openedItem);
               }
            }
            // The prompt phase runs only when closing; a plain save goes straight to saving with
            // each record's own option.
            if (close)
            {
               using (SavePromptForm sdlg = new SavePromptForm())
               {
                  sdlg.AllowSelectItems = false;
                  // The Cancel button is hidden when the caller passes the SuppressCancel flag.
                  sdlg.ShowCancelButton = ((saveOption & SaveOptions.SuppressCancel) == 0);

                  System.Collections.ArrayList itemsToSave = new System.Collections.ArrayList();
                  bool haveProjectsOrDocuments = false;
                  foreach (IProject project in projectMap.Keys)
                  {
                     KeyValuePair<OpenedItem, List<OpenedItem>> projectCounterPart = projectMap[project];
                     OpenedItem projectItem = projectCounterPart.Key;
                     // Options are masked with SaveOptions.Mask before being compared against the
                     // plain modes, so flag bits do not affect the comparison.
                     SaveOptions projectSaveOption = projectItem.SaveOption & SaveOptions.Mask;

                     // && binds tighter than ||, so SaveAs always qualifies, while PromptToSave
                     // qualifies only for a new or modified project.
                     bool projectIsNewOrModified = (project.IsNew || project.Modified) &&
                        projectSaveOption == SaveOptions.PromptToSave || projectSaveOption == SaveOptions.SaveAs;
                     bool projectOrDocumentSelected = false;

                     List<OpenedItem> documents = projectCounterPart.Value;
                     documents.Sort(new OpenedItemComparer());
                     foreach (OpenedItem docOpenedItem in documents)
                     {
                        // IsPrompted keeps a record from being listed again by a nested or later
                        // pass over the same shared record.
                        if (!docOpenedItem.IsPrompted)
                        {
                           docOpenedItem.IsPrompted = true;
                           IDocument document = ((IDocument)docOpenedItem.Item);
                           SaveOptions documentSaveOption = docOpenedItem.SaveOption & SaveOptions.Mask;
                           // ForceConformToDefault lists every unprompted document. Otherwise a
                           // document is listed when it is modified with PromptToSave, or when its
                           // option is SaveAs.
                           if ((((saveOption & SaveOptions.ForceConformToDefault) != 0) ||
                               (document.Modified && documentSaveOption == SaveOptions.PromptToSave || documentSaveOption == SaveOptions.SaveAs)))
                           {
                              // The project row is added only once, just before its first listed
                              // document.
                              if (!projectOrDocumentSelected)
                              {
                                 sdlg.AddItem(projectItem, false,
                                    projectSaveOption != SaveOptions.LeaveAsIs && !projectItem.IsPrompted);
                                 projectItem.IsPrompted = true;
                                 itemsToSave.Add(projectItem);
                                 projectOrDocumentSelected = true;
                                 haveProjectsOrDocuments = true;
                              }
                              sdlg.AddItem(docOpenedItem, true, true);
                              itemsToSave.Add(docOpenedItem);
                           }
                        }
                     }
                     // A project that needs saving gets its own row even when none of its
                     // documents is listed.
                     if (projectIsNewOrModified && !projectOrDocumentSelected)
                     {
                        sdlg.AddItem(projectItem, false, true);
                        itemsToSave.Add(projectItem);
                        haveProjectsOrDocuments = true;
                     }
                  }
                  bool groupAdded = false;
                  loadedItems.Sort(new OpenedItemComparer());
                  foreach (OpenedItem openedItem in loadedItems)
                  {
                     if (!openedItem.IsPrompted)
                     {
                        openedItem.IsPrompted = true;
                        SaveOptions openedItemSaveOption = openedItem.SaveOption & SaveOptions.Mask;
                        IDocument loadedDocument = (IDocument)openedItem.Item;
                        if (((saveOption & SaveOptions.ForceConformToDefault) != 0) ||
                           ((loadedDocument.IsNew || loadedDocument.Modified) &&
                           openedItemSaveOption == SaveOptions.PromptToSave || openedItemSaveOption == SaveOptions.SaveAs))
                        {
                           // A single Miscellaneous Files heading row is added, and only when
                           // project rows exist.
                           if (!groupAdded & haveProjectsOrDocuments)
                           {
                              sdlg.AddItem(ShellSR.MiscellaneousFiles, false, true);
                              groupAdded = true;
                           }
                           sdlg.AddItem(openedItem, haveProjectsOrDocuments, true);
                           itemsToSave.Add(openedItem);
                        }
                     }
                  }
                  if (itemsToSave.Count > 0)
                  {
                     DialogResult result = sdlg.ShowDialog(ServiceManager.MainWindow);

                     // Cancel aborts the whole operation before anything is saved or closed.
                     if (result == DialogResult.Cancel)
                        return false;
                     // Every listed item is reset to LeaveAsIs, and only the items selected after
                     // Yes get PromptToSave back. A No answer therefore saves none of the listed
                     // items, while unlisted items keep their options.
                     foreach (OpenedItem item in itemsToSave)
                     {
                        item.SaveOption = SaveOptions.LeaveAsIs;
                     }
                     if (result == DialogResult.Yes)
                     {
                        foreach (SaveItem item in sdlg.GetSelectedItems())
                           if (item.Item is OpenedItem)
                              ((OpenedItem)item.Item).SaveOption = SaveOptions.PromptToSave;
                     }
                  }
               }
            }
            // Only the outermost call batches active-document changes and, outside VS extension
            // mode, suspends UI-context changes.
            if (saveNestingLevel == 1)
            {
               BeginUpdate();
               if (ServiceManager.Shell.IdeType != IdeType.VSExtension)
                  ServiceManager.UIContexts.SetUIContextChangesSuspense(true);
            }
            try
            {
               // The service is kept as object; the helper methods below cast it to
               // IProjectWorkspace and report failure if the cast fails.
               object projectWorkspace = ServiceManager.TryGetService<IProjectService>();
               if (projectWorkspace != null)
               {
                  foreach (IProject project in projectMap.Keys)
                  {
                     KeyValuePair<OpenedItem, List<OpenedItem>> keyPair = projectMap[project];
                     OpenedItem projOpenedItem = keyPair.Key;
                     // Pre-save runs once per project record and may change the record's
                     // SaveOption and Path. The resulting project path gives the default directory
                     // for the project's new documents.
                     if (!projOpenedItem.IsPreSaved)
                     {
                        projOpenedItem.IsPreSaved = true;
                        if (!PreSaveProject(projectWorkspace, project, ref projOpenedItem))
                           return false;
                     }
                     if (!SaveDocumentItems(keyPair.Value, Path.GetDirectoryName(projOpenedItem.Path)))
                        return false;
                  }
               }
               // An empty directory makes SaveDocumentItems fall back to
               // RegUtils.DefaultFileDirectory.
               if (!SaveDocumentItems(loadedItems, string.Empty))
                  return false;

               if (projectWorkspace != null)
               {
                  foreach (IProject project in projectMap.Keys)
                  {
                     KeyValuePair<OpenedItem, List<OpenedItem>> kp = projectMap[project];
                     OpenedItem projOpenedItem = kp.Key;
                     // IsSaved and a provisional SaveSucceeded are set before the save, so a
                     // re-entrant call does not save again. The real result then overwrites
                     // SaveSucceeded.
                     if (!projOpenedItem.IsSaved)
                     {
                        projOpenedItem.IsSaved = true;
                        projOpenedItem.SaveSucceeded = true;

                        projOpenedItem.SaveSucceeded = SaveProject(projectWorkspace, project, ref projOpenedItem);
                        if (!projOpenedItem.SaveSucceeded)
                           return false;
                     }
                  }
                  if (saveNestingLevel == 1)
                     NotifyWorkspaceSaved(projectWorkspace);
               }

               if (close)
               {
                  // The caller's action runs after all saving and before any document is closed.
                  if (PreSaveProjectAction != null)
                  {
                     PreSaveProjectAction();
                  }

                  // The active document is moved to the end so it is closed last. The break right
                  // after changing the list keeps the foreach from advancing over a modified list.
                  foreach (OpenedItem openedItem in openedItems)
                  {
                     IDocument doc = openedItem.Item as IDocument;
                     if (doc != null && ServiceManager.Documents.ActiveDocument == doc)
                     {
                        openedItems.Remove(openedItem);
                        openedItems.Add(openedItem);
                        break;
                     }
                  }
                  // IsClosed is set before closing so that nested calls skip this document; a
                  // failed or cancelled close stops the loop with false.
                  foreach (OpenedItem openedItem in openedItems)
                  {
                     IDocument document = openedItem.Item as IDocument;
                     if ((document != null) && (!openedItem.IsClosed))
                     {
                        openedItem.IsClosed = true;
                        if (!CloseDocumentItem(document))
                           return false;
                     }
                  }

                  // Projects are removed only when closeProjects is set and a project service
                  // exists.
                  if (projectWorkspace != null & closeProjects)
                  {
                     foreach (OpenedItem openedItem in openedItems)
                     {
                        IProject project = openedItem.Item as IProject;
                        if ((project != null) && (!openedItem.IsClosed))
                        {
                           openedItem.IsClosed = true;
                           if (!RemoveProject(projectWorkspace, project))
                              return false;
                        }
                     }
                  }
               }
            }
            finally
            {
               // An exception from EndUpdate is traced and swallowed, so UI-context suspension is
               // still lifted.
               if (saveNestingLevel == 1)
               {
                  try
                  {
                     EndUpdate();
                  }
                  catch (Exception ex)
                  {
                     Tracer.WriteException(ex);
                  }
                  if (ServiceManager.Shell.IdeType != IdeType.VSExtension)
                     ServiceManager.UIContexts.SetUIContextChangesSuspense(false);
               }
            }
         }
         finally
         {
            // Runs on every exit path: the nesting level drops, and this call's own records leave
            // pendingItems.
            saveNestingLevel--;

            foreach (OpenedItem temporaryOpenedItem in temporaryOpenedItems)
            {
               pendingItems.Remove(temporaryOpenedItem);
            }
         }
         return true;
      }

      /// <summary>
      /// Lets the workspace prepare the project, possibly changing the record's SaveOption and Path
      /// through the refs; returns false if the object is not an IProjectWorkspace.
      /// </summary>
      private bool PreSaveProject(object projectWorkspace, IProject project, ref OpenedItem openedItem)
      {
         IProjectWorkspace ws = projectWorkspace as IProjectWorkspace;
         if (ws == null) return false;
         return ws.PreSaveProject(project, ref openedItem.SaveOption, ref openedItem.Path);
      }

      /// <summary>
      /// Saves the project through the workspace, which may update the record's SaveOption and
      /// Path; returns false if the object is not an IProjectWorkspace.
      /// </summary>
      private bool SaveProject(object projectWorkspace, IProject project, ref OpenedItem openedItem)
      {
         IProjectWorkspace ws = projectWorkspace as IProjectWorkspace;
         if (ws == null) return false;
         return ws.SaveProject(project, ref openedItem.SaveOption, ref openedItem.Path);
      }

      /// <summary>
      /// Tells the workspace that saving is done; it is called only by the outermost save.
      /// </summary>
      private void NotifyWorkspaceSaved(object projectWorkspace)
      {
         IProjectWorkspace ws = projectWorkspace as IProjectWorkspace;
         if (ws == null) return;
         ws.OnWorkspaceSaved();
      }

      /// <summary>
      /// Removes the project through the workspace; a false result stops the close loop in
      /// SaveOpenedItems.
      /// </summary>
      private bool RemoveProject(object projectWorkspace, IProject project)
      {
         IProjectWorkspace ws = projectWorkspace as IProjectWorkspace;
         if (ws == null) return false;
         return ws.RemoveProject(project);
      }

      /// <summary>
      /// Outside VS extension mode this fetches the view menu, creates the command helper,
      /// registers this object as a command filter and wires the recent-files menu handler. In VS
      /// extension mode these fields all stay null.
      /// </summary>
      protected override void Initialize()
      {
         base.Initialize();
         if (ServiceManager.Shell.IdeType != IdeType.VSExtension)
         {
            recentItemsMenu = ServiceManager.CommandBars["CRViewMenu"];
            commandTargetHelper = new CommandTargetHelper();
            ((IFilterCommands)ServiceManager.UIShell).AddCommandsFilter(this);

            recentFilesService = ServiceManager.GetService<IRecentFilesService>() as RecentFilesService;
            if (recentFilesService != null)
            {
               recentFilesHandler = new RecentFilesMenuHandler(recentFilesService, commandTargetHelper);
            }
         }
      }

      /// <summary>
      /// When the hierarchy is not a project or no item is known, the loaded projects are searched
      /// by moniker and the first match wins. Any found item then supplies the hierarchy; without
      /// one, the hierarchy is left as passed.
      /// </summary>
      protected override void VerifyDocumentHierarchy(string path, ref IHierarchy hier, ref INode item)
      {
         if (((!(hier is IProject))) || (item == null))
         {
            if (ServiceManager.IsServiceLoaded<IProjectService>())
            {
               foreach (IProject project in ServiceManager.Projects.Projects)
               {
                  if (project != null)
                  {
                     item = project.GetItemByMoniker(path, false);
                     if (item != null)
                        break;
                  }
               }
            }
         }
         if (item != null)
            hier = item.ParentHierarchy;
      }

      /// <summary>
      /// Adding a document records its file in the recent list and resets any search walk, because
      /// the document list has changed.
      /// </summary>
      protected override void OnInsertComplete(int index, object value)
      {
         InsertFileToRecentDocuments(value);
         base.OnInsertComplete(index, value);
         Reset();
      }

      /// <summary>
      /// Removing a document also records its file in the recent list and resets the search walk.
      /// </summary>
      protected override void OnRemoveComplete(int index, object value)
      {
         InsertFileToRecentDocuments(value);
         base.OnRemoveComplete(index, value);
         Reset();
      }

      internal override void OnDocumentSaved(IDocument document, string fileName)
      {
         InsertFileToRecentDocuments(document);
         base.OnDocumentSaved(document, fileName);
      }

      /// <summary>
      /// Builds one menu command per view, only when the menu exists and the document has two or
      /// more views. Each control is placed at the view's index, and its command is mapped to its
      /// view for the handlers.
      /// </summary>
      protected override void OnDocumentActivated(IDocument document)
      {
         if (recentItemsMenu != null && document.Views.Count > 1)
         {
            ICommandService commandService = ServiceManager.Commands;
            for (int i = 0; i < document.Views.Count; i++)
            {
               IDocumentView docView = document.Views[i];

               ICommand command = commandService.AddCommand("MenuViewActivateDocumentView" + docView.Name, "Standard", null,
                                                            docView.Caption, docView.Caption, docView.ImageId, CommandBehaviour.DynamicItem);
               commandViewInfo.Add(command, docView);
               ICommandBarControl control = recentItemsMenu.AddControl(command, CommandBarControlType.Button, i);
               createdControls.Add(control);
               RegisterCommandHandlers(command.Name, command.Group, new CommandHandler(HandleDocViewSetChecked), new CommandHandler(HandleDocViewStatus));
            }
         }
         base.OnDocumentActivated(document);
      }

      /// <summary>
      /// Shows the Ready status text once no documents remain, then removes every control and
      /// command added on activation and clears both collections.
      /// </summary>
      protected override void OnDocumentDeactivated(IDocument document)
      {
         if (ServiceManager.Documents.Count == 0)
            ServiceManager.StatusBar.SetText(GlossaryRes.Ready);
         foreach (ICommandBarControl control in createdControls)
         {
            recentItemsMenu.RemoveControl(control);
         }
         createdControls.Clear();
         ICommandService commandService = ServiceManager.Commands;
         foreach (ICommand command in commandViewInfo.Keys)
         {
            commandTargetHelper.UnregisterCommandHandlers(command.Name, command.Group);
            commandService.RemoveCommand(command);
         }
         commandViewInfo.Clear();
         base.OnDocumentDeactivated(document);
      }

      /// <summary>
      /// Only rooted paths that exist on disk are added to the recent list.
      /// </summary>
      private void InsertFileToRecentDocuments(object item)
      {
         if (recentFilesService == null)
            return;
         IPersistFileFormat ipff = item as IPersistFileFormat;
         if ((ipff != null) && (Path.IsPathRooted(ipff.FileName)) && File.Exists(ipff.FileName))
            recentFilesService.AddRecentFile(ipff.FileName);
      }

      /// <summary>
      /// Only the first level records the active document. Example: two BeginUpdate calls raise
      /// UpdateCount to 2, and only the second EndUpdate applies the recorded document.
      /// </summary>
      private void BeginUpdate()
      {
         if (UpdateCount == 0)
            delayedActiveDocument = activeDocument;
         UpdateCount++;
      }

      /// <summary>
      /// When the count returns to zero, the remembered active document is applied, and a garbage
      /// collection deferred during the batch is run.
      /// </summary>
      private void EndUpdate()
      {
         if (UpdateCount > 0)
         {
            UpdateCount--;
            if (UpdateCount == 0)
            {
               SetActiveDocument(delayedActiveDocument);
               if (collectPending)
                  CollectGarbage();
            }
         }
      }

      /// <summary>
      /// Collects, waits for finalizers, then collects again so objects released by finalizers are
      /// also reclaimed; during an update batch it only sets collectPending.
      /// </summary>
      private void CollectGarbage()
      {
         if (UpdateCount == 0)
         {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            collectPending = false;
            return;
         }
         collectPending = true;
      }

      /// <summary>
      /// An empty factory ID is replaced by the GUID of DefaultDocumentFactory before the base
      /// lookup.
      /// </summary>
      public override System.Collections.ICollection GetFactoryDialogFilters(Guid factoryID, FilterUsages usage)
      {
         if (factoryID == Guid.Empty)
            factoryID = typeof(DefaultDocumentFactory).GUID;
         return base.GetFactoryDialogFilters(factoryID, usage);
      }

      /// <summary>
      /// Same substitution as GetFactoryDialogFilters: an empty factory ID means
      /// DefaultDocumentFactory.
      /// </summary>
      public override string GetFactoryName(Guid factoryID)
      {
         if (factoryID == Guid.Empty)
            factoryID = typeof(DefaultDocumentFactory).GUID;
         return base.GetFactoryName(factoryID);
      }

      #region Save / Close documents
      /// <summary>
      /// A null document returns false. Otherwise the document is wrapped with fileName as its
      /// target path and saved without closing.
      /// </summary>
      public override bool SaveDocument(IDocument document, SaveOptions saveOptions, string fileName)
      {
         if (document == null)
            return false;
         List<OpenedItem> temp = new List<OpenedItem>(1);
         temp.Add(new OpenedItem(document, saveOptions, fileName));
         return SaveOpenedItems(temp, saveOptions, false, false);
      }

      /// <summary>
      /// A null collection means every document in the list; nothing is closed.
      /// </summary>
      public override bool SaveDocuments(System.Collections.Generic.ICollection<IDocument> documents, SaveOptions saveOptions)
      {
         List<OpenedItem> temp = new List<OpenedItem>();
         if (documents != null)
         {
            foreach (IDocument item in documents)
               temp.Add(new OpenedItem(item, saveOptions, null));
         }
         else
         {
            foreach (IDocument item in this.InnerList)
               temp.Add(new OpenedItem(item, saveOptions, null));
         }
         return SaveOpenedItems(temp, saveOptions, false, false);
      }

      /// <summary>
      /// Only a document present in the list can be closed; otherwise it returns false without
      /// prompting.
      /// </summary>
      public override bool CloseDocument(IDocument document, SaveOptions saveOptions)
      {
         if (document == null || InnerList.IndexOf(document) < 0)
            return false;
         List<OpenedItem> temp = new List<OpenedItem>(1);
         temp.Add(new OpenedItem(document, saveOptions, null));
         return SaveOpenedItems(temp, saveOptions, true, false);
      }

      /// <summary>
      /// A null collection closes every document in the list; projects are not removed.
      /// </summary>
      public override bool CloseDocuments(System.Collections.Generic.IEnumerable<IDocument> documents, SaveOptions saveOptions)
      {
         List<OpenedItem> temp = new List<OpenedItem>();
         if (documents != null)
         {
            foreach (IDocument item in documents)
               temp.Add(new OpenedItem(item, saveOptions, null));
         }
         else
         {
            foreach (IDocument item in InnerList)
               temp.Add(new OpenedItem(item, saveOptions, null));
         }
         return SaveOpenedItems(temp, saveOptions, true, false);
      }
      #endregion

      public int ItemCount
      {
         get
         {
            return Count;
         }
      }

      /// <summary>
      /// Advances the shared walk and returns the next provider; it returns null when no walk is
      /// active or the walk is exhausted.
      /// </summary>
      public ITextSearchProvider NextTarget
      {
         get
         {
            if ((searchableWindowEnumerator != null) && (searchableWindowEnumerator.MoveNext()))
               return searchableWindowEnumerator.Current;
            return null;
         }
      }

      /// <summary>
      /// The first read starts a walk and returns its first provider. If there is none, the cursor
      /// goes back to null so the next read retries. Later reads return the current provider
      /// without advancing.
      /// </summary>
      public ITextSearchProvider SearchTarget
      {
         get
         {
            if (searchableWindowEnumerator == null)
            {
               searchableWindowEnumerator = GetSearchableWindow().GetEnumerator();
               ITextSearchProvider temp = NextTarget;
               if (temp == null)
                  searchableWindowEnumerator = null;
               return temp;
            }
            return searchableWindowEnumerator.Current;
         }
      }

      public void Reset()
      {
         searchableWindowEnumerator = null;
      }

      public bool ChangeTarget(ITextSearchProvider tp)
      {
         return false; //We don't change target to another object (e.g. to another document)
      }

      /// <summary>
      /// Activates the active document's window and switches it to the view mapped to the command;
      /// commands with no mapped view are ignored.
      /// </summary>
      private void HandleDocViewSetChecked(ICommand cmd, ref CommandStatus status, object commandText)
      {
         IDocumentView view = commandViewInfo[cmd] as IDocumentView;
         if (view == null) return;

         IDocument document = ActiveDocument;
         if (document == null || document.Window == null)
            return;
         document.Window.Activate();
         document.Window.ActiveView = view;
      }

      /// <summary>
      /// The command is checked when its view is the active one, and visible when the view is
      /// visible or may be shown while hidden.
      /// </summary>
      private void HandleDocViewStatus(ICommand cmd, ref CommandStatus status, object commandText)
      {
         IDocumentView view = commandViewInfo[cmd] as IDocumentView;
         if (view == null) return;

         IDocument document = ActiveDocument;
         if (document == null || document.Window == null)
            return;

         cmd.Checked = document.Window.ActiveView == view;
         cmd.Visible = view.Visible || view.CanShowWhenHidden;
      }

      /// <summary>
      /// Saves each document record at most once and stops at the first failure, including a failed
      /// save recorded by an earlier call. The directory is passed by ref so each file save
      /// redirects later new documents to that file's folder. Non-document records are skipped.
      /// </summary>
      private bool SaveDocumentItems(System.Collections.IList ItemsToSave, string draggedItemDirectory)
      {
         bool isNeedToResetDirectory = false;
         // A missing or nonexistent directory falls back to the global default directory. The last
         // directory used is then written back to the default in the finally block, even after a
         // failure.
         if (string.IsNullOrEmpty(draggedItemDirectory) || !Directory.Exists(draggedItemDirectory))
         {
            draggedItemDirectory = RegUtils.DefaultFileDirectory;
            isNeedToResetDirectory = true;
         }
         try
         {
            foreach (OpenedItem docOpenedItem in ItemsToSave)
            {
               IDocument item = docOpenedItem.Item as IDocument;
               if (item != null)
               {
                  if (!docOpenedItem.IsSaved)
                  {
                     docOpenedItem.IsSaved = true;
                     docOpenedItem.SaveSucceeded = true;
                     docOpenedItem.SaveSucceeded = SaveDocumentItem(item, docOpenedItem.SaveOption, docOpenedItem.Path, ref draggedItemDirectory);
                  }
                  if (!docOpenedItem.SaveSucceeded)
                     return false;
               }
            }
         }
         finally
         {
            if (isNeedToResetDirectory)
               RegUtils.DefaultFileDirectory = draggedItemDirectory;
         }
         return true;
      }

      /// <summary>
      /// Returns true when there is nothing to do or the save succeeded, and false on cancel or
      /// failure. A null document throws ArgumentException.
      /// </summary>
      private bool SaveDocumentItem(IDocument doc, SaveOptions saveOption, string path, ref string saveDirectory)
      {
         if (doc == null)
            throw new ArgumentException("Document cannot be null.");
         if (savingDocuments.Contains(doc))
            return true;
         savingDocuments.Add(doc);
         try
         {
            string originalName = doc.Moniker;
            IPersistFileFormat ipff = doc as IPersistFileFormat;
            // New file-backed documents without a target path are directed into the current save
            // directory under their moniker's file name.
            if ((ipff != null) && (doc.IsNew) && string.IsNullOrEmpty(path))
               path = Path.Combine(saveDirectory, Path.GetFileName(doc.Moniker));

            // LeaveAsIs skips the save, as does PromptToSave on a document that is neither
            // modified nor new.
            if (saveOption == SaveOptions.LeaveAsIs)
               return true;
            if ((saveOption == SaveOptions.PromptToSave) && (!doc.Modified) && (!doc.IsNew))
               return true;
            // A true result from OnDocumentSaving cancels the save; that call may also change the
            // option and path through its refs.
            if (OnDocumentSaving(doc, ref saveOption, ref path))
               return false;

            // Documents without a file format, and virtual documents not being saved under a new
            // name, save themselves. They do so only when modified or when ForceSave is requested.
            if ((ipff == null) || (doc.Virtual && saveOption != SaveOptions.SaveAs))
            {
               if ((doc.Modified) || (saveOption == SaveOptions.ForceSave))
               {
                  try { doc.Save(); }
                  catch (OperationCanceledException)
                  {
                     return false;
                  }
               }
            }
            else
            {
               // The expression reads as (IsNew && (no path || PromptToSave)) || SaveAs. Example:
               // a new file document with ForceSave already has a path, so it is written straight
               // to the save directory without a dialog.
               bool saveAs = doc.IsNew &&
                  (string.IsNullOrEmpty(path) ||
                  (saveOption == SaveOptions.PromptToSave)) ||
                  (saveOption == SaveOptions.SaveAs);
               // Read-only state is refreshed from the disk attributes. The returned index selects
               // a button: 0 switches to Save As, 1 clears the attribute and overwrites, and
               // anything else cancels.
               if (!saveAs && !doc.IsNew && File.Exists(ipff.FileName))
               {
                  FileAttributes fileAtts = File.GetAttributes(ipff.FileName);
                  doc.ReadOnly = (fileAtts & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
                  if (doc.ReadOnly)
                  {
                     string msgText = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                        StringsRes.SaveReadOnlyFileText, doc.Name, ServiceManager.Shell.ApplicationName);
                     int retVal = ServiceManager.Messages.ShowMessage(null, msgText, StringsRes.SaveReadOnlyFileCaption,
                        Common.CommonHelpKeywords.SaveReadOnly, new string[] { GlossaryRes.SaveAsButton, GlossaryRes.OverwriteButton, GlossaryRes.CancelButton },
                        0, 2, MessageIcon.Warning);
                     if (retVal == 0)
                        saveAs = true;
                     else if (retVal == 1)
                     {
                        FileUtils.ClearReadOnlyAttribute(ipff.FileName);
                        doc.ReadOnly = false;
                     }
                     else
                     {
                        return false;
                     }
                  }
               }

               // The file type starts at -1 and the encoding at the document's current one; the
               // Save As dialog may replace both through its refs.
               int cursel = -1;
               System.Text.Encoding cursurr = null;
               ISupportEncoding isenc = ipff as ISupportEncoding;
               if (isenc != null)
                  cursurr = isenc.Encoding;

               if (saveAs)
               {
                  if (!ShowSaveAsDialog(doc, ipff, ref path, ref cursel, ref cursurr, isenc != null))
                  {
                     return false;
                  }
               }

               // The file is dropped from change tracking while it is written, so this save is not
               // reported as an outside change. It is re-added in the finally block under the name
               // the document has after the save.
               if (FileChangeService != null)
                  FileChangeService.RemoveFile(ipff.FileName);
               try
               {
                  if (isenc != null)
                     isenc.Encoding = cursurr;

                  // With no path, the document is saved back to its moniker as it was before the
                  // save.
                  string savePath = string.IsNullOrEmpty(path) ? originalName : path;
                  ipff.Save(savePath, cursel, false);
               }
               catch (OperationCanceledException)
               {
                  return false;
               }
               finally
               {
                  if (FileChangeService != null)
                     FileChangeService.AddFile(ipff.FileName);
               }
               // Later new documents in the same batch go into the folder this document was saved
               // to.
               saveDirectory = Path.GetDirectoryName(doc.Moniker);
            }
            try
            {
               // The notification gets the name from before the save; a cancel at this point
               // returns false even though the file is already written.
               OnDocumentSaved(doc, originalName);
            }
            catch (OperationCanceledException)
            {
               return false;
            }
         }
         finally
         {
            savingDocuments.Remove(doc);
         }
         return true;
      }

      /// <summary>
      /// Builds the filter list, starting with the any-file filter, and lets the document append
      /// its formats and pick an index. NotImplementedException or a cancel returns false. An
      /// out-of-range index is clamped to 0, and an empty path falls back to the document's file
      /// name.
      /// </summary>
      private bool ShowSaveAsDialog(IDocument doc, IPersistFileFormat ipt, ref string path, ref int fileType, ref System.Text.Encoding curEncoding, bool provideEncoding)
      {
         List<string> filterList = new List<string>();
         filterList.Add(GlossaryRes.AnyFileFilter);
         try
         {
            ipt.GetFormatList(filterList, ref fileType);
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
         if (fileType < 0 || fileType >= filterList.Count)
            fileType = 0;
         if (string.IsNullOrEmpty(path))
            path = ipt.FileName;

         refExtList = new System.Collections.Generic.Dictionary<int, string[]>();

         for (int i = 0; i < filterList.Count; i++)
         {
            string filterItem = filterList[i];

            // Keeps the text after the last '|', lowercases it, splits it on ';' and strips
            // leading '*'. Example: "Text|*.txt;*.log" gives ".txt" and ".log", while "*.*" gives
            // ".*".
            int idx = filterItem.LastIndexOf('|');
            filterItem = filterItem.Substring(idx + 1, filterItem.Length - idx - 1).ToLower();

            string[] ex = filterItem.Split(';');
            string[] ee = new string[ex.Length];
            for (int j = 0; j < ex.Length; j++)
            {
               ee[j] = ex[j].TrimStart('*');
            }
            refExtList.Add(i, ee);

         }

         // The dialog's filter index is one-based, hence the +1 here and the -1 when reading it
         // back.
         string View = string.Join("|", filterList.ToArray());
         Controls.FileDialogWithEncoding sfdialog = new Controls.FileDialogWithEncoding();
         sfdialog.AllowChangeEncoding = provideEncoding;
         // Overwrite confirmation is left to HandleFileOk, which asks only after the file name has
         // been adjusted.
         sfdialog.OverwritePrompt = false;
         sfdialog.FileOk += new System.ComponentModel.CancelEventHandler(HandleFileOk);

         sfdialog.Filter = View;
         sfdialog.InitialDirectory = Path.GetDirectoryName(path);
         sfdialog.AddExtension = false;
         sfdialog.FilterIndex = fileType + 1;
         sfdialog.FileName = path;
         sfdialog.DefaultExt = "";
         sfdialog.RestoreDirectory = true;
         sfdialog.Encoding = curEncoding;
         savingDocument = doc; // use in HandleFileOk procedure
         // The window service, when present, is put into modal mode around the dialog and supplies
         // its owner. LeaveModalMode runs in finally even if the dialog throws.
         IWindowService service = ServiceManager.TryGetService<IWindowService>();
         if (service != null)
            service.EnterModalMode(IntPtr.Zero);
         DialogResult res;
         try
         {
            res = sfdialog.ShowDialog(service != null ? service.DialogOwner : ServiceManager.MainWindow);
         }
         finally
         {
            if (service != null)
               service.LeaveModalMode();
         }
         savingDocument = null;
         // free memory
         refExtList.Clear();
         refExtList = null;
         // On OK the chosen path, zero-based file type and encoding are returned through the refs;
         // any other result returns false.
         if (res != DialogResult.OK)
            return false;
         path = sfdialog.FileName;
         fileType = sfdialog.FilterIndex - 1;
         curEncoding = sfdialog.Encoding;
         return true;
      }

      /// <summary>
      /// Fixes the extension against the selected filter, whose first extension is the default; a
      /// default containing '*' skips this step. Then the save is rejected if the target is
      /// read-only or open in another document, and the user is asked before overwriting an
      /// existing file.
      /// </summary>
      private void HandleFileOk(object sender, System.ComponentModel.CancelEventArgs e)
      {
         Controls.FileDialogWithEncoding dialog = (Controls.FileDialogWithEncoding)sender;
         string fName = dialog.FileName;
         string[] refExt;
         refExtList.TryGetValue(dialog.FilterIndex - 1, out refExt);

         // No extension gets the default appended. An extension found in no filter also gets it
         // appended, for example "a.abc" becomes "a.abc.txt". A known extension is replaced by the
         // default unless the SaveDialogFilterLikeVS feature is available.
         if (refExt != null && refExt.Length > 0)
         {
            string lowExt = string.Empty;
            string defExtFilter = string.Empty;
            defExtFilter = refExt[0];
            if (!defExtFilter.Contains("*"))
            {
               lowExt = Path.GetExtension(fName).ToLowerInvariant();
               if (string.IsNullOrEmpty(lowExt))
                  fName = fName + defExtFilter;
               else if (defExtFilter != lowExt)
               {
                  bool extFound = false;
                  foreach (string[] extList in refExtList.Values)
                  {
                     if (Array.IndexOf(extList, lowExt) >= 0)
                     {
                        extFound = true;
                        break;
                     }
                  }
                  if (!extFound)
                  {
                     fName = fName + defExtFilter;
                  }
                  else if (!ServiceManager.GetService<IFeaturesService>().IsAvailable("SaveDialogFilterLikeVS"))
                  {
                     fName = fName.Substring(0, fName.Length - lowExt.Length) + defExtFilter;
                  }
               }
            }
         }
         dialog.FileName = fName;

         bool fileExists = File.Exists(fName);
         if (fileExists && (File.GetAttributes(fName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
         {
            ServiceManager.Messages.ShowWarning(null, ShellSR.CannotSaveReadOnlyFile, fName);
            e.Cancel = true;
            return;
         }
         // The comparison ignores case; the document being saved is excluded so it can keep its
         // own name.
         foreach (IDocument doc in this)
         {
            if (doc != savingDocument && string.Compare(doc.Moniker, fName, true) == 0)
            {
               ServiceManager.Messages.ShowWarning(null, ShellSR.FileInUse);
               e.Cancel = true;
               return;
            }
         }
         e.Cancel = fileExists && !ServiceManager.Messages.AskQuestion(null, ShellSR.AskFileOverwrite, fName);
      }

      /// <summary>
      /// A close vetoed by IsCloseCancelled returns false. Otherwise the document is notified, its
      /// window is told, and it is removed, disposed and followed by a garbage collection that is
      /// deferred during an update batch. A cancel thrown during these steps returns false.
      /// </summary>
      private bool CloseDocumentItem(IDocument document)
      {
         if (IsCloseCancelled(document))
            return false;
         try
         {
            document.OnClose();
            if (document.Window != null)
               document.Window.OnDocumentClosed();
            Remove(document);
            ((IDisposable)document).Dispose();
            CollectGarbage();
         }
         catch (OperationCanceledException)
         {
            return false;
         }
         return true;
      }

      #region ICommandTarget Members

      /// <summary>
      /// An empty shortcut context is returned.
      /// </summary>
      public string ShortcutContext
      {
         get { return string.Empty; }
      }

      /// <summary>
      /// Registers commands handlers.
      /// </summary>
      /// <param name="commandName">The name of the command which handlers are registered.</param>
      /// <param name="commandGroup">The group of the command which handlers are registered.</param>
      /// <param name="queryAction">An action to be performed when UpdateCommand called.</param>
      /// <param name="executeAction">An action to be performed when ExecuteCommand called.</param>
      public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler queryAction, CommandHandler executeAction)
      {
         // Relies on commandTargetHelper, which Initialize creates only outside VS extension mode.
         commandTargetHelper.RegisterCommandHandlers(commandName, commandGroup, queryAction, executeAction);
      }

      /// <summary>
      /// Provides a ShellObject a means of determining whether a certain command can be handled (enabled or disabled). 
      /// The CommandStatus value determines how the associated command is displayed on menus and toolbars.
      /// </summary>
      /// <param name="command">A <see cref="Devart.Shell.ICommand"/> object where CommandStatus value belongs.</param>
      /// <param name="commandText">A pointer to an OLECMDTEXT structure in which to return name and/or status information of a single command. 
      /// Can be NULL to indicate that the caller does not require this information.</param>
      /// <returns>A CommandStatus value determines how the associated command is displayed on menus and toolbars.</returns>
      public CommandStatus UpdateCommand(ICommand command, object commandText)
      {
         // The query is answered by the shared helper from the registered handlers.
         return commandTargetHelper.UpdateCommand(command, commandText);
      }

      /// <summary>
      /// Provides a ShellObject a means of running a command to do its work.
      /// </summary>
      /// <param name="command">A <see cref="Devart.Shell.ICommand"/> object which particular command will be executed.</param>
      /// <param name="commandParameter">This parameter is used for to execute commands with parameters.</param>
      /// <returns>
      /// If the command was executed, returns <see cref="Devart.Shell.CommandStatus"/>.Enabled.
      /// If the command was disabled, returns <see cref="Devart.Shell.CommandStatus"/>.Disabled.
      /// </returns>
      public CommandStatus InvokeCommand(ICommand command, object commandParameter)
      {
         return commandTargetHelper.InvokeCommand(command, commandParameter);
      }

      #endregion

      /// <summary>
      /// Walks the active document first, then the documents after it, then wraps around to those
      /// before it. Example: with four documents and the active one at index 1, the order is 1, 2,
      /// 3, 0. When no active document is found, IndexOf gives -1, so the first loop covers every
      /// document and the wrap-around loop is empty.
      /// </summary>
      private IEnumerable<ITextSearchProvider> GetSearchableWindow()
      {
         IDocumentWindow activeDocumentWindow = ServiceManager.Windows.ActiveDocumentWindow as IDocumentWindow;
         IDocument document = activeDocumentWindow != null ? activeDocumentWindow.Document : null;
         if (document != null)
         {
            foreach (ITextSearchProvider item in GetSearchableWindow(document))
               yield return item;
         }
         int activeDocumentIndex = InnerList.IndexOf(document);
         int currentDocumentIndex = activeDocumentIndex + 1;
         for (; currentDocumentIndex < Count; currentDocumentIndex++)
         {
            foreach (ITextSearchProvider item in GetSearchableWindow(this[currentDocumentIndex]))
               yield return item;
         }
         currentDocumentIndex = 0;
         for (; currentDocumentIndex < activeDocumentIndex; currentDocumentIndex++)
         {
            foreach (ITextSearchProvider item in GetSearchableWindow(this[currentDocumentIndex]))
               yield return item;
         }
      }

      /// <summary>
      /// Takes the provider of the window's active view, or of the initial view when there is no
      /// window. The provider itself is filtered out, and only the targets reached through it are
      /// yielded. For split layouts, the other visible views are expanded the same way, skipping
      /// the active view already covered.
      /// </summary>
      private IEnumerable<ITextSearchProvider> GetSearchableWindow(IDocument document)
      {
         ITextSearchProvider tsp = null;
         // A document without a window is searched through its initial view only. After this
         // check, the rest of the method reads the window only when it exists.
         if ( document.Window == null )
         {
            IDocumentView dv = document.Views[document.InitialView];
            if (dv == null)
               yield break;
            tsp = dv.Control as ITextSearchProvider;
            if (tsp == null)
               yield break;
         }
         if (tsp == null && document.Window.ActiveView != null)
            tsp = document.Window.ActiveView.Control as ITextSearchProvider;
         if (tsp != null)
         {
            foreach (ITextSearchProvider item in GetSearchableWindow(tsp))
            {
               if (item == tsp)
                  continue;
               yield return item;
            }
         }
         ISupportSplittedLayout multiView = document as ISupportSplittedLayout;
         if (multiView == null || document.Window == null)
            yield break;

         for (int i = 0; i < multiView.VisibleViews.Count; i++)
         {
            if (multiView.VisibleViews[i] == document.Window.ActiveView)
               continue;
            tsp = multiView.VisibleViews[i].Control as ITextSearchProvider;
            if (tsp == null)
               continue;
            foreach (ITextSearchProvider item in GetSearchableWindow(tsp))
            {
               if (item == tsp)
                  continue;
               yield return item;
            }
         }
      }

      /// <summary>
      /// Depth-first and lazy: yields the provider if it is ISearchable, then the subtree of its
      /// SearchTarget unless that is the provider itself, then the subtree of each NextTarget until
      /// null. Reading these properties moves the provider's own cursor.
      /// </summary>
      private IEnumerable<ITextSearchProvider> GetSearchableWindow(ITextSearchProvider textSearchProvider)
      {
         if (textSearchProvider is ISearchable)
            yield return textSearchProvider;
         ITextSearchProvider tsp = textSearchProvider.SearchTarget;
         if (tsp != null && tsp != textSearchProvider)
         {
            foreach (ITextSearchProvider item in GetSearchableWindow(tsp))
               yield return item;
         }
         while ((tsp = textSearchProvider.NextTarget) != null)
         {
            foreach (ITextSearchProvider item in GetSearchableWindow(tsp))
               yield return item;
         }
      }
   }
}
