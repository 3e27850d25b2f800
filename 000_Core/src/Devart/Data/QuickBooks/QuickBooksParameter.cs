namespace Devart.Data.QuickBooks
{
  /// <summary>A parameter of a QuickBooksCommand.</summary>
  internal sealed class QuickBooksParameter : DbParameterBase
  {
  }
}
