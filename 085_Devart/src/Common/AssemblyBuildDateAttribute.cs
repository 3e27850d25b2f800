/*
 * Records a build date on an assembly and reads it back. Each constructor turns its arguments into
 * a DateTime once and keeps it in a private field exposed by BuildDate. GetAssemblyBuildDate scans
 * the assembly's own attributes and returns the first stored date, or null when none is present.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Devart.Common
{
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
            // Parts must be year, month and day, in that order and separated by dots. Fewer than
            // three parts throws IndexOutOfRangeException, and non-numeric text throws
            // FormatException. An impossible month or day throws from the DateTime constructor.
            // Any parts after the third are ignored.
            string[] parts = date.Split('.');
            _buildDate = new DateTime(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
        }
        
        public DateTime BuildDate
        {
            get { return _buildDate; }
        }
        
        public static DateTime? GetAssemblyBuildDate(Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException("assembly");

            //Get the custom attribute
            foreach (object obj in assembly.GetCustomAttributes(false))
            {
                AssemblyBuildDateAttribute attr = obj as AssemblyBuildDateAttribute;
                if (attr != null)
                    return attr.BuildDate;
            }

            //No build date available
            return null;
        }

        private DateTime _buildDate;
    }
}
