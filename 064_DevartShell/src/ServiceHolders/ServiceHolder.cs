using System;
using System.Reflection;
using System.Diagnostics;
using Devart.Shell;
using System.Runtime.CompilerServices;

namespace ServiceHolders
{
    /// <summary>
    /// Holder of service. Can hold information both for delayed setup and service.
    /// Identified by Guid.
    /// </summary>
    [DebuggerDisplay("{Service}")]
    internal class ServiceHolder:IServiceHolder
    {
        private string implementationTypeName;
        private string serviceTypeName;
        private Type implementationType;
        private Type serviceType;
        private Guid identifier;
        private bool cacheable;
        private object instance;
        private bool preloaded;
        private int loadIndex;

        /// <summary>
        /// Holder for service type and its implementation type.
        /// </summary>
        /// <param name="serviceType"></param>
        /// <param name="implementType"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServiceHolder(Type serviceType, Type implementType)
            : this(serviceType.GUID, serviceType.AssemblyQualifiedName, implementType.AssemblyQualifiedName, (typeof(ICacheable).IsAssignableFrom(implementType)))
        {
            // The chained constructor runs first and sets the load index to -1, and then the
            // resolved types are stored beside their names. Identifier is serviceType.GUID, so
            // holders built for the same service type share one identifier.
            this.SetServiceType(serviceType);
            this.SetImplementationType(implementType);
        }

        /// <summary>
        /// Holder for promoted instance. Instance which was already loaded.
        /// </summary>
        /// <param name="serviceType"></param>
        /// <param name="instance"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServiceHolder(Type serviceType, object instance)
            : this(serviceType.GUID, serviceType.AssemblyQualifiedName, instance.GetType().FullName, instance is ICacheable)
        {
            // Unlike the type-based constructor, the implementation name here is FullName, without
            // the assembly part. Cacheable is taken from the instance, not from a declared type.
            this.SetServiceType(serviceType);
            this.SetImplementationType(instance.GetType());
            // The load index stays -1 here, so Loaded is false even with an instance until
            // SetLoadIndex gives a value of 0 or more.
            this.Instance = instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServiceHolder(Guid uniqueIdentifier, string serviceTypeName, string implementTypeName, bool cacheable)
        {
            // Only names are stored in this form. Both Type fields stay null until the other
            // constructors or SetServiceType fill them.
            this.Identifier = uniqueIdentifier;
            this.SetServiceTypeName(serviceTypeName);
            this.SetImplementationTypeName(implementTypeName);
            this.Cacheable = cacheable;
            // -1 marks the holder as not yet loaded, and Loaded treats any negative index the same
            // way.
            this.SetLoadIndex(-1);
        }

        /// <summary>
        /// Serialized name of the implementation type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetImplementationTypeName()
        {
            return implementationTypeName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetImplementationTypeName(string value)
        {
            implementationTypeName = value;
        }

        /// <summary>
        /// Serialized name of the service type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetServiceTypeName()
        {
            return serviceTypeName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetServiceTypeName(string value)
        {
            serviceTypeName = value;
        }

        /// <summary>
        /// Implement type of the service.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Type GetImplementationType()
        {
            return implementationType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetImplementationType(Type value)
        {
            implementationType = value;
        }

        /// <summary>
        /// Type of service.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Type GetServiceType()
        {
            return serviceType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetServiceType(Type value)
        {
            serviceType = value;
        }

        /// <summary>
        /// Unique identifier of the service.
        /// </summary>
        public Guid Identifier
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return identifier; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { identifier = value; }
        }

        /// <summary>
        /// Whether holder store information to be cached.
        /// </summary>
        public bool Cacheable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return cacheable; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { cacheable = value; }
        }

        /// <summary>
        /// Instance of service. This field should be set later when service will be loaded.
        /// </summary>
        public object Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return instance; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { instance = value; }
        }

        /// <summary>
        /// State of holder.
        /// </summary>
        public bool Loaded
        {
            // Both conditions must hold. An instance with index -1 reads as not loaded, and so
            // does index 3 with a null Instance.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Instance != null && GetLoadIndex() >= 0; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool GetPreloaded()
        {
            return preloaded;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetPreloaded(bool value)
        {
            preloaded = value;
        }

        /// <summary>
        /// Service state change index.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetLoadIndex() {
            return loadIndex;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetLoadIndex(int value)
        {
            loadIndex = value;
        }
    }
}
