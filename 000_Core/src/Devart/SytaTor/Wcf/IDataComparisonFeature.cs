using System.Threading.Tasks;

namespace Devart.SytaTor.Wcf
{
  /// <summary>
  /// The studio's COM service (ISytaTorService) as the data compare add-in (029) calls it: it opens a data comparison
  /// of two databases in the studio, each given by its connection string and database name.
  /// </summary>
  public interface IDataComparisonFeature
  {
    Task CompareData(string sourceConnectionString, string sourceDatabase, string targetConnectionString, string targetDatabase);
  }
}
