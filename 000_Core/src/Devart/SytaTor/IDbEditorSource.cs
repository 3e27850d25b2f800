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

        /// <summary>The statement at the position as the action needs it (formatting, parameter info...).</summary>
        IScriptContext GetScriptContext(Point position, TextAction action);

        ISqlScriptState GetScriptState(Point position);

        ISqlTokenSource GetTokenSource();

        ISqlTokenSource GetTokenSource(Point start, Point end);

        /// <summary>The tokens of the statement; entireStatement false stops them at the position the context was found at.</summary>
        ISqlTokenSource GetTokenSource(IScriptContext scriptContext, bool entireStatement);

        /// <summary>The parsed tree of the source's text.</summary>
        Devart.Shell.LanguageService.ICodeTree Tree { get; }

        ISqlTokenSource GetReverseTokens(Point position);
    }
}
