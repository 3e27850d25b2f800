/*
 * Runs the document service on the Visual Studio shell. Open documents are tracked in the base
 * List and registered as nodes of an invisible default project, which Initialize must create
 * first. Closing and saving pass through ConvertDocumentsToSaveItemList, which may prompt the user
 * and yields null on cancel. Each item's options then pick a frame close mode or a save path. New
 * documents get generated names, an empty file and an IsNew flag, and their temp files are removed
 * on close, rename and Unload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell.Repository;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using Devart.Shell.LanguageService;

namespace Devart.Shell.Vs
{
	/// <summary>
	/// Реализация IDocumentService для VS.
	/// </summary>
	class VsDocumentService : DocumentService, IVsDocumentService
	{
		IVsServiceProvider serviceProvider;
		VsInvisibleProject defaultProject = null;
		IVsUIShellOpenDocument openDocument;
		/// <summary>
		/// Maps a lower-case extension without its dot to the NewDocData that names new documents
		/// of that kind.
		/// </summary>
		Hashtable newDocTable;

		public VsDocumentService(IVsServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;
			newDocTable = new Hashtable();
		}

		protected override void Initialize()
		{
			base.Initialize ();
			this.defaultProject = new VsInvisibleProject(serviceProvider);
			object service = serviceProvider.GetService(typeof(SVsUIShellOpenDocument).GUID);
			openDocument = service as IVsUIShellOpenDocument;
		}

		/// <summary>
		/// True only for a non-null document that implements IPersistFileFormat.
		/// </summary>
		public static bool IsDocumentFileBased(IDocument document)
		{
			if (document != null && document is IPersistFileFormat)
				return true;
			return false;
		}

		/// <summary>
		/// Uses reflection on the runtime type, so it does nothing unless that type has a public
		/// IsNew property.
		/// </summary>
		internal static void SetDocumentNewFlag(IDocument document)
		{
			PropertyInfo propIsNew = document.GetType().GetProperty("IsNew");
			if (propIsNew != null)
				propIsNew.SetValue(document, true, null);
		}

		/// <summary>
		/// Reuses the node already stored under the document's moniker, or adds a new one, and
		/// returns the invisible project and item id; List is not touched here.
		/// </summary>
		public int AddDocument(IDocument document, out IVsUIHierarchy hier, out uint itemId)
		{
			hier = null;
			itemId = VSConstants.VSITEMID_NIL;
			if (document == null)
				return VSConstants.E_INVALIDARG;
			defaultProject.EnsureSolutionExists(true);
			VsHierarchy2 ownHier = defaultProject;

			VsHierarchyNode existingItem = defaultProject.GetItem(document.Moniker);
			if (existingItem == null)
			{
				existingItem = new VsInvProjItem(document.Moniker);
				(existingItem as VsInvProjItem).Document = document;
				ownHier.AddItem(existingItem);
			}
			hier = ownHier;
			itemId = existingItem.ItemId;
			return VSConstants.S_OK;
		}

		public int AddDocument(IDocument document, IVsHierarchy hier, uint itemId)
		{
			if (document != null && !List.Contains(document))
				List.Add(document);
			return VSConstants.S_OK;
		}

		/// <summary>
		/// The document is notified and its window released first; only a document still in List is
		/// removed, cleared of temp files and disposed, with any exception there swallowed.
		/// </summary>
		public int RemoveDocument(IDocument document)
		{
			document.OnClose();

			// free document window
			VsDocumentWindow wnd = document.Window as VsDocumentWindow;
			if (wnd != null)
				((WindowService)ServiceManager.Windows).Remove( wnd );
			document.Window = null;

			// free document
			try
			{
				if (List.Contains(document))
				{
					List.Remove(document);
					// remove temp file
					if (document.IsNew && IsDocumentFileBased(document))
						RemoveDocumentTempFile(document.Moniker);
					document.Dispose();
				}
			}
			catch {}
			return VSConstants.S_OK;
		}

		internal VsInvisibleProject DefaultProject
		{
			get { return this.defaultProject; }
		}

		/// <summary>
		/// Acts only on monikers under FileUtils.TemporaryFolder and deletes every file there with
		/// the same base name, e.g. TXT1.txt gives mask TXT1.* and also removes TXT1.bak.
		/// </summary>
		void RemoveDocumentTempFile(string moniker)
		{
			if (!moniker.StartsWith(FileUtils.TemporaryFolder, StringComparison.InvariantCultureIgnoreCase))
				return;
			string fileMask = Path.GetFileNameWithoutExtension(moniker) + ".*";
			string[] files = Directory.GetFiles(FileUtils.TemporaryFolder, fileMask);
			foreach (string file in files)
			{
				try
				{
					if (File.Exists(file))
						File.Delete(file);
				}
				catch {}
			}
		}

		/// <summary>
		/// With ShowDialog, every item is first set to DiscardChanges, and only items left selected
		/// under Yes regain the caller's options; any other answer discards all changes, and Cancel
		/// yields null.
		/// </summary>
		private IList ConvertDocumentsToSaveItemList(ICollection documents, SaveOptions saveOptions)
		{
			ArrayList saveItems = new ArrayList();
			foreach (IDocument doc in documents)
				saveItems.Add(new ItemSaveInfo(doc, saveOptions, null));
			saveItems.Sort(new ItemSaveInfoComparer());

			if((saveOptions & SaveOptions.ShowDialog) != 0)
			{
				SavePromptForm spForm = new SavePromptForm();
				if ((saveOptions & SaveOptions.DisableCancel) != 0)
					spForm.ShowCancelButton = false;
				foreach (ItemSaveInfo item in saveItems)
				{
					item.SaveOptions = SaveOptions.DiscardChanges;
					spForm.AddItem(item, false, true);
				}

				DialogResult result = spForm.ShowDialog(ServiceManager.Windows.DialogOwner);
				if (result == DialogResult.Cancel)
					return null;
				if (result == DialogResult.Yes)
				{
					foreach(SaveItem item in spForm.GetSelectedItems())
						((ItemSaveInfo)item.Item).SaveOptions = saveOptions;
				}
			}
			return saveItems;
		}

		public override IDocument ActiveDocument
		{
			get { return base.ActiveDocument; }
			// Shows the frame only when it is not already the active window, then records the
			// document in the base class.
			set 
			{
				if (value != null)
				{
					VsDocumentWindow vsDocWin = value.Window as VsDocumentWindow;
					if (vsDocWin != null && ServiceManager.Windows.ActiveWindow != vsDocWin)
						vsDocWin.Frame.Show();
				}
				base.ActiveDocument = value;
			}
		}

		public override bool CloseDocument(IDocument document, SaveOptions saveOptions)
		{
			if (document == null)
				throw new ArgumentException("'document' cannot be null");
			return CloseDocuments(new IDocument[] { document }, saveOptions);
		}

		/// <summary>
		/// An empty collection succeeds without prompting. Otherwise the first frame that refuses
		/// with a negative HRESULT, or an OperationAbortedException, returns false, leaving later
		/// documents open while earlier ones are already closed and removed.
		/// </summary>
		public override bool CloseDocuments(ICollection documents, SaveOptions saveOptions)
		{
			if (documents == null)
				throw new ArgumentException("'documents' cannot be null");
			if (documents.Count == 0)
				return true;

			IList saveItems = ConvertDocumentsToSaveItemList(documents, saveOptions);
			if (saveItems == null)
				return false;

			foreach (ItemSaveInfo item in saveItems)
			{
				IDocument doc = (IDocument)item.Item;
				VsDocumentWindow window = doc.Window as VsDocumentWindow;

				try
				{
					if (window != null)
					{
						// Close window
						__FRAMECLOSE frameClose;
						// Only DiscardChanges and SaveIfDirty map to silent modes; any other
						// masked option lets the frame prompt.
						switch(item.SaveOptions & SaveOptions.Mask)
						{
							case SaveOptions.DiscardChanges:
								frameClose = __FRAMECLOSE.FRAMECLOSE_NoSave;
								break;
							case SaveOptions.SaveIfDirty:
								frameClose = __FRAMECLOSE.FRAMECLOSE_SaveIfDirty;
								break;
							default:
								frameClose = __FRAMECLOSE.FRAMECLOSE_PromptSave;
								break;
						}
						int hr = window.Frame.CloseFrame((uint)frameClose);
						if (hr < 0)
							return false;
					}
					else
						// Close without window
						SaveItems(new ItemSaveInfo[] { item }, saveOptions, true, false);
				}
				catch (OperationAbortedException)
				{
					return false;
				}

				// Remove from document list
				RemoveDocument(doc);
			}
			return true;
		}

		/// <summary>
		/// Stops at the first failed save; items switched to DiscardChanges count as saved because
		/// SaveDocument returns true for them.
		/// </summary>
		public override bool SaveDocuments(ICollection documents, SaveOptions saveOptions)
		{
			if (documents == null)
				throw new ArgumentException("'documents' cannot be null");
			IList saveItems = ConvertDocumentsToSaveItemList(documents, saveOptions);
			if (saveItems == null)
				return false;
			foreach (ItemSaveInfo item in saveItems)
			{
				if (!SaveDocument((IDocument)item.Item, item.SaveOptions, item.NewFileName))
					return false;
			}
			return true;
		}


		public override bool SaveDocument(IDocument document, SaveOptions saveOptions, string newMoniker)
		{
			return SaveDocument(document, saveOptions, newMoniker, true);
		}

		/// <summary>
		/// Documents that are not file-based, or are virtual without SaveAs, are saved by
		/// document.Save() only when modified. File-based documents go through SaveDocDataToFile
		/// with the window's editor, and a changed name is pushed into the running document table
		/// when renameRDTEntry is set.
		/// </summary>
		internal bool SaveDocument(IDocument document, SaveOptions saveOptions, string newMoniker, bool renameRDTEntry)
		{
			if (serviceProvider == null || document == null)
				return false;
			SaveOptions mask = saveOptions & SaveOptions.Mask;
			if (mask == SaveOptions.DiscardChanges)
				return true;

			// By precedence this reads: not IPersistFileFormat, or Virtual while the mask is not
			// SaveAs.
			if (!(document is IPersistFileFormat) || document.Virtual && mask != SaveOptions.SaveAs)
			{
				if (!document.Modified)
					return true;
				try
				{
					document.Save();
					if (document.Window != null)
						(((VsDocumentWindow)document.Window).Editor as Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat).SaveCompleted(string.Empty);
				}
				catch (Exception ex)
				{
					ServiceManager.Output.OutputString("General", ex.Message, false);
					ServiceManager.Messages.ShowError((IWin32Window)null, ex);
					return false;
				}
			}
			else
			{
				VsDocumentWindow window = (VsDocumentWindow)document.Window;
				if (window == null)
					return false;
				IVsUIShell vsShell = (IVsUIShell)serviceProvider.GetService(typeof(SVsUIShell));
				if (vsShell == null)
					return false;

				// Forcing SaveAs also lets an unmodified new document pass the check below.
				if (document.IsNew)
					mask = SaveOptions.SaveAs;

				if (!document.Modified && mask != SaveOptions.SaveAs)
					return true;

				string oldMoniker = document.Moniker;

				VSSAVEFLAGS saveFlags = VSSAVEFLAGS.VSSAVE_Save;
				// SaveIfDirty is passed on as a plain save, so the document keeps its current
				// moniker.
				if (mask == SaveOptions.SaveIfDirty)
					saveFlags = VSSAVEFLAGS.VSSAVE_Save;
				else if (mask == SaveOptions.SaveAs)
					saveFlags = VSSAVEFLAGS.VSSAVE_SaveAs;

				string newDocumentName;
				int pfCancelled;
				vsShell.SaveDocDataToFile( 
					saveFlags, 
					window.Editor, 
					newMoniker != null ? newMoniker : document.Moniker, 
					out newDocumentName, out pfCancelled
					);
				if (pfCancelled != 0)
					return false;
				if (oldMoniker != newDocumentName)
				{
					if (renameRDTEntry)
					{
						IVsRunningDocumentTable rdt = ((IVsRunningDocumentTable)serviceProvider.GetService(
							typeof(SVsRunningDocumentTable)));
						rdt.RenameDocument(oldMoniker, newDocumentName, new IntPtr(-1), VSConstants.VSITEMID_NIL);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// The old moniker leaves file-change watching before the write, and the finally re-adds
		/// document.Moniker, which is the new name after a successful save;
		/// IgnoreDocumentNameChanges is reset only on failure.
		/// </summary>
		public bool SaveFileDocument(IDocument document, IPersistFileFormat persistFile, string filename, int formatIndex)
		{
			VsDocumentWindow window = (VsDocumentWindow)document.Window;
			if (window == null)
				return false;

			string oldMoniker = document.Moniker;
			bool isNew = document.IsNew;
			// Remove file from supervision
			ServiceManager.FileChange.RemoveFile(oldMoniker);
			try
			{
				try
				{
					window.IgnoreDocumentNameChanges = true;
					persistFile.Save(filename, formatIndex, false);
				}
				catch (Exception ex)
				{
					Utils.Tracer.WriteException(ex);
					window.IgnoreDocumentNameChanges = false;
					return false;
				}
			}
			finally
			{
				ServiceManager.FileChange.AddFile(document.Moniker);
			}

			// Remove temp doc
			if (string.Compare(document.Moniker, oldMoniker, true) != 0)
			{
				if (isNew)
					RemoveDocumentTempFile(oldMoniker);
			}
			return true;
		}

		/// <summary>
		/// An open document for the moniker is returned as is. For createNew with an extension, the
		/// moniker becomes a template with a &lt;name&gt; slot, a free name is searched, and the
		/// created document is named, saved once and flagged IsNew.
		/// </summary>
		public override IDocument InternalCreateDocument(
			string moniker, 
			ref string view, 
			Guid factoryId, 
			bool createNew, 
			Encoding encoding, 
			IHierarchy hierarchy, 
			INode item,
			bool isModal
			)
		{
			// Find document
			IDocument document;
			document = FindDocument(moniker);
			if (document != null)
				return document;

			string ext = FileUtils.GetExtension(moniker).ToLower();
			string newName = null;
			int nameIndex = 1;
			if (createNew && ext != string.Empty)
			{
				// Without an explicit slot, any digits before the extension become the first
				// index: C:\Docs\Query12.txt turns into C:\Docs\Query<name>.txt with nameIndex 12.
				int pos = moniker.IndexOf("<name>");
				if (pos < 0)
				{
					int dotPos = moniker.LastIndexOf("." + ext, StringComparison.OrdinalIgnoreCase);
					int digiStart = dotPos;
					for (; digiStart > 0 && char.IsDigit(moniker[digiStart - 1]); digiStart--);
					if (digiStart != dotPos)
					{
						nameIndex = int.Parse(moniker.Substring(digiStart, dotPos - digiStart));
						moniker = moniker.Remove(digiStart, dotPos - digiStart).Insert(digiStart, "<name>");
					}
					else
						moniker = moniker.Insert(digiStart, "<name>");
					pos = digiStart;
				}

				bool isLatin = false;
				if (pos >= 0)
				{
					// A slot at the start or after a backslash takes names from the per-extension
					// counter, so C:\Docs\<name>.txt becomes C:\Docs\TXT1.txt.
					isLatin = pos == 0 || moniker[pos - 1] == '\\';
					NewDocData newDocData = (NewDocData)newDocTable[ext];
					if (newDocData == null)
					{
						newDocData = new NewDocData(ext.ToUpper());
						newDocTable.Add(ext, newDocData);
					}

					string baseName = moniker;
					string nameFormat = null;
					// After a digit the index gets a leading space; otherwise it is appended
					// directly, so Query<name>.txt yields Query12.txt.
					if (pos > 0)
					{
						char prevChar = moniker[pos-1];
						if (prevChar >= '0' && prevChar <= '9')
							nameFormat = " {0}";
						else
							nameFormat = "{0}";
					}

					// A candidate is accepted only when both the full path and the bare file name
					// look up with a cookie of 0 or uint.MaxValue; any other outcome, including a
					// failed lookup, moves to the next index.
					while (true)
					{
						// Get Moniker
						moniker = baseName.Replace("<name>", isLatin ? newDocData.GetNextName() : string.Format(nameFormat, nameIndex));
						IVsRunningDocumentTable rdt = ((IVsRunningDocumentTable)serviceProvider.GetService(
							typeof(SVsRunningDocumentTable)));

						IVsHierarchy pHierRDTEntry;
						uint itemid, docCookie;
						IntPtr docData;
						int hr = rdt.FindAndLockDocument(
							(uint)_VSRDTFLAGS.RDT_NoLock, moniker, 
							out pHierRDTEntry, out itemid, out docData, out docCookie
							);
						// The returned document data is a COM out pointer carrying a reference, so
						// it is released after each lookup.
						if (docData != IntPtr.Zero)
							System.Runtime.InteropServices.Marshal.Release(docData);
						if (hr >= 0)
						{
							if (docCookie == 0 || docCookie == uint.MaxValue)
							{
								// Check Name
								hr = rdt.FindAndLockDocument(
									(uint)_VSRDTFLAGS.RDT_NoLock, Path.GetFileName(moniker), 
									out pHierRDTEntry, out itemid, out docData, out docCookie
									);
								if (docData != IntPtr.Zero)
									System.Runtime.InteropServices.Marshal.Release(docData);
								if (hr >= 0)
								{
									if (docCookie == 0 || docCookie == uint.MaxValue)
									{
										try
										{
											// Delete existing file
											if (File.Exists(moniker))
												File.Delete(moniker);
											// Create new file
											File.Create(moniker).Close();
										}
										catch 
										{
											// If the file cannot be replaced, the loop tries
											// again; both the per-extension counter and nameIndex
											// move on, so each attempt yields a new
											// moniker.
											nameIndex++;
											continue;
										}
										break;
									}
								}
							}
						}
						nameIndex++;
					}
				}
				newName = Path.GetFileName(moniker);
			}

			document = base.InternalCreateDocument(moniker, ref view, factoryId, 
				createNew, encoding, hierarchy, item, false);

			// The IsNew flag later forces SaveAs in SaveDocument and enables temp file cleanup on
			// close.
			if (newName != null && document != null)
			{
				document.Name = newName;
				((IPersistFileFormat)document).Save(moniker, 0, false);
				SetDocumentNewFlag(document);
			}

			return document;
		}

		/// <summary>
		/// Deletes the whole temporary folder recursively, ignoring failures, after the base
		/// unload.
		/// </summary>
		public override void Unload()
		{
			base.Unload ();
			this.serviceProvider = null;
			if (Directory.Exists(FileUtils.TemporaryFolder))
			{
				try
				{
					Directory.Delete(FileUtils.TemporaryFolder, true);
				}
				catch {}
			}
		}

		/// <summary>
		/// Yields the base name plus a counter from 1, so TXT gives TXT1, TXT2; every call consumes
		/// a number, even for rejected candidates.
		/// </summary>
		class NewDocData
		{
			string baseName;
			int counter;

			public NewDocData(string baseName)
			{
				this.baseName = baseName;
				this.counter = 1;
			}

			public string GetNextName()
			{
				int i = counter++;
				return string.Format("{0}{1}", baseName, i);
			}
		}

		#region IVsDocumentService Members

		/// <summary>
		/// Registers a base name only for an extension not yet present, so an existing entry wins;
		/// the key is stored as given, while lookups use the lower-case extension without a dot.
		/// </summary>
		public void SetDefaultFileName(string extention, string nameFormat)
		{
			if (!newDocTable.ContainsKey(extention))
				newDocTable.Add(extention, new NewDocData(nameFormat));
		}

		#endregion
	}
}
