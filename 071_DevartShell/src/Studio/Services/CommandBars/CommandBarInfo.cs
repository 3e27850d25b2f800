/*
 * Describes one command bar entry together with its child entries, which can be nested bars or
 * command controls. InsertItem keeps the Items list sorted by descending Position.
 */
using System;
using System.Collections;

namespace Devart.Shell.Studio.Services.CommandBars
{
    /// <summary>
    /// Describes a command bar and the items it holds, ordered by position.
    /// </summary>
    internal sealed class CommandBarInfo
    {
        public CommandBarType Type;
        public string Name;
        public string DisplayName;
        public string ParentName;
        public string CommandName;
        public string CommandGroupName;
        public int Position;
        public bool Visible;
        public Guid ModuleId;
        /// <summary>
        /// Holds only CommandBarInfo or CommandControlInfo objects, since InsertItem casts each
        /// entry to one of those two types; any other type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public ArrayList Items;

        public CommandBarInfo(CommandBarType type, string name, string displayName, string parentName,
                              string commandName, string commandGroupName, int position, bool visible, Guid moduleId)
        {
            Type = type;
            Name = name;
            DisplayName = displayName;
            ParentName = parentName;
            CommandName = commandName;
            CommandGroupName = commandGroupName;
            Position = position;
            Visible = visible;
            ModuleId = moduleId;
            // Starts empty, so the first InsertItem call always places its item at index 0.
            Items = new ArrayList();
        }

        /// <summary>
        /// Inserts an item before the first item whose position is not greater than the item's position.
        /// </summary>
        public void InsertItem(object item)
        {
            // The index ends at Items.Count when no existing item stops the loop, so the item is
            // appended.
            int index = 0;
            for (; index < Items.Count; index++)
            {
                object current = Items[index];
                int itemPosition = item is CommandBarInfo
                                       ? ((CommandBarInfo)item).Position
                                       : ((CommandControlInfo)item).Position;
                int currentPosition = current is CommandBarInfo
                                          ? ((CommandBarInfo)current).Position
                                          : ((CommandControlInfo)current).Position;
                // Stopping on greater-or-equal keeps the list in descending order and puts a new
                // item ahead of existing items with the same position. For example, positions [30,
                // 20, 10] plus a new 20 stop at index 1 and give [30, 20(new), 20, 10].
                if (itemPosition >= currentPosition)
                {
                    break;
                }
            }
            Items.Insert(index, item);
        }
    }
}
