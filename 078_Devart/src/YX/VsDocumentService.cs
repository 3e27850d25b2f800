/*
 * Manages documents for a Visual Studio shell host. It tracks open documents in the inherited List
 * and exposes each one as an item of an invisible project hierarchy. Saving goes through the
 * document's own Save or through the shell's SaveDocDataToFile, and closing goes through each
 * window's frame. For new documents, CreateDocument picks a free file name by putting a counter
 * into a "<name>" placeholder and checking the running document table. New file documents under
 * the temporary folder have their sibling files deleted when released or renamed, and Unload
 * removes that whole folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Debugger;
using Devart.Shell.Utils;
using Devart.Shell.Vs;
using Marshal=System.Runtime.InteropServices.Marshal;
using IPersistFileFormat=Devart.Shell.IPersistFileFormat;
using IVsPersistFileFormat=Microsoft.VisualStudio.Shell.Interop.IPersistFileFormat;

namespace YX
{
	internal class VsDocumentService : KX7, IVsDocumentService
	{
		/// <summary>
		/// HRESULT that GetHierarchyItem returns when the document is null.
		/// </summary>
		private const int E_INVALIDARG = unchecked((int)0x80070057);
		/// <summary>
		/// Masking options with the low byte gives the save mode that is compared with NoSave,
		/// SaveAs and SaveCopyAs; the other bits are ignored in those comparisons.
		/// </summary>
		private const SaveOptions SaveModeMask = (SaveOptions)0xFF;

		private IVsServiceProvider serviceProvider;
		private VsInvisibleProject invisibleProject;
		private IVsUIShellOpenDocument shellOpenDocument;
		/// <summary>
		/// Maps an extension key to its NameCounter. The first registration for a key wins, whether
		/// it comes from SetDefaultFileName or from CreateDocument.
		/// </summary>
		private Hashtable defaultFileNames;

		public VsDocumentService(IVsServiceProvider provider)
		{
			serviceProvider = provider;
			defaultFileNames = new Hashtable();
		}

		internal VsInvisibleProject InvisibleProject
		{
			get { return invisibleProject; }
		}

		/// <summary>
		/// Only documents that implement the Devart IPersistFileFormat count; these are saved
		/// through the shell and can own temporary files.
		/// </summary>
		public static bool IsPersistFileDocument(IDocument document)
		{
			if (document != null && document is IPersistFileFormat)
				return true;
			return false;
		}

		/// <summary>
		/// The out values are set before any return, so on E_INVALIDARG callers see null and
		/// uint.MaxValue. The item is looked up by moniker and added on first request, so later
		/// calls for the same moniker return the same item id.
		/// </summary>
		public int GetHierarchyItem(IDocument document, out IVsUIHierarchy hierarchy, out uint itemId)
		{
			hierarchy = null;
			itemId = uint.MaxValue;
			if (document == null)
				return E_INVALIDARG;
			// invisibleProject is only created in Initialize, which must have run before this
			// call.
			invisibleProject.EnsureSolutionExists(true);
			VsHierarchy2 vsHierarchy2 = invisibleProject;
			VsHierarchyNode item = invisibleProject.GetItem(document.Moniker);
			if (item == null)
			{
				item = new VsInvProjItem(document.Moniker);
				((VsInvProjItem) item).Document = document;
				vsHierarchy2.AddItem(item);
			}
			hierarchy = vsHierarchy2;
			itemId = item.ItemId;
			return 0;
		}

		public int RegisterDocument(IDocument document, IVsHierarchy hierarchy, uint itemId)
		{
			if (document != null && !List.Contains(document))
				List.Add(document);
			return 0;
		}

		/// <summary>
		/// Always returns 0. The window is removed and detached even when the document is not in
		/// List, but only listed documents are disposed. Exceptions from removal, temp-file cleanup
		/// or Dispose are swallowed.
		/// </summary>
		public int ReleaseDocument(IDocument document)
		{
			document.OnClose();
			bL6 window = document.Window as bL6;
			if (window != null)    
				((WindowService) ServiceManager.Windows).Remove(window);
			document.Window = null;
			try
			{
				if (List.Contains(document))
				{
					List.Remove(document);
					// A new file document's files in the temporary folder are discarded when it is
					// released.
					if (document.IsNew && IsPersistFileDocument(document))
						DeleteTemporaryFiles(document.Moniker);
					((IDisposable) document).Dispose();
				}
			}
			catch
			{
			}
			return 0;
		}

		/// <summary>
		/// Returns false when the user declines to stop debugging, when there is no window or UI
		/// shell, or when the save fails or is cancelled. Returns true when nothing needs saving.
		/// renameInTable decides whether a changed moniker is renamed in the running document
		/// table.
		/// </summary>
		internal bool SaveDocumentCore(IDocument document, SaveOptions options, string fileName, bool renameInTable)
		{
			if (serviceProvider == null || document == null)
				return false;
			IDebuggerService debugger = ServiceManager.Debugger;
			// Saving an existing document that is being debugged requires ending the debug session
			// first; new documents skip this question.
			if (debugger.IsDebugging() && debugger.IsDocumentDebugging(document.Moniker) && !document.IsNew)
			{
				if (ServiceManager.Messages.AskQuestion(null, DebuggerSR.TerminateDebugForSave))
					debugger.TerminateDebug(false);
				else
					return false;
			}
			SaveOptions saveOptions = options & SaveModeMask;
			if (saveOptions == SaveOptions.NoSave)
				return true;
			// Documents that are not file-backed, and virtual ones unless SaveAs was requested,
			// save themselves. Afterwards the window's editor is told the save completed, with an
			// empty name.
			if (!(document is IPersistFileFormat) || document.Virtual && saveOptions != SaveOptions.SaveAs)
			{
				if (!document.Modified)
					return true;
				try
				{
					document.Save();
					bL6 window = document.Window as bL6;
					if (window != null)
					{
						IVsPersistFileFormat persistFileFormat = window.Editor as IVsPersistFileFormat;
						if (persistFileFormat != null)
							persistFileFormat.SaveCompleted(string.Empty);
					}
				}
				catch(Exception exception)
				{
                    ServiceManager.Output.OutputString("General", exception.Message, false);
					ServiceManager.Messages.ShowError(null, exception);
					return false;
				}
			}
			else
			{
				bL6 l6 = (bL6) document.Window;
				if (l6 == null)
					return false;
				IVsUIShell service = (IVsUIShell) serviceProvider.GetService(typeof (SVsUIShell));
				if (service == null)
					return false;
				// A new document is always saved with SaveAs, even when plain Save was requested.
				if (document.IsNew)
					saveOptions = SaveOptions.SaveAs;
				if (!document.Modified && saveOptions != SaveOptions.SaveAs)
					return true;
				string lpwszMkDocumentOld = document.Moniker;
				string documentNewMoniker;
				int num;
				VSSAVEFLAGS vsSAVEFLAGS = VSSAVEFLAGS.VSSAVE_Save;
				if (saveOptions == SaveOptions.SaveCopyAs)
					vsSAVEFLAGS = VSSAVEFLAGS.VSSAVE_SaveCopyAs;
				else if (saveOptions == SaveOptions.SaveAs)
					vsSAVEFLAGS = VSSAVEFLAGS.VSSAVE_SaveAs;
				// fileName, when given, replaces the moniker as the suggested path. A nonzero num
				// means the shell reports the save as cancelled.
				service.SaveDocDataToFile(vsSAVEFLAGS, l6.Editor, fileName != null ? fileName : document.Moniker, out documentNewMoniker,
				                          out num);
				if (num != 0)
					return false;
				// When Save As produced a new moniker, the running document table entry is renamed
				// so it tracks the new path.
				if (lpwszMkDocumentOld != documentNewMoniker & renameInTable)
					((IVsRunningDocumentTable) serviceProvider.GetService(typeof (SVsRunningDocumentTable))).RenameDocument(lpwszMkDocumentOld,
					                                                                             documentNewMoniker, new IntPtr(-1),
					                                                                             uint.MaxValue);
			}
			return true;
		}

		/// <summary>
		/// Returns the already open document for the moniker if there is one. For a new document
		/// with an extension, a free name is chosen first. For example, "C:\Temp\Query3.sql"
		/// becomes "C:\Temp\Query&lt;name&gt;.sql" with num1=3, and Query3.sql, Query4.sql and so
		/// on are tried in turn. "C:\Temp\Query.sql" starts at Query1.sql.
		/// </summary>
		internal override IDocument CreateDocument(string moniker, ref string name, Guid factory, bool isNew, System.Text.Encoding encoding, IHierarchy hierarchy, INode node, bool load)
		{
			IDocument document = FindDocument(moniker);
			if (document != null)
				return document;
			string lower = FileUtils.GetExtension(moniker).ToLower();
			string filename = null;
			int num1 = 1;
			if (isNew && lower != string.Empty)
			{
                int filenameIndexInPath = moniker.IndexOf("<name>");
                bool flag1;
                if (filenameIndexInPath < 0)
				{
					int filenameExtensionIndex = moniker.LastIndexOf("." + lower, StringComparison.OrdinalIgnoreCase);
					int num2 = filenameExtensionIndex;
                    // Walks back over the digits just before the extension so a trailing number is
                    // replaced by the counter rather than repeated.
                    while (num2 > 0 && char.IsDigit(moniker[num2 - 1]))
                        num2--;
					if (num2 != filenameExtensionIndex)
					{
						num1 = int.Parse(moniker.Substring(num2, filenameExtensionIndex - num2));
						moniker = moniker.Remove(num2, filenameExtensionIndex - num2).Insert(num2, "<name>");
					}
					else
						moniker = moniker.Insert(num2, "<name>");
					filenameIndexInPath = num2;
				}
                if (filenameIndexInPath >= 0)
				{
                    // When the placeholder starts the file name, the per-extension NameCounter is
                    // used: "C:\Temp\<name>.sql" yields SQL1.sql, then SQL2.sql on the next call.
                    flag1 = filenameIndexInPath == 0 || moniker[filenameIndexInPath - 1] == '\\';
					NameCounter nameCounter = (NameCounter)defaultFileNames[lower];
					if (nameCounter == null)
					{
						nameCounter = new NameCounter(lower.ToUpper());
						defaultFileNames.Add(lower, nameCounter);
					}
					string path = moniker;
					string format = null;
                    if (filenameIndexInPath > 0)
					{
                        char ch = moniker[filenameIndexInPath - 1];
						// A space keeps the counter apart from a preceding digit:
						// "Report2<name>.sql" with num1=1 becomes "Report2 1.sql".
						if (ch >= '0' && ch <= '9')
							format = " {0}";
						else
							format = "{0}";
					}
					while (true)
					{
						moniker = path.Replace("<name>", flag1 ? nameCounter.NextName() : string.Format(format, num1));
						IVsRunningDocumentTable service1 = (IVsRunningDocumentTable)serviceProvider.GetService(typeof(SVsRunningDocumentTable));
						IVsHierarchy vsHierarchy;
						uint itemId;
						uint pdwCookie;
						IntPtr ppunkDocData = IntPtr.Zero;
						// Released at once because RDT_NoLock takes no lock. A cookie of 0 or -1
						// is treated as "not in the table".
						int num3 = service1.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, moniker, out vsHierarchy, out itemId, out ppunkDocData, out pdwCookie);
						if (ppunkDocData != IntPtr.Zero)
							Marshal.Release(ppunkDocData);
						if (num3 >= 0)
						{
							if ((int)pdwCookie == 0 || (int)pdwCookie == -1)
							{
								// The bare file name is checked as well, so a document registered
								// under its short name also blocks the candidate.
								int num4 = service1.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, Path.GetFileName(moniker), out vsHierarchy, out itemId, out ppunkDocData, out pdwCookie);
								if (ppunkDocData != IntPtr.Zero)
									Marshal.Release(ppunkDocData);
								if (num4 >= 0 && ((int)pdwCookie == 0 || (int)pdwCookie == -1))
								{
									try
									{
										// Claims the free name by creating an empty file. If that
										// fails, the next number is tried.
										if (File.Exists(moniker))
											File.Delete(moniker);
										File.Create(moniker).Close();
									}
									catch
									{
										num1++;
										continue;
									}
									break;
								}
							}
						}
						num1++;
					}
				}
				filename = Path.GetFileName(moniker);
			}
			// The document is created without loading. When a name was generated, it is then saved
			// once to that moniker.
			document = base.CreateDocument(moniker, ref name, factory, isNew, encoding, hierarchy, node, false);
			if (filename != null && document != null)
			{
				document.Name = filename;
				((IPersistFileFormat)document).Save(moniker, 0, false);
				VsHelper.Gy1(document, true);
			}
			return document;
		}

		protected override void Initialize()
		{
			base.Initialize();
			invisibleProject = new VsInvisibleProject(serviceProvider);
			shellOpenDocument = serviceProvider.GetService(typeof (SVsUIShellOpenDocument).GUID) as IVsUIShellOpenDocument;
		}

		/// <summary>
		/// Works only for monikers under the temporary folder. It deletes every file there with the
		/// same base name, whatever the extension; for example Query1.sql removes Query1.*. Delete
		/// failures are ignored.
		/// </summary>
		private void DeleteTemporaryFiles(string moniker)
		{
            if (!moniker.StartsWith(FileUtils.TemporaryFolder, StringComparison.InvariantCultureIgnoreCase))
				return;
			string searchPattern = Path.GetFileNameWithoutExtension(moniker) + ".*";
            foreach(string str in Directory.GetFiles(FileUtils.TemporaryFolder, searchPattern))
			{
				try
				{
                    if (File.Exists(str))
                        File.Delete(str);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Builds one TXX per document, sorted by DXL. Without Prompt, each item keeps the caller's
		/// options. With Prompt, every item starts as NoSave, and only items selected in a Yes
		/// answer get the options back. Cancel returns null and any other answer leaves all items
		/// as NoSave.
		/// </summary>
		private IList CreateSaveItems(IEnumerable<IDocument> documents, SaveOptions options)
		{
			List<TXX> saveItemList = new List<TXX>();
			foreach (IDocument document in documents)
				saveItemList.Add(new TXX(document, options, null));
			saveItemList.Sort(new DXL());
			if ((options & SaveOptions.Prompt) != 0)
			{
				SavePromptForm savePromptForm = new SavePromptForm();
				if ((options & SaveOptions.NoCancel) != 0)
					savePromptForm.ShowCancelButton = false;
				foreach (TXX txx in saveItemList)
				{
					txx.jG1 = SaveOptions.NoSave;
					savePromptForm.AddItem(txx, false, true);
				}
				DialogResult dialogResult = savePromptForm.ShowDialog(ServiceManager.Windows.DialogOwner);
				if (dialogResult == DialogResult.Cancel)
					return null;
				if (dialogResult == DialogResult.Yes)
				{
					foreach (SaveItem saveItem in savePromptForm.GetSelectedItems())
						((TXX) saveItem.Item).jG1 = options;
				}
			}
			return saveItemList;
		}

		public override IDocument ActiveDocument
		{
			get { return base.ActiveDocument; }
			// Shows the document's window frame only when it is not already the active window,
			// then records the document as active.
			set
			{
				if (value != null)
				{
					bL6 window = value.Window as bL6;
					if (window != null && ServiceManager.Windows.ActiveWindow != window)
						window.PhD().Show();
				}
				base.ActiveDocument = value;
			}
		}

		public override bool CloseDocument(IDocument document, SaveOptions options)
		{
			if (document == null)
				throw new ArgumentException("'document' cannot be null");
			return CloseDocuments(new IDocument[] { document }, options);
		}

		/// <summary>
		/// Empty input returns true. A cancelled prompt, a CloseFrame result that is negative or 1,
		/// or OperationAbortedException returns false; documents closed before that point stay
		/// closed and released.
		/// </summary>
		public override bool CloseDocuments(IEnumerable<IDocument> documents, SaveOptions options)
		{
			if (documents == null)
				throw new ArgumentException("'documents' cannot be null");
			IList list = CreateSaveItems(documents, options);
			if (list == null)
				return false;
			if (list.Count == 0)
				return true;
			foreach (TXX txx in list)
			{
				IDocument document = (IDocument) txx.GG0;
				bL6 window = document.Window as bL6;
				try
				{
					if (window != null)
					{
						int num;
						// Each save mode passes its own CloseFrame value. SaveAs and any other
						// mode share the default value.
						switch (txx.jG1 & SaveModeMask)
						{
							case SaveOptions.NoSave:
								num = (int) window.PhD().CloseFrame(65792U);
								break;
							case SaveOptions.SaveCopyAs:
								num = (int) window.PhD().CloseFrame(66048U);
								break;
							default:
								num = (int) window.PhD().CloseFrame(66560U);
								break;
						}
						if (num < 0 || num == 1)
							return false;
					}
					else
					{
						// A document without a window is saved through pXt as a one-item list
						// before it is released.
						List<TXX> saveItemList = new List<TXX>(1);
						saveItemList.Add(txx);
						pXt(saveItemList, options, true, false, null);
					}
				}
				catch (OperationAbortedException)
				{
					return false;
				}
				ReleaseDocument(document);
			}
			return true;
		}

		/// <summary>
		/// Saves in sorted order and stops at the first failure. Unselected prompt items carry
		/// NoSave, for which SaveDocumentCore returns true, so they are skipped without failing.
		/// </summary>
		public override bool SaveDocuments(ICollection<IDocument> documents, SaveOptions options)
		{
			if (documents == null)
				throw new ArgumentException("'documents' cannot be null");
			IList list = CreateSaveItems(documents, options);
			if (list == null)
				return false;
			foreach (TXX txx in list)
			{
				if (!SaveDocument((IDocument)txx.GG0, txx.jG1, txx.SGH))
					return false;
			}
			return true;
		}

		public override bool SaveDocument(IDocument document, SaveOptions options, string fileName)
		{
			return SaveDocumentCore(document, options, fileName, true);
		}

		/// <summary>
		/// The old moniker is removed from JD4 while saving, and the current moniker is added back
		/// in finally, even on failure. rhT is set before the save and reset only when the save
		/// throws. If a new document's moniker changed (compared without case), the old temporary
		/// files are deleted.
		/// </summary>
		public bool SaveToFile(IDocument document, IPersistFileFormat persistFileFormat, string fileName, int format)
		{
			bL6 l6 = (bL6) document.Window;
			if (l6 == null)
				return false;
			string moniker = document.Moniker;
			bool flag = document.IsNew;
			if (JD4() != null)
				JD4().RemoveFile(moniker);
			try
			{
				l6.rhT = true;
				persistFileFormat.Save(fileName, format, false);
			}
			catch(Exception ex)
			{
				Tracer.WriteException(ex);
				l6.rhT = false;
				return false;
			}
			finally
			{
				if (JD4() != null)
					JD4().AddFile(document.Moniker);
			}
			if (string.Compare(document.Moniker, moniker, true) != 0 & flag)
			{
				DeleteTemporaryFiles(moniker);
				VsHelper.Gy1(document, false);
			}
			return true;
		}

		/// <summary>
		/// Clearing serviceProvider makes later SaveDocumentCore calls return false. The temporary
		/// folder is then deleted recursively, and errors are ignored.
		/// </summary>
		public override void Unload()
		{
			base.Unload();
			serviceProvider = null;
			if (Directory.Exists(FileUtils.TemporaryFolder))
			{
				try
				{
                    Directory.Delete(FileUtils.TemporaryFolder, true);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Ignored when the key already exists. CreateDocument looks up the lower-cased
		/// FileUtils.GetExtension result, so the key must have that form to be found.
		/// </summary>
		public void SetDefaultFileName(string extension, string prefix)
		{
			if (defaultFileNames.ContainsKey(extension))
				return;
			defaultFileNames.Add(extension, new NameCounter(prefix));
		}

		/// <summary>
		/// Produces the prefix followed by 1, 2, 3 and so on. The counter is never reset, so
		/// numbers keep rising across documents of the same extension.
		/// </summary>
		private class NameCounter
		{
			private string prefix;
			private int counter;

			public NameCounter(string namePrefix)
			{
				prefix = namePrefix;
				counter = 1;
			}

			public string NextName()
			{
				return string.Format("{0}{1}", prefix, counter++);
			}
		}
	}
}
