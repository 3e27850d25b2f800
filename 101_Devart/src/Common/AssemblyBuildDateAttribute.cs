using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Devart.Common
{
  /// <summary>
  /// Assembly Build Date attribute
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
  public sealed class AssemblyBuildDateAttribute : Attribute
  {
    private DateTime _buildDate;

    /// <summary>
    /// Creates instance of AssemblyBuildDateAttribute
    /// </summary>
    /// <param name="year">Year</param>
    /// <param name="month">Month</param>
    /// <param name="day">Day</param>
    [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
    public AssemblyBuildDateAttribute(int year, int month, int day) {
      // Throws ArgumentOutOfRangeException for an impossible date such as 2007, 2, 30.
      _buildDate = new DateTime(year, month, day);
    }

    /// <summary>
    /// Creates instance of AssemblyBuildDateAttribute
    /// </summary>
    /// <param name="date">
    /// Build date in format <c>yyyy.MM.dd</c> e.g. <c>2007.05.06</c>
    /// </param>
    [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
    public AssemblyBuildDateAttribute(string date) {
      string[] dp = date.Split(new char[] { '.' });
      // Expects at least three dot-separated integer parts, e.g. "2007.05.06" gives 6 May 2007;
      // extra parts are ignored. Fewer parts throw IndexOutOfRangeException, and non-numeric parts
      // throw FormatException.
      _buildDate = new DateTime(int.Parse(dp[0]), int.Parse(dp[1]), int.Parse(dp[2]));
    }

    /// <summary>
    /// Gets assembly build date.
    /// </summary>
    public DateTime BuildDate {
      get { return _buildDate; }
    }

    //  static members
    /// <summary>
    /// Gets assembly build date or null if it is not defined
    /// </summary>
    /// <param name="assembly">Assembly</param>
    /// <returns>
    /// Assembly build date or <c>null</c>
    /// </returns>
    public static DateTime? GetAssemblyBuildDate(Assembly assembly) {
      if (assembly == null)
        throw new ArgumentNullException("assembly");

      // Only the first matching attribute is returned; AttributeUsage does not allow multiple, so
      // at most one is expected.
      object[] attrs = assembly.GetCustomAttributes(false);
      foreach (object attr in attrs) {
        AssemblyBuildDateAttribute buildDateAttr = attr as AssemblyBuildDateAttribute;
        if (buildDateAttr != null)
          return buildDateAttr.BuildDate;
      }
      // Null means the assembly carries no build date attribute.
      return null;
    }
  }
}
