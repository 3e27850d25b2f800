/*
 * A class attribute, repeatable and not inherited, that names one plan property and the converter
 * type to use for that property.
 */
using System;

namespace Devart.SytaTor.SqlServer.Profiler
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
	sealed class PlanPropertyConverterAttribute : Attribute
	{
		private readonly string propertyName;
		private readonly Type typeConverter;

		public PlanPropertyConverterAttribute(string propertyName, Type converter)
		{
			this.propertyName = propertyName;
			this.typeConverter = converter;
		}

		public string PropertyName
		{
			get
			{
				return propertyName;
			}
		}

		public Type Converter
		{
			get
			{
				return typeConverter;
			}
		}
	}
}
