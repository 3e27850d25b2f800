namespace Devart.SytaTor.ZalbeLia.Integration
{
    /// <summary>
    /// The code completion engine's IDocumentContext, as its callers use it: the document a
    /// debugger's stack frame stands in (054's document factory reopens it with the same editor).
    /// </summary>
    public interface IDocumentContext
    {
        /// <summary>The document's moniker.</summary>
        string Document { get; }

        /// <summary>The editor factory that made the document.</summary>
        System.Guid EditorFactoryId { get; }
    }
}
