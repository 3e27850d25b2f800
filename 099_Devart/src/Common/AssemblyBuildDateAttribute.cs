/*
 * Records a build date on an assembly and reads it back. Either constructor fixes the date once.
 * GetAssemblyBuildDate scans the assembly's own custom attributes, ignoring inherited ones, and
 * returns the first match, or null when there is none.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Devart.Common
{
  [AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
  internal sealed class AssemblyBuildDateAttribute : Attribute
  {
    private DateTime _buildDate;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public AssemblyBuildDateAttribute(int year, int month, int day)
    {
      _buildDate = new DateTime(year, month, day);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public AssemblyBuildDateAttribute(string date)
    {
      string[] parts = date.Split('.');
      // Expects year.month.day; for example "2015.3.7" gives 7 March 2015. Fewer than three parts,
      // or a non-numeric part, throws.
      _buildDate = new DateTime(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
    }

    public DateTime BuildDate
    {
      get { return _buildDate; }
    }

    public static DateTime? GetAssemblyBuildDate(Assembly assembly)
    {
      if (assembly == null) throw new ArgumentNullException("assembly");
      object[] attrs = assembly.GetCustomAttributes(false);
      foreach (object attr in attrs)
      {
        AssemblyBuildDateAttribute buildDateAttr = attr as AssemblyBuildDateAttribute;
        if (buildDateAttr != null)
          return buildDateAttr.BuildDate;
      }
      return null;
    }
  }
}
