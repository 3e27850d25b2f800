/*
 * Records a build date on an assembly through an attribute built from three integers or from one
 * dot-separated string. It reads the date back by scanning the assembly's own custom attributes
 * for the first instance of this type.
 */
namespace Devart.Common
{
	using System;
	using System.Reflection;
	using System.Runtime.CompilerServices;

	// A custom assembly attribute to indicate
	// assembly's build date.
	[AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
	internal sealed class AssemblyBuildDateAttribute : Attribute
	{
		private DateTime _buildDate;

		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public AssemblyBuildDateAttribute(int year, int month, int day)
		{
			_buildDate = new DateTime(year, month, day);	
		}

		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public AssemblyBuildDateAttribute(string date)
		{
			// Parts are read in year, month, day order. Fewer than three parts throws
			// IndexOutOfRangeException, and a non-numeric part makes int.Parse throw
			// FormatException.
			String[] s = date.Split('.');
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

			// Passing false leaves out inherited attributes. The first match wins, and null is
			// returned when no attribute of this type is present.
			foreach (object a in assembly.GetCustomAttributes(false))
			{
				AssemblyBuildDateAttribute buildDateAttribute = a as AssemblyBuildDateAttribute;
				if (buildDateAttribute != null)
					return buildDateAttribute.BuildDate;
			}

			return null;
		}
	}
}
