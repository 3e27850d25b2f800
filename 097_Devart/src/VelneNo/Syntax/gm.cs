/*
 * Builds the category tree that groups snippets. Each Category2 owns a CategoryList of
 * subcategories and a SnippetList of snippets. Each CategoryList points back to its owning
 * category, so owner links alternate list, category, list up to the root. GetFullPath, GetSubList
 * and the image fallback walk these links upward. GetAllItems decides what an expanded row shows
 * and merges the two lists only when both are non-empty. The array setters and
 * CategoryCollectionXml rebuild the lists from arrays and then reset owner links, so loaded items
 * point at the lists that hold them.
 */
using VelneNo.Common;
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using ArrayList = System.Collections.ArrayList;

namespace VelneNo.Syntax
{
    internal class Category2 : ICategory, IComparable
    {
        /// <summary>
        /// The CategoryList holding this category. It is null for a category made with the
        /// parameterless constructor, which ends GetFullPath's upward walk.
        /// </summary>
        private ICategoryList owner;
        private ICategoryList children;
        private ISnippetList snippets;
        private string name = string.Empty;
        private string description = string.Empty;
        private int index = -1;
        /// <summary>
        /// Both child lists are created with this category as owner, so their display name and
        /// sublist resolve through it.
        /// </summary>
        public Category2()
        {
            children = new CategoryList(this);
            snippets = new SnippetList(this);
        }

        /// <summary>
        /// Repoints each subcategory's owner to this category's children list. SetChildArray needs
        /// this because the categories it adds may have been built with no owner or with another
        /// owner.
        /// </summary>
        protected void RefreshChildren()
        {
            foreach (ICategory child in children)
            {
                child.SetOwner(children);
            }
        }

        /// <summary>
        /// Gives each snippet this category's list as owner, which BuildDisplayText reads.
        /// SetSnippetArray runs it after refilling the list.
        /// </summary>
        protected void RefreshSnippets()
        {
            foreach (ISnippet snippet in snippets)
            {
                snippet.SetOwner(snippets);
            }
        }
        public Category2(ICategoryList owner)
            : this()
        {
            this.owner = owner;
        }

        /// <summary>
        /// Orders categories by name, ignoring case. Any argument that is not an ICategory, null
        /// included, throws ArgumentException.
        /// </summary>
        public virtual int CompareTo(object value)
        {
            if (value is ICategory)
            {
                return string.Compare(name, ((ICategory)value).GetName(), true);
            }
            throw new ArgumentException();
        }

        public ICategoryList GetOwner()
        {
            return owner;
        }

        public void SetOwner(ICategoryList value)
        {
            owner = value;
        }

        /// <summary>
        /// Walks upward by hopping from a category to its owner list and from that list to the
        /// list's owning category, prepending each name. With root A holding B holding C, and "/"
        /// standing for SnippetConstants.PathSeparator, C gives "C", then "B/C", then "A/B/C". The
        /// trailing separator then makes it "A/B/C/".
        /// </summary>
        public string GetFullPath()
        {
            string path = string.Empty;
            ICategory node = this;
            while (node != null)
            {
                // While the path is still empty, the name goes in without a separator.
                path = ((path == string.Empty) ? node.GetName() : (node.GetName() + SnippetConstants.PathSeparator + path));
                // A list with no owning category, such as a top-level CategoryList, ends the walk.
                node = ((node.GetOwner() != null) ? node.GetOwner().GetOwner() : null);
            }
            // Only a non-empty path gets the trailing separator; a path of all empty names stays
            // empty.
            if (path != string.Empty)
            {
                path += SnippetConstants.PathSeparator;
            }
            return path;
        }

        public string GetName()
        {
            return name;
        }

        public void SetName(string value)
        {
            name = value;
        }

        public string GetDescription()
        {
            return description;
        }

        public void SetDescription(string value)
        {
            description = value;
        }

        public int GetIndex()
        {
            return index;
        }

        public void SetIndex(int value)
        {
            index = value;
        }

