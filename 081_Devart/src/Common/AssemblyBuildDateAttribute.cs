/*
 * Stores an assembly's build date, given as three integers or as one dot-separated string, and
 * GetAssemblyBuildDate returns it from the first such attribute found on an assembly.
 */
namespace Devart.Common
{
  using System;
  using System.Reflection;
  using System.Runtime.CompilerServices;

  [AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
  internal sealed class AssemblyBuildDateAttribute : Attribute
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public AssemblyBuildDateAttribute(int year, int month, int day)
    {
      _buildDate = new DateTime(year, month, day);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public AssemblyBuildDateAttribute(string date)
    {
      string[] d = date.Split(new char[]{'.'});
      // The first three dot-separated parts are read as year, month and day. Fewer parts throw
      // IndexOutOfRangeException, and non-numeric parts throw FormatException.
      _buildDate = new DateTime(int.Parse(d[0]), int.Parse(d[1]), int.Parse(d[2]));
    }

    public DateTime BuildDate => _buildDate;

    public static DateTime? GetAssemblyBuildDate(Assembly assembly)
    {
      if (assembly == null)
        throw new ArgumentNullException("assembly");

      foreach (object attr in assembly.GetCustomAttributes(false))
      {
        AssemblyBuildDateAttribute buildDateAttribute = attr as AssemblyBuildDateAttribute;
        if (buildDateAttribute != null)
          return buildDateAttribute.BuildDate;
      }

      // Reached only when no attribute of this type is applied, so callers must handle null.
      return null;
    }

    private DateTime _buildDate;
  }
}
