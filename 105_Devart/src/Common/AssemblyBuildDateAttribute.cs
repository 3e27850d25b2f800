/*
 * Carries a calendar build date on an assembly and reads it back. The date comes either from three
 * integers or from a dot-separated string. GetAssemblyBuildDate returns the first such attribute's
 * date, or null when the assembly has none.
 */
using System;
using System.Reflection;

namespace Devart.Common
{
	[AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
	internal sealed class AssemblyBuildDateAttribute : Attribute
	{
		private DateTime _buildDate;

		public AssemblyBuildDateAttribute(int year, int month, int day)
		{
			_buildDate = new DateTime(year, month, day);
		}

		public AssemblyBuildDateAttribute(string date)
		{
			// The string is split on '.' and read as year, month, day, so "1.2.3" gives year 1,
			// month 2, day 3. Fewer than three parts, a non-numeric part or an impossible date
			// throws.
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

			// Inherited attributes are not searched. AttributeUsage leaves AllowMultiple false, so
			// an assembly holds at most one of these.
			foreach (object attribute in assembly.GetCustomAttributes(false))
			{
				AssemblyBuildDateAttribute buildDateAttribute = attribute as AssemblyBuildDateAttribute;
				if (buildDateAttribute != null)
					return buildDateAttribute.BuildDate;
			}

			return null;
		}
	}
}
