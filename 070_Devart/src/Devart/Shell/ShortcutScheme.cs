/*
 * Holds one keyboard mapping scheme as a collection of per-context shortcut tables, reads and
 * writes it as a KeyMapping XML document, and edits single command bindings. Load(bool) first
 * tries the scheme's own XML file in the application's ShortcutSchemes folder. It falls back to a
 * stream supplied by an IShortcutSchemeComponent, created from the embedded resource type name,
 * when that file is missing, does not qualify, or throws while an embedded resource is set. After
 * that fallback, each sub-scheme's tables are merged in without overriding existing keys. Every
 * load links each table to the table of its context's inherited context, and saving an active
 * scheme calls Clean on the matching contexts.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.Shell
{
    /// <summary>
    /// Represents a keyboard mapping scheme.
    /// </summary>
    internal class ShortcutScheme : IShortcutScheme, ICloneable
    {
        /// <summary>
        /// Owning manager; its Contexts list is used to link inherited tables after a load and to
        /// reach contexts after saving, and its ActiveScheme decides whether that happens.
        /// </summary>
        private ShortcutSchemeManager manager;
        private string name;
        private string displayName;
        /// <summary>
        /// Schemes merged into this one after an embedded-resource load; each is loaded with
        /// loadDefault true, so a sub-scheme's file is used only when it is marked Default="true".
        /// </summary>
        private ArrayList subSchemes = new ArrayList();
        private string schemeFile;
        /// <summary>
        /// True only after Load(false) succeeded from the user file; Load(true) from the file and
        /// every embedded-resource load leave it false.
        /// </summary>
        private bool defaultSchemeLoaded;
        private ShortcutTableCollection shortcutTables;
        /// <summary>
        /// Sort key read by ShortcutSchemeCollection; it stays -1 for the one-argument constructor
        /// and for clones.
        /// </summary>
        private int order = -1;
        private string embeddedResource;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShortcutScheme"/> class.
        /// </summary>
        public ShortcutScheme(ShortcutSchemeManager manager)
        {
            this.manager = manager;
            shortcutTables = new ShortcutTableCollection(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShortcutScheme"/> class.
        /// </summary>
        public ShortcutScheme(ShortcutSchemeManager manager, string name, string displayName, string embeddedResource, int order)
            : this(manager)
        {
            this.name = name;
            this.displayName = displayName;
            SetEmbeddedResource(embeddedResource);
            // The file path is fixed here from the name at construction, so later changes through
            // the Name setter do not move the file; for name "Default" it is <application
            // dir>\ShortcutSchemes\Default.xml.
            schemeFile = Path.Combine(Path.Combine(ServiceManager.Shell.GetDirectory(ShellDirectoryType.Application), "ShortcutSchemes"), this.name + ".xml");
            this.order = order;
        }

        public ArrayList GetSubSchemes()
        {
            return subSchemes;
        }

        public int GetOrder()
        {
            return order;
        }

        /// <summary>
        /// Gets the embedded resource.
        /// </summary>
        public string GetEmbeddedResource()
        {
            return embeddedResource;
        }

        public void SetEmbeddedResource(string value)
        {
            embeddedResource = value;
        }

        public bool IsDefaultSchemeLoaded()
        {
            return defaultSchemeLoaded;
        }

        public override string ToString()
        {
            return DisplayName;
        }

        internal bool IsUserSchemeFile()
        {
            return File.Exists(schemeFile);
        }

        /// <summary>
        /// Answers false only when the file exists and its root element carries Default="false" in
        /// any letter case; a missing file, a missing attribute or any read error all yield true.
        /// </summary>
        internal bool IsBuiltInSchemeFile()
        {
            try
            {
                if (File.Exists(schemeFile))
                {
                    var xmlReader = new XmlTextReader(schemeFile);
                    // With no resolver, external DTDs and entities named in the file are not
                    // fetched.
                    xmlReader.XmlResolver = null;
                    try
                    {

                        xmlReader.MoveToContent();
                        string attribute = xmlReader.GetAttribute("Default");
                        if (0 == string.Compare("false", attribute, StringComparison.CurrentCultureIgnoreCase))
                        {
                            return false;
                        }
                    }
                    catch (Exception e)
                    {
                        Tracer.WriteException(e);
                    }
                    finally
                    {
                        xmlReader.Close();
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.WriteException(e);
            }

            return true;
        }

        /// <summary>
        /// Returns true when the file is absent or was deleted, and false only when deletion threw.
        /// </summary>
        public bool Delete()
        {
            bool result = true;
            try
            {
                if (File.Exists(schemeFile))
                    File.Delete(schemeFile);
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        public bool Load(Stream stream, bool loadDefault)
        {
            var xmlReader = new XmlTextReader(stream);
            xmlReader.XmlResolver = null;
            // Moves past the XML declaration and whitespace to the root element so the KeyMapping
            // check in LoadFromXml sees it.
            xmlReader.MoveToContent();
            return LoadFromXml(xmlReader, loadDefault);
        }

        public bool Load(XmlReader r)
        {
            return LoadFromXml(r, false);
        }

        public bool LoadFromXml(XmlReader r, bool loadDefault)
        {

            // Tables are cleared before any check, so a version mismatch, a rejected default flag
            // or an empty root leaves the scheme with no tables.
            shortcutTables.Clear();
            if (!r.IsStartElement("KeyMapping"))
            {
                throw new XmlException("Wrong keyboard mapping scheme format.");
            }

            // Version
            var value = r.GetAttribute("Version");
            // The Version attribute must match ShortcutSchemeManager.VersionNumber exactly; a
            // missing attribute or any other value throws.
            if (0 != string.Compare(value, ShortcutSchemeManager.VersionNumber, StringComparison.CurrentCulture))
            {
                throw new Exception("Wrong version number. Default shortcuts were loaded");
            }

            // Default
            value = r.GetAttribute("Default");
            // With loadDefault, only Default="true" (any case) is accepted; a file written by
            // Save(false) has Default="False" and makes this return false.
            if (loadDefault && string.Compare("true", value, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }

            // An empty KeyMapping element is consumed but reported as not loaded, which sends
            // Load(bool) on to the embedded resource.
            if (r.IsEmptyElement)
            {
                r.Skip();
                return false;
            }

            r.ReadStartElement();
            // ShortcutTable.ReadXml consumes each table element, so this loop ends at the first
            // sibling that is not a ShortcutTable.
            while (r.IsStartElement("ShortcutTable"))
            {
                var table = new ShortcutTable(this, "");
                table.ReadXml(r);
                ((IList)shortcutTables).Add(table);
            }

            // Linking runs only after all tables are read, so an inherited table is found whatever
            // its position in the file; contexts unknown to the manager stay unlinked.
            foreach (ShortcutTable shortcutTable in shortcutTables)
            {
                var context = manager.Contexts[shortcutTable.ContextName];
                if (context != null && context.InheritedContext != null)
                {
                    shortcutTable.InheritedTable = shortcutTables.FindShortcutTable(context.InheritedContext.Name);
                }
            }

            // Consumes </KeyMapping> so a caller reading a larger document continues after this
            // element.
            if (r.NodeType == XmlNodeType.EndElement)
            {
                r.ReadEndElement();
            }
            return true;
        }

        public void Save(Stream stream, bool saveDefault)
        {
            var w = new XmlTextWriter(stream, System.Text.Encoding.UTF8);
            try
            {
                w.Formatting = Formatting.Indented;
                // Writes the XML declaration with standalone="no" before the root element.
                w.WriteStartDocument(false);
                Save(w, saveDefault);
                w.Flush();
            }
            finally
            {
                w.Close();
            }
        }

        public void Save(XmlWriter w, bool saveDefault)
        {
            w.WriteStartElement("KeyMapping");
            w.WriteAttributeString("Version", ShortcutSchemeManager.VersionNumber);

            w.WriteAttributeString("Default", saveDefault.ToString());
            // Tables are written in ascending context-name order regardless of their order in the
            // collection, which keeps saved files stable.
            var sl = new SortedList();
            for (int i = 0; i < shortcutTables.Count; i++)
            {
                sl.Add(shortcutTables[i].ContextName, shortcutTables[i]);
            }

            foreach (ShortcutTable st in sl.Values)
            {
                st.Save(w);
            }
            w.WriteEndElement();
        }

        /// <summary>
        /// Merges another scheme's tables into this one, creating missing context tables;
        /// AddEntriesFrom skips any incoming key that conflicts, so bindings already here win.
        /// </summary>
        internal void AddTablesFromScheme(ShortcutScheme scheme)
        {
            foreach (ShortcutTable table in scheme.shortcutTables)
            {
                var tc = shortcutTables.FindShortcutTable(table.ContextName);
                if (tc == null)
                {
                    tc = (ShortcutTable)shortcutTables.Add(table.ContextName);
                }

                tc.AddEntriesFrom(table);
            }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        public IShortcutTableCollection ShortcutTables
        {
            get { return shortcutTables; }
        }

        /// <summary>
        /// Does nothing if the command cannot be found; a missing context table is created, and
        /// then no existing entry can match.
        /// </summary>
        public void AssignCommandShortcut(string command, string name, string shortcutContext, Shortcut shortcutKey, Shortcut alternateKey)
        {
            var cm = ServiceManager.Commands.FindCommand(command, name);
            if (cm != null)
            {
                IShortcutTableEntry tableEntry = null;
                ShortcutTable sct = shortcutTables.FindShortcutTable(shortcutContext);
                if (sct == null)
                {
                    sct = (ShortcutTable)shortcutTables.Add(shortcutContext);
                }
                else
                    tableEntry = sct.FindEntry(shortcutKey, alternateKey);

                // An entry with the same key pair is replaced only when it is bound to another
                // command; the same command leaves the table unchanged.
                if (tableEntry != null)
                {
                    if (tableEntry.Command != cm)
                    {
                        sct.Remove(tableEntry);
                        sct.AddEntry(cm, shortcutKey, alternateKey);
                    }
                }
                else
                {
                    // Clears bindings that would clash on the first key: assigning Ctrl+K with no
                    // second key removes every Ctrl+K entry, while assigning the chord Ctrl+K,
                    // Ctrl+C removes only a plain Ctrl+K entry.
                    sct.RemoveAtKey(shortcutKey, alternateKey);
                    sct.AddEntry(cm, shortcutKey, alternateKey);
                }
            }
        }

        /// <summary>
        /// Removes a binding only when the exact key pair is bound to the named command in the
        /// given context; anything else is ignored.
        /// </summary>
        public void RemoveCommandShortcut(string command, string name, string shortcutContext, Shortcut shortcutKey, Shortcut alternateKey)
        {
            var cm = ServiceManager.Commands.FindCommand(command, name);
            if (cm != null)
            {
                var st = shortcutTables.FindShortcutTable(shortcutContext);
                if (st != null)
                {
                    var te = st.FindEntry(shortcutKey, alternateKey);
                    if ((te != null) && (te.Command == cm))
                    {
                        st.Remove(te);
                    }
                }
            }
        }

        /// <summary>
        /// Each table is checked with inherited false, so an entry is reported once from its own
        /// table and not again through tables that inherit it; IsConflict keeps the list sorted by
        /// command category and name.
        /// </summary>
        public IShortcutTableEntry[] GetConflicts(Shortcut shortcutKey, Shortcut alternateKey)
        {
            var a = new ArrayList();
            foreach (ShortcutTable shortcutTable in shortcutTables)
            {
                shortcutTable.IsConflict(a, shortcutKey, alternateKey, false);
            }

            var result = new IShortcutTableEntry[a.Count];
            for (int i = 0; i < a.Count; i++)
            {
                result[i] = (IShortcutTableEntry)a[i];
            }

            return result;
        }

        internal void Save(bool saveDefault)
        {
            var directory = Path.Combine(ServiceManager.Shell.GetDirectory(ShellDirectoryType.Application), "ShortcutSchemes");

            // The old file is deleted and the folder created on demand before a fresh file is
            // written.
            if (File.Exists(schemeFile))
                File.Delete(schemeFile);

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var fileStream = File.Open(schemeFile, FileMode.Create, FileAccess.Write, FileShare.Read);
            try
            {
                Save(fileStream, saveDefault);

                // Only the active scheme touches the manager's contexts; tables whose context is
                // not a ShortcutContext are skipped.
                if (manager.ActiveScheme == this)
                {
                    foreach (ShortcutTable shortcutTable in shortcutTables)
                    {
                        var sc = manager.Contexts[shortcutTable.ContextName] as ShortcutContext;
                        if (sc != null)
                            sc.Clean();
                    }
                }
            }
            finally
            {
                fileStream.Close();
            }
        }

        public void Save()
        {
            Save(false);
        }

        public void WriteXml(XmlWriter r)
        {
            Save(r, false);
        }

        /// <summary>
        /// When the file loads, defaultSchemeLoaded becomes the inverse of loadDefault and the
        /// embedded resource is not read.
        /// </summary>
        public void Load(bool loadDefault)
        {
            Stream stream = null;

            if (File.Exists(schemeFile))
            {
                try
                {
                    stream = File.OpenRead(schemeFile);
                    if (Load(stream, loadDefault))
                    {
                        defaultSchemeLoaded = !loadDefault;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Without an embedded resource there is nothing to fall back on, so a failure
                    // reading the file is rethrown; otherwise it is logged and the fallback runs.
                    if (GetEmbeddedResource() == null)
                    {
                        throw;
                    }

                    Tracer.WriteException(ex);
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
            }

            try
            {
                // The embedded resource string is a type name; Type.GetType resolves it and
                // Activator.CreateInstance needs a public parameterless constructor, and a null
                // name or unresolved type makes this throw.
                stream = ((IShortcutSchemeComponent)Activator.CreateInstance(Type.GetType(GetEmbeddedResource()))).GetScheme();
                if (stream == null)
                {
                    throw new InvalidOperationException(string.Format("Embedded resource{0} is corrupt", (GetEmbeddedResource() == null) ? "" : (" " + GetEmbeddedResource())));
                }
                // The default flag is not checked for the embedded stream, so any version-matching
                // mapping is accepted.
                Load(stream, false);
                defaultSchemeLoaded = false;
                // A failing sub-scheme is logged and skipped, so the remaining sub-schemes still
                // merge.
                foreach (ShortcutScheme shortcutScheme in subSchemes)
                {
                    try
                    {
                        shortcutScheme.Load(true);
                        AddTablesFromScheme(shortcutScheme);
                    }
                    catch (Exception e)
                    {
                        Tracer.WriteException(e);
                    }
                }
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }

            // Writes the embedded mapping out marked Default="True" when the scheme has a display
            // name and no file exists, so later Load(true) calls and IsBuiltInSchemeFile accept
            // that file.
            if (!String.IsNullOrEmpty(displayName) && !File.Exists(schemeFile))
            {
                Save(true);
            }
        }

        /// <summary>
        /// Clears tables of this scheme and of each sub-scheme without touching any file.
        /// </summary>
        public void Unload()
        {
            shortcutTables.Clear();
            foreach (object obj in subSchemes)
            {
                ((ShortcutScheme)obj).shortcutTables.Clear();
            }
        }

        /// <summary>
        /// The copy gets order -1 and no sub-schemes; its tables are cloned and added through
        /// IList, bypassing the duplicate-context check of ShortcutTableCollection.Add.
        /// </summary>
        public Object Clone()
        {
            ShortcutScheme scheme = new ShortcutScheme(manager, name, displayName, GetEmbeddedResource(), -1);
            IList list = scheme.shortcutTables;
            foreach (ShortcutTable shortcutTable in this.shortcutTables)
            {
                list.Add(shortcutTable.Clone());
            }

            return scheme;
        }
    }
}
