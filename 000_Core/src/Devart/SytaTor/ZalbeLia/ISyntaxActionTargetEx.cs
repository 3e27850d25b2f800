namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The code completion engine's ISyntaxActionTargetEx, as its callers use it: a target that the parser hands its actions to.
    /// </summary>
    public interface ISyntaxActionTargetEx : Devart.SytaTor.LanguageService.ISyntaxActionTarget
    {
    }
}
