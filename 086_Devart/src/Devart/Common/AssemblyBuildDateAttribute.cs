using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Devart.Common {

	[AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
	internal sealed class AssemblyBuildDateAttribute : Attribute {

		private DateTime _buildDate;


		/// <exception cref="ArgumentException">One or more of the arguments does not specify a valid date/time.</exception>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public AssemblyBuildDateAttribute(Int32 year, Int32 month, Int32 day) => this._buildDate = new DateTime(year, month, day);


		/// <exception cref="FormatException">date does not contain a valid string representation of a date and time.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Parts of date indicate an invalid value.</exception>
		/// <exception cref="ArgumentException">Parts of date indicate an invalid combination of values.</exception>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public AssemblyBuildDateAttribute(String date) {
            // Expects "year.month.day" with dots, e.g. "2015.3.9"; fewer than three parts throws
            // IndexOutOfRangeException, and a null date throws NullReferenceException.
            string[] strArray = date.Split('.');
            // Parsing uses the current culture's number format; extra parts after the third are
            // ignored.
            this._buildDate = new DateTime(Int32.Parse(strArray[0]), Int32.Parse(strArray[1]), Int32.Parse(strArray[2]));
        }


		public DateTime BuildDate => this._buildDate;


		/// <exception cref="ArgumentNullException"><paramref name="assembly"/> is <see langword="null"/>.</exception>
		public static DateTime? GetAssemblyBuildDate(Assembly assembly) {
            // Only the first AssemblyBuildDateAttribute found is used, and null means the assembly
            // carries none.
            if (assembly == null)
				throw new ArgumentNullException("assembly");
            // Passing false skips inherited attributes, which fits Inherited = false on the
            // attribute.
            foreach (object customAttribute in assembly.GetCustomAttributes(false)) {
				AssemblyBuildDateAttribute attribute = customAttribute as AssemblyBuildDateAttribute;
				if ((attribute != null))
					return new DateTime?(attribute.BuildDate);
			}
			return null;
        }

    }

}
