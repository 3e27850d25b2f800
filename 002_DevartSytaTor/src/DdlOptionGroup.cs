/*
 * An abstract set of boolean switches for DDL script generation, each with a display label,
 * category, description and default value. Each property is a field-backed getter and setter with
 * no logic. Its attributes provide the label and description resource keys, the category, a
 * DefaultValue and a Persistent mark. Every field initializer matches its property's DefaultValue,
 * and keeping the two in step matters because tools that read DefaultValue treat that value as the
 * unchanged state. Some properties are virtual so subclasses can change them, and four are hidden
 * with Browsable(false).
 */
using System;
using System.ComponentModel;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor {
  /// <summary>
  /// Category names declared here are the strings that the Category attributes below must match
  /// exactly; Global and DataBackup are declared but no property in this class uses them. Category
  /// captions use DbStringsRes, while the property labels below use SR.
  /// </summary>
  [CategoryInfo("Global", typeof(DbStringsRes), "DdlOptionsCategory_Global", -1, 5)]
  [CategoryInfo("DataBackup", typeof(DbStringsRes), "DdlOptionsCategory_Data", "DdlOptionsCategoryDescription_Data", 1602, 4)]
  [CategoryInfo("Users", typeof(DbStringsRes), "DdlOptionsCategory_Users", "DdlOptionsCategoryDescription_Users", 1400, 3)]
  [CategoryInfo("Partitioning", typeof(DbStringsRes), "DdlOptionsCategory_Partitions", "DdlOptionsCategoryDescription_Partitions", 1007, 2)]
  [CategoryInfo("General", typeof(DbStringsRes), "DdlOptionsCategory_General", "DdlOptionsCategoryDescription_General", 18, 0)]
  [CategoryInfo("Tables/Views", typeof(DbStringsRes), "DdlOptionsCategory_Tables", "DdlOptionsCategoryDescription_Tables", 1009, 1)]
  public abstract class DdlOptionGroup: OptionGroup {
    #region fields
    /// <summary>
    /// Each initializer equals the DefaultValue on the matching property; fields without one start
    /// false, as do their DefaultValue attributes.
    /// </summary>
    private bool useCreateOrReplace = true;
    private bool useSchemaNamePrefix;
    private bool generateComments = true;
    private bool includeDrop;
    private bool includePurge;
    private bool includeCascadeConstraints;
    private bool includeConstraints = true;
    private bool disableConstraints;
    private bool includeTriggers = true;
    private bool includeIndexes = true;
    private bool includeComments = true;
    private bool ignoreColumnDefaultValues;
    private bool includeObjectGrants;
    private bool includePartitionClause = true;
    private bool listIndividualHashPartitions = true;
    private bool includeEncryptedPassword = true;
    private bool includeGrants = true;
    private bool useDelimiter;
    private bool formatDdlText;
    private bool includeColumnsOnly;
    private bool splitAlterTable;
    #endregion

    /// <summary>
    /// Text returned by ToString; when null, ToString falls back to the type name from
    /// object.ToString.
    /// </summary>
    protected string displayName;

    /// <summary>
    /// A null displayName is allowed and makes ToString fall back to the base result.
    /// </summary>
    public DdlOptionGroup(string displayName) {
      this.displayName = displayName;
    }

    /// <summary>
    /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
    /// </summary>
    /// <returns>
    /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
    /// </returns>
    /// <filterpriority>2</filterpriority>
    public override string ToString() {
      if (displayName != null)
        return displayName;

      return base.ToString();
    }

    /// <summary>
    /// The first option in General. It is virtual and defaults to false.
    /// </summary>
    [StringResource(typeof(SR), "DdlOption_FormatDDLText")]
    [Category("General")]
    [FullDescription(typeof(SR), "DdlOptionDescription_FormatDDLText")]
    [DefaultValue(false)]
    [Persistent]
    public virtual bool FormatDdlText {
      get { return formatDdlText; }
      set { formatDdlText = value; }
    }
    /// <summary>
    /// Virtual and defaults to true, so the getter returns true until the value is set to false.
    /// </summary>
    [StringResource(typeof(SR), "DdlOption_UseCreateOrReplace")]
    [Category("General")]
    [Persistent]
    [DefaultValue(true)]
    [FullDescription(typeof(SR), "DdlOptionDescription_UseCreateOrReplace")]
    public virtual bool UseCreateOrReplace {
      get { return useCreateOrReplace; } 
      set { useCreateOrReplace = value; }
    }
    [StringResource(typeof(SR), "DdlOption_UseSchemaNamePrefix")]
    [Category("General")]
    [DefaultValue(false)]
    [FullDescription(typeof(SR), "DdlOptionDescription_UseSchemaNamePrefix")]
    [Persistent]
    public virtual bool UseSchemaNamePrefix {
      get { return useSchemaNamePrefix; } 
      set { useSchemaNamePrefix = value; }
    }
    /// <summary>
    /// Unlike most General options this one is not virtual, so subclasses cannot override it.
    /// </summary>
    [StringResource(typeof(SR), "DdlOption_GenerateComments")]
    [Category("General")]
    [Persistent]
    [DefaultValue(true)]
    [FullDescription(typeof(SR), "DdlOptionDescription_GenerateComments")]
    public bool GenerateComments {
      get { return generateComments; } 
      set { generateComments = value; }
    }
    /// <summary>
    /// Virtual; defaults to false in both the field and the attribute.
    /// </summary>
    [StringResource(typeof(SR), "DdlOption_IncludeDrop")]
    [Category("General")]
    [DefaultValue(false)]
    [FullDescription(typeof(SR), "DdlOptionDescription_IncludeDrop")]
    [Persistent]
    public virtual bool IncludeDrop {
      get { return includeDrop; } 
      set { includeDrop = value; }
    }
    /// <summary>
    /// Not virtual. Its label and description come from the IncludePurge keys in SR.
    /// </summary>
    [StringResource(typeof(SR), "DdlOption_IncludePurge")]
    [Category("General")]
    [DefaultValue(false)]
    [FullDescription(typeof(SR), "DdlOptionDescription_IncludePurge")]
    [Persistent]
    public bool IncludePurge {
      get { return includePurge; } 
      set { includePurge = value; } 
    }
    /// <summary>
    /// Not virtual and defaults to false; it sits in the same General category as IncludeDrop and
    /// IncludePurge.
    /// </summary>
    [StringResource(typeof(SR), "DdlOption_IncludeCascadeConstraints")]
    [Category("General")]
    [DefaultValue(false)]
    [FullDescription(typeof(SR), "DdlOptionDescription_IncludeCascadeConstraints")]
    [Persistent]
    public bool IncludeCascadeConstraints {
      get { return includeCascadeConstraints; } 
      set { includeCascadeConstraints = value; }
    }
    /// <summary>
    /// Hidden from browsing and has no label or category, but it is still marked Persistent, so it
    /// is stored with the other options.
    /// </summary>
    [Browsable(false)]
    [Persistent]
    [DefaultValue(false)]
    public bool UseDelimiter {
      get { return useDelimiter; }
      set { useDelimiter = value; }
    }
    /// <summary>
    /// Hidden and persistent like UseDelimiter, and defaults to false.
    /// </summary>
    [Browsable(false)]
    [Persistent]
    [DefaultValue(false)]
    public bool SplitAlterTable {
      get { return splitAlterTable; }
      set { splitAlterTable = value; }
    }
    /// <summary>
    /// First option in the Tables/Views category; virtual, default true.
    /// </summary>
    [StringResource(typeof(SR), "DdlOption_IncludeConstraints")]
    [Category("Tables/Views")]
    [Persistent]
    [DefaultValue(true)]
    [FullDescription(typeof(SR), "DdlOptionDescription_IncludeConstraints")]
    public virtual bool IncludeConstraints {
      get { return includeConstraints; } 
      set { includeConstraints = value; }
    }
    /// <summary>
    /// Virtual and defaults to false, unlike IncludeConstraints, which defaults to true.
    /// </summary>
    [StringResource(typeof(SR), "DdlOption_DisableConstraints")]
    [Category("Tables/Views")]
    [DefaultValue(false)]
    [FullDescription(typeof(SR), "DdlOptionDescription_DisableConstraints")]
    [Persistent]
    public virtual bool DisableConstraints {
      get { return disableConstraints; } 
      set { disableConstraints = value; }
    }
    /// <summary>
    /// Virtual and defaults to true.
    /// </summary>
    [StringResource(typeof(SR), "DdlOption_IncludeTriggers")]
    [Category("Tables/Views")]
    [Persistent]
    [DefaultValue(true)]
    [FullDescription(typeof(SR), "DdlOptionDescription_IncludeTriggers")]
    public virtual bool IncludeTriggers {
      get { return includeTriggers; } 
      set { includeTriggers = value; }
    }
    /// <summary>
    /// Virtual and defaults to true.
    /// </summary>
    [StringResource(typeof(SR), "DdlOption_IncludeIndexes")]
    [Category("Tables/Views")]
    [DefaultValue(true)]
    [FullDescription(typeof(SR), "DdlOptionDescription_IncludeIndexes")]
    [Persistent]
    public virtual bool IncludeIndexes {
      get { return includeIndexes; }
      set { includeIndexes = value; }
    }
    /// <summary>
    /// Separate from GenerateComments in General; this one is in Tables/Views and is virtual.
    /// </summary>
    [StringResource(typeof(SR), "DdlOption_IncludeComments")]
    [Category("Tables/Views")]
    [Persistent]
    [DefaultValue(true)]
    [FullDescription(typeof(SR), "DdlOptionDescription_IncludeComments")]
    public virtual bool IncludeComments {
      get { return includeComments; } 
      set { includeComments = value; }
    }
    /// <summary>
    /// The label and description keys use the word Exclude while the property name uses Ignore;
    /// both refer to this one setting, which defaults to false.
    /// </summary>
    [StringResource(typeof(SR), "DdlOption_ExcludeColumnDefaultValues")]
    [Category("Tables/Views")]
    [Persistent]
    [DefaultValue(false)]
    [FullDescription(typeof(SR), "DdlOptionDescription_ExcludeColumnDefaultValues")]
    public virtual bool IgnoreColumnDefaultValues {
      get { return ignoreColumnDefaultValues; } 
      set { ignoreColumnDefaultValues = value; }
    }
    /// <summary>
    /// It has a label, category and description but is hidden with Browsable(false); it is still
    /// persistent.
    /// </summary>
    [Persistent]
    [DefaultValue(false)]
    [StringResource(typeof(SR), "DdlOption_IncludeColumnsOnly")]
    [Category("Tables/Views")]
    [FullDescription(typeof(SR), "DdlOptionDescription_IncludeColumnsOnly")]
    [Browsable(false)]
    public virtual bool IncludeColumnsOnly {
      get { return includeColumnsOnly; }
      set { includeColumnsOnly = value; }
    }

    #region Partitions
    /// <summary>
    /// Both Partitioning options are virtual and default to true.
    /// </summary>
    [StringResource(typeof(SR), "DdlOption_IncludePartitionClause")]
    [Category("Partitioning")]
    [Persistent]
    [DefaultValue(true)]
    [FullDescription(typeof(SR), "DdlOptionDescription_IncludePartitionClause")]
    public virtual bool IncludePartitionClause {
      get { return includePartitionClause; } 
      set { includePartitionClause = value; }
    }
    /// <summary>
    /// Virtual and defaults to true, matching its field initializer.
    /// </summary>
    [StringResource(typeof(SR), "DdlOption_ListIndividualHashPartitions")]
    [Category("Partitioning")]
    [Persistent]
    [DefaultValue(true)]
    [FullDescription(typeof(SR), "DdlOptionDescription_ListIndividualHashPartitions")]
    public virtual bool ListIndividualHashPartitions {
      get { return listIndividualHashPartitions; } 
      set { listIndividualHashPartitions = value; }
    }
    #endregion

    #region Users
    /// <summary>
    /// In the Users category but hidden from browsing. It is not virtual and defaults to true.
    /// </summary>
    [StringResource(typeof(SR), "DdlOption_IncludeEncryptedPassword")]
    [Category("Users")]
    [Persistent]
    [DefaultValue(true)]
    [FullDescription(typeof(SR), "DdlOptionDescription_IncludeEncryptedPassword")]
    [Browsable(false)]
    public bool IncludeEncryptedPassword {
      get { return includeEncryptedPassword; } 
      set { includeEncryptedPassword = value; }
    }
    /// <summary>
    /// Not virtual, and it is the only Users option that defaults to false.
    /// </summary>
    [StringResource(typeof(SR), "DdlOption_IncludeObjectGrants")]
    [Category("Users")]
    [Persistent]
    [DefaultValue(false)]
    [FullDescription(typeof(SR), "DdlOptionDescription_IncludeObjectGrants")]
    public bool IncludeObjectGrants {
      get { return includeObjectGrants; } 
      set { includeObjectGrants = value; }
    }
    /// <summary>
    /// The only virtual option in Users, defaulting to true.
    /// </summary>
    [StringResource(typeof(SR), "DdlOption_IncludeGrants")]
    [Category("Users")]
    [Persistent]
    [DefaultValue(true)]
    [FullDescription(typeof(SR), "DdlOptionDescription_IncludeGrants")]
    public virtual bool IncludeGrants {
      get { return includeGrants; }
      set { includeGrants = value; }
    }
    #endregion
  }
}
