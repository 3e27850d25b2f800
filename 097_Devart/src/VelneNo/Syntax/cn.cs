/*
 * Three ArrayList collections for a snippet's imports, references and links. Each Add or Insert
 * method creates a new, empty item of the matching class, stores it and returns it to be filled.
 * The At methods cast by index and throw on a wrong element type or an index outside the list.
 */
using System.Reflection;
using ArrayList = System.Collections.ArrayList;

namespace VelneNo.Syntax
{
    [DefaultMember("Item")]
    internal class ImportList : ArrayList, IImportList
    {
        public IImport AddImport()
        {
            IImport import = new Import();
            Add(import);
            return import;
        }

        /// <summary>
        /// An index equal to Count appends the new item, and a larger index throws.
        /// </summary>
        public IImport InsertImport(int index)
        {
            IImport import = new Import();
            Insert(index, import);
            return import;
        }

        public IImport ImportAt(int index)
        {
            return (IImport)this[index];
        }
    }

    [DefaultMember("Item")]
    internal class ReferenceList : ArrayList, IReferenceList
    {
        public IReference AddReference()
        {
            IReference reference = new Reference();
            Add(reference);
            return reference;
        }

        public IReference InsertReference(int index)
        {
            IReference reference = new Reference();
            Insert(index, reference);
            return reference;
        }

        public IReference ReferenceAt(int index)
        {
            return (IReference)this[index];
        }
    }

    [DefaultMember("Item")]
    internal class LinkList : ArrayList, ILinkList
    {
        public ILink AddLink()
        {
            ILink link = new Link();
            Add(link);
            return link;
        }

        public ILink InsertLink(int index)
        {
            ILink link = new Link();
            Insert(index, link);
            return link;
        }

        /// <summary>
        /// A direct cast, unlike ScopeList.ScopeAt, so a stray element type fails loudly instead of
        /// yielding null.
        /// </summary>
        public ILink LinkAt(int index)
        {
            return (ILink)this[index];
        }
    }
}
