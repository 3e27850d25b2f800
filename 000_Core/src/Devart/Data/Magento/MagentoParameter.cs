using System.Data.Common;

namespace Devart.Data.Magento
{
  /// <summary>
  /// A parameter of a MagentoCommand (the Magento counterpart of 080's BigcommerceParameter).
  /// </summary>
  internal sealed class MagentoParameter : DbParameterBase
  {
  }
}
