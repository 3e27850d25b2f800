/*
 * Describes one readable property of a single object captured at construction, found by
 * reflection. Enum properties are reported as string. Name prefers the XML serialization name: for
 * object-typed properties, the XmlElement entry matching the current value's type; otherwise the
 * XmlAttribute name.
 */
namespace Devart.SytaTor.SqlServer.Profiler
{
	using System;
	using System.Reflection;
	using System.Xml.Serialization;

	internal class PlanPropertyDescriptor : BasePropertyDescriptor
	{
		private object obj;
		private PropertyInfo propertyInfo;

		public PlanPropertyDescriptor(object component, string name, Attribute[] attributes)
			: base(name, attributes)
		{
			if (component == null)
				throw new ArgumentNullException();

			obj = component;
			propertyInfo = obj.GetType().GetProperty(name);
			if (!propertyInfo.CanRead)
				throw new InvalidOperationException(string.Format("The property '{0}' can't be read.", name));
		}

		public override Type ComponentType
		{
			get { return propertyInfo.DeclaringType; }
		}

		public override Type PropertyType
		{
			get
			{
				if (propertyInfo.PropertyType.IsEnum)
				{
					return typeof(string);
				}

				return propertyInfo.PropertyType;
			}
		}

		public override string Name
		{
			get
			{
				// PropertyType maps enums to string, so an enum property takes the XmlAttribute
				// branch.
				if (PropertyType == typeof(object))
				{
					var attributes = propertyInfo.GetCustomAttributes(typeof(XmlElementAttribute), false);
					var value = propertyInfo.GetValue(obj, null);
					if (attributes.Length > 0 && HasValue(value))
					{
						for (int i = 0; i < attributes.Length; i++)
						{
							var attribute = (XmlElementAttribute)attributes[i];
							// The match is on the exact type, so a subclass of attribute.Type is
							// not matched and the loop ends with base.Name.
							if (attribute.Type == value.GetType())
							{
								if (!string.IsNullOrEmpty(attribute.ElementName))
									return attribute.ElementName;

								return base.Name;
							}
						}
					}

					return base.Name;
				}
				else
				{
					var xmlAttribute = (XmlAttributeAttribute)Attribute.GetCustomAttribute(propertyInfo, typeof(XmlAttributeAttribute));
					if (xmlAttribute != null && !string.IsNullOrEmpty(xmlAttribute.AttributeName))
						return xmlAttribute.AttributeName;

					return base.Name;
				}
			}
		}

		public override object GetValue(object component)
		{
			if (component == null)
				throw new ArgumentNullException();

			// The component argument is only null-checked; the value is read from the object given
			// to the constructor.
			return LocalizePropertyValue(propertyInfo.GetValue(obj, null));
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
