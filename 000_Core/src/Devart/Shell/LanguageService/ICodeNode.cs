using System.Collections.Generic;

namespace Devart.Shell.LanguageService
{
    /// <summary>A node of a parsed code tree (a statement, a block): the tokens that open and close it, its parent and children.</summary>
    public interface ICodeNode
    {
        ICodeNode ParentNode { get; }

        IList<ICodeNode> Children { get; }

        ICodeToken[] StartTokens { get; }

        ICodeToken[] StopTokens { get; }
    }
}
