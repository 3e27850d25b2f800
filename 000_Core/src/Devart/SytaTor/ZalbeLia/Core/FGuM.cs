namespace Devart.SytaTor.ZalbeLia.Core
{
    /// <summary>
    /// The singleton that 023's module registration names under its obfuscated name. No file holds
    /// its body and nothing resolves it; it stands so that the registration runs.
    /// </summary>
    internal class FGuM
    {
    }
}
