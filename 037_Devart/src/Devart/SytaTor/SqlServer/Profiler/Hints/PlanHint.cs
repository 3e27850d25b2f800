using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
namespace Devart.SytaTor.SqlServer.Profiler.Hints
{
	[Serializable]
	[DebuggerStepThrough]
	[GeneratedCode("xsd", "4.0.30319.1")]
	[XmlType(AnonymousType = true, Namespace = "http://www.schemas.devart.com/sytaTor/sqlstudio/planhint")]
	[XmlRoot(Namespace = "http://www.schemas.devart.com/sytaTor/sqlstudio/planhint", IsNullable = false)]
	[DesignerCategory("code")]
	public class PlanHint
	{
		private static IDictionary<Type, PlanHint> planHints;

		private HintProperty titleField;

		private HintCategory[] categoriesField;

		private string typeField;

		public HintProperty Title
		{
			get
			{
				return this.titleField;
			}
			set
			{
				this.titleField = value;
			}
		}

		[XmlArrayItem("Category", IsNullable = false)]
		public HintCategory[] Categories
		{
			get
			{
				return this.categoriesField;
			}
			set
			{
				this.categoriesField = value;
			}
		}

		[XmlAttribute]
		public string Type
		{
			get
			{
				return this.typeField;
			}
			set
			{
				this.typeField = value;
			}
		}

		static PlanHint()
		{
			PlanHint.planHints = new Dictionary<Type, PlanHint>();
		}

		public static PlanHint Get(Type entityType)
		{
			if (entityType == null)
			{
				throw new ArgumentNullException("entityType");
			}
			PlanHint result = null;
			Type type = entityType;
			do
			{
				if (PlanHint.planHints.TryGetValue(type, out result))
				{
					return result;
				}
				type = type.BaseType;
			}
			while (type != null);
			result = PlanHint.Load(entityType);
			if (result == null)
			{
				return null;
			}
			type = entityType.Assembly.GetType(result.Type, throwOnError: true);
			PlanHint.planHints.Add(type, result);
			return result;
		}

		private static PlanHint Load(Type entityType)
		{
			Assembly assembly = entityType.Assembly;
			Type type = entityType;
			string resourceName;
			do
			{
				resourceName = $"Documents.Profiler.ProfilerDiagram.Hints.Metadata.{type.Name}Hint.xml";
				if (assembly.GetManifestResourceInfo(resourceName) != null)
				{
					using (Stream manifestResourceStream = assembly.GetManifestResourceStream(resourceName))
					{
						XmlSerializer xmlSerializer = new XmlSerializer(typeof(PlanHint));
						return (PlanHint)xmlSerializer.Deserialize(manifestResourceStream);
					}
				}
				type = type.BaseType;
			}
			while (type != null);
			return null;
		}
	}
	[Serializable]
	[DebuggerStepThrough]
	[GeneratedCode("xsd", "4.0.30319.1")]
	[XmlType(Namespace = "http://www.schemas.devart.com/sytaTor/sqlstudio/planhint")]
	[DesignerCategory("code")]
	public class HintProperty
	{
		private FontType fontField;

		private string nameField;

		private string typeField;

		private string formatField;

		private string displayNameField;

		private bool @required;

		public FontType Font
		{
			get
			{
				return this.fontField;
			}
			set
			{
				this.fontField = value;
			}
		}

		[XmlAttribute]
		public string Name
		{
			get
			{
				return this.nameField;
			}
			set
			{
				this.nameField = value;
			}
		}

		[XmlAttribute]
		public string Type
		{
			get
			{
				return this.typeField;
			}
			set
			{
				this.typeField = value;
			}
		}

		[XmlAttribute]
		public string Format
		{
			get
			{
				return this.formatField;
			}
			set
			{
				this.formatField = value;
			}
		}

		[XmlAttribute]
		public string DisplayName
		{
			get
			{
				return this.displayNameField;
			}
			set
			{
				this.displayNameField = value;
			}
		}

		[XmlAttribute]
		public bool Required
		{
			get
			{
				return this.required;
			}
			set
			{
				this.required = value;
			}
		}
	}
	[Serializable]
	[DebuggerStepThrough]
	[GeneratedCode("xsd", "4.0.30319.1")]
	[XmlType(Namespace = "http://www.schemas.devart.com/sytaTor/sqlstudio/planhint")]
	[DesignerCategory("code")]
	public class FontType
	{
		private string nameField;

		private string fontStyleField;

		[XmlAttribute]
		public string Name
		{
			get
			{
				return this.nameField;
			}
			set
			{
				this.nameField = value;
			}
		}

		[XmlAttribute]
		public string FontStyle
		{
			get
			{
				return this.fontStyleField;
			}
			set
			{
				this.fontStyleField = value;
			}
		}
	}
	[Serializable]
	[DebuggerStepThrough]
	[GeneratedCode("xsd", "4.0.30319.1")]
	[XmlType(Namespace = "http://www.schemas.devart.com/sytaTor/sqlstudio/planhint")]
	[DesignerCategory("code")]
	public class HintCategory
	{
		private HintProperty[] propertiesField;

		private string titleField;

		private string formatField;

		private string foreColor;

		[XmlArrayItem("Property", IsNullable = false)]
		public HintProperty[] Properties
		{
			get
			{
				return this.propertiesField;
			}
			set
			{
				this.propertiesField = value;
			}
		}

		[XmlAttribute]
		public string Title
		{
			get
			{
				return this.titleField;
			}
			set
			{
				this.titleField = value;
			}
		}

		[XmlAttribute]
		[DefaultValue("{0}:{1}")]
		public string Format
		{
			get
			{
				return this.formatField;
			}
			set
			{
				this.formatField = value;
			}
		}

		[XmlAttribute]
		public string ForeColor
		{
			get
			{
				return this.foreColor;
			}
			set
			{
				this.foreColor = value;
			}
		}

		public HintCategory()
		{
			this.formatField = "{0}:{1}";
		}
	}
}
