/*
 * Manages editor documents inside Visual Studio. Documents are tracked in the inherited List and
 * attached to an invisible project, so the shell's hierarchy and running document table can host
 * them. New rendered documents get a unique name by trying numbered candidates against the running
 * document table, and are then saved to disk at once. Saving goes either through the document's
 * own Save or through the shell's SaveDocDataToFile. Closing first asks which documents to save in
 * ConfirmSaveChanges, then closes each frame and ends with RemoveItemFromInvisibleProject. Temp
 * files of new documents under FileUtils.TemporaryFolder are deleted on close, on rename after
 * save, and with the whole folder on Unload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

using Devart.Shell.Debugger;
using Devart.Shell.Vs;
using Devart.Shell.Utils;
using Devart.Shell.Controls;

namespace Devart.Shell.Vs
{
	internal class VsDocumentService : DocumentService, IVsDocumentService
	{
		/// <summary>
		/// Hands out sequential default names for one extension: the base text followed by a
		/// counter that starts at 1 and grows on every call, so a base of "SQL" yields "SQL1", then
		/// "SQL2". The counter never resets.
		/// </summary>
		private class DefFileName
		{
			private string fileName;
			private int n;
			
			public DefFileName(string defFileName)
			{
				fileName = defFileName;
				n = 1;
			}
			
			public string GetFileName()
			{
				return string.Format("{0}{1}", fileName, n++);
			}
		}
		
		/// <summary>
		/// Shell service provider; Unload sets it to null, after which _SaveDocument returns false.
		/// </summary>
		private IVsServiceProvider provider;
		private VsInvisibleProject invisibleProject;
		private IVsUIShellOpenDocument openService;
		/// <summary>
		/// Maps an extension to its DefFileName; CreateDocument adds missing lowercased extensions
		/// on first use.
		/// </summary>
		private Hashtable dictFileNames;
		
		public VsDocumentService(IVsServiceProvider serviceProvider)
		{
			provider = serviceProvider;
			dictFileNames = new Hashtable();
		}

		internal VsInvisibleProject InvisibleProject
		{
			get { return invisibleProject; }
		}

		/// <summary>
		/// True only for a non-null document that implements IPersistFileFormat.
		/// </summary>
		public static bool CanSave(Devart.Shell.IDocument document)
		{
			if (document != null && document is IPersistFileFormat)
				return true;
			return false;
		}

		#region IVsDocumentService Members
		
		/// <summary>
		/// Returns the invisible project's hierarchy and the document's item id, adding an item
		/// bound to the document when its moniker has no node yet, so later calls for the same
		/// moniker reuse that item. A null document gives E_INVALIDARG, a null hierarchy and an
		/// item id of UInt32.MaxValue.
		/// </summary>
		public int FindInvisibleProject(Devart.Shell.IDocument document,
			out IVsUIHierarchy hierarchy, out uint item)
		{
			hierarchy = null;
			item = UInt32.MaxValue;

			if (document == null)
				return VSConstants.E_INVALIDARG;

			invisibleProject.EnsureSolutionExists(true);
			
			VsHierarchy2 projHier = invisibleProject;

			VsHierarchyNode node = invisibleProject.GetItem(document.Moniker);
			if (node == null)
			{
				node = new VsInvProjItem(document.Moniker);
				(node as VsInvProjItem).Document = document;
				
				projHier.AddItem(node);
			}
			
			hierarchy = projHier;
			item = node.ItemId;

			return VSConstants.S_OK;
		}
		
		/// <summary>
		/// Adds the document to the tracked list once, with no duplicates; the hierarchy and item
		/// arguments are ignored and the result is always S_OK.
		/// </summary>
		public int AddItemToInvisibleProject(Devart.Shell.IDocument document, IVsHierarchy hier, uint item)
		{
			if ((document != null) && !List.Contains(document))
				List.Add(document);
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Tears a document down in a fixed order: notify it, drop its window from the window
		/// service, clear the link, then, if it is tracked, untrack it, delete its temp files when
		/// it is new and savable, and dispose it. Errors in that last part are swallowed, so the
		/// result is always S_OK.
		/// </summary>
		public int RemoveItemFromInvisibleProject(Devart.Shell.IDocument document)
		{
			document.OnClose();
			VsDocumentWindow vsWnd = document.Window as VsDocumentWindow;
			if (vsWnd != null)
				((WindowService)ServiceManager.Windows).Remove(vsWnd);
			document.Window = null;
			
			try
			{
				if (List.Contains(document))
				{
					List.Remove(document);
					if (document.IsNew && CanSave(document))
						DeleteTempFilesInTemplateFolder(document.Moniker);

					((IDisposable)document).Dispose();
				}
			}
			catch
            {
			}

			return VSConstants.S_OK;
		}

		/// <summary>
		/// Returns false when the user refuses or the save fails. renameDoc decides whether a
		/// changed file name is carried into the running document table.
		/// </summary>
		internal bool _SaveDocument(Devart.Shell.IDocument document, SaveOptions saveOptions, string newMoniker, bool renameDoc)
		{
			if (provider == null || document == null)
				return false;
			
			Devart.Shell.Debugger.IDebuggerService service = ServiceManager.Debugger;
			// A document under debugging is saved only after the user agrees to end the session;
			// new documents skip this question.
			if (service.IsDebugging() && service.IsDocumentDebugging(document.Moniker) && !document.IsNew)
			{
				if (ServiceManager.Messages.AskQuestion(null, DebuggerSR.TerminateDebugForSave))
					service.TerminateDebug(false);
				else
					return false;
			}
				
			// Only the mode bits pick the path; flag bits such as PromptToSave are masked off.
			SaveOptions mode = (saveOptions & SaveOptions.ModeMask);
			if (mode == SaveOptions.NoSave)
				return true;
				
			// Documents that can't persist to a file, and virtual ones unless saved as, use their
			// own Save; the editor is then told through SaveCompleted.
			if (!(document is IPersistFileFormat) || (document.Virtual && (mode != SaveOptions.SaveAs)))
			{
				if (!document.Modified)
					return true;
				try
				{
					document.Save();
					VsDocumentWindow wnd = document.Window as VsDocumentWindow;
					if (wnd != null)
					{
						Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat persist = wnd.Editor as Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat;
						if (persist != null)
							persist.SaveCompleted(String.Empty);
                    }
                }
				catch (Exception ex)
				{
					ServiceManager.Output.OutputString("General", ex.Message, false);
					ServiceManager.Messages.ShowError(null, ex);
					return false;
				}
			}
			else
			{
				VsDocumentWindow window = (VsDocumentWindow)document.Window;
				if (window == null)
					return false;

				IVsUIShell uiSite = (IVsUIShell)provider.GetService(typeof(SVsUIShell));
				if (uiSite == null)
					return false;
				
				// A new document is always saved as, which also forces a save when it is
				// unmodified.
				if (document.IsNew)
					mode = SaveOptions.SaveAs;
				if (!document.Modified && mode != SaveOptions.SaveAs)
					return true;

				string oldMoniker = document.Moniker;
				string newName;
				int result;
				VSSAVEFLAGS flags = 0;

				// SaveChanges writes a copy and SaveAs asks for a name; any other mode keeps flags
				// at 0, the plain save.
				switch (mode)
				{
					case SaveOptions.SaveChanges:
						flags = VSSAVEFLAGS.VSSAVE_SaveCopyAs;
						break;
					case SaveOptions.SaveAs:
						flags = VSSAVEFLAGS.VSSAVE_SaveAs;
						break;
				}

				// The shell can return a different path in newName, e.g. after a save-as dialog; a
				// non-S_OK result ends with false.
				uiSite.SaveDocDataToFile(flags, window.Editor, (newMoniker != null) ? newMoniker : document.Moniker, out newName, out result);
				if (result != VSConstants.S_OK)
					return false;
				
				// "renames" an entry in the running document table
				if ((oldMoniker != newName) && renameDoc)
				{
					IVsRunningDocumentTable rdt = (IVsRunningDocumentTable)
						provider.GetService(typeof(SVsRunningDocumentTable));

					rdt.RenameDocument(oldMoniker, newName, new IntPtr(-1), UInt32.MaxValue);
				}
			}
			return true;
		}

		/// <summary>
		/// Returns an open document for the moniker if there is one. Otherwise, for a rendered
		/// moniker with an extension, it picks a free name and claims it with an empty file. After
		/// creation the document takes that name and is saved there.
		/// </summary>
		internal override IDocument CreateDocument(string moniker, ref string fileName, Guid editorClassId, bool render, 
			Encoding encoding, IHierarchy parent, INode node, bool isVirtual)
		{
			IDocument document = FindDocument(moniker);
			if (document != null)
				return document;
			
			string extension = FileUtils.GetExtension(moniker).ToLower();
			string newName = null;
			int num = 1;

			if (render && extension != String.Empty)
			{
				// The placeholder marks where a number or default name goes. Without it, the
				// digits before the extension become the start number: "C:\Temp\Query3.sql" turns
				// into "C:\Temp\Query<name>.sql" with num 3, and "Query.sql" into
				// "Query<name>.sql" with num 1.
				int num1 = moniker.IndexOf("<name>");
				if (num1 < 0)
				{
					int num2 = moniker.LastIndexOf('.' + extension, StringComparison.OrdinalIgnoreCase);
					int num3 = num2;
					while (num3 > 0 && Char.IsDigit(moniker[num3 - 1]))
						num3--;
					
					if (num3 != num2)
					{
						num = Int32.Parse(moniker.Substring(num3, num2 - num3));
						moniker = moniker.Remove(num3, num2 - num3).Insert(num3, "<name>");
					}
					else
						moniker = moniker.Insert(num3, "<name>");
					num1 = num3;
				}
				
				bool useDefFileName = false;
				if (num1 >= 0)
				{
					// A placeholder at the start or right after a backslash has no base name, so
					// DefFileName supplies one: "C:\Temp\<name>.sql" yields SQL1.sql, then
					// SQL2.sql.
					useDefFileName = (num1 == 0) || (moniker[num1 - 1] == '\\');
					DefFileName defFileName = (DefFileName)dictFileNames[extension];
					if (defFileName == null)
					{
						defFileName = new DefFileName(extension.ToUpper());
						dictFileNames.Add(extension, defFileName);
					}
					
					string baseMoniker = moniker;
					string baseAppendFormat = null;
					// After a digit a space keeps the numbers apart, so "Q2<name>" with num 1
					// becomes "Q2 1", not "Q21".
					if (num1 > 0)
					{
						char prevChar = moniker[num1 - 1];
						if ((prevChar >= '0') && (prevChar <= '9'))
							baseAppendFormat = " {0}";
						else
							baseAppendFormat = "{0}";
					}

					// Tries candidates until one is unknown to the running document table by full
					// path and by bare file name, and its empty file can be created. A failed
					// lookup, an open document or a file error moves on to the next number, so
					// Query3.sql is followed by Query4.sql.
					while (true)
					{
						moniker = baseMoniker.Replace("<name>", (useDefFileName) ? defFileName.GetFileName() : String.Format(baseAppendFormat, num));

						IVsRunningDocumentTable rdt =
							(IVsRunningDocumentTable)provider.GetService(typeof(SVsRunningDocumentTable));
						IVsHierarchy hier;
						IntPtr unkDocData;
						uint cookie, itemId;
						int exist = rdt.FindAndLockDocument(0, moniker, out hier, out itemId, out unkDocData, out cookie);
						// The lookup hands back a COM reference to the document data; it is
						// released at once because only existence matters.
						if (unkDocData != IntPtr.Zero)
							System.Runtime.InteropServices.Marshal.Release(unkDocData);
						if (exist >= VSConstants.S_OK)
						{
							// A cookie of 0 or UInt32.MaxValue counts as no entry.
							if ((cookie == 0) || (cookie == UInt32.MaxValue))
							{
								exist = rdt.FindAndLockDocument(0, Path.GetFileName(moniker), out hier, out itemId, out unkDocData, out cookie);
								if (unkDocData != IntPtr.Zero)
									System.Runtime.InteropServices.Marshal.Release(unkDocData);
								if (exist >= VSConstants.S_OK)
								{
									if ((cookie == 0) || (cookie == UInt32.MaxValue))
									{
										try
										{
											// An old file at that path is replaced by an empty
											// one, claiming the name on disk before the document
											// exists.
											if (File.Exists(moniker))
												File.Delete(moniker);
											File.Create(moniker).Close();
										}
										catch
										{
											num++;
											continue;
										}
										break;
									}
								}
							}
						}
						num++;
					}
				}
				
				newName = Path.GetFileName(moniker);
			}

			// The document is always created with the virtual flag false, whatever isVirtual
			// holds.
			document = base.CreateDocument(moniker, ref fileName, editorClassId, render, encoding, parent, node, false);

			// Only for a generated name: show it, write the document to the new path and attach
			// the debugger.
			if ((newName != null) && (document != null))
			{
				document.Name = newName;
				((IPersistFileFormat)document).Save(moniker, 0, false);
				VsHelper.AttachDebugger(document, true);
			}
			return document;
		}
		
		/// <summary>
		/// FindInvisibleProject needs the project created here.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			
			invisibleProject = new VsInvisibleProject(provider);
			openService = provider.GetService(typeof(SVsUIShellOpenDocument).GUID) as IVsUIShellOpenDocument;
		}

		#endregion

		/// <summary>
		/// Deletes every file that has the same base name with any extension, so "SQL1.sql" also
		/// removes "SQL1.bak". Paths outside FileUtils.TemporaryFolder (case-insensitive prefix)
		/// are left alone, and files that can't be deleted are skipped.
		/// </summary>
		private void DeleteTempFilesInTemplateFolder(string fileName)
		{
			if (!fileName.StartsWith(FileUtils.TemporaryFolder, StringComparison.InvariantCultureIgnoreCase))
				return;
			
			string pattern = String.Concat(Path.GetFileNameWithoutExtension(fileName), ".*");
			
			foreach (string file in Directory.GetFiles(FileUtils.TemporaryFolder, pattern))
			{
				try
				{
					if (File.Exists(file))
						File.Delete(file);
				}
				catch
                {
				}
			}
		}

		/// <summary>
		/// Builds one SavingItem per document with the caller's options and sorts them. With
		/// PromptToSave every item starts as NoSave, and only the items picked in the dialog get
		/// the options back, and only when it returns Yes. Cancel returns null, which callers treat
		/// as abort.
		/// </summary>
		private IList ConfirmSaveChanges(System.Collections.Generic.IEnumerable<IDocument> documents, SaveOptions saveOptions)
		{
			var savingItems = new List<SavingItem>();
			foreach (IDocument document in documents)
				savingItems.Add(new SavingItem(document, saveOptions, null));

			savingItems.Sort(new SavingItemComparer());

			if ((saveOptions & SaveOptions.PromptToSave) != 0)
			{
                var form = new SavePromptForm();
				if ((saveOptions & SaveOptions.HideCancelButton) != 0)
					form.ShowCancelButton = false;

				foreach (SavingItem item in savingItems)
				{
					item.Options = SaveOptions.NoSave;
                    form.AddItem(item, false, true);
				}
				
				DialogResult dialogResult = form.ShowDialog(ServiceManager.Windows.DialogOwner);
				if (dialogResult == DialogResult.Cancel)
					return null;
				
				if (dialogResult == DialogResult.Yes)
				{
                    foreach (SaveItem item in form.GetSelectedItems())
					{
						((SavingItem)item.Item).Options = saveOptions;
					}
				}
			}

			return savingItems;
		}

		public override IDocument ActiveDocument
		{
			get { return base.ActiveDocument; }
			// Brings the frame to front only if it isn't already the active window, then records
			// the document as active.
			set
			{
				if (value != null)
				{
					VsDocumentWindow docWindow = value.Window as VsDocumentWindow;
					if ((docWindow != null) && (ServiceManager.Windows.ActiveWindow != docWindow))
						docWindow.Frame.Show();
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

		public override bool CloseDocuments(System.Collections.Generic.IEnumerable<IDocument> documents, SaveOptions saveOptions)
		{
			if (documents == null)
				throw new ArgumentException("'documents' cannot be null");

			IList items = ConfirmSaveChanges(documents, saveOptions);
			if (items == null)
				return false;
			if (items.Count == 0)
				return true;

			// Each document is removed right after its own close, so an early stop leaves those
			// already handled closed.
			foreach (SavingItem item in items)
			{
				IDocument doc = (IDocument)item.Document;
				VsDocumentWindow window = doc.Window as VsDocumentWindow;
				try
				{
					if (window != null)
					{
                        __FRAMECLOSE closeMode;
						// Each save mode maps to its own close flag for CloseFrame; SaveAs and any
						// other mode share the last one.
						switch (item.Options & SaveOptions.ModeMask)
						{
							case SaveOptions.NoSave:
								closeMode = (__FRAMECLOSE)0x10100;
								break;
							case SaveOptions.SaveChanges:
								closeMode = (__FRAMECLOSE)0x10200;
								break;
							default:
								closeMode = (__FRAMECLOSE)0x10400;
								break;
						}

						int rtn = window.Frame.CloseFrame((uint)closeMode);
						// S_FALSE, like a failure code, means the frame stayed open, e.g. after a
						// cancel, so the remaining documents are not closed.
						if ((rtn < VSConstants.S_OK) || (rtn == VSConstants.S_FALSE))
							return false;
					}
					else
					{
						// Without a window the save goes through PerformSaveAll with a one-item
						// list.
						var list = new List<SavingItem>(1);
						list.Add(item);
						PerformSaveAll(list, saveOptions, true, false, null);
					}
				}
				catch (OperationAbortedException)
				{
					return false;
				}
				
				RemoveItemFromInvisibleProject(doc);
			}
			
			return true;
		}

		public override bool SaveDocuments(ICollection<IDocument> documents, SaveOptions saveOptions)
		{
			if (documents == null)
				throw new ArgumentException("'documents' cannot be null");

			IList items = ConfirmSaveChanges(documents, saveOptions);
			if (items == null)
				return false;

			foreach (SavingItem item in items)
			{
				if (!SaveDocument((IDocument)item.Document, item.Options, item.NewMoniker))
					return false;
			}

			return true;
		}

		public override bool SaveDocument(IDocument document, SaveOptions saveOptions, string newMoniker)
		{
			// Passes true for renameDoc, so a changed name reaches the running document table.
			return _SaveDocument(document, saveOptions, newMoniker, true);
		}

		//обертка для IPersistFileFormat.Save
		public bool SaveFile(IDocument document, IPersistFileFormat fformat, string pszFilename, int fRemember)
		{
			// Returns false without saving when there is no window; a save exception is traced and
			// also gives false.
			var window = (VsDocumentWindow)document.Window;
			if (window == null)
				return false;

			string oldFileName = document.Moniker;
			bool isNew = document.IsNew;

			//плагин перехватывающий Save документа отключается удалением документа
			//из его хэш-таблицы
			if (RenameSavedDocumentPlugin != null)
				RenameSavedDocumentPlugin.RemoveFile(oldFileName);
			try
			{
				//устанавливается флаг нормального переименования документов
				window.IsPerformingProgrammaticRename = true;
				fformat.Save(pszFilename, fRemember, false);
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
				window.IsPerformingProgrammaticRename = false;
				return false;
			}
			finally
			{
				//снова устанавливается RenameSavedDocumentPlugin для document,
				//что бы он обрабатывал события
				if (RenameSavedDocumentPlugin != null)
					RenameSavedDocumentPlugin.AddFile(document.Moniker);
			}

			// A new document saved under another name (compared ignoring case) leaves temp files
			// under its old name; they are deleted and the debugger is reattached.
			if ((string.Compare(document.Moniker, oldFileName, true) != 0) && isNew)
			{
				DeleteTempFilesInTemplateFolder(oldFileName);
				VsHelper.AttachDebugger(document, false);
			}

			return true;
		}

		public override void Unload()
		{
			base.Unload();
			
			provider = null;
			// The temporary folder is removed with its contents after the base unloads; failures
			// are ignored.
			if (Directory.Exists(FileUtils.TemporaryFolder))
				try
				{
					Directory.Delete(FileUtils.TemporaryFolder, true);
				}
				catch
				{
				}
		}

		/// <summary>
		/// Only the first registration for an extension counts; CreateDocument looks keys up by
		/// lowercased extension, so only lowercase keys are found there.
		/// </summary>
		public void SetDefaultFileName(string extension, string fileName)
		{
			if (!dictFileNames.ContainsKey(extension))
				dictFileNames.Add(extension, new DefFileName(fileName));			
		}

	}
}
