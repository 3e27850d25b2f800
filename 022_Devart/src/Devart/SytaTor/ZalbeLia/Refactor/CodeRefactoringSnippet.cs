/*
 * Part of a code snippet that holds a substitution match and a window host.
 */
using System.Drawing;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
    public sealed partial class CodeRefactoringSnippet : Core.Features.CodeSnippets.CodeSnippet
    {
        private readonly Core.Features.CodeSnippets.SubstitutionMatch substitutionMatch;

        private readonly IZalbeLiaWindowHost windowHost;

        /// <summary>
        /// Contains returns an int here, and only zero counts as a match.
        /// </summary>
        private bool MatchesPosition(Devart.Shell.ITextAddress obj, Point origin)
        {
            return obj.TextSpan.Contains(origin) == 0;
        }
    }
}
