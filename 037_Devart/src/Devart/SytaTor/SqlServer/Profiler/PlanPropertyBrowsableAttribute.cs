/*
 * A class attribute that can be repeated, each pairing a plan property name with a Browsable flag
 * that defaults to false.
 */
using System;

namespace Devart.SytaTor.SqlServer.Profiler
{
	[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
	sealed class PlanPropertyBrowsableAttribute : Attribute
	{
		public PlanPropertyBrowsableAttribute(string propertyName)
		{
			this.PropertyName = propertyName;
		}

		public string PropertyName { get; private set; }
		public bool Browsable { get; set; }
	}
}
