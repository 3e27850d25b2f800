/*
 * Supplies the Bigcommerce provider's ADO.NET objects through DbProviderFactory. Each Create
 * method returns a new instance of the matching Bigcommerce class, and the static Instance field
 * shares one factory. As an IServiceProvider it looks up an entity provider services type by
 * assembly-qualified name, whatever serviceType is asked for, and caches the result.
 */
using System;
using System.Data.Common;

namespace Devart.Data.Bigcommerce
{
    internal class BigcommerceProviderFactory : DbProviderFactory, IServiceProvider
    {
        public static BigcommerceProviderFactory Instance = new BigcommerceProviderFactory();

        public override DbConnection CreateConnection() { return new BigcommerceConnection2(); }
        public override DbCommand CreateCommand() { return new BigcommerceCommand(); }
        public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new BigcommerceConnectionStringBuilder(); }
        public override DbDataAdapter CreateDataAdapter() { return new BigcommerceDataAdapter(); }
        public override DbParameter CreateParameter() { return new BigcommerceParameter(); }
        public override DbCommandBuilder CreateCommandBuilder() { return new BigcommerceCommandBuilder(); }

        private static object _service;
        object IServiceProvider.GetService(Type serviceType)
        {
            if (_service == null)
            {
                string asmName = "Bigcommerce";
                string asmVersion = "1.0.0.0";
                // Type.GetType with throwOnError false returns null when the assembly or type
                // can't be loaded, so _service stays null and the lookup runs again on the next
                // call. The cached value is the Type itself, not an instance of it.
                _service = Type.GetType("Devart.Data." + asmName + ".Entity." + asmName + "EntityProviderServices, Devart.Data." + asmName + ".Entity, Version=" + asmVersion, false);
            }
            return _service;
        }
    }

}
