/*
 * Class-level attribute, repeatable for each property name and not inherited, that pairs a
 * property name with a settable Browsable flag, which defaults to false.
 */
using System;

namespace Devart.SytaTor.SqlServer.Profiler
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    internal sealed class PlanPropertyBrowsableAttribute : Attribute
    {
        public PlanPropertyBrowsableAttribute(string propertyName)
        {
            this.PropertyName = propertyName;
        }
        public string PropertyName { get; private set; }
        public bool Browsable { get; set; }
    }
}
