/*
 * Expands a query node into an ExecutionBlock holding main and display code, local-variable
 * statements, using namespaces, query parameters and a query provider. Expand creates a
 * short-lived expander and calls Build. Build creates a flow context from the syntax tree and
 * clones the query through a ReferenceCollector that records the referenced types, members and
 * variables. ProcessVariables then sorts the collected variables: a provider-typed variable
 * resolves the provider, assigned variables have their assignments expanded recursively, and
 * scalar or single-item-collection variables become parameters. The flow context is disposed when
 * Build ends, before Expand reads the collector.
 */
using Mono.Cecil;
using System.Linq;
using System.Runtime.CompilerServices;
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using ICSharpCode.NRefactory.CSharp;
using CodeRendering;
using Devart.LinqInsight;
using Devart.LinqInsight.Implementation;
using TypeInference;
using DependencyAnalysis;
using ProviderResolution;
using CecilTypeUtilities;
using AstTransforms;

namespace QueryExpansion
{
	/// <summary>
	/// Each instance is used once: Build fills the fields and Dispose clears them, and because the
	/// constructor is private, Expand is the way to create and run one.
	/// </summary>
	internal sealed class QueryExpander : IDisposable
	{
		/// <summary>
		/// Built at the start of Build and disposed in its finally block, so it is only usable
		/// while Build and the methods it calls are running.
		/// </summary>
		private VariableTypeTracker _variableTracker;
		/// <summary>
		/// Records references and scope entries while nodes are cloned; CommitEntries supplies the
		/// variables that ProcessVariables classifies.
		/// </summary>
		private ReferenceCollector _collector;
		/// <summary>
		/// Passed unchanged to provider resolution, which also reports the app config path into the
		/// block.
		/// </summary>
		private Dictionary<string, string> _configFiles;
		private ExecutionBlock _block;
		/// <summary>
		/// May be null; every use checks both null and Enabled before evaluating anything.
		/// </summary>
		private IDebuggerIntegration _debugger;

		[MethodImpl(MethodImplOptions.NoInlining)]
		private QueryExpander(IDebuggerIntegration debugger, Dictionary<string, string> configFiles)
		{
			_configFiles = configFiles;
			_debugger = debugger;
			_block = new ExecutionBlock();
		}

		/// <summary>
		/// Only drops references; the flow context has already been disposed by Build, so nothing
		/// is released here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			_configFiles = null;
			_variableTracker = null;
			_collector = null;
			_block = null;
			_debugger = null;
		}

