/*
 * Holds a set of on/off settings as an abstract base that concrete option groups derive from, with
 * each setting tagged for display and grouping. Each setting is a plain bool kept in a private
 * field, and its getter and setter only read or write that field. No setter validates input or
 * changes another setting, so any combination can be stored, and any rule linking two settings
 * belongs to whoever reads them. Class-level CategoryInfo attributes declare the groups, and each
 * property's Category string places it in one of them. ToString returns the caption handed to the
 * constructor.
 */
namespace Devart.SytaTor
{
    using System.ComponentModel;
    using Devart;
    using Devart.Shell;
    using Devart.Shell.Common;
    using Devart.Shell.Common.OptionGroup;

    /// <summary>
    /// The first argument of each CategoryInfo is the exact string that the properties' Category
    /// attributes repeat, such as "Tables/Views", so renaming it on one side alone leaves those
    /// properties without their declared group. Category captions and descriptions come from
    /// DbStringsRes, while property captions come from SR. "Global" passes no description key,
    /// unlike the other five. No property in this class uses "Global" or "DataBackup".
    /// </summary>
    [CategoryInfo("Global", typeof(DbStringsRes), "DdlOptionsCategory_Global", -1, 5),
     CategoryInfo("General", typeof(DbStringsRes), "DdlOptionsCategory_General", "DdlOptionsCategoryDescription_General", 20, 0),
     CategoryInfo("Users", typeof(DbStringsRes), "DdlOptionsCategory_Users", "DdlOptionsCategoryDescription_Users", 1600, 3),
     CategoryInfo("Partitioning", typeof(DbStringsRes), "DdlOptionsCategory_Partitions", "DdlOptionsCategoryDescription_Partitions", 1207, 2),
     CategoryInfo("Tables/Views", typeof(DbStringsRes), "DdlOptionsCategory_Tables", "DdlOptionsCategoryDescription_Tables", 1210, 1),
     CategoryInfo("DataBackup", typeof(DbStringsRes), "DdlOptionsCategory_Data", "DdlOptionsCategoryDescription_Data", 1802, 4)
    ]
    public abstract class DdlOptionGroup : OptionGroup
    {
        /// <summary>
        /// Caption returned by ToString. It is protected, so a derived group can replace it after
        /// construction. Null is accepted and makes ToString fall back to the base implementation.
        /// </summary>
        protected string displayName;
        /// <summary>
        /// Each initializer here matches the DefaultValue attribute on its property. The attribute
        /// never assigns the value, so changing one without the other makes editors that compare
        /// against DefaultValue, for example to reset a setting or to mark it as changed, disagree
        /// with what a new instance really holds.
        /// </summary>
        private bool useCreateOrReplace = true;
        private bool useSchemaNamePrefix = false;
        private bool generateComments = true;
        private bool includeDrop = false;
        private bool includePurge = false;
        private bool includeCascadeConstraints = false;
        private bool includeConstraints = true;
        private bool disableConstraints = false;
        private bool includeTriggers = true;
        private bool includeIndexes = true;
        private bool ignoreColumnDefaultValues = false;
        private bool includeComments = true;
        private bool includeObjectGrants = false;
        private bool includePartitionClause = true;
        private bool listIndividualHashPartitions = true;
        private bool includeEncryptedPassword = true;
        private bool useDelimiter = false;
        private bool includeGrants = true;
        private bool formatDdlText = false;
        private bool includeColumnsOnly = false;
        private bool splitAlterTable = false;

        /// <summary>
        /// The constructor is public, but it can only be reached through a derived class because
        /// the type is abstract. The name is stored as given, with no check for null or empty.
        /// </summary>
        public DdlOptionGroup(string displayName)
        {
            this.displayName = displayName;
        }

        public override string ToString()
        {
            // Only null triggers the fallback. An empty string is returned as is, which gives an
            // empty caption instead of the base text.
            if (displayName != null)
                return displayName;

            return base.ToString ();
        }

        /// <summary>
        /// Every captioned property below follows this pattern. StringResource and FullDescription
        /// name SR keys for the short caption and the long description, Category picks one of the
        /// groups declared on the class, and DefaultValue must stay equal to the field initializer.
        /// </summary>
        [
        StringResource(typeof(SR), "DdlOption_FormatDDLText"),
        Category("General"),
        DefaultValue(false),
        Persistent,
        FullDescription(typeof(SR), "DdlOptionDescription_FormatDDLText")
        ]
        public virtual bool FormatDdlText
        {
            get 
            {
                return this.formatDdlText;
            }
            set
            {
                this.formatDdlText = value;
            }
        }

        [
        StringResource(typeof(SR), "DdlOption_UseCreateOrReplace"),
        Category("General"),
        DefaultValue(true),
        Persistent,
        FullDescription(typeof(SR), "DdlOptionDescription_UseCreateOrReplace")
        ]
        public virtual bool UseCreateOrReplace
        {
            get 
            {
                return this.useCreateOrReplace;
            }
            set
            {
                this.useCreateOrReplace = value;
            }
        }

