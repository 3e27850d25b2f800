namespace Devart.Data.Bigcommerce
{
  /// <summary>
  /// A read of a child list that the service answers only per parent (080 RequestBuilder, product options and the
  /// like): the loader lists the parents, and the selector is sent once a parent with the parent's id in its
  /// "@p_..." parameter. The columns named by ColumnNames take the parent's id; the others (Aliases) come from the child.
  /// RestDataReader runs it.
  /// </summary>
  internal class FallbackRequest : FieldParameter
  {
    private readonly FieldParameter loader;
    private readonly FieldParameter selector;
    private string[] columnNames = new string[0];
    private string[] aliases = new string[0];

    public FallbackRequest(FieldParameter loader, FieldParameter selector)
    {
      this.loader = loader;
      this.selector = selector;
    }

    public FieldParameter Loader
    {
      get { return loader; }
    }

    public FieldParameter Selector
    {
      get { return selector; }
    }

    public string[] GetColumnNames()
    {
      return columnNames;
    }

    public void ColumnNames(string[] value)
    {
      columnNames = value;
    }

    public string[] GetAliases()
    {
      return aliases;
    }

    public void Aliases(string[] value)
    {
      aliases = value;
    }
  }
}
