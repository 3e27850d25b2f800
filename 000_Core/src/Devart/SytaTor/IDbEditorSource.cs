namespace Devart.SytaTor
{
    /// <summary>
    /// The code completion engine's IDbEditorSource, as its callers use it.
    /// </summary>
    public interface IDbEditorSource
    {
    }
}
