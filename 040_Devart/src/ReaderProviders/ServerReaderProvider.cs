/*
 * Supplies the root server model and, for each level of the object tree being loaded, the reader
 * that fetches the objects below that level.
 */
namespace ReaderProviders
{
    using Devart.SytaTor;
    using System;
    using System.Runtime.CompilerServices;
    using Devart.SytaTor.DbObjectModels.SqlServer;
    using Devart.SytaTor.DbObjectModels.Describe;
    using Devart.SytaTor.Repository;
    using System.Data.Common;
    using Devart.Shell;
    using Devart.SytaTor.TestSupport.SqlServer;

    internal class ServerReaderProvider : IServerReaderProvider
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDbObjectModel GetServerModel(ILocation location)
        {
            // The server model gets an empty name both through the constructor and through the
            // Name setter.
            return new SqlServerModel(string.Empty, location) { Name = string.Empty};
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PrepareReaders(IDataConnectionSupport connectionSupport, IServerReaderContext context)
        {
        }        

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FillReaders(IServerReaderContext context)
        {
            // Dispatch is on the parent's type: server, database, schema and procedure each get
            // one reader, and any other type gets none, so nothing is loaded beneath it.
            if (context.Parent.Type == DbObjectType.Server) {
                context.AddReader(new TsqltVersionProbe.TsqltVersionProbeQuery());
            } else if (context.Parent.Type == DbObjectType.Database) {
                context.AddReader(new TestClassReaders.TestClassReader());
            } else if (context.Parent.Type == DbObjectType.Schema) {
                context.AddReader(new SchemaTestReaders.SchemaTestsReader());
            } else if (context.Parent.Type == DbObjectType.Procedure) {
                context.AddReader(new ProcedureReaders.ProcedureReader());
            }
        }
    }
}
