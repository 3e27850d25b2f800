namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The code completion engine's INavigableContent, as its callers use it.
    /// </summary>
    public interface INavigableContent
    {
        /// <summary>Tells the content the snippet marker it is attached to (null: detached).</summary>
        void SetMarker(HighlightTextMarkerBase marker);
    }
}
