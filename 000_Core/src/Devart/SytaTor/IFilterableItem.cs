namespace Devart.SytaTor
{
    /// <summary>An item that the text typed is matched against by parts (each word of a keyword phrase), or by its text when it has none.</summary>
    public interface IFilterableItem
    {
        string[] FilterParts { get; }

        /// <summary>Whether the item may be selected as the best match of the text typed.</summary>
        bool CanSelectAsBestMatch { get; }
    }
}
