using System.ComponentModel;

namespace Devart.SytaTor
{
    /// <summary>
    /// Represents a group of DDL generation options.
    /// </summary>
    public abstract class DdlOptionGroup : OptionGroup
    {
        /// <summary>
        /// Null makes ToString fall back to the default type name.
        /// </summary>
        protected string displayName;

        /// <summary>
        /// Creates a new instance of the DdlOptionGroup class.
        /// </summary>
        public DdlOptionGroup(string displayName)
        {
            this.displayName = displayName;
        }

        #region Public properties.
        /// <summary>
        /// Returns the display name of the group.
        /// </summary>
        public override string ToString()
        {
            if (displayName != null) return displayName;
            return base.ToString();
        }

        /// <summary>
        /// The properties below are persisted and shown in a property grid grouped by Category;
        /// Browsable(false) ones are stored but hidden from the grid.
        /// </summary>
        bool useCreateOrReplace = true;
        /// <summary>
        /// If true, the "CREATE OR REPLACE" statement is generated for database objects.
        /// </summary>
        [PersistentAttribute]
        [DefaultValue(true)]
        [StringResource(typeof(SR), "DdlOption_UseCreateOrReplace")]
        [Category("General")]
        public bool UseCreateOrReplace
        {
            get { return this.useCreateOrReplace; }
            set { this.useCreateOrReplace = value; }
        }

        /// <summary>
        /// The field name differs from the property name; the property name is the one exposed
        /// through the attributes.
        /// </summary>
        bool bindObjectsToScheme = false;
        /// <summary>
        /// If true, object names are prefixed with the schema name.
        /// </summary>
        [PersistentAttribute]
        [DefaultValue(false)]
        [StringResource(typeof(SR), "DdlOption_UseSchemaNamePrefix")]
        [Category("General")]
        public bool UseSchemaNamePrefix
        {
            get { return this.bindObjectsToScheme; }
            set { this.bindObjectsToScheme = value; }
        }

        bool formatSourceObjectsText = true;
        /// <summary>
        /// If true, formats text of source objects before script generation.
        /// </summary>
        [PersistentAttribute]
        [DefaultValue(true)]
        [StringResource(typeof(SR), "DdlOption_FormatSourceObjectsText")]
        [Category("General")]
        public bool FormatSourceObjectsText
        {
            get { return this.formatSourceObjectsText; }
            set { this.formatSourceObjectsText = value; }
        }

        bool generateComments = true;
        /// <summary>
        /// Indicates whether comments will be generated.
        /// </summary>
        [PersistentAttribute]
        [DefaultValue(true)]
        [StringResource(typeof(SR), "DdlOption_GenerateComments")]
        [Category("General")]
        public bool GenerateComments
        {
            get { return this.generateComments; }
            set { this.generateComments = value; }
        }


        bool includeDrop = false;
        /// <summary>
        /// If true, then the DROP script is generated.
        /// </summary>
        [PersistentAttribute]
        [DefaultValue(false)]
        [StringResource(typeof(SR), "DdlOption_IncludeDrop")]
        [Category("General")]
        public bool IncludeDrop
        {
            get { return this.includeDrop; }
            set { this.includeDrop = value; }
        }

        bool includePurge = false;
        /// <summary>
        /// If true, then the PURGE script is generated.
        /// </summary>
        [PersistentAttribute]
        [DefaultValue(false)]
        [StringResource(typeof(SR), "DdlOption_IncludePurge")]
        [Category("General")]
        [Browsable(false)]
        public bool IncludePurge
        {
            get { return this.includePurge; }
            set { this.includePurge = value; }
        }

        bool includeCascadeConstraints = false;
        /// <summary>
        /// Indicates whether to generate CASCADE CONSTRAINT for a table dropping.
        /// </summary>
        [PersistentAttribute]
        [DefaultValue(false)]
        [StringResource(typeof(SR), "DdlOption_IncludeCascadeConstraints")]
        [Category("General")]
        [Browsable(false)]
        public bool IncludeCascadeConstraints
        {
            get { return this.includeCascadeConstraints; }
            set { this.includeCascadeConstraints = value; }
        }
        
        /// <summary>
        /// The field name differs from the property name UseDelimiter.
        /// </summary>
        bool useEndOfBatch = false;
        /// <summary>
        /// Indicates whether to separate objects with an end-of-batch marker.
        /// </summary>
        [PersistentAttribute]
        [DefaultValue(false)]
        [StringResource(typeof(SR), "DdlOption_UseDelimiter")]
        [Category("General")]
        [Browsable(false)]
        public bool UseDelimiter
        {
            get { return this.useEndOfBatch; }
            set { this.useEndOfBatch = value; }
        }

        bool includeConstraints = true;
        /// <summary>
        /// Indicates whether table constraints will be generated.
        /// </summary>
        [PersistentAttribute]
        [DefaultValue(true)]
        [StringResource(typeof(SR), "DdlOption_IncludeConstraints")]
        [Category("Tables/Views")]
        public bool IncludeConstraints
        {
            get { return this.includeConstraints; }
            set { this.includeConstraints = value; }
        }

