/*
 * Holds one column's schema description: its name, size and type numbers, a default value, a table
 * reference, a list of value entries, and a single flag word behind many boolean properties. Each
 * boolean property reads or writes its own ParameterFlags bit through HasFlag and SetFlag, so they
 * all share the flags field. KeyName builds a constraint name from those bits and the table name
 * when none is stored. Read and Write move the fields to and from a binary stream in one fixed
 * order, and the two must stay in step.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;

namespace Devart.Data
{
	[DebuggerDisplay("{Name} ({DbType})")]
	internal partial class ColumnDefinition : ColumnMetadata, ISerializable
	{
		/// <summary>
		/// Shared zero-length array given to every new instance so that Columns starts out
		/// non-null.
		/// </summary>
		private static readonly EnumValueInfo[] EmptyColumns = new EnumValueInfo[0];
		private string keyName;

		private string name;

		/// <summary>
		/// Bit set behind every boolean property below; the Flags setter replaces all of those
		/// properties at once.
		/// </summary>
		private ParameterFlags flags;

		private int length;

		private int precision;

		private int scale;

		private DbType dbType;

		private int ordinal;

		private string defaultValue;

		private int size;

		private ISchemaProvider table;

		private EnumValueInfo[] columns;

		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		public ParameterFlags Flags
		{
			get
			{
				return this.flags;
			}
			set
			{
				this.flags = value;
			}
		}

		/// <summary>
		/// Each boolean property is bound to the ParameterFlags member named in its accessors. Read
		/// and Write store the whole word, so rebinding a property changes how data written earlier
		/// is read back.
		/// </summary>
		public bool IsAutoIncrement
		{
			get
			{
				return this.HasFlag(ParameterFlags.Output);
			}
			set
			{
				this.SetFlag(ParameterFlags.Output, value);
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return this.HasFlag(ParameterFlags.Input);
			}
			set
			{
				this.SetFlag(ParameterFlags.Input, value);
			}
		}

		public bool IsNotNull
		{
			get
			{
				return this.HasFlag(ParameterFlags.InputOutput);
			}
			set
			{
				this.SetFlag(ParameterFlags.InputOutput, value);
			}
		}

		public bool IsIndexed
		{
			get
			{
				return this.HasFlag(ParameterFlags.Unsigned);
			}
			set
			{
				this.SetFlag(ParameterFlags.Unsigned, value);
			}
		}

		public bool IsPrimaryKey
		{
			get
			{
				return this.HasFlag(ParameterFlags.ReturnValue);
			}
			set
			{
				this.SetFlag(ParameterFlags.ReturnValue, value);
			}
		}

		public bool IsUnique
		{
			get
			{
				return this.HasFlag(ParameterFlags.Nullable);
			}
			set
			{
				this.SetFlag(ParameterFlags.Nullable, value);
			}
		}

		public bool IsForeignKey
		{
			get
			{
				return this.HasFlag(ParameterFlags.Scaled);
			}
			set
			{
				this.SetFlag(ParameterFlags.Scaled, value);
			}
		}

		public bool IsNullable
		{
			get
			{
				return this.HasFlag(ParameterFlags.Indexed);
			}
			set
			{
				this.SetFlag(ParameterFlags.Indexed, value);
			}
		}

		public bool IsSearchable
		{
			get
			{
				return this.HasFlag(ParameterFlags.Sized);
			}
			set
			{
				this.SetFlag(ParameterFlags.Sized, value);
			}
		}

		public bool IsSortable
		{
			get
			{
				return this.HasFlag(ParameterFlags.Compressed);
			}
			set
			{
				this.SetFlag(ParameterFlags.Compressed, value);
			}
		}

		public bool IsFilterable
		{
			get
			{
				return this.HasFlag(ParameterFlags.Fixed);
			}
			set
			{
				this.SetFlag(ParameterFlags.Fixed, value);
			}
		}

		public bool IsUpdatable
		{
			get
			{
				return this.HasFlag(ParameterFlags.Variable);
			}
			set
			{
				this.SetFlag(ParameterFlags.Variable, value);
			}
		}

		public bool HasDefault
		{
			get
			{
				return this.HasFlag(ParameterFlags.Cached);
			}
			set
			{
				this.SetFlag(ParameterFlags.Cached, value);
			}
		}

		public bool IsComputed
		{
			get
			{
				return this.HasFlag(ParameterFlags.Hidden);
			}
			set
			{
				this.SetFlag(ParameterFlags.Hidden, value);
			}
		}

		public bool IsHidden
		{
			get
			{
				return this.HasFlag(ParameterFlags.Temporary);
			}
			set
			{
				this.SetFlag(ParameterFlags.Temporary, value);
			}
		}

		public bool IsEditable
		{
			get
			{
				return this.HasFlag(ParameterFlags.Precise);
			}
			set
			{
				this.SetFlag(ParameterFlags.Precise, value);
			}
		}

		public bool IsIdentity
		{
			get
			{
				return this.HasFlag(ParameterFlags.Encoded);
			}
			set
			{
				this.SetFlag(ParameterFlags.Encoded, value);
			}
		}

		public bool IsExported
		{
			get
			{
				return this.HasFlag(ParameterFlags.Encrypted);
			}
			set
			{
				this.SetFlag(ParameterFlags.Encrypted, value);
			}
		}

		public bool IsSystem
		{
			get
			{
				return this.HasFlag(ParameterFlags.Readonly);
			}
			set
			{
				this.SetFlag(ParameterFlags.Readonly, value);
			}
		}

		public int Length
		{
			get
			{
				return this.length;
			}
			set
			{
				this.length = value;
			}
		}

		public int Precision
		{
			get
			{
				return this.precision;
			}
			set
			{
				this.precision = value;
			}
		}

		public int Scale
		{
			get
			{
				return this.scale;
			}
			set
			{
				this.scale = value;
			}
		}

		public DbType DbType
		{
			get
			{
				return this.dbType;
			}
			set
			{
				this.dbType = value;
			}
		}

		public int Ordinal
		{
			get
			{
				return this.ordinal;
			}
			set
			{
				this.ordinal = value;
			}
		}

		public string DefaultValue
		{
			get
			{
				return this.defaultValue;
			}
			set
			{
				this.defaultValue = value;
			}
		}

		public int Size
		{
			get
			{
				return this.size;
			}
			set
			{
				this.size = value;
			}
		}

		public ISchemaProvider Table
		{
			get
			{
				return this.table;
			}
			set
			{
				this.table = value;
			}
		}

		public EnumValueInfo[] Columns
		{
			get
			{
				return this.columns;
			}
			set
			{
				this.columns = value;
			}
		}

		public string KeyName
		{
			get
			{
				// A stored name wins; otherwise a primary key outranks unique. For table Orders
				// and column Code, a unique column yields UK_Orders_Code and a primary key yields
				// PK_Orders. Table must be set in those two cases, and with neither bit set the
				// stored null or empty value is returned.
				if (string.IsNullOrEmpty(this.keyName))
				{
					if (this.IsPrimaryKey)
					{
						return "PK_" + this.Table.Name;
					}
					if (this.IsUnique)
					{
						return "UK_" + this.Table.Name + "_" + this.Name;
					}
				}
				return this.keyName;
			}
			set
			{
				this.keyName = value;
			}
		}

		/// <summary>
		/// A new column starts as nullable, searchable, filterable, updatable and sortable, with
		/// every other bit clear; clearing IsSystem changes nothing because flags begin at zero.
		/// </summary>
		internal ColumnDefinition()
		{
			this.Columns = ColumnDefinition.EmptyColumns;
			this.IsNullable = true;
			this.IsSearchable = true;
			this.IsFilterable = true;
			this.IsUpdatable = true;
			this.IsSortable = true;
			this.IsSystem = false;
		}

		private bool HasFlag(ParameterFlags flag)
		{
			// True only when every bit of flag is set, so a flag value with several bits counts as
			// set only when all of them are.
			return (this.Flags & flag) == flag;
		}

		private void SetFlag(ParameterFlags flag, bool value)
		{
			if (value)
			{
				this.Flags = this.Flags | flag;
				return;
			}
			// Clears just the given bits through a uint mask and keeps the rest; for example,
			// flags 0b0110 with flag 0b0010 gives 0b0100.
			this.Flags = (ParameterFlags)((uint)this.Flags & ~(uint)flag);
		}

		/// <summary>
		/// Reads fields in exactly the order Write emits them. A DefaultValue that was null when
		/// written comes back as an empty string.
		/// </summary>
		public virtual void Read(BinaryReader reader)
		{
			this.Name = reader.ReadString();
			this.Flags = (ParameterFlags)reader.ReadInt32();
			this.Length = reader.ReadInt32();
			this.Precision = reader.ReadInt32();
			this.Scale = reader.ReadInt32();
			this.DbType = (DbType)reader.ReadInt32();
			this.Ordinal = reader.ReadInt32();
			this.DefaultValue = reader.ReadString();
			this.Size = reader.ReadInt32();
			// A count of zero or less leaves Columns as it was, which is the empty array for a
			// fresh instance. For a positive count, each entry is a NamedValue that reads its own
			// bytes.
			int count = reader.ReadInt32();
			if (count > 0)
			{
				this.Columns = new EnumValueInfo[count];
				for (int index = 0; index < count; index++)
				{
					NamedValue item = new NamedValue();
					item.Read(reader);
					this.Columns[index] = item;
				}
			}
		}

		public virtual void Write(BinaryWriter writer)
		{
			// BinaryWriter rejects a null string, so Name must be set before writing, whereas a
			// null DefaultValue is written as an empty string.
			writer.Write(this.Name);
			writer.Write((int)this.Flags);
			writer.Write(this.Length);
			writer.Write(this.Precision);
			writer.Write(this.Scale);
			writer.Write((int)this.DbType);
			writer.Write(this.Ordinal);
			writer.Write(this.DefaultValue ?? string.Empty);
			writer.Write(this.Size);
			// The count is written even when it is zero, so Read always finds it; a null Columns
			// writes 0 and no entries.
			writer.Write(this.Columns != null ? this.Columns.Length : 0);
			if (this.Columns != null && this.Columns.Length != 0)
			{
				EnumValueInfo[] array = this.Columns;
				for (int index = 0; index < array.Length; index++)
				{
					EnumValueInfo item = array[index];
					item.Write(writer);
				}
			}
		}
	}
}
