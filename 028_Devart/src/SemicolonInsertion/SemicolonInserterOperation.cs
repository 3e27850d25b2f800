/*
 * Walks the parsed SQL tree in the background, collects the end positions of statements that lack
 * a delimiter, and then inserts the script's delimiter at each position in one editor edit.
 * SetActualTreeOperation must run first, because it caches the source and its delimiter.
 * DoOperation clears and refills the position list while reporting progress by line. OnDone
 * applies the list only when the operation succeeded, switching to the target's thread when
 * needed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.Utils;
using Devart.Shell.LanguageService;
using VelneNo.Syntax;
using Wintellect.PowerCollections;
using Devart.Shell;
using Devart.SytaTor.SqlServer;

namespace SemicolonInsertion
{
    internal class SemicolonInserterOperation : BaseTreeReceiverOperation, ITreeReceiverOperation, IAsyncOperation
    {
        /// <summary>
        /// Node type codes compared by IsNodeShouldBeProcessed.
        /// </summary>
        private const int RootNodeType = 1;
        private const int QueryNodeType = 2;
        private const int StatementNodeType = 3;
        /// <summary>
        /// Option bit on a node type; nodes whose type carries it get no delimiter.
        /// </summary>
        private const int SemicolonOptionalOption = 0x1000000;

        private Source source;
        private string statementDelimiter;
        /// <summary>
        /// Collected insertion points; each new one is added at the front, so points found later in
        /// the depth-first walk come first.
        /// </summary>
        private BigList<Point> list = new BigList<Point>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SemicolonInserterOperation() 
        {
            SyntaxErrorMessage = SqlLanguageServiceSR.InsertingSemicolonsSyntaxErrors;
            ProgressName = LanguageServiceSR.InsertingSemicolonsProgressName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetActualTreeOperation(IActualTreeOperation operation) 
        {
            source = (Source)operation.Source;
            statementDelimiter = source.ScriptState.StatementDelimiter;
            base.SetActualTreeOperation(operation);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DoOperation() 
        {
            list.Clear();
            ProcessNode(source.Tree.RootNode);
            OnProgressChanged(100);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InsertStatementDelimiters()
        {
            // Each point becomes an empty span whose start equals its end, so the replacement
            // inserts the delimiter without removing any text.
            this.codeEditor.MultiReplace(list.Select(d => new KeyValuePair<TextSpan, string>(new TextSpan(d, d), statementDelimiter)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnDone(AsyncOperationEventArgs args) 
        {
            base.OnDone(args);

            if (this.Result == OperationResult.Success)
            {
                if (this.Target.InvokeRequired)
                {
                    // Editor changes are made on the target's thread; Invoke moves the call there
                    // when OnDone runs on another thread.
                    this.Target.Invoke(new Action(InsertStatementDelimiters), new object[0]);
                }
                else
                {
                    InsertStatementDelimiters();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsNodeShouldBeProcessed(SqlSyntaxNode node) 
        {
            ISyntaxNode parent = ((SyntaxNode)node).Parent;
            // Only statement or query nodes whose parent is a statement, root or query node
            // qualify; the root has no parent and is excluded.
            return parent != null
                && SqlNodeType.Equals(((SyntaxNode)node).NodeType, new int[] { StatementNodeType, QueryNodeType })
                && SqlNodeType.Equals(parent.NodeType, new int[] { StatementNodeType, RootNodeType, QueryNodeType });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessNode(ICodeNode node)
        {
            SqlSyntaxNode sqlNode = (SqlSyntaxNode)node;
            OnProgressChanged(source.Document.LinesCount == 0 ? 0 : sqlNode.StartPoint.Y * 100 / source.Document.LinesCount);
            // On cancellation this node and its whole subtree are skipped, including the
            // end-progress report.
            if (IsCancelRequested)
            {
                return;
            }
            // Nodes with syntax errors, and subqueries, get no delimiter, but their children are
            // still visited.
            if (!((SyntaxNode)sqlNode).HasErrors && !sqlNode.IsSubQueryNode && IsNodeShouldBeProcessed(sqlNode))
            {
                InsertStatementDelimiters(sqlNode);
            }
            if (node.Children != null)
            {
                foreach (ICodeNode child in node.Children)
                {
                    ProcessNode(child);
                }
            }
            OnProgressChanged(source.Document.LinesCount == 0 ? 0 : sqlNode.EndPoint.Y * 100 / source.Document.LinesCount);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InsertStatementDelimiters(SqlSyntaxNode node) 
        {
            SqlSyntaxNode parent = (SqlSyntaxNode)node.ParentNode;
            // No delimiter is added when the node type makes it optional, or when the parent
            // already ends at the same point with a delimiter that covers both.
            if (SqlNodeOptions.CheckOption(((SyntaxNode)node).NodeType, SemicolonOptionalOption)
                || (parent.Closed && parent.ClosedByDelimiter && parent.EndPoint == node.EndPoint))
            {
                return;
            }
            if (!node.Closed || ShouldAddSemicolonCompoundStatement(node))
            {
                list.AddToFront(node.EndPoint);
                // Marking the node as closed by a delimiter means a child ending at the same
                // point, visited after this node, sees the parent as delimited and is skipped.
                node.Closed = node.ClosedByDelimiter = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ShouldAddSemicolonCompoundStatement(SqlSyntaxNode node)
        {
            // A compound statement still needs a delimiter when it was not closed by one and none
            // of its stop tokens is a TRY token according to the syntax schema.
            return node.IsCompound && !node.ClosedByDelimiter && node.StopTokens.All(t => !this.syntaxSchema.IsTry(t.Type));
        }
    }
}
