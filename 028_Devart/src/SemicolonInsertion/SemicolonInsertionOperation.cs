/*
 * Inserts the script's statement delimiter after statements that lack one. Once the actual tree
 * operation is set, DoOperation walks the parsed tree depth-first, reports progress by line, and
 * collects insertion points in a list. The editor is untouched until OnDone sees a successful
 * result and applies all points in one MultiReplace on the target's thread. A node that receives a
 * delimiter is marked closed, which stops a child ending at the same point from getting a second
 * one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.SqlServer;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.Utils;
using VelneNo.Syntax;
using Wintellect.PowerCollections;

namespace SemicolonInsertion
{
    class SemicolonInsertionOperation : BaseTreeReceiverOperation, ITreeReceiverOperation, IAsyncOperation
    {
        ICodeTree tree;
        string statementDelimiter;
        /// <summary>
        /// Points are added at the front, so they end up in the reverse of visiting order; the list
        /// is cleared at the start of each run.
        /// </summary>
        private BigList<Point> points = new BigList<Point>();

        public SemicolonInsertionOperation()
        {
            SyntaxErrorMessage = SqlLanguageServiceSR.InsertingSemicolonsSyntaxErrors;
        }

        /// <summary>
        /// DoOperation and ApplySemicolons read the tree and delimiter captured here.
        /// </summary>
        public override void SetActualTreeOperation(IActualTreeOperation actualTreeOperation)
        {
            statementDelimiter = actualTreeOperation.Source.ScriptState.StatementDelimiter;
            this.tree = actualTreeOperation.Source.Tree;
            base.SetActualTreeOperation(actualTreeOperation);
        }

        protected override void DoOperation()
        {
            ProgressName = LanguageServiceSR.InsertingSemicolonsProgressName;
            points.Clear();
            InsertingIntoNode(tree.RootNode);
            OnProgressChanged(100);
        }

        void ApplySemicolons()
        {
            // Each point becomes an empty span, so the replacement inserts the delimiter without
            // removing any text.
            codeEditor.MultiReplace(points.Select(s => new KeyValuePair<TextSpan, string>(new TextSpan(s, s), statementDelimiter)));
        }

        protected override void OnDone(AsyncOperationEventArgs e)
        {
            base.OnDone(e);

            if (Result == OperationResult.Success)
            {
                // When called off the target's thread, the replace is marshalled to it with
                // Invoke.
                if (Target.InvokeRequired)
                {
                    Target.Invoke(new Action(ApplySemicolons));
                }
                else
                {
                    ApplySemicolons();
                }
            }
        }

        bool NodeSuitable(SqlSyntaxNode node)
        {
            ISyntaxNode parent = node.Parent;
            // Needs a parent and specific node kinds for both the node and its parent; the kind
            // numbers go to SqlNodeType.Equals as they stand.
            return parent != null && SqlNodeType.Equals(node.NodeType, 3, 2) && SqlNodeType.Equals(parent.NodeType, 3, 1, 2);
        }

        private void InsertingIntoNode(ICodeNode node)
        {
            SqlSyntaxNode sqlNode = (SqlSyntaxNode)node;

            OnProgressChanged(codeEditor.LinesCount == 0 ? 0 : sqlNode.StartPoint.Y * 100 / codeEditor.LinesCount);

            // Cancellation skips this node and its subtree, and each later sibling call returns at
            // this same check.
            if (IsCancelRequested)
            {
                return;
            }

            // Nodes with parse errors and subquery nodes get no delimiter, but their children are
            // still visited.
            if (!sqlNode.HasErrors && !sqlNode.IsSubQueryNode && NodeSuitable(sqlNode))
            {
                InsertNextTokenInLooseNode(sqlNode);
            }
            if (node.Children != null)
            {
                foreach (ICodeNode child in node.Children)
                {
                    InsertingIntoNode(child);
                }
            }

            OnProgressChanged(codeEditor.LinesCount == 0 ? 0 : sqlNode.EndPoint.Y * 100 / codeEditor.LinesCount);
        }

        void InsertNextTokenInLooseNode(SqlSyntaxNode node)  // add statement semicolon
        {
            SqlSyntaxNode parentNode = (SqlSyntaxNode)node.ParentNode;
            // Skipped when the node type carries the 0x1000000 option, or when the parent is
            // already closed by a delimiter at this node's end point.
            if (SqlNodeOptions.CheckOption(node.NodeType, 0x1000000) || (parentNode.Closed && parentNode.ClosedByDelimiter && parentNode.EndPoint == node.EndPoint))
            {
                return;
            }

            // An unclosed node always gets a point; a closed node gets one only when
            // IsOneSimpleStatement holds.
            if (!node.Closed || IsOneSimpleStatement(node))
            {
                points.AddToFront(node.EndPoint);
                // Marking the node as closed by a delimiter sends a child that ends at the same
                // point to the early return above.
                node.Closed = node.ClosedByDelimiter = true;
            }
        }

        bool IsOneSimpleStatement(SqlSyntaxNode node)
        {
            // True for a compound node not closed by a delimiter whose stop tokens include none
            // that syntaxSchema.IsTry accepts; an empty StopTokens list also yields true.
            return node.IsCompound && !node.ClosedByDelimiter && node.StopTokens.All(s => !syntaxSchema.IsTry(s.Type));
        }
    }
}
