/*
 * Base for provider factories that also act as an IServiceProvider: the explicit interface method
 * passes every request to the subclass's GetService. LoadEntityService finds an entity services
 * type by reflection and returns its public static Instance, creating an instance when that field
 * is null.
 */
using System;
using System.Data.Common;
using System.Reflection;

namespace Devart.Data {

  internal abstract class EntityProviderFactory : DbProviderFactory, IServiceProvider {
    protected abstract object GetService(Type serviceType);

    public override bool CanCreateDataSourceEnumerator
    {
      get
      {
        return false;
      }
    }

    object IServiceProvider.GetService(Type serviceType)
    {
      return GetService(serviceType);
    }

    protected static object CreateEntityService(string entityName, string entityProviderVersion)
    {
      // The entity name serves as both the short and the full name, and the class name gets the
      // suffix EntityProviderServices. For example, "Sample" looks for
      // Devart.Data.Sample.Entity.SampleEntityProviderServices.
      return LoadEntityService(entityName, entityName, entityName + "EntityProviderServices", entityProviderVersion);
    }

    protected static object LoadEntityService(string shortName, string entityName, string serviceClassName, string entityProviderVersion)
    {
      string prefix = "Devart.Data." + entityName + ".Entity." + serviceClassName;
      // The version string is inserted as given into the assembly's display name.
      string entityAssemblyName = "Devart.Data." + shortName + ".Entity.EF4, Version=" + entityProviderVersion + ", Culture=neutral, PublicKeyToken=09af7300eec23701";
      string serviceTypeName = prefix + ", " + entityAssemblyName;

      // With throwOnError set to false, a failed lookup returns null and the code goes on to load
      // the assembly by name.
      Type knownEntityServices = Type.GetType(serviceTypeName, false);

      if (knownEntityServices == null) {
        Assembly entityAssembly = Assembly.Load(entityAssemblyName);
        if (entityAssembly == null) {
          throw new InvalidOperationException(String.Format("{0} initialization failed: Could not load assembly '{1}'.", serviceClassName, entityAssemblyName));
        }

        knownEntityServices = entityAssembly.GetType(prefix);
        if (knownEntityServices == null) {
          // When the full type name is not found, this searches every type for a matching simple
          // name. The first match in GetTypes order wins.
          var types = entityAssembly.GetTypes();
          foreach (var type in types)
            if (type.Name == serviceClassName) {
              knownEntityServices = type;
              break;
            }

          if (knownEntityServices == null)
            throw new InvalidOperationException(String.Format("{0} initialization failed: Could not load type '{1}' from assembly '{2}'.", serviceClassName, prefix, entityAssemblyName));
        }
      }

      FieldInfo serviceInstanceField = knownEntityServices.GetField("Instance", BindingFlags.Static | BindingFlags.Public);
      if (serviceInstanceField == null) {
        throw new InvalidOperationException(String.Format("{0} initialization failed: Could not load entity service instance.", serviceClassName));
      }

      object instance = serviceInstanceField.GetValue(null);
      // A null Instance field falls back to the public parameterless constructor.
      if (instance == null)
        instance = Activator.CreateInstance(knownEntityServices);

      if (instance == null)
        throw new InvalidOperationException(String.Format("{0} initialization failed: Could not create an instance of entity service.", serviceClassName));

      return instance;
    }
  }
}
