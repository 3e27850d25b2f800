/*
 * Models one code snippet: a header, an info record, lists of imports, references and links, an
 * owning snippet list, an image index and a free tag. The header and info objects are created once
 * and never replaced; their setters copy values into them with CopyFrom. This keeps references
 * returned earlier by GetHeader and GetInfo live, and it lets the typed Get…Data casts hold. Each
 * list has an array getter and setter that copy between the live list and a typed array.
 * BuildDisplayText reads the owner to decide how to join the description and the shortcut.
 */
using VelneNo.Common;
using System;
using System.Xml.Serialization;
using ArrayList = System.Collections.ArrayList;

namespace VelneNo.Syntax
{
    internal class Snippet : ISnippet, IComparable
    {
        private object tag;
        /// <summary>
        /// The snippet lists return this value as the snippet's image index. It stays -1 until
        /// SetIndex is called.
        /// </summary>
        private int index = -1;
        /// <summary>
        /// Read by BuildDisplayText to pick its line break. SnippetList sets it on creation and
        /// again when it loads snippets.
        /// </summary>
        private ISnippetList owner;
        /// <summary>
        /// Filled in place by SetHeader and SetHeaderData. Any ISnippetHeader passed in is copied
        /// field by field, never kept.
        /// </summary>
        private ISnippetHeader header = new SnippetHeader();
        private IImportList imports = new ImportList();
        private IReferenceList references = new ReferenceList();
        private ILinkList links = new LinkList();
        private ISnippetInfo info = new SnippetInfo();
        public Snippet()
        {
        }
        public Snippet(ISnippetList owner)
            : this()
        {
            this.owner = owner;
        }
        public ISnippetList GetOwner()
        {
            return owner;
        }

        public void SetOwner(ISnippetList value)
        {
            owner = value;
        }
        /// <summary>
        /// Orders snippets by header name, ignoring case, so "abc" sorts before "Abd". Any argument
        /// that is not an ISnippet, null included, throws ArgumentException.
        /// </summary>
        public virtual int CompareTo(object value)
        {
            if (value is ISnippet)
            {
                return string.Compare(GetHeader().GetName(), ((ISnippet)value).GetHeader().GetName(), true);
            }
            throw new ArgumentException();
        }

        public ISnippetHeader GetHeader()
        {
            return header;
        }

        public void SetHeader(ISnippetHeader value)
        {
            header.CopyFrom(value);
        }

        /// <summary>
        /// The cast relies on header still being the SnippetHeader from the field initializer. This
        /// holds because both setters copy instead of reassigning.
        /// </summary>
        public SnippetHeader GetHeaderData()
        {
            return (SnippetHeader)header;
        }

        public void SetHeaderData(SnippetHeader value)
        {
            header.CopyFrom(value);
        }

        public IImportList GetImports()
        {
            return imports;
        }

        /// <summary>
        /// Returns a new array holding the current imports in list order. Changing the array does
        /// not change the list, and CopyTo throws if an element is not an Import.
        /// </summary>
        public Import[] GetImportArray()
        {
            Import[] items = new Import[GetImports().Count];
            ((ImportList)GetImports()).CopyTo(items);
            return items;
        }

        /// <summary>
        /// Clears the list first, so the result holds exactly the array's items in array order.
        /// </summary>
        public void SetImportArray(Import[] items)
        {
            imports.Clear();
            foreach (Import import in items)
            {
                GetImports().Add(import);
            }
        }

        public IReferenceList GetReferences()
        {
            return references;
        }

        /// <summary>
        /// Same copy-out pattern as the imports: a new array that is detached from the live list.
        /// </summary>
        public Reference[] GetReferenceArray()
        {
            Reference[] items = new Reference[GetReferences().Count];
            ((ReferenceList)GetReferences()).CopyTo(items);
            return items;
        }

        public void SetReferenceArray(Reference[] items)
        {
            references.Clear();
            foreach (Reference reference in items)
            {
                GetReferences().Add(reference);
            }
        }

        public ILinkList GetLinks()
        {
            return links;
        }

        public Link[] GetLinkArray()
        {
            Link[] items = new Link[GetLinks().Count];
            ((LinkList)GetLinks()).CopyTo(items);
            return items;
        }

        /// <summary>
        /// Empties the links and refills them from the array. The Link objects are added
        /// themselves, not copies.
        /// </summary>
        public void SetLinkArray(Link[] items)
        {
            links.Clear();
            foreach (Link link in items)
            {
                GetLinks().Add(link);
            }
        }

        public ISnippetInfo GetInfo()
        {
            return info;
        }

        /// <summary>
        /// Copies language, kind, scope and version into the existing info object instead of
        /// storing the argument.
        /// </summary>
        public void SetInfo(ISnippetInfo value)
        {
            info.CopyFrom(value);
        }

        public SnippetInfo GetInfoData()
        {
            return (SnippetInfo)info;
        }

        public void SetInfoData(SnippetInfo value)
        {
            info.CopyFrom(value);
        }

        /// <summary>
        /// Starts from the header description. When a shortcut is set, it appends a line break and
        /// the shortcut formatted with CommonLabels.ShortcutFormat. The break is
        /// SnippetConstants.LineBreak only when the owner has syntax enabled; with no owner, or
        /// syntax disabled, it is "\r\n". Trim then strips outer whitespace, so an empty
        /// description leaves just the shortcut line.
        /// </summary>
        public string BuildDisplayText()
        {
            string text = header.GetDescription();
            // Null and empty shortcuts both leave the text as the bare description.
            if (header.GetShortcut() != null && header.GetShortcut() != string.Empty)
            {
                text = text + (owner != null && owner.GetIsSyntaxEnabled() ? SnippetConstants.LineBreak : "\r\n") + string.Format(CommonLabels.ShortcutFormat, header.GetShortcut());
            }
            return text.Trim();
        }

        public int GetIndex()
        {
            return index;
        }

        public void SetIndex(int value)
        {
            index = value;
        }

        public object GetTag()
        {
            return tag;
        }

        /// <summary>
        /// Stored for callers only; nothing in these classes reads the tag.
        /// </summary>
        public void SetTag(object value)
        {
            tag = value;
        }
    }
}
