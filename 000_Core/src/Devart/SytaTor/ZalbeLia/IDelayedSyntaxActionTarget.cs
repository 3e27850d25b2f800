namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The code completion engine's IDelayedSyntaxActionTarget, as its callers use it.
    /// </summary>
    public interface IDelayedSyntaxActionTarget
    {
    }
}
