namespace Devart.SytaTor.QueryBuilder
{
  using ClauseType = DevExpress.LegacyFiltering.ClauseType;

  /// <summary>
  /// A clause of the criteria editors named by the statement's operator ("Equality", "Like"), as the clause nodes make
  /// their default one (no file held it; written from 004's callers, beside CriteriaGroupType): its name is the operator's,
  /// which the editor's menu and operator checks read; its value and image are the filter's clause of the same name
  /// (Equal where none is).
  /// </summary>
  public class CriteriaClauseType : ClauseType
  {
    public CriteriaClauseType(string operatorName)
      : base(Nearest(operatorName).Value, operatorName, Nearest(operatorName).ImageIndex)
    {
    }

    private static ClauseType Nearest(string operatorName)
    {
      foreach (ClauseType type in Equal.Values)
        if (type.ToString() == operatorName)
          return type;
      return Equal;
    }
  }
}
