/*
 * Sets up a SET-clause context. It adds table-like declarations, allows parameter info, forbids
 * multi-part identifiers and groups columns by table.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlSetContext : SetContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlSetContext(string name)
			: base(name)
		{
			base.AddType(DeclarationType.CteTable | DeclarationType.Schema | DeclarationType.LinkedServer | DeclarationType.Synonym | DeclarationType.ChangeSourceFunction | DeclarationType.TableValuedFunction);
			base.SetProperty("ParameterInfoAllowed", true);
			base.SetProperty("MultiPartIdentifierProhibited", true);
			base.SetProperty("GroupColumnsByTables", true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			// The inherited SetContext predicate is never consulted. FilterColumns alone decides
			// which declarations pass.
			return ColumnContext.FilterColumns(declaration, syntaxContext, position);
		}
	}
}
