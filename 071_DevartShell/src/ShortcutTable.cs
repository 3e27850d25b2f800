/*
 * Holds the shortcut entries of one context within a scheme. A side index maps each command to one
 * of its entries for quick lookup by command. Conflict queries match a first key and a compatible
 * second key, optionally following the inherited table. Results come back as a list sorted by
 * command category, name and display text. Tables load from and save to ShortcutTable XML
 * elements, with entries sorted for stable output.
 */
using System;
using System.Collections;
using System.Xml;
using System.Windows.Forms;
using System.Globalization;

using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.Shell
{
	internal class ShortcutTable : CollectionBase, IShortcutTable
	{
		public ShortcutTable(IShortcutScheme scheme, string contextName)
		{
			this.scheme = scheme;
			this.contextName = contextName;
		}
		public IShortcutTableEntry this[int index]
		{
			get
			{
				return (IShortcutTableEntry)List[index];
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
		/// Linear search for any remaining entry of the command. Remove uses it to repoint the
		/// command index after an entry goes away.
		/// </summary>
		private ShortcutTableEntry FindSecondEntry(ICommand command)
		{
			for (int i=0; i<this.Count; i++)
			{
				IShortcutTableEntry e = this[i];
				if (e.Command == command)
					return (ShortcutTableEntry) e;
			}
			return null;
		}
		public IShortcutTableEntry FindEntry(Shortcut firstKey, Shortcut secondKey)
		{
			for (int i=0; i<this.Count; i++)
			{
				IShortcutTableEntry e = this[i];
				if (e.FirstKey==firstKey && e.SecondKey==secondKey)
					return e;
			}
			return null;
		}
		public IShortcutTableEntry FindEntry(ICommand command)
		{
			// The index holds one entry per command, the first one added. A command bound to two
			// chords returns only that one.
			return commands[command] as IShortcutTableEntry;
		}
		private int Add(ShortcutTableEntry entry)
		{
			// Later entries for an already indexed command do not replace the index value.
			if (!this.commands.ContainsKey(entry.Command))
				this.commands[entry.Command] = entry;

			return List.Add(entry);
		}

		public int Add(ICommand command, Shortcut firstKey, Shortcut secondKey)
		{
			return this.Add(new ShortcutTableEntry(command, firstKey, secondKey, this));
		}
		public void Remove(IShortcutTableEntry entry)
		{
			int index = List.IndexOf(entry);
			if (index >=0)
			{
				RemoveAt(index);
				// After removal the index points at another entry of the same command if one
				// remains. Otherwise the command is dropped from the index.
				IShortcutTableEntry e = this.FindSecondEntry(entry.Command);
				if (e == null)
					this.commands.Remove(entry.Command);
				else
					this.commands[e.Command] = e;
			}
		}
		/// <summary>
		/// Matches entries with the same first key whose second keys are equal, or where either
		/// second key is None. Querying Ctrl+K alone matches Ctrl+K, Ctrl+C. Passing null for
		/// entries turns this into an existence check that returns at the first match.
		/// </summary>
		public bool GetConflicts(ArrayList entries, Shortcut firstKey, Shortcut secondKey, 
								bool includeInhetitance)
		{
			for (int i=0; i < this.Count; i++)
			{
				IShortcutTableEntry entry = this[i];

				if (entry.FirstKey !=firstKey)
					continue;

				if ( entry.SecondKey != Shortcut.None 
					&&  
					 secondKey != Shortcut.None
					&& 
					 entry.SecondKey != secondKey)
				{
					continue;
				}
				
				if (entries == null)
					return true;

				// Insertion sort into the caller's list, by Category+Name ordinal, then by
				// ToString for equal names.
				int j = 0;
				while (j < entries.Count)
				{
					/* the comparison considers Category, since Name doesn't always equal
						Definition.Name */
					string s1 = ((IShortcutTableEntry)entries[j]).Command.Category + ((IShortcutTableEntry)entries[j]).Command.Name;
					string s2 = entry.Command.Category + entry.Command.Name;
					int rslt = string.Compare(s1, s2, StringComparison.Ordinal);
					if (rslt  < 0)
						j++;
					else if (rslt > 0)
						break;
					else if(string.Compare(entries[j].ToString(), entry.ToString(), StringComparison.Ordinal) < 0)
					{
						j++;
						continue;
					}
					else
						break;
				}
				entries.Insert(j, entry);
			}
			if (includeInhetitance && this.inheritedTable != null )
			{
				// With a null list, a match in the inherited chain returns true. With a list, the
				// inherited matches are inserted into the same list and the count decides below.
				if (this.inheritedTable.GetConflicts(entries, firstKey, secondKey, includeInhetitance) && entries == null)
					return true;
			}
			
			// The result also counts entries the caller had already put in the list.
			return (entries != null && entries.Count > 0);
		}

		public void RemoveConflicts(Shortcut firstKey, Shortcut secondKey)
		{
			// The index advances only when nothing was removed, because RemoveAt shifts the next
			// entry into position i.
			for (int i=0; i < this.Count; )
			{
				
				if (	this[i].FirstKey==firstKey && 
					( 
						this[i].SecondKey == Shortcut.None || 
						secondKey == Shortcut.None 
						)
					)
				{
					// Remove also updates the commands index for the removed entry's command.
					this.Remove(this[i]);
				}
				else 
				{
					i++;
				}
			}
		}

		internal void Merge(ShortcutTable table)
		{			
			foreach(ShortcutTableEntry entry in table)
			{
				// Each incoming entry is added only when it conflicts with nothing already here.
				// Entries added earlier in this same loop count as existing.
				if (!this.GetConflicts(null, entry.FirstKey, entry.SecondKey, false))
				{
					this.Add(entry.Command, entry.FirstKey, entry.SecondKey);
				}
				else 
				{
					Tracer.WriteLine(string.Format(CultureInfo.CurrentCulture, "Shortcut entry \"{0}\" has conflicts.", entry.ToString()));
				}
			}

		}
		public object Clone()
		{
			// Entries go through the private Add, so the clone rebuilds its own command index.
			ShortcutTable result = new ShortcutTable(scheme, contextName);
			foreach(ShortcutTableEntry entry in this.List)
			{
				result.Add(entry.Clone() as ShortcutTableEntry);
			}
			return result;
		}
		public void Load(XmlReader reader)
		{
			this.contextName = reader.GetAttribute("ContextName");
			// A missing or empty ContextName aborts the whole scheme load through the
			// XmlException.
			if (contextName == null || contextName == "")
				throw new XmlException("Shortcut context name is missing.");

			reader.ReadStartElement();

			while(reader.IsStartElement("Shortcut"))
			{
				ShortcutTableEntry entry = new ShortcutTableEntry(this);
				// Entries whose command is unknown or whose first key is None are dropped, but the
				// reader still advances past them.
				if (entry.Load(reader))
				{
					this.Add(entry);
				}
			}
			if (reader.NodeType == XmlNodeType.EndElement)
				reader.ReadEndElement();
		}
		public void Save(XmlWriter writer)
		{
			writer.WriteStartElement("ShortcutTable");
			writer.WriteAttributeString("ContextName", this.contextName);

			// just alphabetical sorting

			SortedList sl = new SortedList();
			foreach (ShortcutTableEntry e in this.List)
			{
				// to get different keys we append a sequence number thanks to list indexing
				sl.Add(e.Command.Name + "~" + e.Command.Group + this.List.IndexOf(e).ToString().PadLeft(3, '0'), e);
			}
			foreach (object e in sl.Values)
			{
				((ShortcutTableEntry)e).Save(writer);
			}

			writer.WriteEndElement();
		}

		string contextName;
		ShortcutTable inheritedTable;
		/// <summary>
		/// The command index that FindEntry(ICommand) and Remove use. Keys are ICommand instances.
		/// </summary>
		Hashtable commands = new Hashtable() ;
		IShortcutScheme scheme;
	}
}
