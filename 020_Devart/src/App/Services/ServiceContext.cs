/*
 * Holds the services shared by one comparison or synchronization run: an IoC container, an
 * instance pool, a progress listener, an error provider and three object loaders. The constructor
 * stores the container and creates the pool, passing this context to it, so the pool can reach the
 * other services. The listener, error provider and loaders start as null and are set afterwards
 * through public setters. Dispose releases only the pool. The container and pool have private
 * setters, so only the constructor and Dispose change them.
 */
using System;
using System.Runtime.CompilerServices;
using Devart.SytaTor.Controls;
using Devart.SytaTor.Repository;
using Devart.Shell;
using ComparisonTasks;
using hfiht1jxG80V87xpca;
using Tasks.Pooling;
using vD2u6yh5GnpXnA8wecc;
using zG920XhJaa0J9AZ7Iy8;

namespace App.Services
{
    internal class ServiceContext : IDisposable
    {
        private IIocContainer container;

        private ITaskProgressListener progress;

        private IErrorProvider errorProvider;

        /// <summary>
        /// Owned by this context: it is created in the constructor and disposed in Dispose.
        /// </summary>
        private InstancePool registry;

        private IObjectLoader reader;

        private IObjectLoader writer;

        private IObjectLoader comparer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServiceContext(IIocContainer container, TaskContext context)
        {
            SetContainer(container);
            // Passes this half-built context to the pool, whose progress, error provider and
            // loaders are still null at this point.
            SetRegistry(new InstancePool(context, this));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // Disposes the pool once and sets it to null, so a second Dispose does nothing and
            // GetRegistry returns null afterwards. The loaders, listener and error provider are
            // not disposed here.
            if (GetRegistry() != null)
            {
                GetRegistry().Dispose();
                SetRegistry(null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IIocContainer GetContainer()
        {
            return container;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetContainer(IIocContainer value)
        {
            container = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ITaskProgressListener GetProgress()
        {
            return progress;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetProgress(ITaskProgressListener value)
        {
            progress = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IErrorProvider GetErrorProvider()
        {
            return errorProvider;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetErrorProvider(IErrorProvider value)
        {
            errorProvider = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public InstancePool GetRegistry()
        {
            return registry;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetRegistry(InstancePool value)
        {
            registry = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IObjectLoader GetReader()
        {
            return reader;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetReader(IObjectLoader value)
        {
            reader = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IObjectLoader GetWriter()
        {
            return writer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetWriter(IObjectLoader value)
        {
            writer = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IObjectLoader GetComparer()
        {
            return comparer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetComparer(IObjectLoader value)
        {
            comparer = value;
        }
    }
}
