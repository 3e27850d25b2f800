/*
 * A typed parameter collection bound to the FreshBooksCommand that creates it; its list behavior
 * comes from the generic SqlShim base.
 */
using System.Data.Common;
using System.ComponentModel;
using System.Security;

namespace Devart.Data.FreshBooks
{
  [ListBindable(false)]
  public sealed class FreshBooksParameterCollection : SqlShimParameterCollection<FreshBooksParameter>
  {
    internal FreshBooksParameterCollection(FreshBooksCommand parent)
      :
      base(parent)
    {
    }
  }
}
