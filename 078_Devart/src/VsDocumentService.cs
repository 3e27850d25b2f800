/*
 * Visual Studio-hosted document service: it keeps open documents in the inherited List, exposes
 * them through an invisible project hierarchy, saves through the shell's SaveDocDataToFile, and
 * generates unique names for new documents. Closing and saving first build a sorted save list in
 * PCollectOnPrompt, which may ask the user. For each item, close then shuts the window frame, or
 * saves frameless documents through PPerformOperation2, and finally calls ReleaseDocument.
 * Initialize creates the invisible project that GetHierarchyItem depends on. Unload drops the
 * service provider and deletes the temporary directory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Debugger;
using Devart.Shell.Utils;
using Devart.Shell.Vs;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Encoding = System.Text.Encoding;
using IPersistFileFormat = Devart.Shell.IPersistFileFormat;
using VsHelper = Devart.SytaTor.Vs.VsHelper;

internal class VsDocumentService : AbstractDocumentService, IService, IVsDocumentService
{
	private IVsServiceProvider _serviceProvider;
	private VsInvisibleProject  _invisibleProject;
	private IVsUIShellOpenDocument _uiShellOpenDocument;

	/// <summary>
	/// Maps a lowercase extension without the dot to its FileNameGenerator; entries come from
	/// SetDefaultFileName or are added lazily in CreateDocument.
	/// </summary>
	private Hashtable _extentions;

	public VsDocumentService(IVsServiceProvider sp)
	{
		_serviceProvider = sp;

		_extentions = new Hashtable();
	}

	internal VsInvisibleProject GetInvisibleProject()
	{
		return _invisibleProject;
	}

	public static bool IsPersistableDocument(IDocument documnet)
	{
		return null != documnet && documnet is IPersistFileFormat;
	}

	#region IDocumentService Members

	/// <summary>
	/// On a null document returns E_INVALIDARG with a null hierarchy and itemid uint.MaxValue.
	/// Otherwise it adds a node for the document's moniker on first request and returns the
	/// invisible project and that node's id.
	/// </summary>
	public int GetHierarchyItem(IDocument document, out IVsUIHierarchy ppHier, out uint itemid)
	{
		ppHier = null;
		itemid = uint.MaxValue;

		if (document == null)
			return VSConstants.E_INVALIDARG;

		_invisibleProject.EnsureSolutionExists(true);

		VsHierarchy2 solutionHierarchy = _invisibleProject;
		VsHierarchyNode node = _invisibleProject.GetItem(document.Moniker);
		if (node == null)
		{
			node = new VsInvProjItem(document.Moniker);
			(node as VsInvProjItem).Document = document;
			solutionHierarchy.AddItem(node);
		}

		ppHier = solutionHierarchy;
		itemid = node.ItemId;
		return VSConstants.S_OK;
	}

	public int RegisterDocument(IDocument document, IVsHierarchy pHier, uint itemid)
	{
		// Null and already-listed documents are ignored; the result is always S_OK.
		if (document != null && !List.Contains(document))
			List.Add(document);	
		return VSConstants.S_OK;
	}

	/// <summary>
	/// A null document throws at OnClose. The window is detached whether or not the document is
	/// listed. Temp-file deletion and Dispose happen only for a listed document, and any exception
	/// there is swallowed.
	/// </summary>
	public int ReleaseDocument(IDocument document)
	{
		document.OnClose();

		var documendWindow = document.Window as VsDocumentWindow;
		if (documendWindow != null)
			((WindowService)ServiceManager.Windows).Remove(documendWindow);

		document.Window = null;

		try
		{
			if (this.List.Contains(document))
			{
				this.List.Remove(document);

				if (document.IsNew && IsPersistableDocument(document))
					DeleteTempFile(document.Moniker);

				((IDisposable)document).Dispose();
			}
		}
		catch { }

		return VSConstants.S_OK;
	}

	/// <summary>
	/// Returns true when nothing needs saving or the save succeeds. Returns false without a service
	/// provider, when the user declines to stop debugging, when the shell save is cancelled, or
	/// when saving fails.
	/// </summary>
	internal bool SaveDocumentData(IDocument document, SaveOptions saveOptions, string filePath, bool updateMonickers)
	{
		if (_serviceProvider == null || document == null)
			return false;

		IDebuggerService debugger = ServiceManager.Debugger;
		// Saving a file under debug needs the debugger stopped; new documents skip the question.
		if (debugger.IsStarted() && debugger.IsDocumentDebugging(document.Moniker) && !document.IsNew)
		{
			if (ServiceManager.Messages.AskQuestion(null, DebuggerSR.TerminateDebugForSave))
			{
				debugger.TerminateDebug(false);
			}
			else
			{
				return false;
			}
		}

		// Extract keeps only the save-mode bits, so flags such as PromptToSave do not affect the
		// comparisons below.
		SaveOptions saveOption = saveOptions & SaveOptions.Extract;
		if (saveOption == SaveOptions.NoSave)
			return true;

		// Non-persistable documents, and virtual ones unless saved as, save themselves;
		// SaveCompleted then tells the editor the save finished.
		if (!(document is IPersistFileFormat) || (document.Virtual && saveOption != SaveOptions.SaveAs))
		{
			if (!document.Modified)
				return true;

			try
			{
				document.Save();
				var window = document.Window as VsDocumentWindow;
				if (window != null)
				{
					var persist = window.Editor as Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat;
					if (persist != null)
						persist.SaveCompleted(string.Empty);
				}
			}
			catch (Exception ex)
			{
				ServiceManager.Output.OutputString("General",ex.Message, false);
				ServiceManager.Messages.ShowError(null, ex);
				return false;
			}
		}
		else
		{
			var editor = (VsDocumentWindow)document.Window;
			if (editor == null)
				return false;

			IVsUIShell shell = (IVsUIShell)((System.IServiceProvider)_serviceProvider).GetService(typeof(SVsUIShell));
			if (shell == null)
				return false;


			// A new document has no real file yet, so it is forced to SaveAs.
			if (document.IsNew)
				saveOption = SaveOptions.SaveAs;

			// If the document is not dirty and is not saved as, do nothing 
			if (!document.Modified && saveOption != SaveOptions.SaveAs)
				return true;

			string originalDocumentFile = document.Moniker;

			string newMoniker;
			int cancelled;

			// Save modes other than AlwaysSave and SaveAs pass flags of 0.
			VSSAVEFLAGS saveFlags = 0;

			if (saveOption == SaveOptions.AlwaysSave)
				saveFlags = VSSAVEFLAGS.VSSAVE_Save;
			else if (saveOption == SaveOptions.SaveAs)
				saveFlags = VSSAVEFLAGS.VSSAVE_SaveAs;

			// A supplied filePath takes precedence over the current moniker.
			shell.SaveDocDataToFile(saveFlags, editor.Editor, filePath != null ? filePath : document.Moniker, out newMoniker, out cancelled);

			if (cancelled != 0)
				return false;

			// The running document table is renamed only when the shell returned a different
			// moniker and the caller asked for monikers to be updated.
			if (originalDocumentFile != newMoniker & updateMonickers)
			{
				IVsRunningDocumentTable runningDocTable = (IVsRunningDocumentTable)((System.IServiceProvider)_serviceProvider).GetService(typeof(SVsRunningDocumentTable));
				runningDocTable.RenameDocument(originalDocumentFile, newMoniker, new IntPtr(-1), uint.MaxValue);
			}
		}

		return true;
	}

	/// <summary>
	/// An already-open document is returned as is. For a new document with an extension, the
	/// trailing digits before the extension become a placeholder, and candidate names are tried
	/// until one is free. For example "C:\Temp\Query3.sql" becomes "C:\Temp\Query&lt;name&gt;.sql",
	/// with the index starting at 3, so "Query3.sql", "Query4.sql" and so on are tried.
	/// </summary>
	internal override IDocument CreateDocument(string moniker, ref string view, Guid factoryId, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item, bool isModal)
	{
		//  Check if document exists
		IDocument document = FindDocument(moniker);
		if (document != null)
		{
			return document;
		}

		string extention = Path.GetExtension(moniker).TrimStart('.').ToLower();
		string fileName = null;

		int index = 1;
		if (createNew && extention != string.Empty)
		{
			int is1 = moniker.IndexOf("<name>");
			if (is1 < 0)
			{
				int flag = moniker.LastIndexOf('.' + extention, StringComparison.OrdinalIgnoreCase);

				// Walks back over digits just before the extension; i stops at the first digit, or
				// stays at the extension when there are none.
				int i = flag;
				while (i > 0 && char.IsDigit(moniker[i - 1]))
					i--;

				if (i != flag)
				{
					index = int.Parse(moniker.Substring(i, flag - i));
					moniker = moniker.Remove(i, flag - i).Insert(i, "<name>");
				}
				else
					moniker = moniker.Insert(i, "<name>");
				is1 = i;
			}

			if (is1 >= 0)
			{
				// A placeholder at the start, or right after a backslash, has no base name, so the
				// extension's generator supplies one. For example "C:\Temp\5.sql" tries
				// "SQL1.sql", "SQL2.sql" and so on. In that case format can stay null because it
				// is not used.
				bool useDefaultName = is1 == 0 || moniker[is1 - 1] == '\\';

				FileNameGenerator provider = (FileNameGenerator)_extentions[extention];
				if (provider == null)
				{
					provider = new FileNameGenerator(extention.ToUpper());
					_extentions.Add(extention, provider);
				}

				string moniker1 = moniker;

				string format = null;
				if (is1 > 0)
				{
					char c = moniker[is1 - 1];
					// A digit before the placeholder gets a space separator so the two numbers do
					// not run together.
					if (c >= '0' && c <= '9')
						format = " {0}";
					else
						format = "{0}";
				}

				// A candidate is accepted only when both lookups, by full path and by file name,
				// succeed with a cookie of 0 or uint.MaxValue. The name is then claimed by
				// creating an empty file, replacing any existing one. A found document, a failed
				// lookup or a failed file creation advances the index.
				while (true)
				{
					moniker = moniker1.Replace("<name>", useDefaultName ? provider.NextName() : string.Format(format, index));

					IVsRunningDocumentTable runningDocTable = (IVsRunningDocumentTable)((System.IServiceProvider)_serviceProvider).GetService(typeof(SVsRunningDocumentTable));

					IVsHierarchy pHier;
					uint num;
					uint dwDocCookie;
					IntPtr bstrMkDocument;

					int hr = runningDocTable.FindAndLockDocument(0, moniker, out pHier, out num, out bstrMkDocument, out dwDocCookie);
					if (bstrMkDocument != IntPtr.Zero)
						Marshal.Release(bstrMkDocument);

					if (hr >= 0)
					{
						if (dwDocCookie == 0 || dwDocCookie == uint.MaxValue)
						{
							hr = runningDocTable.FindAndLockDocument(0, Path.GetFileName(moniker), out pHier, out num, out bstrMkDocument, out dwDocCookie);
							if (bstrMkDocument != IntPtr.Zero)
								Marshal.Release(bstrMkDocument);

							if (hr >= 0)
							{
								if (dwDocCookie == 0 || dwDocCookie == uint.MaxValue)
								{
									try
									{
										if (File.Exists(moniker))
											File.Delete(moniker);

										File.Create(moniker).Close();
									}
									catch
									{
										index++;
										continue;
									}
									break;
								}
							}
						}
					}
					index++;
				}
			}
			fileName = Path.GetFileName(moniker);
		}

		// Documents are always created non-modal here, whatever isModal says.
		document = base.CreateDocument(moniker, ref view, factoryId, createNew, encoding, hierarchy, item, false);
		if (fileName != null && document != null)
		{
			// A generated document is saved to its new file at once and added to the project.
			document.Name = fileName;
			((IPersistFileFormat) document).Save(moniker,0,false);
			VsHelper.AddFileIntoProject(document, true);
		}
		return document;
	}

	protected override void Initialize()
	{
		base.Initialize();

		_invisibleProject = new Devart.Shell.Vs.VsInvisibleProject(_serviceProvider);
		_uiShellOpenDocument = _serviceProvider.GetService(typeof(SVsUIShellOpenDocument).GUID) as IVsUIShellOpenDocument;
	}

	private void DeleteTempFile(string filePath)
	{
		// ensure we've been passed a temp file
		if (!filePath.StartsWith(ServiceManager.Shell.TemporaryDirectory, StringComparison.InvariantCultureIgnoreCase))
			return;

		// create a wildcard string which matches any file with the same 
		// name (but maybe a different extension)
		string searchPath = Path.GetFileNameWithoutExtension(filePath) + ".*";

		// delete any matching file
		foreach (string fileName in Directory.GetFiles(ServiceManager.Shell.TemporaryDirectory, searchPath))
		{
			try
			{
				// Each file's failure is ignored so the remaining matches are still deleted.
				if (File.Exists(fileName))
					File.Delete(fileName);
			}
			catch
			{}
		}
	}

	/// <summary>
	/// Builds a sorted save list. With PromptToSave, every item starts as NoSave and only the items
	/// the user selects get the original options back. Null means the user cancelled.
	/// </summary>
	/// <summary>
	/// Saves the listed documents that have no frame to close them: each is told it is closing,
	/// then saved unless its option is NoSave or it is unmodified; a cancel or a failed save
	/// aborts. The caller releases the documents; this service keeps no projects to close.
	/// </summary>
	private void PPerformOperation2(IList<ItemSaveInfo> items, SaveOptions saveOptions, bool closeAfterSave, bool closeProjects, Action beforeCloseDocumentsCallback)
	{
		foreach (ItemSaveInfo item in items)
		{
			IDocument document = item.Item as IDocument;
			if (document == null)
				continue;
			try
			{
				// The flag ensures OnClosing runs once per item; the document may change the
				// item's SaveOptions through the ref argument.
				if (closeAfterSave && !item.OnClosingCalled)
				{
					item.OnClosingCalled = true;
					document.OnClosing(ref item.SaveOptions);
				}
			}
			catch (OperationCanceledException)
			{
				// A cancel from the document becomes OperationAbortedException, which
				// CloseDocuments turns into a false result.
				throw new OperationAbortedException();
			}
			if ((item.SaveOptions & SaveOptions.Extract) != SaveOptions.NoSave && document.Modified
				&& !SaveDocument(document, item.SaveOptions, item.NewFileName))
				throw new OperationAbortedException();
		}
		// The callback runs only after every item has been saved or skipped.
		if (beforeCloseDocumentsCallback != null)
			beforeCloseDocumentsCallback();
	}

	/// <summary>
	/// Without PromptToSave each item keeps the given options. With it, a dialog result other than
	/// Cancel or Yes leaves every item at NoSave, so callers close without saving.
	/// </summary>
	private IList PCollectOnPrompt(IEnumerable<IDocument> documents, SaveOptions options)
	{
		List<ItemSaveInfo> saveList = new List<ItemSaveInfo>();
		foreach (IDocument document in documents)
			saveList.Add(new ItemSaveInfo(document, options, null));

		saveList.Sort(new ItemSaveInfoComparer());

		// Display save dialog for selected documents
		if ((options & SaveOptions.PromptToSave) != 0)
		{
			SavePromptForm savePrompt = new SavePromptForm();

			if ((options & SaveOptions.NoCancelButton) != 0)
				savePrompt.ShowCancelButton = false;

			foreach (ItemSaveInfo item in saveList)
			{
				item.SaveOptions = SaveOptions.NoSave;
				savePrompt.AddItem(item, false, true);
			}

			System.Windows.Forms.DialogResult result = savePrompt.ShowDialog(ServiceManager.Windows.DialogOwner);

			if (result == System.Windows.Forms.DialogResult.Cancel)
				return null;

			if (result == System.Windows.Forms.DialogResult.Yes)
			{
				foreach (Devart.Shell.SaveItem item in savePrompt.GetSelectedItems())
					((ItemSaveInfo)item.Item).SaveOptions = options;
			}
		}
		return saveList;
	}

	#endregion

	#region public override IDocument ActiveDocument

	public override IDocument ActiveDocument
	{
		get
		{
			return base.ActiveDocument;
		}
		set
		{
			// The frame is shown only when the window is not already active, then the base records
			// the document.
			if (value != null)
			{
				var window = value.Window as VsDocumentWindow;
				if (window != null && ServiceManager.Windows.ActiveWindow != window)
					window.GetWindowFrame().Show();
			}

			base.ActiveDocument = value;
		}
	}

	#endregion

	#region public override bool CloseDocument(IDocument document, SaveOptions saveOptions)

	public override bool CloseDocument(IDocument document, SaveOptions saveOptions)
	{
		if (document == null)
			throw new ArgumentException("'document' cannot be null");

		// A null document throws here rather than being passed into the list.
		return CloseDocuments(new IDocument[] {document}, saveOptions);
	}

	#endregion

	#region public override bool CloseDocuments(IEnumerable<IDocument> documents, SaveOptions saveOptions)

	public override bool CloseDocuments(IEnumerable<IDocument> documents, SaveOptions saveOptions)
	{
		if (documents == null)
			throw new ArgumentException("'documents' cannot be null");

		// A null list means the user cancelled; an empty input closes nothing and reports success.
		IList saveList = PCollectOnPrompt(documents, saveOptions);
		if (saveList == null)
			return false;

		if (saveList.Count == 0)
			return true;

		foreach(ItemSaveInfo item in saveList)
		{
			IDocument document = (IDocument)item.Item;
			VsDocumentWindow window = document.Window as VsDocumentWindow;
			
			try
			{
			if (window != null)
			{
				Microsoft.VisualStudio.Shell.Interop.__FRAMECLOSE frameClose;

				// Each of NoSave, AlwaysSave and any other mode maps to its own frame-close flag
				// value, letting the frame handle prompting and saving itself.
				switch (item.SaveOptions & SaveOptions.Extract)
				{
					case SaveOptions.NoSave:
						frameClose = (Microsoft.VisualStudio.Shell.Interop.__FRAMECLOSE)0x10100;
						break;
					case SaveOptions.AlwaysSave:
						frameClose = (Microsoft.VisualStudio.Shell.Interop.__FRAMECLOSE)0x10200;
						break;
					default:
						frameClose = (Microsoft.VisualStudio.Shell.Interop.__FRAMECLOSE)0x10400;
						break;
				}

				int hr = window.GetWindowFrame().CloseFrame((uint)frameClose);
				// A negative result or a result of 1 stops the loop with false; documents already
				// processed stay released and later ones stay open.
				if (hr < 0 || hr == 1)
					return false;
			}
			else
			{
			var list = new List<ItemSaveInfo>(1);
			list.Add(item);
			// Frameless documents are saved here with closeAfterSave set, so each is told it is
			// closing first; the item's own options decide the save.
			PPerformOperation2(list, saveOptions, true, false, null);
			}
			}
			catch(OperationAbortedException)
			{
			return false;
			}

			// Reached only after a successful close or save, so an aborted document stays
			// registered.
			this.ReleaseDocument(document);
		}

		return true;
	}

	#endregion

	#region public override bool SaveDocuments(ICollection<IDocument> documents, SaveOptions saveOptions)

	public override bool SaveDocuments(ICollection<IDocument> documents, SaveOptions saveOptions)
	{
		if (documents == null)
			throw new ArgumentException("'documents' cannot be null");

		IList saveList = PCollectOnPrompt(documents, saveOptions);

		if (saveList == null)
			return false;

		foreach (ItemSaveInfo item in saveList)
		{
			// Items left at NoSave pass through SaveDocumentData, which returns true for them. The
			// first failure stops the loop, and earlier saves remain.
			if (!SaveDocument((IDocument)item.Item, item.SaveOptions, item.NewFileName))
				return false;
		}
		return true;
	}

	#endregion

	#region public override bool SaveDocument(IDocument document, SaveOptions saveOptions, string moniker)

	public override bool SaveDocument(IDocument document, SaveOptions saveOptions, string newMoniker)
	{
		// Public saves always rename the running document table entry when the moniker changes.
		return SaveDocumentData(document, saveOptions, newMoniker, true);
	}

	/// <summary>
	/// Saves in a chosen format while the file watcher ignores the file, so the write is not
	/// reported as an outside change. The watch is restored in finally under the possibly new
	/// moniker.
	/// </summary>
	public bool SaveDocumentWithFormat(IDocument doc, IPersistFileFormat persist, string fileName, int formatIndex)
	{
		VsDocumentWindow editor = (VsDocumentWindow)doc.Window;
		if (editor == null)
			return false;

		string originalDocumentFile = doc.Moniker;
		bool isNew = doc.IsNew;

		// prevent file watch receive FileSystemEvent about changing file
		IFileChangeService fileWatcher = ServiceManager.FileChange;

		if (fileWatcher != null)
			fileWatcher.RemoveFile(originalDocumentFile);

		try
		{
			editor.isTransferring = true;

			persist.Save(fileName, formatIndex, false);
		}
		catch (Exception e)
		{
			Tracer.WriteException(e);
			editor.isTransferring = false;
			return false;
		}

		finally
		{
			// restore file wather
			if (fileWatcher != null)
				fileWatcher.AddFile(doc.Moniker);
		}
		// The comparison ignores case. A new document saved under another name has its temp files
		// removed and the saved file added to the project.
		if (string.Compare(doc.Moniker, originalDocumentFile, true) != 0 & isNew)
		{
			// if new file saved as new with other extension we need:
			// - remove temp file
			DeleteTempFile(originalDocumentFile);

			// - create new file 
			VsHelper.AddFileIntoProject(doc, false); ;
		}

		return true;
	}

	#endregion

	#region public override void Unload()

	public override void Unload()
	{
		base.Unload();

		// With the provider cleared, later SaveDocumentData calls return false.
		_serviceProvider = null;

		if (Directory.Exists(ServiceManager.Shell.TemporaryDirectory))
		{
			try
			{
				// The recursive delete removes all temp files, including those of unsaved new
				// documents; failures are ignored.
				Directory.Delete(ServiceManager.Shell.TemporaryDirectory, true);
			}
			catch
			{}
		}
	}

	#endregion

	public void SetDefaultFileName(string extention, string nameFormat)
	{
		// The first registration for an extension wins. CreateDocument looks keys up lowercase and
		// without a dot, so registrations need that form to be found.
		if (!_extentions.ContainsKey(extention))
			_extentions.Add(extention, new FileNameGenerator(nameFormat));
	}

	/// <summary>
	/// Produces a prefix followed by a counter starting at 1, for example "SQL1" then "SQL2". The
	/// counter is never reset, so numbering continues across documents.
	/// </summary>
	private class FileNameGenerator
	{
		private string m_nameFormat;
		private int m_counter;

		public FileNameGenerator(string nameFormat)
		{
			m_nameFormat = nameFormat;
			m_counter = 1;
		}

		public string NextName()
		{
			return string.Format("{0}{1}", m_nameFormat, m_counter++);
		}
	}
}
