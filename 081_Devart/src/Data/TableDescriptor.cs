/*
 * Describes one table's schema: a name, a TableKind bit set holding both the kind and the option
 * flags, and its fields, indexes and relations. The collections fill lazily: the getters and field
 * lookups call EnsureLoaded, which asks the owning lookup to load the table under its write lock.
 * Fields are keyed by upper-cased name, so lookups ignore case. ReadFrom and WriteTo use the same
 * layout: name, kind, then counted lists of fields, indexes and relations.
 */
namespace Devart.Data
{
	using System.Windows.Forms;
	using Devart.Common;
	using Microsoft.SqlServer.Dts.Design;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Resources;
	using Microsoft.SqlServer.Dts.Runtime;
	using Microsoft.SqlServer.Dts.Runtime.Wrapper;
	using System.IO;

	[System.Diagnostics.DebuggerDisplay("{Name} ({fields.Count} fields)")]
	internal class TableDescriptor : SchemaObject, ISerializableRecord
	{

		private bool isLoaded;

		private LookupBase lookup;

		/// <summary>
		/// Keys are upper-cased field names; each value keeps the original spelling in its Name.
		/// </summary>
		protected readonly Dictionary<string, ColumnInfo> FieldsByName;

		private readonly List<ConstraintBase> indexes;

		private readonly List<ConstraintBase> relations;

		private string name;

		private TableKind kind;

		internal TableDescriptor(LookupBase A_0)
		{
			this.lookup = A_0;
			this.FieldsByName = new Dictionary<string, ColumnInfo>();
			this.indexes = new List<ConstraintBase>();
			this.relations = new List<ConstraintBase>();
			// Default options: C, E, D, F and G on, H off, all stored as bits of kind. A later
			// SetKind call, such as the one in ReadFrom, replaces every one of them.
			this.SetOptionC(true);
			this.SetOptionE(true);
			this.SetOptionD(true);
			this.SetOptionF(true);
			this.SetOptionG(true);
			this.SetOptionH(false);
		}

		public string GetName()
		{
			return this.name;
		}

		public void SetName(string A_0)
		{
			this.name = A_0;
		}

		public TableKind GetKind()
		{
			return this.kind;
		}

		public void SetKind(TableKind A_0)
		{
			this.kind = A_0;
		}

		public bool GetOptionC()
		{
			return this.HasKindFlag(TableKind.OptionC);
		}

		public void SetOptionC(bool A_0)
		{
			this.SetKindFlag(TableKind.OptionC, A_0);
		}

		public bool GetOptionD()
		{
			return this.HasKindFlag(TableKind.OptionD);
		}

		public void SetOptionD(bool A_0)
		{
			this.SetKindFlag(TableKind.OptionD, A_0);
		}

		public bool GetOptionE()
		{
			return this.HasKindFlag(TableKind.OptionE);
		}

		public void SetOptionE(bool A_0)
		{
			this.SetKindFlag(TableKind.OptionE, A_0);
		}

		public bool GetOptionF()
		{
			return this.HasKindFlag(TableKind.OptionF);
		}

		public void SetOptionF(bool A_0)
		{
			this.SetKindFlag(TableKind.OptionF, A_0);
		}

		public bool GetOptionG()
		{
			return this.HasKindFlag(TableKind.OptionG);
		}

		public void SetOptionG(bool A_0)
		{
			this.SetKindFlag(TableKind.OptionG, A_0);
		}

		public bool GetOptionB()
		{
			return this.HasKindFlag(TableKind.OptionB);
		}

		public void SetOptionB(bool A_0)
		{
			this.SetKindFlag(TableKind.OptionB, A_0);
		}

		public bool GetOptionH()
		{
			return this.HasKindFlag(TableKind.OptionH);
		}

		public void SetOptionH(bool A_0)
		{
			this.SetKindFlag(TableKind.OptionH, A_0);
		}

		public IColumnCollection Connection()
		{
			return this.lookup;
		}

		public ICollection<ColumnInfo> GetFields()
		{
			EnsureLoaded();
			return this.FieldsByName.Values;
		}

		public ICollection<ConstraintBase> GetIndexes()
		{
			EnsureLoaded();
			return this.indexes;
		}

		public ICollection<ConstraintBase> GetRelations()
		{
			EnsureLoaded();
			return this.relations;
		}

		public bool HasField(string A_0)
		{
			if (string.IsNullOrEmpty(A_0))
			{
				throw new ArgumentNullException("fieldName");
			}
			EnsureLoaded();
			// Upper-casing matches the keys written by AddField, so "id" finds a field added as
			// "ID".
			return this.FieldsByName.ContainsKey(A_0.ToUpper());
		}

		public ColumnInfo GetField(string A_0)
		{
			if (string.IsNullOrEmpty(A_0))
			{
				throw new ArgumentNullException("fieldName");
			}
			this.EnsureLoaded();
			ColumnInfo field;
			if (!this.FieldsByName.TryGetValue(A_0.ToUpper(), out field))
			{
				// A missing field throws instead of returning null; call HasField first to test
				// for it.
				throw new InvalidOperationException(string.Format("Object '{0}' does not have field '{1}'.", this.GetName(), A_0));
			}
			return field;
		}

