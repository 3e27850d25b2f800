/*
 * Adapts declaration resolution, keyword ordering and identifier parsing for SQL Server. The
 * resolver runs the base logic first and falls back to synonym handling, which retries the lookup
 * with the schema and database taken from the synonym's parents. It also widens source and
 * referenced types so that columns are looked up in table sources and schema-level or server-level
 * objects are looked up in their containers. The comparer places non-command keywords before
 * commands, and the identifier state treats a double colon as namespace access.
 */
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;
using System.Collections.Generic;
using System.Threading;
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlServerDeclarationResolver : DeclarationResolver
	{
		public SqlServerDeclarationResolver(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment)
			: base(container, environment)
		{
		}

		protected override bool ResolveInternal(IDeclaration declaration, IDefaultNameMap nameMap, IIncompletesStorage repository, bool hasRepeats, CancellationToken cancellationToken)
		{
			// The synonym fallback runs only when base resolution fails and the declaration type
			// includes Synonym.
			bool flag = base.ResolveInternal(declaration, nameMap, repository, hasRepeats, cancellationToken);
			if (!flag && declaration.Type.Contains(DeclarationType.Synonym))
			{
				flag = Resolve((IDeclarationReference)declaration, nameMap, repository, cancellationToken);
			}
			return flag;
		}

		protected override BitSet GetReferencedType(IDeclarationReference reference)
		{
			if (reference.Type == DeclarationType.MultiColumn || reference.Type == DeclarationType.Column)
			{
				return base.TypesTree.TableSourceTypes;
			}
			return base.GetReferencedType(reference);
		}

		protected override IDeclaration GetFitDeclaration(IDeclarationReference reference, IList<IDeclaration> declarations)
		{
			// When the reference may be a CTE table or DML alias, the first declaration of exactly
			// one of those types wins, in list order.
			if (base.IntersectionMasks(reference.ReferencedType, DeclarationType.CteTable | DeclarationType.DmlAlias))
			{
				foreach (IDeclaration declaration in declarations)
				{
					if (declaration.Type == DeclarationType.CteTable || declaration.Type == DeclarationType.DmlAlias)
					{
						return declaration;
					}
				}
			}
			return base.GetFitDeclaration(reference, declarations);
		}

		protected override BitSet GetSourceTypes(BitSet types)
		{
			BitSet bitSet = DeclarationType.None;
			if (base.IntersectionMasks(DeclarationType.SchemaLevelObjects, types))
			{
				bitSet |= DeclarationType.Schema;
			}
			if (base.IntersectionMasks(DeclarationType.ServerLevelObjects, types))
			{
				bitSet |= DeclarationType.LinkedServer | DeclarationType.Server;
			}
			// The base is given only the container types added here, not the original types; the
			// result is the original types plus these containers and their own sources.
			bitSet |= base.GetSourceTypes(bitSet);
			return types | bitSet;
		}

		private bool Resolve(IDeclarationReference reference, IDefaultNameMap nameMap, IIncompletesStorage repository, CancellationToken cancellationToken)
		{
			bool flag = false;
			if (reference.ReferencedType != null)
			{
				string name = ((IDeclaration)reference)?.Parent?.Name;
				string name2 = ((IDeclaration)reference)?.Parent?.Parent?.Name;
				if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(name2))
				{
					return flag;
				}
				// Cloned so that the owner changes below never alter the caller's name map.
				IDefaultNameMap defaultNameMap = (IDefaultNameMap)((System.ICloneable)nameMap).Clone();
				if (!string.IsNullOrEmpty(name))
				{
					defaultNameMap.SetCurrentOwner(DeclarationType.Schema, name);
				}
				if (!string.IsNullOrEmpty(name2))
				{
					defaultNameMap.SetCurrentOwner(DeclarationType.Database, name2);
				}
				string currentOwner = nameMap.GetCurrentOwner(DeclarationType.Schema);
				string currentOwner2 = nameMap.GetCurrentOwner(DeclarationType.Database);
				// Fallback example: if a synonym targeting otherdb.sales.x fails and otherdb is
				// not the current database, the lookup is retried with schema dbo; in the current
				// database it is retried with the current schema, but only if sales differs from
				// it.
				if (!(flag = FillReference(reference, defaultNameMap, repository, cancellationToken)))
				{
					string text = null;
					if (!string.IsNullOrEmpty(name2) && name2 != currentOwner2)
					{
						text = "dbo";
					}
					else if (name != currentOwner)
					{
						text = currentOwner;
					}
					if (!string.IsNullOrEmpty(text))
					{
						defaultNameMap.SetCurrentOwner(DeclarationType.Schema, text);
						return FillReference(reference, defaultNameMap, repository, cancellationToken);
					}
				}
			}
			return flag;
		}
	}
	internal class SqlServerKeywordComparer : KeywordComparer
	{
		/// <summary>
		/// Commands sort after non-commands, and items in the same group are ordered by
		/// invariant-culture text; for example, the non-command AS against the command SELECT gives
		/// -1.
		/// </summary>
		public override int Compare(ICompletionItem x, ICompletionItem y)
		{
			KeywordItem keywordItem = x as KeywordItem;
			KeywordItem keywordItem2 = y as KeywordItem;
			if (keywordItem.IsCommand)
			{
				if (!keywordItem2.IsCommand)
				{
					return 1;
				}
				return System.StringComparer.InvariantCulture.Compare(x.Text, y.Text);
			}
			if (!keywordItem2.IsCommand)
			{
				return System.StringComparer.InvariantCulture.Compare(x.Text, y.Text);
			}
			return -1;
		}
	}
	internal class SqlServerComplexIdentifierState : LookAheadComplexIdentifierState
	{
		public SqlServerComplexIdentifierState(SqlSyntaxSchema schema)
			: base(schema)
		{
		}

		protected override MemberModifier MemberAccess(SytaTor.LanguageService.Lexer.IToken token)
		{
			if (syntaxSchema.IsDoubleColon(token.Type))
			{
				return MemberModifier.NameSpace;
			}
			return base.MemberAccess(token);
		}
	}
}