        /// <summary>
        /// Returns the live snippet list when there are no subcategories, even when both lists are
        /// empty. It returns the live children list when there are no snippets. Otherwise it builds
        /// a new SnippetTreeList with the snippets first, then the subcategories, so two snippets
        /// and one subcategory give three rows. Only that merged case is a copy, so adding to it
        /// does not change this category.
        /// </summary>
        public ISnippetNodeList GetAllItems()
        {
            if (children.Count == 0)
            {
                return snippets;
            }
            if (snippets.Count == 0)
            {
                return children;
            }
            ISnippetNodeList items = new SnippetTreeList(this);
            foreach (ISnippet snippet in snippets)
            {
                items.Add(snippet);
            }
            foreach (ICategory child in children)
            {
                items.Add(child);
            }
            return items;
        }

        public ICategoryList GetChildren()
        {
            return children;
        }

        /// <summary>
        /// The cast relies on children still being the CategoryList from the constructor, and
        /// CopyTo throws if an item is not a Category2.
        /// </summary>
        public Category2[] GetChildArray()
        {
            Category2[] array = new Category2[GetChildren().Count];
            ((CategoryList)GetChildren()).CopyTo(array);
            return array;
        }

        /// <summary>
        /// Replaces the subcategories with the array's items in order. RefreshChildren must run
        /// afterwards so that each one's owner points at this list and GetFullPath climbs
        /// correctly.
        /// </summary>
        public void SetChildArray(Category2[] array)
        {
            GetChildren().Clear();
            Category2[] childNodes = array;
            for (int num = 0; num < childNodes.Length; num++)
            {
                Category2 child = childNodes[num];
                GetChildren().Add(child);
            }
            RefreshChildren();
        }

        public ISnippetList GetSnippetList()
        {
            return snippets;
        }

        /// <summary>
        /// The same copy-out pattern as GetChildArray, applied to the SnippetList created in the
        /// constructor.
        /// </summary>
        public Snippet[] GetSnippetArray()
        {
            Snippet[] array = new Snippet[GetSnippetList().Count];
            ((SnippetList)GetSnippetList()).CopyTo(array);
            return array;
        }

        /// <summary>
        /// Refills the snippet list in array order, then resets owners so each snippet's display
        /// text sees this category's list.
        /// </summary>
        public void SetSnippetArray(Snippet[] array)
        {
            GetSnippetList().Clear();
            Snippet[] snippetNodes = array;
            for (int num = 0; num < snippetNodes.Length; num++)
            {
                Snippet snippet = snippetNodes[num];
                GetSnippetList().Add(snippet);
            }
            RefreshSnippets();
        }
    }

    [DefaultMember("Item")]
    internal class CategoryList : SyntaxList, ICategoryList, ISnippetNodeList, ISyntaxList
    {
        /// <summary>
        /// The category whose children this list holds. It is null for a top-level list, which
        /// makes GetSubList return null and GetDisplayName return an empty string.
        /// </summary>
        private ICategory owner;
        public CategoryList()
        {
            SetIsVisible(false);
            SetTitle(CommonLabels.SnippetsTitle);
        }
        public CategoryList(ICategory node)
            : this()
        {
            owner = node;
        }

        /// <summary>
        /// Makes this list the owner of every category in it. SetCategoryArray calls it after
        /// refilling.
        /// </summary>
        protected void RefreshCategories()
        {
            foreach (ICategory category in this)
            {
                category.SetOwner(this);
            }
        }

        protected override Type GetSerializedType()
        {
            return typeof(CategoryCollectionXml);
        }

        /// <summary>
        /// On expansion of a valid current row, loads that category's items as the row's children.
        /// HasChildren is false when the category has neither snippets nor subcategories.
        /// </summary>
        public override void RaiseItemChanged(object sender, ItemChangedEventArgs args)
        {
            if (args.Expanding && GetCurrentIndex() >= 0 && GetCurrentIndex() < Count)
            {
                ICategory category = CategoryAt(GetCurrentIndex());
                args.Children = category.GetAllItems();
                args.HasChildren = args.Children.Count > 0;
            }
            base.RaiseItemChanged(sender, args);
        }

        /// <summary>
        /// Created with this list as owner, so GetFullPath can climb from the new category.
        /// </summary>
        public ICategory AddCategory()
        {
            ICategory category = new Category2((ICategoryList)this);
            Add(category);
            return category;
        }

        /// <summary>
        /// Inserted categories get this list as owner, like AddCategory.
        /// </summary>
        public ICategory InsertCategory(int index)
        {
            ICategory category = new Category2((ICategoryList)this);
            Insert(index, category);
            return category;
        }

