using System;
using System.Data.Common;
using System.Reflection;

using System.ComponentModel.Design.Serialization;
using System.ComponentModel;

namespace Devart.Data.MySql
{
	/// <summary>
	/// Converts ConnectionOptions objects to an InstanceDescriptor.
	/// </summary>
	internal class InstanceDescriptorConverter : ExpandableObjectConverter
	{
		/// <summary>
		/// Returns a value indicating whether this converter can convert an object to the 
		/// InstanceDescriptor.
		/// </summary>
		/// <param name="context">A ITypeDescriptorContext interface through which additional context can be provided.</param>
		/// <param name="destinationType">A Type value indicating the desired destination type.</param>
		/// <returns>A boolean, which is true if the converter can convert to the given type; false otherwise.</returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if(destinationType == typeof(InstanceDescriptor))
				return(true);
			return(base.CanConvertTo(context, destinationType));
		}

		/// <summary>
		/// Converts the given value to the InstanceDescriptor if the destination type is correct.
		/// </summary>
		/// <param name="context">A ITypeDescriptorContext interface through which additional context can be provided.</param>
		/// <param name="culture">A CultureInfo class holding information about a particular culture's settings.</param>
		/// <param name="value">The Object to be converted.</param>
		/// <param name="destinationType">The Type to which to convert the object.</param>
		/// <returns>An Object that represents the converted value.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if(destinationType==null)
				throw new ArgumentException("Invalid destination type");

            // Only ConnectionOptions values become an InstanceDescriptor; everything else, or a
            // type with no matching constructor, falls back to the base converter.
            if (destinationType == typeof(InstanceDescriptor) && value is ConnectionOptions)
			{
                ConnectionOptions pd = (ConnectionOptions)value;
				// The order and types here must match a public ConnectionOptions constructor
				// exactly, or GetConstructor returns null and no descriptor is produced.
				Type[] param = new Type[] {typeof(string),typeof(string), typeof(string), typeof(string), typeof(int), typeof(bool), typeof(int), typeof(int), typeof(int), typeof(bool)};
				System.Reflection.ConstructorInfo ci = typeof(ConnectionOptions).GetConstructor(param);
				if(ci != null)
				{
					// Argument order must follow the parameter types in param: four strings, int,
					// bool, three ints, bool.
					object[]paramarr = new object[] {pd.GetColumnName(),pd.GetSchema(),pd.GetDataType(),pd.GetTable(),pd.GetMaxLength(),pd.GetNullable(),pd.GetColumnSize(),pd.GetNumericPrecision(),pd.GetNumericScale(),pd.GetReadOnly()}; 
					return(new InstanceDescriptor(ci,paramarr));
				}
				
			}
			return(base.ConvertTo(context, culture, value, destinationType));
		}
	}
}
