/*
 * Describes the syntax context of a named code snippet running from a start to an end point; the
 * base receives a one-item criteria list with no modifiers.
 */
using System.Collections.Generic;
using System.Drawing;

using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Represents context surrounding code snippet.
    /// </summary>
    internal class CodeSnippetContext : SyntaxContext
    {
        public CodeSnippetContext(string name, Point start, Point end)
            : base(new List<CriteriaInfo>(new CriteriaInfo[] { new CriteriaInfo(name, MemberModifier.None) }), end)
        {
            // The base constructor gets only the end point, so the start is stored here.
            Start = start;
        }
    }
}
