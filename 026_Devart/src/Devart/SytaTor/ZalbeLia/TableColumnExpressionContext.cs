/*
 * Expression context that adds columns, passing Table and Database as a second flag set and Table
 * as the third argument.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;


namespace Devart.SytaTor.ZalbeLia
{
  public class TableColumnExpressionContext : ExpressionContext
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public
    TableColumnExpressionContext(string name)
      : base(name)
    {
      AddType(Devart.SytaTor.DeclarationRepository.DeclarationType.Column, Devart.SytaTor.DeclarationRepository.DeclarationType.Table | Devart.SytaTor.DeclarationRepository.DeclarationType.Database, DeclarationType.Table);
    }
  }
}
