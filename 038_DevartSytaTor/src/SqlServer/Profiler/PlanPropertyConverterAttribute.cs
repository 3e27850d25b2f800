/*
 * Class-level attribute that pairs a property name with a converter type, both fixed at
 * construction; AllowMultiple lets one class carry one per property, and Inherited = false keeps
 * derived classes from getting it through an inheritance-aware lookup.
 */
using System;

namespace Devart.SytaTor.SqlServer.Profiler
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    sealed class PlanPropertyConverterAttribute : Attribute
    {
        readonly string PropertyNameValue;
        readonly Type ConverterValue;
        public PlanPropertyConverterAttribute(string propertyName,
            Type converter)
        {
            this.PropertyNameValue = propertyName;
            this.ConverterValue = converter;
        }
        public string PropertyName
        {
            get { return PropertyNameValue; }
        }
        public Type Converter
        {
            get { return ConverterValue; }
        }
    }
}
