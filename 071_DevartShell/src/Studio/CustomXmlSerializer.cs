/*
 * Builds a serializer whose deserialize helper creates a custom context. That context refuses to
 * restore ImageIndex, Text, Header and TabText on DockPanel, so these properties keep the values
 * the live panels already have when a layout is loaded.
 */
using DevExpress.Utils.Serializing;
using DevExpress.Utils.Serializing.Helpers;

namespace Devart.Shell.Studio
{
	internal class CustomXmlSerializer : XmlXtraSerializer
	{
		protected override DeserializeHelper CreateDeserializeHelper(object rootObj, bool useRootObj)
		{
			return new CustomDeserializeHelper(rootObj, useRootObj);
		}
	}

	internal class CustomDeserializeHelper : DeserializeHelper
	{
		public CustomDeserializeHelper(object rootObj, bool useRootObj) : base(rootObj, useRootObj) { }

		protected override SerializationContext CreateSerializationContext()
		{
			return new CustomSerializationContext();
		}
	}

	internal class CustomSerializationContext : SerializationContext
	{
		protected override bool CanDeserializeProperty(object obj, System.ComponentModel.PropertyDescriptor prop)
		{
			// Only the simple type name is compared, so the check depends on the type being named
			// exactly "DockPanel".
			if (prop != null && prop.ComponentType.Name == "DockPanel")
			{
				if (prop.Name == "ImageIndex" || prop.Name == "Text" || prop.Name == "Header" || prop.Name == "TabText")
					return false;
			}

			return base.CanDeserializeProperty(obj, prop);
		}
	}
}
