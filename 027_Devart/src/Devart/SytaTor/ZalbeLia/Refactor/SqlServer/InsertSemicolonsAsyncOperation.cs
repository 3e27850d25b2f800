/*
 * Walks the parsed SQL tree of the current source and collects the end points of statements that
 * should get a statement delimiter, then inserts the delimiter at all of them in one multi-replace
 * on the editor after the operation succeeds. SetActualTreeOperation must run before DoOperation,
 * since it captures the source and its delimiter text. Progress is reported as the share of editor
 * lines reached by the node being visited. Marking a node closed while collecting stops its
 * children that end at the same point from getting a second delimiter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.LanguageService;
using VelneNo.Syntax;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia.Refactor.SqlServer
{
	internal class InsertSemicolonsAsyncOperation : BaseTreeReceiverOperation, ITreeReceiverOperation, IAsyncOperation
	{
		private Source source;

		private string statementDelimiter;

		/// <summary>
		/// End points found so far; each is added at the front, so the most recently found point
		/// comes first.
		/// </summary>
		private BigList<Point> delimetersPoints = new BigList<Point>();

		public InsertSemicolonsAsyncOperation()
		{
			base.SyntaxErrorMessage = SqlLanguageServiceSR.InsertingSemicolonsSyntaxErrors;
			base.ProgressName = LanguageServiceSR.InsertingSemicolonsProgressName;
		}

		public override void SetActualTreeOperation(IActualTreeOperation actualTreeOperation)
		{
			source = (Source)actualTreeOperation.Source;
			statementDelimiter = source.ScriptState.StatementDelimiter;
			base.SetActualTreeOperation(actualTreeOperation);
		}

		protected override void DoOperation()
		{
			// Emptied first so a second run does not insert delimiters at points left over from
			// the first.
			delimetersPoints.Clear();
			ProcessNode(source.Tree.RootNode);
			base.OnProgressChanged(100);
		}

		private void Replace()
		{
			ITextEditor textEditor = codeEditor;
			// Each point becomes a zero-length span (start equals end), so MultiReplace inserts
			// the delimiter without removing any text.
			List<KeyValuePair<TextSpan, string>> list = delimetersPoints.Select((Point s) => new KeyValuePair<TextSpan, string>(new TextSpan(s, s), statementDelimiter)).ToList();
			textEditor.MultiReplace(list);
		}

		protected override void OnDone(AsyncOperationEventArgs e)
		{
			base.OnDone(e);
			// Only a successful run edits the text; a cancelled or failed run leaves the editor
			// unchanged.
			if (base.Result == OperationResult.Success)
			{
				// Replace touches the editor, so it is run on the thread that owns Target when
				// OnDone arrives on another thread.
				if (base.Target.InvokeRequired)
				{
					base.Target.Invoke(new Action(Replace), new object[0]);
				}
				else
				{
					Replace();
				}
			}
		}

		private bool IsNodeAllowed(SqlSyntaxNode node)
		{
			ISyntaxNode parent = node.Parent;
			// Both the node and its parent must be of the listed kinds; a node with no parent
			// never qualifies.
			if (parent != null && SqlNodeType.Equals(node.NodeType, new int[] { 3, 2 }) && SqlNodeType.Equals(parent.NodeType, new int[] { 3, 1, 2 }))
			{
				return true;
			}
			return false;
		}

		private void ProcessNode(ICodeNode node)
		{
			SqlSyntaxNode sqlNode = (SqlSyntaxNode)node;
			ITextEditor textEditor = codeEditor;
			base.OnProgressChanged((textEditor.LinesCount == 0) ? 0 : (sqlNode.StartPoint.Y * 100 / textEditor.LinesCount));
			if (IsCancelRequested)
			{
				return;
			}
			// Nodes with errors or inside subqueries get no delimiter, but their children are
			// still visited below.
			if (!sqlNode.HasErrors && !sqlNode.IsSubQueryNode && IsNodeAllowed(sqlNode))
			{
				InsertDelimiter(sqlNode);
			}
			if (node.Children != null)
			{
				foreach (ICodeNode child in node.Children)
				{
					ProcessNode(child);
				}
			}
			ITextEditor textEditor2 = codeEditor;
			base.OnProgressChanged((textEditor2.LinesCount == 0) ? 0 : (sqlNode.EndPoint.Y * 100 / textEditor2.LinesCount));
		}

		private void InsertDelimiter(SqlSyntaxNode sqlNode)
		{
			SqlSyntaxNode parentSqlNode = (SqlSyntaxNode)sqlNode.ParentNode;
			// Skipped when the option is set, or when the parent is already closed by a delimiter
			// at this same end point, where a second delimiter would be inserted.
			if (SqlNodeOptions.CheckOption(sqlNode.NodeType, 16777216) || (parentSqlNode.Closed && parentSqlNode.ClosedByDelimiter && parentSqlNode.EndPoint == sqlNode.EndPoint))
			{
				return;
			}
			// An open statement always gets one; a closed one only if it is a compound block that
			// still lacks a delimiter.
			if (!sqlNode.Closed || CheckCompoundBlock(sqlNode))
			{
				delimetersPoints.AddToFront(sqlNode.EndPoint);
				// Setting these lets a child that ends where this node ends fail the parent check
				// above, since children are visited after their parent.
				sqlNode.Closed = (sqlNode.ClosedByDelimiter = true);
			}
		}

		private bool CheckCompoundBlock(SqlSyntaxNode node)
		{
			// True only for a compound node not closed by a delimiter whose stop tokens include no
			// TRY token according to syntaxSchema.
			return node.IsCompound && !node.ClosedByDelimiter && node.StopTokens.All((ICodeToken t) => !syntaxSchema.IsTry(t.Type));
		}
	}
}
