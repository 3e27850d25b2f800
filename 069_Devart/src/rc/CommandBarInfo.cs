/*
 * Holds the description of one command bar (type, names, parent, category, description, position,
 * visibility and id) plus its child entries in Items. Children may be nested CommandBarInfo
 * objects or CommandBarControlEntry objects, and AddItem keeps them sorted by Position in
 * descending order.
 */
namespace rc
{
    using Devart.Shell;
    using System;
    using System.Collections;

    internal sealed class CommandBarInfo
    {
        public CommandBarType Type;
        public string Name;
        public string DisplayName;
        public string ParentName;
        public string Category;
        public string Description;
        public int Position;
        public bool Visible;
        public Guid Id;
        public ArrayList Items;

        public CommandBarInfo(CommandBarType type, string name, string displayName, string parentName, string category, string description, int position, bool visible, Guid id)
        {
            this.Type = type;
            this.Name = name;
            this.DisplayName = displayName;
            this.ParentName = parentName;
            this.Category = category;
            this.Description = description;
            this.Position = position;
            this.Visible = visible;
            this.Id = id;
            this.Items = new ArrayList();
        }

        /// <summary>
        /// Inserts before the first entry whose position is less than or equal to the new one, so
        /// the order is descending and the new item goes ahead of equal ones. [5,3,1] plus a 3
        /// gives [5,3(new),3,1]. With an empty list the loop is skipped and the item's type is
        /// never checked.
        /// </summary>
        public void AddItem(object item)
        {
            int index = 0;
            while (index < this.Items.Count)
            {
                object existing = this.Items[index];
                // Items must be CommandBarInfo or CommandBarControlEntry; anything else fails the cast.
                int position = item is CommandBarInfo ? ((CommandBarInfo) item).Position : ((CommandBarControlEntry) item).Position;
                int existingPosition = existing is CommandBarInfo ? ((CommandBarInfo) existing).Position : ((CommandBarControlEntry) existing).Position;
                if (position >= existingPosition)
                {
                    break;
                }
                index++;
            }
            this.Items.Insert(index, item);
        }
    }
}
