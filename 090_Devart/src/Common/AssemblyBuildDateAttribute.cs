/*
 * Stores a build date on an assembly and reads it back; the date is fixed when the attribute
 * instance is constructed, and GetAssemblyBuildDate returns the first instance found, or null when
 * there is none.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Devart.Common
{
  /// <summary>
  /// AllowMultiple keeps its default of false, so an assembly holds at most one such date.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
  sealed class AssemblyBuildDateAttribute: Attribute
  {
    private DateTime _buildDate;

    public AssemblyBuildDateAttribute(int year, int month, int day)
    {
      _buildDate = new DateTime(year, month, day);
    }

    public AssemblyBuildDateAttribute(string date)
    {
      // Only the first three dot-separated parts are read, as year, month and day; fewer parts
      // throw IndexOutOfRangeException, and non-numeric parts throw FormatException.
      string[] items = date.Split('.');
      _buildDate = new DateTime(int.Parse(items[0]), int.Parse(items[1]), int.Parse(items[2]));
    }

    public DateTime BuildDate
    {
      get { return _buildDate; }
    }

    public static DateTime? GetAssemblyBuildDate(Assembly assembly)
    {
      if (assembly == null)
        throw new ArgumentNullException("assembly");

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
