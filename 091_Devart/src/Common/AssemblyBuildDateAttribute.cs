/*
 * Stores a build date on an assembly as an attribute and reads it back. GetAssemblyBuildDate
 * returns the date of the first such attribute on the assembly, or null when there is none.
 */
namespace Devart.Common
{
	using System;
	using System.Reflection;
	using System.Runtime.CompilerServices;

	[AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
	internal sealed class AssemblyBuildDateAttribute : Attribute
	{
		private DateTime _buildDate;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AssemblyBuildDateAttribute(int year, int month, int day) => this._buildDate = new DateTime(year, month, day);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AssemblyBuildDateAttribute(string date)
		{
			// The parts are read as year, month and day. Fewer than three parts throws
			// IndexOutOfRangeException, and a non-numeric part throws FormatException.
			string[] array = date.Split('.');
			this._buildDate = new DateTime(int.Parse(array[0]), int.Parse(array[1]), int.Parse(array[2]));
		}

		public DateTime BuildDate
		{
			get => this._buildDate;
		}

		public static DateTime? GetAssemblyBuildDate(Assembly assembly)
		{
			if (assembly == null)
			{
				throw new ArgumentNullException("assembly");
			}
			object[] customAttributes = assembly.GetCustomAttributes(false);
			foreach (object obj in customAttributes)
			{
				if (obj is AssemblyBuildDateAttribute attribute)
				{
					return attribute.BuildDate;
				}
			}
			return null;
		}
	}
}
