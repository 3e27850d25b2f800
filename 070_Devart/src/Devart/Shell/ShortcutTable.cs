/*
 * Holds the shortcut entries of one context as an ordered list and keeps a hashtable from each
 * command to one of its entries, for fast lookup by command. The private Add and Remove keep that
 * map pointing at the earliest remaining entry of each command. IsConflict decides clashes between
 * key pairs, where a missing second key clashes with any chord on the same first key. It can
 * optionally follow the chain of inherited tables. ReadXml and Save convert a table to and from a
 * ShortcutTable element whose entries are sorted by command when written.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.Shell
{
    /// <summary>
    /// Represents a shortcut table.
    /// </summary>
    internal class ShortcutTable : CollectionBase, IShortcutTable
    {
        private string contextName;
        /// <summary>
        /// Table of the inherited context, set by ShortcutScheme after loading; IsConflict follows
        /// it only when asked to.
        /// </summary>
        private ShortcutTable inheritedTable;
        /// <summary>
        /// Maps each command to the first of its entries still in the list; only the private Add
        /// and Remove keep it current.
        /// </summary>
        private Hashtable commands = new Hashtable();
        private IShortcutScheme scheme;
        /// <summary>
        /// Initializes a new instance of the <see cref="ShortcutTable"/> class.
        /// </summary>
        public ShortcutTable(IShortcutScheme scheme, string contextName)
        {
            this.scheme = scheme;
            this.contextName = contextName;
        }

        public IShortcutTableEntry this[int index]
        {
            get
            {
                return (IShortcutTableEntry)this.List[index];
            }
        }

        public string ContextName
        {
            get
            {
                return this.contextName;
            }
        }

        public IShortcutTable InheritedTable
        {
            get
            {
                return this.inheritedTable;
            }
            set
            {
                this.inheritedTable = value as ShortcutTable;
            }
        }

        public IShortcutScheme Scheme
        {
            get
            {
                return this.scheme;
            }
        }

        /// <summary>
        /// Linear scan for an entry whose first and second keys both match exactly; None counts as
        /// a value, so (Ctrl+K, None) never matches (Ctrl+K, Ctrl+C).
        /// </summary>
        public IShortcutTableEntry FindEntry(Shortcut shortcutKey, Shortcut alternateKey)
        {
            int i = 0;
            while (i < Count)
            {
                var shortcutTableEntry = this[i];
                if (shortcutTableEntry.FirstKey == shortcutKey && shortcutTableEntry.SecondKey == alternateKey)
                {
                    return shortcutTableEntry;
                }
                i++;
            }
            return null;
        }

        /// <summary>
        /// Uses the command map, so when a command has several entries the earliest remaining one
        /// is returned.
        /// </summary>
        public IShortcutTableEntry FindEntry(ICommand command)
        {
            return this.commands[command] as IShortcutTableEntry;
        }

        public int AddEntry(ICommand command, Shortcut shortcutKey, Shortcut alternateKey)
        {
            var ste = new ShortcutTableEntry(command, shortcutKey, alternateKey, this);
            return Add(ste);
        }

        public void Remove(IShortcutTableEntry entry)
        {
            var index = List.IndexOf(entry);
            if (index >= 0)
            {
                RemoveAt(index);
                // After removal, the map is pointed at the command's next remaining entry, or the
                // command is dropped from it when none is left.
                var ste = FindEntryByCommand(entry.Command);
                if (ste == null)
                {
                    this.commands.Remove(entry.Command);
                }
                else
                {
                    this.commands[ste.Command] = ste;
                }
            }
        }

        public bool IsConflict(ArrayList ce, Shortcut shortcutKey, Shortcut alternateKey, bool inherited)
        {
            for (int i = 0; i < Count; i++)
            {
                var te = this[i];
                // First keys must match, and a missing second key on either side clashes with
                // anything; (Ctrl+K, Ctrl+C) clashes with (Ctrl+K, None) but not with (Ctrl+K,
                // Ctrl+D).
                if (te.FirstKey == shortcutKey && (te.SecondKey == Shortcut.None || alternateKey == Shortcut.None || te.SecondKey == alternateKey))
                {
                    // A null list turns this into a yes/no test that stops at the first clash.
                    if (ce == null)
                    {
                        return true;
                    }
                    
                    int index;
                    // Finds the insertion point that keeps the list ordered by category plus name,
                    // then by display text, so tables can add into one shared list in any order.
                    for (index = 0; index < ce.Count; index++)
                    {
                        var s1 = ((IShortcutTableEntry)ce[index]).Command.Category + ((IShortcutTableEntry)ce[index]).Command.Name;
                        var s2 = te.Command.Category + te.Command.Name;
                        var result = String.Compare(s1, s2, StringComparison.Ordinal);
                        if (result > 0)
                        {
                            break;
                        }
                        if (result == 0)
                        {
                            if (String.Compare(ce[index].ToString(), te.ToString(), StringComparison.Ordinal) >= 0)
                            {
                                break;
                            }
                            continue;
                        }
                    }
                    ce.Insert(index, te);
                }
            }
            if (inherited && inheritedTable != null)
            {
                // Recursing with inherited true walks the whole inheritance chain; with a list,
                // matches from inherited tables are merged into the same list.
                if (inheritedTable.IsConflict(ce, shortcutKey, alternateKey, inherited) && ce == null)
                {
                    return true;
                }
            }
            // With a list, the answer is whether the list holds anything, including entries that
            // were already in it before this call.
            return ce != null && ce.Count > 0;
        }

        public void RemoveAtKey(Shortcut shortcutKey, Shortcut alternateKey)
        {
            int i = 0;
            while (i < Count)
            {
                // Removes entries whose first key matches when either the existing or the new
                // second key is None; two different full chords on the same first key are both
                // kept.
                if (this[i].FirstKey == shortcutKey && (this[i].SecondKey == Shortcut.None || alternateKey == Shortcut.None))
                {
                    // The index is not advanced after a removal because the following entry moves
                    // into this slot.
                    Remove(this[i]);
                }
                else
                {
                    i++;
                }
            }
        }

        internal void AddEntriesFrom(ShortcutTable shortcutTable)
        {
            foreach (ShortcutTableEntry ste in shortcutTable)
            {
                // Incoming entries lose to existing ones: a conflicting entry is only logged and
                // not added.
                if (!IsConflict(null, ste.FirstKey, ste.SecondKey, false))
                {
                    AddEntry(ste.Command, ste.FirstKey, ste.SecondKey);
                }
                else
                {
                    Tracer.WriteLine(String.Format("Shortcut entry \"{0}\" has conflicts.", ste));
                }
            }
        }

        public Object Clone()
        {
            var tc = new ShortcutTable(this.scheme, this.contextName);
            // Entries are added through the private Add so the clone builds its own command map.
            foreach (ShortcutTableEntry tableEntry in this.List)
            {
                tc.Add(tableEntry.Clone() as ShortcutTableEntry);
            }
            return tc;
        }

        public void ReadXml(XmlReader r)
        {
            this.contextName = r.GetAttribute("ContextName");
            // A missing or empty ContextName throws, which aborts loading of the whole scheme.
            if (this.contextName == null || this.contextName == "")
            {
                throw new XmlException("Shortcut context name is missing.");
            }
            r.ReadStartElement();
            while (r.IsStartElement("Shortcut"))
            {
                var e = new ShortcutTableEntry(this);
                // Each entry reader advances past its element even when the entry is rejected, so
                // entries with an unknown command or no first key are dropped and the loop still
                // moves on.
                if (e.ReadXml(r))
                {
                    Add(e);
                }
            }
            if (r.NodeType == XmlNodeType.EndElement)
            {
                r.ReadEndElement();
            }
        }


        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement("ShortcutTable");
            writer.WriteAttributeString("ContextName", this.contextName);
            var sl = new SortedList();
            foreach (ShortcutTableEntry ste in List)
            {               
                // Keys sort by command name, group and then list position padded to three digits,
                // e.g. "Copy~Edit007"; the position keeps keys unique when one command has several
                // entries.
                sl.Add(ste.Command.Name + "~" + ste.Command.Group + List.IndexOf(ste).ToString().PadLeft(3, '0'), ste);
            }

            foreach (ShortcutTableEntry ste in sl.Values)
            {
                ste.Save(writer);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Only the first entry of a command goes into the map; later ones are just appended to the
        /// list.
        /// </summary>
        private int Add(ShortcutTableEntry entry)
        {
            if (!this.commands.ContainsKey(entry.Command))
            {
                this.commands[entry.Command] = entry;
            }
            return List.Add(entry);
        }

        private IShortcutTableEntry FindEntryByCommand(ICommand command)
        {
            for (int i = 0; i < this.Count; i++)
            {
                var shortcutTableEntry = this[i];
                if (shortcutTableEntry.Command == command)
                {
                    return shortcutTableEntry;
                }
            }
            return null;
        }
    }
}
