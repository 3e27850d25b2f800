/*
 * Stores a calendar date on an assembly as an attribute, built from three integers or a dotted
 * string, and reads it back through reflection, giving the date of the first such attribute found
 * or null when none is present.
 */
using System;
using System.Reflection;
namespace Devart.Common {
[AttributeUsage(AttributeTargets.Assembly, Inherited=false)]
internal sealed class AssemblyBuildDateAttribute : System.Attribute {
    private System.DateTime _buildDate;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
    public AssemblyBuildDateAttribute(int year, int month, int day) {
        // DateTime throws ArgumentOutOfRangeException for impossible dates such as month 13.
        _buildDate = new DateTime(year, month, day);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
    public AssemblyBuildDateAttribute(string date) {
        string[] s = date.Split('.');
        // Parts are read as year.month.day, so "2015.3.7" gives 7 March 2015; fewer than three
        // parts throws IndexOutOfRangeException and extra parts are ignored.
        _buildDate = new DateTime(int.Parse(s[0]), int.Parse(s[1]), int.Parse(s[2]));
    }

    public System.DateTime BuildDate {
        get { return _buildDate; }
    }

    public static System.DateTime? GetAssemblyBuildDate(Assembly assembly) {
      if (assembly == null) throw new ArgumentNullException("assembly");
      AssemblyBuildDateAttribute[] attributes = 
          assembly.GetCustomAttributes(typeof(AssemblyBuildDateAttribute), false) as AssemblyBuildDateAttribute[];
      // AllowMultiple defaults to false, so at most one attribute is expected.
      if (attributes != null && attributes.Length > 0)
         return attributes[0].BuildDate;
      else
        return null;
    }
 }
}
