/*
 * Abstract base for DDL generation settings. Each option is a private bool exposed through a
 * property whose attributes give it a category, bind its label and description to string
 * resources, and mark it Persistent. The CategoryInfo attributes on the class declare the
 * categories, so every Category string on a property has to match one of those names. Subclasses
 * supply a display name and may override the virtual properties; the non-virtual ones keep this
 * class's behaviour.
 */
using System.ComponentModel;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor {
	/// <summary>
	/// Each entry pairs a category name used by the Category attributes below with resource keys
	/// for its title and, for most entries, a description; the numeric arguments are passed through
	/// unchanged.
	/// </summary>
	[CategoryInfo("Users", typeof(DbStringsRes), "DdlOptionsCategory_Users", "DdlOptionsCategoryDescription_Users", 1400, 3)]
	[CategoryInfo("Global", typeof(DbStringsRes), "DdlOptionsCategory_Global", -1, 5)]
	[CategoryInfo("DataBackup", typeof(DbStringsRes), "DdlOptionsCategory_Data", "DdlOptionsCategoryDescription_Data", 1602, 4)]
	[CategoryInfo("General", typeof(DbStringsRes), "DdlOptionsCategory_General", "DdlOptionsCategoryDescription_General", 18, 0)]
	[CategoryInfo("Tables/Views", typeof(DbStringsRes), "DdlOptionsCategory_Tables", "DdlOptionsCategoryDescription_Tables", 1009, 1)]
	[CategoryInfo("Partitioning", typeof(DbStringsRes), "DdlOptionsCategory_Partitions", "DdlOptionsCategoryDescription_Partitions", 1007, 2)]
	public abstract class DdlOptionGroup : OptionGroup {
		#region Fields

		/// <summary>
		/// Fields hold the effective values. The DefaultValue attributes on the properties mark
		/// what counts as default for persistence and UI, and each matches its field's initial
		/// value.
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
		private bool includeComments = true;
		private bool ignoreColumnDefaultValues = false;
		private bool includePartitionClause = true;
		private bool listIndividualHashPartitions = true;
		private bool includeEncryptedPassword = true;
		private bool includeObjectGrants = false;
		private bool includeGrants = true;
		private bool useDelimiter = false;
		private bool formatDdlText = false;
		private bool includeColumnsOnly = false;
		private bool splitAlterTable = false;
		/// <summary>
		/// Protected so subclasses can change the name after construction; ToString returns it
		/// whenever it is not null.
		/// </summary>
		protected string displayName;
		/// <summary>
		/// A plain public field rather than a property, marked Persistent and defaulting to false,
		/// with no category or resource attributes.
		/// </summary>
		[DefaultValue(false)]
		[Persistent]
		public bool WriteLog;
		#endregion

		/// <summary>
		/// Null is accepted; ToString then falls back to the base implementation.
		/// </summary>
		public DdlOptionGroup(string displayName) {
			this.displayName = displayName;
		}

		public override string ToString() {
			if (displayName != null)
				return displayName;
			else
				return base.ToString();
		}

		#region Properties

		/// <summary>
		/// Virtual properties like this one let a subclass change how an option is stored or what
		/// it reports. A subclass that overrides the getter should keep the DefaultValue attribute
		/// consistent with the value it returns by default.
		/// </summary>
		[DefaultValue(false)]
		[Category("General")]
		[StringResource(typeof(SR), "DdlOption_FormatDDLText")]
		[FullDescription(typeof(SR), "DdlOptionDescription_FormatDDLText")]
		[Persistent]
		public virtual bool FormatDdlText {
			get {
				return formatDdlText;
			}
			set {
				formatDdlText = value;
			}
		}

		[DefaultValue(true)]
		[Category("General")]
		[StringResource(typeof(SR), "DdlOption_UseCreateOrReplace")]
		[FullDescription(typeof(SR), "DdlOptionDescription_UseCreateOrReplace")]
		[Persistent]
		public virtual bool UseCreateOrReplace {
			get {
				return useCreateOrReplace;
			}
			set {
				useCreateOrReplace = value;
			}
		}

		[DefaultValue(false)]
		[Category("General")]
		[StringResource(typeof(SR), "DdlOption_UseSchemaNamePrefix")]
		[FullDescription(typeof(SR), "DdlOptionDescription_UseSchemaNamePrefix")]
		[Persistent]
		public virtual bool UseSchemaNamePrefix {
			get {
				return useSchemaNamePrefix;
			}
			set {
				useSchemaNamePrefix = value;
			}
		}

		/// <summary>
		/// Not virtual, so subclasses cannot change this option; the same holds for IncludePurge,
		/// IncludeCascadeConstraints, UseDelimiter, SplitAlterTable, IncludeEncryptedPassword and
		/// IncludeObjectGrants.
		/// </summary>
		[DefaultValue(true)]
		[Category("General")]
		[StringResource(typeof(SR), "DdlOption_GenerateComments")]
		[FullDescription(typeof(SR), "DdlOptionDescription_GenerateComments")]
		[Persistent]
		public bool GenerateComments {
			get {
				return generateComments;
			}
			set {
				generateComments = value;
			}
		}

		[DefaultValue(false)]
		[Category("General")]
		[StringResource(typeof(SR), "DdlOption_IncludeDrop")]
		[FullDescription(typeof(SR), "DdlOptionDescription_IncludeDrop")]
		[Persistent]
		public virtual bool IncludeDrop {
			get {
				return includeDrop;
			}
			set {
				includeDrop = value;
			}
		}

		[DefaultValue(false)]
		[Category("General")]
		[StringResource(typeof(SR), "DdlOption_IncludePurge")]
		[FullDescription(typeof(SR), "DdlOptionDescription_IncludePurge")]
		[Persistent]
		public bool IncludePurge {
			get {
				return includePurge;
			}
			set {
				includePurge = value;
			}
		}

		[DefaultValue(false)]
		[Category("General")]
		[StringResource(typeof(SR), "DdlOption_IncludeCascadeConstraints")]
		[FullDescription(typeof(SR), "DdlOptionDescription_IncludeCascadeConstraints")]
		[Persistent]
		public bool IncludeCascadeConstraints {
			get {
				return includeCascadeConstraints;
			}
			set {
				includeCascadeConstraints = value;
			}
		}

		/// <summary>
		/// Browsable(false) hides this option from property-grid style editors, and it has no
		/// category or resource text, yet it is still Persistent and can be set in code.
		/// </summary>
		[Persistent]
		[DefaultValue(false)]
		[Browsable(false)]
		public bool UseDelimiter {
			get {
				return useDelimiter;
			}
			set {
				useDelimiter = value;
			}
		}

		/// <summary>
		/// Same shape as UseDelimiter: hidden, persistent and false by default.
		/// </summary>
		[Persistent]
		[DefaultValue(false)]
		[Browsable(false)]
		public bool SplitAlterTable {
			get {
				return splitAlterTable;
			}
			set {
				splitAlterTable = value;
			}
		}

		/// <summary>
		/// First of the options placed under the Tables/Views category declared on the class.
		/// </summary>
		[DefaultValue(true)]
		[Category("Tables/Views")]
		[StringResource(typeof(SR), "DdlOption_IncludeConstraints")]
		[FullDescription(typeof(SR), "DdlOptionDescription_IncludeConstraints")]
		[Persistent]
		public virtual bool IncludeConstraints {
			get {
				return includeConstraints;
			}
			set {
				includeConstraints = value;
			}
		}

		/// <summary>
		/// Setting this never changes IncludeConstraints or any other option, since each setter
		/// writes only its own field.
		/// </summary>
		[DefaultValue(false)]
		[Category("Tables/Views")]
		[StringResource(typeof(SR), "DdlOption_DisableConstraints")]
		[FullDescription(typeof(SR), "DdlOptionDescription_DisableConstraints")]
		[Persistent]
		public virtual bool DisableConstraints {
			get {
				return disableConstraints;
			}
			set {
				disableConstraints = value;
			}
		}

		[DefaultValue(true)]
		[Category("Tables/Views")]
		[StringResource(typeof(SR), "DdlOption_IncludeTriggers")]
		[FullDescription(typeof(SR), "DdlOptionDescription_IncludeTriggers")]
		[Persistent]
		public virtual bool IncludeTriggers {
			get {
				return includeTriggers;
			}
			set {
				includeTriggers = value;
			}
		}

		[DefaultValue(true)]
		[Category("Tables/Views")]
		[StringResource(typeof(SR), "DdlOption_IncludeIndexes")]
		[FullDescription(typeof(SR), "DdlOptionDescription_IncludeIndexes")]
		[Persistent]
		public virtual bool IncludeIndexes {
			get {
				return includeIndexes;
			}
			set {
				includeIndexes = value;
			}
		}

		[DefaultValue(true)]
		[Category("Tables/Views")]
		[StringResource(typeof(SR), "DdlOption_IncludeComments")]
		[FullDescription(typeof(SR), "DdlOptionDescription_IncludeComments")]
		[Persistent]
		public virtual bool IncludeComments {
			get {
				return includeComments;
			}
			set {
				includeComments = value;
			}
		}

		/// <summary>
		/// Its label and description are looked up under the ExcludeColumnDefaultValues resource
		/// keys, so renaming the property would not change the text shown.
		/// </summary>
		[DefaultValue(false)]
		[Category("Tables/Views")]
		[StringResource(typeof(SR), "DdlOption_ExcludeColumnDefaultValues")]
		[FullDescription(typeof(SR), "DdlOptionDescription_ExcludeColumnDefaultValues")]
		[Persistent]
		public virtual bool IgnoreColumnDefaultValues {
			get {
				return ignoreColumnDefaultValues;
			}
			set {
				ignoreColumnDefaultValues = value;
			}
		}

		/// <summary>
		/// Keeps its category and resource text, but Browsable(false) stops a grid from showing it.
		/// </summary>
		[DefaultValue(false)]
		[Category("Tables/Views")]
		[StringResource(typeof(SR), "DdlOption_IncludeColumnsOnly")]
		[FullDescription(typeof(SR), "DdlOptionDescription_IncludeColumnsOnly")]
		[Browsable(false)]
		[Persistent]
		public virtual bool IncludeColumnsOnly {
			get {
				return includeColumnsOnly;
			}
			set {
				includeColumnsOnly = value;
			}
		}

		/// <summary>
		/// Both partitioning options default to true and are stored separately, so
		/// ListIndividualHashPartitions keeps its value even when IncludePartitionClause is false.
		/// </summary>
		[DefaultValue(true)]
		[Category("Partitioning")]
		[StringResource(typeof(SR), "DdlOption_IncludePartitionClause")]
		[FullDescription(typeof(SR), "DdlOptionDescription_IncludePartitionClause")]
		[Persistent]
		public virtual bool IncludePartitionClause {
			get {
				return includePartitionClause;
			}
			set {
				includePartitionClause = value;
			}
		}

		[DefaultValue(true)]
		[Category("Partitioning")]
		[StringResource(typeof(SR), "DdlOption_ListIndividualHashPartitions")]
		[FullDescription(typeof(SR), "DdlOptionDescription_ListIndividualHashPartitions")]
		[Persistent]
		public virtual bool ListIndividualHashPartitions {
			get {
				return listIndividualHashPartitions;
			}
			set {
				listIndividualHashPartitions = value;
			}
		}

		/// <summary>
		/// Defaults to true but is hidden by Browsable(false), so a grid never shows it although it
		/// sits in the Users category and is marked Persistent.
		/// </summary>
		[DefaultValue(true)]
		[Category("Users")]
		[StringResource(typeof(SR), "DdlOption_IncludeEncryptedPassword")]
		[FullDescription(typeof(SR), "DdlOptionDescription_IncludeEncryptedPassword")]
		[Browsable(false)]
		[Persistent]
		public bool IncludeEncryptedPassword {
			get {
				return includeEncryptedPassword;
			}
			set {
				includeEncryptedPassword = value;
			}
		}

		/// <summary>
		/// Defaults to false, while IncludeGrants below defaults to true; the two are stored
		/// independently.
		/// </summary>
		[DefaultValue(false)]
		[Category("Users")]
		[StringResource(typeof(SR), "DdlOption_IncludeObjectGrants")]
		[FullDescription(typeof(SR), "DdlOptionDescription_IncludeObjectGrants")]
		[Persistent]
		public bool IncludeObjectGrants {
			get {
				return includeObjectGrants;
			}
			set {
				includeObjectGrants = value;
			}
		}

		/// <summary>
		/// Virtual, unlike IncludeObjectGrants above, so a subclass may override only this grant
		/// option.
		/// </summary>
		[DefaultValue(true)]
		[Category("Users")]
		[StringResource(typeof(SR), "DdlOption_IncludeGrants")]
		[FullDescription(typeof(SR), "DdlOptionDescription_IncludeGrants")]
		[Persistent]
		public virtual bool IncludeGrants {
			get {
				return includeGrants;
			}
			set {
				includeGrants = value;
			}
		}

		#endregion
	}
}
