/*
 * Extends the provider table so each entry also carries a Visual Studio factory, a package object
 * and a load exception. The factory is resolved when a provider reports it is initialized. Entries
 * are created from a stream and subscribed to their Initialized event, and the Set methods fill
 * them in by provider GUID. Changes to the factory or load exception are copied into the entry's
 * DatabaseProvider once it exists. Load failures surface as MessageException, and
 * OperationAbortedException is rethrown unchanged only where a caller asks for it.
 */
using System;
using System.IO;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Vs;

namespace VsEditors
{
    internal class VsDatabaseProviderTable : ProviderTable
    {
        protected override ProviderInfo CreateProviderInfo(Stream stream)
        {
            // Each entry is hooked to OnProviderInitialized, which looks the entry up again by the
            // provider's Guid.
            VsDatabaseProviderTable.VsDatabaseProviderInfo info = new VsDatabaseProviderTable.VsDatabaseProviderInfo(stream);
            info.Initialized += new EventHandler(this.OnProviderInitialized);
            return (ProviderInfo)info;
        }

        /// <summary>
        /// Each Set method casts the entry found by GUID to VsDatabaseProviderInfo, so it works
        /// only for entries created by this table.
        /// </summary>
        public void SetLoadException(Guid providerGuid, Exception exception)
        {
            ((VsDatabaseProviderTable.VsDatabaseProviderInfo)this[providerGuid]).LoadException = exception;
        }

        public void SetFactory(Guid providerGuid, IDatabaseProviderObjectFactory factory)
        {
            ((VsDatabaseProviderTable.VsDatabaseProviderInfo)this[providerGuid]).Factory = factory;
        }

        public void SetPackage(Guid providerGuid, object package)
        {
            ((VsDatabaseProviderTable.VsDatabaseProviderInfo)this[providerGuid]).Package = package;
        }

        /// <summary>
        /// A null exception passes silently. An abort is rethrown only when rethrowAbort is true.
        /// Any other exception is wrapped in a MessageException naming the provider.
        /// </summary>
        private void CheckLoadException(VsDatabaseProviderTable.VsDatabaseProviderInfo info, bool rethrowAbort)
        {
            if (info.LoadException is OperationAbortedException & rethrowAbort)
                throw info.LoadException;
            if (info.LoadException != null && !(info.LoadException is OperationAbortedException))
                throw new MessageException(string.Format("Failed to load database provider for {0}.", (object)info.DisplayName), info.LoadException);
        }

        /// <summary>
        /// Flow: a recorded non-abort error throws first. With a package set, an entry already
        /// holding a factory and no error returns at once; otherwise the package is asked to show
        /// the load error. Finally the factory is fetched from the Visual Studio service provider
        /// under the provider's GUID.
        /// </summary>
        private void OnProviderInitialized(object sender, EventArgs e)
        {
            IDatabaseProvider databaseProvider = (IDatabaseProvider)sender;
            VsDatabaseProviderTable.VsDatabaseProviderInfo info = this[databaseProvider.Guid] as VsDatabaseProviderTable.VsDatabaseProviderInfo;
            if (info == null)
                throw new InvalidOperationException("Package database provider is not VsDatabaseProviderInfo");
            // With false, a previously recorded abort does not stop this call.
            this.CheckLoadException(info, false);
            if (info.Package != null)
            {
                // A factory loaded without error means the provider is ready, and no lookup
                // happens.
                if (info.LoadException == null && info.Factory != null)
                    return;
                switch (info.Package)
                {
                    case IVsDatabasePackage vsDatabasePackage:
                        vsDatabasePackage.ShowLoadError(true);
                        break;
                }
                // Example: a package set, no recorded exception and no factory calls
                // ShowLoadError(true), passes this check and falls through to the service lookup.
                // A recorded abort is rethrown here instead.
                this.CheckLoadException(info, true);
            }
            try
            {
                IVsServiceProvider globals = (IVsServiceProvider)ServiceManager.Globals[VsGlobals.ServiceProvider];
                info.Factory = (IDatabaseProviderObjectFactory)globals.GetService(databaseProvider.Guid);
                // A missing service is treated as an abort and thrown inside the try, so the catch
                // records it.
                if (info.Factory == null)
                    throw new OperationAbortedException();
            }
            catch (Exception ex)
            {
                // Recording the failure clears the factory and stores the exception. Both setters
                // push the values into the provider. CheckLoadException then raises a
                // MessageException, or the original abort.
                info.Factory = (IDatabaseProviderObjectFactory)null;
                info.LoadException = ex;
                Tracer.WriteException(ex);
                this.CheckLoadException(info, true);
                throw;
            }
            this.CheckLoadException(info, true);
        }

        /// <summary>
        /// Provider entry that remembers the factory, load exception and package, and mirrors the
        /// first two into its lazily created DatabaseProvider.
        /// </summary>
        private class VsDatabaseProviderInfo : ProviderInfo
        {
            private DatabaseProvider provider;
            private IDatabaseProviderObjectFactory factory;
            private Exception loadException;
            private object package;

            public VsDatabaseProviderInfo(Stream stream)
              : base(stream)
            {
            }

            /// <summary>
            /// Built from an IoC container instead of a stream; the table itself creates entries
            /// only from streams.
            /// </summary>
            public VsDatabaseProviderInfo(IIocContainer container)
              : base(container)
            {
            }

            /// <summary>
            /// Setting this pushes the new value, together with the current factory, into an
            /// existing provider.
            /// </summary>
            public Exception LoadException
            {
                get => this.loadException;
                set
                {
                    this.loadException = value;
                    this.ApplyToProvider();
                }
            }

            public IDatabaseProviderObjectFactory Factory
            {
                get => this.factory;
                set
                {
                    this.factory = value;
                    this.ApplyToProvider();
                }
            }

            public object Package
            {
                get => this.package;
                // Kept only on the entry; unlike the factory and exception, it is never pushed to
                // the provider.
                set => this.package = value;
            }

            /// <summary>
            /// The provider is created once, cast to DatabaseProvider, and immediately given any
            /// factory or exception set before it existed.
            /// </summary>
            protected override IDatabaseProvider GetProvider()
            {
                if (this.provider == null)
                {
                    this.provider = (DatabaseProvider)base.GetProvider();
                    this.ApplyToProvider();
                }
                return (IDatabaseProvider)this.provider;
            }

            /// <summary>
            /// No-op until the provider exists. Both values are always pushed together.
            /// </summary>
            private void ApplyToProvider()
            {
                if (this.provider == null)
                    return;
                this.provider.SetFactory(this.factory);
                this.provider.SetLoadException(this.loadException);
            }
        }
    }
}
