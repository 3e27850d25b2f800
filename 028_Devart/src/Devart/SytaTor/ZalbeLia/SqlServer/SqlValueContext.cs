/*
 * Sets up the SQL Server expression context for values. It adds schemas, linked servers and system
 * variables, filters columns by position, and accepts every variable.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlValueContext : ExpressionContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlValueContext(string name)
			: base(name)
		{
			base.AddType(DeclarationType.Schema | DeclarationType.LinkedServer | DeclarationType.SystemVariable);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			ReferenceDeclaration referenceDeclaration = null;
			// The declaration itself is tried as a reference first, and its parent only after
			// that. So a column nested under a reference is judged by the parent's position.
			if (declaration.Type == DeclarationType.Column && ((referenceDeclaration = (declaration as ReferenceDeclaration)) != null || (referenceDeclaration = (declaration.Parent as ReferenceDeclaration)) != null))
			{
				// Such a column passes only if the reference's relative position to the caret is
				// negative. Columns with no reference on either level go to the base filter.
				return referenceDeclaration.GetRelativePos(position) < 0;
			}
			return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool IsVariableAllowed(IDeclaration declaration)
		{
			// Every variable is accepted, whatever its declaration.
			return true;
		}
	}
}
