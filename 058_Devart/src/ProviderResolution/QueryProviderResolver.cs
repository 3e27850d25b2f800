/*
 * Works out which known query provider a context type belongs to and builds the matching provider
 * object. Resolution matches an interface by its own full name, or walks a class's base chain
 * until a full name is recognised. Provider creation checks the constructors that can be called
 * and records them in the reference collector. For the database-backed kinds, it looks for a
 * connection string by reading string literals from the parameterless constructor and matching
 * them against connection strings loaded from the config files. It also reports the config file
 * path that applies.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using ICSharpCode.NRefactory.CSharp;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Devart.LinqInsight;
using Devart.LinqInsight.Implementation;

namespace ProviderResolution
{
	internal static class QueryProviderResolver
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsKnownQueryProvider(Mono.Cecil.TypeReference type)
		{
			return GetKnownQueryProvider(type) != null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Devart.LinqInsight.KnownQueryProviders? GetKnownQueryProvider(Mono.Cecil.TypeReference type)
		{
			bool isEfBaseContext;
			bool isEf6OrLater;
			return ResolveKnownQueryProvider(type, out isEfBaseContext, out isEf6OrLater);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Devart.LinqInsight.KnownQueryProviders? ResolveKnownQueryProvider(Mono.Cecil.TypeReference type, out bool isEfBaseContext, out bool isEf6OrLater)
		{
			// Both flags stay false unless a known kind is found on a class in the base chain; an
			// interface match leaves them false.
			isEfBaseContext = isEf6OrLater = false;
			Devart.LinqInsight.KnownQueryProviders kind = default(Devart.LinqInsight.KnownQueryProviders);
			// Primitive types and generic parameters fall through to null, and so does any type
			// that fails to resolve.
			if (!type.IsPrimitive && !type.IsGenericParameter)
			{
				Mono.Cecil.TypeDefinition definition = type.Resolve();
				if (definition == null)
				{
					return null;
				}
				if (definition.IsInterface)
				{
					// Interfaces are matched only by their own full name; the interfaces they
					// inherit are not searched.
					if (Devart.LinqInsight.Implementation.QueryProvider.TryGetKind(definition.FullName, out kind))
					{
						return kind;
					}
				}
				else
				{
					// The first recognised full name wins, so a derived context reports the kind
					// of its nearest known ancestor.
					while (true)
					{
						if (Devart.LinqInsight.Implementation.QueryProvider.TryGetKind(definition.FullName, out kind))
						{
							// The base-context flag is set only when the matched class's full name
							// equals one specific string from the message table. The version flag
							// uses the major version of the assembly that defines the matched
							// class, so 6.x gives true and 5.x gives false.
							isEfBaseContext = kind == Devart.LinqInsight.KnownQueryProviders.EntityFramework && definition.FullName == eNNmfDMNt4tvp2nCre.Messages.GetString(2116);
							isEf6OrLater = definition.Module.Assembly.Name.Version.Major >= 6;
							return kind;
						}
						if (definition.BaseType == null)
						{
							break;
						}
						// A base type that cannot be resolved ends the walk with a null result
						// rather than an error.
						definition = definition.BaseType.Resolve();
						if (definition == null)
						{
							break;
						}
					}
				}
			}
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Devart.LinqInsight.Implementation.QueryProvider CreateQueryProvider(Mono.Cecil.TypeReference type, string contextExpression, DependencyAnalysis.ReferenceCollector references, System.Collections.Generic.Dictionary<string, string> configFiles, out string configFilePath)
		{
			configFilePath = null;
			bool isEfBaseContext;
			bool isEf6OrLater;
			// Reading .Value assumes the type was already accepted as a known provider; for an
			// unknown type it throws InvalidOperationException.
			Devart.LinqInsight.KnownQueryProviders kind = ResolveKnownQueryProvider(type, out isEfBaseContext, out isEf6OrLater).Value;
			bool hasDefaultConstructor = false;
			bool hasConnectionStringConstructor = false;
			Mono.Cecil.TypeDefinition definition = type.Resolve();
			// For these three kinds, the type needs a non-private instance constructor that takes
			// either nothing or a single string. Each such constructor is recorded in the
			// reference collector, and constructors with other parameter lists are ignored.
			if (kind == Devart.LinqInsight.KnownQueryProviders.EntityFramework || kind == Devart.LinqInsight.KnownQueryProviders.LinqConnect || kind == Devart.LinqInsight.KnownQueryProviders.LinqToSql)
			{
				foreach (Mono.Cecil.MethodDefinition method in definition.Methods)
				{
					if (method.IsConstructor && !method.IsStatic && !method.IsPrivate)
					{
						if (!method.HasParameters)
						{
							references.AddMemberReference(method);
							hasDefaultConstructor = true;
						}
						else if (method.Parameters.Count == 1 && method.Parameters[0].ParameterType.MetadataType == Mono.Cecil.MetadataType.String)
						{
							references.AddMemberReference(method);
							hasConnectionStringConstructor = true;
						}
					}
				}
				if (!hasDefaultConstructor && !hasConnectionStringConstructor)
				{
					throw new System.InvalidOperationException(string.Format(eNNmfDMNt4tvp2nCre.Messages.GetString(2176), type.FullName));
				}
			}
			System.Configuration.ConnectionStringSettings settings = null;
			string typeName = CecilTypeUtilities.TypeReferenceHelper.GetTypeName(type);
			// The assembly-qualified name is the type name, then a separator from the message
			// table, then the full name of the defining assembly.
			string assemblyQualifiedName = string.Concat(typeName, eNNmfDMNt4tvp2nCre.Messages.GetString(2342), definition.Module.Assembly.FullName);
			Devart.LinqInsight.Implementation.QueryProvider provider = null;
			switch (kind)
			{
				case Devart.LinqInsight.KnownQueryProviders.LinqToSql:
				{
					Devart.LinqInsight.Implementation.LinqToSqlQueryProvider linqToSqlProvider = new Devart.LinqInsight.Implementation.LinqToSqlQueryProvider(contextExpression, typeName, assemblyQualifiedName, hasDefaultConstructor, hasConnectionStringConstructor);
					linqToSqlProvider.PossibleConnectionString = FindConnectionString(type, Devart.LinqInsight.KnownQueryProviders.LinqToSql, configFiles, out settings);
					provider = linqToSqlProvider;
					break;
				}
				case Devart.LinqInsight.KnownQueryProviders.LinqConnect:
				{
					Devart.LinqInsight.Implementation.LinqConnectQueryProvider linqConnectProvider = new Devart.LinqInsight.Implementation.LinqConnectQueryProvider(contextExpression, typeName, assemblyQualifiedName, hasDefaultConstructor, hasConnectionStringConstructor);
					linqConnectProvider.PossibleConnectionString = FindConnectionString(type, Devart.LinqInsight.KnownQueryProviders.LinqConnect, configFiles, out settings);
					provider = linqConnectProvider;
					break;
				}
				case Devart.LinqInsight.KnownQueryProviders.NHibernate:
				{
					System.Collections.Generic.Dictionary<string, string> properties = Devart.LinqInsight.Implementation.ConfigUtils.ExtractNHibernateProperties(configFiles, out configFilePath);
					System.Collections.Generic.List<string> mappedTypes = new System.Collections.Generic.List<string>();
					// Every type that the reference collector has gathered so far is passed on as
					// a mapped type if its full name differs from the context's type name and the
					// assembly check does not exclude it.
					foreach (Mono.Cecil.TypeReference usedType in references.GetTypeReferences())
					{
						if (usedType.FullName != typeName && !DYruMyXnbNjXCV7NC9.AssemblyFilter.IsExcluded(type.Resolve().Module.Assembly.Name))
						{
							mappedTypes.Add(usedType.FullName);
						}
					}
					provider = new Devart.LinqInsight.Implementation.NHibernateQueryProvider(contextExpression, typeName, assemblyQualifiedName, properties, mappedTypes);
					break;
				}
				case Devart.LinqInsight.KnownQueryProviders.EntityFramework:
				{
					string connectionString = FindConnectionString(type, Devart.LinqInsight.KnownQueryProviders.EntityFramework, configFiles, out settings);
					// The provider name comes from the matched connection string entry. It stays
					// null when the string came from a raw constructor literal or when nothing
					// matched.
					string providerName = settings != null ? settings.ProviderName : null;
					Devart.LinqInsight.Implementation.EntityFrameworkQueryProvider entityFrameworkProvider = new Devart.LinqInsight.Implementation.EntityFrameworkQueryProvider(contextExpression, typeName, assemblyQualifiedName, isEfBaseContext, isEf6OrLater, hasDefaultConstructor, hasConnectionStringConstructor, providerName);
					entityFrameworkProvider.PossibleConnectionString = connectionString;
					provider = entityFrameworkProvider;
					break;
				}
				case Devart.LinqInsight.KnownQueryProviders.LinqToXml:
					provider = new Devart.LinqInsight.Implementation.LinqToXmlQueryProvider(contextExpression, typeName, assemblyQualifiedName);
					break;
				case Devart.LinqInsight.KnownQueryProviders.RavenDB:
					provider = new Devart.LinqInsight.Implementation.RavenDbQueryProvider(contextExpression, typeName, assemblyQualifiedName);
					break;
				// Any other kind is rejected with NotSupportedException carrying the kind's name.
				default:
					throw new System.NotSupportedException(kind.ToString());
			}
			// The NHibernate branch may already have set the path from the config it read.
			// Otherwise the matched connection string's file is used. Failing that, the path comes
			// from the config registered under the context assembly's simple name, and stays null
			// when there is no such entry.
			if (string.IsNullOrEmpty(configFilePath))
			{
				if (settings != null)
				{
					configFilePath = settings.CurrentConfiguration.FilePath;
				}
				else
				{
					configFiles.TryGetValue(type.Resolve().Module.Assembly.Name.Name, out configFilePath);
				}
			}
			return provider;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string FindConnectionString(Mono.Cecil.TypeReference type, Devart.LinqInsight.KnownQueryProviders kind, System.Collections.Generic.Dictionary<string, string> configFiles, out System.Configuration.ConnectionStringSettings settings)
		{
			settings = null;
			// With no config files there is nothing to search, so the result and the settings are
			// both null.
			if (configFiles.Count == 0)
			{
				return null;
			}
			// Connection strings are loaded using the simple names of two assemblies: the one that
			// defines the type and the one whose module holds the reference. These differ when the
			// context comes from another assembly.
			System.Collections.Generic.Dictionary<string, System.Configuration.ConnectionStringSettings> connectionStrings = Devart.LinqInsight.Implementation.ConfigUtils.LoadConnectionStrings(type.Resolve().Module.Assembly.Name.Name, type.Module.Assembly.Name.Name, configFiles);
			Mono.Cecil.TypeDefinition definition = type.Resolve();
			if (kind == Devart.LinqInsight.KnownQueryProviders.EntityFramework)
			{
				return FindEntityFrameworkConnectionString(definition, connectionStrings, out settings);
			}
			// LinqConnect and LinqToSql share the data-context lookup; every other kind except
			// Entity Framework gets no connection string.
			if (kind == Devart.LinqInsight.KnownQueryProviders.LinqConnect)
			{
				return FindDataContextConnectionString(definition, connectionStrings, out settings);
			}
			if(kind == Devart.LinqInsight.KnownQueryProviders.LinqToSql)
			{
				return FindDataContextConnectionString(definition, connectionStrings, out settings);
			}
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string FindEntityFrameworkConnectionString(Mono.Cecil.TypeDefinition type, System.Collections.Generic.Dictionary<string, System.Configuration.ConnectionStringSettings> connectionStrings, out System.Configuration.ConnectionStringSettings settings)
		{
			settings = null;
			// Only the parameterless constructor is inspected; a type that lacks one, or whose
			// constructor has no body, gives null.
			Mono.Cecil.MethodDefinition constructor = GetDefaultConstructor(type);
			if (constructor == null || !constructor.HasBody)
			{
				return null;
			}
			string connectionString = null;
			System.Collections.Generic.List<string> literals = GetStringLiterals(constructor.Body);
			if (literals.Count > 0)
			{
				// Each literal is tried first as a connection string name, then in the form
				// returned by the section-name parser. The first hit stops the search, so earlier
				// literals take priority.
				foreach (string literal in literals)
				{
					if (connectionStrings.TryGetValue(literal, out settings))
					{
						connectionString = settings.ConnectionString;
						break;
					}
					string sectionName = Devart.LinqInsight.Implementation.ConfigUtils.ParseEfConfigSectionName(literal);
					if (!string.IsNullOrEmpty(sectionName) && connectionStrings.TryGetValue(sectionName, out settings))
					{
						connectionString = settings.ConnectionString;
						break;
					}
				}
				// If no literal matched, the first literal itself becomes the connection string.
				// For example, literals "A" and "B" with no entry for either, directly or parsed,
				// yield "A".
				if (string.IsNullOrEmpty(connectionString))
				{
					connectionString = literals[0];
				}
			}
			// As a last step, the lookup tries an entry named after the type's short name. This
			// runs only when nothing above produced a non-empty string, such as when the
			// constructor has no literals.
			if (string.IsNullOrEmpty(connectionString) && connectionStrings.TryGetValue(type.Name, out settings))
			{
				connectionString = settings.ConnectionString;
			}
			return connectionString;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string FindDataContextConnectionString(Mono.Cecil.TypeDefinition type, System.Collections.Generic.Dictionary<string, System.Configuration.ConnectionStringSettings> connectionStrings, out System.Configuration.ConnectionStringSettings settings)
		{
			settings = null;
			Mono.Cecil.MethodDefinition constructor = GetDefaultConstructor(type);
			if (constructor == null || !constructor.HasBody)
			{
				return null;
			}
			// Same scan as the Entity Framework lookup, but with no section-name parsing and no
			// fallback by type name. When literals exist and none matches, the first literal is
			// returned as it is.
			System.Collections.Generic.List<string> literals = GetStringLiterals(constructor.Body);
			if (literals.Count > 0)
			{
				foreach (string literal in literals)
				{
					if (connectionStrings.TryGetValue(literal, out settings))
					{
						return settings.ConnectionString;
					}
				}
				return literals[0];
			}
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static System.Collections.Generic.List<string> GetStringLiterals(Mono.Cecil.Cil.MethodBody body)
		{
			System.Collections.Generic.List<string> literals = new System.Collections.Generic.List<string>();
			// Collects the operand of each ldstr instruction in IL order and skips empty strings,
			// so literals[0] is the earliest non-empty string the constructor loads.
			foreach (Mono.Cecil.Cil.Instruction instruction in body.Instructions)
			{
				if (instruction.OpCode.Equals(Mono.Cecil.Cil.OpCodes.Ldstr))
				{
					string literal = instruction.Operand as string;
					if (!string.IsNullOrEmpty(literal))
					{
						literals.Add(literal);
					}
				}
			}
			return literals;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static Mono.Cecil.MethodDefinition GetDefaultConstructor(Mono.Cecil.TypeDefinition type)
		{
			// Returns the first parameterless instance constructor of any accessibility, unlike
			// the check in CreateQueryProvider, which skips private constructors.
			foreach (Mono.Cecil.MethodDefinition method in type.Methods)
			{
				if (method.IsConstructor && !method.IsStatic && !method.HasParameters)
				{
					return method;
				}
			}
			return null;
		}
	}
}