		internal ColumnSchema AddField(string A_0)
		{
			ColumnSchema field = this.CreateField();
			field.Name = A_0;
			field.Table = this;
			// A new field copies options D and E as they stand at the time of the call; changing
			// those options later does not update fields that already exist.
			field.Required = this.GetOptionD();
			field.Insertable = this.GetOptionE();
			// Dictionary.Add throws ArgumentException when a name that differs only in case has
			// already been added.
			this.FieldsByName.Add(A_0.ToUpper(), field);
			return field;
		}

		/// <summary>
		/// AddIndex and AddRelation build the same constraint type and differ only in the list they
		/// append to.
		/// </summary>
		public ForeignKeyConstraint AddIndex(string A_0)
		{
			ForeignKeyConstraint constraint = new ForeignKeyConstraint();
			constraint.Table = this;
			constraint.Suffix = A_0;
			this.indexes.Add(constraint);
			return constraint;
		}

		public ForeignKeyConstraint AddRelation(string A_0)
		{
			ForeignKeyConstraint constraint = new ForeignKeyConstraint();
			constraint.Table = this;
			constraint.Suffix = A_0;
			this.relations.Add(constraint);
			return constraint;
		}

		/// <summary>
		/// Subclasses override this to supply their own column type; both AddField and ReadFrom
		/// create fields through it.
		/// </summary>
		protected virtual ColumnSchema CreateField()
		{
			return new ColumnSchema();
		}

		/// <summary>
		/// Reads must follow the exact order in which WriteTo writes. Entries are added, not
		/// replaced, so reading a field name that is already present throws.
		/// </summary>
		public virtual void ReadFrom(BinaryReader A_0)
		{
			this.SetName(A_0.ReadString());
			this.SetKind((TableKind)A_0.ReadInt32());
			int count = A_0.ReadInt32();
			for (int index = 0; index < count; index++)
			{
				string fieldName = A_0.ReadString();
				ColumnSchema field = this.AddField(fieldName);
				field.LoadFrom(A_0);
			}
			count = A_0.ReadInt32();
			for (int index = 0; index < count; index++)
			{
				string indexName = A_0.ReadString();
				ForeignKeyConstraint indexConstraint = this.AddIndex(indexName);
				indexConstraint.LoadFrom(A_0);
			}
			count = A_0.ReadInt32();
			for (int index = 0; index < count; index++)
			{
				string relationName = A_0.ReadString();
				ForeignKeyConstraint relation = this.AddRelation(relationName);
				relation.LoadFrom(A_0);
			}
		}

		public virtual void WriteTo(BinaryWriter A_0)
		{
			A_0.Write(this.GetName());
			A_0.Write((int)this.GetKind());
			A_0.Write(this.FieldsByName.Count);
			foreach (KeyValuePair<string, ColumnInfo> entry in this.FieldsByName)
			{
				// The original-spelled name is written, and ReadFrom upper-cases it again through
				// AddField to rebuild the key.
				A_0.Write(entry.Value.Name);
				entry.Value.SaveTo(A_0);
			}
			A_0.Write(this.indexes.Count);
			foreach (ConstraintBase indexConstraint in this.indexes)
			{
				A_0.Write(indexConstraint.Name);
				indexConstraint.SaveTo(A_0);
			}
			A_0.Write(this.relations.Count);
			foreach (ConstraintBase relation in this.relations)
			{
				A_0.Write(relation.Name);
				relation.SaveTo(A_0);
			}
		}

		internal virtual void EnsureLoaded()
		{
			if (!this.isLoaded)
			{
				// When the current thread already holds the write lock once, this returns without
				// loading, so code running under that lock does not re-enter LoadTable, and the
				// collections are returned as they stand.
				if (this.lookup.GetLock().RecursiveWriteCount == 1)
				{
					return;
				}
				using (ReaderWriterLockExtensions.WriteLock(this.lookup.GetLock()))
				{
					// Checked again under the lock because another thread may have finished
					// loading while this one waited. isLoaded is set only after LoadTable returns,
					// so an exception leaves it false and a later call retries.
					if (!this.isLoaded)
					{
						this.lookup.LoadTable(this);
						this.isLoaded = true;
					}
				}
			}
		}

		private bool HasKindFlag(TableKind A_0)
		{
			// True only when every bit of the flag is set; for example, with kind OptionC|OptionE,
			// HasKindFlag(OptionC) is true and HasKindFlag(OptionD) is false.
			return (this.GetKind() & A_0) == A_0;
		}

		private void SetKindFlag(TableKind A_0, bool A_1)
		{
			if (A_1)
			{
				this.SetKind(this.GetKind() | A_0);
				return;
			}
			// Clears only this flag's bits and leaves the other flags and kind bits unchanged.
			this.SetKind((TableKind)((int)this.GetKind() & ~(int)A_0));
		}
	}
}
