/*
 * Column context for select statements that adds column keywords, validates table variables and
 * groups columns by tables.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Utils;
using Devart.Shell.Common;
using Antlr3.Runtime;
using SyntaxTree;

namespace Devart.SytaTor.ZalbeLia
{
	public class SelectColumnContext : ColumnContext
	{
		public SelectColumnContext(string name)
			: base(name)
		{
			// Passes the current TypeFilter with ColumnKeyword added and restricts local owners to
			// table sources and aliases.
			this.AddType(TypeFilter | DeclarationType.ColumnKeyword, null, DeclarationType.TableSource | DeclarationType.Alias);
			this.SetProperty("ValidateTableVariable", true);
			this.SetProperty("GroupColumnsByTables", true);
			this.SetProperty("IsSelectStatement", true);
        }

		#region Methods
        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, System.Drawing.Point position)
        {
            // FilterColumns runs first and short-circuits, so the base filter sees only the
            // declarations that FilterColumns accepts.
            return ColumnContext.FilterColumns(declaration, syntaxContext, position) && base.DeclarationFilterPredicate(declaration, syntaxContext, position);
        }
        #endregion

    }
}
