/*
 * Lets design-time code serialization describe an EditorSnippet as a call to its public
 * parameterless constructor. It reports InstanceDescriptor as a supported target and builds one
 * from that constructor; any other conversion goes to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Globalization;
using System.Reflection;
using VelneNo.Design;
using VelneNo.Editor;
using Microsoft.SqlServer.Dts.Design;

namespace VelneNo.Design
{
	internal class ConstructorDescriptorConverter : System.ComponentModel.TypeConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor) && typeof(EditorSnippet).IsInstanceOfType(value))
			{
				EditorSnippet snippet = (EditorSnippet)value;
				// The constructor is looked up on EditorSnippet itself, so an instance of a
				// derived type is described as a plain EditorSnippet. If no such constructor
				// exists, the base conversion runs.
				ConstructorInfo constructor = typeof(EditorSnippet).GetConstructor(new Type[0]);
				if ((constructor != null))
					return new InstanceDescriptor(constructor, null, false);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
