/*
 * Supplies the ExactTarget ADO.NET objects: each Create method returns a new connection, command,
 * parameter, builder, adapter or command builder. The shared Instance is the object other code
 * asks for. GetService ignores the requested type and returns a single metadata object. That
 * object is loaded by GetEntityServices on the first call and kept in a static field shared by
 * every instance.
 */
using System;
using System.Data.Common;

namespace Devart.Data.ExactTarget
{
    class ExactTargetProviderFactory : EntityServiceProviderFactory
    {
        public override DbConnection CreateConnection()
        {
            return new ExactTargetConnection2();
        }
        public override DbCommand CreateCommand()
        {
            return new ExactTargetCommand();
        }
        public override DbParameter CreateParameter()
        {
            return new ExactTargetParameter();
        }
        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new ExactTargetConnectionStringBuilder();
        }
        public override DbDataAdapter CreateDataAdapter()
        {
            return new ExactTargetDataAdapter();
        }
        public override DbCommandBuilder CreateCommandBuilder()
        {
            return new ExactTargetCommandBuilder();
        }
        /// <summary>
        /// Once loaded, the same object is returned for any serviceType. While GetEntityServices
        /// returns null, each call tries the load again.
        /// </summary>
        protected override object GetService(Type serviceType)
        {
            if (_metadata == null)
            {
                string metadataAssembly = "ExactTarget";
                string metadataVersion = "1.0.0.0";
                _metadata = GetEntityServices(metadataAssembly, metadataVersion);
            }
            return _metadata;
        }
        public ExactTargetProviderFactory()
        {
        }
        public static ExactTargetProviderFactory Instance = new ExactTargetProviderFactory();
        static object _metadata = null;
    }
}
