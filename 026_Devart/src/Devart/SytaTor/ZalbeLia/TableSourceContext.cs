/*
 * Code context for table sources: its base receives join clauses, DML aliases, tables, views,
 * synonyms and databases, and each instance sets IsColumnsOwner to true. Clone builds a new
 * instance through the constructor and then copies state onto it.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;


namespace Devart.SytaTor.ZalbeLia
{
  public class TableSourceContext : CodeContext
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public
    TableSourceContext(string name)
      : base(name, Devart.SytaTor.DeclarationRepository.DeclarationType.JoinClause |
                    Devart.SytaTor.DeclarationRepository.DeclarationType.DmlAlias |
                    Devart.SytaTor.DeclarationRepository.DeclarationType.Table |
                    Devart.SytaTor.DeclarationRepository.DeclarationType.View |
                    Devart.SytaTor.DeclarationRepository.DeclarationType.Synonym |
                    Devart.SytaTor.DeclarationRepository.DeclarationType.Database)
    {
      SetProperty("IsColumnsOwner", (object)true);
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public override object Clone()
    {
      // Going through the constructor sets the declaration kinds and IsColumnsOwner on the clone
      // before CopyTo runs with this instance as the source.
      var clone = new TableSourceContext(Name);
      CopyTo(clone);
      return clone;
    }
  }
}
