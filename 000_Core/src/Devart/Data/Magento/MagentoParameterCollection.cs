namespace Devart.Data.Magento
{
  /// <summary>
  /// The parameters of a MagentoCommand, bound to their command.
  /// </summary>
  [System.ComponentModel.ListBindable(false)]
  internal sealed class MagentoParameterCollection : ParameterCollection3<MagentoParameter>
  {
    internal MagentoParameterCollection(MagentoCommand command)
      : base(command)
    {
    }
  }
}
