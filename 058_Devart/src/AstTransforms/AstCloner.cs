/*
 * Rebuilds an NRefactory C# syntax tree as a new tree while resolving every free name against a
 * ReferenceCollector. CloneNode creates one CloningVisitor per call. Each Visit override clones
 * its children depth first and returns null on failure, and callers pass that null straight up.
 * Run turns a null result into an output message when nothing else was written. Names bound by
 * lambdas, anonymous methods, query clauses, parameters and variable declarations are tracked in a
 * chain of NameScope objects. Unbound identifiers, and member accesses on this, base or a type,
 * are turned where their type allows into plain identifiers registered in the collector under
 * unique, sanitized names. The copy carries none of the original annotations: member and type
 * references met on the way go to the collector, and the only annotation added is
 * UnresolvedNameMarker, which flags a partial name that an enclosing member access or call must
 * finish.
 */
namespace AstTransforms
{
    using CecilTypeUtilities;
    using DependencyAnalysis;
    using ICSharpCode.Decompiler;
    using ICSharpCode.Decompiler.Ast;
    using ICSharpCode.NRefactory.CSharp;
    using Mono.Cecil;
    using ProviderResolution;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Holds only the entry point and the shared identifier sanitizer; all cloning state lives in a
    /// CloningVisitor instance.
    /// </summary>
    internal static class AstCloner
    {
        /// <summary>
        /// Each call builds its own visitor, so scope and lambda flags never carry over between
        /// calls. The collector belongs to the caller and receives the references, named entries
        /// and error lines produced on the way. Returns null when any part of the tree could not be
        /// cloned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static AstNode CloneNode(AstNode node, ReferenceCollector collector)
        {
            return new CloningVisitor(collector).Run(node);
        }

