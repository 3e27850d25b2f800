/*
 * Stores a build date in an assembly-level attribute, given either as year, month and day numbers
 * or as a dotted string, and lets GetAssemblyBuildDate read it back from any assembly.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Devart.Common
{
  [AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
  public sealed class AssemblyBuildDateAttribute : Attribute
  {
    private DateTime _buildDate;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public AssemblyBuildDateAttribute(int year, int month, int day) => _buildDate = new DateTime(year, month, day);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public AssemblyBuildDateAttribute(string date)
    {
      // Parts run year.month.day; fewer than three parts throws IndexOutOfRangeException, and a
      // non-numeric part throws FormatException from int.Parse.
      string[] mas = date.Split('.');
      _buildDate = new DateTime(int.Parse(mas[0]), int.Parse(mas[1]), int.Parse(mas[2]));
    }

    public DateTime BuildDate => _buildDate;

    /// <summary>
    /// Returns the date of the first matching attribute found, or null when the assembly carries
    /// none.
    /// </summary>
    public static DateTime? GetAssemblyBuildDate(Assembly assembly)
    {
      if (assembly == null)
        throw new ArgumentNullException("assembly");
      object[] attributes = assembly.GetCustomAttributes(false);
      foreach (object attribute in attributes)
      {
        AssemblyBuildDateAttribute buildAttribute = attribute as AssemblyBuildDateAttribute;
        if (buildAttribute != null)
          return buildAttribute.BuildDate;
      }

      return null;
    }
  }
}
