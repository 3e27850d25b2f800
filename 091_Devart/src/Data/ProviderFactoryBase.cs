/*
 * Base provider factory that reports no data source enumerator and routes
 * IServiceProvider.GetService to an abstract method that subclasses implement. Its static helpers
 * locate an entity services type by reflection. They build the type name and the
 * assembly-qualified name from the provider name and version, and load the assembly when the type
 * cannot be resolved directly. If needed, they fall back to searching the assembly by simple type
 * name, then return the type's public static Instance value or a newly created instance.
 */
using System;
using System.Data.Common;

namespace Devart.Data
{
    internal abstract class ProviderFactoryBase : DbProviderFactory, IServiceProvider
    {
        protected abstract object GetService(Type serviceType);
        public override bool CanCreateDataSourceEnumerator
        {
            get { return false; }
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            return GetService(serviceType);
        }

        /// <summary>
        /// Uses the provider name for the assembly, the namespace and the type prefix: "MailChimp"
        /// gives the type Devart.Data.MailChimp.Entity.MailChimpEntityProviderServices in assembly
        /// Devart.Data.MailChimp.Entity.EF4.
        /// </summary>
        protected static object GetEntityService(string providerName, string version)
        {
            return CreateEntityService(providerName, providerName, providerName + "EntityProviderServices", version);
        }
        protected static object CreateEntityService(string assemblyProviderName, string namespaceProviderName, string serviceTypeName, string version)
        {
            string typeName = "Devart.Data." + namespaceProviderName + ".Entity." + serviceTypeName;
            string assemblyName = "Devart.Data." + assemblyProviderName + ".Entity.EF4, Version=" + version + ", Culture=neutral, PublicKeyToken=09af7300eec23701";
            string typeNameAssemblyQualifiedName = typeName + ", " + assemblyName;
            // With throwOnError set to false, an unresolved name returns null and the assembly is
            // loaded explicitly instead.
            Type type = Type.GetType(typeNameAssemblyQualifiedName, false);
            if (type == null)
            {
                var assembly = System.Reflection.Assembly.Load(assemblyName);
                if (assembly == null)
                    throw new InvalidOperationException(string.Format("{0} initialization failed: Could not load assembly '{1}'.", serviceTypeName, assemblyName));
                type = assembly.GetType(typeName);
                if (type == null)
                {
                    // The fallback matches the simple type name in any namespace of the assembly,
                    // and the first match wins.
                    var allTypes = assembly.GetTypes();
                    foreach (var typeInTheAssembly in allTypes)
                        if (typeInTheAssembly.Name == serviceTypeName)
                        {
                            type = typeInTheAssembly;
                            break;
                        }
                    if (type == null)
                        throw new InvalidOperationException(string.Format("{0} initialization failed: Could not load type '{1}' from assembly '{2}'.", serviceTypeName, typeName, assemblyName));
                }
            }

            // Instance must be a public static field; a property of that name is not found by
            // GetField.
            var instanceField = type.GetField("Instance",
                   System.Reflection.BindingFlags.Public
                   | System.Reflection.BindingFlags.Static);

            if (instanceField == null)
                throw new InvalidOperationException(string.Format("{0} initialization failed: Could not load entity service instance.", serviceTypeName));

            object instance = instanceField.GetValue(null);

            // A null Instance value falls back to the public parameterless constructor, which
            // Activator.CreateInstance requires.
            if (instance == null)
                instance = Activator.CreateInstance(type);

            if (instance == null)
                throw new InvalidOperationException(string.Format("{0} initialization failed: Could not create an instance of entity service.", serviceTypeName));

            return instance;
        }
    }
}