        /// <summary>
        /// Every override returns a newly built node or null. C# null always means failure, which
        /// is why an absent child is represented by the library's Null nodes and never by null
        /// itself.
        /// </summary>
        private sealed class CloningVisitor : DepthFirstAstVisitor<AstNode>
        {
            /// <summary>
            /// Innermost level of names bound inside the tree being cloned. Lambdas, anonymous
            /// methods and query expressions push a child level and pop it again once they succeed,
            /// and pending-node expansion swaps in an empty one.
            /// </summary>
            private NameScope scope;
            /// <summary>
            /// Not readonly: TryVisitPendingNodes temporarily replaces it with a clone while it
            /// expands pending nodes, then puts the saved instance back.
            /// </summary>
            private ReferenceCollector collector;
            /// <summary>
            /// True while TryVisitPendingNodes is running, so a nested expansion keeps using the
            /// collector clone made by the outermost one instead of cloning again.
            /// </summary>
            private bool isExpanding;
            /// <summary>
            /// True only while a lambda's parameter list is being cloned. It lets VisitSimpleType
            /// drop certain parameter types and lets VisitParameterDeclaration accept the resulting
            /// missing type.
            /// </summary>
            private bool inLambdaParameters;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal CloningVisitor(ReferenceCollector collector)
            {
                scope = new NameScope();
                this.collector = collector;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal AstNode Run(AstNode node)
            {
                // The input tree is only read; the result is a separate tree or null.
                node = node.AcceptVisitor<AstNode>(this);
                // Failures that went through ReportError have already written a line. This adds a
                // generic message only when the output is still empty, for example when a child
                // failed without calling ReportError.
                if (node == null && !collector.HasOutput())
                {
                    collector.AppendOutputLine("Visitor failed.");
                }
                return node;
            }

            #region Queries

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitQueryExpression(QueryExpression node)
            {
                // Range variables of this query live in their own level chained to the enclosing
                // one, so nested lambdas see them while later code outside the query does not.
                var newScope = new NameScope();
                newScope.parent = scope;
                scope = newScope;

                QueryExpression queryExpression = new QueryExpression();
                // Clauses are cloned in source order. Each clause declares its identifier only
                // after cloning its own expressions, so later clauses see earlier range variables
                // as bound.
                if (!CloneCollection(node.Clauses, queryExpression.Clauses))
                {
                    return null;
                }
                // The query's level is popped only after every clause has cloned.
                scope = scope.parent;
                return queryExpression;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitQueryContinuationClause(QueryContinuationClause node)
            {
                // The query before 'into' is cloned first. It pushes and pops its own level, so
                // its range variables are gone again when the continuation identifier is declared
                // here in the enclosing query's level.
                QueryExpression precedingQuery = (QueryExpression)node.PrecedingQuery.AcceptVisitor<AstNode>(this);
                if (precedingQuery == null)
                {
                    return null;
                }
                QueryContinuationClause queryContinuationClause = new QueryContinuationClause();
                queryContinuationClause.PrecedingQuery = precedingQuery;
                // The emitted name is sanitized, while the scope records the raw name;
                // VisitIdentifierExpression looks names up raw and sanitizes the same way, so both
                // spellings stay consistent.
                queryContinuationClause.Identifier = SanitizeIdentifier(node.Identifier);
                scope.Declare(node.Identifier);
                return queryContinuationClause;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitQueryLetClause(QueryLetClause node)
            {
                // The expression is cloned before the let variable is declared, so it cannot see
                // that variable. A let name already declared at this level throws from
                // NameScope.Declare.
                Expression expression = (Expression)node.Expression.AcceptVisitor<AstNode>(this);
                if (expression == null)
                {
                    return null;
                }
                QueryLetClause queryLetClause = new QueryLetClause();
                queryLetClause.Identifier = SanitizeIdentifier(node.Identifier);
                queryLetClause.Expression = expression;
                scope.Declare(node.Identifier);
                return queryLetClause;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitQueryFromClause(QueryFromClause node)
            {
                // Declaring only after the source expression means that in 'from x in x' the
                // second x is resolved outside the query, not as the range variable.
                Expression expression = (Expression)node.Expression.AcceptVisitor<AstNode>(this);
                if (expression == null)
                {
                    return null;
                }
                scope.Declare(node.Identifier);
                QueryFromClause queryFromClause = new QueryFromClause();
                queryFromClause.Expression = expression;
                queryFromClause.Identifier = SanitizeIdentifier(node.Identifier);
                return queryFromClause;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitQueryWhereClause(QueryWhereClause node)
            {
                // A where clause binds nothing, so only its condition is cloned.
                Expression expression = (Expression)node.Condition.AcceptVisitor<AstNode>(this);
                if (expression == null)
                {
                    return null;
                }
                QueryWhereClause queryWhereClause = new QueryWhereClause();
                queryWhereClause.Condition = expression;
                return queryWhereClause;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitQueryGroupClause(QueryGroupClause node)
            {
                // The projection is cloned before the key. Order matters because visits can
                // register names in the collector, and registration order decides which name
                // receives a numeric suffix.
                Expression projection = (Expression)node.Projection.AcceptVisitor<AstNode>(this);
                if (projection == null)
                {
                    return null;
                }
                Expression key = (Expression)node.Key.AcceptVisitor<AstNode>(this);
                if (key == null)
                {
                    return null;
                }
                QueryGroupClause queryGroupClause = new QueryGroupClause();
                queryGroupClause.Projection = projection;
                queryGroupClause.Key = key;
                return queryGroupClause;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitQueryOrderClause(QueryOrderClause node)
            {
                // Each ordering goes through VisitQueryOrdering; a failure in any one fails the
                // whole clause.
                QueryOrderClause queryOrderClause = new QueryOrderClause();
                if (!CloneCollection(node.Orderings, queryOrderClause.Orderings))
                {
                    return null;
                }
                return queryOrderClause;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitQueryJoinClause(QueryJoinClause node)
            {
                // The join variable is declared before its three expressions are cloned, so in, on
                // and equals all see it as bound.
                scope.Declare(node.JoinIdentifier);
                Expression inExpression = (Expression)node.InExpression.AcceptVisitor<AstNode>(this);
                if (inExpression == null)
                {
                    return null;
                }
                Expression onExpression = (Expression)node.OnExpression.AcceptVisitor<AstNode>(this);
                if (onExpression == null)
                {
                    return null;
                }
                Expression equalsExpression = (Expression)node.EqualsExpression.AcceptVisitor<AstNode>(this);
                if (equalsExpression == null)
                {
                    return null;
                }
                QueryJoinClause queryJoinClause = new QueryJoinClause();
                queryJoinClause.JoinIdentifier = SanitizeIdentifier(node.JoinIdentifier);
                queryJoinClause.InExpression = inExpression;
                queryJoinClause.OnExpression = onExpression;
                queryJoinClause.EqualsExpression = equalsExpression;
                queryJoinClause.IntoIdentifier = SanitizeIdentifier(node.IntoIdentifier);
                // IsGroupJoin is read from the new clause, so IntoIdentifier must be assigned
                // first. For 'join o in orders on c.Id equals o.CustId into g', g becomes bound
                // and o is removed from this level, so later clauses can use g but not o.
                if (queryJoinClause.IsGroupJoin)
                {
                    scope.Declare(node.IntoIdentifier);
                    scope.Undeclare(node.JoinIdentifier);
                }
                return queryJoinClause;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitQueryOrdering(QueryOrdering node)
            {
                Expression expression = (Expression)node.Expression.AcceptVisitor<AstNode>(this);
                if (expression == null)
                {
                    return null;
                }
                QueryOrdering queryOrdering = new QueryOrdering();
                queryOrdering.Expression = expression;
                // The ascending or descending direction is a plain value and is copied as is.
                queryOrdering.Direction = node.Direction;
                return queryOrdering;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitQuerySelectClause(QuerySelectClause node)
            {
                Expression expression = (Expression)node.Expression.AcceptVisitor<AstNode>(this);
                if (expression == null)
                {
                    return null;
                }
                QuerySelectClause querySelectClause = new QuerySelectClause();
                querySelectClause.Expression = expression;
                return querySelectClause;
            }

            #endregion

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitPrimitiveType(PrimitiveType node)
            {
                // Keyword types are rebuilt from their keyword alone and hand nothing to the
                // collector.
                return new PrimitiveType(node.Keyword);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitAssignmentExpression(AssignmentExpression node)
            {
                Expression left;
                // An identifier on the left of an assignment is copied by name only. It skips
                // VisitIdentifierExpression, so it is not resolved through the collector,
                // registered, sanitized or checked against the scope.
                if (node.Left is IdentifierExpression leftIdentifier)
                {
                    left = new IdentifierExpression(leftIdentifier.Identifier);
                }
                else
                {
                    left = (Expression)node.Left.AcceptVisitor<AstNode>(this);
                }
                if (left == null)
                {
                    return null;
                }
                // The right side is cloned normally, after the left.
                Expression right = (Expression)node.Right.AcceptVisitor<AstNode>(this);
                if (right == null)
                {
                    return null;
                }
                return new AssignmentExpression(left, node.Operator, right);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitComposedType(ComposedType node)
            {
                // The element type is cloned first; the nullable marker and pointer rank are plain
                // values, while array specifiers go through VisitArraySpecifier.
                AstType astType = (AstType)node.BaseType.AcceptVisitor<AstNode>(this);
                if (astType == null)
                {
                    return null;
                }
                ComposedType composedType = new ComposedType();
                composedType.BaseType = astType;
                composedType.HasNullableSpecifier = node.HasNullableSpecifier;
                composedType.PointerRank = node.PointerRank;
                if (!CloneCollection(node.ArraySpecifiers, composedType.ArraySpecifiers))
                {
                    return null;
                }
                return composedType;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitDefaultValueExpression(DefaultValueExpression node)
            {
                // A default expression has only a type to clone.
                AstType type = (AstType)node.Type.AcceptVisitor<AstNode>(this);
                if (type == null)
                {
                    return null;
                }
                return new DefaultValueExpression(type);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitCastExpression(CastExpression node)
            {
                // The target type is cloned before the operand, and both must succeed.
                AstType type = (AstType)node.Type.AcceptVisitor<AstNode>(this);
                if (type == null)
                {
                    return null;
                }
                Expression expression = (Expression)node.Expression.AcceptVisitor<AstNode>(this);
                if (expression == null)
                {
                    return null;
                }
                return new CastExpression(type, expression);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitVariableInitializer(VariableInitializer node)
            {
                // An absent initializer is passed on as Expression.Null instead of being visited.
                // The IsNull comparison rejects a present initializer whose clone came back as a
                // Null node, and a null clone fails as usual.
                Expression expr = node.Initializer.IsNull ? Expression.Null : (Expression)node.Initializer.AcceptVisitor<AstNode>(this);
                if (expr == null || expr.IsNull != node.Initializer.IsNull)
                {
                    return null;
                }
                // Declared after the initializer is cloned, so in 'var x = x' the right-hand x is
                // looked up outside this declaration. Redeclaring a name at the same level throws.
                scope.Declare(node.Name);
                // The variable name is copied without sanitizing, unlike parameter and
                // range-variable names.
                return new VariableInitializer(node.Name, expr);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitArrayCreateExpression(ArrayCreateExpression node)
            {
                // Visiting an absent initializer yields null, so the IsNull test separates 'no
                // initializer', which becomes ArrayInitializerExpression.Null, from a failed
                // clone.
                ArrayInitializerExpression initializer = (ArrayInitializerExpression)node.Initializer.AcceptVisitor<AstNode>(this);
                if (initializer == null)
                {
                    if (node.Initializer.IsNull)
                    {
                        initializer = ArrayInitializerExpression.Null;
                    }
                    else
                    {
                        return null;
                    }
                }
                ArrayCreateExpression arrayCreateExpression = new ArrayCreateExpression();
                arrayCreateExpression.Type = (AstType)node.Type.AcceptVisitor<AstNode>(this);
                arrayCreateExpression.Initializer = initializer;
                // Extra rank specifiers and dimension arguments are cloned in order; the first
                // failure fails the whole expression.
                if (!CloneCollection(node.AdditionalArraySpecifiers, arrayCreateExpression.AdditionalArraySpecifiers))
                {
                    return null;
                }
                if (!CloneCollection(node.Arguments, arrayCreateExpression.Arguments))
                {
                    return null;
                }
                return arrayCreateExpression;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitArrayInitializerExpression(ArrayInitializerExpression node)
            {
                ArrayInitializerExpression arrayInitializerExpression = new ArrayInitializerExpression();
                if (!CloneCollection(node.Elements, arrayInitializerExpression.Elements))
                {
                    return null;
                }
                return arrayInitializerExpression;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitArraySpecifier(ArraySpecifier node)
            {
                // Only the dimension count is copied; a specifier has no children to resolve.
                ArraySpecifier arraySpecifier = new ArraySpecifier(node.Dimensions);
                return arraySpecifier;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitConditionalExpression(ConditionalExpression node)
            {
                // Condition, true branch and false branch are cloned in that order, and any null
                // stops the copy.
                Expression condition = (Expression)node.Condition.AcceptVisitor<AstNode>(this);
                if (condition == null)
                {
                    return null;
                }
                Expression trueExpression = (Expression)node.TrueExpression.AcceptVisitor<AstNode>(this);
                if (trueExpression == null)
                {
                    return null;
                }
                Expression falseExpression = (Expression)node.FalseExpression.AcceptVisitor<AstNode>(this);
                if (falseExpression == null)
                {
                    return null;
                }
                return new ConditionalExpression(condition, trueExpression, falseExpression);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitBinaryOperatorExpression(BinaryOperatorExpression node)
            {
                // Left is cloned before right; both must succeed before the operator is copied.
                Expression left = (Expression)node.Left.AcceptVisitor<AstNode>(this);
                if (left == null)
                {
                    return null;
                }
                Expression right = (Expression)node.Right.AcceptVisitor<AstNode>(this);
                if (right == null)
                {
                    return null;
                }
                BinaryOperatorExpression binaryOperatorExpression = new BinaryOperatorExpression(left, node.Operator, right);
                return binaryOperatorExpression;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitUnaryOperatorExpression(UnaryOperatorExpression node)
            {
                // The operand is cloned and the operator copied onto a fresh node.
                Expression expression = (Expression)node.Expression.AcceptVisitor<AstNode>(this);
                if (expression == null)
                {
                    return null;
                }
                UnaryOperatorExpression unaryOperatorExpression = new UnaryOperatorExpression();
                unaryOperatorExpression.Operator = node.Operator;
                unaryOperatorExpression.Expression = expression;
                return unaryOperatorExpression;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitMemberReferenceExpression(MemberReferenceExpression node)
            {
                // The target is cloned first, and its resulting shape decides whether this access
                // is kept or collapsed into one identifier. A this target may already have become
                // an '_this' identifier here; it carries no marker, so the access is then kept as
                // an ordinary member reference.
                Expression target = (Expression)node.Target.AcceptVisitor<AstNode>(this);
                string memberName = "";
                bool useName = false;
                // A target marked unresolved is the front of a dotted name built by an inner
                // visit. Its text becomes the prefix, so a marked a followed by .b yields the name
                // a.b.
                if (target is IdentifierExpression targetIdentifier)
                {
                    if (useName = targetIdentifier.Annotation<UnresolvedNameMarker>() != null)
                    {
                        memberName = targetIdentifier.Identifier;
                    }
                }
                else if (target is ThisReferenceExpression || target is BaseReferenceExpression)
                {
                    // Members reached through this or base are always taken by name.
                    useName = true;
                }
                else if (target is TypeReferenceExpression)
                {
                    // A static access is taken by name for a property, or for a field that is
                    // neither an enum member nor readonly. Calls, enum members and readonly fields
                    // stay as Type.Member. The method reference may sit on this node or on the
                    // enclosing invocation.
                    MethodReference methodReference = node.Annotation<MethodReference>();
                    if (methodReference == null && node.Parent is InvocationExpression)
                    {
                        methodReference = node.Parent.Annotation<MethodReference>();
                    }
                    if (methodReference == null)
                    {
                        FieldReference fieldref = node.Annotation<FieldReference>();
                        if (fieldref != null)
                        {
                            // Resolving to the definition is needed to read the declaring type's
                            // IsEnum and the field's readonly flag.
                            FieldDefinition fieldDef = fieldref.Resolve();
                            if (!fieldDef.DeclaringType.IsEnum && !fieldDef.IsInitOnly)
                            {
                                fieldref = null;
                            }
                        }
                        // Only reached without a method reference, so a kept field reference means
                        // the access is left as it is.
                        useName = fieldref == null;
                    }
                }
                if (useName)
                {
                    // Joins prefix and member with a dot; with no prefix the member name stands
                    // alone.
                    if (!string.IsNullOrEmpty(memberName))
                    {
                        memberName += ".";
                    }
                    memberName += node.MemberName;
                    TypeReference type = GetMemberType(node);
                    // When the member's type is inlinable, the whole access becomes one identifier
                    // registered in the collector, possibly renamed with a numeric suffix by
                    // RegisterUniqueName.
                    if (type != null && IsInlinableType(type))
                    {
                        RegisterUniqueName(ref memberName, type, false, node);
                        return new IdentifierExpression(memberName);
                    }
                    // Otherwise the name can still be finished by an enclosing member access or
                    // call, both of which check for the marker; standing alone it is an error.
                    if (node.Parent is MemberReferenceExpression || node.Parent is InvocationExpression)
                    {
                        IdentifierExpression identifierExpression = new IdentifierExpression(memberName);
                        identifierExpression.AddAnnotation(UnresolvedNameMarker.Instance);
                        return identifierExpression;
                    }
                    else
                    {
                        ReportError("Cannot use a lone simple name to reference a member: " + node.ToString());
                    }
                    // Only the error branch gets here, and clearing the target makes the method
                    // return null below.
                    target = null;
                }
                if (target == null)
                {
                    return null;
                }
                // A kept member access hands its member reference to the collector; collapsed
                // accesses return earlier and hand none over.
                MemberReference memberReference = node.Annotation<MemberReference>();
                if (memberReference != null)
                {
                    collector.AddMemberReference(memberReference);
                }
                MemberReferenceExpression expr = new MemberReferenceExpression();
                expr.Target = target;
                expr.MemberName = node.MemberName;
                // Type arguments of a generic member are cloned last, after the target and name
                // are set.
                if (!CloneCollection(node.TypeArguments, expr.TypeArguments))
                {
                    return null;
                }
                return expr;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitTypeReferenceExpression(TypeReferenceExpression node)
            {
                // Only the referenced type is cloned; VisitSimpleType or VisitMemberType hands its
                // reference to the collector.
                AstType type = (AstType)node.Type.AcceptVisitor<AstNode>(this);
                if (type == null)
                {
                    return null;
                }
                return new TypeReferenceExpression(type);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitThisReferenceExpression(ThisReferenceExpression node)
            {
                // When this is of a type the provider resolver recognises, it becomes an
                // identifier based on "_this", registered like any captured value; two different
                // such types would produce _this and _this1.
                var typeInfo = node.Annotation<TypeInformation>();
                if (typeInfo != null && typeInfo.InferredType != null && QueryProviderResolver.IsKnownQueryProvider(typeInfo.InferredType))
                {
                    var identifier = "_this";
                    RegisterUniqueName(ref identifier, typeInfo.InferredType, false, node);
                    return new IdentifierExpression(identifier);
                }
                return new ThisReferenceExpression();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitBaseReferenceExpression(BaseReferenceExpression node)
            {
                // Base carries nothing to resolve and is rebuilt as is.
                return new BaseReferenceExpression();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitIdentifierExpression(IdentifierExpression node)
            {
                // Names bound within the cloned tree are kept and only sanitized. Every other name
                // must be resolved by the collector and then registered or rejected.
                string identifier = node.Identifier;
                if (!scope.IsDeclared(identifier))
                {
                    // No type means the collector does not know the name, which fails the clone
                    // with a message.
                    TypeReference type = collector.ResolveType(identifier);
                    if (type == null)
                    {
                        return ReportError(string.Format("Cannot infer type of unbound identifier: \"{0}\"", identifier));
                    }
                    // Query provider values are registered without expanding pending nodes.
                    if (QueryProviderResolver.IsKnownQueryProvider(type))
                    {
                        RegisterUniqueName(ref identifier, type, false, node);
                    }
                    else
                    {
                        // Pending nodes for this name are expanded first, even when the type alone
                        // would allow registration, and the outcome becomes the inferred flag of
                        // the entry.
                        bool hasInferredName = TryVisitPendingNodes(identifier);
                        // Simple values and single-item collections are registered whatever the
                        // expansion returned; other types only when it succeeded.
                        if (TypeReferenceHelper.IsSimpleType(type) || TypeReferenceHelper.IsSingleItemCollection(type))
                        {
                            RegisterUniqueName(ref identifier, type, hasInferredName, node);
                        }
                        else if (hasInferredName)
                        {
                            RegisterUniqueName(ref identifier, type, hasInferredName, node);
                        }
                        else
                        {
                            // Any other type can still be the start of a dotted name, so under a
                            // member access it is passed up with the marker and
                            // VisitMemberReferenceExpression decides. Elsewhere it fails.
                            if (node.Parent is MemberReferenceExpression)
                            {
                                var identifierExpr = new IdentifierExpression(identifier);
                                identifierExpr.AddAnnotation(UnresolvedNameMarker.Instance);
                                return identifierExpr;
                            }
                            return ReportError(string.Format("identifier \"{0}\" resolves to member: \"{1}\"", identifier, type.FullName));
                        }
                    }
                }
                else
                {
                    identifier = SanitizeIdentifier(identifier);
                }
                // The annotated inferred type goes to the collector for bound and registered names
                // alike; marked and failed names returned earlier.
                var typeInfo = node.Annotation<TypeInformation>();
                if (typeInfo != null && typeInfo.InferredType != null)
                {
                    collector.AddTypeReference(typeInfo.InferredType);
                }
                // The identifier may differ from the original, for example sanitized, or renamed
                // x1 by RegisterUniqueName.
                IdentifierExpression expr = new IdentifierExpression(identifier);
                return expr;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitPrimitiveExpression(PrimitiveExpression node)
            {
                // Only the value is carried over into the new literal.
                var expr = new PrimitiveExpression(node.Value);
                return expr;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitAnonymousTypeCreateExpression(AnonymousTypeCreateExpression node)
            {
                AnonymousTypeCreateExpression anonymousTypeCreateExpression = new AnonymousTypeCreateExpression();

                // Initializers are cloned in order; named ones hand their member reference to the
                // collector in VisitNamedExpression.
                if (!CloneCollection(node.Initializers, anonymousTypeCreateExpression.Initializers))
                {
                    return null;
                }
                return anonymousTypeCreateExpression;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitIndexerExpression(IndexerExpression node)
            {
                // The target is cloned before the arguments, and the target is attached only after
                // all arguments succeed.
                Expression target = (Expression)node.Target.AcceptVisitor<AstNode>(this);
                if (target == null)
                {
                    return null;
                }
                IndexerExpression indexerExpression = new IndexerExpression();
                if (!CloneCollection(node.Arguments, indexerExpression.Arguments))
                {
                    return null;
                }
                indexerExpression.Target = target;
                return indexerExpression;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitObjectCreateExpression(ObjectCreateExpression node)
            {
                ObjectCreateExpression objectCreateExpression = new ObjectCreateExpression();

                // Arguments are cloned first, then an optional initializer, then the type; a
                // missing initializer is left as the default Null node rather than visited.
                if (!CloneCollection(node.Arguments, objectCreateExpression.Arguments))
                {
                    return null;
                }

                if (!node.Initializer.IsNull)
                {
                    // Object and collection initializers are represented as
                    // ArrayInitializerExpression, so that is the type expected back.
                    var initExpr = (ArrayInitializerExpression)node.Initializer.AcceptVisitor<AstNode>(this);
                    if (initExpr == null)
                    {
                        return null;
                    }
                    objectCreateExpression.Initializer = initExpr;
                }

                AstType astType = (AstType)node.Type.AcceptVisitor<AstNode>(this);
                if (astType == null)
                {
                    return null;
                }
                objectCreateExpression.Type = astType;

                // The constructor reference goes to the collector only after arguments,
                // initializer and type have all cloned.
                MemberReference methodInfo = node.Annotation<MemberReference>();
                if (methodInfo != null)
                {
                    collector.AddMemberReference(methodInfo);
                }

                return objectCreateExpression;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitMemberType(MemberType node)
            {
                // A member type without a TypeReference annotation has nothing to hand to the
                // collector, so it fails before its target is visited.
                TypeReference type = node.Annotation<TypeReference>();
                if (type == null)
                {
                    return ReportError("/* type unknown */ " + node.ToString());
                }

                AstType target = (AstType)node.Target.AcceptVisitor<AstNode>(this);
                if (target == null)
                {
                    return null;
                }
                MemberType memberType = new MemberType(target, node.MemberName);
                if (!CloneCollection(node.TypeArguments, memberType.TypeArguments))
                {
                    return null;
                }
                collector.AddTypeReference(type);
                return memberType;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitSimpleType(SimpleType node)
            {
                // Simple types likewise need a TypeReference annotation, or the clone fails with a
                // message.
                TypeReference type = node.Annotation<TypeReference>();
                if (type == null)
                {
                    return ReportError(string.Format("Type was not found for SimpleType \"{0}", node.Identifier));
                }

                // Inside a lambda's parameter list, a type whose name begins with "<>" and has
                // exactly one simple type argument is dropped. The argument's type goes to the
                // collector and SimpleType.Null is returned, leaving the parameter untyped.
                // SimpleType.Null is not C# null, so CloneCollection keeps it, and
                // VisitParameterDeclaration accepts it because inLambdaParameters is set.
                if (inLambdaParameters && type.Name.StartsWith("<>"))
                {
                    if (node.TypeArguments.Count == 1)
                    {
                        var targ = node.TypeArguments.First();
                        if (targ is SimpleType)
                        {
                            type = ((SimpleType)targ).Annotation<TypeReference>();
                            if (type != null)
                            {
                                collector.AddTypeReference(type);
                            }
                            return SimpleType.Null;
                        }
                    }
                }

                // Otherwise the type is rebuilt from its identifier and type arguments, and its
                // reference goes to the collector only after the arguments succeed.
                SimpleType expr = new SimpleType(node.Identifier);
                if (!CloneCollection(node.TypeArguments, expr.TypeArguments))
                {
                    return null;
                }
                collector.AddTypeReference(type);
                return expr;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitTypeOfExpression(TypeOfExpression node)
            {
                // Only the operand type is cloned.
                AstType type = (AstType)node.Type.AcceptVisitor<AstNode>(this);
                if (type == null)
                {
                    return null;
                }
                return new TypeOfExpression(type);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitNamedExpression(NamedExpression node)
            {
                // The name is copied verbatim; only the value expression goes through the visitor.
                Expression expression = (Expression)node.Expression.AcceptVisitor<AstNode>(this);

                if (expression == null)
                {
                    return null;
                }

                MemberReference mr = node.Annotation<MemberReference>();
                if (mr != null)
                {
                    collector.AddMemberReference(mr);
                }

                NamedExpression namedExpression = new NamedExpression(node.Name, expression);
                return namedExpression;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitInvocationExpression(InvocationExpression node)
            {
                // Visiting the target first lets an inner member access or identifier collapse
                // into a marked partial name, which this call must complete.
                Expression target = (Expression)node.Target.AcceptVisitor<AstNode>(this);
                if ((target is IdentifierExpression targetIdentifer) && targetIdentifer.Annotation<UnresolvedNameMarker>() != null)
                {
                    // The call's return type decides. An inlinable result replaces the whole call,
                    // arguments included, with one registered identifier.
                    var mr = node.Annotation<MethodReference>();
                    if (mr != null && mr.ReturnType != null)
                    {
                        var typeRef = mr.ReturnType;
                        var memberName = targetIdentifer.Identifier;
                        if (IsInlinableType(typeRef))
                        {
                            RegisterUniqueName(ref memberName, typeRef, false, node);
                            return new IdentifierExpression(memberName);
                        }
                    }
                    // A marked target whose call has no usable return type, or a non-inlinable
                    // one, fails with this message.
                    ReportError(string.Format("Cannot use lone simple name \"{0}\" to reference a member. The type reference could not be found. ", node.ToString()));
                    target = null;
                }
                if (target == null)
                {
                    return null;
                }
                // A kept call clones its arguments in order and then hands its member reference to
                // the collector.
                InvocationExpression invocationExpression = new InvocationExpression();
                invocationExpression.Target = target;
                if (!CloneCollection(node.Arguments, invocationExpression.Arguments))
                {
                    return null;
                }

                var mr2 = node.Annotation<MemberReference>();
                if (mr2 != null)
                {
                    collector.AddMemberReference(mr2);
                }
                return invocationExpression;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitNullReferenceExpression(NullReferenceExpression node)
            {
                // The null literal has no children and is rebuilt directly.
                return new NullReferenceExpression();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitLambdaExpression(LambdaExpression node)
            {
                // The lambda gets its own level, so its parameters and body locals vanish when the
                // lambda has been cloned.
                var newScope = new NameScope();
                newScope.parent = scope;
                scope = newScope;

                LambdaExpression lambdaExpression = new LambdaExpression();
                // The previous flag value is saved and restored rather than reset to false.
                bool originalInLambdaParameters = inLambdaParameters;
                inLambdaParameters = true;

                // Parameters are declared in the new level before the body is cloned, so the body
                // sees them as bound.
                if (!CloneCollection(node.Parameters, lambdaExpression.Parameters))
                {
                    return null;
                }
                inLambdaParameters = originalInLambdaParameters;

                // The body may be an expression or a block; a null or Null result fails the
                // lambda.
                lambdaExpression.Body = node.Body.AcceptVisitor<AstNode>(this);
                if ((lambdaExpression.Body == null || lambdaExpression.Body.IsNull))
                {
                    return null;
                }
                // Pops the lambda's level only after the body has cloned.
                scope = scope.parent;
                return lambdaExpression;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitParameterDeclaration(ParameterDeclaration node)
            {
                ParameterDeclaration parameterDeclaration = new ParameterDeclaration();
                // The emitted name is sanitized, while the scope records the raw name.
                parameterDeclaration.Name = SanitizeIdentifier(node.Name);
                parameterDeclaration.Type = (AstType)node.Type.AcceptVisitor<AstNode>(this);
                // Outside lambda parameter lists, a written type must survive cloning. Inside them
                // a dropped type is allowed, which is how VisitSimpleType's SimpleType.Null gets
                // through.
                if (!inLambdaParameters && parameterDeclaration.Type.IsNull != node.Type.IsNull)
                {
                    return null;
                }
                scope.Declare(node.Name);
                return parameterDeclaration;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitAnonymousMethodExpression(AnonymousMethodExpression node)
            {
                // Same scoping as a lambda, but inLambdaParameters is not set here, so parameter
                // types follow the usual check in VisitParameterDeclaration.
                var newScope = new NameScope();
                newScope.parent = scope;
                scope = newScope;

                AnonymousMethodExpression anonymousMethodExpression = new AnonymousMethodExpression();
                anonymousMethodExpression.IsAsync = node.IsAsync;
                // HasParameterList is copied so 'delegate { }' stays distinct from 'delegate() {
                // }'.
                anonymousMethodExpression.HasParameterList = node.HasParameterList;
                if (!CloneCollection(node.Parameters, anonymousMethodExpression.Parameters))
                {
                    return null;
                }
                anonymousMethodExpression.Body = (BlockStatement)node.Body.AcceptVisitor<AstNode>(this);
                if (anonymousMethodExpression.Body == null || anonymousMethodExpression.Body.IsNull)
                {
                    return null;
                }
                scope = scope.parent;
                return anonymousMethodExpression;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitBlockStatement(BlockStatement node)
            {
                // Blocks open no level of their own, so their variables land in the nearest
                // lambda, anonymous method or query level. Declaring the same name in two sibling
                // blocks of one lambda therefore throws from NameScope.Declare.
                BlockStatement blockStatement = new BlockStatement();
                foreach (Statement item in node)
                {
                    Statement statement = (Statement)item.AcceptVisitor<AstNode>(this);
                    if (statement == null)
                    {
                        return null;
                    }
                    blockStatement.Add(statement);
                }
                return blockStatement;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitReturnStatement(ReturnStatement node)
            {
                // The returned expression is cloned and wrapped in a new statement.
                Expression expression = (Expression)node.Expression.AcceptVisitor<AstNode>(this);
                if (expression == null)
                {
                    return null;
                }
                return new ReturnStatement(expression);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitExpressionStatement(ExpressionStatement node)
            {
                // The wrapped expression decides success; the statement adds nothing of its own.
                Expression expression = (Expression)node.Expression.AcceptVisitor<AstNode>(this);
                if (expression == null)
                {
                    return null;
                }
                return new ExpressionStatement(expression);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitVariableDeclarationStatement(VariableDeclarationStatement node)
            {
                // The declared type is cloned before the variables, and each VariableInitializer
                // then declares its own name at the current level.
                AstType astType = (AstType)node.Type.AcceptVisitor<AstNode>(this);
                if (astType == null)
                {
                    return null;
                }
                VariableDeclarationStatement variableDeclarationStatement = new VariableDeclarationStatement();
                variableDeclarationStatement.Type = astType;
                variableDeclarationStatement.Modifiers = node.Modifiers;
                if (!CloneCollection(node.Variables, variableDeclarationStatement.Variables))
                {
                    return null;
                }
                return variableDeclarationStatement;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitAsExpression(AsExpression node)
            {
                // The operand is cloned before the target type, and both must succeed.
                Expression expression = (Expression)node.Expression.AcceptVisitor<AstNode>(this);
                if (expression == null)
                {
                    return null;
                }
                AstType type = (AstType)node.Type.AcceptVisitor<AstNode>(this);
                if (type == null)
                {
                    return null;
                }
                return new AsExpression(expression, type);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitCheckedExpression(CheckedExpression node)
            {
                // Only the inner expression is cloned; the checked context is kept by the new
                // wrapper.
                Expression expression = (Expression)node.Expression.AcceptVisitor<AstNode>(this);
                if (expression == null)
                {
                    return null;
                }
                return new CheckedExpression(expression);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override AstNode VisitUncheckedExpression(UncheckedExpression node)
            {
                // Same as the checked form: clone the inner expression and rewrap it.
                Expression expression = (Expression)node.Expression.AcceptVisitor<AstNode>(this);
                if (expression == null)
                {
                    return null;
                }
                return new UncheckedExpression(expression);
            }

            /// <summary>
            /// Expands the nodes the collector holds for a name by cloning each with this visitor,
            /// returning true only if there were any and every one cloned. The clones are thrown
            /// away; what is kept is whatever the nested visits handed to the collector.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private bool TryVisitPendingNodes(string name)
            {
                // With no pending nodes for the name the result is false and nothing else changes.
                bool flag = collector.HasUnvisitedNodes(name);
                if (flag)
                {
                    bool wasExpanding = this.isExpanding;
                    this.isExpanding = true;
                    ReferenceCollector savedCollector = collector;
                    if (!wasExpanding)
                    {
                        // The outermost expansion works on collector.Clone(), while nested ones
                        // reuse it because isExpanding is already set. The finally block puts the
                        // saved collector back, so whatever the nested visits hand over goes to
                        // the clone, not to the instance the caller holds.
                        collector = collector.Clone();
                    }
                    try
                    {
                        foreach (AstNode pendingNode in collector.EnumerateNodes(name))
                        {
                            // Each node is marked before it is visited, so by the time a nested
                            // lookup of the same name runs, this node is already marked.
                            collector.MarkVisited(pendingNode);
                            NameScope savedScope = scope;
                            // Each pending node is cloned against an empty level with no parent,
                            // so names bound at the current position do not count as bound inside
                            // it. The previous scope is restored even if the visit throws.
                            scope = new NameScope();
                            try
                            {
                                if (pendingNode.AcceptVisitor<AstNode>(this) != null)
                                {
                                    continue;
                                }
                                // The first failing node ends the loop and makes the result false.
                                flag = false;
                                break;
                            }
                            finally
                            {
                                scope = savedScope;
                            }
                        }
                    }
                    finally
                    {
                        collector = savedCollector;
                        this.isExpanding = wasExpanding;
                    }
                }
                return flag;
            }

            /// <summary>
            /// Decides whether a value can be captured as one named entry. It can when the type is
            /// simple, a recognised query provider, or a single-item collection, as judged by the
            /// two helper classes.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private static bool IsInlinableType(TypeReference type)
            {
                return TypeReferenceHelper.IsSimpleType(type) || QueryProviderResolver.IsKnownQueryProvider(type) || TypeReferenceHelper.IsSingleItemCollection(type);
            }

            /// <summary>
            /// Sanitizes the name, then probes name, name1, name2 and so on against the collector's
            /// entries. A slot holding the same type is reused and false returned; the first free
            /// slot gets a new entry and true is returned. For example, with x taken by another
            /// type, a new x is registered as x1. The suffix is always appended to the base name,
            /// giving x2 rather than x12.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private bool RegisterUniqueName(ref string name, TypeReference type, bool inferred = false, AstNode node = null)
            {
                int suffix = 1;
                name = SanitizeIdentifier(name);
                string candidate = name;
                while (true)
                {
                    TypeReference existing = collector.FindEntryType(candidate);
                    if (existing == null)
                    {
                        break;
                    }
                    // TypeReference does not overload ==, so this is a reference comparison; two
                    // distinct objects for one type count as different and get separate entries.
                    if (existing == type)
                    {
                        name = candidate;
                        return false;
                    }
                    candidate = name + suffix++;
                }
                // The ref name is set after the entry is added, so the caller's identifier matches
                // the collector's key.
                collector.AddEntry(candidate, type, inferred, node);
                name = candidate;
                return true;
            }

            /// <summary>
            /// Gives the value type of an annotated member access: property type, field type or
            /// method return type. Any other member kind, or no annotation, yields null, which
            /// keeps the access from being inlined.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private static TypeReference GetMemberType(MemberReferenceExpression expression)
            {
                MemberReference memberReference = expression.Annotation<MemberReference>();
                if (memberReference == null)
                {
                    return null;
                }

                if (memberReference is PropertyReference pr)
                {
                    return pr.PropertyType;
                }

                if (memberReference is FieldReference fr)
                {
                    return fr.FieldType;
                }
                if (memberReference is MethodReference mr)
                {
                    return mr.ReturnType;
                }
                return null;
            }

            /// <summary>
            /// Clones each child in order into dst and stops at the first null, returning false.
            /// dst may then hold a partial list, which callers drop by returning null themselves.
            /// An empty source succeeds without adding anything.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private bool CloneCollection<TNode>(AstNodeCollection<TNode> src, AstNodeCollection<TNode> dst) where TNode : AstNode
            {
                foreach (TNode item in src)
                {
                    TNode val = (TNode)item.AcceptVisitor<AstNode>(this);
                    if (val == null)
                    {
                        return false;
                    }
                    dst.Add(val);
                }
                return true;
            }

            /// <summary>
            /// Writes a non-empty message to the collector's output and returns null, so a failing
            /// visitor can return its result directly.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private AstNode ReportError(string message)
            {
                if (!string.IsNullOrEmpty(message))
                {
                    collector.AppendOutputLine(message);
                }
                return null;
            }

            #region Nested types

            /// <summary>
            /// Single shared annotation object; only its presence on an IdentifierExpression
            /// matters, and it is found by type through Annotation&lt;UnresolvedNameMarker&gt;().
            /// The private constructor leaves Instance as the only one.
            /// </summary>
            private sealed class UnresolvedNameMarker
            {
                internal static UnresolvedNameMarker Instance;

                [MethodImpl(MethodImplOptions.NoInlining)]
                private UnresolvedNameMarker()
                {
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                static UnresolvedNameMarker()
                {
                    Instance = new UnresolvedNameMarker();
                }
            }

            /// <summary>
            /// One level of bound names, linked to the enclosing level through parent. Lookups
            /// search outward, while Declare and Undeclare touch only this level.
            /// </summary>
            private sealed class NameScope
            {
                internal HashSet<string> declaredNames;
                internal NameScope parent;

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal void Declare(string name)
                {
                    // A name already declared at this level throws InvalidOperationException. The
                    // same name at a parent level is allowed, so an inner lambda may shadow an
                    // outer one.
                    if (!declaredNames.Add(name))
                    {
                        throw new InvalidOperationException(string.Format("Annotated Value Already Exists: \"{0}\".", name));
                    }
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal void Undeclare(string name)
                {
                    // Removing an absent name does nothing, and parent levels are never touched.
                    declaredNames.Remove(name);
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                internal bool IsDeclared(string name)
                {
                    // Walks from this level to the root, so a name bound in any enclosing lambda,
                    // anonymous method or query counts as declared.
                    for (NameScope current = this; current != null; current = current.parent)
                    {
                        if (current.declaredNames.Contains(name))
                        {
                            return true;
                        }
                    }
                    return false;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public NameScope()
                {
                    declaredNames = new HashSet<string>();
                }
            }

            #endregion
        }

        /// <summary>
        /// Replaces every '&lt;', '&gt;' and '$' with '_' and leaves other characters, dots
        /// included, as they are; for example "&lt;x&gt;5__1" becomes "_x_5__1". A null identifier
        /// throws NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string SanitizeIdentifier(string identifier)
        {
            return identifier.Replace('<', '_').Replace('>', '_').Replace('$', '_');
        }
    }
}
