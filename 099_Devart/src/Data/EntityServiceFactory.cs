/*
 * Provider factory base that also acts as a service provider, forwarding IServiceProvider requests
 * to the subclass's GetService. Its static helper builds an assembly-qualified type name from the
 * given names and a version, and loads the assembly when the direct lookup fails. If the
 * namespace-qualified name is still not found, it scans the assembly by simple type name. It
 * returns the type's public static Instance value, or a new object when that value is null.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;
using System.Reflection;

namespace Devart.Data
{
  internal abstract class EntityServiceFactory : DbProviderFactory, IServiceProvider
  {
    /// <summary>
    /// The explicit IServiceProvider implementation forwards every request here.
    /// </summary>
    protected abstract object GetService(Type serviceType);

    /// <summary>
    /// This factory never offers a data source enumerator.
    /// </summary>
    public override bool CanCreateDataSourceEnumerator
    {
      get { return false; }
    }

    object IServiceProvider.GetService(Type serviceType)
    {
      return GetService(serviceType);
    }

    protected static object CreateEntityService(string parentName, string providerName)
    {
      // parentName fills the assembly part, the namespace part and the class prefix, and the
      // second argument becomes the version. For example, ("X", "1.0") looks for
      // Devart.Data.X.Entity.XEntityProviderServices in Devart.Data.X.Entity.EF4, Version=1.0.
      return CreateEntityService(parentName, parentName, parentName + "EntityProviderServices", providerName);
    }

    protected static object CreateEntityService(string assemblyFilename, string providerName, string serviceClassName, string extensionVersion)
    {
      var entityServiceClass = "Devart.Data." + providerName + ".Entity." + serviceClassName;
      var entityServiceAssembly = "Devart.Data." + assemblyFilename + ".Entity.EF4, Version=" + extensionVersion + ", Culture=neutral, PublicKeyToken=09af7300eec23701";
      var classFullName = entityServiceClass + ", " + entityServiceAssembly;
      // With throwOnError set to false, a failed lookup returns null, and the code falls back to
      // an explicit assembly load.
      var entityServiceType = Type.GetType(classFullName, false);
      if (entityServiceType == null)
      {
        var loadedAssembly = Assembly.Load(entityServiceAssembly);
        if (loadedAssembly == null)
          throw new InvalidOperationException(string.Format("{0} initialization failed: Could not load assembly '{1}'.", serviceClassName, entityServiceAssembly));
        entityServiceType = loadedAssembly.GetType(entityServiceClass);
        if (entityServiceType == null)
        {
          // Only the simple name is matched, so the first type with that name wins, whatever its
          // namespace.
          var types = loadedAssembly.GetTypes();
          foreach (var type in types)
          {
            if (type.Name == serviceClassName)
            {
              entityServiceType = type;
              break;
            }
          }

          if (entityServiceType == null)
            throw new InvalidOperationException(string.Format("{0} initialization failed: Could not load type '{1}' from assembly '{2}'.", serviceClassName, entityServiceClass, entityServiceAssembly));
        }
      }

      // The service type must expose a public static field named Instance; without it,
      // initialization fails.
      var serviceField = entityServiceType.GetField("Instance", BindingFlags.Static | BindingFlags.Public);
      if (serviceField == null)
        throw new InvalidOperationException(string.Format("{0} initialization failed: Could not load entity service instance.", serviceClassName));
      var entityServiceInstance = serviceField.GetValue(null);
      // A null Instance falls back to the type's public parameterless constructor.
      if (entityServiceInstance == null)
        entityServiceInstance = Activator.CreateInstance(entityServiceType);
      if (entityServiceInstance == null)
        throw new InvalidOperationException(string.Format("{0} initialization failed: Could not create an instance of entity service.", serviceClassName));
      return entityServiceInstance;
    }
  }
}
