namespace Devart.SytaTor.Sql.ZalbeLia
{
    /// <summary>
    /// The code completion engine's ICodeSnippetsControl, as its callers use it.
    /// </summary>
    public interface ICodeSnippetsControl
    {
    }
}
