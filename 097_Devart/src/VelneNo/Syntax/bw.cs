/*
 * Four ArrayList-based collections for syntax definitions: word sets, syntax entries, syntax
 * states and syntax groups. EntryList, HeaderList and GroupList keep the scheme they were
 * constructed with and pass it to items made by their Add methods. EntryList also passes itself
 * and the group's case sensitivity. Their Insert methods use parameterless constructors, so
 * inserted items receive none of this. The Find methods return the first item whose name equals
 * the argument by ordinal, case-sensitive comparison, or null. The At methods cast directly and
 * throw on a wrong element type.
 */
using System.Reflection;
using ArrayList = System.Collections.ArrayList;

namespace VelneNo.Syntax
{
    /// <summary>
    /// Every word set created here, by Add or by Insert, is a ReswordSet.
    /// </summary>
    [DefaultMember("Item")]
    internal class NodeList : ArrayList, ReswordSetList
    {
        public WordSetBase AddNode()
        {
            WordSetBase node = new ReswordSet();
            Add(node);
            return node;
        }

        public WordSetBase InsertNode(int index)
        {
            WordSetBase node = new ReswordSet();
            Insert(index, node);
            return node;
        }

        /// <summary>
        /// Returns the index of the first word set that contains the given word, found through
        /// ContainsWord rather than by a name comparison. It returns -1 when no set contains the
        /// word or the list is empty.
        /// </summary>
        public int IndexOfName(string name)
        {
            for (int i = 0; i < Count; i++)
            {
                if (NodeAt(i).ContainsWord(name))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// A direct cast, so a non-WordSetBase entry throws InvalidCastException instead of
        /// yielding null.
        /// </summary>
        public WordSetBase NodeAt(int index)
        {
            return (WordSetBase)this[index];
        }
    }

    [DefaultMember("Item")]
    internal class EntryList : ArrayList, IEntryList
    {
        /// <summary>
        /// Handed to every entry that AddEntry creates.
        /// </summary>
        private ISyntaxScheme scheme;

        /// <summary>
        /// Decides the case sensitivity of entries added later. A null group makes them
        /// case-insensitive.
        /// </summary>
        private ISyntaxGroup group;

        public EntryList(ISyntaxGroup group, ISyntaxScheme scheme)
        {
            this.scheme = scheme;
            this.group = group;
        }

        public ISyntaxEntry AddEntry()
        {
            SyntaxEntry entry = new SyntaxEntry(scheme, this);
            // The group's setting is read once, at creation. For example, under a case-sensitive
            // group each new entry starts case-sensitive.
            entry.SetCaseSensitive(group != null && group.IsCaseSensitive());
            Add(entry);
            return entry;
        }

        public ISyntaxEntry InsertEntry(int index)
        {
            // Built with no scheme, owner list or case setting, unlike AddEntry.
            ISyntaxEntry entry = new SyntaxEntry();
            Insert(index, entry);
            return entry;
        }

        /// <summary>
        /// Uses == on strings, so the match is exact and case-sensitive, and the first match wins.
        /// </summary>
        public ISyntaxEntry FindEntry(string name)
        {
            foreach (ISyntaxEntry entry in this)
            {
                if (entry.GetName() == name)
                {
                    return entry;
                }
            }
            return null;
        }

        public ISyntaxEntry EntryAt(int index)
        {
            return (ISyntaxEntry)this[index];
        }
    }

    [DefaultMember("Item")]
    internal class HeaderList : ArrayList, IHeaderList
    {
        private ISyntaxScheme scheme;

        public HeaderList(ISyntaxScheme scheme)
        {
            this.scheme = scheme;
        }

        public SyntaxState AddHeader()
        {
            // The new state gets this list's scheme. InsertHeader creates one without it.
            SyntaxState header = new SyntaxStateItem(scheme);
            Add(header);
            return header;
        }

        public SyntaxState InsertHeader(int index)
        {
            SyntaxState header = new SyntaxStateItem();
            Insert(index, header);
            return header;
        }

        public SyntaxState FindHeader(string name)
        {
            foreach (SyntaxState header in this)
            {
                if (header.GetName() == name)
                {
                    return header;
                }
            }
            return null;
        }

        public SyntaxState HeaderAt(int index)
        {
            return (SyntaxState)this[index];
        }
    }

    [DefaultMember("Item")]
    internal class GroupList : ArrayList, IGroupList
    {
        private ISyntaxScheme scheme;

        public GroupList(ISyntaxScheme scheme)
        {
            this.scheme = scheme;
        }

        public ISyntaxGroup AddGroup()
        {
            // Groups made here get the scheme. InsertGroup builds a SyntaxGroup with none.
            ISyntaxGroup group = new SyntaxGroup(scheme);
            Add(group);
            return group;
        }

        public ISyntaxGroup InsertGroup(int index)
        {
            ISyntaxGroup group = new SyntaxGroup();
            Insert(index, group);
            return group;
        }

        public ISyntaxGroup FindGroup(string name)
        {
            foreach (ISyntaxGroup group in this)
            {
                if (group.GetName() == name)
                {
                    return group;
                }
            }
            return null;
        }

        public ISyntaxGroup GroupAt(int index)
        {
            return (ISyntaxGroup)this[index];
        }
    }
}
