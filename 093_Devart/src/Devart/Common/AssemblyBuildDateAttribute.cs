/*
 * Records a build date on an assembly through an attribute and reads it back. The date comes from
 * three integers or from a dotted string. GetAssemblyBuildDate returns the first matching
 * attribute among the assembly's own custom attributes, or null when there is none.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Devart.Common
{
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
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
      // Expects three dot-separated integers in year, month, day order. Fewer than three parts
      // throws IndexOutOfRangeException, extra parts are ignored, and non-numeric or out-of-range
      // parts throw from int.Parse or the DateTime constructor.
      var strings = date.Split('.');
      _buildDate = new DateTime(int.Parse(strings[0]), int.Parse(strings[1]), int.Parse(strings[2]));
    }

    public DateTime BuildDate
    {
      get { return _buildDate; }
    }

    public static DateTime? GetAssemblyBuildDate(Assembly assembly)
    {
      if (assembly == null)
        throw new ArgumentNullException("assembly");

      foreach (var attr in assembly.GetCustomAttributes(false))
      {
        var attrBuildDate = attr as AssemblyBuildDateAttribute;
        if (attrBuildDate != null)
          return attrBuildDate.BuildDate;
      }
      return null;
    }
  }
}
