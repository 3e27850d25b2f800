using System.Drawing;

namespace Devart.Shell.LanguageService
{
    /// <summary>The parsed tree of a source's text: its nodes (statements, blocks) by place.</summary>
    public interface ICodeTree
    {
        /// <summary>The innermost node that holds the position (line, column), or null.</summary>
        ICodeNode GetNode(Point position);
    }
}
