/*
 * Code context listing CTE tables, aliases, variables, parameters, tables, views, table-valued
 * functions, synonyms, schemas, databases, linked servers and servers, with parameter info allowed
 * and a smart tag setting.
 */
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlDmlTargetUpdateContext : CodeContext
	{
		public SqlDmlTargetUpdateContext(CodeContexts name)
			: base(name, DeclarationType.CteTable | DeclarationType.Alias | DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Table | DeclarationType.View | DeclarationType.TableValuedFunction | DeclarationType.Synonym | DeclarationType.Variable | DeclarationType.Schema | DeclarationType.Database | DeclarationType.LinkedServer | DeclarationType.Server)
		{
			SetProperty("ParameterInfoAllowed", true);
			SetProperty("AllowedSmartTag", 3);
		}

		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			// A variable or parameter is shown only if IsTableSource holds; all other declarations
			// go to the base filter.
			if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
			{
				return declaration.IsTableSource();
			}
			return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
		}
	}
}
