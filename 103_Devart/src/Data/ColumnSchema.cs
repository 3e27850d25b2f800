/*
 * Describes one table column: its name, type, size, precision, scale, default value, position,
 * owning table and option list. Its boolean traits are packed into a single flags value. Every
 * boolean getter and setter goes through HasFlag and SetFlag, so changing one trait touches only
 * its own bits in that shared value. Read and Write store the column in one fixed binary order
 * that must match on both sides, ending with a count of options, each of which is read back as a
 * ColumnOption.
 */
namespace Devart.Data {
    using System;
    using System.Data;
    using System.Diagnostics;
    using System.IO;

    [DebuggerDisplay("{Name} ({DbType})")]
    internal class ColumnSchema : FieldInfo, ISchemaSerializable {
        /// <summary>
        /// Shared zero-length array used as the starting option list, so a newly built column
        /// reports no options rather than null.
        /// </summary>
        private static readonly ColumnOptionBase[] EmptyOptions = new ColumnOptionBase[0];
        private string constraintName;
        private string name;
        private ColumnFlags flags;
        private int size;
        private int precision;
        private int scale;
        private DbType dbType;
        private int length;
        private string defaultValue;
        private int ordinal;
        private ISchemaProvider table;
        private ColumnOptionBase[] options;
        /// <summary>
        /// A new column starts creatable, updatable, filterable, sortable and defaultable; every
        /// other flag stays cleared because the flags field starts at zero.
        /// </summary>
        internal ColumnSchema() {
            this.SetOptions(ColumnSchema.EmptyOptions);
            this.SetIsCreatable(true);
            this.SetIsUpdatable(true);
            this.SetIsFilterable(true);
            this.SetIsSortable(true);
            this.SetIsDefaultable(true);
            this.SetIsCustom(false);
        }

        public string GetName() {
            return this.name;
        }

        public void SetName(string value) {
            this.name = value;
        }

        public ColumnFlags GetFlags() {
            return this.flags;
        }

        public void SetFlags(ColumnFlags value) {
            this.flags = value;
        }

        public bool GetIsNullable() {
            return this.HasFlag(ColumnFlags.Nullable);
        }

        public void SetIsNullable(bool value) {
            this.SetFlag(ColumnFlags.Nullable, value);
        }

        public bool GetIsIdentity() {
            return this.HasFlag(ColumnFlags.Identity);
        }

        public void SetIsIdentity(bool value) {
            this.SetFlag(ColumnFlags.Identity, value);
        }

        public bool GetIsComputed() {
            return this.HasFlag(ColumnFlags.Computed);
        }

        public void SetIsComputed(bool value) {
            this.SetFlag(ColumnFlags.Computed, value);
        }

        public bool GetIsForeign() {
            return this.HasFlag(ColumnFlags.Foreign);
        }

        public void SetIsForeign(bool value) {
            this.SetFlag(ColumnFlags.Foreign, value);
        }

        public bool GetIsPrimaryKey() {
            return this.HasFlag(ColumnFlags.PrimaryKey);
        }

        public void SetIsPrimaryKey(bool value) {
            this.SetFlag(ColumnFlags.PrimaryKey, value);
        }

        public bool GetIsUnique() {
            return this.HasFlag(ColumnFlags.Unique);
        }

        public void SetIsUnique(bool value) {
            this.SetFlag(ColumnFlags.Unique, value);
        }

        public bool GetIsGroupable() {
            return this.HasFlag(ColumnFlags.Groupable);
        }

        public void SetIsGroupable(bool value) {
            this.SetFlag(ColumnFlags.Groupable, value);
        }

        public bool GetIsCreatable() {
            return this.HasFlag(ColumnFlags.Creatable);
        }

        public void SetIsCreatable(bool value) {
            this.SetFlag(ColumnFlags.Creatable, value);
        }

        public bool GetIsUpdatable() {
            return this.HasFlag(ColumnFlags.Updatable);
        }

        public void SetIsUpdatable(bool value) {
            this.SetFlag(ColumnFlags.Updatable, value);
        }

        public bool GetIsDefaultable() {
            return this.HasFlag(ColumnFlags.Defaultable);
        }

        public void SetIsDefaultable(bool value) {
            this.SetFlag(ColumnFlags.Defaultable, value);
        }

        public bool GetIsFilterable() {
            return this.HasFlag(ColumnFlags.Filterable);
        }

        public void SetIsFilterable(bool value) {
            this.SetFlag(ColumnFlags.Filterable, value);
        }

        public bool GetIsSortable() {
            return this.HasFlag(ColumnFlags.Sortable);
        }

        public void SetIsSortable(bool value) {
            this.SetFlag(ColumnFlags.Sortable, value);
        }

        public bool GetIsAutoNumber() {
            return this.HasFlag(ColumnFlags.AutoNumber);
        }

        public void SetIsAutoNumber(bool value) {
            this.SetFlag(ColumnFlags.AutoNumber, value);
        }

        public bool GetIsCaseSensitive() {
            return this.HasFlag(ColumnFlags.CaseSensitive);
        }

        public void SetIsCaseSensitive(bool value) {
            this.SetFlag(ColumnFlags.CaseSensitive, value);
        }

        public bool GetIsRequired() {
            return this.HasFlag(ColumnFlags.Required);
        }

        public void SetIsRequired(bool value) {
            this.SetFlag(ColumnFlags.Required, value);
        }

        public bool GetIsSearchable() {
            return this.HasFlag(ColumnFlags.Searchable);
        }

        public void SetIsSearchable(bool value) {
            this.SetFlag(ColumnFlags.Searchable, value);
        }

        public bool GetIsEncrypted() {
            return this.HasFlag(ColumnFlags.Encrypted);
        }

