/*
 * Describes one table: its name, a flags value of table-level permissions, and its columns,
 * indexes and foreign keys. The public getters and lookups call EnsureLoaded first, which asks the
 * owning DatabaseSchema to fill the table once, under its write lock. Columns are kept in a
 * dictionary keyed by upper-cased name, so lookups ignore letter case. In binary form a table is
 * its name and flags, followed by counted lists of columns, indexes and foreign keys, with each
 * entry prefixed by its name.
 */
namespace Devart.Data {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;

    [DebuggerDisplay("{Name} ({fields.Count} fields)")]
    internal class TableSchema : ISchemaProvider, ISchemaSerializable {
        /// <summary>
        /// Set only after LoadTable returns, so a load that throws leaves it false and the next
        /// access tries again.
        /// </summary>
        private bool isLoaded;
        private DatabaseSchema database;
        /// <summary>
        /// Keys are upper-cased column names; values are the columns added by CreateColumn.
        /// </summary>
        protected readonly Dictionary<string, FieldInfo> fieldsByName;
        private readonly List<ConstraintBase> indexes;
        private readonly List<ConstraintBase> foreignKeys;
        private string name;
        private TableFlags flags;
        /// <summary>
        /// A new table starts creatable, deletable, updatable, queryable and replicable; searchable
        /// and every other flag start cleared.
        /// </summary>
        internal TableSchema(DatabaseSchema source) {
            this.database = source;
            this.fieldsByName = new Dictionary<string, FieldInfo>();
            this.indexes = new List<ConstraintBase>();
            this.foreignKeys = new List<ConstraintBase>();
            this.SetCreatable(true);
            this.SetDeletable(true);
            this.SetUpdatable(true);
            this.SetQueryable(true);
            this.SetReplicable(true);
            this.SetCustom(false);
        }

        public string GetName() {
            return this.name;
        }

        public void SetName(string value) {
            this.name = value;
        }

        public TableFlags GetFlags() {
            return this.flags;
        }

        public void SetFlags(TableFlags value) {
            this.flags = value;
        }

        public bool GetCreatable() {
            return this.HasFlag(TableFlags.Creatable);
        }

        public void SetCreatable(bool value) {
            this.SetFlag(TableFlags.Creatable, value);
        }

        public bool GetUpdatable() {
            return this.HasFlag(TableFlags.Updatable);
        }

        public void SetUpdatable(bool value) {
            this.SetFlag(TableFlags.Updatable, value);
        }

        public bool GetDeletable() {
            return this.HasFlag(TableFlags.Deletable);
        }

        public void SetDeletable(bool value) {
            this.SetFlag(TableFlags.Deletable, value);
        }

        public bool GetQueryable() {
            return this.HasFlag(TableFlags.Queryable);
        }

        public void SetQueryable(bool value) {
            this.SetFlag(TableFlags.Queryable, value);
        }

        public bool GetReplicable() {
            return this.HasFlag(TableFlags.Replicable);
        }

        public void SetReplicable(bool value) {
            this.SetFlag(TableFlags.Replicable, value);
        }

        public bool GetSearchable() {
            return this.HasFlag(TableFlags.Searchable);
        }

        public void SetSearchable(bool value) {
            this.SetFlag(TableFlags.Searchable, value);
        }

        public bool GetCustom() {
            return this.HasFlag(TableFlags.Custom);
        }

        public void SetCustom(bool value) {
            this.SetFlag(TableFlags.Custom, value);
        }

        public DataContext GetDatabase() {
            return this.database;
        }

        /// <summary>
        /// Returns the dictionary's live value collection, not a copy, so columns added later show
        /// up in it.
        /// </summary>
        public ICollection<FieldInfo> GetFields() {
            this.EnsureLoaded();
            return this.fieldsByName.Values;
        }

        public ICollection<ConstraintBase> GetIndexes() {
            this.EnsureLoaded();
            return this.indexes;
        }

        public ICollection<ConstraintBase> GetForeignKeys() {
            this.EnsureLoaded();
            return this.foreignKeys;
        }

        /// <summary>
        /// A null or empty name throws ArgumentNullException; the name is upper-cased before
        /// lookup, so "id" and "ID" find the same column.
        /// </summary>
        public bool HasField(string fieldName) {
            if (string.IsNullOrEmpty(fieldName))
                throw new ArgumentNullException("fieldName");
            this.EnsureLoaded();
            return this.fieldsByName.ContainsKey(fieldName.ToUpper());
        }

        public FieldInfo GetField(string fieldName) {
            if (string.IsNullOrEmpty(fieldName))
                throw new ArgumentNullException("fieldName");
            this.EnsureLoaded();
            FieldInfo field;
            // An unknown name throws InvalidOperationException that quotes both the table name and
            // the field name as given.
            if (!this.fieldsByName.TryGetValue(fieldName.ToUpper(), out field))
                throw new InvalidOperationException($"Object '{this.GetName()}' does not have field '{fieldName}'.");
            return field;
        }

