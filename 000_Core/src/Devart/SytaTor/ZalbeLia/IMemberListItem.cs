namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The code completion engine's IMemberListItem, as its callers use it.
    /// </summary>
    public interface IMemberListItem
    {
        /// <summary>The completion item the row shows.</summary>
        Devart.SytaTor.ICompletionItem Item { get; }

        /// <summary>The rows under it (a table's columns...), or null.</summary>
        System.Collections.Generic.IEnumerable<IMemberListItem> Children { get; }

        /// <summary>The row of another list that stands for the same item (checked together).</summary>
        IMemberListItem LinkedItem { get; set; }
    }
}
