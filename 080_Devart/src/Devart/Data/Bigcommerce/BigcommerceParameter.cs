/*
 * Supplies the Bigcommerce parameter type, adding nothing to DbParameterBase.
 */
using System.Data.Common;

namespace Devart.Data.Bigcommerce
{
  internal sealed class BigcommerceParameter : DbParameterBase
  {
    public BigcommerceParameter()
      : base()
    {
    }
  }
}