        /// <summary>
        /// Adds directly without calling EnsureLoaded; Dictionary.Add throws if the upper-cased
        /// name is already present, for example "Name" after "NAME".
        /// </summary>
        internal ColumnSchema CreateColumn(string fieldName) {
            ColumnSchema field = this.NewColumn();
            field.SetName(fieldName);
            field.SetTable(this);
            field.SetIsFilterable(this.GetUpdatable());
            field.SetIsSortable(this.GetDeletable());
            this.fieldsByName.Add(fieldName.ToUpper(), field);
            return field;
        }

        /// <summary>
        /// Indexes and foreign keys are both ForeignKeyInfo objects tied to this table, with the
        /// given name passed to Suffix; they differ only in which list they join.
        /// </summary>
        public ForeignKeyInfo AddIndex(string indexName) {
            ForeignKeyInfo relation = new ForeignKeyInfo();
            relation.ParentTable(this);
            relation.Suffix(indexName);
            this.indexes.Add(relation);
            return relation;
        }

        public ForeignKeyInfo AddForeignKey(string foreignKeyName) {
            ForeignKeyInfo relation = new ForeignKeyInfo();
            relation.ParentTable(this);
            relation.Suffix(foreignKeyName);
            this.foreignKeys.Add(relation);
            return relation;
        }

        /// <summary>
        /// Virtual so a subclass can supply its own column type; CreateColumn, and so Read, obtain
        /// every column through it.
        /// </summary>
        protected virtual ColumnSchema NewColumn() {
            return new ColumnSchema();
        }

        /// <summary>
        /// Each column, index and foreign key arrives as its name followed by its own data; the
        /// name creates and registers the entry before that entry reads the rest.
        /// </summary>
        public virtual void Read(BinaryReader reader) {
            this.SetName(reader.ReadString());
            this.SetFlags((TableFlags)((uint)reader.ReadInt32()));
            int num = reader.ReadInt32();
            for (int index = 0; index < num; ++index) {
                string itemName = reader.ReadString();
                ColumnSchema column = this.CreateColumn(itemName);
                column.Read(reader);
            }
            num = reader.ReadInt32();
            for (int index = 0; index < num; ++index) {
                string itemName = reader.ReadString();
                ForeignKeyInfo relation = this.AddIndex(itemName);
                relation.ReadFrom(reader);
            }
            num = reader.ReadInt32();
            for (int index = 0; index < num; ++index) {
                string itemName = reader.ReadString();
                ForeignKeyInfo relation = this.AddForeignKey(itemName);
                relation.ReadFrom(reader);
            }
        }

        /// <summary>
        /// Must produce exactly the layout Read consumes; columns go out in the dictionary's
        /// enumeration order.
        /// </summary>
        public virtual void Write(BinaryWriter writer) {
            writer.Write(this.GetName());
            writer.Write((int)this.GetFlags());
            writer.Write(this.fieldsByName.Count);
            foreach (KeyValuePair<string, FieldInfo> keyValuePair in this.fieldsByName) {
                writer.Write(keyValuePair.Value.Name);
                keyValuePair.Value.Write(writer);
            }
            writer.Write(this.indexes.Count);
            foreach (ConstraintBase index in this.indexes) {
                writer.Write(index.Name);
                index.WriteTo(writer);
            }
            writer.Write(this.foreignKeys.Count);
            foreach (ConstraintBase foreignKey in this.foreignKeys) {
                writer.Write(foreignKey.Name);
                foreignKey.WriteTo(writer);
            }
        }

        internal virtual void EnsureLoaded() {
            // Returns at once when already loaded, or when the database lock reports a recursive
            // write count of exactly one, so a caller already inside that write lock does not
            // start a nested load.
            if (this.isLoaded || this.database.GetLock().RecursiveWriteCount == 1)
                return;
            using (ReaderWriterLockExtensions.WriteLock(this.database.GetLock())) {
                // Checked again after taking the lock because another thread may have finished
                // loading while this one waited.
                if (this.isLoaded)
                    return;
                this.database.LoadTable(this);
                this.isLoaded = true;
            }
        }

        /// <summary>
        /// True only when all bits of the given flag are set.
        /// </summary>
        private bool HasFlag(TableFlags flag) {
            return ((uint)this.GetFlags() & (uint)flag) == (uint)flag;
        }

        /// <summary>
        /// Sets by OR-ing the bits in and clears by AND-ing with their complement, leaving the
        /// other table flags as they were.
        /// </summary>
        private void SetFlag(TableFlags flag, bool value) {
            if (value) {
                this.SetFlags(this.GetFlags() | flag);
            } else {
                this.SetFlags((TableFlags)((int)this.GetFlags() & ~(int)flag));
            }
        }
    }
}