        [
        StringResource(typeof(SR), "DdlOption_UseSchemaNamePrefix"),
        Category("General"),
        DefaultValue(false),
        Persistent,
        FullDescription(typeof(SR), "DdlOptionDescription_UseSchemaNamePrefix")
        ]
        public virtual bool UseSchemaNamePrefix
        {
            get 
            {
                return this.useSchemaNamePrefix;
            }
            set
            {
                this.useSchemaNamePrefix = value;
            }
        }

        [
        StringResource(typeof(SR), "DdlOption_GenerateComments"),
        Category("General"),
        DefaultValue(true),
        Persistent,
        FullDescription(typeof(SR), "DdlOptionDescription_GenerateComments")
        ]
        public bool GenerateComments
        {
            get 
            {
                return this.generateComments;
            }
            set
            {
                this.generateComments = value;
            }
        }

        [
        StringResource(typeof(SR), "DdlOption_IncludeDrop"),
        Category("General"),
        DefaultValue(false),
        Persistent,
        FullDescription(typeof(SR), "DdlOptionDescription_IncludeDrop")
        ]
        public virtual bool IncludeDrop
        {
            get 
            {
                return this.includeDrop;
            }
            set
            {
                this.includeDrop = value;
            }
        }

        /// <summary>
        /// Stored independently of IncludeDrop. Setting this to true while IncludeDrop is false is
        /// accepted, and nothing here resolves that combination.
        /// </summary>
        [
        StringResource(typeof(SR), "DdlOption_IncludePurge"),
        Category("General"),
        DefaultValue(false),
        Persistent,
        FullDescription(typeof(SR), "DdlOptionDescription_IncludePurge")
        ]
        public bool IncludePurge
        {
            get 
            {
                return this.includePurge;
            }
            set
            {
                this.includePurge = value;
            }
        }

        /// <summary>
        /// Also independent of IncludeDrop and IncludePurge. All three default to false and each
        /// setter writes only its own field.
        /// </summary>
        [
        StringResource(typeof(SR), "DdlOption_IncludeCascadeConstraints"),
        Category("General"),
        DefaultValue(false),
        Persistent,
        FullDescription(typeof(SR), "DdlOptionDescription_IncludeCascadeConstraints")
        ]
        public bool IncludeCascadeConstraints
        {
            get 
            {
                return this.includeCascadeConstraints;
            }
            set
            {
                this.includeCascadeConstraints = value;
            }
        }

        /// <summary>
        /// This property has no caption, description or category, and Browsable(false) hides it
        /// from property grids. It therefore changes only through code that sets it directly.
        /// </summary>
        [
        DefaultValue(false),
        Persistent,
        Browsable(false)
        ]
        public bool UseDelimiter
        {
            get 
            {
                return this.useDelimiter;
            }
            set
            {
                this.useDelimiter = value;
            }
        }

        /// <summary>
        /// Same shape as UseDelimiter: hidden, with no category or resources, and it defaults to
        /// false.
        /// </summary>
        [
        DefaultValue(false),
        Persistent,
        Browsable(false)
        ]
        public bool SplitAlterTable
        {
            get
            {
                return this.splitAlterTable;
            }
            set
            {
                this.splitAlterTable = value;
            }
        }

        [
        StringResource(typeof(SR), "DdlOption_IncludeConstraints"),
        Category("Tables/Views"),
        DefaultValue(true),
        Persistent,
        FullDescription(typeof(SR), "DdlOptionDescription_IncludeConstraints")
        ]
        public virtual bool IncludeConstraints
        {
            get 
            {
                return this.includeConstraints;
            }
            set
            {
                this.includeConstraints = value;
            }
        }

        [
        StringResource(typeof(SR), "DdlOption_DisableConstraints"),
        Category("Tables/Views"),
        DefaultValue(false),
        Persistent,
        FullDescription(typeof(SR), "DdlOptionDescription_DisableConstraints")
        ]
        public virtual bool DisableConstraints
        {
            get 
            {
                return this.disableConstraints;
            }
            set
            {
                this.disableConstraints = value;
            }
        }

        [
        StringResource(typeof(SR), "DdlOption_IncludeTriggers"),
        Category("Tables/Views"),
        DefaultValue(true),
        Persistent,
        FullDescription(typeof(SR), "DdlOptionDescription_IncludeTriggers")
        ]
        public virtual bool IncludeTriggers
        {
            get 
            {
                return this.includeTriggers;
            }
            set
            {
                this.includeTriggers = value;
            }
        }

        [
        StringResource(typeof(SR), "DdlOption_IncludeIndexes"),
        Category("Tables/Views"),
        DefaultValue(true),
        Persistent,
        FullDescription(typeof(SR), "DdlOptionDescription_IncludeIndexes")
        ]
        public virtual bool IncludeIndexes
        {
            get 
            {
                return this.includeIndexes;
            }
            set
            {
                this.includeIndexes = value;
            }
        }

