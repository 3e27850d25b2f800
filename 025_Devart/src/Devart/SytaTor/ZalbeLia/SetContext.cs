/*
 * Context that offers aliases, columns, variables, parameters, tables, views and databases, with
 * table sources as local owners. SetValueContext builds on it.
 */
using Devart.SytaTor.DeclarationRepository;
using SyntaxTree;

namespace Devart.SytaTor.ZalbeLia
{
    public class SetContext : CodeContext
    {
        private static readonly BitSet ContextTypes = DeclarationType.Alias | DeclarationType.Column | DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Table | DeclarationType.View | DeclarationType.Database;

        #region Constructors

        public SetContext(string name)
            : base(name, ContextTypes, null, DeclarationType.TableSource)
        {

        }
        #endregion

    }
}
