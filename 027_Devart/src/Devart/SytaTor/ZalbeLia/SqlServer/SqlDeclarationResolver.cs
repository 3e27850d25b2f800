using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	/// <summary>
	/// Resolves SQL Server declarations, adding synonym resolution and SQL Server rules for column
	/// sources, fit candidates and qualifier types.
	/// </summary>
	internal class SqlDeclarationResolver : DeclarationResolver
	{
		public SqlDeclarationResolver(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment)
			: base(container, environment)
		{
		}

		protected override bool ResolveInternal(IDeclaration declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader, bool force)
		{
			// The base resolver runs first; synonym handling is tried only when it reports the
			// declaration unhandled.
			bool handled = base.ResolveInternal(declaration, defaultOwners, loader, force);
			if (!handled && declaration.Type.Contains(DeclarationType.Synonym))
			{
				// The cast assumes any declaration whose type includes Synonym also implements
				// IDeclarationReference; otherwise this throws InvalidCastException.
				handled = ResolveSynonym((IDeclarationReference) declaration, defaultOwners, loader);
			}
			return handled;
		}

		protected override BitSet GetReferencedType(IDeclarationReference declaration)
		{
			// SQL SERVER: column references are searched only among the table-like referenced sources
			if (declaration.Type == DeclarationType.MultiColumn || declaration.Type == DeclarationType.Column)
				return DeclarationType.TableSource;
			else
				return base.GetReferencedType(declaration);
		}

		/// <summary>
		/// When the reference may point at a CTE or DML alias, the first such candidate wins over
		/// the base choice, so these shadow other objects of the same name.
		/// </summary>
		protected override IDeclaration GetFitDeclaration(IDeclarationReference declaration, IList<IDeclaration> candidates)
		{
			if (IntersectionMasks(declaration.ReferencedType, DeclarationType.CteTable | DeclarationType.DmlAlias))
				foreach (IDeclaration candidate in candidates)
				{
					if (candidate.Type == DeclarationType.CteTable)
					{
						return candidate;
					}
					else if (candidate.Type == DeclarationType.DmlAlias)
					{
						return candidate;
					}
				}
			return base.GetFitDeclaration(declaration, candidates);
		}

		protected override BitSet GetSourceTypes(BitSet type)
		{
			// Collects the container types that may qualify a name of the given type, then merges
			// them into the type itself.
			BitSet sources = DeclarationType.None;
			if (IntersectionMasks(DeclarationType.SchemaLevelObjects, type))
				sources |= DeclarationType.Schema;
			// This condition is wrong. It suppose that one object qualified with 2 names can't belong to another server\database
			// It works because server-level objects and db-level objects has name separataion.
			// In fact DatbaseObject and ServerObject are overlaps
			if (IntersectionMasks(DeclarationType.ServerLevelObjects, type))
				sources |= (DeclarationType.LinkedServer | DeclarationType.Server);
			// The base is asked about the sources found here, not about the original type, so it
			// can add owners of schemas and servers.
			sources |= base.GetSourceTypes(sources);
			type |= sources;
			return type;
		}

		private bool ResolveSynonym(IDeclarationReference declaration, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
		{
			bool resolved = false;
			if (declaration.ReferencedType != null)
			{

				// The synonym's parent is taken as its schema and the grandparent as its database;
				// either may be missing.
				string schema = declaration?.Parent?.Name;
				string db = declaration?.Parent?.Parent?.Name;
				// Defaults are copied so that overriding schema or database here does not change
				// the caller's map.
				var context = new DefaultNameMap(defaultOwners.GetCurrentOwners());
				if (!string.IsNullOrEmpty(schema))
					context[DeclarationType.Schema] = schema;
				if (!string.IsNullOrEmpty(db))
					context[DeclarationType.Database] = db;
				if (!(resolved = FillReference(declaration, context, loader)))
				{
					// check again (case raw2 here may help)
					// select raw2 from dbo.tbl
					// synonym[dbo.raw2] -> server.schema.raw2
					// previously workspace-defined raw tables had a precedence.
					// if explicit schema did not matched, we can assume that the synonym targets exactly a database-defined object
					// if explicitly provided schema did not match, try matching database-level object
					// add "same schema as reference", as well - workaround for DBA catalog (SytaTor 2730)

					string defaultSchema = defaultOwners.GetCurrentOwner(DeclarationType.Schema);
					string defaultDb = defaultOwners.GetCurrentOwner(DeclarationType.Database);

					string newSchema = null;

					// A synonym in another database falls back to the dbo schema; one in the
					// default database but another schema falls back to the default schema.
					if (!string.IsNullOrEmpty(db) && db != defaultDb)
						newSchema = "dbo";
					else if (schema != defaultSchema)
						newSchema = defaultSchema;

					// When neither rule yields a schema, the first failed result (false) is
					// returned.
					if (!string.IsNullOrEmpty(newSchema))
					{
						context[DeclarationType.Schema] = newSchema;
						return FillReference(declaration, context, loader);
					}
				}
			}
			return resolved;
		}
	}
}
