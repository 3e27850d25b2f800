/*
 * Registers the SqlSearch module's services with the container builder: ProductInfo as
 * IProductInfo and SqlServerObjectFindProvider as IDbObjectFindProvider, both through
 * RegisterSingletone.
 */
using System.Runtime.CompilerServices;
using Devart.Shell;
using ProductDetails;
using SqlServerObjectFinder;

namespace Devart.SytaTor.SqlSearch.Integration
{
    /// <summary>
    /// SqlSearch module registration.
    /// </summary>
    internal class IocModuleRegistration : IIocModuleRegistration
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Register(IIocContainerBuilder builder)
        {
            builder.RegisterSingletone<ProductInfo, IProductInfo>();
            builder.RegisterSingletone<SqlServerObjectFindProvider, IDbObjectFindProvider>();
        }
    }
}
