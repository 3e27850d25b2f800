/*
 * Describes one foreign key: the owning table and column, the referenced table and column by name,
 * enforced and deferred flags, an optional suffix and an optional list of column names.
 * ConstraintName builds a display name from these values. WriteTo and ReadFrom stream the same
 * fields in the same order, with the parent column stored by name. ParentTable is not in the
 * stream, so it must be assigned before ReadFrom, which uses it to turn the stored name back into
 * a FieldInfo.
 */
namespace Devart.Data
{
	using System;
	using System.Diagnostics;
	using System.IO;

	[DebuggerDisplay("{Name}: {Object.Name}.{Field.Name} - {RelatedObject}.{RelatedField}")]
	internal sealed class ForeignKeyInfo : ConstraintBase, ISchemaSerializable
	{
		private string suffix;

		private ISchemaProvider parentTable;

		private FieldInfo parentColumn;

		private string relatedTable;

		private string relatedColumn;

		private bool isEnforced;

		private bool isDeferred;

		private string[] columnNames;

		public string Suffix
		{
			get
			{
				return this.suffix;
			}
			set
			{
				this.suffix = value;
			}
		}

		public ISchemaProvider ParentTable
		{
			get
			{
				return this.parentTable;
			}
			set
			{
				this.parentTable = value;
			}
		}

		public FieldInfo ParentColumn
		{
			get
			{
				return this.parentColumn;
			}
			set
			{
				this.parentColumn = value;
			}
		}

		public string RelatedTable
		{
			get
			{
				return this.relatedTable;
			}
			set
			{
				this.relatedTable = value;
			}
		}

		public string RelatedColumn
		{
			get
			{
				return this.relatedColumn;
			}
			set
			{
				this.relatedColumn = value;
			}
		}

		public bool IsEnforced
		{
			get
			{
				return this.isEnforced;
			}
			set
			{
				this.isEnforced = value;
			}
		}

		public bool IsDeferred
		{
			get
			{
				return this.isDeferred;
			}
			set
			{
				this.isDeferred = value;
			}
		}

		public string[] ColumnNames
		{
			get
			{
				return this.columnNames;
			}
			set
			{
				this.columnNames = value;
			}
		}

		public string ConstraintName
		{
			get
			{
				// Example: table "Order", column "CustomerId", related "Customer"."Id" and suffix
				// "2" give "FK_Order_CustomerId_Customer_Id_2". ParentTable and ParentColumn must
				// be non-null here.
				string[] parts = new string[8];
				parts[0] = "FK_";
				parts[1] = this.ParentTable.Name;
				parts[2] = "_";
				parts[3] = this.ParentColumn.Name;
				parts[4] = "_";
				parts[5] = this.RelatedTable;
				parts[6] = "_";
				parts[7] = this.RelatedColumn;
				string name = string.Concat(parts);
				// A null or empty suffix adds nothing, so no trailing underscore appears.
				if (!string.IsNullOrEmpty(this.Suffix))
					name = string.Concat(name, "_", this.Suffix);
				return name;
			}
		}

		public void ReadFrom(BinaryReader reader)
		{
			this.Suffix = reader.ReadString();
			this.ParentColumn = this.ParentTable.bqf(reader.ReadString());
			this.RelatedTable = reader.ReadString();
			this.RelatedColumn = reader.ReadString();
			this.IsEnforced = reader.ReadBoolean();
			this.IsDeferred = reader.ReadBoolean();
			// A count of zero or less returns early and leaves ColumnNames at its current value.
			int count = reader.ReadInt32();
			if (count <= 0)
				return;
			this.ColumnNames = new string[count];
			for (int index = 0; index < this.ColumnNames.Length; index++)
			{
				this.ColumnNames[index] = reader.ReadString();
			}
		}

		public void WriteTo(BinaryWriter writer)
		{
			// BinaryWriter.Write(string) throws on null, so Suffix, RelatedTable and RelatedColumn
			// must be non-null.
			writer.Write(this.Suffix);
			writer.Write(this.ParentColumn.Name);
			writer.Write(this.RelatedTable);
			writer.Write(this.RelatedColumn);
			writer.Write(this.IsEnforced);
			writer.Write(this.IsDeferred);
			// A null and an empty array are both written as count 0.
			if (this.ColumnNames != null && this.ColumnNames.Length > 0)
			{
				writer.Write(this.ColumnNames.Length);
				string[] strings = this.ColumnNames;
				for (int i = 0; i < strings.Length; i++)
				{
					writer.Write(strings[i]);
				}
				return;
			}
			writer.Write(0);
		}
	}
}
