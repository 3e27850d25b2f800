/*
 * Select-list completion context that adds schemas, linked servers, servers and synonyms to the
 * base declaration types, and adds the column keyword type to the column set.
 */
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class SqlDmlSelectListContext : DmlSelectListContext
  {
    public SqlDmlSelectListContext(CodeContexts name)
      : base(name)
    {
      AddType(DeclarationType.Schema | DeclarationType.LinkedServer | DeclarationType.Server | DeclarationType.Synonym);
    }

    protected override BitSet GetColumns()
    {
      return base.GetColumns() | DeclarationType.ColumnKeyword;
    }

    public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, System.Drawing.Point position)
    {
      // The column filter runs first, so the base predicate is never evaluated for a declaration
      // that the column filter rejects.
      return ColumnContext.FilterColumns(declaration, syntaxContext, position) &&
             base.DeclarationFilterPredicate(declaration, syntaxContext, position);
    }
  }
}
