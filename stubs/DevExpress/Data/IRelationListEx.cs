// Stand-in for DevExpress.Data.IRelationListEx: a relation list whose rows each have their own relations.
namespace DevExpress.Data
{
  public interface IRelationListEx : IRelationList
  {
    int GetRelationCount(int rowIndex);
    string GetRelationDisplayName(int rowIndex, int relationIndex);
  }
}
