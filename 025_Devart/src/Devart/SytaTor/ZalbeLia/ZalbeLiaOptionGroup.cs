/*
 * Option group holding the editor-assistance settings: persistent fields with their defaults, a
 * few static settings shared by every instance, and a nested alias-map group. Load, Save and
 * SetValue extend the base behavior so that the alias map is read or written alongside the other
 * options. A null alias map is replaced by an empty one, and an older storage layout is read when
 * nothing was loaded.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Devart.Common;
using Devart.SytaTor.DeclarationRepository.Data;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
  public class ZalbeLiaOptionGroup : OptionGroup
  {
    /// <summary>
    /// Default value of CommitByCharacters. Being a const lets it appear inside the DefaultValue
    /// attribute.
    /// </summary>
    private const string TriggerCharacters = "]().,;+-*/%&|^!~=<>";

    /// <summary>
    /// These static fields are shared by every option group instance and are not stored per group.
    /// </summary>
    [Persistent]
    [DefaultValue(true)]
    public static bool ShowSnippetPreview;

    [Persistent]
    [DefaultValue(55)]
    public static int CodeSnippetsSplitterDistanceRatio;

    [Persistent]
    [DefaultValue(180)]
    public static int SnippetManagerSplitterDistance;

    [Persistent]
    [DefaultValue(true)]
    public static bool EnableZalbeLia;

    // Intellisense

    [Persistent]
    [DefaultValue(true)]
    public bool QualifyColumnNameWithAlias;

    [Persistent]
    [DefaultValue(false)]
    public bool QualifyColumnName;

    [Persistent]
    [DefaultValue(QualificationType.AppendTable)]
    public QualificationType QualificationType;

    [Persistent]
    [DefaultValue(QuoteCondition.WhenRequired)]
    public QuoteCondition QuoteIdentifiers;

    [Persistent]
    [DefaultValue(true)]
    public bool EnableAutoListMembers;

    [Persistent]
    [DefaultValue(200)]
    public int ListMembersTriggerTime;

    [Persistent]
    [DefaultValue(true)]
    public bool EnableAutoParameterInfo;

    [Persistent]
    [DefaultValue(FilterOptions.All)]
    public FilterOptions FilterOptions;

    /// <summary>
    /// Some options take their default from FeaturedDefaultBoolValue, keyed by a feature name,
    /// instead of a fixed DefaultValue.
    /// </summary>
    [Persistent]
    [FeaturedDefaultBoolValue("RelevantKeywordSorting")]
    public bool SortKeywordsByRelevance;

    [Persistent]
    [DefaultValue(false)]
    public bool AllowCircularList;

    [Persistent]
    [DefaultValue(TriggerCharacters)]
    public string CommitByCharacters;

    [Persistent]
    [DefaultValue(true)]
    public bool CommitByTab;

    [Persistent]
    [DefaultValue(false)]
    public bool CommitByWhitespace;

    [Persistent]
    [DefaultValue(false)]
    public bool BreakOnCommitFullyTypedWord;

    [Persistent]
    [DefaultValue(false)]
    public bool EnableAutoCommit;

    [Persistent]
    [DefaultValue(false)]
    public bool SelectItemsWhenUserInputExpected;

    [DefaultValue(true)]
    [Persistent]
    public bool SuggestJoinConditionsByColumnNames;

    [DefaultValue(true)]
    [Persistent]
    public bool EnableHighlightOccurences;

    [Persistent]
    [DefaultValue(false)]
    public bool ReverseOrderInJoinCondition;

    [Persistent]
    [FeaturedDefaultBoolValue("IdentifierQuotation")]
    public bool EnableInsertingParentheses;

    [Persistent]
    [DefaultValue(false)]
    public bool ImmidiateCommitSnippet;

    [Persistent]
    [DefaultValue(3)]
    public int AutoRefreshTriggerTime;

    [DefaultValue(true)]
    [Persistent]
    public bool EnableMemberList;

    [Persistent]
    [DefaultValue(true)]
    public bool EnableParameterInfo;

    [DefaultValue(true)]
    [Persistent]
    public bool EnableQuickInfo;

    [DefaultValue(true)]
    [Persistent]
    public bool EnableSnippets;

    [Persistent]
    [DefaultValue(true)]
    public bool EnableSmartTag;

    [Persistent]
    [DefaultValue(true)]
    public bool EnableNavigation;

    [Persistent]
    [FeaturedDefaultBoolValue("AliasMapping")]
    public bool EnableAliasGenerator;

    [Persistent]
    [DefaultValue(false)]
    public bool GenerateAliasesInUpperCase;

    [Persistent]
    [DefaultValue(false)]
    public bool GenerateASClause;

    /// <summary>
    /// Has no DefaultValue and is hidden from property grids by Browsable(false), with
    /// SizeConverter used for its text form.
    /// </summary>
    [Persistent]
    [TypeConverter(typeof(System.Drawing.SizeConverter))]
    [Browsable(false)]
    public Size MemberListSize;
    [FeaturedDefaultBoolValue("AutoRefreshSuggestionsCache")]

    [Persistent]
    public virtual bool SmartRefresh { get; set; }

    [Persistent]
    [FeaturedDefaultBoolValue("AutoRefreshSuggestionsCache")]
    public virtual bool AutoRefresh { get; set; }

    [Persistent]
    public AliasMapGroup AliasMap { get; set; }

    /// <summary>
    /// AliasMap starts non-null because Load and Save dereference it without a null check.
    /// </summary>
    public ZalbeLiaOptionGroup()
    {
      AliasMap = new AliasMapGroup();
    }

    public override void Load(IObjectStorage storage)
    {
      // Existing alias actions are cleared first so a reload does not append to entries from an
      // earlier load.
      AliasMap.Actions.Clear();

      base.Load(storage);

      // Registry storage reads the alias map in its current form and skips the fallback below.
      if (storage.Type == StorageType.Registry)
      {
        AliasMap.Load(storage);
        return;
      }
      // For other storage, the older alias-map format is read only when base.Load left the action
      // list empty, so it is never read on top of actions already loaded.
      if (AliasMap.Actions.Count == 0)
      {
        AliasMap.LoadObsolete(storage);
      }
    }

    public override void SetValue(string optionName, object value)
    {
      // Setting AliasMap to null puts an empty group in its place, which keeps later Load and Save
      // calls from dereferencing null.
      if (value == null && optionName == "AliasMap")
      {
        value = new AliasMapGroup();
      }

      base.SetValue(optionName, value);
    }
    
    public override void Save(Microsoft.Win32.RegistryKey key)
    {
        // Base options are written before the alias map, and both go to the same registry key.
        base.Save(key);

        AliasMap.Save(key);
    }


    /// <summary>
    /// Static and read-only, so every instance shares one 8-point Tahoma font. FontConverterMock
    /// makes a failed or null conversion from stored text fall back to that same face and size.
    /// </summary>
    [Persistent]
    [TypeConverter(typeof (FontConverterMock))]
    public static readonly Font Font = new Font("Tahoma", 8);
  }
}
