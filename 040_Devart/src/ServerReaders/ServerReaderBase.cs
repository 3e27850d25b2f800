/*
 * Base for readers that run one SQL query and turn its rows into models. A subclass supplies
 * GetQuery and Read and may hook BeforeFetch and AfterFetch, while the base holds the name, the
 * context and a cached name converter. Context must be assigned before GetLocation, or any Read
 * that uses it, is called.
 */
namespace ServerReaders
{
    using System.Collections.Generic;
    using System.Data;
    using System.Runtime.CompilerServices;
    using Devart.SytaTor;
    using Devart.SytaTor.Repository;
    using Devart.Shell;
    using Devart.SytaTor.TestSupport.SqlServer;

    internal abstract class ServerReaderBase : IServerReader
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServerReaderBase(string name)
        {
            this.Name = name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ILocation GetLocation()
        {
            return this.Context.Parent.Location;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ISchemaObjectNameConverter GetNameConverter()
        {
            if (this.nameConverter == null) {
                // Resolved once per reader instance from the SQL provider's container and then
                // reused from the field.
                this.nameConverter = ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<ISchemaObjectNameConverter>(new object[0]);
            }
            return this.nameConverter;
        }

        public abstract void Read(IDataReader reader);
        public abstract string GetQuery(string context);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void AfterFetch()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void BeforeFetch()
        {
        }

        public IServerReaderContext Context {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return this.context;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                this.context = value;
            }
        }

        public ICollection<string> DependsOn {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                // Returns a new empty list on every get, so no reader declares a dependency and
                // anything added to the returned list is lost.
                return new List<string>();
            }
        }

        public string Name {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return this.name;
            }
            // Protected so subclasses can rename after construction, as TestClassReader does.
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected set {
                this.name = value;
            }
        }

        private string name;

        private ISchemaObjectNameConverter nameConverter;

        private IServerReaderContext context;
    }
}
