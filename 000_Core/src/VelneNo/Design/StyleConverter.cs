using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using VelneNo.Editor;

namespace VelneNo.Design
{
  /// <summary>
  /// The type converter of an editor text style (StyleColorEditor): the property grid expands it to
  /// its colours, level and flags, and the designer writes it as a call to the parameterless
  /// constructor followed by its properties (an incomplete descriptor, as ConstructorDescriptorConverter
  /// does for EditorSnippet).
  /// </summary>
  internal class StyleConverter : ExpandableObjectConverter
  {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(InstanceDescriptor))
        return true;
      return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == typeof(InstanceDescriptor) && value is StyleColorEditor)
      {
        ConstructorInfo constructor = value.GetType().GetConstructor(Type.EmptyTypes);
        if (constructor != null)
          return new InstanceDescriptor(constructor, null, false);
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }
}