		/// <summary>
		/// The out lists are copied from the collector inside the using block, before Dispose nulls
		/// the field; the returned block lives on, because Dispose only clears the expander's
		/// reference to it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static ExecutionBlock Expand(IDebuggerIntegration debugger, KnownLanguages language, SyntaxTree syntaxTree, AstNode queryNode, TypeSystem typeSystem, Dictionary<string, string> configFiles, out List<TypeReference> typeReferences, out List<MemberReference> memberReferences)
		{
			using (QueryExpander expander = new QueryExpander(debugger, configFiles))
			{
				expander.Build(language, syntaxTree, queryNode, typeSystem);
				typeReferences = new List<TypeReference>(expander._collector.GetTypeReferences());
				memberReferences = new List<MemberReference>(expander._collector.GetMemberReferences());
				return expander._block;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Build(KnownLanguages language, SyntaxTree syntaxTree, AstNode queryNode, TypeSystem typeSystem)
		{
			// Must come first, because the ReferenceCollector is built on top of this flow
			// context.
			_variableTracker = VariableFlowAnalysis.FlowContextBuilder.BuildFlowContext(typeSystem, syntaxTree, queryNode);
			try
			{
				_collector = new ReferenceCollector(_variableTracker);
				// A null clone means some part of the query could not be expanded; the error
				// message then includes the collector's output and the printed source query.
				var expanded = AstCloner.CloneNode(queryNode, _collector);
				if (expanded is null)
				{
					throw new InvalidOperationException(String.Format(eNNmfDMNt4tvp2nCre.Messages.GetString(1612), _collector.GetOutput(), queryNode.PrintNode(true)));
				}
				// Maps each assignment node to its formatted statement; ProcessVariables,
				// including its recursive calls, fills it, and the locals loop below reads it.
				var expandedExpressions = new Dictionary<AstNode, string>();
				ProcessVariables(_collector.CommitEntries(), expandedExpressions);
				// Printing in place is fine here because expanded is already a private clone of
				// the query.
				_block.MainCode = expanded.PrintNode(true);
				if (language == KnownLanguages.VisualBasic)
				{
					_block.DisplayCode = AstPrinter.Print(expanded);
				}
				else
				{
					_block.DisplayCode = _block.MainCode;
				}
				// Locals follow the tracker's assignment order, not the order in which
				// ProcessVariables reached them; assignments with no entry, such as a literal last
				// assignment that became a parameter, are skipped.
				foreach (AstNode assignment in _variableTracker.GetAssignments())
				{
					string code;
					if (expandedExpressions.TryGetValue(assignment, out code))
					{
						_block.LocalsCode.Add(code);
					}
				}
				// Every non-empty namespace of a referenced type, and of each referenced member's
				// declaring type, becomes a using.
				foreach (TypeReference typeReference in _collector.GetTypeReferences())
				{
					if (!String.IsNullOrEmpty(typeReference.Namespace))
					{
						_block.Usings.Add(typeReference.Namespace);
					}
				}
				foreach (MemberReference memberReference in _collector.GetMemberReferences())
				{
					if (memberReference.DeclaringType != null && !String.IsNullOrEmpty(memberReference.DeclaringType.Namespace))
					{
						_block.Usings.Add(memberReference.DeclaringType.Namespace);
					}
				}
			}
			finally
			{
				// Runs whether or not expansion throws, so the flow context is always released
				// once Build has created it.
				if (_variableTracker != null)
				{
					((IDisposable)_variableTracker).Dispose();
				}
			}
		}

		/// <summary>
		/// An assigned variable becomes a parameter only when its last assignment is a literal or a
		/// plain assignment rather than a declaration. For example, with int x = 5 as the only
		/// assignment, the literal 5 sets isLiteral, the loop breaks before cloning, and x becomes
		/// a parameter with the value 5. With int x = Compute(), the declaration is expanded into a
		/// local with declare set and no parameter is made. An unassigned variable that is neither
		/// scalar nor a collection throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ProcessVariables(ICollection<hLZZRIfvpFePCZfUMu.ScopeEntry> variables, Dictionary<AstNode, string> expandedExpressions)
		{
			foreach (hLZZRIfvpFePCZfUMu.ScopeEntry variable in variables)
			{
				string name = variable.Name;
				TypeReference type = variable.Type;
				if (QueryProviderResolver.IsKnownQueryProvider(type))
				{
					// A query allows only one provider variable; meeting the same name again is
					// accepted, but a different name throws.
					if (_block.Provider != null)
					{
						if (((QueryProvider)_block.Provider).LocalName != name)
						{
							throw new InvalidOperationException(eNNmfDMNt4tvp2nCre.Messages.GetString(1704));
						}
					}
					else
					{
						ResolveProvider(name, type);
					}
					continue;
				}
				bool isNullable = TypeReferenceHelper.IsWrapperType(type);
				bool isScalar = TypeReferenceHelper.IsSimpleType(type);
				bool isCollection = TypeReferenceHelper.IsSingleItemCollection(type);
				bool asParameter = isScalar || isCollection;
				ArrayInitializerExpression initializer = null;
				object value = null;
				if (variable.IsAssigned)
				{
					asParameter = false;
					var assignments = _variableTracker.GetVariableAssignments(name);
					foreach (var assignment in assignments)
					{
						// Every assignment is marked, including a literal last one that the break
						// below leaves uncloned.
						_collector.MarkVisited(assignment);
						bool isLast = Object.ReferenceEquals(assignment, assignments.Last.Value);
						if (isLast && (isScalar || isCollection))
						{
							// value and initializer are kept for AddParameter, so a literal last
							// assignment supplies the parameter's value.
							bool isLiteral = isScalar && TryGetScalarValue(assignment, isNullable, out value);
							isLiteral |= isCollection && TryGetCollectionInitializer(assignment, out initializer);
							asParameter = isLiteral || !(assignment is VariableInitializer);
							if (isLiteral)
							{
								break;
							}
						}
						var expandedAssignment = AstCloner.CloneNode(assignment, _collector);
						if (expandedAssignment is null)
						{
							throw new InvalidOperationException(String.Format(eNNmfDMNt4tvp2nCre.Messages.GetString(1772), name, _collector.GetOutput(), assignment.Print()));
						}
						// Variables referenced inside this assignment are classified before the
						// assignment's own statement is recorded.
						ProcessVariables(_collector.CommitEntries(), expandedExpressions);
						// Only the last written assignment gets a typed declaration, and only when
						// the variable does not become a parameter and no other assignment declares it.
						bool declaredElsewhere = assignments.Any(a => a is VariableInitializer && !Object.ReferenceEquals(a, assignment));
						expandedExpressions.Add(assignment, FormatAssignment(expandedAssignment, type, isLast && !asParameter && !declaredElsewhere));
					}
					if (!asParameter)
					{
						continue;
					}
				}
				// Reached with asParameter true either for an unassigned scalar or collection, or
				// when the last assignment qualified, as in the loop above.
				if (asParameter)
				{
					AddParameter(variable, value, isScalar, isCollection, isNullable, initializer);
				}
				else
				{
					throw new InvalidOperationException(String.Format(eNNmfDMNt4tvp2nCre.Messages.GetString(1882), name));
				}
			}
		}

		/// <summary>
		/// Builds one QueryParameter and appends it to the block; a scalar gets a single value, and
		/// a collection gets an array or List&lt;T&gt; built from its literal elements.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddParameter(hLZZRIfvpFePCZfUMu.ScopeEntry variable, object value, bool isScalar, bool isCollection, bool isNullable, ArrayInitializerExpression initializer)
		{
			TypeReference type = variable.Type;
			QueryParameter parameter = new QueryParameter(variable.Name);
			if (isScalar)
			{
				object defaultValue = TypeReferenceHelper.GetDefaultValue(type);
				// A missing or null literal falls back to the type's default value.
				parameter.Value = value ?? defaultValue;
				// Brings the literal to the variable's runtime type; for example, a double
				// variable assigned the int literal 1 gets 1.0. Enum targets are left out of the
				// conversion, so the raw literal value is kept.
				if (value != null && value.GetType() != defaultValue.GetType() && !defaultValue.GetType().IsEnum && value is IConvertible && defaultValue is IConvertible)
				{
					parameter.Value = Convert.ChangeType(value, defaultValue.GetType(), CultureInfo.InvariantCulture);
				}
				// The type comes from the runtime value and is wrapped in Nullable<> when the
				// declared type is a wrapper type.
				parameter.Type = parameter.Value.GetType();
				if (isNullable)
				{
					parameter.Type = typeof(Nullable<>).MakeGenericType(parameter.Type);
				}
			}
			else if (isCollection)
			{
				var elementType = TypeReferenceHelper.GetElementOrArgType(type);
				// The element's runtime type is taken from its default value, then wrapped in
				// Nullable<> for wrapper element types.
				parameter.ElementType = TypeReferenceHelper.GetDefaultValue(elementType).GetType();
				if (TypeReferenceHelper.IsWrapperType(elementType))
				{
					parameter.ElementType = typeof(Nullable<>).MakeGenericType(parameter.ElementType);
				}
				if (type.IsArray)
				{
					// The length comes only from the initializer's element count, so an array with
					// no initializer becomes empty.
					int count = 0;
					if (initializer != null && !((AstNode)initializer).IsNull)
					{
						count = initializer.Elements.Count;
					}
					var array = Array.CreateInstance(parameter.ElementType, count);
					if (count > 0)
					{
						int index = 0;
						foreach (Expression element in initializer.Elements)
						{
							// Non-primitive elements such as null literals keep the array's
							// default slot but still advance the index, so {1, null, 3} for an
							// int?[] yields [1, null, 3].
							if (element is PrimitiveExpression)
							{
								array.SetValue(((PrimitiveExpression)element).Value, index);
							}
							index++;
						}
					}
					parameter.Value = array;
				}
				else
				{
					// Lists only receive primitive elements, so {1, null, 3} becomes [1, 3].
					System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(parameter.ElementType));
					if (initializer != null && !((AstNode)initializer).IsNull)
					{
						foreach (Expression element in initializer.Elements)
						{
							if (element is PrimitiveExpression)
							{
								list.Add(((PrimitiveExpression)element).Value);
							}
						}
					}
					parameter.Value = list;
				}
				parameter.Type = parameter.Value.GetType();
			}
			else
			{
				throw new InvalidOperationException();
			}
			// With an active debugger, the variable's source expression is evaluated live, and a
			// successful result replaces the literal or default value.
			if (_debugger != null && _debugger.Enabled)
			{
				if (variable.SourceNode != null)
				{
					var expression = variable.SourceNode.Print();
					object evaluated;
					if (_debugger.TryEvaluateExpression(expression, parameter.Type, out evaluated))
					{
						parameter.Value = evaluated;
					}
				}
			}
			_block.Parameters.Add(parameter);
		}

		/// <summary>
		/// Returns one entry per initializer element, with null for any element that is not a
		/// primitive literal.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static List<object> GetPrimitiveValues(Type elementType, ArrayInitializerExpression initializer)
		{
			List<object> values = new List<object>();
			foreach (Expression element in initializer.Elements)
			{
				var primitive = element as PrimitiveExpression;
				if (primitive != null)
				{
					values.Add(primitive.Value);
				}
				else
				{
					values.Add(null);
				}
			}
			return values;
		}

		/// <summary>
		/// Creates the provider and the app config path. For Entity Framework, each assignment of
		/// the provider variable is searched in order, and the first non-empty connection string
		/// found is kept. A non-empty string from the debugger's evaluation of the connection
		/// string expression then takes precedence.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ResolveProvider(string name, TypeReference type)
		{
			_block.Provider = QueryProviderResolver.CreateQueryProvider(type, name, _collector, _configFiles, out _block.AppConfigPath);
			if (_block.Provider.Type == KnownQueryProviders.EntityFramework && _variableTracker.HasAssignments(name))
			{
				var assignments = _variableTracker.GetVariableAssignments(name);
				var finder = new ConnectionStringFinder(type);
				foreach (var assignment in assignments)
				{
					var connectionString = finder.FindConnectionString(assignment);
					if (!String.IsNullOrEmpty(connectionString))
					{
						((QueryProvider)_block.Provider).PossibleConnectionString = connectionString;
						break;
					}
				}
			}
			if (_debugger != null && _debugger.Enabled)
			{
				string expression = ((QueryProvider)_block.Provider).ConnectionStringExpression;
				if (!String.IsNullOrEmpty(expression))
				{
					object evaluated;
					if (_debugger.TryEvaluateExpression(expression, typeof(String), out evaluated) && evaluated != null)
					{
						string connectionString = (String)evaluated;
						if (!String.IsNullOrEmpty(connectionString))
						{
							((QueryProvider)_block.Provider).PossibleConnectionString = connectionString;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the printed node with a fixed suffix. When declare is set, when the type is a
		/// wrapper type, or when a declaration initializes to null, the explicit type name is
		/// written in front of it. Other declarations get a different fixed prefix, and plain
		/// assignments get none.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static string FormatAssignment(AstNode node, TypeReference type, bool declare)
		{
			string prefix = String.Empty;
			VariableInitializer variableInitializer = node as VariableInitializer;
			if (declare || (variableInitializer != null))
			{
				if (TypeReferenceHelper.IsWrapperType(type) || declare || variableInitializer.Initializer is NullReferenceExpression)
				{
					prefix = TypeReferenceHelper.GetTypeName(type) + eNNmfDMNt4tvp2nCre.Messages.GetString(1946);
				}
				else
				{
					prefix = eNNmfDMNt4tvp2nCre.Messages.GetString(1952);
				}
			}
			string code = node.PrintNode(true);
			// One extra character is reserved beyond the prefix and code lengths.
			var builder = new StringBuilder(prefix.Length + code.Length + 1);
			if (prefix.Length > 0)
			{
				builder.Append(prefix);
			}
			builder.Append(code);
			builder.Append(eNNmfDMNt4tvp2nCre.Messages.GetString(1964));

			return builder.ToString();
		}

		/// <summary>
		/// Accepts only declarations. A null literal succeeds without an initializer. new
		/// List&lt;int&gt; { 1, 2 } is accepted, but any constructor argument rejects it. new int[]
		/// { 1, 2 } or new int[3] is accepted, but new int[n] or a multi-dimension size list is
		/// rejected. Plain assignments always return false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static bool TryGetCollectionInitializer(AstNode node, out ArrayInitializerExpression initializer)
		{
			initializer = null;
			if (node is VariableInitializer)
			{
				var value = ((VariableInitializer)node).Initializer;
				if (value is NullReferenceExpression)
				{
					return true;
				}
				else if (value is ObjectCreateExpression)
				{
					var objectCreate = (ObjectCreateExpression)value;
					initializer = objectCreate.Initializer;
					return (objectCreate.Arguments.Count == 0 && HasOnlyLiteralElements(objectCreate.Initializer));
				}
				else if (value is ArrayCreateExpression)
				{
					var arrayCreate = (ArrayCreateExpression)value;
					initializer = arrayCreate.Initializer;
					int argumentCount = arrayCreate.Arguments.Count;
					if (argumentCount > 1 || (argumentCount == 1 && !(arrayCreate.Arguments.First() is PrimitiveExpression)))
					{
						return false;
					}
					return HasOnlyLiteralElements(arrayCreate.Initializer);
				}
			}
			return false;
		}

		/// <summary>
		/// A missing initializer counts as all-literal, so new List&lt;int&gt;() is accepted as an
		/// empty collection.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static bool HasOnlyLiteralElements(ArrayInitializerExpression initializer)
		{
			if (((AstNode)initializer).IsNull)
			{
				return true;
			}
			var elements = initializer.Elements;
			return elements.All(IsLiteral);
		}

		/// <summary>
		/// Covers both a declaration's initializer and the right-hand side of a plain assignment;
		/// any other node yields false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static bool TryGetScalarValue(AstNode node, bool isNullable, out object value)
		{
			if (node is VariableInitializer)
			{
				return TryGetLiteralValue(((VariableInitializer)node).Initializer, isNullable, out value);
			}
			else if (node is AssignmentExpression)
			{
				return TryGetLiteralValue(((AssignmentExpression)node).Right, isNullable, out value);
			}
			value = null;
			return false;
		}

		/// <summary>
		/// A primitive literal yields its value, and a null literal succeeds with a null value. For
		/// a wrapper type, a constructor call with one primitive argument also yields that
		/// argument's value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static bool TryGetLiteralValue(Expression expression, bool isNullable, out object value)
		{
			value = null;
			if (expression is PrimitiveExpression)
			{
				value = ((PrimitiveExpression)expression).Value;
				return true;
			}
			if (expression is NullReferenceExpression)
			{
				return true;
			}
			if (isNullable)
			{
				if (expression is ObjectCreateExpression)
				{
					var objectCreate = (ObjectCreateExpression)expression;
					if (objectCreate.Arguments.Count == 1)
					{
						var argument = objectCreate.Arguments.FirstOrNullObject() as PrimitiveExpression;
						if (argument != null)
						{
							value = argument.Value;
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The Exception return type lets a caller write throw ThrowUnsupported(node), although the
		/// method always throws itself.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static Exception ThrowUnsupported(AstNode node)
		{
			throw new InvalidOperationException(eNNmfDMNt4tvp2nCre.Messages.GetString(1970) + node.PrintNode(true));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static bool IsLiteral(Expression expression)
		{
			return (expression is PrimitiveExpression) || (expression is NullReferenceExpression);
		}

		/// <summary>
		/// Walks an assignment's subtree for a resolved one-parameter call whose name and parameter
		/// type match fixed strings, whose return type is the context type, and whose argument is a
		/// string literal.
		/// </summary>
		private sealed class ConnectionStringFinder : DepthFirstAstVisitor
		{
			private TypeReference _contextType;
			private string _connectionString;

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal ConnectionStringFinder(TypeReference contextType)
			{
				_contextType = contextType;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal string FindConnectionString(AstNode node)
			{
				// Resetting the field makes each search independent; the empty check in the
				// visitor then keeps the first match found in a subtree.
				_connectionString = String.Empty;
				node.AcceptVisitor(this);
				return _connectionString;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override void VisitInvocationExpression(InvocationExpression invocationExpression)
			{
				if (String.IsNullOrEmpty(_connectionString))
				{
					var method = invocationExpression.Annotation<MethodReference>();
					if (method != null && method.HasParameters && method.Parameters.Count == 1 && method.Name == eNNmfDMNt4tvp2nCre.Messages.GetString(2032) && method.ReturnType == _contextType && method.Parameters[0].ParameterType.FullName == eNNmfDMNt4tvp2nCre.Messages.GetString(164))
					{
						var argument = invocationExpression.Arguments.FirstOrNullObject() as PrimitiveExpression;
						if (argument != null && argument.Value is String)
						{
							_connectionString = (String)argument.Value;
						}
					}
				}
				// Still descends into nested calls, such as those inside arguments or the call
				// target.
				base.VisitInvocationExpression(invocationExpression);
			}
		}
	}
}
