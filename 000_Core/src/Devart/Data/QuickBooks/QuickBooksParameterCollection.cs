namespace Devart.Data.QuickBooks
{
  /// <summary>The parameters of a QuickBooksCommand, bound to their command.</summary>
  [System.ComponentModel.ListBindable(false)]
  internal sealed class QuickBooksParameterCollection : ParameterCollection3<QuickBooksParameter>
  {
    internal QuickBooksParameterCollection(QuickBooksCommand command)
      : base(command)
    {
    }
  }
}
