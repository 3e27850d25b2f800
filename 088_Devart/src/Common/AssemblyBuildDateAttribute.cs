/*
 * Defines an assembly-level attribute that stores a date, given either as three integers or as one
 * dot-separated string. GetAssemblyBuildDate returns the date of the first such attribute found on
 * an assembly, or null when the assembly carries none.
 */
namespace Devart.Common
{

using System.Runtime.CompilerServices;
using System.Reflection;
using System;

[AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
internal sealed class AssemblyBuildDateAttribute : System.Attribute
{

  private DateTime _buildDate;

  [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
  public AssemblyBuildDateAttribute(int year, int month, int day)
  {
    _buildDate = new DateTime(year, month, day);
  }

  [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
  public AssemblyBuildDateAttribute(string date)
  {
    // The parts are read as year, month and day, in that order. Fewer than three parts throws
    // IndexOutOfRangeException, and a non-numeric part throws FormatException.
    var s = date.Split('.');
    _buildDate = new DateTime(int.Parse(s[0]), int.Parse(s[1]), int.Parse(s[2]));
  }

  public DateTime BuildDate
  {
    get { return _buildDate; }
  }

  public static DateTime? GetAssemblyBuildDate(Assembly assembly)
  {
    if (assembly == null)
      throw new ArgumentNullException("assembly");

    foreach (var attribute in assembly.GetCustomAttributes(false))
    {
      var buildDateAttribute = attribute as AssemblyBuildDateAttribute;
      if (buildDateAttribute != null)
        return buildDateAttribute.BuildDate;
    }
    return null;
  }

}

}