        /// <summary>
        /// The SR keys use the word Exclude while the property is named IgnoreColumnDefaultValues.
        /// Search for both spellings when tracing where its caption or its value is used.
        /// </summary>
        [
        StringResource(typeof(SR), "DdlOption_ExcludeColumnDefaultValues"),
        Category("Tables/Views"),
        DefaultValue(false),
        Persistent,
        FullDescription(typeof(SR), "DdlOptionDescription_ExcludeColumnDefaultValues")
        ]
        public virtual bool IgnoreColumnDefaultValues
        {
            get 
            {
                return this.ignoreColumnDefaultValues;
            }
            set
            {
                this.ignoreColumnDefaultValues = value;
            }
        }

        /// <summary>
        /// It carries a caption, a description and a category, yet Browsable(false) keeps it out of
        /// the grid. So the "Tables/Views" group shows one fewer entry than the number of
        /// properties assigned to it here.
        /// </summary>
        [
        StringResource(typeof(SR), "DdlOption_IncludeColumnsOnly"),
        Category("Tables/Views"),
        DefaultValue(false),
        Persistent,
        FullDescription(typeof(SR), "DdlOptionDescription_IncludeColumnsOnly"),
        Browsable (false)
        ]
        public virtual bool IncludeColumnsOnly
        {
            get
            {
                return this.includeColumnsOnly;
            }
            set
            {
                this.includeColumnsOnly = value;
            }
        }

        [
        StringResource(typeof(SR), "DdlOption_IncludeComments"),
        Category("Tables/Views"),
        DefaultValue(true),
        Persistent,
        FullDescription(typeof(SR), "DdlOptionDescription_IncludeComments")
        ]
        public virtual bool IncludeComments
        {
            get 
            {
                return this.includeComments;
            }
            set
            {
                this.includeComments = value;
            }
        }

        /// <summary>
        /// Both Partitioning settings default to true and are stored separately. Turning
        /// IncludePartitionClause off leaves ListIndividualHashPartitions unchanged.
        /// </summary>
        [
        StringResource(typeof(SR), "DdlOption_IncludePartitionClause"),
        Category("Partitioning"),
        DefaultValue(true),
        Persistent,
        FullDescription(typeof(SR), "DdlOptionDescription_IncludePartitionClause")
        ]
        public virtual bool IncludePartitionClause
        {
            get 
            {
                return this.includePartitionClause;
            }
            set
            {
                this.includePartitionClause = value;
            }
        }

        [
        StringResource(typeof(SR), "DdlOption_ListIndividualHashPartitions"),
        Category("Partitioning"),
        DefaultValue(true),
        Persistent,
        FullDescription(typeof(SR), "DdlOptionDescription_ListIndividualHashPartitions")
        ]
        public virtual bool ListIndividualHashPartitions
        {
            get 
            {
                return this.listIndividualHashPartitions;
            }
            set
            {
                this.listIndividualHashPartitions = value;
            }
        }

        /// <summary>
        /// Like IncludeColumnsOnly, it is assigned to a category and has resources but is hidden by
        /// Browsable(false). Within "Users", only IncludeObjectGrants and IncludeGrants are
        /// visible.
        /// </summary>
        [
        StringResource(typeof(SR), "DdlOption_IncludeEncryptedPassword"),
        Category("Users"),
        DefaultValue(true),
        Persistent,
        Browsable(false),
        FullDescription(typeof(SR), "DdlOptionDescription_IncludeEncryptedPassword")
        ]
        public bool IncludeEncryptedPassword
        {
            get 
            {
                return this.includeEncryptedPassword;
            }
            set
            {
                this.includeEncryptedPassword = value;
            }
        }

        [
        StringResource(typeof(SR), "DdlOption_IncludeObjectGrants"),
        Category("Users"),
        DefaultValue(false),
        Persistent,
        FullDescription(typeof(SR), "DdlOptionDescription_IncludeObjectGrants")
        ]
        public bool IncludeObjectGrants
        {
            get 
            {
                return this.includeObjectGrants;
            }
            set
            {
                this.includeObjectGrants = value;
            }
        }

        /// <summary>
        /// This property is virtual while IncludeObjectGrants is not, so a derived group can
        /// override only this one of the two. They default to true and false respectively.
        /// </summary>
        [
        StringResource(typeof(SR), "DdlOption_IncludeGrants"),
        Category("Users"),
        DefaultValue(true),
        Persistent,
        FullDescription(typeof(SR), "DdlOptionDescription_IncludeGrants")
        ]
        public virtual bool IncludeGrants
        {
            get 
            {
                return this.includeGrants;
            }
            set
            {
                this.includeGrants = value;
            }
        }
    }
}
