/*
 * Saves and closes documents and the projects that own them through one routine, pXt, which groups
 * the TXX records by project, asks the user which items to save, saves documents before their
 * projects, and then closes documents and, on request, removes projects. The public SaveDocument,
 * SaveDocuments, CloseDocument and CloseDocuments methods wrap their documents in TXX records and
 * call pXt. pXt calls SaveItems, which calls SaveDocumentCore, which may open the Save As dialog
 * whose FileOk handler reads filterExtensions and dialogDocument, both set only while that dialog
 * is open. Nested pXt calls share activeSaveInfos and saveNesting, so an inner call reuses the
 * outer call's records, and only the outermost call suspends collection and UI context changes.
 * The class also yields text search targets starting from the active document and keeps a recent
 * file list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Devart.Shell.Utils;
using System.IO;
using Devart.Shell;
using System.Windows.Forms;
using Devart.Shell.Controls;
using Devart.Shell.TextEditor;
using System.Text;
using System.Runtime.CompilerServices;

namespace YX
{
	#region Class KX7

	/// <summary>
	/// Combines the document collection inherited from fXy with text search, cache, command target
	/// and recent file provider members.
	/// </summary>
	internal class KX7 : fXy, ITextSearchProvider, ICacheable, ICommandTarget, Devart.Shell.IRecentFileProvider
	{
		#region Methods

		#region Constructors

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public KX7()
			: base()
		{
			recentFileList = new MruList();
			recentFileList.IgnoreCase = true;
		}

		#endregion

		#region Save

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private TXX FindActiveSaveInfo (object target)
		{
			foreach (TXX dectInfo in activeSaveInfos)
			{
				if (dectInfo.GG0 == target)
				{
					return dectInfo;
				}
			}

			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal bool pXt (IList<TXX> saveList, SaveOptions options, bool close_, bool closeWorkspace, Action initializeCallback = null)
		{
			if (saveList == null || saveList.Count == 0)
				return true;

			this.saveNesting ++;

			// closedCount is shared by nested calls, so only the outermost call resets it.
			if (this.saveNesting == 1)
			{
				this.closedCount = 0;
			}

			//prepare save list for recursive calls
			List<TXX> cache_ = new List<TXX>();
			// A target that an enclosing pXt call is already handling is swapped for that call's
			// record, so the once-only flags set there (JGf, QGn, tGk, qGL, yGY) keep this call
			// from repeating its OnClosing, prompt, save or close. For example, if a document's
			// OnClosing closes the same document again, the inner call finds JGf already true.
			// Only the new records go into cache_, and only those are removed again at the end.
			for (int lci = 0; lci < saveList.Count; lci ++)
			{
				TXX detect_ = saveList[lci];

				TXX existedDetect = this.FindActiveSaveInfo(detect_.GG0);
				if (existedDetect == null)
				{
					cache_.Add(detect_);
				}
				else
				{
					saveList[lci] = existedDetect;
				}
			}

			this.activeSaveInfos.AddRange(cache_);

			try
			{
				//rearrange list
				List<TXX> noHost = new List<TXX>();
				// Maps each project to the record that stands for it and to the records of its
				// documents; anything without a project goes into noHost.
				Dictionary<IProject, KeyValuePair<TXX, List<TXX>>> hostMap = new Dictionary<IProject, KeyValuePair<TXX, List<TXX>>>();
				for (int lci = 0; lci < saveList.Count; lci ++)
				{
					TXX detect_ = saveList[lci];
					IProject project_ = detect_.GG0 as IProject;
					IDocument document_ = detect_.GG0 as IDocument;
					// OnClosing runs once per record, guarded by JGf, and may change the record's
					// save option through the ref argument. Projects get it only when the whole
					// workspace is being closed.
					if (close_)
					{
						try
						{
							if (!detect_.JGf)
							{
								detect_.JGf = true;
								if (closeWorkspace && (project_ != null))
									project_.OnClosing(ref detect_.jG1);
								if (document_ != null)
									document_.OnClosing(ref detect_.jG1);
							}
						}
						catch (OperationAbortedException)
						{
							return false;
						}
					}

					// A document whose item sits in a project is grouped under the document's
					// Hierarchy.
					if ((document_ != null) && (document_.Item != null) && (document_.Item.ParentHierarchy is IProject))
						project_ = document_.Hierarchy as IProject;

					if (project_ != null)
					{
						KeyValuePair<TXX, List<TXX>> hostItem_;
						if (!hostMap.ContainsKey(project_))
						{
							TXX dectInfo_ = null;
							// If the project itself is in the list, its own record stands for it;
							// if a document is seen first, a NoSave placeholder for the project is
							// made instead.
							if (document_ == null)
								dectInfo_ = detect_;
							else
							{
								dectInfo_ = new TXX(project_, SaveOptions.NoSave, null);
								// Inserting at the front shifts every item up by one, so lci is
								// raised to keep the loop on the current item.
								saveList.Insert(0, dectInfo_);
								lci ++;
							}

							hostItem_ = new KeyValuePair<TXX, List<TXX>>(dectInfo_, new List<TXX>());

							hostMap[project_] = hostItem_;
						}
						else
							hostItem_ = hostMap[project_];

						if (document_ != null)
							hostItem_.Value.Add(detect_);
						else if (hostItem_.Key != detect_)
						{
							// When the project's own record arrives after a placeholder, the
							// placeholder is removed and lci lowered to match the shift. Trace:
							// [docA, P] gives [X, docA, P] with lci 1; at lci 2, P replaces X, the
							// list becomes [docA, P] and lci is 1 again, so the loop ends.
							if (saveList.Remove(hostItem_.Key))
								lci --;
							hostItem_ = new KeyValuePair<TXX, List<TXX>>(detect_, hostItem_.Value);
							hostMap[project_] = hostItem_;
						}
					}
					else
						noHost.Add(detect_);
				}

				//#AskSave
				if (close_)
				{
					// The save prompt is built only when closing; plain saves use the options as
					// given.
					using (SavePromptForm savePrompt = new SavePromptForm())
					{
						savePrompt.AllowSelectItems = false;
						savePrompt.ShowCancelButton = (options & SaveOptions.DisableCancel) == 0;

						ArrayList selected_ = new ArrayList();
						//true if has some selected (dirty) items outside folders
						bool hasSelectedInRoot = false;
						foreach (IProject project_ in hostMap.Keys)
						{
							KeyValuePair<TXX, List<TXX>> hostItem_ = hostMap[project_];
							TXX dectInfo_ = hostItem_.Key;
							SaveOptions projectSaveOptions_ = dectInfo_.jG1 & SaveOptions.PromptUserMask;

							// A project is offered when it is new or modified and its option is
							// Modified, or when its option is SaveAs.
							bool folderSelected_ = ((project_.IsNew || project_.Modified) && projectSaveOptions_ == SaveOptions.Modified) ||
								projectSaveOptions_ == SaveOptions.SaveAs;
							bool parentAdded_ = false;

							List<TXX> items_ = hostItem_.Value;
							items_.Sort(new DXL());
							foreach (TXX detectInfo_ in items_)
							{
								// QGn marks records that have already been shown, in this call or
								// an enclosing one, so no item is listed twice.
								if (detectInfo_.QGn)
									continue;

								detectInfo_.QGn = true;

								SaveOptions detectOptions_ = detectInfo_.jG1 & SaveOptions.PromptUserMask;
								// A document is offered when the caller asked for PromptUser, when
								// it is new or modified under the Modified option, or when its
								// option is SaveAs.
								if ((options & SaveOptions.PromptUser) != 0 || ((((IDocument)detectInfo_.GG0).IsNew ||
									((IDocument)detectInfo_.GG0).Modified) &&
									detectOptions_ == SaveOptions.Modified) || detectOptions_ == SaveOptions.SaveAs)
								{
									if (!parentAdded_)
									{
										// The project row is added once, before its first offered
										// document. It is checked unless its option is NoSave or
										// it was shown before, so a placeholder project row starts
										// unchecked.
										savePrompt.AddItem(dectInfo_, false, (projectSaveOptions_ != SaveOptions.NoSave) && (!dectInfo_.QGn));
										dectInfo_.QGn = true;
										selected_.Add(dectInfo_);

										parentAdded_ = true;
										hasSelectedInRoot = true;
									}

									savePrompt.AddItem(detectInfo_, true, true);
									selected_.Add(detectInfo_);
								}
							}

							// A project that needs saving still gets its own row when none of its
							// documents were offered.
							if (folderSelected_ && !parentAdded_)
							{
								savePrompt.AddItem(dectInfo_, false, true);
								selected_.Add(dectInfo_);

								hasSelectedInRoot = true;
							}
						}

						bool header_ = false;
						noHost.Sort(new DXL());
						foreach (TXX detectInfo_ in noHost)
						{
							if (detectInfo_.QGn)
								continue;

							detectInfo_.QGn = true;

							SaveOptions detectOptions_ = detectInfo_.jG1 & SaveOptions.PromptUserMask;
							if ((options & SaveOptions.PromptUser) != 0 || ((((IDocument)detectInfo_.GG0).IsNew ||
								((IDocument)detectInfo_.GG0).Modified) &&
								detectOptions_ == SaveOptions.Modified) || detectOptions_ == SaveOptions.SaveAs)
							{
								// The miscellaneous header is added only when project rows exist;
								// documents outside projects then get the same flag as documents
								// listed under a project.
								if (!header_ && hasSelectedInRoot)
								{
									savePrompt.AddItem(ShellSR.MiscellaneousFiles, false, true);

									header_ = true;
								}

								savePrompt.AddItem(detectInfo_, hasSelectedInRoot, true);
								selected_.Add(detectInfo_);
							}
						}

						if (selected_.Count > 0)
						{
							DialogResult dr_ = savePrompt.ShowDialog(ServiceManager.MainWindow);
							// Cancel aborts the whole operation before anything is saved or
							// closed.
							if (dr_ == DialogResult.Cancel)
								return false;

							// Every offered record is first reset to NoSave; only when the answer
							// is Yes are the items still checked set back to Modified. Rows that
							// are not TXX records, such as the header, are skipped.
							foreach (TXX detectInfo_ in selected_)
							{
								detectInfo_.jG1 = SaveOptions.NoSave;
							}

							if (dr_ == DialogResult.Yes)
							{
								foreach (SaveItem saveItem_ in savePrompt.GetSelectedItems())
								{
									if (saveItem_.Item is TXX)
										((TXX)saveItem_.Item).jG1 = SaveOptions.Modified;
								}
							}
						}
					}
				}
				//#EndAskSave

				IToolWindow activeWindow = ServiceManager.Windows.ActiveWindow as IToolWindow;

				// Used in the finally block: the active tool window is reactivated only when the
				// drop in Count matches the documents closed by this call and its nested calls,
				// e.g. 5 open and 2 closed gives 5 == 3 + 2.
				int oldCount_ = Count;

				// Only the outermost call suspends collection and UI context changes; the matching
				// finally undoes both.
				if (this.saveNesting == 1)
				{
					this.SuspendCollection();
					if (ServiceManager.UIShell.GUIMode == GUIMode.IDE)
						ServiceManager.UIContexts.SetUIContextChangesSuspense(true);
				}
				try
				{
					//#AskSaveProject
					object projectService_ = ServiceManager.TryGetService<IProjectService>();
					// Without a project service, projects are neither pre-saved nor saved; only
					// documents are saved.
					if (projectService_ != null)
					{
						foreach (IProject project_ in hostMap.Keys)
						{
							KeyValuePair<TXX, List<TXX>> hostItem_ = hostMap[project_];
							TXX dectInfo_ = hostItem_.Key;
							// PreSaveProject runs once per project record and may change its
							// option and path through ref; the directory of that path becomes the
							// default folder for the project's new documents.
							if (!dectInfo_.tGk)
							{
								dectInfo_.tGk = true;
								if (!PreSaveProject(projectService_, project_, ref dectInfo_))
									return false;
							}

							if (!this.SaveItems(hostItem_.Value, Path.GetDirectoryName(dectInfo_.SGH)))
								return false;
						}
					}

					// Documents outside any project get an empty host folder, so SaveItems falls
					// back to the default file directory.
					if (!this.SaveItems(noHost, string.Empty))
					{
						return false;
					}

					// Projects are saved only after all documents have been saved.
					if (projectService_ != null)
					{
						foreach (IProject project_ in hostMap.Keys)
						{
							KeyValuePair<TXX, List<TXX>> hostItem_ = hostMap[project_];
							TXX dectInfo_ = hostItem_.Key;

							if (!dectInfo_.qGL)
							{
								dectInfo_.qGL = true;
								// XGr is set to true before the call, and the result is written
								// over it afterwards.
								dectInfo_.XGr = true;
								dectInfo_.XGr = this.SaveProject(projectService_, project_, ref dectInfo_);
								if (!dectInfo_.XGr)
									return false;
							}
						}

						// The workspace is told it was saved only once, by the outermost call.
						if (this.saveNesting == 1)
							this.NotifyWorkspaceSaved(projectService_);
					}
					//#EndAskSaveProject

					if (close_)
					{
						if (initializeCallback != null)
							initializeCallback ();

						// The active document is moved to the end so it closes last; the loop
						// breaks right after changing the list, before its enumerator is advanced
						// again.
						foreach (TXX detectInfo_ in saveList)
						{
							IDocument document_ = detectInfo_.GG0 as IDocument;

							if ((document_ != null) && (ServiceManager.Documents.ActiveDocument == document_))
							{
								saveList.Remove(detectInfo_);
								saveList.Add(detectInfo_);
								break;
							}
						}

						foreach (TXX dectInfo_ in saveList)
						{
							IDocument document_ = dectInfo_.GG0 as IDocument;
							
							// yGY makes each document close once even across nested calls; a
							// failed close returns false and leaves the rest open.
							if (document_ != null && !dectInfo_.yGY)
							{
								dectInfo_.yGY = true;
								if (!this.CloseDocumentCore(document_))
									return false;
								
								++this.closedCount;
							}
						}

						// Projects are removed only when the whole workspace is closed, and only
						// after their documents.
						if (projectService_ != null && closeWorkspace)
						{
							foreach (TXX dectInfo_ in saveList)
							{
								IProject project_ = dectInfo_.GG0 as IProject;
								if (project_ != null && !dectInfo_.yGY)
								{
									dectInfo_.yGY = true;
									if (!this.RemoveProject(projectService_, project_))
										return false;
								}
							}
						}
					}
				}
				finally
				{
					if (this.saveNesting == 1)
					{
						// Errors from reactivating the window or resuming collection are traced
						// and swallowed, so UI context changes are still resumed.
						try
						{
							if ((activeWindow != null) && (oldCount_ == (Count + this.closedCount)))
								activeWindow.Activate();

							this.ResumeCollection();
						}
						catch (Exception e_)
						{
							Tracer.WriteException (e_);
						}

						if (ServiceManager.UIShell.GUIMode == GUIMode.IDE)
							ServiceManager.UIContexts.SetUIContextChangesSuspense(false);
					}
				}
			}
			finally
			{
				// Only the records this call added are removed, so an enclosing call can still
				// find its own records.
				this.saveNesting --;

				if (this.saveNesting == 0)
					this.closedCount = 0;

				//restore list
				foreach (TXX info in cache_)
				{
					this.activeSaveInfos.Remove(info);
				}
			}

			return true;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private bool PreSaveProject(object projectService, IProject project, ref TXX saveInfo)
		{
			IProjectWorkspace PIServWork = projectService as IProjectWorkspace;
			if (PIServWork == null)
				return false;

			return PIServWork.PreSaveProject(project, ref saveInfo.jG1, ref saveInfo.SGH);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private bool SaveProject(object projectService, IProject project, ref TXX saveInfo)
		{
			IProjectWorkspace PIServWork = projectService as IProjectWorkspace;
			if (PIServWork == null)
				return false;

			return PIServWork.SaveProject(project, ref saveInfo.jG1, ref saveInfo.SGH);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void NotifyWorkspaceSaved(object projectService)
		{
			IProjectWorkspace server = projectService as IProjectWorkspace;
			if (server == null)
				return;

			server.OnWorkspaceSaved();
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private bool RemoveProject(object projectService, IProject project)
		{
			IProjectWorkspace server = projectService as IProjectWorkspace;
			if (server == null)
				return false;

			return server.RemoveProject(project);
		}

		#endregion

		#region Document management

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected override void Initialize()
		{
			base.Initialize();
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected override void VerifyDocumentHierarchy(string moniker, ref IHierarchy hierarchy, ref INode item)
		{
			if (!(hierarchy is IProject) || (item == null))
			{
				if (ServiceManager.IsServiceLoaded(typeof(IProjectService)))
				{
					foreach (IProject project_ in ServiceManager.Projects.Projects)
					{
						if (project_ == null)
							continue;

						item = project_.GetItemByMoniker(moniker, false);
						if (item != null)
							break;
					}
				}
			}

			if (item != null)
				hierarchy = item.ParentHierarchy;
		}

		#endregion

		#region Override

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected override void OnInsertComplete(int index, object item)
		{
			base.OnInsertComplete(index, item);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected override void OnRemoveComplete(int index, object item)
		{
			base.OnRemoveComplete(index, item);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal override void OnDocumentSaved(IDocument document, string oldMoniker)
		{
			base.OnDocumentSaved(document, oldMoniker);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected override void OnDocumentActivated(IDocument document)
		{
			base.OnDocumentActivated(document);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected override void OnDocumentDeactivated(IDocument document)
		{
			base.OnDocumentDeactivated(document);
		}

		#endregion

		#endregion

		#region Garbage collection

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void SuspendCollection()
		{
			if (this.nDD() == 0)
				this.SDQ = this.oDA;

			int count = this.nDD();
			this.pDS(count + 1);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void ResumeCollection()
		{
			if (this.nDD() > 0)
			{
				int count = this.nDD();
				this.pDS(count - 1);

				if (this.nDD() == 0)
				{
					this.CDL(this.SDQ);

					if (this.collectPending)
						this.CollectGarbage();
				}
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void CollectGarbage()
		{
			if (this.nDD() == 0)
			{
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();

				collectPending = false;
			}
			else
				collectPending = true;
		}

		#endregion

		#region IHierarchyContainer Members

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public override bool SaveDocument(IDocument document, SaveOptions options, string newMoniker)
		{
			if (document == null)
				return false;

			List<TXX> docInfos = new List<TXX>(1);
			docInfos.Add(new TXX(document, options, newMoniker));

			return this.pXt(docInfos, options, false, false, null);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public override bool SaveDocuments(ICollection<IDocument> documents, SaveOptions options)
		{
			List<TXX> docInfos = new List<TXX>();
			if (documents != null)
			{
				foreach (IDocument document in documents)
					docInfos.Add(new TXX(document, options, null));
			}
			else
				foreach (IDocument document in this.InnerList)
					docInfos.Add(new TXX(document, options, null));

			return this.pXt(docInfos, options, false, false, null);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public override bool CloseDocument(IDocument document, SaveOptions options)
		{
			if (document == null || this.InnerList.IndexOf(document) < 0)
				return false;

			List<TXX> docInfos = new List<TXX>(1);
			docInfos.Add(new TXX(document, options, null));

			return this.pXt(docInfos, options, true, false, null);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public override bool CloseDocuments(IEnumerable<IDocument> documents, SaveOptions options)
		{
			List<TXX> docInfos = new List<TXX>();
			if (documents != null)
			{
				foreach (IDocument document in documents)
					docInfos.Add(new TXX(document, options, null));
			}
			else
				foreach (IDocument document in this.InnerList)
					docInfos.Add(new TXX(document, options, null));

			return this.pXt(docInfos, options, true, false, null);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public override void Unload()
		{
			((IFilterCommands)ServiceManager.UIShell).RemoveCommandsFilter(this);

			base.Unload();
		}

		#endregion

		#region Text Search

		public int ItemCount
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				return this.Count;
			}
		}

		/// <summary>
		/// Continues the enumeration that SearchTarget started and returns null once it is
		/// exhausted. The enumerator is static, so all instances share one search position.
		/// </summary>
		public ITextSearchProvider NextTarget
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				if (!searchEnumerator.MoveNext())
					return null;

				return searchEnumerator.Current;
			}
		}

		/// <summary>
		/// Starts a new enumeration each time it is read, so a search begins again from the active
		/// document.
		/// </summary>
		public ITextSearchProvider SearchTarget
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				searchEnumerator = this.GetSearchTargets().GetEnumerator();
				if (!searchEnumerator.MoveNext())
					return null;

				return searchEnumerator.Current;
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public ITextSearchProvider GetSearchTargetByName(string targetName)
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void SetSearchFilter(string filterName)
		{
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private bool SaveItems(IList itemList, string hostFolder)
		{
			bool restoreDefltDir_ = false;
			if (string.IsNullOrEmpty(hostFolder) || !Directory.Exists(hostFolder))
			{
				hostFolder = RegUtils.DefaultFileDirectory;
				restoreDefltDir_ = true;
			}

			try
			{
				foreach (TXX dectInfo in itemList)
				{
					IDocument document_ = dectInfo.GG0 as IDocument;
					if (document_ != null)
					{
						// qGL makes each document save once. XGr is set to true first, so a nested
						// call that reaches this record while the save is still running counts it
						// as a success; the real result then replaces it.
						if (!dectInfo.qGL)
						{
							dectInfo.qGL = true;
							dectInfo.XGr = true;
							dectInfo.XGr = this.SaveDocumentCore(document_, dectInfo.jG1, dectInfo.SGH, ref hostFolder);
						}
						if (!dectInfo.XGr)
							return false;
					}
				}
			}
			finally
			{
				if (restoreDefltDir_)
					RegUtils.DefaultFileDirectory = hostFolder;
			}

			return true;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private bool SaveDocumentCore(IDocument document, SaveOptions options, string newMoniker, ref string hostFolder)
		{
			if (document == null)
				throw new ArgumentException("Document cannot be null.");

			if (this.savingDocuments.Contains(document))
				return true;

			this.savingDocuments.Add(document);
			try
			{
				string oldMoniker = document.Moniker;

				IPersistFileFormat persistFileFormat = document as IPersistFileFormat;

				// A new file-backed document without a target path from the caller gets one in the
				// current host folder.
				if ((persistFileFormat != null) && document.IsNew && string.IsNullOrEmpty(newMoniker))
					newMoniker = Path.Combine (hostFolder, Path.GetFileName(document.Moniker));

				// The NoSave check comes after the target path for new documents has been filled
				// in.
				if (options == SaveOptions.NoSave)
					return true;

				//if file is not modified and not new, then there is no need to save it.
				if ((options == SaveOptions.Modified) && !document.Modified && !document.IsNew)
					return true;

				// A true result from OnDocumentSaving cancels the save.
				if (OnDocumentSaving(document, ref options, ref newMoniker))
					return false;

				// Documents that are not file-backed, and virtual ones not being saved under a new
				// name, save themselves, and only when modified or under ForceSave.
				if ((persistFileFormat == null) || (document.Virtual && (options != SaveOptions.SaveAs)))
				{
					if (document.Modified || (options == SaveOptions.ForceSave))
					{
						try
						{
							document.Save();
						}
						catch (OperationAbortedException)
						{
							return false;
						}
					}
				}
				else
				{
					//#GetSaveOptions
					bool saveAs_ = (document.IsNew && ((newMoniker == null) || (newMoniker == String.Empty) || (options == SaveOptions.Modified))) || (options == SaveOptions.SaveAs);

					//checking of readonly doesn't called if "Save As" requested

					if (!saveAs_ && !document.IsNew && File.Exists(persistFileFormat.FileName))
					{
						FileAttributes attributes_ = File.GetAttributes(persistFileFormat.FileName);
						document.ReadOnly = (attributes_ & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
						if (document.ReadOnly)
						{
							string message_ = String.Format(StringsRes.SaveReadOnlyFileText,
								document.Name, ServiceManager.Shell.ApplicationName);

							int res_ = ServiceManager.Messages.ShowCustomMessage(null, message_,
								StringsRes.SaveReadOnlyFileCaption,
								CommonHelpKeywords.SaveReadOnly, new string[] { GlossaryRes.SaveAsButton,
									GlossaryRes.OverwriteButton, GlossaryRes.CancelButton }, 0, 2, MessageBoxIcon.Warning);
							if (res_ == 0)
								saveAs_ = true;
							else if (res_ == 1)
							{
								FileUtils.ClearReadOnlyAttribute(persistFileFormat.FileName);
								document.ReadOnly = false;
							}
							else
								return false;
						}
					}

					int formatIndex_ = -1;
					// The current encoding is read before the dialog so the dialog can show it and
					// the save can apply the chosen one.
					Encoding curEncoding = null;

					ISupportEncoding supportEncoding_ = persistFileFormat as ISupportEncoding;
					if (supportEncoding_ != null)
					{
						curEncoding = supportEncoding_.Encoding;
					}

					//if user cancel "Save As" dialog
					if (saveAs_ && !this.ShowSaveAsDialog(document, persistFileFormat, ref newMoniker, ref formatIndex_, ref curEncoding, supportEncoding_ != null))
					{
						return false;
					}
					//#EndGetSaveOptions

					if (this.JD4() != null)
					{
						this.JD4().RemoveFile(persistFileFormat.FileName);
					}

					try
					{
						if (supportEncoding_ != null)
						{
							supportEncoding_.Encoding = curEncoding;
						}

						// An empty or null new moniker saves under the old one.
						string saveMoniker_ =
							((newMoniker == null) || (newMoniker == "") ) ?
							oldMoniker : newMoniker;

						persistFileFormat.Save(saveMoniker_, formatIndex_, false);
					}
					catch (OperationAbortedException)
					{
						return false;
					}
					finally
					{
						if (this.JD4() != null)
						{
							this.JD4().AddFile(persistFileFormat.FileName);
						}
					}

					// After a file save, later documents in SaveItems use this file's folder.
					hostFolder = Path.GetDirectoryName(document.Moniker);
				}

				try
				{
					OnDocumentSaved(document, oldMoniker);
				}
				catch (OperationAbortedException)
				{
					return false;
				}
			}
			finally
			{
				this.savingDocuments.Remove(document);
			}

			return true;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private bool ShowSaveAsDialog (IDocument document, IPersistFileFormat persistFileFormat, ref string path, ref int index, ref Encoding encoding, bool allowChangeEncoding)
		{
			List<string> formatList = new List<string>();

			formatList.Add(GlossaryRes.AnyFileFilter);

			try
			{
				persistFileFormat.GetFormatList(formatList, ref index);
				if (formatList.Count == 0)
				{
					return true;
				}
			}
			catch (NotImplementedException)
			{
				return false;
			}
			catch (OperationAbortedException)
			{
				return false;
			}

			if ((index < 0) || (index >= formatList.Count))
				index = 0;

			if (string.IsNullOrEmpty(path))
			{
				path = persistFileFormat.FileName;
			}

			// Each filter keeps the text after its last '|', in lower case, split on ';' with
			// leading '*' removed, keyed by zero-based index: "Text (*.txt)|*.txt;*.log" gives
			// [".txt", ".log"], and "*.*" gives [".*"].
			filterExtensions = new Dictionary<int, string[]>();

			for (int lci = 0; lci < formatList.Count; lci++)
			{
				string filter_ = formatList[lci];
				int separatorIndex_ = filter_.LastIndexOf('|');
				filter_ = filter_.Substring(separatorIndex_ + 1, filter_.Length - separatorIndex_ - 1).ToLower();

				string[] saveExts = filter_.Split(new char[] { ';' });
				string[] exts_ = new string[saveExts.Length];
				for (int lci2 = 0; lci2 < saveExts.Length; lci2++)
				{
					exts_[lci2] = saveExts[lci2].TrimStart(new char[] { '*' });
				}
				filterExtensions.Add(lci, exts_);
			}

			string lpstrDefFilter_ = string.Join("|", formatList.ToArray());

			CustomFileDialog saveDialog_ = new CustomFileDialog();
			saveDialog_.AllowChangeEncoding = allowChangeEncoding;
			// Overwrite prompts and extensions are left to SaveDialogFileOk, which checks the
			// final name itself.
			saveDialog_.OverwritePrompt = false;
			saveDialog_.FileOk += new System.ComponentModel.CancelEventHandler(SaveDialogFileOk);
			saveDialog_.Filter = lpstrDefFilter_;
			saveDialog_.InitialDirectory = Path.GetDirectoryName(path);
			saveDialog_.AddExtension = false;
			// The dialog's FilterIndex is one-based, while index is zero-based.
			saveDialog_.FilterIndex = index + 1;
			saveDialog_.FileName = path;
			saveDialog_.DefaultExt = "";
			saveDialog_.RestoreDirectory = true;
			saveDialog_.Encoding = encoding;

			// Lets the FileOk handler skip the document being saved when looking for name clashes.
			this.dialogDocument = document;

			IWindowService windowService_ = ServiceManager.TryGetService<IWindowService> ();
			// Modal mode is entered through the window service when there is one, and left in the
			// finally.
			if (windowService_ != null)
				windowService_.EnterModalMode (IntPtr.Zero);

			DialogResult res_;
			string fileName_;
			int filterIndex_;
			Encoding dialogEncoding_;

			try
			{
				res_ = saveDialog_.ShowDialog(windowService_ != null ? windowService_.DialogOwner : ServiceManager.MainWindow);
				fileName_ = saveDialog_.FileName;
				filterIndex_ = saveDialog_.FilterIndex;
				dialogEncoding_ = saveDialog_.Encoding;
			}
			finally
			{
				if (windowService_ != null)
					windowService_.LeaveModalMode ();
				saveDialog_.FileOk -= new System.ComponentModel.CancelEventHandler(SaveDialogFileOk);
				saveDialog_.Dispose();
			}

			this.dialogDocument = null;

			filterExtensions.Clear();
			filterExtensions = null;

			if (res_ != DialogResult.OK)
				return false;

			path = fileName_;
			index = filterIndex_ - 1;
			encoding = dialogEncoding_;

			return true;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void SaveDialogFileOk (object sender, CancelEventArgs e)
		{
			CustomFileDialog dlg_ = (CustomFileDialog)sender;
			string fileName_ = dlg_.FileName;

			string[] exts_ = null;
			filterExtensions.TryGetValue(dlg_.FilterIndex - 1, out exts_);

			if ((exts_ != null) && (exts_.Length != 0))
			{
				string ext_ = "";

				string defExt_ = "";
				defExt_ = (exts_[0]);

				if (!defExt_.Contains("*"))
				{
					ext_ = Path.GetExtension(fileName_).ToLowerInvariant();
					// A name without an extension gets the default. A name whose extension belongs
					// to another filter has it replaced by the default unless the VS-style feature
					// is on; an unknown extension gets the default appended. With filter [".sql"],
					// "a.txt" becomes "a.sql" if ".txt" is listed elsewhere, and "a.bak" becomes
					// "a.bak.sql".
					if (ext_ == "")
						fileName_ += defExt_;
					else if (defExt_ != ext_)
					{
						bool found_ = false;

						foreach (string[] value_ in filterExtensions.Values)
						{
							if (Array.IndexOf(value_, ext_) >= 0)
							{
								found_ = true;
								break;
							}
						}

						if (!found_)
							fileName_ += defExt_;
						else
						{
							if (!ServiceManager.Shell.InitParameters.Features.EnableSaveDialogFilterVSBehaviour)
								fileName_ = fileName_.Substring(0, fileName_.Length - ext_.Length) + defExt_;
						}
					}
				}
			}

			dlg_.FileName = fileName_;

			bool fileExists_ = File.Exists(fileName_);
			if (fileExists_ &&
					(File.GetAttributes(fileName_) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				ServiceManager.Messages.ShowWarning(null, ShellSR.CannotSaveReadOnlyFile, new object[] { fileName_ });
				e.Cancel = true;
				return;
			}

			foreach (IDocument document_ in this)
			{
				if (document_ != this.dialogDocument)
				{
					// Monikers are compared case-insensitively.
					if (string.Compare(document_.Moniker, fileName_, true) == 0)
					{
						ServiceManager.Messages.ShowWarning(null, ShellSR.FileInUse);
						e.Cancel = true;
						return;
					}
				}
			}

			// The overwrite question is asked only for files that exist.
			e.Cancel = fileExists_ &&
				!ServiceManager.Messages.AskQuestionFormatted(null, ShellSR.AskFileOverwrite, new object[] { fileName_ });
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private bool CloseDocumentCore(IDocument document)
		{
			if (this.CDn(document))
				return false;

			try
			{
				document.OnClose();
				if (document.Window != null)
					document.Window.OnDocumentClosed();

				this.jDH(document);

				((IDisposable)document).Dispose();

				this.CollectGarbage();
			}
			catch (OperationAbortedException)
			{
				return false;
			}

			return true;
		}
		#endregion

		#region Shortcuts

		public string ShortcutContext
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				return string.Empty;
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void RegisterCommandHandlers(string shortcutContext, string command, CommandHandler handler, CommandHandler query)
		{
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public CommandStatus UpdateCommand(ICommand command, object commandArgs)
		{
			// Reports every command as enabled without handling it.
			return CommandStatus.Enabled;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public CommandStatus InvokeCommand(ICommand command, object commandArgs)
		{
			return CommandStatus.Enabled;
		}
		#endregion

		#region IRecentFileProvider Members

		public string[] RecentFiles
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				// Returns a copy, so callers cannot change the list.
				string[] entryList_ = new string[recentFileList.ItemList.Count];
				recentFileList.ItemList.CopyTo(entryList_, 0);

				return entryList_;
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void OpenRecentFile(string moniker, string group)
		{
			// A file that no longer exists is reported and dropped from the recent list instead of
			// being opened.
			if (!File.Exists(moniker))
			{
				ServiceManager.Messages.ShowError(null, Devart.Shell.ShellSR.InvalidRecentFile, new object[] { moniker });
				recentFileList.RemoveItem(moniker);

				return;
			}

			ServiceManager.UIShell.OpenEditor(moniker, group,
				Guid.Empty, null, null, null);
		}
		#endregion

		#region RecentFiles

		public event EventHandler ListChanged;

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void OnListChanged()
		{
			if (this.ListChanged != null)
				this.ListChanged(this, EventArgs.Empty);
		}


		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private IEnumerable<ITextSearchProvider> GetSearchTargets()
		{
			IDocumentWindow window_ = ServiceManager.Windows.ActiveDocumentWindow as IDocumentWindow;
			IDocument document_ = window_ != null ? window_.Document : null;

			if (document_ != null)
			{
				foreach (ITextSearchProvider searchTarget in this.GetDocumentSearchTargets(document_))
				{
					yield return searchTarget;
				}
			}

			int activeIndex_ = this.InnerList.IndexOf(document_);
			for (int lci = activeIndex_ + 1; lci < this.Count; lci++)
			{
				foreach (ITextSearchProvider searchTarget in this.GetDocumentSearchTargets(this[lci]))
				{
					yield return searchTarget;
				}
			}

			for (int lci = 0; lci < activeIndex_; lci++)
			{
				foreach (ITextSearchProvider searchTarget in this.GetDocumentSearchTargets(this[lci]))
				{
					yield return searchTarget;
				}
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private IEnumerable<ITextSearchProvider> GetDocumentSearchTargets (IDocument document)
		{
			if (document.Window == null)
				yield break;

			ITextSearchProvider searchTarget_ = null;
			if (document.Window.ActiveView != null)
				searchTarget_ = document.Window.ActiveView.Control as ITextSearchProvider;

			if (searchTarget_ != null)
			{
				foreach (ITextSearchProvider target in this.GetNestedSearchTargets(searchTarget_))
				{
					if (target == searchTarget_)
						continue;

					yield return target;
				}
			}

			ISupportSplittedLayout supportSplits_ = document as ISupportSplittedLayout;

			if (supportSplits_ != null)
			{
				for (int lci = 0; lci < supportSplits_.VisibleViews.Count; lci++)
				{
					if (supportSplits_.VisibleViews[lci] == document.Window.ActiveView)
						continue;

					searchTarget_ = supportSplits_.VisibleViews[lci].Control as ITextSearchProvider;
					if (searchTarget_ == null)
						continue;

					foreach (ITextSearchProvider target in this.GetNestedSearchTargets(searchTarget_))
					{
						if (target == searchTarget_)
							continue;

						yield return target;
					}
				}
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private IEnumerable<ITextSearchProvider> GetNestedSearchTargets(ITextSearchProvider textSearchProvider)
		{
			if (textSearchProvider is ISearchable)
			{
				yield return textSearchProvider;
			}
			
			ITextSearchProvider subTextSearchProvider_ = textSearchProvider.SearchTarget;
			if (subTextSearchProvider_ != null && subTextSearchProvider_ != textSearchProvider)
			{
				foreach (ITextSearchProvider target in this.GetNestedSearchTargets(subTextSearchProvider_))
				{
					yield return target;
				}
			}

			subTextSearchProvider_ = textSearchProvider.NextTarget;
			while (subTextSearchProvider_ != null)
			{
				foreach (ITextSearchProvider target in this.GetNestedSearchTargets(subTextSearchProvider_))
				{
					yield return target;
				}
				subTextSearchProvider_ = textSearchProvider.NextTarget;
			}
		}
		#endregion

		#region Fields

		private MruList recentFileList;
		private IDocument dialogDocument;
		/// <summary>
		/// Static, so every instance shares one search position.
		/// </summary>
		private static IEnumerator<ITextSearchProvider> searchEnumerator;
		/// <summary>
		/// Non-null only while the Save As dialog is being prepared or shown.
		/// </summary>
		private Dictionary<int, string[]> filterExtensions;
		/// <summary>
		/// Depth of running pXt calls; 1 marks the outermost.
		/// </summary>
		private int saveNesting;
		private int closedCount;
		private bool collectPending;
		/// <summary>
		/// Documents currently inside SaveDocumentCore.
		/// </summary>
		private List<IDocument> savingDocuments = new List<IDocument>();
		private Hashtable commandTable = new Hashtable();
		private List<ICommandBarControl> commandControls = new List<ICommandBarControl>();
		/// <summary>
		/// Records of all pXt calls still running, looked up by FindActiveSaveInfo.
		/// </summary>
		private List<TXX> activeSaveInfos = new List<TXX>();
		#endregion
	}
	#endregion
}
