/*
 * Provides the flat snippet list kept by each category and the XML wrapper that stands in for it
 * during serialization. SnippetList creates snippets with itself as owner and supplies one-column
 * row text from each snippet. It takes its images from the level above when it has none of its
 * own. GetSerializableData hands out a wrapper bound to the list, which reads live contents.
 * SetSerializableData attaches a given wrapper, whose stored array then replaces the list's
 * contents and has every owner reset to this list.
 */
using VelneNo.Common;
using System;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml.Serialization;

namespace VelneNo.Syntax
{
    [DefaultMember("Item")]
    internal class SnippetList : SyntaxList, ISnippetList, ISnippetNodeList, ISyntaxList
    {
        private ICategory category;

        public SnippetList()
        {
            SetIsModified(true);
            SetIsVisible(false);
            SetTitle(CommonLabels.SnippetsTitle);
        }

        public SnippetList(ICategory category)
            : this()
        {
            this.category = category;
        }

        /// <summary>
        /// SetSerializableData casts the incoming data to this same type, so the two must agree.
        /// </summary>
        protected override Type GetSerializedType()
        {
            return typeof(SnippetCollectionXml);
        }

        public ISnippet AddSnippet()
        {
            // Passing this sets the owner that BuildDisplayText reads to choose its line break.
            ISnippet snippet = new Snippet((ISnippetList)this);
            Add(snippet);
            return snippet;
        }

        public ISnippet InsertSnippet(int index)
        {
            ISnippet snippet = new Snippet((ISnippetList)this);
            Insert(index, snippet);
            return snippet;
        }

        public override ISyntaxList GetSubList()
        {
            if (category == null)
            {
                return null;
            }
            return category.GetOwner();
        }

        /// <summary>
        /// Unlike the tree list, these row methods assume every item is an ISnippet. SnippetAt
        /// yields null for anything else, and the call then throws NullReferenceException.
        /// </summary>
        public override string GetValue(int index)
        {
            return SnippetAt(index).BuildDisplayText();
        }

        public override string GetItemText(int index)
        {
            return SnippetAt(index).GetHeader().GetName();
        }

        public override string GetItemKey(int index)
        {
            return SnippetAt(index).GetInfo().GetVersion();
        }

        public override int GetImageIndex(int index)
        {
            return SnippetAt(index).GetIndex();
        }

        public override string GetCellText(int index, int column)
        {
            if (column != 0)
            {
                return string.Empty;
            }
            return GetItemText(index);
        }

        public override bool IsColumnVisible(int index)
        {
            return true;
        }

        /// <summary>
        /// Compares against shortcuts in list order, and the first match wins. It does not descend
        /// into categories, and the foreach cast throws if a non-snippet item was added.
        /// </summary>
        public ISnippet FindByName(string name, bool caseSensitive)
        {
            foreach (ISnippet snippet in this)
            {
                if (string.Compare(name, snippet.GetHeader().GetShortcut(), !caseSensitive) == 0)
                {
                    return snippet;
                }
            }
            return null;
        }

        public override int GetColumnCount()
        {
            return 1;
        }

        public ISnippet SnippetAt(int index)
        {
            return this[index] as ISnippet;
        }

        public override string GetDisplayName()
        {
            if (category == null)
            {
                return string.Empty;
            }
            return category.GetFullPath();
        }

        /// <summary>
        /// With no images of its own, the list uses those of the category's owner list. When that
        /// list has none either, the lookup climbs further.
        /// </summary>
        public override ImageList GetImages()
        {
            if (base.GetImages() == null)
            {
                if (GetSubList() == null)
                {
                    return null;
                }
                return GetSubList().GetImages();
            }
            return base.GetImages();
        }

        public override void SetImages(ImageList images)
        {
            base.SetImages(images);
        }

        /// <summary>
        /// The wrapper is bound to this list, so its GetSnippets returns a fresh array of the
        /// current contents.
        /// </summary>
        public override object GetSerializableData()
        {
            return new SnippetCollectionXml(this);
        }

        /// <summary>
        /// Binds the wrapper to this list and pushes the wrapper's stored array into it, replacing
        /// the list's contents.
        /// </summary>
        public override void SetSerializableData(object data)
        {
            ((SnippetCollectionXml)data).Attach(this);
        }
    }

    /// <summary>
    /// Uses the same root element name as CategoryCollectionXml.
    /// </summary>
    [XmlRoot("CodeSnippetCollection")]
    internal class SnippetCollectionXml
    {
        /// <summary>
        /// Null for a wrapper made with the parameterless constructor. Until Attach binds a list,
        /// the snippets field alone holds the data.
        /// </summary>
        private SnippetList list;
        private Snippet[] snippets;
        public SnippetCollectionXml()
        {
        }
        public SnippetCollectionXml(SnippetList list)
            : this()
        {
            this.list = list;
        }

        public virtual void Attach(SnippetList list)
        {
            this.list = list;
            SetSnippets(snippets);
        }

        /// <summary>
        /// A bound wrapper always reads the live list. For a list of three snippets it returns a
        /// new three-element array, and editing that array leaves the list unchanged. An unbound
        /// wrapper returns the last array set, which may be null.
        /// </summary>
        public Snippet[] GetSnippets()
        {
            if (list != null)
            {
                Snippet[] items = new Snippet[list.Count];
                list.CopyTo(items);
                return items;
            }
            return snippets;
        }

        /// <summary>
        /// Always keeps the array. When bound, it also clears the list, adds the array's snippets
        /// in order and makes the list each snippet's owner, so BuildDisplayText sees the right
        /// owner.
        /// </summary>
        public void SetSnippets(Snippet[] items)
        {
            snippets = items;
            if (list != null)
            {
                list.Clear();
                foreach (Snippet snippet in items)
                {
                    list.Add(snippet);
                    snippet.SetOwner(list);
                }
            }
        }
    }
}
