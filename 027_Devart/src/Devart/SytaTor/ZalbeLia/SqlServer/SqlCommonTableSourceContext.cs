/*
 * Table source context that also offers CTE tables, variables, parameters, schemas, linked
 * servers, synonyms and servers, keeping variables and parameters only when they are table
 * sources.
 */
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlCommonTableSourceContext : TableSourceContext
	{
		public SqlCommonTableSourceContext(CodeContexts name)
			: base(name)
		{
			AddType(DeclarationType.CteTable | DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Schema | DeclarationType.LinkedServer | DeclarationType.Synonym | DeclarationType.Server);
		}

		public override object Clone()
		{
			// Rebuilt through the constructor so the added types are set, then CopyTo brings over
			// this instance's state.
			SqlCommonTableSourceContext context = new SqlCommonTableSourceContext(Id);
			CopyTo(context);
			return context;
		}

		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			// A variable or parameter is shown only if IsTableSource holds, for example a table
			// variable; the base is not consulted for them.
			if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
			{
				return declaration.IsTableSource();
			}
			return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
		}
	}
}
