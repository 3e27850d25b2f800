using Devart.Shell;
using Devart.SytaTor.Compare;

namespace Devart.SytaTor.SourceControl.SqlServer
{
  /// <summary>
  /// The SQL Server provider's options of a database's link to source control (020's abstract
  /// SourceControlOptionsBase, which no file implemented): the link's folders from the base, and the options of the
  /// provider's schema comparison, taken from the same container.
  /// </summary>
  public class SqlSourceControlOptions : SourceControlOptionsBase
  {
    public SqlSourceControlOptions(IIocContainer container)
    {
      SchemaComparisonOptions = container.Resolve<ISchemaComparisonOptions>();
    }
  }
}
