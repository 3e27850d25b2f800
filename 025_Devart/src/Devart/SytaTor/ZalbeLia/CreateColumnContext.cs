/*
 * Context for column definitions in a create statement. It offers columns, tables and functions,
 * with databases, variables and parameters as owners and table sources as local owners.
 */
using System;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;
using SyntaxTree;

namespace Devart.SytaTor.ZalbeLia
{
	public class CreateColumnContext : CodeContext
	{
		private static readonly BitSet ContextTypes = DeclarationType.Column | DeclarationType.Table | DeclarationType.Function | DeclarationType.BuiltInFunction;
		private static readonly BitSet ContextOwnerTypes = DeclarationType.Database | DeclarationType.Variable | DeclarationType.Parameter;
        
		#region Constructors

		public CreateColumnContext(string name)
			: base(name, ContextTypes, ContextOwnerTypes, DeclarationType.TableSource, KeywordFilter.ExcludeFunction)
		{
			this.SetProperty("ParameterInfoAllowed", true);
		}

        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, System.Drawing.Point position)
        {
            // Variables and parameters, which are admitted as owners, are kept only if they are
            // table sources; every other type goes to the base filter.
            if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
            {
                return declaration.IsTableSource();
            }

            return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
        }

		#endregion
	}
}
