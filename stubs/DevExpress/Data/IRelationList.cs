// Stand-in for DevExpress.Data.IRelationList: a list whose rows have detail lists (master-detail grids).
using System.Collections;

namespace DevExpress.Data
{
  public interface IRelationList
  {
    int RelationCount { get; }
    IList GetDetailList(int rowIndex, int relationIndex);
    string GetRelationName(int rowIndex, int relationIndex);
    bool IsMasterRowEmpty(int rowIndex, int relationIndex);
  }
}