        public override string GetItemText(int index)
        {
            return CategoryAt(index).GetName();
        }

        /// <summary>
        /// Categories have no key. Only snippet rows use their version as a key.
        /// </summary>
        public override string GetItemKey(int index)
        {
            return string.Empty;
        }

        public override int GetImageIndex(int index)
        {
            return CategoryAt(index).GetIndex();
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
        /// Returns the CategoryList one level up: the owner list of the category that owns this
        /// list. It is null at the top level or when that category has no owner.
        /// </summary>
        public override ISyntaxList GetSubList()
        {
            if (owner == null)
            {
                return null;
            }
            return owner.GetOwner();
        }

        /// <summary>
        /// In list order, each category's own snippets are searched before its subcategories, depth
        /// first, and the first shortcut match wins. The categories in this list are never matches
        /// themselves. When caseSensitive is false, case is ignored.
        /// </summary>
        public ISnippet FindByName(string name, bool caseSensitive)
        {
            foreach (ICategory category in this)
            {
                ISnippet snippet = category.GetSnippetList().FindByName(name, caseSensitive);
                if (snippet != null)
                {
                    return snippet;
                }
                snippet = category.GetChildren().FindByName(name, caseSensitive);
                if (snippet != null)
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

        /// <summary>
        /// The owning category's full path, which ends with the separator, or an empty string at
        /// the top level.
        /// </summary>
        public override string GetDisplayName()
        {
            if (owner == null)
            {
                return string.Empty;
            }
            return owner.GetFullPath();
        }

        public ICategory GetOwner()
        {
            return owner;
        }

        public void SetOwner(ICategory value)
        {
            owner = value;
        }

        public ICategory CategoryAt(int index)
        {
            return this[index] as ICategory;
        }

        /// <summary>
        /// Copies the list into a new Category2 array. CopyTo throws if an item is some other
        /// ICategory implementation.
        /// </summary>
        public Category2[] GetCategoryArray()
        {
            Category2[] array = new Category2[Count];
            CopyTo(array);
            return array;
        }

        /// <summary>
        /// Replaces the contents with the array's categories in order, then repoints their owners
        /// to this list.
        /// </summary>
        public void SetCategoryArray(Category2[] array)
        {
            Clear();
            Category2[] categories = array;
            for (int num = 0; num < categories.Length; num++)
            {
                Category2 category = categories[num];
                Add(category);
            }
            RefreshCategories();
        }

        /// <summary>
        /// A list without images of its own asks the level above, and that level does the same in
        /// turn. Each list therefore uses the nearest ancestor list that has images set.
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
        /// The wrapper is bound to this list, so it serializes the current categories.
        /// </summary>
        public override object GetSerializableData()
        {
            return new CategoryCollectionXml(this);
        }

        /// <summary>
        /// Binds the wrapper and pushes its stored array into this list, replacing the contents and
        /// resetting owners.
        /// </summary>
        public override void SetSerializableData(object data)
        {
            ((CategoryCollectionXml)data).Attach(this);
        }
    }

    /// <summary>
    /// Uses the same root element name as SnippetCollectionXml.
    /// </summary>
    [XmlRoot("CodeSnippetCollection")]
    internal class CategoryCollectionXml
    {
        private CategoryList list;

        /// <summary>
        /// Holds the data for an unbound wrapper and keeps the last array set.
        /// </summary>
        private Category2[] categories;
        public CategoryCollectionXml()
        {
        }
        public CategoryCollectionXml(CategoryList list)
            : this()
        {
            this.list = list;
        }

        public virtual void Attach(CategoryList list)
        {
            this.list = list;
            SetCategories(categories);
        }

        /// <summary>
        /// A bound wrapper returns a fresh array built from the live list; an unbound one returns
        /// the last array set, which may be null.
        /// </summary>
        public Category2[] GetCategories()
        {
            if (list == null)
            {
                return categories;
            }
            return list.GetCategoryArray();
        }

        /// <summary>
        /// Always keeps the array. When bound, it rebuilds the list through SetCategoryArray, which
        /// also resets each category's owner.
        /// </summary>
        public void SetCategories(Category2[] array)
        {
            categories = array;
            if (list != null)
            {
                list.SetCategoryArray(array);
            }
        }
    }
}
