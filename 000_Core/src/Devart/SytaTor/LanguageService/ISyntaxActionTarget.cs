using Devart.Shell;

namespace Devart.SytaTor.LanguageService
{
    /// <summary>
    /// The code completion engine's ISyntaxActionTarget, as its callers use it: the parser hands it the
    /// actions whose ids carry its prefix, and the syntax errors it meets.
    /// </summary>
    public interface ISyntaxActionTarget
    {
        uint Prefix { get; }

        object DoAction(uint actionId, object[] parameters);

        void OnSyntaxError(IError error);
    }
}
