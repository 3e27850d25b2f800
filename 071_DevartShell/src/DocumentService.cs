/*
 * Saves and closes the IDE's open documents and their projects, shows the Save As dialog, and
 * builds the ordered list of text-search targets across open documents. SaveDocument,
 * SaveDocuments and CloseDocuments wrap each document in a DocumentSaveEntry and pass the list to
 * SaveEntries. SaveEntries groups entries by project, prompts when closing, pre-saves projects,
 * saves documents through SaveEntry and SaveDocumentCore, saves projects, and then closes
 * documents and projects. Nested calls share progress flags through savingEntries, and only the
 * outermost call suspends garbage collection and UI contexts. Search starts from SearchTarget,
 * which builds a target list that NextTarget walks, and adding or removing a document resets it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Devart.Shell.Common;
using Devart.Shell.Integration;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Core.Interfaces.Behavior;
using System.Collections;

namespace Devart.Shell
{
	/// <summary>
	/// Managing service of the IDE documents
	/// </summary>
	internal partial class DocumentService : AbstractDocumentService, ITextSearchProviderEx, ITextSearchProvider, ICacheable
	{
		/// <summary>
		/// Command filter registered with the UI shell in Initialize; stays null when the IDE type
		/// is Eclipse.
		/// </summary>
		private CommandTargetHelper m_CommandRoute;
		/// <summary>
		/// Built in Initialize on the same command route; null under Eclipse.
		/// </summary>
		private RecentFilesList m_RecentFilesList;
		private DocumentCollection documentCollection;
		/// <summary>
		/// Set when CollectGarbage is called while collection is suspended; EnableGC runs the
		/// deferred collection once the suspend count drops back to zero.
		/// </summary>
		private bool collectPending;
		/// <summary>
		/// Nesting depth of DisableGC calls; CollectGarbage only collects while this is zero.
		/// </summary>
		private int gcSuspendCount;

		protected int GCSuspendCount
		{
			get { return gcSuspendCount; }
			set { gcSuspendCount = value; }
		}

		#region Saving
		internal void AddDocument(IDocument document)
		{
			this.DocumentList.Add(document);
		}

		internal void RemoveDocument(IDocument document)
		{
			this.DocumentList.Remove(document);
		}

		/// <summary>
		/// Linear search of the entries registered by in-progress SaveEntries calls, compared by
		/// item. A nested call reuses the entry it finds, so prompted, closed and saved flags carry
		/// over between calls. Returns null when the item is not registered.
		/// </summary>
		private DocumentSaveEntry GetDocumentEntry(object document)
		{
			foreach (DocumentSaveEntry entry in this.savingEntries)
				if (entry.GetItem() == document)
					return entry;
			return null;
		}

		/// <summary>
		/// Returns false when the service is not an IProjectWorkspace; otherwise the workspace may
		/// rewrite the entry's Options and FileName through the refs.
		/// </summary>
		private bool SavePreSaveProject(object service, IProject project, ref DocumentSaveEntry info)
		{
			IProjectWorkspace workspace = service as IProjectWorkspace;
			if (workspace == null)
				return false;
			return workspace.PreSaveProject(project, ref info.Options, ref info.FileName);
		}

		/// <summary>
		/// Its result becomes the project entry's SaveSucceeded flag in SaveEntries.
		/// </summary>
		private bool SaveProject(object service, IProject project, ref DocumentSaveEntry info)
		{
			IProjectWorkspace workspace = service as IProjectWorkspace;
			if (workspace == null)
				return false;
			return workspace.SaveProject(project, ref info.Options, ref info.FileName);
		}

		private void OnWorkspaceSaved(object service)
		{
			IProjectWorkspace workspace = service as IProjectWorkspace;
			if (workspace == null)
				return;
			workspace.OnWorkspaceSaved();
		}

		private bool OnProjectRemoved(object service, IProject project)
		{
			IProjectWorkspace workspace = service as IProjectWorkspace;
			if (workspace == null)
				return false;
			return workspace.RemoveProject(project);
		}

		/// <summary>
		/// Depth of SaveEntries calls. Only the outermost call (value 1) suspends GC and UI
		/// contexts and raises OnWorkspaceSaved.
		/// </summary>
		private int inSave;
		/// <summary>
		/// Entries of every SaveEntries call still running, so a nested call for the same item
		/// shares that call's state.
		/// </summary>
		private List<DocumentSaveEntry> savingEntries = new List<DocumentSaveEntry>();
		/// <summary>
		/// Documents inside SaveDocumentCore; a re-entrant save of the same document returns true
		/// at once.
		/// </summary>
		private List<IDocument> savingDocuments = new List<IDocument>();

		/// <summary>
		/// Returns true on empty input or success, and false on cancellation or the first failure.
		/// closeAll adds closing notification, the save prompt and closing; closeProject also
		/// notifies and removes projects. The callback runs after saving and before any closing.
		/// The passed list is changed in place: entries are swapped for registered ones and project
		/// entries are inserted.
		/// </summary>
		internal bool SaveEntries(IList<DocumentSaveEntry> entries, SaveOptions options, bool closeAll, bool closeProject, Action callback = null)
		{
			if (entries == null || entries.Count == 0)
				return true;
			this.inSave++;
			List<DocumentSaveEntry> tempFiles = new List<DocumentSaveEntry>();
			// Entries already registered by an outer call replace the caller's copies. Only new
			// ones go to tempFiles, and the finally block unregisters just those, so the outer
			// call's entries stay registered.
			for (int i = 0; i < entries.Count; i++)
			{
				DocumentSaveEntry entry = entries[i];
				DocumentSaveEntry saveEntry = GetDocumentEntry(entry.GetItem());
				if (saveEntry == null)
					tempFiles.Add(entry);
				else
					entries[i] = saveEntry;
			}
			savingEntries.AddRange(tempFiles);
			try
			{
				List<DocumentSaveEntry> miscFiles = new List<DocumentSaveEntry>();
				Dictionary<IProject, KeyValuePair<DocumentSaveEntry, List<DocumentSaveEntry>>> projectDocs = new Dictionary<IProject, KeyValuePair<DocumentSaveEntry, List<DocumentSaveEntry>>>();
				// Builds projectDocs (project → its entry plus its document entries); documents
				// without a project go to miscFiles.
				for (int i = 0; i < entries.Count; i++)
				{
					DocumentSaveEntry entry = entries[i];
					IProject project = entry.GetItem() as IProject;
					IDocument document = entry.GetItem() as IDocument;
					if (closeAll)
					{
						try
						{
							// Closing notification happens once per entry, even across nested
							// calls. An OperationCanceledException from OnClosing or OnSaving
							// aborts the whole call with false before anything is saved.
							if (!entry.IsClosingNotified())
							{
								entry.SetClosingNotified(true);
								if (closeProject && (project != null))
									project.OnClosing(ref entry.Options);
								(document as IDocumentInteraction)?.OnSaving(ref entry.Options);
							}
						}
						catch (OperationCanceledException)
						{
							return false;
						}
					}

					if ((document != null) && (document.Item != null) && (document.Item.ParentHierarchy is IProject))
						project = document.Hierarchy as IProject;

					if (project != null)
					{
						KeyValuePair<DocumentSaveEntry, List<DocumentSaveEntry>> info;
						if (!projectDocs.ContainsKey(project))
						{
							DocumentSaveEntry prjEntry = null;
							// When a document reaches its project first, a NoSave placeholder
							// entry is inserted at index 0. i++ keeps the loop on the same
							// element: [docA], i=0 becomes [prj, docA] with i=1, and the loop
							// ends.
							if (document == null)
								prjEntry = entry;
							else
							{
								prjEntry = new DocumentSaveEntry(project, SaveOptions.NoSave, null);
								entries.Insert(0, prjEntry);
								i++;
							}
							info = new KeyValuePair<DocumentSaveEntry, List<DocumentSaveEntry>>(prjEntry, new List<DocumentSaveEntry>());
							projectDocs[project] = info;
						}
						else
							info = projectDocs[project];

						if (document != null)
							info.Value.Add(entry);
						else if (!ReferenceEquals(info.Key, entry))
						{
							entries.Remove(info.Key);
							i--;
							info = new KeyValuePair<DocumentSaveEntry, List<DocumentSaveEntry>>(entry, info.Value);
							projectDocs[project] = info;
						}
					}
					else
						miscFiles.Add(entry);
				}

				if (closeAll)
				{
					// saveItems holds the prompt rows; itemsToSave holds the entries whose options
					// the prompt result overwrites.
					var saveItems = new List<SaveItem>();
					var itemsToSave = new ArrayList();

					try
					{
						bool somethingToSave = false;
						foreach (IProject prj in projectDocs.Keys)
						{
							KeyValuePair<DocumentSaveEntry, List<DocumentSaveEntry>> info = projectDocs[prj];
							DocumentSaveEntry prjEntry = info.Key;
							// Masking drops flag bits from the option. The project needs saving on
							// its own if it is new or modified under SaveIfModified, or if it is
							// marked SaveAs.
							SaveOptions prjOption = prjEntry.Options & SaveOptions.OptionsMask;
							bool prjHasMoniker = ((prj.IsNew || prj.Modified) && prjOption == SaveOptions.SaveIfModified) || prjOption == SaveOptions.SaveAs;
							bool prjHasChildren = false;
							List<DocumentSaveEntry> docs = info.Value;
							docs.Sort(new DocumentSaveEntryComparer());
							// Each document is considered at most once. It is listed if the call
							// forces saving, if it is modified under SaveIfModified, or if it is
							// marked SaveAs. Its project's row goes ahead of the project's first
							// listed document.
							foreach (DocumentSaveEntry docEntry in docs)
							{
								if (!docEntry.IsPrompted())
								{
									docEntry.SetPrompted(true);
									SaveOptions docOption = docEntry.Options & SaveOptions.OptionsMask;
									if (((options & SaveOptions.ForceSave) != 0) ||
										(((IDocument)docEntry.GetItem()).Modified && docOption == SaveOptions.SaveIfModified)
										|| (docOption == SaveOptions.SaveAs))
									{
										if (!prjHasChildren)
										{
											saveItems.Add(new SaveItem(prjEntry, false, (prjOption != SaveOptions.NoSave) && (!prjEntry.IsPrompted())));
											prjEntry.SetPrompted(true);
											itemsToSave.Add(prjEntry);
											prjHasChildren = true;
											somethingToSave = true;
										}
										saveItems.Add(new SaveItem(docEntry, true, true));
										itemsToSave.Add(docEntry);
									}
								}
							}
							// The project row is listed alone when the project needs saving but
							// none of its documents qualified.
							if (prjHasMoniker && !prjHasChildren)
							{
								saveItems.Add(new SaveItem(prjEntry, false, true));
								itemsToSave.Add(prjEntry);
								somethingToSave = true;
							}
						}
						bool hasPrompted = false;
						miscFiles.Sort(new DocumentSaveEntryComparer());
						// Unlike project documents, misc files also qualify when new. The
						// Miscellaneous Files header row is added once, and only if some project
						// row came before it.
						foreach (DocumentSaveEntry entry in miscFiles)
						{
							if (!entry.IsPrompted())
							{
								entry.SetPrompted(true);
								SaveOptions option = entry.Options & SaveOptions.OptionsMask;
								if (((options & SaveOptions.ForceSave) != 0) ||
									((((IDocument)entry.GetItem()).IsNew || ((IDocument)entry.GetItem()).Modified)
									&& option == SaveOptions.SaveIfModified)
									|| (option == SaveOptions.SaveAs))
								{
									if (!hasPrompted & somethingToSave)
									{
										saveItems.Add(new SaveItem(ShellSR.MiscellaneousFiles, false, true));
										hasPrompted = true;
									}
									saveItems.Add(new SaveItem(entry, somethingToSave, true));
									itemsToSave.Add(entry);
								}
							}
						}

						// Cancel is offered only when the call's options lack CloseAll, and Cancel
						// returns false with nothing saved. Otherwise every listed entry is reset
						// to NoSave. Only on Yes do the selected items get SaveIfModified, so any
						// other result saves none of the listed entries.
						if (itemsToSave.Count > 0)
						{
							using (SavePromptForm dialog = new SavePromptForm(saveItems))
							{
								dialog.AllowSelectItems = false;
								dialog.ShowCancelButton = (options & SaveOptions.CloseAll) == 0;
								DialogResult result = dialog.ShowDialog(ServiceManager.MainWindow);
								if (result == DialogResult.Cancel)
									return false;
								else
								{
									foreach (DocumentSaveEntry entry in itemsToSave)
										entry.Options = SaveOptions.NoSave;
									if (result == DialogResult.Yes)
									{
										foreach (SaveItem item in dialog.GetSelectedItems())
										{
											if (item.Item is DocumentSaveEntry)
												((DocumentSaveEntry)item.Item).Options = SaveOptions.SaveIfModified;
										}
									}
								}
							}
						}
					}
					finally
					{
						saveItems.Clear();
						itemsToSave.Clear();
					}
				}

				// The outermost call suspends GC and UI contexts until the finally block below, so
				// documents closed here share a single deferred collection.
				if (inSave == 1)
				{
					DisableGC();
					if (ServiceManager.UIContexts != null)
						((ISuspendable)ServiceManager.UIContexts).Suspend();
				}

				// Order: pre-save each project, save its documents, save misc files, then save the
				// projects. Project documents default to the project file's folder. A null
				// FileName (placeholder entries) gives a null directory, and SaveEntry then uses
				// the default folder.
				IProjectService projectManager = ServiceManager.TryGetService<IProjectService>();
				try
				{
					if (projectManager != null)
					{
						foreach (IProject prj in projectDocs.Keys)
						{
							KeyValuePair<DocumentSaveEntry, List<DocumentSaveEntry>> info = projectDocs[prj];
							DocumentSaveEntry prjEntry = info.Key;
							// Pre-save runs once per entry; a false result stops the whole save.
							if (!prjEntry.IsPreSaved())
							{
								prjEntry.SetPreSaved(true);
								if (!SavePreSaveProject(projectManager, prj, ref prjEntry))
									return false;
							}
							if (!SaveEntry(info.Value, Path.GetDirectoryName(prjEntry.FileName)))
								return false;
						}
					}
					if (!SaveEntry(miscFiles, string.Empty))
						return false;
					if (projectManager != null)
					{
						foreach (IProject prj in projectDocs.Keys)
						{
							KeyValuePair<DocumentSaveEntry, List<DocumentSaveEntry>> info = projectDocs[prj];
							DocumentSaveEntry prjEntry = info.Key;
							if (!prjEntry.IsSaveProcessed())
							{
								// Success is marked before the real call, so a nested call that
								// meets this entry during SaveProject treats it as already done
								// rather than failed.
								prjEntry.SetSaveProcessed(true);
								prjEntry.SetSaveSucceeded(true);
								prjEntry.SetSaveSucceeded(SaveProject(projectManager, prj, ref prjEntry));
								if (!prjEntry.IsSaveSucceeded())
									return false;
							}
						}
						if (inSave == 1)
							OnWorkspaceSaved(projectManager);
					}

					if (closeAll)
					{
						// Runs after everything is saved and before anything is closed.
						if (callback != null)
							callback();

						// The entry of the active document window is moved to the end so that
						// document closes last. The loop breaks right after changing the list, so
						// the enumeration does not continue.
						foreach (DocumentSaveEntry entry in entries)
							if ((entry.GetItem() as IDocument)?.Window == ServiceManager.Windows.ActiveDocumentWindow)
							{
								entries.Remove(entry);
								entries.Add(entry);
								break;
							}
						// Each document is closed once. A veto or cancellation returns false and
						// leaves the remaining documents open.
						foreach (DocumentSaveEntry entry in entries)
						{
							IDocument document = entry.GetItem() as IDocument;
							if (document != null && !entry.IsClosed())
							{
								entry.SetClosed(true);
								if (!CloseDocumentVoid(document))
									return false;
							}
						}

						// Projects are removed only after their documents are closed, and only
						// when closeProject is set.
						if ((projectManager != null) && closeProject)
							foreach (DocumentSaveEntry entry in entries)
							{
								IProject project = entry.GetItem() as IProject;
								if (project != null && !entry.IsClosed())
								{
									entry.SetClosed(true);
									if (!OnProjectRemoved(projectManager, project))
										return false;
								}
							}
					}
				}
				finally
				{
					// Exceptions from EnableGC are traced, so UI contexts are still resumed.
					if (inSave == 1)
					{
						try
						{
							EnableGC();
						}
						catch (Exception ex)
						{
							Tracer.WriteException(ex);
						}
						if (ServiceManager.UIContexts != null)
							((ISuspendable)ServiceManager.UIContexts).Resume();
					}
				}
			}
			finally
			{
				this.inSave--;
				foreach (DocumentSaveEntry entry in tempFiles)
					savingEntries.Remove(entry);
			}
			return true;
		}

		/// <summary>
		/// Pairs with EnableGC; while the count is above zero, CollectGarbage only marks a
		/// collection as pending.
		/// </summary>
		private void DisableGC()
		{
			GCSuspendCount++;
		}

		private void EnableGC()
		{
			if (GCSuspendCount > 0)
			{
				GCSuspendCount--;
				if (GCSuspendCount == 0 && collectPending)
					CollectGarbage();
			}
		}

		/// <summary>
		/// Runs a full collection, waits for finalizers, then collects again to reclaim objects
		/// freed by them. While suspended it just records the request.
		/// </summary>
		private void CollectGarbage()
		{
			if (GCSuspendCount == 0)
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
		/// Saves the document entries in order, skips non-document entries and stops at the first
		/// failure. An empty or missing directory falls back to RegUtils.DefaultFileDirectory.
		/// SaveDocumentCore may move the directory to each saved file's folder. When the fallback
		/// was used, the last folder becomes the new default.
		/// </summary>
		private bool SaveEntry(IList entries, string directory)
		{
			bool useDefaultDirectory = false;
			if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
			{
				directory = RegUtils.DefaultFileDirectory;
				useDefaultDirectory = true;
			}
			try
			{
				foreach (DocumentSaveEntry entry in entries)
				{
					IDocument document = entry.GetItem() as IDocument;
					if (document == null)
						continue;
					if (!entry.IsSaveProcessed())
					{
						entry.SetSaveProcessed(true);
						entry.SetSaveSucceeded(true);
						// The success flag is set before saving for the same nested-call reason as
						// project entries; an entry already processed only has its stored result
						// checked.
						entry.SetSaveSucceeded(SaveDocumentCore(document, entry.Options, entry.FileName, ref directory));
					}
					if (!entry.IsSaveSucceeded())
						return false;
				}
			}
			finally
			{
				if (useDefaultDirectory)
					RegUtils.DefaultFileDirectory = directory;
			}
			return true;
		}

		/// <summary>
		/// Returns true when saving is skipped or succeeds and false when vetoed or cancelled; a
		/// null document throws. A new persistable document without a file name is given the
		/// moniker's file name inside directory before the option checks.
		/// </summary>
		private bool SaveDocumentCore(IDocument document, SaveOptions options, string fileName, ref string directory)
		{
			if (document == null)
				throw new ArgumentException("Document cannot be null.");
			if (savingDocuments.Contains(document))
				return true;
			savingDocuments.Add(document);
			try
			{
				string moniker = document.Moniker;
				IPersistFileFormat persist = document as IPersistFileFormat;
				if (persist != null && document.IsNew && string.IsNullOrEmpty(fileName))
					fileName = Path.Combine(directory, Path.GetFileName(document.Moniker));
				if (options == SaveOptions.NoSave)
					return true;
				if (options == SaveOptions.SaveIfModified && !document.Modified && !document.IsNew)
					return true;
				// A true result from OnDocumentSaving vetoes the save.
				if (OnDocumentSaving(document, ref options, ref fileName))
					return false;

				// Documents without IPersistFileFormat, and virtual ones unless SaveAs is asked,
				// save themselves, but only when modified or when Save is explicit.
				if (persist == null || document.Virtual && options != SaveOptions.SaveAs)
				{
					if (document.Modified || options == SaveOptions.Save)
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
					// The Save As dialog is needed for a new document with no file name or under
					// SaveIfModified, or whenever SaveAs is asked. A new document named at the
					// earlier step still goes through the dialog under SaveIfModified.
					bool saveAs = document.IsNew && (string.IsNullOrEmpty(fileName) || options == SaveOptions.SaveIfModified) || options == SaveOptions.SaveAs;
					if (!saveAs && !document.IsNew && File.Exists(persist.FileName))
					{
						FileAttributes attributes = File.GetAttributes(persist.FileName);
						document.ReadOnly = (attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
						if (document.ReadOnly)
						{
							string message = string.Format(CultureInfo.CurrentCulture, StringsRes.SaveReadOnlyFileText, document.Name, ServiceManager.Shell.ApplicationName);
							int answer = ServiceManager.Messages.ShowMessage((IWin32Window)null, message, StringsRes.SaveReadOnlyFileCaption, CommonHelpKeywords.SaveReadOnly,
								new string[] { GlossaryRes.SaveAsButton, GlossaryRes.OverwriteButton, GlossaryRes.CancelButton }, 0, 2, MessageIcon.Warning);
							// Answer 0 switches to Save As, answer 1 clears the read-only
							// attribute and overwrites, and anything else cancels.
							if (answer == 0)
								saveAs = true;
							else if (answer == 1)
							{
								FileUtils.ClearReadOnlyAttribute(persist.FileName);
								document.ReadOnly = false;
							}
							else
								return false;
						}
					}

					// formatIndex stays 0 unless the dialog changes it. The encoding offered to
					// the dialog is the document's current one when it supports ISupportEncoding.
					int formatIndex = 0;
					Encoding encoding = null;
					ISupportEncoding supportEncoding = persist as ISupportEncoding;
					if (supportEncoding != null)
						encoding = supportEncoding.Encoding;
					if (saveAs && !ShowSaveAsDialog(document, persist, ref fileName, ref formatIndex, ref encoding, supportEncoding != null))
						return false;

					// The old file name is captured first because Save may change
					// persist.FileName. Its watcher is muted so this write is not reported as an
					// outside change, and the finally block always unmutes it.
					string watchedFileName = persist.FileName;
					GetFileWatcher().IgnoreFileChanges(watchedFileName, true);
					try
					{
						if (supportEncoding != null)
							supportEncoding.Encoding = encoding;
						string targetFileName = string.IsNullOrEmpty(fileName) ? moniker : fileName;
						persist.Save(targetFileName, formatIndex, false);
					}
					catch (OperationCanceledException)
					{
						return false;
					}
					finally
					{
						GetFileWatcher().IgnoreFileChanges(watchedFileName, false);
					}
					// The saved document's folder becomes the directory for later new documents in
					// the same SaveEntry batch.
					directory = Path.GetDirectoryName(document.Moniker);
				}

				try
				{
					// Cancellation here returns false even though the file is already written.
					OnDocumentSaved(document);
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
		/// Offers the persist formats plus an any-file filter; GetFormatList throwing
		/// NotImplementedException or OperationCanceledException returns false. FilterIndex is
		/// 1-based while formatIndex is 0-based. Any result other than OK returns false and leaves
		/// the refs unchanged.
		/// </summary>
		private bool ShowSaveAsDialog(IDocument document, IPersistFileFormat persist, ref string fileName, ref int formatIndex, ref Encoding encoding, bool allowChangeEncoding)
		{
			IEnumerable<string> filters = Enumerable.Empty<string>();
			try
			{
				filters = filters.Concat(persist.GetFormatList()).Append(GlossaryRes.AnyFileFilter);
			}
			catch (NotImplementedException)
			{
				return false;
			}
			catch (OperationCanceledException)
			{
				return false;
			}

			if (string.IsNullOrEmpty(fileName))
				fileName = persist.FileName;

			DocumentSaveDialog dialog = new DocumentSaveDialog(document, filters)
			{
				AllowChangeEncoding = allowChangeEncoding,
				FileName = fileName,
				Encoding = encoding,
				InitialDirectory = Path.GetDirectoryName(fileName),
				FilterIndex = formatIndex + 1
			};
			dialog.FileOk += OnSaveDialogFileOk;
			IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
			if (dialog.ShowDialog(windowService != null ? windowService.DialogOwner : ServiceManager.MainWindow) != DialogResult.OK)
				return false;

			fileName = dialog.FileName;
			formatIndex = dialog.FilterIndex - 1;
			encoding = dialog.Encoding;
			return true;
		}

		/// <summary>
		/// Validates the chosen name before the dialog closes. Each filter's text after its last
		/// '|' is lowercased, split on ';' and stripped of leading '*': "Text|*.txt;*.log" gives
		/// [".txt", ".log"]. The list is keyed by filter position, matching FilterIndex - 1.
		/// </summary>
		private void OnSaveDialogFileOk(object sender, CancelEventArgs e)
		{
			DocumentSaveDialog dialog = (DocumentSaveDialog)sender;
			string fileName = dialog.FileName;
			Dictionary<int, string[]> extensions = new Dictionary<int, string[]>();
			foreach (string filter in dialog.Filters)
			{
				int separator = filter.LastIndexOf('|');
				string[] patterns = filter.Substring(separator + 1, filter.Length - separator - 1).ToLower().Split(';');
				string[] filterExtensions = new string[patterns.Length];
				for (int i = 0; i < patterns.Length; i++)
					filterExtensions[i] = patterns[i].TrimStart('*');
				extensions.Add(extensions.Count, filterExtensions);
			}

			string[] selectedExtensions;
			extensions.TryGetValue(dialog.FilterIndex - 1, out selectedExtensions);
			if (selectedExtensions != null && selectedExtensions.Length != 0)
			{
				string defaultExtension = selectedExtensions[0];
				// A first extension still holding '*', such as ".*" from "*.*", leaves the name
				// alone.
				if (!defaultExtension.Contains("*"))
				{
					string extension = Path.GetExtension(fileName).ToLowerInvariant();
					// With the .txt filter, "notes" becomes "notes.txt" and an unknown "a.bak"
					// becomes "a.bak.txt". An extension known to another filter is replaced,
					// unless feature "SaveDialogFilterLikeVS" is available, in which case it is
					// kept.
					if (string.IsNullOrEmpty(extension))
						fileName += defaultExtension;
					else if (defaultExtension != extension)
					{
						bool knownExtension = false;
						foreach (string[] filterExtensions in extensions.Values)
						{
							if (Array.IndexOf(filterExtensions, extension) >= 0)
							{
								knownExtension = true;
								break;
							}
						}
						if (!knownExtension)
							fileName += defaultExtension;
						else if (!ServiceManager.GetService<IFeaturesService>().IsAvailable("SaveDialogFilterLikeVS"))
							fileName = fileName.Substring(0, fileName.Length - extension.Length) + defaultExtension;
					}
				}
			}

			// The dialog's own overwrite prompt is off, so this is the only check. It cancels for
			// a read-only target, for a name used by another open document (case-insensitive), or
			// when the user declines to overwrite.
			dialog.FileName = fileName;
			bool exists = File.Exists(fileName);
			if (exists && (File.GetAttributes(fileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				ServiceManager.Messages.ShowWarning((IWin32Window)null, ShellSR.CannotSaveReadOnlyFile, new object[] { fileName });
				e.Cancel = true;
				return;
			}

			foreach (IDocument document in DocumentList)
			{
				if (document != dialog.Document && string.Compare(document.Moniker, fileName, true) == 0)
				{
					ServiceManager.Messages.ShowWarning((IWin32Window)null, ShellSR.FileInUse);
					e.Cancel = true;
					return;
				}
			}

			e.Cancel = exists && !ServiceManager.Messages.AskQuestion((IWin32Window)null, ShellSR.AskFileOverwrite, new object[] { fileName });
		}

		/// <summary>
		/// A true result from OnDocumentClosing is a veto. The window is read before Dispose; the
		/// document leaves the list before disposal and its window closes afterwards. The
		/// collection request is deferred while SaveEntries has GC suspended.
		/// </summary>
		private bool CloseDocumentVoid(IDocument document)
		{
			if (OnDocumentClosing(document))
				return false;
			try
			{
				IWindow window = document.Window;
				IDocumentInteraction interaction = document as IDocumentInteraction;
				if (interaction != null)
					interaction.OnClosing();
				DocumentList.Remove(document);
				((IDisposable)document).Dispose();
				if (window != null)
					window.Close();
				CollectGarbage();
			}
			catch (OperationCanceledException)
			{
				return false;
			}
			return true;
		}
		#endregion

		#region Opening
		/// <summary>
		/// The document collection is always created. Command routing and the recent-files list
		/// exist only outside Eclipse.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			this.documentCollection = new DocumentCollection(this);
			if (ServiceManager.Shell.IdeType != IdeType.Eclipse)
			{
				this.m_CommandRoute = new CommandTargetHelper();
				(ServiceManager.UIShell as IFilterCommands).AddCommandsFilter(this.m_CommandRoute);
				this.m_RecentFilesList = new RecentFilesList((ServiceManager.GetService<IRecentFilesService>() as RecentFilesService), m_CommandRoute);
			}
		}
		#endregion

		#region Hierarchy

		/// <summary>
		/// When the hierarchy is not a project or no node is known, loaded projects are searched by
		/// moniker and the first match wins. Projects are enumerated only if the project service is
		/// already loaded. A found node's parent becomes the hierarchy.
		/// </summary>
		protected override void VerifyDocumentHierarchy(string localMoniker, ref IHierarchy ppHier, ref INode node)
		{
			if (!(ppHier is IProject) || node == null)
			{
				var projects = ServiceManager.IsServiceLoaded<IProjectService>() ? ServiceManager.Projects.Projects : Enumerable.Empty<IProject>();
				foreach (var curPrj in projects)
				{
					if (curPrj == null)
						continue;

					node = curPrj.GetItemByMoniker(localMoniker, false);
					if (node != null)
						break;
				}
			}

			if (node != null)
				ppHier = node.ParentHierarchy;
		} 
		#endregion

		#region Events
		/// <summary>
		/// Reset drops the search cursor, so the next SearchTarget rebuilds the list with the
		/// current documents.
		/// </summary>
		protected override void OnDocumentAdded(IDocument document)
		{
			base.OnDocumentAdded(document);
			Reset();
		}

		protected override void OnDocumentRemoved(IDocument document)
		{
			base.OnDocumentRemoved(document);
			Reset();
			// After the last document is removed, the status bar returns to Ready.
			if (DocumentList.Count == 0)
			{
				ServiceManager.StatusBar.SetText(GlossaryRes.Ready);
			}
		}
		#endregion

		#region Services

		#region IDocumentService Members

		/// <summary>
		/// A null document returns false; the single entry is saved without closing or prompting.
		/// </summary>
		public override bool SaveDocument(IDocument document, SaveOptions saveOptions, string fileName)
		{
			if (document == null)
				return false;
			var entries = new List<DocumentSaveEntry>(1);
			entries.Add(new DocumentSaveEntry(document, saveOptions, fileName));
			return SaveEntries(entries, saveOptions, false, false);
		}

        /// <summary>
        /// A null collection means every open document.
        /// </summary>
        public override bool SaveDocuments(ICollection<IDocument> documents, SaveOptions saveOptions)
		{
            List<DocumentSaveEntry> entries = new List<DocumentSaveEntry>();
			if (documents != null)
			{
				foreach (IDocument doc in documents)
				{
					entries.Add(new DocumentSaveEntry(doc, saveOptions, null));
				}
			}
			else
			{
				foreach (IDocument doc in this.DocumentList)
				{
					entries.Add(new DocumentSaveEntry(doc, saveOptions, null));
				}
			}
			return SaveEntries(entries, saveOptions, false, false);
		}

		public override bool CloseDocument(IDocument document, SaveOptions saveOptions)
		{
			return CloseDocuments(new IDocument[] { document }, saveOptions);
		}

        /// <summary>
        /// Closes with prompting (closeAll) but leaves projects open (closeProject false); null
        /// means every open document.
        /// </summary>
        public override bool CloseDocuments(IEnumerable<IDocument> documents, SaveOptions saveOptions)
		{
			List<DocumentSaveEntry> entries = new List<DocumentSaveEntry>();
			if (documents != null)
			{
				foreach (IDocument doc in documents)
				{
					entries.Add(new DocumentSaveEntry(doc, saveOptions, null));
				}
			}
			else
			{
				foreach (IDocument doc in this.DocumentList)
				{
					entries.Add(new DocumentSaveEntry(doc, saveOptions, null));
				}
			}
			return SaveEntries(entries, saveOptions, true, false);
		}

        /// <summary>
        /// Gets count of items in container
        /// </summary>
        public int ItemCount
		{
			get { return Count; }
		}
		#endregion

		#endregion

		#region ITextSearchProvider

		/// <summary>
		/// Cursor over the list from GetSearchTargets; null means no search pass has started.
		/// </summary>
		private IEnumerator<ITextSearchProvider> _enumerator;

		/// <summary>
		/// Advances the cursor; returns null before SearchTarget starts a pass and once the list is
		/// exhausted.
		/// </summary>
		public ITextSearchProvider NextTarget
		{
			get
			{
				if (_enumerator == null || !_enumerator.MoveNext())
					return null;
				return _enumerator.Current;
			}
		}

		/// <summary>
		/// The first access builds the list and moves to its first target. An empty list sets the
		/// cursor back to null, so the next access rebuilds it. Later accesses return the current
		/// target without advancing.
		/// </summary>
		public ITextSearchProvider SearchTarget
		{
			get
			{
				if (_enumerator == null)
				{
					_enumerator = GetSearchTargets().GetEnumerator();
					ITextSearchProvider target = NextTarget;
					if (target == null)
						_enumerator = null;
					return target;
				}
				return _enumerator.Current;
			}
		}

		public void Reset()
		{
			_enumerator = null;
		}

		/// <summary>
		/// Always false.
		/// </summary>
		public bool ChangeTarget(ITextSearchProvider newTarget)
		{
			return false;
		}

		/// <summary>
		/// Orders documents starting at the active one and wrapping: with 4 documents and the
		/// active one at index 2, the order is 2, 3, 0, 1. An active document missing from the list
		/// gives IndexOf -1, clamped to 0. With no documents the loop never runs, so the modulo
		/// never divides by zero.
		/// </summary>
		private List<ITextSearchProvider> GetSearchTargets()
		{
			List<ITextSearchProvider> result = new List<ITextSearchProvider>(this.DocumentList.Count);
			
			IDocument document = ServiceManager.Windows.ActiveDocumentWindow?.Document;
			int currentDocumentIndex = document == null ? 0 : Math.Max(this.DocumentList.IndexOf(document), 0);
			for (int i = currentDocumentIndex, end = currentDocumentIndex + this.DocumentList.Count; i < end; i++)
				AddSearchTargets(this.DocumentList[i % this.DocumentList.Count], result);

			return result;
		}

		/// <summary>
		/// A windowless view provider starts from its initial view's control and yields nothing if
		/// that is missing. A windowed document starts from its active view's control, which is
		/// listed if searchable. The remaining views are then walked, skipping the active view and,
		/// for windowless documents, the initial view already handled.
		/// </summary>
		private void AddSearchTargets(IDocument document, List<ITextSearchProvider> result)
		{
			ITextSearchProvider initTarget = null;
			if (document.Window == null)
			{
				if (document is IDocumentViewProvider viewProvider)
				{
					IDocumentView view = viewProvider.Views.Find(viewProvider.InitialView);
					if (view == null)
						return;
					initTarget = view.Control as ITextSearchProvider;
					if (initTarget == null)
						return;
				}
			}

			if (initTarget == null)
			{
				if (document.Window?.ActiveView != null)
				{
					initTarget = document.Window.ActiveView.Control as ITextSearchProvider;
					if (initTarget is ISearchable)
						result.Add(initTarget);
				}
			}
			if (initTarget != null)
				RecurseSearchTargets(initTarget, result);

			if (document is IDocumentViewProvider provider)
			{
				for (int i = 0; i < provider.Views.Count; i++)
				{
					if (provider.Views[i] != document.Window?.ActiveView)
					{
						if ((document.Window == null) && ((document as IDocumentViewProvider)?.InitialView == provider.Views[i].Name))
							continue;

						initTarget = provider.Views[i].Control as ITextSearchProvider;
						if (initTarget != null)
							RecurseSearchTargets(initTarget, result);
					}
				}
			}
		}

		/// <summary>
		/// Depth-first: c's current SearchTarget comes first, skipped if it is c itself to avoid
		/// endless recursion, then each NextTarget until null. Searchable targets are listed before
		/// their children. This consumes c's own enumeration.
		/// </summary>
		private void RecurseSearchTargets(ITextSearchProvider c, List<ITextSearchProvider> result)
		{
			ITextSearchProvider nextTarget = c.SearchTarget;
			if ((nextTarget != null) && (nextTarget != c))
			{
				if (nextTarget is ISearchable)
					result.Add(nextTarget);
				RecurseSearchTargets(nextTarget, result);
			}
			while ((nextTarget = c.NextTarget) != null)
			{
				if (nextTarget is ISearchable)
					result.Add(nextTarget);
				RecurseSearchTargets(nextTarget, result);
			}
		}

		/// <summary>
		/// Built-in overwrite prompting and auto-extension are off because OnSaveDialogFileOk
		/// handles both. The document is kept for the file-in-use check, and the filters are kept
		/// for mapping FilterIndex to extensions.
		/// </summary>
		private class DocumentSaveDialog : FileDialogWithEncoding
		{
			private readonly IDocument document;
			private readonly IEnumerable<string> filters;

			public DocumentSaveDialog(IDocument document, IEnumerable<string> filters)
			{
				this.document = document;
				this.filters = filters;
				this.OverwritePrompt = false;
				this.AddExtension = false;
				this.RestoreDirectory = true;
				this.DefaultExt = string.Empty;
				if (filters != null)
					this.Filter = string.Join("|", filters.ToArray());
			}

			public IDocument Document
			{
				get { return this.document; }
			}

			public IEnumerable<string> Filters
			{
				get { return this.filters; }
			}
		}
		#endregion
	}
}
