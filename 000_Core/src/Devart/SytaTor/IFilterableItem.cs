namespace Devart.SytaTor
{
    /// <summary>An item that the text typed is matched against by parts (each word of a keyword phrase), or by its text when it has none.</summary>
    public interface IFilterableItem
    {
        string[] FilterParts { get; }
    }
}
