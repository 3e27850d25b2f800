/*
 * Holds one keyboard mapping scheme as a collection of per-context shortcut tables, and moves it
 * between XML, a file under the shell's config folder, and an embedded resource. Load prefers the
 * file. It falls back to the resource when the file is absent or rejected, or when the file throws
 * while a resource name is set. On that fallback it merges any attached schemes into the result
 * and writes a default file if none exists. After XML is read, each table is linked to the table
 * of its context's inherited context. Shortcut edits resolve commands through the command service,
 * and saving the active scheme rebuilds the indexes of its contexts.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Xml;
using System.Text;
using System.Reflection;

using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.Shell
{
	internal class ShortcutScheme : IShortcutScheme, ICloneable
	{
		//------------------------------------------------------------------
		public ShortcutScheme(ShortcutManager manager)
		{
			this.manager = manager;
			this.shortcutTables = new ShortcutTableCollection(this);
		}
		//------------------------------------------------------------------
		public ShortcutScheme(ShortcutManager manager, string name, string displayName, int displayOrder, Guid moduleId) : this(manager)
		{
			this.name = name;
			this.displayName = displayName;
			// The path is fixed at construction from the name. For example, name "Default" gives
			// ConfigFolder\ShortcutSchemes\Default.xml. Setting Name later does not change it.
			this.fileName = Path.Combine(Path.Combine(ServiceManager.Shell.ConfigFolder, "ShortcutSchemes"), this.name + ".xml");
			this.displayOrder = displayOrder;
			this.moduleId = moduleId;
		}
		//------------------------------------------------------------------
		public ArrayList AttachedSchemes
		{
			get { return attachedSchemes; }
		}

		//------------------------------------------------------------------
		public Guid ModuleId
		{
			get { return moduleId; }
		}

		//------------------------------------------------------------------
		public int DisplayOrder
		{
			get { return displayOrder; }
		}
		//------------------------------------------------------------------
		public string ResourceName
		{
			get { return resourceName; }
		}
		//------------------------------------------------------------------
		public string ResourceAssembly
		{
			get { return resourceAssembly; }
		}
		//------------------------------------------------------------------
		public bool LoadedFromFile
		{
			get { return loadedFromFile; }
		}

		//------------------------------------------------------------------
		public override string ToString()
		{
			return this.DisplayName;
		}
		//------------------------------------------------------------------
		internal bool IsStoredOnDisk
		{
			get
			{
				return File.Exists(fileName);
			}
		}

		//------------------------------------------------------------------
		internal bool IsDefaultSchemeFile
		{
			get
			{
				// Returns false only when the file exists and its root element has Default equal
				// to "false", ignoring case. A missing file, a missing or different attribute
				// value, or any read error all give true.
				try
				{
					if (File.Exists(fileName))
					{
						XmlTextReader reader = new XmlTextReader(fileName);
						// With no resolver, the reader does not fetch external entities or DTDs
						// referenced by the file.
						reader.XmlResolver = null;
						try
						{
							reader.MoveToContent();
							string defAttrValue = reader.GetAttribute("Default");
							if (string.Compare("false", defAttrValue, true) == 0)
								return false;
						}
						catch (Exception ex)
						{
							Tracer.WriteException(ex);
						}
						finally
						{
							reader.Close();
						}
					}
				}
				catch (Exception ex)
				{
					Tracer.WriteException(ex);
				}
				return true;
			}
		}

		//------------------------------------------------------------------
		public void SetResource(string resourceAssembly, string resourceName)
		{
			this.resourceAssembly = resourceAssembly;
			this.resourceName = resourceName;
		}
		//------------------------------------------------------------------
		private Stream OpenResourceStream()
		{
			// Null here means no resource was set through SetResource, or the assembly failed to
			// load. Load turns a null stream into an InvalidOperationException.
			if (resourceName == null || resourceAssembly == null)
				return null;

			Assembly asm = null;
			try
			{
				asm = Assembly.Load(resourceAssembly);
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
			}

			if (asm == null)
				return null;

			return MiscUtils.FindResourceStream(asm, resourceName);
		}
		//------------------------------------------------------------------
		public bool DeleteFile()
		{
			// A missing file counts as success. Any exception from File.Delete is swallowed and
			// reported as false.
			bool result = true;
			try
			{
				if (File.Exists(fileName))
					File.Delete(fileName);
			}
			catch(Exception)
			{
				result = false;
			}
			return result;
		}
		//------------------------------------------------------------------
		public bool Load(Stream stream, bool loadDefault)
		{
			XmlTextReader reader = new XmlTextReader(stream);
			reader.XmlResolver = null;
			// Positions the reader on the root element so LoadFromXml can check that it is
			// KeyMapping.
			reader.MoveToContent();
			return LoadFromXml(reader, loadDefault);
		}
		//------------------------------------------------------------------
		public bool LoadFromXml(XmlReader reader)
		{
			return LoadFromXml(reader, false);
		}
		//------------------------------------------------------------------
		public bool LoadFromXml(XmlReader reader, bool loadDefault)
		{
			// Tables are cleared before any check. A rejected or failing load therefore leaves the
			// scheme empty rather than keeping its old bindings.
			shortcutTables.Clear();

			if (!reader.IsStartElement("KeyMapping"))
				throw new XmlException("Wrong keyboard mapping scheme format.");

			// The Version attribute must equal ShortcutManager.Version exactly. A missing
			// attribute compares as null and is rejected.
			if (String.Compare(reader.GetAttribute("Version"), ShortcutManager.Version, StringComparison.CurrentCulture) != 0)
				throw new Exception("Wrong version number. Default shortcuts were loaded");

			string defAttrValue = reader.GetAttribute("Default");

			// if this is resource - shortcut scheme, it could have been saved by older versions of software.
			// Chech for Default attribute
			if (loadDefault && (0 != String.Compare("true", defAttrValue, StringComparison.OrdinalIgnoreCase)))
				return false;

			// An empty KeyMapping element is consumed and reported as not loaded, which makes
			// Load(bool) fall back to the resource.
			if (reader.IsEmptyElement)
			{
				reader.Skip();
				return false;
			}

			reader.ReadStartElement();

			// Tables are added through IList because ShortcutTableCollection.Add(string) builds
			// its own table and rejects duplicate contexts. The empty context name given here is
			// replaced inside ShortcutTable.Load.
			while (reader.IsStartElement("ShortcutTable"))
			{
				ShortcutTable table = new ShortcutTable(this, "");
				table.Load(reader);
				((IList)this.shortcutTables).Add(table);
			}
			
			// Fix inheritence
			foreach(ShortcutTable table in shortcutTables)
			{
				// Links are set only after every table is read, because an inherited context's
				// table may appear later in the file. If that context has no table in this scheme,
				// the string indexer returns null and InheritedTable stays null.
				IShortcutContext context = manager.Contexts[table.ContextName];
				if (context != null && context.InheritedContext != null)
				{
					table.InheritedTable = shortcutTables[context.InheritedContext.Name];
				}
			}
			
			// the schemefile may end with spaces
			if (reader.NodeType == XmlNodeType.EndElement)
				reader.ReadEndElement();

			return true;
		}
		//------------------------------------------------------------------
		public void Save(Stream stream, bool saveDefault)
		{
			// Closing the writer in the finally block also closes the stream it was given.
			XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8);
			try
			{
				writer.Formatting = Formatting.Indented;
				writer.WriteStartDocument(false);
				this.SaveToXml(writer, saveDefault);
				writer.Flush();
			}
			finally
			{
				writer.Close();
			}
		}
		//------------------------------------------------------------------
		public void SaveToXml(XmlWriter writer, bool saveDefault)
		{
			writer.WriteStartElement("KeyMapping");
			writer.WriteAttributeString("Version", ShortcutManager.Version);
			// bool.ToString writes "True" or "False". Both readers compare this attribute
			// case-insensitively.
			writer.WriteAttributeString("Default", saveDefault.ToString());

			// just alphabetical sorting
			SortedList sl = new SortedList();
			for (int i = 0; i < this.shortcutTables.Count; i++)
			{
				// SortedList.Add throws ArgumentException on a repeated key, so two tables with
				// the same context name stop the save at this point.
				sl.Add(this.shortcutTables[i].ContextName, this.shortcutTables[i]);
			}
			foreach (object o in sl.Values)
			{
				((ShortcutTable) o).Save(writer);
			}

			writer.WriteEndElement();
		}
		//------------------------------------------------------------------
		internal void Merge(ShortcutScheme scheme)
		{
			// Tables missing here are created. Entries that conflict with existing shortcuts are
			// skipped in ShortcutTable.Merge, so bindings already in this scheme take precedence.
			foreach(ShortcutTable st in scheme.shortcutTables)
			{
				ShortcutTable table = this.shortcutTables.FindTable(st.ContextName);
				if (table == null)
				{
					table = (ShortcutTable)(object)this.shortcutTables.Add(st.ContextName);
				}
				table.Merge(st);
			}
		}

		//------------------------------------------------------------------
// IShortcutScheme interface implementation
		//------------------------------------------------------------------
		//------------------------------------------------------------------
		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		//------------------------------------------------------------------
		public string DisplayName
		{
			get { return displayName; }
			set { displayName = value; }
		}
		//------------------------------------------------------------------
		public IShortcutTableCollection ShortcutTables
		{
			get { return shortcutTables; }
		}
		//------------------------------------------------------------------
		public void AssignCommandShortcut(string commandName, string commandGroup, string context, 
											Shortcut firstKey, Shortcut secondKey)
		{
			// An unknown command name and group is ignored without error.
			ICommand command = ServiceManager.Commands.FindCommand(commandName, commandGroup);
			if (command == null)
				return;

			IShortcutTableEntry prevEntry = null;
			ShortcutTable table = shortcutTables[context];
			if (table == null)
			{
				table = (ShortcutTable)(object)shortcutTables.Add(context);
			}
			else
			{
				// Only an exact match on both keys counts here. If that entry already maps the
				// same command, the method returns without changes. Otherwise the entry is
				// replaced.
				prevEntry = table.FindEntry(firstKey, secondKey);
			}

			if (prevEntry != null)
			{
				if (prevEntry.Command != command)
				{
					table.Remove(prevEntry);
					table.Add(command, firstKey, secondKey);
				}
				return;
			}
			
			// remove all other entries for the same shortcut
			table.RemoveConflicts(firstKey, secondKey);
			table.Add(command, firstKey, secondKey);
		}
		//------------------------------------------------------------------
		public void RemoveCommandShortcut(string commandName, string commandGroup, string context, 
											Shortcut firstKey, Shortcut secondKey)
		{
			ICommand command = ServiceManager.Commands.FindCommand(commandName, commandGroup);
			if (command == null)
				return;

			ShortcutTable table = shortcutTables[context];
			if (table != null)
			{
				IShortcutTableEntry entry = table.FindEntry(firstKey, secondKey);
				// Both the exact key pair and the command must match. A chord bound to another
				// command is left alone.
				if (entry != null && entry.Command == command)
				{
					table.Remove(entry);
				}
			}
		}
		//------------------------------------------------------------------
		public IShortcutTableEntry[] GetConflicts(Shortcut firstKey, Shortcut secondKey)
		{
			ArrayList list = new ArrayList();
			foreach(ShortcutTable table in this.shortcutTables)
			{
				// Inheritance is not followed here because every table is visited anyway. Each
				// table inserts into the shared list in sorted order, so the result is ordered by
				// category and name across all contexts.
				table.GetConflicts(list, firstKey, secondKey, false);
			}
			
			IShortcutTableEntry[] entries = new IShortcutTableEntry[list.Count];
			for(int i= 0; i < list.Count; i++)
				entries[i] = (IShortcutTableEntry)list[i];
			
			return entries;
		}
		//------------------------------------------------------------------
		internal void Save(bool saveDefault)
		{
			string configFolder = Path.Combine(ServiceManager.Shell.ConfigFolder, "ShortcutSchemes");
			if (File.Exists(this.fileName))
				File.Delete(this.fileName);

			if (!Directory.Exists(configFolder))
				Directory.CreateDirectory(configFolder);

			// The file is deleted and recreated with FileMode.Create, opened for writing and
			// shared for reading only.
			FileStream stream = File.Open(this.fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
			try
			{
				this.Save(stream, saveDefault);
				// Only the active scheme triggers a rebuild, so edits to other schemes take effect
				// when they become active. Contexts that are unknown to the manager, or are not
				// ShortcutContext, are skipped.
				if (manager.ActiveScheme == this)
				{
					foreach(IShortcutTable table  in this.shortcutTables)
					{
						ShortcutContext context = manager.Contexts[table.ContextName] as ShortcutContext;
						if (context != null)
						{
							context.RebuildShortcutIndexes();
						}
					}
				}
			}
			finally
			{
				stream.Close();
			}
		}
		//------------------------------------------------------------------
		public void Save()
		{
			this.Save(false);
		}
		//------------------------------------------------------------------
		public void SaveToXml(XmlWriter writer)
		{
			this.SaveToXml(writer, false);
		}


		//------------------------------------------------------------------
		public void Load(bool loadDefault)
		{
			Stream stream = null;
			if (File.Exists(this.fileName)) // custom/user scheme
			{
				try
				{
					stream = File.OpenRead(this.fileName);
					if (Load(stream, loadDefault))
					{
						// loadedFromFile is true only for a user file loaded without loadDefault.
						// A file accepted as a default file leaves it false.
						this.loadedFromFile = !loadDefault;
						return;
					}
				}
				catch(Exception ex)
				{
					// Errors from the user file are rethrown only when there is no resource to
					// fall back on. Otherwise they are traced and the resource is used.
					if (this.resourceName == null) 
						throw;
					Tracer.WriteException(ex);
				}
				finally
				{
					if (stream != null) stream.Close();
				}
			}
			// wrong file, corrupt data --> use default shortcut scheme
			try
			{
				// This path also runs when the file loaded without error but Load returned false,
				// for example on a Default mismatch or an empty root.
				stream = this.OpenResourceStream();
				if (stream == null)
					throw new InvalidOperationException(string.Format("Embedded resource{0} is corrupt", resourceName == null ? "" : " "+resourceName));

				this.Load(stream, false);
				this.loadedFromFile = false;
				// load attached schemes
				foreach(ShortcutScheme attSch in this.attachedSchemes)
				{
					try
					{
						attSch.Load(true);
						this.Merge(attSch);
					}
					catch(Exception ex)
					{
						Tracer.WriteException(ex);
					}
				}
			}
			finally
			{
				if (stream != null) stream.Close();
			}
			// A display name is required for the write-back. A scheme whose file existed but was
			// rejected is not overwritten here, because the file still exists.
			if (!string.IsNullOrEmpty(displayName) && !File.Exists(this.fileName))
			{
				// this will save default scheme's tables
				this.Save(true);
			}

		}
		//------------------------------------------------------------------
		public void Unload()
		{
			// Attached schemes are cleared too, so Load must run again before the scheme or its
			// attached schemes are used.
			this.shortcutTables.Clear();
			foreach (ShortcutScheme attSch in this.attachedSchemes)
			{
				attSch.shortcutTables.Clear();
			}
		}

		//------------------------------------------------------------------
		public object Clone()
		{
			// The clone gets display order -1 and no resource or attached schemes. Inheritance
			// links between tables are not copied, and each table is cloned individually.
			ShortcutScheme scheme = new ShortcutScheme(this.manager, this.name, this.displayName, -1, moduleId);
			IList list = scheme.shortcutTables;
			foreach(ShortcutTable st in this.shortcutTables)
			{
				list.Add(st.Clone());
			}
			return scheme;
		}

// Fields
		//------------------------------------------------------------------
		string name;
		string displayName;
		ShortcutManager manager;
		ShortcutTableCollection shortcutTables;
		string resourceAssembly;
		string resourceName;
		string fileName;
		bool loadedFromFile;
		Guid moduleId = Guid.Empty;
		/// <summary>
		/// Filled through AttachedSchemes by callers. These schemes are merged into this one only
		/// when it loads from its resource.
		/// </summary>
		ArrayList attachedSchemes = new ArrayList();
		/// <summary>
		/// Stays -1 unless the constructor sets it. ShortcutSchemeCollection.Add turns a negative
		/// order into int.MaxValue before constructing.
		/// </summary>
		int displayOrder = -1;
	}
}
