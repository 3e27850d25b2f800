/*
 * Collects what is in scope at a syntax node by climbing from its enclosing statement up to the
 * member body. BuildFlowContext visits each enclosing statement once, using GetParentStatement to
 * skip non-statement nodes. At each level it passes earlier local declarations, using-resource and
 * for-initializer declarations, and foreach statements to a VariableTypeTracker, and it builds one
 * ordered list of declarators and simple assignments. Parameters of an enclosing method or
 * constructor are registered next, and the list is handed to the tracker last.
 */
namespace VariableFlowAnalysis
{
    using Mono.Cecil;
    using Mono.Cecil.Cil;
    using Mono.Cecil.Rocks;
    using TypeInference;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using ICSharpCode.Decompiler.Ast;
    using ICSharpCode.Decompiler;
    using ICSharpCode.Decompiler.Disassembler;
    using ICSharpCode.NRefactory.CSharp;
    using ICSharpCode.NRefactory.Documentation;
    using ICSharpCode.NRefactory.PatternMatching;
    using ICSharpCode.NRefactory.Utils;
    using ICSharpCode.NRefactory.TypeSystem;
    using ICSharpCode.NRefactory;
    using ICSharpCode.NRefactory.Editor;

    static internal class FlowContextBuilder
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static VariableTypeTracker BuildFlowContext(Mono.Cecil.TypeSystem typeSystem, SyntaxTree syntaxTree, AstNode target)
        {
            var tracker = new VariableTypeTracker(typeSystem);
            // Starts from the statement holding target rather than target itself, because
            // GetParentStatement begins at the parent.
            var current = GetParentStatement(target);
            // Holds declarators and assignment expressions in source order across nesting levels,
            // following the insertion rule below.
            var assignments = new LinkedList<AstNode>();
            for (; ; )
            {
                var parent = GetParentStatement(current);
                if (parent.IsNull)
                    break;
                // Reset at each level so this level's entries go to the front of the list, ahead
                // of those from inner levels gathered earlier. Example: the outer block declares a
                // and the inner block assigns b; the inner pass gives [b], then the outer AddFirst
                // gives [a, b].
                LinkedListNode<AstNode> node = null;
                var previous = current;
                current = parent;
                var block = parent as BlockStatement;
                if (block != null)
                {
                    foreach (var statement in block)
                    {
                        // Stops at the statement that contains the target, so statements after it
                        // in the same block are never recorded.
                        if (statement == previous)
                            break;
                        var declaration = statement as VariableDeclarationStatement;
                        if (declaration != null)
                            node = AddVariableDeclarations(declaration, tracker, assignments, node);
                        else
                        {
                            var expressionStatement = statement as ExpressionStatement;
                            if (expressionStatement != null && expressionStatement.Expression is AssignmentExpression)
                            {
                                var assignment = (AssignmentExpression)expressionStatement.Expression;
                                // Keeps only assignments whose left side is a plain identifier,
                                // whatever the operator; member or indexer targets are skipped.
                                if (assignment.Left is IdentifierExpression)
                                {
                                    node = node == null ? assignments.AddFirst(expressionStatement.Expression) : assignments.AddAfter(node, expressionStatement.Expression);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Non-block parents add only the variables they introduce for their body;
                    // other statements, such as if or while, add nothing.
                    var usingStatement = parent as UsingStatement;
                    if (usingStatement != null)
                    {
                        if (usingStatement.ResourceAcquisition is VariableDeclarationStatement)
                        {
                            node = AddVariableDeclarations((VariableDeclarationStatement)usingStatement.ResourceAcquisition, tracker, assignments, node);
                        }
                    }
                    else
                    {
                        var forStatement = parent as ForStatement;
                        if (forStatement != null)
                        {
                            foreach (var initializer in forStatement.Initializers)
                            {
                                if (initializer is VariableDeclarationStatement)
                                {
                                    node = AddVariableDeclarations((VariableDeclarationStatement)initializer, tracker, assignments, node);
                                }
                            }
                        }
                        else
                        {
                            var foreachStatement = parent as ForeachStatement;
                            if (foreachStatement != null)
                            {
                                tracker.RegisterForeachVariable(foreachStatement);
                            }
                        }
                    }
                }
            }

            // After the loop, current is the topmost statement, so its parent is checked for
            // parameters; any other kind of member registers none.
            var method = current.Parent as MethodDeclaration;
            if (method != null)
            {
                foreach (var parameter in method.Parameters)
                {
                    tracker.RegisterParameter(parameter);
                }
            }
            else
            {
                var constructor = current.Parent as ConstructorDeclaration;
                if (constructor != null)
                {
                    foreach (var parameter in constructor.Parameters)
                    {
                        tracker.RegisterParameter(parameter);
                    }
                }
            }

            // Called once, after all registrations, with the completed list.
            tracker.IndexAssignments(assignments);
            return tracker;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static private LinkedListNode<AstNode> AddVariableDeclarations(VariableDeclarationStatement declaration, VariableTypeTracker tracker, LinkedList<AstNode> linkedList, LinkedListNode<AstNode> node)
        {
            // Each declarator is registered and inserted after node, which keeps the declarators
            // of one statement in order; the returned node lets the caller continue from the last
            // entry.
            foreach (var variable in declaration.Variables)
            {
                tracker.RegisterVariable(variable);
                node = node == null ? linkedList.AddFirst(variable) : linkedList.AddAfter(node, variable);
            }
            return node;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static private Statement GetParentStatement(AstNode node)
        {
            // Begins at the parent, so a statement passed in is never returned itself; climbs
            // until the first Statement ancestor.
            do
            {
                node = node.Parent;
                if (node is Statement)
                    return (Statement)node;
            }
            while (node != null && !node.IsNull);
            // Reached when the root is passed without meeting a statement; BuildFlowContext tests
            // IsNull on this to stop climbing.
            return Statement.Null;
        }
    }
}