        /// <summary>
        /// Virtual so derived groups can change how this option is read or stored.
        /// </summary>
        bool disableConstraints = false;
        /// <summary>
        /// Indicates whether table constraints will be generated as "DISABLE CONSTRAINTS"
        /// </summary>
        [PersistentAttribute]
        [DefaultValue(false)]
        [StringResource(typeof(SR), "DdlOption_DisableConstraints")]
        [Category("Tables/Views")]
        public virtual bool DisableConstraints
        {
            get { return this.disableConstraints; }
            set { this.disableConstraints = value; }
        }

        bool includeTriggers = true;
        /// <summary>
        /// Indicates whether table triggers will be generated.
        /// </summary>
        [PersistentAttribute]
        [DefaultValue(true)]
        [StringResource(typeof(SR), "DdlOption_IncludeTriggers")]
        [Category("Tables/Views")]
        public bool IncludeTriggers
        {
            get { return this.includeTriggers; }
            set { this.includeTriggers = value; }
        }

        bool includeIndexes = true;
        /// <summary>
        /// Indicates whether table indexes will be generated.
        /// </summary>
        [PersistentAttribute]
        [DefaultValue(true)]
        [StringResource(typeof(SR), "DdlOption_IncludeIndexes")]
        [Category("Tables/Views")]
        public bool IncludeIndexes
        {
            get { return this.includeIndexes; }
            set { this.includeIndexes = value; }
        }

        private bool includeComments = true;
        /// <summary>
        /// Indicates whether table/column comments will be generated.
        /// </summary>
        [PersistentAttribute]
        [DefaultValue(true)]
        [StringResource(typeof(SR), "DdlOption_IncludeComments")]
        [Category("Tables/Views")]
        public bool IncludeComments
        {
            get { return this.includeComments; }
            set { this.includeComments = value; }
        }

        bool excludeColumnDefaultValues = false;
        /// <summary>
        /// Indicates whether column default values will be excluded.
        /// </summary>
        [PersistentAttribute]
        [DefaultValue(false)]
        [StringResource(typeof(SR), "DdlOption_ExcludeColumnDefaultValues")]
        [Category("Tables/Views")]
        public bool ExcludeColumnDefaultValues
        {
            get { return this.excludeColumnDefaultValues; }
            set { this.excludeColumnDefaultValues = value; }
        }

        private bool includeColumnsOnly = false;
        /// <summary>
        /// Indicates whether only columns will be generated.
        /// </summary>
        [PersistentAttribute]
        [DefaultValue(false)]
        [StringResource(typeof(SR), "DdlOption_IncludeColumnsOnly")]
        [Category("Tables/Views")]
        [Browsable(false)]
        public bool IncludeColumnsOnly
        {
            get { return this.includeColumnsOnly; }
            set { this.includeColumnsOnly = value; }
        }

        private bool includePartitionClause = true;

        /// <summary>
        /// Indicates whether to include PARTITION clause.
        /// </summary>
        [PersistentAttribute]
        [DefaultValue(true)]
        [StringResource(typeof(SR), "DdlOption_IncludePartitionClause")]
        [Category("Partitioning")]
        public bool IncludePartitionClause
        {
            get { return this.includePartitionClause; }
            set { this.includePartitionClause = value; }
        }

        bool listIndividualHashPartitions = true;
        /// <summary>
        /// Indicates whether to list individual hash partitions.
        /// </summary>
        [PersistentAttribute]
        [DefaultValue(true)]
        [StringResource(typeof(SR), "DdlOption_ListIndividualHashPartitions")]
        [Category("Partitioning")]
        public bool ListIndividualHashPartitions
        {
            get { return this.listIndividualHashPartitions; }
            set { this.listIndividualHashPartitions = value; }
        }

        /// <summary>
        /// Unlike the other hidden options this one defaults to true, so it takes effect even
        /// though users cannot change it in the grid.
        /// </summary>
        bool includeEncryptedPassword = true;
        /// <summary>
        /// Indicates whether to include encrypted user password.
        /// </summary>
        [PersistentAttribute]
        [DefaultValue(true)]
        [StringResource(typeof(SR), "DdlOption_IncludeEncryptedPassword")]
        [Category("Users")]
        [Browsable(false)]
        public bool IncludeEncryptedPassword
        {
            get { return this.includeEncryptedPassword; }
            set { this.includeEncryptedPassword = value; }
        }

        bool includeObjectGrants = false;
        /// <summary>
        /// Indicates whether to include object grants.
        /// </summary>
        [PersistentAttribute]
        [DefaultValue(false)]
        [StringResource(typeof(SR), "DdlOption_IncludeObjectGrants")]
        [Category("Users")]
        public bool IncludeObjectGrants
        {
            get { return this.includeObjectGrants; }
            set { this.includeObjectGrants = value; }
        }

        bool includeGrants = true;
        /// <summary>
        /// Indicates whether to include grants.
        /// </summary>
        [PersistentAttribute]
        [DefaultValue(true)]
        [StringResource(typeof(SR), "DdlOption_IncludeGrants")]
        [Category("Users")]
        public bool IncludeGrants
        {
            get { return this.includeGrants; }
            set { this.includeGrants = value; }
        }

        #endregion // Public members
    }
}
