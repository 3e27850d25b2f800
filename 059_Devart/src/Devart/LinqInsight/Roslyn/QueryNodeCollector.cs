/*
 * Walks a syntax subtree and collects the outermost LINQ queries in it: invocations whose resolved
 * method belongs to System.Linq.Enumerable or System.Linq.Queryable, and query-expression syntax.
 * Two flags, saved and restored around each recursive visit, mark when the walk is inside an
 * invocation or a query expression, so nested calls and clauses are not added again. Callers
 * construct it with the semantic model of the tree, call Visit on a node, then read GetFoundNodes.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace Devart.LinqInsight.Roslyn
{
    internal sealed class QueryNodeCollector : CSharpSyntaxWalker
    {
        /// <summary>
        /// With the default generics options, names come out without type arguments, so they can
        /// match the FullName of the two static LINQ classes.
        /// </summary>
        private static readonly SymbolDisplayFormat displayFormat = new SymbolDisplayFormat(typeQualificationStyle: SymbolDisplayTypeQualificationStyle.NameAndContainingTypesAndNamespaces);
        private bool _inQueryExpression;
        private bool _inMethodCall;
        private SemanticModel _semanticModel;
        private List<SyntaxNode> _callSyntaxList;

        public QueryNodeCollector(SemanticModel semanticModel)
            : base(Microsoft.CodeAnalysis.SyntaxWalkerDepth.Node)
        {
            _callSyntaxList = new List<SyntaxNode>();
            this._semanticModel = semanticModel;
        }

        /// <summary>
        /// Returns the walker's own list, not a copy.
        /// </summary>
        public List<SyntaxNode> GetFoundNodes()
        {
            return _callSyntaxList;
        }

        public override void VisitInvocationExpression(InvocationExpressionSyntax node)
        {
            // In a chain such as a.Where(x).Select(y), the Select invocation is visited first and
            // added, so the inner Where is skipped and the whole chain is one entry.
            if (!_inMethodCall && !_inQueryExpression)
            {
                var info = this._semanticModel.GetSymbolInfo(node);
                if (info.Symbol != null)
                {
                    ISymbol symbolInfo = info.Symbol;

                    if (symbolInfo.Kind == SymbolKind.Method)
                    {
                        string methodSymbolContainingTypeName = symbolInfo.ContainingType.ToDisplayString(displayFormat);
                        if (methodSymbolContainingTypeName == typeof(System.Linq.Enumerable).FullName || methodSymbolContainingTypeName == typeof(System.Linq.Queryable).FullName)
                        {
                            _callSyntaxList.Add(node);
                        }
                    }
                }
            }

            // Any invocation sets this flag, so a query passed as an argument to another method
            // call is not collected.
            bool oldInMethodCall = _inMethodCall;
            _inMethodCall = true;
            base.VisitInvocationExpression(node);
            _inMethodCall = oldInMethodCall;
        }

        public override void VisitQueryExpression(QueryExpressionSyntax node)
        {
            if (!_inMethodCall && !_inQueryExpression)
            {
                _callSyntaxList.Add(node);
            }

            bool oldInQueryExpression = _inQueryExpression;
            _inQueryExpression = true;
            base.VisitQueryExpression(node);
            this._inQueryExpression = oldInQueryExpression;
        }
    }
}
