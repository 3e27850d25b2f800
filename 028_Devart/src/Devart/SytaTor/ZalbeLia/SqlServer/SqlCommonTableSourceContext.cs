/*
 * Provides the common SQL Server table-source context. It adds CTEs, variables, parameters,
 * schemas, linked servers and synonyms to the inherited table-source types. It then drops any
 * variable or parameter that is not itself a table source.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlCommonTableSourceContext : TableSourceContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlCommonTableSourceContext(string name)
			: base(name)
		{
			base.AddType(DeclarationType.CteTable | DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Schema | DeclarationType.LinkedServer | DeclarationType.Synonym);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object Clone()
		{
			SqlCommonTableSourceContext sqlCommonTableSourceContext = new SqlCommonTableSourceContext(base.Name);
			this.CopyTo(sqlCommonTableSourceContext);
			return sqlCommonTableSourceContext;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			// A variable or parameter is decided only by IsTableSource, and the base filter never
			// sees it. For example, a scalar int variable is rejected and a table variable is
			// kept. All other declaration types go to the base filter.
			return (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter) ? declaration.IsTableSource() : base.DeclarationFilterPredicate(declaration, syntaxContext, position);
		}
	}
}
