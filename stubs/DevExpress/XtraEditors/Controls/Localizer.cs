// Stand-in for the DevExpress XtraEditors Localizer and StringId: the editors' own strings (here the filter's group and
// clause operation names), answered by the active localizer.
using System.Collections.Generic;
using DevExpress.Utils.Localization;

namespace DevExpress.XtraEditors.Controls
{
  public enum StringId
  {
    FilterGroupAnd, FilterGroupOr, FilterGroupNotAnd, FilterGroupNotOr,
    FilterClauseEquals, FilterClauseDoesNotEqual, FilterClauseGreater, FilterClauseGreaterOrEqual, FilterClauseLess,
    FilterClauseLessOrEqual, FilterClauseBetween, FilterClauseNotBetween, FilterClauseContains, FilterClauseDoesNotContain,
    FilterClauseBeginsWith, FilterClauseEndsWith, FilterClauseLike, FilterClauseNotLike, FilterClauseIsNull,
    FilterClauseIsNotNull, FilterClauseAnyOf, FilterClauseNoneOf
  }

  public class Localizer : XtraLocalizer<StringId>
  {
    private static Localizer active;

    private static readonly Dictionary<StringId, string> strings = new Dictionary<StringId, string>
    {
      { StringId.FilterGroupAnd, "And" }, { StringId.FilterGroupOr, "Or" }, { StringId.FilterGroupNotAnd, "Not And" },
      { StringId.FilterGroupNotOr, "Not Or" }, { StringId.FilterClauseEquals, "Equals" },
      { StringId.FilterClauseDoesNotEqual, "Does not equal" }, { StringId.FilterClauseGreater, "Is greater than" },
      { StringId.FilterClauseGreaterOrEqual, "Is greater than or equal to" }, { StringId.FilterClauseLess, "Is less than" },
      { StringId.FilterClauseLessOrEqual, "Is less than or equal to" }, { StringId.FilterClauseBetween, "Is between" },
      { StringId.FilterClauseNotBetween, "Is not between" }, { StringId.FilterClauseContains, "Contains" },
      { StringId.FilterClauseDoesNotContain, "Does not contain" }, { StringId.FilterClauseBeginsWith, "Begins with" },
      { StringId.FilterClauseEndsWith, "Ends with" }, { StringId.FilterClauseLike, "Is like" },
      { StringId.FilterClauseNotLike, "Is not like" }, { StringId.FilterClauseIsNull, "Is blank" },
      { StringId.FilterClauseIsNotNull, "Is not blank" }, { StringId.FilterClauseAnyOf, "Is any of" },
      { StringId.FilterClauseNoneOf, "Is none of" }
    };

    /// <summary>The localizer in use; the English one until another is set.</summary>
    public static Localizer Active
    {
      get { return active ?? (active = new Localizer()); }
      set { active = value; }
    }

    public override string GetLocalizedString(StringId id)
    {
      string text;
      return strings.TryGetValue(id, out text) ? text : id.ToString();
    }
  }
}
