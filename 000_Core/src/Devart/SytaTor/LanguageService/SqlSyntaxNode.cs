using System.Collections.Generic;
using System.Drawing;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.LanguageService
{
    /// <summary>
    /// A node of a parsed SQL script's tree: the tokens it starts and stops with, its parent and
    /// children; FirstToken is the type of its first token (insert, merge...).
    /// </summary>
    public class SqlSyntaxNode : ICodeNode
    {
        private readonly List<ICodeNode> children = new List<ICodeNode>();

        public SqlSyntaxNode(SqlSyntaxNode parent, ICodeToken[] startTokens, ICodeToken[] stopTokens)
        {
            Parent = parent;
            StartTokens = startTokens ?? new ICodeToken[0];
            StopTokens = stopTokens ?? new ICodeToken[0];
            parent?.children.Add(this);
        }

        public SqlSyntaxNode Parent { get; }

        public ICodeNode ParentNode => Parent;

        public IList<ICodeNode> Children => children;

        public ICodeToken[] StartTokens { get; }

        public ICodeToken[] StopTokens { get; }

        public int FirstToken => StartTokens.Length > 0 ? StartTokens[0].Type : Antlr.Runtime.TokenTypes.Invalid;

        public Point StartPoint => StartTokens.Length > 0 ? StartTokens[0].TextSpan.Start : Point.Empty;

        public Point EndPoint => StopTokens.Length > 0 ? StopTokens[StopTokens.Length - 1].TextSpan.End : StartPoint;
    }
}
