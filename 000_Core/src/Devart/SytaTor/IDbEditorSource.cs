using System.Drawing;
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor
{
    /// <summary>
    /// The source of a SQL editor as the completion engine reads it: the script context and state at a
    /// position, and the tokens of a range, or those before a position read backwards.
    /// </summary>
    public interface IDbEditorSource : IDbSource
    {
        IScriptContext GetScriptContext(Point position);

        ISqlScriptState GetScriptState(Point position);

        ISqlTokenSource GetTokenSource();

        ISqlTokenSource GetTokenSource(Point start, Point end);

        ISqlTokenSource GetReverseTokens(Point position);
    }
}
