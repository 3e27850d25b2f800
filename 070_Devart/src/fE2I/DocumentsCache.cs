/*
 * Keeps a map from each open restorable document to a cache file path, and writes or reads an XML
 * layout that lets open documents be reopened later. Document-service events keep the map current:
 * added documents are registered, and saving or closing a document deletes its cache files, with
 * closing also unregistering it. Save walks the windows, starts a background SaveForRestore per
 * document into its cache file, writes one Document element per registered document, and waits for
 * those saves after the XML is closed. Restore reads such a layout back, picks a reader delegate
 * by the FormatVersion attribute and opens each entry as a uE4s document in a new window. New
 * cache paths and deletions are built from the cache directory, so it needs to be set before
 * documents register.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Permissions;
using System.Threading.Tasks;
using System.Xml;
using Devart.Shell;
using Devart.Shell.Studio;

namespace fE2I
{
	class DocumentsCache : IDisposable
	{
		/// <summary>
		/// Reader delegates keyed by the FormatVersion string of a saved layout; Restore calls the
		/// one matching the file, and CheckFormatVersion accepts an older version only when it has
		/// an entry here.
		/// </summary>
		private static Dictionary<string, SENP> formatReaders = new Dictionary<string, SENP>();
		/// <summary>
		/// Version written into every saved layout; a file with a greater version string is
		/// rejected by CheckFormatVersion.
		/// </summary>
		private static string formatVersion = "1.1";

		static DocumentsCache()
		{
			formatReaders.Add("1.0", new SENP(OESa.gESK));
			formatReaders.Add("1.1", new SENP(OESa.EESM));
		}

		/// <summary>
		/// Registered documents and their cache file path. Only IRestorableDocument instances that
		/// pass the file-type filter are added, and for uE4s documents the path comes from JESv()
		/// on the document itself.
		/// </summary>
		private Dictionary<IDocument, string> cacheFiles = new Dictionary<IDocument, string>();
		private IDocumentService documentService;
		private IWindowService windowService;
		private static readonly string CacheFileExtension = ".cache";
		/// <summary>
		/// Extensions without the leading dot; an empty array lets every restorable document
		/// register.
		/// </summary>
		private string[] restorableFileTypes;

		public DocumentsCache(IDocumentService documentService, IWindowService windowService)
		{
			this.windowService = windowService;
			this.documentService = documentService;
			this.documentService.DocumentAdded += OnDocumentAdded;
			this.documentService.DocumentClosed += OnDocumentClosed;
			this.documentService.DocumentSaved += OnDocumentSaved;
			restorableFileTypes = new string[0];
		}

		public string[] GetRestorableFileTypes()
		{
			return restorableFileTypes;
		}

		/// <summary>
		/// Rebuilds the map under the new filter, reusing each document's previous cache path so
		/// existing cache files keep their names. Documents that no longer qualify lose their
		/// entry, and unless they are uE4s documents their cache files are deleted.
		/// </summary>
		public void SetRestorableFileTypes(string[] RestorableFileTypes)
		{
			restorableFileTypes = RestorableFileTypes;
			Dictionary<IDocument, string> dictionary = new Dictionary<IDocument, string>(cacheFiles);
			cacheFiles.Clear();
			foreach (IDocument document in documentService)
			{
				string filePath;
				// A document missing from the old map gets a null path here, so RegisterDocument
				// gives it a fresh random one.
				dictionary.TryGetValue(document, out filePath);
				if (!RegisterDocument(document, filePath))
				{
					if (!string.IsNullOrEmpty(filePath))
						if (!(document is uE4s))
							DeleteCacheFiles(filePath);
				}
			}
		}

		private bool activateLastActiveWindow;
		public bool GetActivateLastActiveWindow()
		{
			return activateLastActiveWindow;
		}

		public void SetActivateLastActiveWindow(bool value)
		{
			activateLastActiveWindow = value;
		}

		private string cacheDirectory;
		public string GetCacheDirectory()
		{
			return cacheDirectory;
		}

		public void SetCacheDirectory(string value)
		{
			cacheDirectory = value;
		}

		/// <summary>
		/// Writes the layout to fileName and does nothing after Dispose. An appCode of -1 omits the
		/// AppCode attribute, which Restore then accepts for any application.
		/// </summary>
		public void Save(string fileName, int appCode)
		{
			if (disposed)
				return;
			XmlTextWriter writer = null;
			try
			{
				if (File.Exists(fileName))
				{
					// A read-only layout file from an earlier run would make the writer fail, so
					// the flag is cleared first; errors here are only traced.
					if ((File.GetAttributes(fileName) & FileAttributes.ReadOnly) != 0)
					{
						File.SetAttributes(fileName, FileAttributes.Normal);
					}
				}
			}
			catch (Exception e)
			{
				Devart.Shell.Common.Tracer.WriteException(e);
			}
			try
			{
				FileIOPermission p = new FileIOPermission(FileIOPermissionAccess.Write, fileName);
			}
			catch (System.Security.SecurityException ex)
			{
				Devart.Shell.Common.Tracer.WriteException(ex);
				return;
			}
			// Background cache saves started in the loop, kept so the method can wait for all of
			// them at the end.
			List<Task> tasks = new List<Task>();
			try
			{
				writer = new XmlTextWriter(fileName, Encoding.UTF8);
				writer.Formatting = System.Xml.Formatting.Indented;
				writer.WriteStartDocument();
				writer.WriteComment(" Devart (www.devart.com), the User Interface Config File ");
				writer.WriteComment(" Modifying this generated file will probably render it invalid ");
				writer.WriteStartElement("Config");
				writer.WriteAttributeString("FormatVersion", formatVersion);
				if (appCode != -1)
				{
					writer.WriteAttributeString("AppCode", appCode.ToString());
				}
				writer.WriteAttributeString("SavedAt", DateTime.Now.ToString());

				foreach (IWindow window in windowService)
				{
					IDocumentWindow documentWindow = window as IDocumentWindow;
					if (documentWindow != null)
					{
						IDocument document = documentWindow.Document;
						if (cacheFiles.ContainsKey(document))
						{
							// New documents are written only while they hold unsaved changes; an
							// untouched new document has nothing to restore.
							if (!document.IsNew || document.Modified)
							{
								string str = cacheFiles[document];
								if (!(document is uE4s))
								{
									// save the cache in case the source file is missing
									string dir = Path.GetDirectoryName(str);
									if (!Directory.Exists(dir))
									{
										Directory.CreateDirectory(dir);
									}

									// RegisterDocument only adds IRestorableDocument instances, so
									// every registered document passes this cast. The save runs
									// while the rest of the XML is still being written.
									tasks.Add(SaveDocumentAsync((IRestorableDocument)document, str));
								}

								// By default only new documents are marked modified; an
								// IRestorableDocumentEx that asks for RestoreModification records
								// its real Modified state, so an edited existing file is flagged
								// too.
								bool modified = document.IsNew && document.Modified;
								if (document is IRestorableDocumentEx)
									if (((IRestorableDocumentEx)document).RestoreModification)
										modified = document.Modified;

								writer.WriteStartElement("Document");
								writer.WriteAttributeString("name", document.Name);
								writer.WriteAttributeString("file", document.Moniker);
								if (document is ISupportEncoding)
									writer.WriteAttributeString("encCodePage", (document as ISupportEncoding).Encoding.CodePage.ToString());
								if (modified)
									writer.WriteAttributeString("modified", true.ToString());
								if (document.IsNew)
									writer.WriteAttributeString("new", true.ToString());
								if (!string.IsNullOrEmpty(str))
								{
									writer.WriteAttributeString("cachefile", str);
								}
								writer.WriteAttributeString("editorFactory", document.EditorFactoryId.ToString());
								if (document.CategoryId != Guid.Empty)
									writer.WriteAttributeString("categoryId", document.CategoryId.ToString());
								writer.WriteAttributeString("imageId", document.ImageId.ToString());
								// Only the window active at save time gets active=True, and only
								// while that option is on; Restore uses it to pick the window to
								// activate.
								if ((GetActivateLastActiveWindow()) && window == windowService.ActiveWindow)
								{
									writer.WriteAttributeString("active", true.ToString());
								}
								// Document tooltip
								gQxw viewItem = window as gQxw;
								if (viewItem != null)
								{
									writer.WriteAttributeString("tooltip", viewItem.eQUb());
								}
								writer.WriteEndElement();
							}
						}
					}

				}
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
			catch (Exception e)
			{
				Devart.Shell.Common.Tracer.WriteException(e);
			}
			finally
			{
				if (writer != null)
				{
					writer.Close();
				}
			}
			// Waiting after the writer closes lets the XML be finished while documents are still
			// saving, yet Save returns only when every cache write has ended; a failed save has
			// already deleted its own cache files.
			Task.WaitAll(tasks.ToArray());
		}

		#region Store documents
		/// <summary>
		/// Runs SaveForRestore on a worker task; when it returns false, the files for that path are
		/// removed so no cache remains for it.
		/// </summary>
		private Task SaveDocumentAsync(IRestorableDocument document, string path)
		{
			return Task.Factory.StartNew(delegate()
			{
				if (!document.SaveForRestore(path))
				{
					DeleteCacheFiles(path);
				}
			});
		}

		/// <summary>
		/// Appends an increasing number to the base name until the document service finds no
		/// document by that name, e.g. with Query.sql and Query1.sql open, Query.sql becomes
		/// Query2.sql; a name not in use is returned unchanged.
		/// </summary>
		private string GetUniqueFileName(string name)
		{
			string fileName = name;

			int i = 1;
			string baseName = Path.GetFileNameWithoutExtension(name);
			string extension = Path.GetExtension(fileName);

			while (true)
			{
				if (documentService.FindDocument(fileName) == null)
				{
					break;
				}
				else
				{
					fileName = string.Format("{0}{1}{2}", baseName, i++, extension);
				}
			}
			return fileName;
		}

		/// <summary>
		/// Deletes every file in the cache directory whose name starts with the cache file's name
		/// minus its extension, e.g. k2x9.abc.cache gives the pattern k2x9.abc*. A failing delete
		/// is traced and the loop goes on; a failure to list the directory is traced as well.
		/// </summary>
		void DeleteCacheFiles(string cacheFile)
		{
			try
			{
				foreach (string file in Directory.GetFiles(GetCacheDirectory(), string.Format("{0}*", Path.GetFileNameWithoutExtension(cacheFile))))
				{
					try
					{
						File.Delete(file);
					}
					catch (Exception ex)
					{
						Devart.Shell.Common.Tracer.WriteException(ex);
					}
				}
			}
			catch (Exception ex)
			{
				Devart.Shell.Common.Tracer.WriteException(ex);
			}
		}

		/// <summary>
		/// Compares versions as strings against formatVersion: with 1.1 current, 1.0 passes because
		/// it has a reader, 0.9 throws as too old and 1.2 throws as too new; Restore catches and
		/// traces either exception.
		/// </summary>
		private static void CheckFormatVersion(string verNumber)
		{
			int value = string.Compare(verNumber, formatVersion);
			if (value < 0)
			{
				if (!formatReaders.ContainsKey(verNumber))
					throw new Exception("Document cache was saved in the older format. Documents won't be restored.");
			}
			else if (value > 0)
			{
				throw new Exception("Document cache was saved in the newer format. Documents won't be restored.");
			}
		}

		/// <summary>
		/// Handler attached by Restore to each reopened document; it detaches itself through zESi,
		/// unregisters the document and deletes its cache files when JESv() returns a path.
		/// </summary>
		private void OnCachedDocumentClosing(object sender, EventArgs e)
		{
			uE4s document = (uE4s)sender;
			document.zESi(OnCachedDocumentClosing);
			cacheFiles.Remove(document);

			if (string.IsNullOrEmpty(document.JESv()))
				return;
			DeleteCacheFiles(document.JESv());
		}

		/// <summary>
		/// Once the document is written to its real file the cache copy is dropped, but the entry
		/// stays so the next Save writes a new one.
		/// </summary>
		void OnDocumentSaved(IDocument document)
		{
			string cacheFile;

			if (cacheFiles.TryGetValue(document, out cacheFile))
			{
				DeleteCacheFiles(cacheFile);
			}
		}

		void OnDocumentClosed(IDocument document)
		{
			string cacheFile;

			// unregister document
			if (cacheFiles.TryGetValue(document, out cacheFile))
			{
				cacheFiles.Remove(document);
				DeleteCacheFiles(cacheFile);
			}
		}

		void OnDocumentAdded(IDocument document)
		{
			RegisterDocument(document, null);
		}

		/// <summary>
		/// Returns false for documents that are not IRestorableDocument or whose extension is
		/// missing from a non-empty filter, e.g. q.sql is checked as sql, case-sensitively. A null
		/// or empty cachePath gets a random name with the .cache extension in the cache directory.
		/// </summary>
		private bool RegisterDocument(IDocument document, string cachePath)
		{
			if (!(document is IRestorableDocument))
				return false;

			if (GetRestorableFileTypes().Length > 0 &&
				Array.IndexOf(GetRestorableFileTypes(), Path.GetExtension(document.Moniker).TrimStart('.')) < 0)
			{
				return false;
			}

			uE4s cachedDoc = document as uE4s;
			string cacheFile = string.Empty;

			if (cachedDoc != null)
			{
				cacheFile = cachedDoc.JESv();
			}
			else
			{
				cacheFile = string.IsNullOrEmpty(cachePath)
					? Path.Combine(GetCacheDirectory(), Path.GetRandomFileName() + CacheFileExtension)
					: cachePath;
			}

			cacheFiles.Add(document, cacheFile);
			return true;
		}
		#endregion

		#region Restore
		/// <summary>
		/// Returns false only when the file does not exist; once it is opened, read errors, a wrong
		/// root, a rejected version or another application's AppCode are traced and true is still
		/// returned. Throws ObjectDisposedException after Dispose.
		/// </summary>
		public bool Restore(string fileName, int appCode)
		{
			CheckDisposed();

			if (!File.Exists(fileName))
				return false;

			FileStream stream = null;
			IWindow activeWindow = null;

			try
			{
				stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
				XmlTextReader reader = new XmlTextReader(stream);
				reader.DtdProcessing = DtdProcessing.Prohibit;
				reader.WhitespaceHandling = WhitespaceHandling.None;
				reader.MoveToContent();

				if (reader.Name != "Config")
				{
					throw new ArgumentException("First Root element must be 'Config'");
				}

				string version = reader.GetAttribute("FormatVersion");
				CheckFormatVersion(version);

				// don't restore documents which were stored by another application
				if (appCode != -1)
				{
					string saveAppCode = reader.GetAttribute("AppCode");
					// A layout without AppCode is accepted by any application; one with a
					// different code is rejected as a whole.
					if (!string.IsNullOrEmpty(saveAppCode) && saveAppCode != appCode.ToString())
					{
						throw new Exception("The layout stream was saved for another application.");
					}
				}

				StudioWindowService windows = (StudioWindowService)windowService;
				IWindow window = null;
				while (reader.Read())
				{
					// Documents restore loop
					if (reader.Name == "Document")
					{
						// The reader chosen by the file's version parses the current Document
						// element into an OESa entry.
						OESa doc = formatReaders[version](reader);

						// Entries whose File and gENu() paths both no longer exist are skipped
						// silently.
						if (File.Exists(doc.File) || File.Exists(doc.gENu()))
						{
							// When MESw() is true the name is made unique among open documents;
							// otherwise an entry whose file is already open is skipped so it gets
							// no second window.
							if (doc.MESw())
							{
								doc.File = GetUniqueFileName(doc.File);
								doc.Name = doc.File;
							}
							else if (documentService.FindDocument(doc.File) != null)
							{
								continue;
							}

							uE4s document = new uE4s(doc.Name, doc.File, doc.gENu(), doc.ImageId
								, doc.Category, doc.qESy(), doc.MESw(), doc.iENJ(), doc.VENk());

							document.kESI(doc.jESG());

							// remove the cached file when closing
							document.fESn(OnCachedDocumentClosing);
							IDocumentWindow win = windows.CreateDocumentWindow(document, false);
							window = win;

							// If several entries are marked by aENp(), the last one wins.
							if (GetActivateLastActiveWindow() && doc.aENp())
							{
								activeWindow = win;
							}
						}
					}
				}

				// Without a marked entry, the last created window is activated while the option is
				// on.
				if ((GetActivateLastActiveWindow()) && activeWindow == null)
				{
					activeWindow = window;
				}
				if (activeWindow != null)
				{
					windows.pQTQ(activeWindow);
				}
			}
			catch (Exception ex)
			{
				ServiceManager.TraceException(null, ex);
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
			return true;
		}
		#endregion

		private bool disposed;
		/// <summary>
		/// Detaches from the document service and empties the map; after this, Save returns without
		/// writing and Restore throws.
		/// </summary>
		public void Dispose()
		{
			documentService.DocumentAdded -= OnDocumentAdded;
			documentService.DocumentClosed -= OnDocumentClosed;
			documentService.DocumentSaved -= OnDocumentSaved;

			cacheFiles.Clear();
			disposed = true;
		}

		void CheckDisposed()
		{
			if (disposed)
			{
				throw new ObjectDisposedException("DocumentsCache has been disposed.");
			}
		}
	}
}
