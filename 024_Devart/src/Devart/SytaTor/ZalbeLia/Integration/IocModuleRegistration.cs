/*
 * Registers ProductInfo as the single IProductInfo instance in the container.
 */
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Integration
{
  class IocModuleRegistration : IIocModuleRegistration
  {
    public void Register(IIocContainerBuilder builder)
    {
      builder.RegisterSingletone<FeHu5oNhTblWR1qqeq.ProductInfo, IProductInfo>();
    }
  }
}
