namespace Devart.Data.Magento2
{
    using System.Data;
    using System.IO;

    /// <summary>
    /// Column metadata for an API-backed field; its binary layout follows the base column data and
    /// must be read back in the same order.
    /// </summary>
    internal sealed class ApiField : ColumnDefinition
    {
        public ApiField()
        {
            this.i(true);
            IdentityColumn = false;
            OnlyEqualFilterSupports = false;
            UseDatabaseSchema = false;
            AccessKeyField = false;
            ExtendedInfoField = false;
        }

        // The schema's names for ColumnDefinition's flags, each the one ColumnMetadata reads
        // (ColumnDefinition.Metadata.cs). ReadOnlyColumn and WriteOnlyColumn take the table's
        // Updatable and Deletable (ISchemaProvider's Createable and Updateable), as AddField's p
        // and q do; SqlSelectRewriter's filter check (bpw) reads IdentityColumn and its sort
        // check (bpv) UseDatabaseSchema; FillDdl is set where a default exists.
        public bool Required { get => IsAutoIncrement; set => IsAutoIncrement = value; }

        public bool ReadOnly { get => IsReadOnly; set => IsReadOnly = value; }

        public bool Nullable { get => IsIndexed; set => IsIndexed = value; }

        public bool IsKey { get => IsPrimaryKey; set => IsPrimaryKey = value; }

        public bool FillDdl { get => IsForeignKey; set => IsForeignKey = value; }

        public bool UseDatabaseSchema { get => IsNullable; set => IsNullable = value; }

        public bool IdentityColumn { get => IsSearchable; set => IsSearchable = value; }

        public bool ReadOnlyColumn { get => IsFilterable; set => IsFilterable = value; }

        public bool WriteOnlyColumn { get => IsUpdatable; set => IsUpdatable = value; }

        // Set with the enum values (Columns), as Bigcommerce's metadata sets IsIdentity.
        public bool CreateMetaValues { get => IsIdentity; set => IsIdentity = value; }

        public bool AllowMultiValuedEnum { get => IsExported; set => IsExported = value; }

        public string Caption => Name;

        public int MagentoType { get => Ordinal; set => Ordinal = value; }

        public DbType DataType { get => DbType; set => DbType = value; }

        internal bool IsKeyPart() => IsKey;

        internal bool bpv() => UseDatabaseSchema;

        internal bool bpw() => IdentityColumn;

        // The getters are named in ColumnDefinition's declaration order (bpv and bpw are
        // IsNullable and IsSearchable, as the setters m and n are): bps is IsPrimaryKey, bp0
        // HasDefault, bp4 IsIdentity, bqb Ordinal. The update keys are Primary, RequiredDMLKey
        // and RequiredForUpdate, and LIKE is not sent for enum columns.
        internal bool bps() => IsKey;

        internal bool bp0() => ReadOnlyGetColumn;

        internal bool bp4() => CreateMetaValues;

        internal Magento.MagentoNativeType bqb() => (Magento.MagentoNativeType)MagentoType;

        // ColumnMetadata.RequiredDMLKey, set on the skus that a row is found by.
        public bool ReadOnlyGetColumn { get => HasDefault; set => HasDefault = value; }

        internal bool IsDetailPrimaryKey => ReadOnlyGetColumn;

        internal bool HasDefaultValue() => FillDdl;

        internal string GetDefaultValue() => DefaultValue;

        internal string GetPropertyName() => Name;

        internal string GetParameterName() => Name;

        internal string bpm() => Name;

        internal DbType GetParameterType() => DbType;

        internal DbType bqa() => DbType;

        internal int GetNativeType() => Ordinal;

        internal ISchemaProvider bqe() => Table;

        public string ApiName { get; set; }

        public string[] APIPath { get; set; }

        public string DMLBodyName { get; set; }

        public bool RequiredForUpdate { get; set; }

        public bool OnlyEqualFilterSupports { get; set; }

        public bool AccessKeyField { get; set; }

        public bool ExtendedInfoField { get; set; }

        public bool IntBackendType { get; set; }

        public string ArrayObject { get; set; }

        /// <summary>
        /// Only a non-null, non-empty path counts as complex; an empty array is treated like null.
        /// </summary>
        internal bool IsComplexType => this.APIPath is { Length: > 0 };

        public override void Write(BinaryWriter bw)
        {
            base.Write(bw);

            // Null strings are written as empty ones, so after a round trip ApiName and
            // ArrayObject come back as empty strings, never null.
            bw.Write(this.ApiName ?? string.Empty);
            bw.Write(this.RequiredForUpdate);
            bw.Write(this.OnlyEqualFilterSupports);
            bw.Write(this.AccessKeyField);
            bw.Write(this.ExtendedInfoField);
            bw.Write(this.IntBackendType);
            bw.Write(this.ArrayObject ?? string.Empty);
            if (this.APIPath == null)
            {
                // The count -1 marks a null path. BinaryWriter cannot write a null string, so
                // every path element must be non-null.
                bw.Write(-1);
            }
            else
            {
                bw.Write(this.APIPath.Length);
                foreach (string s in this.APIPath)
                {
                    bw.Write(s);
                }
            }
        }

        public override void Read(BinaryReader br)
        {
            base.Read(br);

            this.ApiName = br.ReadString();
            this.RequiredForUpdate = br.ReadBoolean();
            this.OnlyEqualFilterSupports = br.ReadBoolean();
            this.AccessKeyField = br.ReadBoolean();
            this.ExtendedInfoField = br.ReadBoolean();
            this.IntBackendType = br.ReadBoolean();
            this.ArrayObject = br.ReadString();
            int count = br.ReadInt32();
            // Both -1 and 0 leave APIPath unset, so a saved empty array reloads as null.
            if (count > 0)
            {
                this.APIPath = new string[count];
                for (int i = 0; i < count; i++)
                {
                    this.APIPath[i] = br.ReadString();
                }
            }
        }
    }
}
