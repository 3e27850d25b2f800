/*
 * Builds a tree of descriptors, each carrying two names, two category GUIDs, a label key, an
 * ordinal position and an item-category GUID. AddChild inserts a child into the parent's Children
 * list at its sorted slot and links the child back through Parent, so the list stays ordered
 * without a separate sort.
 */
namespace Devart.Shell.Vs {
    internal sealed class HelperDescriptor {
        public readonly string Name, UserName;
        public readonly System.Guid IdObjCat, IdViewCat;
        public readonly string LabelKeyName;
        public readonly int OrdinalPosition;
        public readonly System.Guid IdItemCategory;
        public readonly System.Collections.Generic.List<HelperDescriptor> Children;
        public HelperDescriptor Parent;

        public HelperDescriptor(string name, string userName, System.Guid idObjCat, System.Guid idViewCat, string labelKeyName, int ordinalPosition, System.Guid idItemCategory) {
            this.Name = name; this.UserName = userName; this.IdObjCat = idObjCat; this.IdViewCat = idViewCat; this.LabelKeyName = labelKeyName; this.OrdinalPosition = ordinalPosition; IdItemCategory = idItemCategory;
            this.Children = new System.Collections.Generic.List<HelperDescriptor>();
        }
        /// <summary>
        /// Walks Children from the front to find the insertion index, so each insert costs a linear
        /// scan. Label comparison uses string.Compare, which is culture-sensitive. An unordered
        /// item with the same label as an existing one goes after it.
        /// </summary>
        public void AddChild(HelperDescriptor item) {
            int index = 0;
            //items with an ordinal position come first, ordered by it; the rest follow, sorted by label
            if (item.OrdinalPosition < 0) {
                while (index < this.Children.Count) {
                    HelperDescriptor i = this.Children[index];
                    if (i.OrdinalPosition >= 0) index++;
                    else if (string.Compare(item.LabelKeyName, i.LabelKeyName) < 0) break;
                    else index++;
                }
            } else
                while (index < this.Children.Count) {
                    // An ordered item stops at the first unordered child or the first child with a
                    // larger ordinal, so equal ordinals keep insertion order: with children at 1,
                    // 3 and one unordered child, adding 2 lands at index 1, and adding 3 lands
                    // after the existing 3.
                    if (this.Children[index].OrdinalPosition <= -1 || item.OrdinalPosition < this.Children[index].OrdinalPosition)
                        break;
                    index++;
                }
            this.Children.Insert(index, item);
            // Parent is assigned here rather than in the constructor, so a descriptor has no
            // parent until it is added to one.
            item.Parent = this;
        }
    }
}
