/*
 * Defines more completion contexts: object owners, ORDER BY, principals, securables and SELECT
 * column positions. Their constructors pick the candidate and owner types and set flags.
 * SelectColumnContext adds the shared column filter ahead of its base, and its list and expression
 * subclasses differ only in those flags.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Contexts
{
	public class ObjectOwnerContext : CodeContext
	{
		/// <summary>
		/// The single types argument gives the candidate types, and a declaration name is expected
		/// at this position.
		/// </summary>
		public ObjectOwnerContext(CodeContexts id, BitSet typesPriority)
			: base(id, typesPriority)
		{
			SetProperty("DeclarationExpected", true);
		}
	}

	public class OrderByContext : GroupByContext
	{

		/// <summary>
		/// Like GROUP BY, but column aliases are extra candidates and aggregate functions are
		/// allowed.
		/// </summary>
		public OrderByContext(CodeContexts id)
			: base(id, DeclarationType.ColumnAlias)
		{
			SetProperty("AllowAggregateFunction", true);
		}
	}

	public class PrincipalContext : CodeContext
	{
		public PrincipalContext(CodeContexts id) :
			base(id, DeclarationType.User | DeclarationType.Role, DeclarationType.Database)
		{
		}
	}

	public class SecurableContext : CodeContext
	{
		private static readonly BitSet SecurableTypes = DeclarationType.Table | DeclarationType.View | DeclarationType.Procedure | DeclarationType.Function | DeclarationType.TableValuedFunction |
													DeclarationType.Synonym | DeclarationType.UserDataType | DeclarationType.UserTableType | DeclarationType.ClrDataType |
													DeclarationType.User | DeclarationType.Role | DeclarationType.ApplicationRole;

		public SecurableContext(CodeContexts id) : base(id, SecurableTypes, DeclarationType.Database)
		{
		}
	}


	public class SelectColumnContext : ColumnContext
	{
		public SelectColumnContext(CodeContexts id)
			: base(id)
		{
			// Column keywords are offered, with table sources and aliases as local owners.
			AddType(DeclarationType.ColumnKeyword, null, TypesTree.TableSourceTypes | DeclarationType.Alias);
			SetProperty("ValidateTableVariable", true);
			SetProperty("GroupColumnsByTables", true);
			SetProperty("IsSelectStatement", true);
		}

		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISearchStrategyParameters parameters)
		{
			// The column filter runs first; the base filter is consulted only if it passes.
			return ColumnContext.FilterColumns(declaration, parameters.SyntaxContext) && base.DeclarationFilterPredicate(declaration, parameters);
		}
	}

	public class SelectListContext : SelectColumnContext
	{
		public SelectListContext(CodeContexts id) : base(id)
		{
			SetProperty("AllowedSmartTag", SmartTag.SmartName);
			SetProperty("AllowCheckColumns", true);
		}
	}

	public class SelectListExpressionContext : SelectColumnContext
	{
		public SelectListExpressionContext(CodeContexts id) : base(id)
		{
			SetProperty("AllowAggregateFunction", true);
			SetProperty("AllowCheckColumns", true);
			SetProperty("AllowGeneratingFromItems", true);
		}
	}
}
