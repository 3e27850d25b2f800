/*
 * Presents a mixed list of snippets and categories as a one-column tree. Category2.GetAllItems
 * builds it when a category holds both kinds. Each row method checks the item's runtime type.
 * Snippets show their header name, display text, version key and image index. Categories show
 * their name and image index. Other items give an empty string or -1. Expanding a category row
 * loads that category's items into the event args before the base handler runs. The sublist and
 * the image fallback both go through the category's owner list.
 */
using VelneNo.Common;
using System.Windows.Forms;
using System.Xml.Serialization;
using ArrayList = System.Collections.ArrayList;

namespace VelneNo.Syntax
{
    internal class SnippetTreeList : SyntaxList, ISnippetNodeList, ISyntaxList
    {
        /// <summary>
        /// Category whose items this list shows. It is null after the parameterless constructor,
        /// which makes GetSubList, GetDisplayName and the image fallback return null or an empty
        /// string.
        /// </summary>
        private ICategory category;
        public SnippetTreeList()
        {
            SetIsModified(true);
            SetIsVisible(false);
            SetTitle(CommonLabels.SnippetsTitle);
        }

        public SnippetTreeList(ICategory category)
            : this()
        {
            this.category = category;
        }
        /// <summary>
        /// Returns the CategoryList holding this list's category, which is the level above this one
        /// in the tree.
        /// </summary>
        public override ISyntaxList GetSubList()
        {
            if (category == null)
            {
                return null;
            }
            return category.GetOwner();
        }

        public override void RaiseItemChanged(object sender, ItemChangedEventArgs args)
        {
            // Acts only when a row is expanding and the current index is inside the list.
            // Expanding a snippet row leaves args unchanged.
            if (args.Expanding && GetCurrentIndex() >= 0 && GetCurrentIndex() < Count)
            {
                object item = this[GetCurrentIndex()];
                if (item is ICategory)
                {
                    args.Children = ((ICategory)item).GetAllItems();
                    // HasChildren is false for a category that has neither snippets nor
                    // subcategories.
                    args.HasChildren = args.Children.Count > 0;
                }
            }
            base.RaiseItemChanged(sender, args);
        }

        public override string GetValue(int index)
        {
            object item = this[index];
            if (!(item is ISnippet))
            {
                return string.Empty;
            }
            return ((ISnippet)item).BuildDisplayText();
        }

        public override string GetItemText(int index)
        {
            object item = this[index];
            if (item is ISnippet)
            {
                return ((ISnippet)item).GetHeader().GetName();
            }
            if (item is ICategory)
            {
                return ((ICategory)item).GetName();
            }
            return string.Empty;
        }

        /// <summary>
        /// Only snippets have a key, their info version. Category rows and unknown items get an
        /// empty string.
        /// </summary>
        public override string GetItemKey(int index)
        {
            object item = this[index];
            if (!(item is ISnippet))
            {
                return string.Empty;
            }
            return ((ISnippet)item).GetInfo().GetVersion();
        }

        /// <summary>
        /// Both snippets and categories supply their own stored index, which is -1 unless it was
        /// set; any other item gets -1.
        /// </summary>
        public override int GetImageIndex(int index)
        {
            object item = this[index];
            if (item is ISnippet)
            {
                return ((ISnippet)item).GetIndex();
            }
            if (item is ICategory)
            {
                return ((ICategory)item).GetIndex();
            }
            return -1;
        }

        /// <summary>
        /// Only column 0 carries text, in line with GetColumnCount returning 1.
        /// </summary>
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
        /// Matches the argument against each snippet's shortcut, not its name, in list order, and
        /// the first match wins. For a category item, that category's snippets are searched before
        /// its subcategories, depth first. When caseSensitive is false, string.Compare ignores
        /// case, so "For" finds the shortcut "for".
        /// </summary>
        public ISnippet FindByName(string shortcut, bool caseSensitive)
        {
            foreach (object item in this)
            {
                ISnippet snippet;
                if (item is ISnippet)
                {
                    snippet = (ISnippet)item;
                    if (string.Compare(shortcut, snippet.GetHeader().GetShortcut(), !caseSensitive) != 0)
                    {
                        continue;
                    }
                    return snippet;
                }
                if (item is ICategory)
                {
                    ICategory child = (ICategory)item;
                    snippet = child.GetSnippetList().FindByName(shortcut, caseSensitive);
                    if (snippet != null)
                    {
                        return snippet;
                    }
                    snippet = child.GetChildren().FindByName(shortcut, caseSensitive);
                    if (snippet != null)
                    {
                        return snippet;
                    }
                }
            }
            return null;
        }

        public override int GetColumnCount()
        {
            return 1;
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
        /// With no images of its own, the list borrows the images of the category's owner list. For
        /// example, a tree list under category X uses the images of the CategoryList that holds X.
        /// With no category it returns null.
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
    }
}
