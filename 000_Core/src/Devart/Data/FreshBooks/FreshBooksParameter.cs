using System.Data.Common;

namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// A parameter of a FreshBooksCommand (the FreshBooks counterpart of 080's BigcommerceParameter).
  /// </summary>
  internal sealed class FreshBooksParameter : DbParameterBase
  {
  }
}
