namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>Makes the code context of a kind (for a language, or the default one).</summary>
    public interface ICodeContextsFactory
    {
        ICodeContext CreateContext(CodeContexts contextType, string languageName = null);
    }
}
