/*
 * Hands out ADO.NET provider objects for Magento, with each Create method returning a new
 * Magento-specific instance. Service lookups return one entity-services object that is fetched on
 * first request and then cached for all instances.
 */
namespace Devart.Data.Magento
{
	using System;
	using System.Data.Common;

	internal class MagentoProviderFactory : EntityServiceProviderFactory
	{
      public override DbConnection CreateConnection()
      {
        return new MagentoConnection();
      }
      public override DbCommand CreateCommand()
      {
        return new MagentoCommand();
      }
      public override DbParameter CreateParameter()
      {
        return new MagentoParameter();
      }
      public override DbConnectionStringBuilder CreateConnectionStringBuilder()
      {
        return new MagentoConnectionStringBuilder();
      }
      public override DbDataAdapter CreateDataAdapter()
      {
        return new MagentoDataAdapter();
      }
      public override DbCommandBuilder CreateCommandBuilder()
      {
        return new MagentoCommandBuilder();
      }

      /// <summary>
      /// The serviceType is ignored, so every request gets the same cached object. A null result is
      /// not cached and is fetched again on the next call.
      /// </summary>
      protected override object GetService(Type serviceType)
      {
        if (entityService == null)
          entityService = GetEntityServices("Magento", "1.0.0.0");
        return entityService;
      }

      /// <summary>
      /// This field is static, so the cache is shared by every factory instance.
      /// </summary>
      private static object entityService = null;

      public static MagentoProviderFactory Instance = new MagentoProviderFactory();
      }
}
