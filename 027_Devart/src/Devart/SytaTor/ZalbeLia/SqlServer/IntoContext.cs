/*
 * Code context listing variables, parameters, tables, schemas and databases, whose filter hides
 * tables and all parameters except output ones.
 */
using System.Data;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class IntoContext : CodeContext
	{
		public IntoContext(CodeContexts name)
			: base(name, DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Table | DeclarationType.Schema | DeclarationType.Database)
		{
		}

		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			// For example, an input parameter is rejected, an output parameter or a variable
			// passes, and a table is always rejected even though its type is listed.
			if (declaration.Type != DeclarationType.Table && (declaration.Type != DeclarationType.Parameter || ((ParameterDeclaration)declaration).Direction == ParameterDirection.Output))
			{
				return true;
			}
			return false;
		}
	}
}
