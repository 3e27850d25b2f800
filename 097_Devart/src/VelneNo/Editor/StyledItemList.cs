/*
 * An ArrayList with typed get and set accessors for IStyledItem elements.
 */
namespace VelneNo.Editor {
    using System.Collections;
    using System.Reflection;

    [DefaultMember("Item")]
    internal class StyledItemList : ArrayList, IStyledItemList, IList, ICollection, IEnumerable {
        public IStyledItem GetItem(int index) {
            // Because of the as-cast, an element of another type yields null instead of throwing;
            // an out-of-range index still throws.
            return this[index] as IStyledItem;
        }

        public void SetItem(int index, IStyledItem item) {
            this[index] = item;
        }
    }
}
