using System;
using System.Collections.Generic;
using Mono.Cecil;
using ICSharpCode.Decompiler.Ast;
using System.Runtime.CompilerServices;
using ICSharpCode.NRefactory.CSharp;
using System.Linq;
namespace AstRewriting
{
	static class AstRewriter
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static AstNode Rewrite(AstNode node, RewriteContext context)
		{
			// A new AstCloner is created for each call, so scope, isNested and inLambdaParameters
			// start empty and nothing carries over between rewrites.
			return new AstCloner(context).RewriteNode(node);
		}
		/// <summary>
		/// Overrides return the rebuilt node, or null to signal failure. Node kinds with no
		/// override here fall to the NRefactory base visitor, which returns the default value
		/// (null), so they also fail the rewrite.
		/// </summary>
		sealed class AstCloner : DepthFirstAstVisitor<AstNode>
		{
			/// <summary>
			/// Innermost name scope. Query, lambda and anonymous-method visitors push a nested
			/// scope and pop it again once their children are copied.
			/// </summary>
			NameScope scope;
            RewriteContext context;
			/// <summary>
			/// True while RewriteDependentNodes is running. Calls nested inside it keep the context
			/// that the outermost call switched to.
			/// </summary>
			bool isNested;
			/// <summary>
			/// Set only while lambda parameters are being copied. In that state VisitSimpleType may
			/// drop a Nullable type, and VisitParameterDeclaration accepts the missing type that
			/// results.
			/// </summary>
			bool inLambdaParameters;
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal AstCloner(RewriteContext context)
			{
				scope = new NameScope();
				this.context = context;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal AstNode RewriteNode(AstNode node)
			{
				// A null result means some visitor below failed and may already have reported why.
				node = node.AcceptVisitor<AstNode>(this);
				// When the visitor fails and context.mwUCoHuPh() returns false, a generic message
				// is passed to the context so the failure is not silent.
				if (node == null && !context.mwUCoHuPh())
					context.zy1hZWtMd("unknown error while transforming query expression");
				return node;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitQueryExpression(QueryExpression query)
			{
				// Range variables declared by the clauses go into this nested scope, so they are
				// visible to later clauses and inner lambdas but not after the query ends.
				NameScope nested = new NameScope();
				nested.Parent = scope;
				scope = nested;

				QueryExpression result = new QueryExpression();
				// Clauses are copied in source order, which matters: each from, let, join or into
				// clause declares its name before the clauses that follow it are visited.
				if (!CopyNodes(query.Clauses, result.Clauses))
					return null;

				scope = scope.Parent;
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitQueryContinuationClause(QueryContinuationClause clause)
			{
				// The query before `into` is copied first, inside its own nested scope. Only the
				// continuation identifier is declared in the current scope afterwards.
				QueryExpression preceding = (QueryExpression)clause.PrecedingQuery.AcceptVisitor(this);
				if (preceding == null)
					return null;
				QueryContinuationClause result = new QueryContinuationClause();
				result.PrecedingQuery = preceding;
				// The emitted name is sanitized, but the scope stores the original name.
				// VisitIdentifierExpression looks up the original and sanitizes it again, so both
				// forms match.
				result.Identifier = SanitizeName(clause.Identifier);
				// Declare throws InvalidOperationException if the same name is already declared at
				// this scope level.
				scope.Declare(clause.Identifier);
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitQueryLetClause(QueryLetClause clause)
			{
				// The let expression is visited before the identifier is declared, so the
				// expression cannot see its own name.
				Expression expression = (Expression)clause.Expression.AcceptVisitor(this);
				if (expression == null)
					return null;
				QueryLetClause result = new QueryLetClause();
				result.Identifier = SanitizeName(clause.Identifier);
				result.Expression = expression;
				scope.Declare(clause.Identifier);
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitQueryFromClause(QueryFromClause clause)
			{
				// The source expression is copied before the range variable is declared, so `from
				// x in x.Items` resolves the inner `x` through the context, not through the scope.
				Expression expression = (Expression)clause.Expression.AcceptVisitor(this);
				if (expression == null)
					return null;
				scope.Declare(clause.Identifier);
				return new QueryFromClause() {
					Expression = expression,
					Identifier = SanitizeName(clause.Identifier)
				};
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitQueryWhereClause(QueryWhereClause clause)
			{
				Expression condition = (Expression)clause.Condition.AcceptVisitor(this);
				if (condition == null)
					return null;
				return new QueryWhereClause() {
					Condition = condition
				};
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitQueryGroupClause(QueryGroupClause clause)
			{
				// Projection is copied before key. If either fails, the other's copy is discarded.
				Expression projection = (Expression)clause.Projection.AcceptVisitor(this);
				if (projection == null)
					return null;
				Expression key = (Expression)clause.Key.AcceptVisitor(this);
				if (key == null)
					return null;
				return new QueryGroupClause() {
					Projection = projection,
					Key = key
				};
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitQueryOrderClause(QueryOrderClause clause)
			{
				QueryOrderClause result = new QueryOrderClause();
				if (!CopyNodes(clause.Orderings, result.Orderings))
					return null;
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitQueryJoinClause(QueryJoinClause clause)
			{
				// The join variable is declared before the in, on and equals expressions are
				// visited, so all three see it as an in-scope name.
				scope.Declare(clause.JoinIdentifier);
				Expression inExpression = (Expression)clause.InExpression.AcceptVisitor(this);
				if (inExpression == null)
					return null;
				Expression onExpression = (Expression)clause.OnExpression.AcceptVisitor(this);
				if (onExpression == null)
					return null;
				Expression equalsExpression = (Expression)clause.EqualsExpression.AcceptVisitor(this);
				if (equalsExpression == null)
					return null;
				QueryJoinClause result = new QueryJoinClause() {
					JoinIdentifier = SanitizeName(clause.JoinIdentifier),
					InExpression = inExpression,
					OnExpression = onExpression,
					EqualsExpression = equalsExpression,
					IntoIdentifier = SanitizeName(clause.IntoIdentifier)
				};
				// For a group join (`into` present), later clauses can use only the into name. The
				// join variable is therefore removed from the scope and replaced by the into name.
				if (result.IsGroupJoin)
				{
					scope.Declare(clause.IntoIdentifier);
					scope.Undeclare(clause.JoinIdentifier);
				}
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitQueryOrdering(QueryOrdering ordering)
			{
				Expression expression = (Expression)ordering.Expression.AcceptVisitor(this);
				if (expression == null)
					return null;
				return new QueryOrdering() {
					Expression = expression,
					Direction = ordering.Direction
				};
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitQuerySelectClause(QuerySelectClause clause)
			{
				Expression expression = (Expression)clause.Expression.AcceptVisitor(this);
				if (expression == null)
					return null;
				return new QuerySelectClause() {
					Expression = expression
				};
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitPrimitiveType(PrimitiveType primitiveType)
			{
				// Keyword types need no lookup; only the keyword is copied.
				return new PrimitiveType(primitiveType.Keyword);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitAssignmentExpression(AssignmentExpression assignment)
			{
				Expression left;
				// A plain identifier on the left of an assignment is copied as written. It skips
				// the scope lookup, the capture handling and the renaming that
				// VisitIdentifierExpression would apply.
				IdentifierExpression identifier = assignment.Left as IdentifierExpression;
				if (identifier != null)
				{
					left = new IdentifierExpression(identifier.Identifier);
				}
				else
				{
					// Any other left side, such as a member access or indexer, goes through the
					// normal visitors.
					left = (Expression)assignment.Left.AcceptVisitor(this);
				}
				if (left == null)
					return null;
				Expression right = (Expression)assignment.Right.AcceptVisitor(this);
				if (right == null)
					return null;
				return new AssignmentExpression(left, assignment.Operator, right);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitComposedType(ComposedType composedType)
			{
				// The base type is copied first. The nullable flag and pointer rank are plain
				// values; the array specifiers are copied as nodes.
				AstType baseType = (AstType)composedType.BaseType.AcceptVisitor(this);
				if (baseType == null)
					return null;
				ComposedType result = new ComposedType();
				result.BaseType = baseType;
				result.HasNullableSpecifier = composedType.HasNullableSpecifier;
				result.PointerRank = composedType.PointerRank;
				if (!CopyNodes(composedType.ArraySpecifiers, result.ArraySpecifiers))
					return null;
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitDefaultValueExpression(DefaultValueExpression defaultValue)
			{
				AstType type = (AstType)defaultValue.Type.AcceptVisitor(this);
				if (type == null)
					return null;
				return new DefaultValueExpression(type);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitCastExpression(CastExpression cast)
			{
				AstType type = (AstType)cast.Type.AcceptVisitor(this);
				if (type == null)
					return null;
				Expression expression = (Expression)cast.Expression.AcceptVisitor(this);
				if (expression == null)
					return null;
				return new CastExpression(type, expression);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitVariableInitializer(VariableInitializer variable)
			{
				// An absent initializer is not visited; it is represented by Expression.Null. The
				// check below rejects a case where a real initializer was copied to a null node,
				// or the reverse.
				Expression initializer = variable.Initializer.IsNull ? Expression.Null : (Expression)variable.Initializer.AcceptVisitor(this);
				if (initializer == null || initializer.IsNull != variable.Initializer.IsNull)
				{
					return null;
				}
				// The variable is declared only after its initializer is copied, so a reference to
				// itself inside the initializer is not treated as in scope.
				scope.Declare(variable.Name);
				return new VariableInitializer(variable.Name, initializer);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitArrayCreateExpression(ArrayCreateExpression arrayCreate)
			{
				// A missing initializer is itself a null node, and visiting it can yield null.
				// That is accepted only when the original initializer was absent; otherwise it
				// counts as a failure.
				ArrayInitializerExpression initializer = (ArrayInitializerExpression)arrayCreate.Initializer.AcceptVisitor(this);
				if (initializer == null) {
					if (arrayCreate.Initializer.IsNull)
						initializer = ArrayInitializerExpression.Null;
					else
						return null;
				}
				ArrayCreateExpression result = new ArrayCreateExpression();
				// The element type follows the same rule as the initializer: a null result is
				// accepted only for an absent type, for example `new[] { 1, 2 }`.
				AstType type = (AstType)arrayCreate.Type.AcceptVisitor(this);
				if (type == null) {
					if (arrayCreate.Type.IsNull)
						type = AstType.Null;
					else
						return null;
				}
				result.Type = type;
				result.Initializer = initializer;
				if (!CopyNodes(arrayCreate.AdditionalArraySpecifiers, result.AdditionalArraySpecifiers))
					return null;
				if (!CopyNodes(arrayCreate.Arguments, result.Arguments))
					return null;
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitArrayInitializerExpression(ArrayInitializerExpression arrayInitializer)
			{
				ArrayInitializerExpression result = new ArrayInitializerExpression();
				if (!CopyNodes(arrayInitializer.Elements, result.Elements))
					return null;
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitArraySpecifier(ArraySpecifier arraySpecifier)
			{
				// Only the dimension count is copied; there is nothing inside to resolve.
				return new ArraySpecifier(arraySpecifier.Dimensions);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitConditionalExpression(ConditionalExpression conditional)
			{
				// Condition, true branch and false branch are copied in order, and the first null
				// aborts the copy.
				Expression condition = (Expression)conditional.Condition.AcceptVisitor(this);
				if (condition == null)
					return null;
				Expression trueExpression = (Expression)conditional.TrueExpression.AcceptVisitor(this);
				if (trueExpression == null)
					return null;
				Expression falseExpression = (Expression)conditional.FalseExpression.AcceptVisitor(this);
				if (falseExpression == null)
					return null;
				return new ConditionalExpression(condition, trueExpression, falseExpression);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitBinaryOperatorExpression(BinaryOperatorExpression binary)
			{
				// The left operand is copied before the right one. The operator is copied as a
				// plain value.
				Expression left = (Expression)binary.Left.AcceptVisitor(this);
				if (left == null)
					return null;
				Expression right = (Expression)binary.Right.AcceptVisitor(this);
				if (right == null)
					return null;
				return new BinaryOperatorExpression(left, binary.Operator, right);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitUnaryOperatorExpression(UnaryOperatorExpression unary)
			{
				Expression operand = (Expression)unary.Expression.AcceptVisitor(this);
				if (operand == null)
					return null;
				return new UnaryOperatorExpression() {
					Operator = unary.Operator,
					Expression = operand
				};
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitMemberReferenceExpression(MemberReferenceExpression memberReference)
			{
				// The target is copied first, because its result decides how this member access is
				// treated. An IdentifierExpression carrying MemberNameMarker means the target was
				// a name that could not be resolved locally, so this member extends that name.
				Expression target = (Expression)memberReference.Target.AcceptVisitor(this);
				string name = "";
				bool isCaptured = false;

				IdentifierExpression identifier = target as IdentifierExpression;
				if (identifier != null)
				{
					// The marker's text is used as a prefix. For example, a marker "a" followed by
					// member "B" builds the name "a.B".
					if (isCaptured = identifier.Annotation<MemberNameMarker>() != null)
					{
						name = identifier.Identifier;
					}
				}
				else if (target is ThisReferenceExpression || target is BaseReferenceExpression)
				{
					// Members reached through this or base are always captured. Their name starts
					// with just the member name.
					isCaptured = true;
				}
				else if (target is TypeReferenceExpression)
				{
					// For a static access through a type, a method annotation (found on this node
					// or on the invocation around it) means the call is copied as written and is
					// not captured.
					MethodReference method = memberReference.Annotation<MethodReference>();
					if (method == null && memberReference.Parent is InvocationExpression)
						method = memberReference.Parent.Annotation<MethodReference>();
					if (method == null)
					{
						FieldReference field = memberReference.Annotation<FieldReference>();
						if (field != null)
						{
							FieldDefinition fieldDefinition = field.Resolve();
							// Fields of enum types and readonly fields keep their annotation and
							// are copied as written. Any other static field clears it and is
							// captured, as is a member that has neither a method nor a field
							// annotation.
							if (!fieldDefinition.DeclaringType.IsEnum && !fieldDefinition.IsInitOnly)
							{
								field = null;
							}
						}
						isCaptured = field == null;
					}
				}

				if (isCaptured)
				{
					if (!string.IsNullOrEmpty(name)) name += ".";
					name += memberReference.MemberName;
					TypeReference memberType = GetMemberType(memberReference);
					// If the member's type passes IsTrackedType, the whole access is replaced by a
					// variable registered on the context. DeclareVariable may rename it, for
					// example "a.B" becomes "a.B1" on a clash.
					if (memberType != null && IsTrackedType(memberType))
					{
						DeclareVariable(ref name, memberType, false, memberReference);
						return new IdentifierExpression(name);
					}
					else if (memberReference.Parent is MemberReferenceExpression || memberReference.Parent is InvocationExpression)
					{
						var newId = new IdentifierExpression(name);
						newId.AddAnnotation(MemberNameMarker.Instance);
						return newId;
					}
					else
					{
						// A captured member that is neither tracked nor followed by another access
						// or call cannot be mapped to a variable, so the copy fails.
						Fail("unable to locate local variable/field name for " + memberReference.ToString());
						target = null;
					}
				}

				if (target == null)
					return null;
				// Members that are copied normally are reported to the context through yKkWJTeNE
				// before the new node is built.
				MemberReference member = memberReference.Annotation<MemberReference>();
				if (member != null)
				{
					context.yKkWJTeNE(member);
				}
				MemberReferenceExpression result = new MemberReferenceExpression();
				result.Target = target;
				result.MemberName = memberReference.MemberName;
				// Generic type arguments on the member are copied too, and each must resolve.
				if (!CopyNodes(memberReference.TypeArguments, result.TypeArguments))
					return null;
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitTypeReferenceExpression(TypeReferenceExpression typeReference)
			{
				// The referenced type is copied through the type visitors, which also record its
				// type reference.
				AstType type = (AstType)typeReference.Type.AcceptVisitor(this);
				if (type == null)
					return null;
				return new TypeReferenceExpression(type);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitThisReferenceExpression(ThisReferenceExpression thisReference)
			{
				TypeInformation typeInfo = thisReference.Annotation<TypeInformation>();
				// If the inferred type of `this` passes eTGG24tC2o, `this` is replaced by a
				// variable registered on the context. It is named "this", or "this1", "this2" and
				// so on when that name is taken by another type.
				if (typeInfo != null && typeInfo.InferredType != null && TypePredicates.eTGG24tC2o(typeInfo.InferredType))
				{
					string name = "this";
					DeclareVariable(ref name, typeInfo.InferredType, false, thisReference);
					return new IdentifierExpression(name);
				}

				// Otherwise the reference stays a plain `this`.
				return new ThisReferenceExpression();

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitBaseReferenceExpression(BaseReferenceExpression baseReference)
			{
				// Base references are copied unchanged.
				return new BaseReferenceExpression();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitIdentifierExpression(IdentifierExpression identifier)
			{
				string name = identifier.Identifier;
				// Names declared by the surrounding query or lambda are copied as they are. Any
				// other name must be resolved through the context.
				if (!scope.IsDeclared(name))
				{
					// A null type means the context does not know the name, so the identifier
					// fails.
					TypeReference type = context.CCq8pvwLo(name);
					if (type != null)
					{
						// Types passing eTGG24tC2o become context variables directly, without the
						// dependency pass.
						if (TypePredicates.eTGG24tC2o(type))
						{
							DeclareVariable(ref name, type, false, identifier);
						}
						else
						{
							// This runs before the type checks below, so dependent nodes are
							// rewritten even when the name is then left unresolved.
							bool hasDependencies = RewriteDependentNodes(name);
							// Types passing either TypeKindHelpers check, or names whose dependent
							// nodes were rewritten successfully, become context variables. Their
							// dependency flag is passed to DeclareVariable.
							if (TypeKindHelpers.ViUSSAErm(type) || TypeKindHelpers.UHIrrmyOL(type))
							{
								DeclareVariable(ref name, type, hasDependencies, identifier);
							}
							else if (hasDependencies)
							{
								DeclareVariable(ref name, type, hasDependencies, identifier);
							}
							else
							{
								// An unresolved name used as a member target is marked and handed
								// up, so VisitMemberReferenceExpression can combine it with the
								// member name.
								if (identifier.Parent is MemberReferenceExpression)
								{
									var newId = new IdentifierExpression(name);
									newId.AddAnnotation(MemberNameMarker.Instance);
									return newId;
								}
								else
									return Fail(string.Format("Variable '{0}'({1}) wasn't found in scope", name, type.FullName));
							}
						}
					}
					else
						return Fail(string.Format("variable {0} wasn't found", name));
				}
				else
				{
					// Scope names are stored unsanitized. The emitted identifier replaces angle
					// brackets and dollar signs, matching the renaming done at the declaration
					// site.
					name = SanitizeName(name);
				}
				TypeInformation typeInfo = identifier.Annotation<TypeInformation>();
				if (typeInfo != null && typeInfo.InferredType != null)
				{
					// The inferred type of every identifier that is kept, whether resolved or in
					// scope, is passed to the context.
					context.U33dnXxku(typeInfo.InferredType);
				}
				return new IdentifierExpression(name);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitPrimitiveExpression(PrimitiveExpression primitive)
			{
				// Literal values, including null and strings, are copied by value.
				return new PrimitiveExpression(primitive.Value);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitAnonymousTypeCreateExpression(AnonymousTypeCreateExpression anonymousType)
			{
				AnonymousTypeCreateExpression result = new AnonymousTypeCreateExpression();
				// Anonymous-type members are usually named or identifier expressions, so each is
				// resolved by its own visitor.
				if (!CopyNodes(anonymousType.Initializers, result.Initializers))
					return null;
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitIndexerExpression(IndexerExpression indexer)
			{
				// The target is copied first, then each index argument; the first failure aborts
				// the copy.
				Expression target = (Expression)indexer.Target.AcceptVisitor(this);
				if (target == null)
					return null;
				IndexerExpression result = new IndexerExpression();
				if (!CopyNodes(indexer.Arguments, result.Arguments))
					return null;
				result.Target = target;
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitObjectCreateExpression(ObjectCreateExpression objectCreate)
			{
				ObjectCreateExpression result = new ObjectCreateExpression();
				// Constructor arguments are copied first. The optional initializer is visited only
				// when present, because visiting a null node would look like a failure.
				if (!CopyNodes(objectCreate.Arguments, result.Arguments))
					return null;
				if (!objectCreate.Initializer.IsNull) {
					ArrayInitializerExpression initializer = (ArrayInitializerExpression)objectCreate.Initializer.AcceptVisitor(this);
					if (initializer == null)
						return null;
					result.Initializer = initializer;
				}
				// The created type is resolved last and must carry its type reference. The
				// constructor annotation, if any, is then reported to the context.
				AstType type = (AstType)objectCreate.Type.AcceptVisitor(this);
				if (type == null)
					return null;
				result.Type = type;
				MemberReference member = objectCreate.Annotation<MemberReference>();
				if (member != null)
				{
					context.yKkWJTeNE(member);
				}
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitMemberType(MemberType memberType)
			{
				// ignores memberType.IsDoubleColon
				TypeReference typeReference = memberType.Annotation<TypeReference>();

				// A member type without a Cecil TypeReference annotation cannot be reported to the
				// context, so it is treated as an error.
				if (typeReference == null)
				{
					return Fail("can't locate type reference in MemberType " + memberType.ToString());
				}
				AstType target = (AstType)memberType.Target.AcceptVisitor(this);
				if (target == null)
					return null;
				MemberType result = new MemberType(target, memberType.MemberName);
				if (!CopyNodes(memberType.TypeArguments, result.TypeArguments))
					return null;
				// The type reference is reported only after the target and type arguments have
				// been copied successfully.
				context.U33dnXxku(typeReference);
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitSimpleType(SimpleType simpleType)
			{
				TypeReference typeReference = simpleType.Annotation<TypeReference>();

				// Every simple type must carry a TypeReference annotation, or the copy fails with
				// the type's name.
				if (typeReference == null)
				{
					return Fail(string.Format("unable to find type reference for name '{0}'", simpleType.Identifier));
				}

				if (inLambdaParameters)
				{
					// special handling of Nullable<>
					if (typeReference.Name.StartsWith("Nullable") && simpleType.TypeArguments.Count == 1)
					{
						AstType argument = simpleType.TypeArguments.First();
						if (argument is SimpleType)
						{
							typeReference = ((SimpleType)argument).Annotation<TypeReference>();
							if (typeReference != null)
							{
								context.U33dnXxku(typeReference);
							}

							return SimpleType.Null;
						}
					}
				}

				// In all other cases the name and type arguments are copied, and the type
				// reference is reported.
				SimpleType result = new SimpleType(simpleType.Identifier);
				if (!CopyNodes(simpleType.TypeArguments, result.TypeArguments))
					return null;
				context.U33dnXxku(typeReference);
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitTypeOfExpression(TypeOfExpression typeOf)
			{
				// The type inside typeof is copied through the type visitors, which report its
				// type reference.
				AstType type = (AstType)typeOf.Type.AcceptVisitor(this);
				if (type == null)
					return null;
				return new TypeOfExpression(type);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitNamedExpression(NamedExpression named)
			{
				// The value is copied first. The member that the name binds to, if annotated, is
				// then reported through yKkWJTeNE.
				Expression expression = (Expression)named.Expression.AcceptVisitor(this);
				if (expression == null)
					return null;

				MemberReference member = named.Annotation<MemberReference>();
				if (member != null)
				{
					context.yKkWJTeNE(member);
				}

				return new NamedExpression(named.Name, expression);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitInvocationExpression(InvocationExpression invocation)
			{
				// If the target comes back as a marked name, the call is part of a captured member
				// chain. It can only be replaced by a variable when the called method's return
				// type passes IsTrackedType.
				Expression target = (Expression)invocation.Target.AcceptVisitor(this);
				IdentifierExpression identifier = target as IdentifierExpression;
				if (identifier != null && identifier.Annotation<MemberNameMarker>() != null)
				{
					MethodReference method = invocation.Annotation<MethodReference>();
					if (method != null && method.ReturnType != null)
					{
						TypeReference returnType = method.ReturnType;
						string name = identifier.Identifier;
						if (IsTrackedType(returnType))
						{
							// The name is the one built for the chain by
							// VisitMemberReferenceExpression. If it is already registered with the
							// same type, DeclareVariable reuses it unchanged.
							DeclareVariable(ref name, returnType, false, invocation);
							return new IdentifierExpression(name);
						}
					}

					// A marked call whose return type is unknown or not tracked cannot be
					// resolved, so the copy fails.
					Fail(string.Format("can't locate local variable '{0}'", invocation.ToString()));

					target = null;
				}
				if (target == null)
					return null;
				InvocationExpression result = new InvocationExpression();
				result.Target = target;
				// Arguments are copied after the target. The method annotation is reported only
				// when the whole call has been copied.
				if (!CopyNodes(invocation.Arguments, result.Arguments))
					return null;
				MemberReference member = invocation.Annotation<MemberReference>();
				if (member != null)
				{
					context.yKkWJTeNE(member);
				}
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitNullReferenceExpression(NullReferenceExpression nullReference)
			{
				// Null literals are copied as they are.
				return new NullReferenceExpression();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitLambdaExpression(LambdaExpression lambda)
			{
				// Lambda parameters are declared in this nested scope, so the body sees them and
				// code after the lambda does not.
				NameScope nested = new NameScope();
				nested.Parent = scope;
				scope = nested;

				LambdaExpression result = new LambdaExpression();
				// The previous flag is saved so that a lambda nested inside parameter copying gets
				// its flag back afterwards. The body is visited with the outer value, not inside
				// parameter mode.
				bool wasInLambdaParameters = inLambdaParameters;
				inLambdaParameters = true;
				if (!CopyNodes(lambda.Parameters, result.Parameters))
					return null;
				inLambdaParameters = wasInLambdaParameters;
				result.Body = lambda.Body.AcceptVisitor(this);
				// A body that fails, or that copies to a null node, fails the whole lambda.
				if (result.Body == null || result.Body.IsNull)
					return null;

				scope = scope.Parent;
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitParameterDeclaration(ParameterDeclaration parameter)
			{
				ParameterDeclaration result = new ParameterDeclaration();
				// The name is sanitized for output, but the original is what gets declared in the
				// scope.
				result.Name = SanitizeName(parameter.Name);
				result.Type = (AstType)parameter.Type.AcceptVisitor(this);
				// Outside lambda parameters a null copied type means failure. Inside them a
				// dropped type, such as a removed Nullable, is allowed.
				if (!inLambdaParameters && result.Type.IsNull != parameter.Type.IsNull)
					return null;

				scope.Declare(parameter.Name);
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitAnonymousMethodExpression(AnonymousMethodExpression anonymousMethod)
			{
				// Anonymous methods get their own scope, just as lambdas do, so their parameters
				// stay local.
				NameScope nested = new NameScope();
				nested.Parent = scope;
				scope = nested;

				AnonymousMethodExpression result = new AnonymousMethodExpression();
				result.IsAsync = anonymousMethod.IsAsync;
				result.HasParameterList = anonymousMethod.HasParameterList;
				if (!CopyNodes(anonymousMethod.Parameters, result.Parameters))
					return null;
				// The body is always a block, and its result is cast back to BlockStatement.
				result.Body = (BlockStatement)anonymousMethod.Body.AcceptVisitor(this);
				if (result.Body == null || result.Body.IsNull)
					return null;

				scope = scope.Parent;
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitBlockStatement(BlockStatement block)
			{
				BlockStatement result = new BlockStatement();
				// Statements are copied in order, so variables declared earlier in the block are
				// in scope for later statements. The first failure discards the whole block.
				foreach (Statement statement in block)
				{
					Statement copy = (Statement)statement.AcceptVisitor(this);
					if (copy == null)
						return null;
					result.Add(copy);
				}
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitReturnStatement(ReturnStatement returnStatement)
			{
				// A `return;` without a value has a null expression node. Visiting that node
				// through the base visitor yields null, so only returns with a value can be
				// copied.
				Expression expression = (Expression)returnStatement.Expression.AcceptVisitor(this);
				if (expression == null)
					return null;
				return new ReturnStatement(expression);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitExpressionStatement(ExpressionStatement expressionStatement)
			{
				// The statement is kept only if its expression copies; it is rebuilt around the
				// new expression.
				Expression expression = (Expression)expressionStatement.Expression.AcceptVisitor(this);
				if (expression == null)
					return null;
				return new ExpressionStatement(expression);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitVariableDeclarationStatement(VariableDeclarationStatement declaration)
			{
				// The declared type is copied first, then each variable. VisitVariableInitializer
				// declares each name in the current scope.
				AstType type = (AstType)declaration.Type.AcceptVisitor(this);
				if (type == null)
					return null;
				VariableDeclarationStatement result = new VariableDeclarationStatement();
				result.Type = type;
				result.Modifiers = declaration.Modifiers;
				if (!CopyNodes(declaration.Variables, result.Variables))
					return null;
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitAsExpression(AsExpression asExpression)
			{
				// The operand is copied before the target type, and either failure aborts the
				// copy.
				Expression expression = (Expression)asExpression.Expression.AcceptVisitor(this);
				if (expression == null)
					return null;
				AstType type = (AstType)asExpression.Type.AcceptVisitor(this);
				if (type == null)
					return null;
				return new AsExpression(expression, type);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitCheckedExpression(CheckedExpression checkedExpression)
			{
				// The overflow-checking context is kept by rebuilding the same wrapper around the
				// copied operand.
				Expression expression = (Expression)checkedExpression.Expression.AcceptVisitor(this);
				if (expression == null)
					return null;
				return new CheckedExpression(expression);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override AstNode VisitUncheckedExpression(UncheckedExpression uncheckedExpression)
			{
				Expression expression = (Expression)uncheckedExpression.Expression.AcceptVisitor(this);
				if (expression == null)
					return null;
				return new UncheckedExpression(expression);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private bool RewriteDependentNodes(string name)
			{
				// Dependent nodes are rewritten only when context.eDJ4E3vOA(name) returns true.
				// Otherwise the result is false and nothing runs.
				bool result = context.eDJ4E3vOA(name);
				if (result)
				{
					bool wasNested = isNested;
					isNested = true;
					RewriteContext savedContext = context;
					// Only the outermost call switches to the context returned by APLmbbbKT.
					// Nested calls run inside that same switched context.
					if (!wasNested)
					{
						context = context.APLmbbbKT();
					}
					try
					{
						// Each dependent node is first passed to RtuiAH3fM. It is then visited in
						// a fresh empty scope, so names from the code currently being copied
						// cannot leak into it. The rebuilt node is only checked for null and is
						// then discarded.
						foreach (AstNode dependent in context.OtoN18Ag8(name))
						{
							context.RtuiAH3fM(dependent);
							NameScope savedScope = scope;
							scope = new NameScope();
							try
							{
								if (dependent.AcceptVisitor<AstNode>(this) == null)
								{
									// The first dependent that fails stops the loop and makes the
									// result false.
									result = false;
									break;
								}
							}
							finally
							{
								// The scope, context and isNested flag are restored in finally
								// blocks, so they are reset even if Declare throws partway
								// through.
								scope = savedScope;
							}
						}
					}
					finally
					{
						context = savedContext;
						isNested = wasNested;
					}
				}
				return result;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			static bool IsTrackedType(TypeReference type)
			{
				// Tracked means passing either TypeKindHelpers check or TypePredicates.eTGG24tC2o.
				// This decides whether a captured member or call result can become a context
				// variable.
				return TypeKindHelpers.ViUSSAErm(type) || TypePredicates.eTGG24tC2o(type) || TypeKindHelpers.UHIrrmyOL(type);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			bool DeclareVariable(ref string name, TypeReference type, bool hasDependencies = false, AstNode node = null)
			{
				int suffix = 1;
				// The name is sanitized first, and numeric suffixes are added to the sanitized
				// base. For example, "a<b>" becomes "a_b_", then "a_b_1", "a_b_2".
				name = SanitizeName(name);
				string candidate = name;
				while (true)
				{
					// A candidate is free when IJQMxoIdI returns null for it; a free name is
					// registered below.
					TypeReference existing = context.IJQMxoIdI(candidate);
					if (existing == null)
					{
						break;
					}
					// A candidate already bound to the same TypeReference instance (compared with
					// ==) is reused. Nothing is registered, and false is returned.
					if (existing == type)
					{
						name = candidate;
						return false;
					}
					candidate = name + (suffix++);
				}
				// The name is registered on the context together with the dependency flag and the
				// node that produced it, and true is returned.
				context.S98uqtMDo(candidate, type, hasDependencies, node);
				name = candidate;// if we have a conflict with a member of a current type
				// we rename this var with and add the number to the end of it's name
				// repeat while conflicts exist.
				return true;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			static TypeReference GetMemberType(MemberReferenceExpression memberReference)
			{
				TypeReference result = null;
				// Without a member annotation the type is unknown, and null is returned.
				// Properties yield their property type, fields their field type, and methods their
				// return type.
				MemberReference member = memberReference.Annotation<MemberReference>();
				if (member == null)
				{
					return result;
				}
				PropertyReference property = member as PropertyReference;
				if (property != null)
				{
					return property.PropertyType;
				}
				FieldReference field = member as FieldReference;
				if (field != null)
				{
					return field.FieldType;
				}
				MethodReference method = member as MethodReference;
				if (method != null)
				{
					return method.ReturnType;
				}
				return null;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			bool CopyNodes<T>(AstNodeCollection<T> source, AstNodeCollection<T> target) where T : AstNode
			{
				// The first item that fails to copy stops the loop. Copies already added stay in
				// the target, but every caller discards that target by returning null.
				foreach (T item in source)
				{
					T copy = (T)item.AcceptVisitor<AstNode>(this);
					if (copy == null)
					{
						return false;
					}
					target.Add(copy);
				}
				return true;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			AstNode Fail(string message)
			{
				// The message is reported only if it is non-empty. Null is returned so that
				// callers can write `return Fail(...)`.
				if (!string.IsNullOrEmpty(message))
					context.zy1hZWtMd(message);
				return null;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			static string SanitizeName(string name)
			{
				//this methods replaces unsupported characters with '_' equivalent
				//http://msdn.microsoft.com/en-us/library/aa664670.aspx
				return
					name.Replace('<', '_').
					Replace('>', '_').
					Replace('$', '_');
			}
			/// <summary>
			/// Singleton annotation that marks an IdentifierExpression as a member-chain name still
			/// to be resolved. Enclosing member-access and invocation visitors look for it.
			/// </summary>
			sealed class MemberNameMarker
			{
				internal static MemberNameMarker Instance = new MemberNameMarker();
			}
			/// <summary>
			/// One level of declared source names, linked to its parent level. Lookups walk up the
			/// chain, while declarations touch only this level.
			/// </summary>
			sealed class NameScope
			{
				internal HashSet<string> Names;
				internal NameScope Parent;

				[MethodImpl(MethodImplOptions.NoInlining)]
				internal void Declare(string name)
				{
					// Declaring a name that an outer level already has is allowed, so it shadows
					// the outer one. Declaring it twice at the same level throws.
					if (!Names.Add(name))
					{
						throw new InvalidOperationException(string.Format("Source name {0} is already defined in current scope", name));
					}
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				internal void Undeclare(string name)
				{
					// Removes the name from this level only, and does nothing if it is absent.
					Names.Remove(name);
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				internal bool IsDeclared(string name)
				{
					// Walks from this scope out to the root and stops at the first level that has
					// the name.
					for (NameScope current = this; current != null; current = current.Parent)
					{
						if (current.Names.Contains(name))
						{
							return true;
						}
					}
					return false;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				public NameScope()
				{
					Names = new HashSet<string>();
				}
			}
		}
	}
}
