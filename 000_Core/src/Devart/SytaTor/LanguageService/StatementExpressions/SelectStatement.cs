using System.Linq;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// The model of a SELECT statement that the query builder edits: its select list, FROM list and the
  /// joins between the FROM list's items, WHERE, GROUP BY, HAVING and ORDER BY. A statement held by
  /// another node is a subquery.
  /// </summary>
  public class SelectStatement : Expression
  {
    public SelectStatement(IDbLanguageService languageService, Expression parent)
    {
      LanguageService = languageService;
      ParentExpression = parent;
      SelectList = Own(new SelectItemCollection());
      FromList = Own(new FromItemCollection());
      JoinList = Own(new ExpressionCollection<JoinItem>());
      GroupList = Own(new GroupItemCollection());
      OrderList = Own(new GroupItemCollection());
    }

    private T Own<T>(T list) where T : Expression
    {
      list.ParentExpression = this;
      return list;
    }

    public IDbLanguageService LanguageService { get; private set; }

    public override ExpressionType ExpressionType
    {
      get { return ExpressionType.SelectStatement; }
    }

    public SelectItemCollection SelectList { get; private set; }

    public FromItemCollection FromList { get; private set; }

    public ExpressionCollection<JoinItem> JoinList { get; private set; }

    public Expression WhereList { get; set; }

    public GroupItemCollection GroupList { get; private set; }

    public Expression HavingList { get; set; }

    public GroupItemCollection OrderList { get; private set; }

    /// <summary>SELECT DISTINCT.</summary>
    public bool UniqueOption { get; set; }

    public string PreOptions { get; set; }

    public string PostOptions { get; set; }

    /// <summary>Whether the item is the bare "*" (all columns of all tables).</summary>
    public static bool IsGlobalMultiIdentifier(SelectListItem item)
    {
      return item != null && item.Text != null && item.Text.Trim() == "*";
    }

    /// <summary>Whether a join of the item's statement joins the item.</summary>
    public static bool InJoin(FromListItem item)
    {
      SelectStatement statement = item.Statement;
      return statement != null && statement.JoinList.Any(j => j.LeftJoinItem == item || j.RightJoinItem == item);
    }

    /// <summary>The name the statement gives the referenced object (a table item without an alias goes by it).</summary>
    public string GetName(object reference, bool fullName)
    {
      return reference == null ? null : reference.ToString();
    }

    /// <summary>
    /// The joins in chains, in the order they were added: a join goes into the chain that holds its
    /// left or right item already, else it starts a chain.
    /// </summary>
    public JoinGroups GetJoinGroups()
    {
      JoinGroups groups = new JoinGroups();
      foreach (JoinItem join in JoinList)
      {
        JoinGroup group = groups.FirstOrDefault(g => g.Any(j => j.LeftJoinItem == join.LeftJoinItem || j.RightJoinItem == join.LeftJoinItem
          || j.LeftJoinItem == join.RightJoinItem || j.RightJoinItem == join.RightJoinItem));
        if (group == null)
          groups.Add(group = new JoinGroup());
        group.Add(join);
      }
      return groups;
    }
  }
}
