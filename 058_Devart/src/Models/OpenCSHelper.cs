using System.Collections.Generic;
using ICSharpCode.Decompiler;
using Mono.Cecil;
using ICSharpCode.NRefactory.CSharp;


namespace Models
{
    internal sealed class SymbolEntry
    {
        internal string SymbolName = null;

        internal TypeReference TypeReference = null;

        internal AstNode SyntaxNode;

        internal bool IsResolved = false;
    }
}

namespace LocalVariableAnalysis
{
    internal static class LocalVariableCollector
    {
        internal static ScopeTracker Collect(TypeSystem system, SyntaxTree at, AstNode node)
        {
            ScopeTracker refInfo = new ScopeTracker(system);
            {
                Statement s = GetStatement(node);

                // The list is ordered outermost scope first. Because current resets to null at
                // each level, a level's first item goes to the head and the rest follow it in
                // source order. With an outer block declaring a and b and an inner block declaring
                // c, the list ends up a, b, c.
                LinkedList<AstNode> statements = new LinkedList<AstNode>();
                while (true)
                {

                    Statement st = GetStatement(s);


                    // Statement.Null means s is the outermost statement, and its parent is then
                    // checked for a method or constructor.
                    if (st.IsNull) break;

                    LinkedListNode<AstNode> current = null;

                    Statement pre = s;
                    s = st;


                    if (st is BlockStatement)
                    {
                        foreach (var bs in (BlockStatement)st)
                        {
                            // Only statements before the one containing the node are visible
                            // there, so the scan stops at it.
                            if (bs == pre) break;

                            if (bs is VariableDeclarationStatement)
                            {
                                current = CreateVariableDeclarationLst((VariableDeclarationStatement)bs, refInfo, statements, current);
								}
                            else if (bs is ExpressionStatement && ((ExpressionStatement)bs).Expression is AssignmentExpression && ((AssignmentExpression)((ExpressionStatement)bs).Expression).Left is IdentifierExpression)
                            {
                                // Only plain identifier assignments such as x = 5; are kept;
                                // member or indexer targets are skipped.
                                current = current != null ? statements.AddAfter(current, ((ExpressionStatement)bs).Expression) : statements.AddFirst(((ExpressionStatement)bs).Expression);
}
                        }
                }
                    else if (st is UsingStatement)
                    {
                        var f = (UsingStatement)st;

                        if (f.ResourceAcquisition is VariableDeclarationStatement)
                        {
                            current = CreateVariableDeclarationLst((VariableDeclarationStatement)f.ResourceAcquisition, refInfo, statements, current);
						}
                    }
                    else if (st is ForStatement)
                    {
                        var f = (ForStatement)st;

                        foreach (var fs in f.Initializers)
                        {
                            if (fs is VariableDeclarationStatement)
                            {
                                current = CreateVariableDeclarationLst((VariableDeclarationStatement)fs, refInfo, statements, current);
                            }
                        }
                    }
                    else if (st is ForeachStatement)
                    {
                        var f = (ForeachStatement)st;
                        refInfo.PrepareForeachStatement(f);
                    }
                    else if (st is FixedStatement)
                    {
                    }
                }

                var md = ((AstNode)s).Parent as MethodDeclaration;
                if (md != null)
                {
                    foreach (var p in md.Parameters)
                    {
                        refInfo.ExpressionInfo(p);
                    }
                }

                var cd = ((AstNode)s).Parent as ConstructorDeclaration;
                if (cd != null)
                {
                    foreach (var p in cd.Parameters)
                    {
                        refInfo.ExpressionInfo(p);
                    }
                }

                refInfo.TrackRefByStack(statements);
            }

            return refInfo;
        }

        private static LinkedListNode<AstNode> CreateVariableDeclarationLst(VariableDeclarationStatement l, ScopeTracker refInfo, LinkedList<AstNode> statements, LinkedListNode<AstNode> current)
        {
            foreach (var vi in l.Variables)
            {
                refInfo.ExpressionRelatedVariable(vi);
                current = current != null ? statements.AddAfter(current, vi) : statements.AddFirst(vi);
            }

            return current;
                }

        /// <summary>
        /// Starts at the parent, so a statement node is never returned for itself, which lets
        /// Collect step outward one level per call. Reaching the root yields Statement.Null rather
        /// than null.
        /// </summary>
        private static Statement GetStatement(AstNode node)
        {
            var p = node;
            do
            {
                p = p.Parent;

                if (p is Statement)
                {
                    return (Statement)p;
                }


            } while (p != null && !p.IsNull);

            return Statement.Null;
        }

    }
}
