/*
 * Stamps an assembly with a build date, given as year, month and day numbers or as a dot-separated
 * string, and reads that date back from a loaded assembly by scanning its custom attributes.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

namespace Devart.Common
{
	[AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
	internal sealed class AssemblyBuildDateAttribute : Attribute
	{
		private DateTime _buildDate;

		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public AssemblyBuildDateAttribute(int year, int month, int day)
			=> _buildDate = new DateTime(year, month, day);

		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public AssemblyBuildDateAttribute(string date)
		{
			// The parts are read as year, month and day, in that order. Fewer than three parts
			// throws, and so does a part that is not a number.
			var s = date.Split('.');
			_buildDate = new DateTime(int.Parse(s[0]), int.Parse(s[1]), int.Parse(s[2]));
		}

		public DateTime BuildDate => _buildDate;

		public static DateTime? GetAssemblyBuildDate(Assembly assembly)
		{
			if (assembly == null)
				throw new ArgumentNullException(nameof(assembly));

			// The first matching attribute wins. If the assembly has none, the result is null.
			foreach (var attribute in assembly.GetCustomAttributes(inherit: false))
			{
				if (attribute is AssemblyBuildDateAttribute result)
					return result.BuildDate;
			}

			return null;
		}
	}
}
