/*
 * Adds SQL Server lookup rules to the generic declaration resolver. Column references search table
 * sources. CTE tables and DML aliases win over other candidates. Schema-level and server-level
 * kinds also search schemas and linked servers. A synonym that the base resolver cannot bind gets
 * a second attempt, with its own schema and database as default owners, and then possibly a third
 * with a fallback schema.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.DeclarationRepository.SqlServer;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.SqlServer;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	class SqlDeclarationResolver : DeclarationResolver
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlDeclarationResolver(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment) : base(container, environment)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool ResolveInternal(IDeclaration declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader, bool force)
		{
			// The base rules run first; the synonym retry happens only when they fail and the
			// declaration is a synonym, which is then treated as a reference.
			bool res = base.ResolveInternal(declaration, defaultOwners, loader, force);
			if (!res && declaration.Type == DeclarationType.Synonym)
				res = ResolveSynonym((IDeclarationReference)declaration, defaultOwners, loader);
			return res;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override BitSet GetReferencedType(IDeclarationReference declaration)
		{
			// Column and MultiColumn references are matched against table sources instead of the
			// base mapping.
			if (declaration.Type == DeclarationType.MultiColumn || declaration.Type == DeclarationType.Column)
				return DeclarationType.TableSource;
			return base.GetReferencedType(declaration);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IDeclaration GetFitDeclaration(IDeclarationReference declaration, IList<IDeclaration> candidates)
		{
			// When the reference may point at a CTE table or DML alias, the first candidate of
			// either kind, in list order, is taken without the base choice.
			if (IntersectionMasks(declaration.ReferencedType, DeclarationType.CteTable | DeclarationType.DmlAlias))
			{
				foreach (IDeclaration candidate in candidates)
				{
					if (candidate.Type == DeclarationType.CteTable || candidate.Type == DeclarationType.DmlAlias)
						return candidate;
				}
			}
			return base.GetFitDeclaration(declaration, candidates);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override BitSet GetSourceTypes(BitSet type)
		{
			// Adds container kinds to the requested kinds, e.g. a schema-level kind adds Schema;
			// the base is asked only about the added containers, and the original bits are always
			// kept in the result.
			BitSet res = DeclarationType.None;
			if (IntersectionMasks(DeclarationType.SchemaLevelObjects, type))
				res |= DeclarationType.Schema;
			if (IntersectionMasks(DeclarationType.ServerLevelObjects, type))
				res |= DeclarationType.LinkedServer;
			res |= base.GetSourceTypes(res);
			return type | res;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ResolveSynonym(IDeclarationReference declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
		{
			bool res = false;
			if (declaration.ReferencedType != null)
			{
				// Parent is taken as the synonym's schema and its parent as the database, so both
				// levels must exist.
				string schema = declaration.Parent.Name;
				string database = declaration.Parent.Parent.Name;
				DefaultNameMap sameNames = new DefaultNameMap(defaultOwners);
				sameNames[DeclarationType.Schema] = schema;
				sameNames[DeclarationType.Database] = database;
				string defSchema = defaultOwners[DeclarationType.Schema];
				string defDatabase = defaultOwners[DeclarationType.Database];
				// First attempt: the synonym's own schema and database act as the default owners.
				if (!(res = FillReference(declaration, sameNames, loader)))
				{
					string defautSchemaName = null;
					// Example: a synonym in Sales.app with default database Main retries as
					// Sales.dbo; in the default database with a different schema, it retries with
					// the default schema; otherwise there is no retry.
					if (database != defaultOwners[DeclarationType.Database])
						defautSchemaName = "dbo";
					else if (schema != defSchema)
						defautSchemaName = defSchema;
					if (!string.IsNullOrEmpty(defautSchemaName))
					{
						sameNames[DeclarationType.Schema] = defautSchemaName;
						// The database override from the first attempt stays in place; only the
						// schema changes.
						return FillReference(declaration, sameNames, loader);
					}
				}
			}
			return res;
		}
	}
}
