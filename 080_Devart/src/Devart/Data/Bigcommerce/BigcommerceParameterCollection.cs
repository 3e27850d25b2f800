/*
 * Binds the generic parameter collection to Bigcommerce parameters and ties each collection to the
 * command that creates it.
 */
namespace Devart.Data.Bigcommerce
{
  /// <include file='docs/BigcommerceParameterCollection.xml' path='docs/BigcommerceParameterCollection/Class/*'/>
  [System.ComponentModel.ListBindable(false)]
  internal sealed class BigcommerceParameterCollection : ParameterCollection3<BigcommerceParameter>
  {
    internal BigcommerceParameterCollection(BigcommerceCommand command)
      : base(command)
    {
    }
  }
}
