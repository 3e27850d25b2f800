/*
 * Serves as a DbProviderFactory that also answers IServiceProvider requests, passing them to the
 * abstract GetService that subclasses implement. Its helpers locate a provider's entity services
 * object by reflection from a naming convention. They try the fully qualified type name first,
 * then load the assembly and look the type up by full name. Next they scan all types for a
 * matching simple name, and finally they read the type's public static Instance field, creating an
 * instance if that field is null.
 */
using System;
using System.Reflection;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Runtime.CompilerServices;

namespace Devart.Data
{
  internal abstract class EntityServiceProviderFactory : DbProviderFactory, IServiceProvider
  {

    #region IServiceProvider Members

    protected abstract object GetService(Type serviceType);

    public override bool CanCreateDataSourceEnumerator
    {
      get { return false; }
    }

    object System.IServiceProvider.GetService(Type serviceType)
    {
      return GetService(serviceType);
    }

    #endregion

    #region Non-public Members

    /// <summary>
    /// Builds the services type name by convention; provider "Bigcommerce" yields
    /// "BigcommerceEntityProviderServices", and the provider name is also used as the assembly-name
    /// part.
    /// </summary>
    protected static object GetEntityServices(string provider, string version)
    {
      string entityServicesName = provider + "EntityProviderServices";
      return LoadEntityServices(provider, provider, entityServicesName, version);
    }

    protected static object LoadEntityServices(string provider, string providerAssemblyName, string entityServicesName, string version)
    {
      // For provider "Bigcommerce", this gives
      // "Devart.Data.Bigcommerce.Entity.BigcommerceEntityProviderServices" in assembly
      // "Devart.Data.Bigcommerce.Entity.EF4" with the given version.
      string fullTypeName = "Devart.Data." + providerAssemblyName + ".Entity." + entityServicesName;
      string fullAssemblyName = "Devart.Data." + provider + ".Entity.EF4, Version=" + version +
        ", Culture=neutral, PublicKeyToken=09af7300eec23701";
      string fullQualifiedTypeName = fullTypeName + ", " + fullAssemblyName;

      // Passing false makes a failed lookup return null instead of throwing, so the slower
      // fallbacks below can run.
      Type type = Type.GetType(fullQualifiedTypeName, false);

      if (type == null)
      {
        Assembly assembly = Assembly.Load(fullAssemblyName);
        if (assembly == null)
          throw new InvalidOperationException(string.Format("{0} initialization failed: Could not load assembly '{1}'.", entityServicesName, fullAssemblyName));

        type = assembly.GetType(fullTypeName);
        if (type == null)
        {
          // Falls back to matching the simple type name in any namespace; the first match in
          // GetTypes order wins.
          Type[] types = assembly.GetTypes();
          foreach (Type t in types)
            if (t.Name == entityServicesName)
            {
              type = t;
              break;
            }
          if (type == null)
            throw new InvalidOperationException(string.Format("{0} initialization failed: Could not load type '{1}' from assembly '{2}'.", entityServicesName, fullTypeName, fullAssemblyName));
        }
      }

      // The type must expose a public static field named Instance; if that field is missing, this
      // throws even when the type itself was found.
      FieldInfo instanceField = type.GetField("Instance", BindingFlags.Public | BindingFlags.Static);
      if (instanceField == null)
        throw new InvalidOperationException(string.Format("{0} initialization failed: Could not load entity service instance.", entityServicesName));

      // A static field is read with a null target; if the field is still null, a new instance is
      // created through the public parameterless constructor.
      object entityServices = instanceField.GetValue(null);
      if (entityServices == null)
        entityServices = Activator.CreateInstance(type);
      if (entityServices == null)
        throw new InvalidOperationException(string.Format("{0} initialization failed: Could not create an instance of entity service.", entityServicesName));

      return entityServices;
    }

    #endregion
  }
}