        public void SetIsEncrypted(bool value) {
            this.SetFlag(ColumnFlags.Encrypted, value);
        }

        public bool GetIsExternalId() {
            return this.HasFlag(ColumnFlags.ExternalId);
        }

        public void SetIsExternalId(bool value) {
            this.SetFlag(ColumnFlags.ExternalId, value);
        }

        public bool GetIsCustom() {
            return this.HasFlag(ColumnFlags.Custom);
        }

        public void SetIsCustom(bool value) {
            this.SetFlag(ColumnFlags.Custom, value);
        }

        public int GetSize() {
            return this.size;
        }

        public void SetSize(int value) {
            this.size = value;
        }

        public int GetPrecision() {
            return this.precision;
        }

        public void SetPrecision(int value) {
            this.precision = value;
        }

        public int GetScale() {
            return this.scale;
        }

        public void SetScale(int value) {
            this.scale = value;
        }

        public DbType GetDbType() {
            return this.dbType;
        }

        public void SetDbType(DbType value) {
            this.dbType = value;
        }

        public int GetLength() {
            return this.length;
        }

        public void SetLength(int value) {
            this.length = value;
        }

        public string GetDefaultValue() {
            return this.defaultValue;
        }

        public void SetDefaultValue(string value) {
            this.defaultValue = value;
        }

        public int GetOrdinal() {
            return this.ordinal;
        }

        public void SetOrdinal(int value) {
            this.ordinal = value;
        }

        public ISchemaProvider GetTable() {
            return this.table;
        }

        public void SetTable(ISchemaProvider value) {
            this.table = value;
        }

        public ColumnOptionBase[] GetOptions() {
            return this.options;
        }

        public void SetOptions(ColumnOptionBase[] value) {
            this.options = value;
        }

        /// <summary>
        /// Builds a name only when none is stored. A primary-key column gets "PK_" plus the table
        /// name. Otherwise a unique column gets "UK_", the table name, "_" and the column name. For
        /// table Account and a unique column Email this gives "UK_Account_Email". The primary key
        /// is checked first, so a column with both flags gets "PK_Account". A column with neither
        /// flag returns the stored null or empty value.
        /// </summary>
        public string GetConstraintName() {
            if (string.IsNullOrEmpty(this.constraintName)) {
                if (this.GetIsPrimaryKey())
                    return "PK_" + this.GetTable().Name;
                if (this.GetIsUnique())
                    return "UK_" + this.GetTable().Name + "_" + this.GetName();
            }
            return this.constraintName;
        }

        public void SetConstraintName(string value) {
            this.constraintName = value;
        }

        /// <summary>
        /// True only if every bit of the given flag is set, so a mask made of several flags matches
        /// only when all of them are present.
        /// </summary>
        private bool HasFlag(ColumnFlags flag) {
            return ((uint)this.GetFlags() & (uint)flag) == (uint)flag;
        }

        /// <summary>
        /// Setting ORs the bits in and clearing ANDs with their complement, so other flags are
        /// untouched; for example, clearing Nullable on Nullable plus Unique leaves only Unique.
        /// </summary>
        private void SetFlag(ColumnFlags flag, bool value) {
            if (value) {
                this.SetFlags(this.GetFlags() | flag);
            } else {
                this.SetFlags((ColumnFlags)((int)this.GetFlags() & ~(int)flag));
            }
        }

        /// <summary>
        /// Reads in exactly the order Write emits: name, flags, size, precision, scale, DbType,
        /// length, default value, ordinal, then the option count and that many options.
        /// </summary>
        public virtual void Read(BinaryReader reader) {
            this.SetName(reader.ReadString());
            // Flags and DbType are stored as 32-bit integers and cast straight back to their enum
            // types.
            this.SetFlags((ColumnFlags)((uint)reader.ReadInt32()));
            this.SetSize(reader.ReadInt32());
            this.SetPrecision(reader.ReadInt32());
            this.SetScale(reader.ReadInt32());
            this.SetDbType((DbType)reader.ReadInt32());
            this.SetLength(reader.ReadInt32());
            this.SetDefaultValue(reader.ReadString());
            this.SetOrdinal(reader.ReadInt32());
            int num = reader.ReadInt32();
            // A count of zero or less returns early and keeps the options the column already has,
            // which for a new column is the shared empty array.
            if (num <= 0)
                return;
            // A fresh array of the stored length is filled slot by slot, each option rebuilt as a
            // ColumnOption that reads its own fields from the stream.
            this.SetOptions(new ColumnOptionBase[num]);
            for (int index = 0; index < num; ++index) {
                ColumnOption option = new ColumnOption();
                option.Read(reader);
                this.GetOptions()[index] = option;
            }
        }

        /// <summary>
        /// Mirror image of Read; any change to the order or width of a field here must be made
        /// there too, or every later field is read from the wrong bytes.
        /// </summary>
        public virtual void Write(BinaryWriter writer) {
            writer.Write(this.GetName());
            writer.Write((int)this.GetFlags());
            writer.Write(this.GetSize());
            writer.Write(this.GetPrecision());
            writer.Write(this.GetScale());
            writer.Write((int)this.GetDbType());
            writer.Write(this.GetLength());
            // A null default value is written as an empty string, so it reads back as empty rather
            // than null.
            writer.Write(this.GetDefaultValue() ?? string.Empty);
            writer.Write(this.GetOrdinal());
            // A null options array is written as a count of zero, which Read treats as no options.
            writer.Write(this.GetOptions() != null ? this.GetOptions().Length : 0);
            if (this.GetOptions() == null || this.GetOptions().Length <= 0)
                return;
            foreach (ColumnOptionBase option in this.GetOptions())
                option.Write(writer);
        }
    }
}
