namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The code completion engine's IEditorFeature, as its callers use it.
    /// </summary>
    public interface IEditorFeature
    {
    }
}
