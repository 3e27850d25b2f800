namespace Devart.Shell.Debugger
{
    /// <summary>
    /// The code completion engine's IStackFrame, as its callers use it.
    /// </summary>
    public interface IStackFrame
    {
        /// <summary>The document the frame stands in.</summary>
        Devart.SytaTor.ZalbeLia.Integration.IDocumentContext DocumentContext { get; }
    }
}
