/*
 * Sets up the context for constraint declarations, passing the base a table-or-database owner
 * combination and the table type.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public class AlterTableConstraintContext : CodeContext
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AlterTableConstraintContext(string name) : base(name, DeclarationType.Constraint, DeclarationType.Table | DeclarationType.Database, DeclarationType.Table)
        {
            SetProperty("AnalyzeReference", (object) false);
        }
    }
}
