/*
 * Table metadata for one API entity, extending EntityDefinition with API names, parent links,
 * lookup settings and read-only or visibility flags. Its fields are created as ApiFieldInfo, and
 * all extra properties round-trip through Write and Read in the same order. BuildFieldMap follows
 * ValueLabel links from table to table through Database to pair fields with the tables they lead
 * to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Devart.Common.Devart.Data.SqlShim1294312;
using Devart.Data;

namespace Devart.Data.MailChimp
{
	internal sealed class ApiTableInfo : EntityDefinition
	{
		private bool isReadOnly;

		private bool isVisible;

		private string tableApiName;

		private string parentApiName;

		private bool isSelectable;

		private string valueLabel;

		private string defaultValue;

		private string returnField;

		/// <summary>
		/// Tables start read-only and visible until the schema says otherwise.
		/// </summary>
		public ApiTableInfo(SchemaObjectCache cache)
			: base(cache)
		{
			IsReadOnly = true;
			IsVisible = true;
		}

		internal bool IsReadOnly
		{
			get
			{
				return isReadOnly;
			}
			set
			{
				isReadOnly = value;
			}
		}

		// Set by the schema (MailChimpSchemaBuilder); this version's request builder does not read it.
		internal bool UseParentFieldForSelect { get; set; }

		internal bool IsVisible
		{
			get
			{
				return isVisible;
			}
			set
			{
				isVisible = value;
			}
		}

		internal string TableApiName
		{
			get
			{
				return tableApiName;
			}
			set
			{
				tableApiName = value;
			}
		}

		internal string ParentApiName
		{
			get
			{
				return parentApiName;
			}
			set
			{
				parentApiName = value;
			}
		}

		internal bool IsSelectable
		{
			get
			{
				return isSelectable;
			}
			set
			{
				isSelectable = value;
			}
		}

		internal string ValueLabel
		{
			get
			{
				return valueLabel;
			}
			set
			{
				valueLabel = value;
			}
		}

		internal string DefaultValue
		{
			get
			{
				return defaultValue;
			}
			set
			{
				defaultValue = value;
			}
		}

		public string ReturnField
		{
			get
			{
				return returnField;
			}
			set
			{
				returnField = value;
			}
		}

		/// <summary>
		/// Returns whatever AddField yields for the name, cast to ApiFieldInfo. The cast holds
		/// because CreateField below makes every field an ApiFieldInfo.
		/// </summary>
		internal ApiFieldInfo FindField(string name)
		{
			return (ApiFieldInfo)AddField(name);
		}

		protected override ColumnDefinition CreateField()
		{
			return new ApiFieldInfo();
		}

		/// <summary>
		/// Walks a chain of tables. At each step the field of this table named by the current
		/// table's DefaultValue is paired with the table named by its ValueLabel, and the walk
		/// stops at a table with an empty ValueLabel. For example, if this table has ValueLabel "B"
		/// and DefaultValue "x", and table B has no ValueLabel, the map is {x → B}. First throws
		/// when no field matches, and Add throws when the same field repeats.
		/// </summary>
		public Dictionary<ApiFieldInfo, ApiTableInfo> BuildFieldMap()
		{
			ApiTableInfo current = this;
			Dictionary<ApiFieldInfo, ApiTableInfo> map = new Dictionary<ApiFieldInfo, ApiTableInfo>();
			while (!string.IsNullOrEmpty(current.ValueLabel))
			{
				ICollection<ColumnMetadata> fields = Fields;
				ApiFieldInfo field = (ApiFieldInfo)fields.First(delegate(ColumnMetadata column)
				{
					return ((ApiFieldInfo)column).Name == current.DefaultValue;
				});
				current = (ApiTableInfo)Database.GetColumn(current.ValueLabel);
				map.Add(field, current);
			}
			Dictionary<ApiFieldInfo, ApiTableInfo> result = new Dictionary<ApiFieldInfo, ApiTableInfo>();
			// Entries are copied into a new dictionary in reverse of the enumeration order, so the
			// entry for the last link comes first.
			foreach (KeyValuePair<ApiFieldInfo, ApiTableInfo> item in map.Reverse())
			{
				result.Add(item.Key, item.Value);
			}
			return result;
		}

		public override void Write(BinaryWriter writer)
		{
			base.Write(writer);
			// Nulls are written as empty strings, so Read restores "" for them.
			writer.Write((TableApiName != null) ? TableApiName : string.Empty);
			writer.Write((ParentApiName != null) ? ParentApiName : string.Empty);
			writer.Write(IsSelectable);
			writer.Write((ValueLabel != null) ? ValueLabel : string.Empty);
			writer.Write((DefaultValue != null) ? DefaultValue : string.Empty);
			writer.Write((ReturnField != null) ? ReturnField : string.Empty);
			writer.Write(IsReadOnly);
			writer.Write(IsVisible);
		}

		public override void Read(BinaryReader reader)
		{
			base.Read(reader);
			TableApiName = reader.ReadString();
			ParentApiName = reader.ReadString();
			IsSelectable = reader.ReadBoolean();
			ValueLabel = reader.ReadString();
			DefaultValue = reader.ReadString();
			ReturnField = reader.ReadString();
			IsReadOnly = reader.ReadBoolean();
			IsVisible = reader.ReadBoolean();
		}
	}
}
