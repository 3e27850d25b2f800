using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Devart.Common
{
  /// <summary>
  /// Specifies the build date of the assembly.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, Inherited=false)]
  public sealed class AssemblyBuildDateAttribute : System.Attribute
  {
    private DateTime _buildDate;

    /// <summary>
    /// Initializes a new instance of the <see cref="AssemblyBuildDateAttribute"/> class. 
    /// </summary>
    /// <param name="year">The year the assembly was built.</param>
    /// <param name="month">The month the assembly was built.</param>
    /// <param name="day">The day the assembly was built.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public AssemblyBuildDateAttribute(int year, int month, int day)
    {
      // An invalid date, such as month 13 or February 30, throws ArgumentOutOfRangeException when
      // the attribute is built.
      _buildDate = new DateTime(year, month, day);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AssemblyBuildDateAttribute"/> class. 
    /// </summary>
    /// <param name="date">The date the assembly was built.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public AssemblyBuildDateAttribute(string date)
    {
      string[] days = date.Split('.');
      // Parts are taken in year.month.day order, so "2015.3.7" gives March 7, 2015. Fewer than
      // three parts throw IndexOutOfRangeException, and extra parts are ignored.
      _buildDate = new DateTime(int.Parse(days[0]), int.Parse(days[1]), int.Parse(days[2]));
    }

    /// <summary>
    /// Gets the date the assembly was built.
    /// </summary>
    /// <value>The date the assembly was built.</value>
    public DateTime BuildDate
    {
      get { return _buildDate; }
    }

    /// <summary>
    /// Returns an assembly build date.
    /// </summary>
    public static DateTime? GetAssemblyBuildDate(Assembly assembly)
    {
      if (assembly == null)
        throw new ArgumentNullException("assembly");

      // Only attributes declared directly on this assembly are searched. Because AllowMultiple is
      // false, at most one stamp exists, so the first match is the answer.
      foreach (object attr in assembly.GetCustomAttributes(false))
      {
        AssemblyBuildDateAttribute a = attr as AssemblyBuildDateAttribute;
        if (a != null)
          return a.BuildDate;
      }
      // No stamp gives null rather than a default date, so callers can tell a missing stamp from a
      // real date.
      return null;
    }
  }
}
