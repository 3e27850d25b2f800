/*
 * Value context that adds columns and aliases, with table source as a further type argument, and
 * groups columns by their tables.
 */
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class CrossApplyContext : SqlValueContext
	{
		public CrossApplyContext(CodeContexts name)
			: base(name)
		{
			AddType(DeclarationType.Column | DeclarationType.Alias, null, null, DeclarationType.TableSource, null);
			SetProperty("GroupColumnsByTables", true);
		}

		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			// With no search criteria, a column or column keyword that has a parent passes only if
			// that parent is an unnamed query; parentless ones and all other types pass. With
			// criteria, the base decides.
			if (syntaxContext.SearchCriteria == null || syntaxContext.SearchCriteria.Count == 0)
			{
				if (declaration.Type == DeclarationType.Column || declaration.Type == DeclarationType.ColumnKeyword)
				{
					if (declaration.Parent != null)
					{
						return declaration.Parent.Type == DeclarationType.UnnamedQuery;
					}
					return true;
				}
				return true;
			}
			return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
		}
	}
}
