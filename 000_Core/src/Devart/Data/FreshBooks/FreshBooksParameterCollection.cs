namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// The parameters of a FreshBooksCommand, bound to their command.
  /// </summary>
  [System.ComponentModel.ListBindable(false)]
  internal sealed class FreshBooksParameterCollection : ParameterCollection3<FreshBooksParameter>
  {
    internal FreshBooksParameterCollection(FreshBooksCommand command)
      : base(command)
    {
    }
  }
}
