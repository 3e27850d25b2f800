// Stand-in for the legacy filter control's view info: the sizes of the tree's rows and indents, the colours of a
// caption's elements, and what the operation menus offer and show.
using System.Collections.Generic;
using System.Drawing;
using DevExpress.Utils;

namespace DevExpress.LegacyFiltering
{
  public class FilterControlViewInfo
  {
    public const int DefaultTopMargin = 3;
    public const int DefaultLeftMargin = 3;

    public FilterControlViewInfo(FilterControl owner)
    {
      OwnerControl = owner;
      DefaultImageSize = new Size(16, 16);
    }

    public FilterControl OwnerControl { get; private set; }

    public AppearanceObject PaintAppearance { get { return OwnerControl.Appearance; } }

    public Size DefaultImageSize { get; private set; }

    public int SingleLineHeight { get { return System.Math.Max(PaintAppearance.Font.Height, DefaultImageSize.Height) + 2; } }

    public int TextTop { get { return 1; } }

    public int NodeSeparatorHeight { get { return 2; } }

    public int NodeHeight { get { return TextTop + SingleLineHeight + NodeSeparatorHeight; } }

    public int LevelIndent { get { return 20; } }

    public Color GroupOperatorColor { get { return Color.Red; } }

    public Color OperatorColor { get { return Color.Green; } }

    public Color FieldNameColor { get { return Color.Blue; } }

    public Color ValueColor { get { return Color.Black; } }

    public Color EmptyValueColor { get { return Color.Gray; } }

    /// <summary>The operations the operation menu offers for a column.</summary>
    public IList<ClauseType> GetClauseMenuTypes(FilterColumn column, ClauseType[] types)
    {
      var result = new List<ClauseType>();
      foreach (ClauseType type in types)
        if (AllowAddClauseTypeInMenu(column, type))
          result.Add(type);
      return result;
    }

    public string GetClauseMenuText(ClauseType type) { return GetOperationName(type); }

    public Image GetClauseMenuImage(ClauseType type) { return GetClauseImageByType(type); }

    public Image GetGroupMenuImage(GroupType type) { return GetGroupImageByType(type); }

    protected virtual bool AllowAddClauseTypeInMenu(FilterColumn column, ClauseType type)
    {
      return column == null || (column.IsValidClause(type) && (column.ClauseClass == FilterColumnClauseClass.DateTime || !IsDateTimeOperatorClause(type)));
    }

    protected virtual string GetOperationName(ClauseType type)
    {
      return OperationHelper.GetMenuStringByType(type);
    }

    protected virtual Image GetClauseImageByType(ClauseType type)
    {
      return null;
    }

    protected virtual Image GetGroupImageByType(GroupType type)
    {
      return null;
    }

    /// <summary>Operations that only date columns offer; the plain set has none.</summary>
    protected virtual bool IsDateTimeOperatorClause(ClauseType type)
    {
      return false;
    }
  }
}
