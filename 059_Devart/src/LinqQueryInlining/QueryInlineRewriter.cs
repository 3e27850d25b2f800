/*
 * Rewrites one statement so its expression stands on its own. Locals declared outside the
 * statement are replaced by the value they were last assigned before it. Simple-typed locals and
 * method parameters are collected as query parameters, and the first variable whose type, or one
 * of its base types, is a recognized query source becomes the query root with provider details.
 * VisitIdentifierName drives everything: it calls AcceptParameter, which either records a
 * parameter or calls CreateProviderInfo, and GetBlock lazily indexes assignments from the
 * enclosing blocks. The getters return data only after Visit has run, and the assignment index is
 * built once for the constructor's statement.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Configuration;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Emit;

using Mono.Cecil;
using Mono.Cecil.Cil;

using Devart.LinqInsight;
using Devart.LinqInsight.Implementation;

namespace LinqQueryInlining
{
	#region Syntax rewriter

	/// <summary>
	/// Results accumulate across visits and are never reset, so one instance serves the single
	/// statement it was constructed for.
	/// </summary>
	internal sealed class QueryInlineRewriter: CSharpSyntaxRewriter
	{
		SemanticModel _semanticModel;
		/// <summary>
		/// _topStatement stays fixed, while _statement is swapped during nested inlining and then
		/// restored.
		/// </summary>
		StatementSyntax _topStatement;
		StatementSyntax _statement;

		Dictionary<string, string> _connectionStrings;	// constructor arguments
		/// <summary>
		/// Keyed by symbol, so each variable becomes at most one parameter however often it
		/// appears.
		/// </summary>
		Dictionary<ISymbol, QueryParameter> _parameters;
		/// <summary>
		/// Once set, no later variable is tried as a provider, so the first provider-typed
		/// identifier visited wins.
		/// </summary>
		ISymbol _queryExpression;
		IQueryProviderInfo _providerInfo;

		HashSet<string> _namespaces;
		HashSet<string> _localPaths;
		string _configPath;

		/// <summary>
		/// Null until the first GetBlock call; it then maps each variable to its declarator and its
		/// prior simple assignments.
		/// </summary>
		Dictionary<ISymbol, VariableAssignments> _symbols;

		public QueryInlineRewriter(SemanticModel semanticModel, SyntaxNode topNode, Dictionary<string, string> connectionStrings)
		{
			_semanticModel = semanticModel;
			// An expression node maps to its enclosing statement, and a statement node is used as
			// it is.
			_statement = topNode.FirstAncestorOrSelf<StatementSyntax>();
			_topStatement = _statement;
			_connectionStrings = connectionStrings;

			_parameters = new Dictionary<ISymbol, QueryParameter>();
			_namespaces = new HashSet<string>();
			_localPaths = new HashSet<string>();
		}

		/// <summary>
		/// These accessors hand out the live collections filled during Visit rather than snapshots.
		/// </summary>
		public IQueryProviderInfo GetQueryProviderInfo()
		{
			return _providerInfo;
		}

		public IEnumerable<QueryParameter> GetQueryParameters()
		{
			return _parameters.Values;
		}

		public HashSet<string> GetReferencedNamespaces()
		{
			return _namespaces;
		}

		public string GetConfigFilePath()
		{
			return _configPath;
		}


		public override SyntaxNode VisitIdentifierName(IdentifierNameSyntax node)
		{
			string name = node.Identifier.Text;

			SymbolInfo info = _semanticModel.GetSymbolInfo(node);
			ISymbol symbol = info.Symbol;

			// Every resolved identifier contributes its namespace, whatever kind of symbol it is.
			if (symbol != null && symbol.ContainingNamespace != null && !symbol.ContainingNamespace.IsGlobalNamespace)
				_namespaces.Add(symbol.ContainingNamespace.ToDisplayString());

			// Only the first declaration is checked. Symbols from referenced assemblies have no
			// source declaration, so their identifiers are returned unchanged.
			SyntaxReference syntaxReference = symbol != null && symbol.DeclaringSyntaxReferences.Length > 0 ? symbol.DeclaringSyntaxReferences[0] : null;

			// Identifiers declared inside the current statement, such as lambda parameters, are
			// left alone; only names declared outside it or in another tree are substituted or
			// turned into parameters.
			if (syntaxReference != null && (syntaxReference.SyntaxTree != _semanticModel.SyntaxTree || !_statement.Span.Contains(syntaxReference.Span)))
			{
				// The query root and symbols already recorded as parameters are kept as names, so
				// a repeated reference is not processed twice.
				if (symbol == null || symbol == _queryExpression || _parameters.ContainsKey(symbol))
				{
				}
				else if (symbol.Kind == SymbolKind.Local)
				{
					ITypeSymbol type = ((ILocalSymbol)symbol).Type;
					// A local of simple type becomes a parameter, and a provider-typed local
					// becomes the root; either way the name stays, and only other locals are
					// inlined.
					if (AcceptParameter(name, symbol, type))
					{
					}
					else
					{
						VariableAssignments block = GetBlock(symbol);
						if (block != null)
						{
							ExpressionSyntax value = null;
							// Walks backward so the latest assignment before the statement wins.
							// For example, with q = a; q = b; and then a query using q, the loop
							// picks b.
							for (int i = block.Assignments.Count - 1; i >= 0; --i)
							{
								AssignmentExpressionSyntax assignment = block.Assignments[i];
								// The comparison is strict, so an assignment that is itself the
								// current statement starts at the same position and is skipped.
								if (assignment.SpanStart < _statement.SpanStart)
								{
									value = assignment.Right;
									break;
								}
							}
							// The initializer is used only when no earlier assignment was found,
							// since an assignment always comes after the declaration it refers to.
							if (value == null && block.Declarator != null && block.Declarator.Initializer != null && block.Declarator.SpanStart < _statement.SpanStart)
							{
								value = block.Declarator.Initializer.Value;
							}
							if (value != null)
							{
								StatementSyntax topStatement = _statement;
								// The inlined value is visited against its own statement, so its
								// identifiers are resolved by what was assigned before that point.
								// Restoring _statement afterwards keeps sibling identifiers
								// compared against the outer statement.
								_statement = value.FirstAncestorOrSelf<StatementSyntax>();
								value = (ExpressionSyntax)Visit(value);
								_statement = topStatement;

								// The parentheses keep precedence. Inlining a + b for x in x * 2
								// gives (a + b) * 2.
								return SyntaxFactory.ParenthesizedExpression(value);
							}
						}
					}
				}
				else if (symbol.Kind == SymbolKind.Parameter)
				{
					ITypeSymbol type = ((IParameterSymbol)symbol).Type;

					// The result is ignored: a parameter keeps its name whether it becomes a query
					// parameter, the query root, or neither.
					AcceptParameter(name, symbol, type);

					return base.VisitIdentifierName(node);
				}
				else if (symbol.Kind == SymbolKind.Field)
				{
					ITypeSymbol type = ((IFieldSymbol)symbol).Type;

					// AcceptParameter records only locals and parameters, so a simple-typed field
					// is not collected, but a field of provider type can still become the query
					// root.
					AcceptParameter(name, symbol, type);

					return base.VisitIdentifierName(node);
				}
				else if (symbol.Kind == SymbolKind.Property)
				{
					ITypeSymbol type = ((IPropertySymbol)symbol).Type;

					AcceptParameter(name, symbol, type);

					return base.VisitIdentifierName(node);
				}
			}

			return base.VisitIdentifierName(node);
		}

		public override SyntaxToken VisitToken(SyntaxToken token)
		{
			// Replaces all original whitespace and comments with elastic markers, so a later
			// formatting pass can lay out the inlined text uniformly.
			return token.WithLeadingTrivia(SyntaxFactory.ElasticMarker).WithTrailingTrivia(SyntaxFactory.ElasticMarker);
		}

		public override SyntaxNode VisitObjectCreationExpression(ObjectCreationExpressionSyntax node)
		{
			// For generic creations such as new List<int>(), the type name is not an
			// IdentifierNameSyntax, so the namespace is recorded here from the constructor symbol.
			SymbolInfo info = _semanticModel.GetSymbolInfo(node);
			ISymbol symbol = info.Symbol;

			if (symbol != null && symbol.ContainingNamespace != null && !symbol.ContainingNamespace.IsGlobalNamespace)
				_namespaces.Add(symbol.ContainingNamespace.ToDisplayString());

			return base.VisitObjectCreationExpression(node);
		}

		VariableAssignments GetBlock(ISymbol symbol)
		{
			// Built once from _topStatement, so nested inlining reuses the same index instead of
			// rescanning.
			if (_symbols == null)
			{
				_symbols = new Dictionary<ISymbol, VariableAssignments>();

				StatementSyntax statement = _topStatement;
				while (statement != null)
				{
					// Climbing stops at the first statement whose parent is not a block, such as
					// the body of an if without braces.
					BlockSyntax block = statement.Parent as BlockSyntax;
					if (block == null)
						break;
					foreach (StatementSyntax node in block.Statements)
					{
						// Only statements that come before the current one in the same block are
						// indexed.
						if (node == statement)
							break;
		
						if (node.IsKind(SyntaxKind.ExpressionStatement))
						{
							ExpressionStatementSyntax expStatement = (ExpressionStatementSyntax)node;
							// Only plain x = ... statements count. Compound assignments,
							// increments, and assignments inside nested blocks are not indexed.
							if (expStatement.Expression.IsKind(SyntaxKind.SimpleAssignmentExpression))
							{
								AssignmentExpressionSyntax expAssignment = (AssignmentExpressionSyntax)expStatement.Expression;

								ISymbol expSymbol = _semanticModel.GetSymbolInfo(expAssignment.Left).Symbol;
								if (expSymbol != null)
								{
									VariableAssignments expBlock = null;
									if (!_symbols.TryGetValue(expSymbol, out expBlock))
									{
										_symbols[expSymbol] = expBlock = new VariableAssignments();
									}
									expBlock.Assignments.Add(expAssignment);
								}
							}
						}
						else if (node.IsKind(SyntaxKind.LocalDeclarationStatement))
						{
							LocalDeclarationStatementSyntax declaration = (LocalDeclarationStatementSyntax)node;
							BlockAdd(declaration.Declaration);
						}
					}
					
					// Moves out to the statement that encloses this block and repeats the scan in
					// that statement's own block.
					statement = block.Parent.FirstAncestorOrSelf<StatementSyntax>();
					if (statement != null)
					{
						// Variables declared in a for or using header are visible inside the body,
						// so their declarators are recorded too.
						if (statement.IsKind(SyntaxKind.ForStatement))
						{
							ForStatementSyntax forStatement = (ForStatementSyntax)statement;
							BlockAdd(forStatement.Declaration);
						}
						else if (statement.IsKind(SyntaxKind.UsingStatement))
						{
							UsingStatementSyntax usingStatement = (UsingStatementSyntax)statement;
							BlockAdd(usingStatement.Declaration);
						}
					}
				}

				foreach (VariableAssignments block in _symbols.Values)
				{
					if (block.Assignments.Count > 0)
						block.Assignments.Sort((x, y) => x.SpanStart - y.SpanStart);
				}
			}

			VariableAssignments result = null;
			// Leaves the result null for a variable that was never declared or assigned in the
			// scanned blocks.
			_symbols.TryGetValue(symbol, out result);
			return result;
		}

		void BlockAdd(VariableDeclarationSyntax node)
		{
			// The declaration is null for a for loop without a declaration or for using
			// (expression).
			if (node == null)
				return;

			foreach (VariableDeclaratorSyntax declarator in node.Variables)
			{
				ISymbol symbol = _semanticModel.GetDeclaredSymbol(declarator);
				if (symbol != null)
				{
					VariableAssignments block = null;
					if (!_symbols.TryGetValue(symbol, out block))
					{
						_symbols[symbol] = block = new VariableAssignments();
					}
					block.Declarator = declarator;
				}
			}
		}

		/// <summary>
		/// Returns true when the symbol was taken as a parameter or as the query root. That tells
		/// VisitIdentifierName not to inline a local.
		/// </summary>
		bool AcceptParameter(string name, ISymbol symbol, ITypeSymbol type)
		{
			Type acceptedType = null;

			if (IsValidParameterType(type, out acceptedType))
			{
				if (symbol.Kind == SymbolKind.Local || symbol.Kind == SymbolKind.Parameter)
				{
					// Only locals get a value, read from their literal initializer. Method
					// parameters are recorded with a null value.
					object value = symbol.Kind == SymbolKind.Local ? ConstLocalValue((ILocalSymbol)symbol) : null;
					// A literal of another type (2 for a long) takes the local's type.
					Type valueType = Nullable.GetUnderlyingType(acceptedType) ?? acceptedType;
					if (value is IConvertible && value.GetType() != valueType)
						value = Convert.ChangeType(value, valueType, System.Globalization.CultureInfo.InvariantCulture);

					// Add would throw on a duplicate key; VisitIdentifierName checks ContainsKey
					// before calling here.
					_parameters.Add(symbol, new QueryParameter(name)
					{
						Type = acceptedType,
						Value = value
					});

					return true;
				}
			}
			else
			{
				// A type that is not a simple parameter type is tried as a provider only while no
				// query root exists yet.
				if (_queryExpression == null)
				{
					_providerInfo = CreateProviderInfo(type, name);
					if (_providerInfo != null)
					{
						_queryExpression = symbol;
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Reads only a literal initializer. For int n = 5 this returns 5; for -5, which is a
		/// prefix unary expression rather than a literal, it returns null.
		/// </summary>
		object ConstLocalValue(ILocalSymbol symbol)
		{
			if (symbol.DeclaringSyntaxReferences.Length == 0)
				return null;

			SyntaxReference syntaxReference = symbol.DeclaringSyntaxReferences[0];

			VariableDeclaratorSyntax declarator = syntaxReference.SyntaxTree.GetRoot().FindNode(syntaxReference.Span) as VariableDeclaratorSyntax;
			if (declarator != null && declarator.Initializer != null && declarator.Initializer.Value != null)
			{
				LiteralExpressionSyntax literal = declarator.Initializer.Value as LiteralExpressionSyntax;
				if (literal != null)
				{
					return literal.Token.Value;
				}
			}

			return null;
		}

		IQueryProviderInfo CreateProviderInfo(ITypeSymbol symbol, string name)
		{
			// Value types can never be query sources, so they are rejected before the base-type
			// walk.
			if (!symbol.IsReferenceType)
				return null;

			// Search query providers by base type name

			ITypeSymbol originalSymbol = symbol;

			// This starting value is only a placeholder, since the loop returns null unless
			// TryGetKind matches.
			KnownQueryProviders kind = KnownQueryProviders.LinqToSql;
			string fullName = null;
			do
			{
				// Type arguments are omitted, so a constructed generic type is looked up by its
				// open name. The walk moves up base types until the first match.
				fullName = symbol.ToDisplayString(new SymbolDisplayFormat(
					typeQualificationStyle: SymbolDisplayTypeQualificationStyle.NameAndContainingTypesAndNamespaces,
					genericsOptions: SymbolDisplayGenericsOptions.None));
				if (QueryProvider.TryGetKind(fullName, ref kind))
					break;

				symbol = symbol.BaseType;

			} while (symbol != null);

			if (symbol == null)
				return null;

			// Constructor and connection string

			bool isEFW4 = kind == KnownQueryProviders.EntityFramework && fullName == "System.Data.Objects.ObjectQuery";
			// Takes the version from the assembly of the matched base type, not from the user's
			// derived type.
			bool isEF6 = symbol.ContainingAssembly.Identity.Version.Major >= 6;

			bool hasDefaultCtor = false, hasStrCtor = false;
			IMethodSymbol ctor = null;

			// Constructors are read from the declared type itself, not from the matched base type.
			INamedTypeSymbol originalNamedSymbol = originalSymbol as INamedTypeSymbol;
			if (originalNamedSymbol != null)
			{
				foreach (IMethodSymbol item in originalNamedSymbol.InstanceConstructors)
				{
					if (item.Parameters.Length == 0)
					{
						hasDefaultCtor = true;
						// Only the parameterless constructor is kept for reading connection-string
						// arguments; the string constructor only sets a flag.
						ctor = item;
						if (hasStrCtor)
							break;
					}
					else if (item.Parameters.Length == 1)
					{
						// Once a string constructor is seen, later one-parameter constructors
						// leave the flag set.
						if (item.Parameters[0].Type.SpecialType == SpecialType.System_String)
							hasStrCtor = true;
						if (hasDefaultCtor && hasStrCtor)
							break;
					}
				}
			}

			// Provider initialization

			string type = originalSymbol.ToDisplayString(new SymbolDisplayFormat(
				typeQualificationStyle: SymbolDisplayTypeQualificationStyle.NameAndContainingTypesAndNamespaces,
				genericsOptions: SymbolDisplayGenericsOptions.IncludeTypeParameters));
			// Appends the containing assembly's display name to the qualified type name.
			string fullType = type + " in " + originalSymbol.ContainingAssembly.ToDisplayString(null);	// fully qualified name

			// The assembly simple name serves both as the config lookup location and as the
			// fallback key into _connectionStrings.
			string location = originalSymbol.ContainingAssembly.Name;

			ConnectionStringSettings connection = null;
			QueryProvider provider = null;

			switch (kind)
			{
				case KnownQueryProviders.LinqToSql:
					provider = new LinqToSqlQueryProvider(name, type, fullType, hasDefaultCtor, hasStrCtor)
					{
						PossibleConnectionString = GetAppConnectionString(location, location, ctor, _connectionStrings, out connection)
					};
					break;
				case KnownQueryProviders.LinqConnect:
					provider = new LinqConnectQueryProvider(name, type, fullType, hasDefaultCtor, hasStrCtor)
					{
						PossibleConnectionString = GetAppConnectionString(location, location, ctor, _connectionStrings, out connection)
					};
					break;
				case KnownQueryProviders.EntityFramework:
					// The returned string is discarded; only the matched settings are used, for
					// their provider name.
					GetEFConnectionString(location, location, ctor, _connectionStrings, out connection);

					string providerName = connection != null ? connection.ProviderName : null;

					provider = new EntityFrameworkQueryProvider(name, type, fullType, isEFW4, isEF6, hasDefaultCtor, hasStrCtor, providerName);
					break;
				case KnownQueryProviders.NHibernate:
					// Passes _configPath by ref, so this call may already set it and make the
					// fallback below skip.
					Dictionary<string, string> properties = ConfigUtils.ExtractNHibernateProperties(_connectionStrings, ref _configPath);
					provider = new NHibernateQueryProvider(name, type, fullType, properties, null);
					break;
				case KnownQueryProviders.LinqToXML:
					provider = new LinqToXmlQueryProvider(name, type, fullType);
					break;
				case KnownQueryProviders.RavenDB:
					provider = new RavenDbQueryProvider(name, type, fullType);
					break;
			}

			// The config path is filled only if still empty. It comes from the matched connection,
			// otherwise from the mapping keyed by assembly name; on a miss TryGetValue leaves it
			// null.
			if (String.IsNullOrEmpty(_configPath))
			{
				if (connection != null)
					_configPath = ConfigUtils.GetConfigFilePath(connection);
				else
					_connectionStrings.TryGetValue(location, out _configPath);
			}
			
			return provider;
		}

		string GetEFConnectionString(string configPath, string location, IMethodSymbol ctor, Dictionary<string, string> configMappings, out ConnectionStringSettings connectionSettings)
		{
			connectionSettings = null;
			// With no config mappings there is nothing to load, so the connection stays null.
			if (configMappings.Count == 0)
				return null;
			string connection = null;

			Dictionary<string, ConnectionStringSettings> connections = ConfigUtils.LoadConnectionStrings(configPath, location, configMappings);

			if (ctor != null)
			{
				string configName = GetCtorArgConfigName(ctor);
				if (!String.IsNullOrEmpty(configName))
				{
					if (connections.TryGetValue(configName, out connectionSettings))
					{
						connection = connectionSettings.ConnectionString;
					}
					else
					{
						// If the raw constructor argument is not itself a key, the section name
						// parsed from it is tried as a second key.
						string efConfig = ConfigUtils.ParseEfConfigSectionName(configName);
						if (!String.IsNullOrEmpty(efConfig) && connections.TryGetValue(efConfig, out connectionSettings))
						{
							connection = connectionSettings.ConnectionString;
						}
					}
				}
			}

			return connection;
		}

		string GetAppConnectionString(string configPath, string location, IMethodSymbol ctor, Dictionary<string, string> configMappings, out ConnectionStringSettings connectionSettings)
		{
			connectionSettings = null;
			if (configMappings.Count == 0)
				return null;

			Dictionary<string, ConnectionStringSettings> connections = ConfigUtils.LoadConnectionStrings(configPath, location, configMappings);

			if (ctor != null)
			{
				string configName = GetCtorArgConfigName(ctor);
				if (!String.IsNullOrEmpty(configName))
				{
					if (connections.TryGetValue(configName, out connectionSettings))
					{
						return connectionSettings.ConnectionString;
					}
					else
					{
						// A literal that names no configured connection is passed on as the
						// connection string itself.
						return configName;
					}
				}
			}
			
			return null;
		}

		string GetCtorArgConfigName(IMethodSymbol ctor)
		{
			// Constructors from referenced assemblies have no source, so no argument can be read.
			if (ctor.DeclaringSyntaxReferences.Length == 0)
				return null;

			SyntaxReference syntaxReference = ctor.DeclaringSyntaxReferences[0];

			ConstructorDeclarationSyntax constructor = syntaxReference.SyntaxTree.GetRoot().FindNode(syntaxReference.Span) as ConstructorDeclarationSyntax;
			if (constructor != null && constructor.Initializer != null && constructor.Initializer.ArgumentList != null)
			{
				// Requires exactly one string literal in the base or this initializer. For :
				// base("Main") this returns "Main"; : base(name) or two arguments return null.
				if (constructor.Initializer.ArgumentList.Arguments.Count == 1)
				{
					ArgumentSyntax arg = constructor.Initializer.ArgumentList.Arguments[0];
					if (arg.Expression != null && arg.Expression.IsKind(SyntaxKind.StringLiteralExpression))
					{
						LiteralExpressionSyntax literal = (LiteralExpressionSyntax)arg.Expression;

						return literal.Token.Value as string;
					}
				}
			}

			return null;
		}

		// Check for simple parameter types
		bool IsValidParameterType(ITypeSymbol symbol, out Type type)
		{
			type = null;

			// Maps a type to the CLR type used for the parameter. Returning false sends the caller
			// on to try the type as a query provider.
			switch (symbol.SpecialType)
			{
				case SpecialType.None:
					// Nullable types are matched by their display text; only these nullable forms
					// of the primitive, date, time span and Guid types, and the plain date offset,
					// time span and Guid types, are accepted as parameters.
					if (symbol.IsValueType && symbol.OriginalDefinition.ToString() == "System.Nullable<T>")
					{
						// The display form uses C# keywords, so int? appears as int? and not as
						// System.Nullable<int>.
						switch (symbol.ToString())
						{
							case "bool?":
								type = typeof(Nullable<bool>);
								return true;
							case "byte?":
								type = typeof(Nullable<Byte>);
								return true;
							case "sbyte?":
								type = typeof(Nullable<SByte>);
								return true;
							case "short?":
								type = typeof(Nullable<Int16>);
								return true;
							case "ushort?":
								type = typeof(Nullable<UInt16>);
								return true;
							case "int?":
								type = typeof(Nullable<Int32>);
								return true;
							case "uint?":
								type = typeof(Nullable<UInt32>);
								return true;
							case "long?":
								type = typeof(Nullable<Int64>);
								return true;
							case "ulong?":
								type = typeof(Nullable<UInt64>);
								return true;
							case "decimal?":
								type = typeof(Nullable<Decimal>);
								return true;
							case "float?":
								type = typeof(Nullable<Single>);
								return true;
							case "double?":
								type = typeof(Nullable<Double>);
								return true;
							case "System.DateTime?":
								type = typeof(Nullable<DateTime>);
								return true;
							case "System.DateTimeOffset?":
								type = typeof(Nullable<DateTimeOffset>);
								return true;
							case "System.TimeSpan?":
								type = typeof(Nullable<TimeSpan>);
								return true;
							case "System.Guid?":
								type = typeof(Nullable<Guid>);
								return true;
						}
					}
					else if (symbol.IsValueType)
					{
						// An enum type also has no special type and is not listed here, so it is
						// rejected. As a value type it then fails provider detection too, and an
						// enum local gets inlined.
						switch (symbol.ToString())
						{
							case "System.DateTimeOffset":
								type = typeof(DateTimeOffset);
								return true;
							case "System.TimeSpan":
								type = typeof(TimeSpan);
								return true;
							case "System.Guid":
								type = typeof(Guid);
								return true;
						}
					}
					break;
				// The base and special framework types are never parameters.
				case SpecialType.System_Object:
				case SpecialType.System_Enum:
				case SpecialType.System_MulticastDelegate:
				case SpecialType.System_Delegate:
				case SpecialType.System_ValueType:
				case SpecialType.System_Void:
					return false;
				case SpecialType.System_Boolean:
					type = typeof(bool);
					return true;
				case SpecialType.System_Char:
					type = typeof(char);
					return true;
				case SpecialType.System_SByte:
					type = typeof(sbyte);
					return true;
				case SpecialType.System_Byte:
					type = typeof(byte);
					return true;
				case SpecialType.System_Int16:
					type = typeof(Int16);
					return true;
				case SpecialType.System_UInt16:
					type = typeof(UInt16);
					return true;
				case SpecialType.System_Int32:
					type = typeof(Int32);
					return true;
				case SpecialType.System_UInt32:
					type = typeof(UInt32);
					return true;
				case SpecialType.System_Int64:
					type = typeof(Int64);
					return true;
				case SpecialType.System_UInt64:
					type = typeof(UInt64);
					return true;
				case SpecialType.System_Decimal:
					type = typeof(decimal);
					return true;
				case SpecialType.System_Single:
					type = typeof(float);
					return true;
				case SpecialType.System_Double:
					type = typeof(double);
					return true;
				case SpecialType.System_String:
					type = typeof(string);
					return true;
				case SpecialType.System_DateTime:
					type = typeof(DateTime);
					return true;
				default:
					return false;
			}

			return false;
		}

		/// <summary>
		/// Holds one variable's declarator, if seen, and its prior simple assignments sorted by
		/// position.
		/// </summary>
		private sealed class VariableAssignments
		{
			public VariableDeclaratorSyntax Declarator;
			public List<AssignmentExpressionSyntax> Assignments = new List<AssignmentExpressionSyntax>();
		}


	}

	#endregion
}
