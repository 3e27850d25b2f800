using System;
using System.IO;
using System.Reflection;

namespace Devart.Shell.Common.Utils
{
  /// <summary>Helpers over assemblies.</summary>
  public static class AssemblyUtils
  {
    /// <summary>
    /// Opens the assembly's manifest resource of the given name: the resource of exactly that
    /// name, else the one whose name ends with "." and the name (resources are named with their
    /// namespace, so "Default.xml" finds "Product.Schemes.Default.xml"), ignoring case. Null when
    /// the assembly has no such resource.
    /// </summary>
    public static Stream FindResource(Assembly assembly, string resourceName)
    {
      if (assembly == null)
        throw new ArgumentNullException("assembly");
      if (string.IsNullOrEmpty(resourceName))
        return null;
      string[] names = assembly.GetManifestResourceNames();
      foreach (string name in names)
        if (string.Equals(name, resourceName, StringComparison.Ordinal))
          return assembly.GetManifestResourceStream(name);
      string suffix = "." + resourceName;
      foreach (string name in names)
        if (string.Equals(name, resourceName, StringComparison.OrdinalIgnoreCase)
          || name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
          return assembly.GetManifestResourceStream(name);
      return null;
    }

    public static ExtendedAssemblyInfo GetInfo(Assembly assembly) => new ExtendedAssemblyInfo(assembly);
  }
}
