/*
 * Supplies a provider factory base that reports no data source enumerator and routes
 * IServiceProvider requests to an abstract GetService that subclasses supply. Its static helpers
 * build a type name and a strong assembly name from a key and a version, resolve that type by
 * reflection, and return the object in the type's public static Instance field, or a new instance
 * when the field holds null.
 */
using System;
using System.Reflection;
using System.Data;
using System.Data.Common;

namespace Devart.Data
{
  internal abstract class EntityProviderFactory : DbProviderFactory, IServiceProvider
  {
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

    protected abstract object GetService(Type serviceType);

    protected static object CreateEntityService(string assemblyKeyValue, string assemblyVersion)
    {
      // The key fills both name slots, and the type name is the key plus EntityProviderServices,
      // so key X yields a type ending in X.Entity.XEntityProviderServices inside an assembly whose
      // name ends in X.Entity.EF4.
      return LoadEntityServiceInstance(assemblyKeyValue, assemblyKeyValue, assemblyKeyValue + "EntityProviderServices", assemblyVersion);
    }

    protected static object LoadEntityServiceInstance(string assemblyKeyValue, string assemblyName, string entityTypeName, string assemblyVersion)
    {
      string typeName = "Devart.Data." + assemblyName + ".Entity." + entityTypeName;
      string assemblyFullName =
        "Devart.Data." + assemblyKeyValue + ".Entity.EF4, Version=" + assemblyVersion +
         ", Culture=neutral, PublicKeyToken=09af7300eec23701";

      // Passing false makes Type.GetType return null instead of throwing, which lets the
      // assembly-load fallback below run.
      Type type = Type.GetType(typeName + ", " + assemblyFullName, false);
      if (type == null)
      {
        Assembly assembly = Assembly.Load(assemblyFullName);
        if (assembly == null)
          throw new InvalidOperationException(string.Format(
            "{0} initialization failed: Could not load assembly '{1}'.",
            entityTypeName, assemblyFullName));

        type = assembly.GetType(typeName);
        if (type == null)
        {
          // Matches on the simple name only, so the first type with that name in any namespace of
          // the assembly is taken.
          Type[] types = assembly.GetTypes();
          foreach (Type t in types)
          {
            if (t.Name == entityTypeName)
            {
              type = t;
              break;
            }
          }

          if (type == null)
            throw new InvalidOperationException(string.Format(
              "{0} initialization failed: Could not load type '{1}' from assembly '{2}'.",
              entityTypeName, typeName, assemblyFullName));
        }
      }

      System.Reflection.FieldInfo instance = type.GetField("Instance", BindingFlags.Static | BindingFlags.Public);
      if (instance == null)
        throw new InvalidOperationException(string.Format(
          "{0} initialization failed: Could not load entity service instance.",
          entityTypeName));

      // The field is static, so no target object is passed; a null value falls back to
      // constructing the type through its parameterless constructor.
      object service = instance.GetValue(null);
      if (service == null)
        service = Activator.CreateInstance(type);

      if (service == null)
        throw new InvalidOperationException(string.Format(
          "{0} initialization failed: Could not create an instance of entity service.",
          entityTypeName));

      return service;
    }
  }
}
