namespace Devart.Common
{
  internal abstract partial class QuoteOptions
  {
    /// <summary>Adds a condition to the statement's WHERE clause (joined to one it has by AND) and rebuilds the text.</summary>
    internal void c(string condition)
    {
      if (string.IsNullOrEmpty(condition))
        return;
      WhereText = string.IsNullOrEmpty(WhereText) ? condition : "(" + WhereText + ") AND (" + condition + ")";
      BuildQuery();
    }

    /// <summary>The statement's text.</summary>
    public override string ToString()
    {
      return Text;
    }
  }
}
