/*
 * Inserts missing statement delimiters into a SQL editor's script in two steps. Fix walks the
 * parsed syntax tree on a background task, recording the end point of each error-free,
 * non-subquery statement node that needs a delimiter and marking it closed. ApplyFix then inserts
 * the script's delimiter at every recorded point in one MultiReplace call. Fix must finish before
 * ApplyFix, since the list is filled only during the walk.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Threading.Tasks;

    using Devart.SytaTor.LanguageService;
    using Devart.Shell;
    using Devart.Shell.LanguageService;

    using VelneNo.Syntax;

    using Wintellect.PowerCollections;

    internal class SqlTerminatorFixer
    {
        private Devart.Shell.ICodeEditor m_editor;

        private Source m_source;

        private string m_statementDelimiter;

        private SqlSyntaxSchema m_syntaxSchema;

        /// <summary>
        /// Points are added to the front, so after the pre-order walk they sit in reverse of visit
        /// order.
        /// </summary>
        private BigList<Point> terminatorPositions = new BigList<Point>();

        public SqlTerminatorFixer(Devart.Shell.ICodeEditor editor)
        {
            m_syntaxSchema = (SqlSyntaxSchema)Devart.Shell.IocContainerExtentions.Resolve<ISyntaxSchema>(ServiceManager.GetContainer(Devart.SytaTor.Constants.SqlProviderId));
            m_editor = editor;
            m_source = (Source)editor.Source;
            // The delimiter is read once at construction; later changes to the script state are
            // not seen.
            m_statementDelimiter = m_source.ScriptState.StatementDelimiter;
        }

        public async Task Fix()
        {
            await Task.Run(() => FixTerminators(m_source.Tree.RootNode));
        }

        public void ApplyFix()
        {
            // Each point becomes an empty span, so the delimiter is inserted without replacing any
            // text.
            m_editor.MultiReplace(terminatorPositions.Select((Point p) => new KeyValuePair<TextSpan, string>(new TextSpan(p, p), m_statementDelimiter)));
        }

        private bool IsNodeNeedTerminator(SqlSyntaxNode node)
        {
            ISyntaxNode parent = ((SyntaxNode)node).Parent;
            // Needs a parent, and both the node and its parent must match the listed statement or
            // assignment groups; a root node never qualifies.
            if (parent != null && SqlNodeType.Equals(((SyntaxNode)node).NodeType, SqlNodeGroup.SqlSpecificStatement, SqlNodeType.Assignment) && SqlNodeType.Equals(parent.NodeType, SqlNodeGroup.SqlFunctionSpecificStatement, SqlNodeGroup.SqlSpecificStatement, SqlNodeType.Assignment))
            {
                return true;
            }

            return false;
        }

        private void FixTerminators(ICodeNode node)
        {
            SqlSyntaxNode sqlNode = (SqlSyntaxNode)node;
            if (!((SyntaxNode)sqlNode).HasErrors && !sqlNode.IsSubQueryNode && IsNodeNeedTerminator(sqlNode))
            {
                AddTerminator(sqlNode);
            }

            if (node.Children != null)
            {
                foreach (ICodeNode child in node.Children)
                {
                    FixTerminators(child);
                }
            }
        }

        private void AddTerminator(SqlSyntaxNode node)
        {
            SqlSyntaxNode parentNode = (SqlSyntaxNode)node.ParentNode;
            // Skipped when the node can extend over a delimiter, or when its parent is already
            // closed by a delimiter ending at the same point, so one position is not given two
            // delimiters.
            if ((node.IsExpandable && node.CanExpandOverDelimiter) || (parentNode.Closed && parentNode.ClosedByDelimiter && parentNode.EndPoint == node.EndPoint))
            {
                return;
            }

            if (!node.Closed || IsErroneouslyClosedByDelimiter(node))
            {
                terminatorPositions.AddToFront(node.EndPoint);
                // Marking the node closed by delimiter matters because children are visited
                // afterwards: a child ending at the same point then sees its parent as already
                // delimited and is skipped.
                node.Closed = node.ClosedByDelimiter = true;
            }
        }

        private bool IsErroneouslyClosedByDelimiter(SqlSyntaxNode node)
        {
            if (node.IsCompound && !node.ClosedByDelimiter)
            {
                // A compound node not closed by a delimiter counts as erroneously closed when none
                // of its stop tokens is a delimiter; an empty StopTokens makes All return true.
                return node.StopTokens.All((ICodeToken t) => t.Type != SqlParser.TokenTypes.Delimiter);
            }

            return false;
        }
    }
}
