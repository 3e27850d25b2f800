/*
 * Context for columns named in data-modification statements. It offers columns plus the tables,
 * views, functions, synonyms, prefixes and databases that can qualify them, and it validates table
 * variables. Its filter keeps a variable or parameter only when that variable or parameter is a
 * table source.
 */
using System.Drawing;
using Devart.SytaTor.Core;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
    public class DmlColumnContext : CodeContext
    {
        private static readonly BitSet ContextTypes = DeclarationType.Column | DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Table | DeclarationType.View | DeclarationType.TableValuedFunction | DeclarationType.Synonym | DeclarationType.ColumnPrefix | DeclarationType.Database;

        #region Constructors

        public DmlColumnContext(string name)
            : base(name, ContextTypes, null, DeclarationType.TableSource)
        {
            SetProperty("ValidateTableVariable", true);
        }

        #endregion

        #region Methods

        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
        {

            // Decisions about variables and parameters are made here and never reach the base
            // filter.
            if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
            {
                return declaration.IsTableSource();
            }

            return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
        }

        #endregion

    }
}
