/*
 * Holds a group id, a location and token ids, all set once in the constructor. An array passed
 * directly is stored by reference.
 */
namespace Devart.SytaTor.ZalbeLia
{
    public class HighlightItem
    {
        public HighlightItem(int groupId, ItemLocation location, params int[] tokens)
        {
            GroupId = groupId;
            Location = location;
            Tokens = tokens;
        }

        public int GroupId { get; private set; }
        public ItemLocation Location { get; private set; }
        public int[] Tokens { get; private set; }
    }
}
