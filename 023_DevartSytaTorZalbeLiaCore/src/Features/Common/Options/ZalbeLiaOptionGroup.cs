using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
using Microsoft.Win32;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Options
{
    /// <summary>
    /// Represents a group of options that are used by the ZalbeLia plug-in.
    /// </summary>
    public class ZalbeLiaOptionGroup : OptionGroup
    {
        /// <summary>
        /// Gets the <see cref="System.Drawing.Font"/> value of the <see cref="ZalbeLiaOptionGroup"/> class.
        /// </summary>
        [TypeConverter(typeof(Devart.SytaTor.ZalbeLia.Core.Internal.DefaultFontConverter))]
        [Persistent]
        public static readonly Font Font = new Font("Tahoma", 8);

        /// <summary>
        /// Static fields are shared by every instance of the group, unlike the instance options
        /// below.
        /// </summary>
        [Persistent]
        [DefaultValue(true)]
        public static bool ShowSnippetPreview;

        /// <summary>
        /// Given as a ratio, unlike SnippetManagerSplitterDistance below, which is a plain
        /// distance.
        /// </summary>
        [Persistent]
        [DefaultValue(55)]
        public static int CodeSnippetsSplitterDistanceRatio;

        [Persistent]
        [DefaultValue(180)]
        public static int SnippetManagerSplitterDistance;

        [Persistent]
        [DefaultValue(true)]
        public static bool EnableZalbeLia;

        /// <summary>
        /// Initializes a new instance of the <see cref="ZalbeLiaOptionGroup"/> class with the specified container.
        /// </summary>
        /// <param name="container">Container.</param>
        public ZalbeLiaOptionGroup(IIocContainer container)
        {
            this.Container = container;
            this.AliasMap = new AliasMapGroup();
            this.IgnoreDatabases = CreateIgnoreDatabaseGroup();
        }

        protected IIocContainer Container { get; }

        [Persistent]
        [DefaultValue(true)]
        public bool UseConnectionPool;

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
        /// The default comes from the named feature flag rather than a fixed DefaultValue.
        /// </summary>
        [FeaturedDefaultBoolValue("RelevantKeywordSorting")]
        [Persistent]
        public bool SortKeywordsByRelevance;

        [Persistent]
        [DefaultValue(false)]
        public bool AllowCircularList;

        /// <summary>
        /// Each character in this string commits the selected suggestion when typed; an empty
        /// string disables character commits.
        /// </summary>
        [Persistent]
        [DefaultValue("]().,;+-*/%&|^!~=<>")]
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

        [Persistent]
        [DefaultValue(true)]
        public bool SuggestJoinConditionsByColumnNames;

        [Persistent]
        [DefaultValue(true)]
        public bool EnableHighlightOccurences;

        [Persistent]
        [DefaultValue(false)]
        public bool ReverseOrderInJoinCondition;

        [FeaturedDefaultBoolValue("InsertingParentheses")]
        [Persistent]
        public bool EnableInsertingParentheses;

        [Persistent]
        [DefaultValue(false)]
        public bool ImmidiateCommitSnippet;

        /// <summary>
        /// Virtual so derived groups can override how the value is stored; both refresh options
        /// share one feature flag for their default.
        /// </summary>
        [Persistent]
        [FeaturedDefaultBoolValue("AutoRefreshSuggestionsCache")]
        public virtual bool SmartRefresh { get; set; }

        [FeaturedDefaultBoolValue("AutoRefreshSuggestionsCache")]
        [Persistent]
        public virtual bool AutoRefresh { get; set; }

        /// <summary>
        /// Delay before the suggestions cache refreshes automatically; only relevant when
        /// AutoRefresh is on.
        /// </summary>
        [DefaultValue(3)]
        [Persistent]
        public int AutoRefreshTriggerTime;

        [Persistent]
        public IgnoreDatabasesGroup IgnoreDatabases;

        [DefaultValue(true)]
        [Persistent]
        public bool EnableMemberList;

        [DefaultValue(true)]
        [Persistent]
        public bool EnableParameterInfo;

        [Persistent]
        [DefaultValue(true)]
        public bool EnableQuickInfo;

        [Persistent]
        [DefaultValue(true)]
        public bool EnableSnippets;

        [DefaultValue(true)]
        [Persistent]
        public bool EnableSmartTag;

        [DefaultValue(true)]
        [Persistent]
        public bool EnableNavigation;

        [DefaultValue(true)]
        [Persistent]
        public bool EnableNotifications;

        /// <summary>
        /// Seconds (022's notifications page); its spin editor starts at 10.
        /// </summary>
        [DefaultValue(10)]
        [Persistent]
        public int NotificationsMinTime;

        /// <summary>
        /// Whether the server tells its changes, so that a smart refresh can be offered (022's
        /// options page hides it otherwise); a server's own group overrides these two.
        /// </summary>
        public virtual bool IsDetectServerChangesSupported => false;

        public virtual string DetectServerChangesRestriction => string.Empty;

        [Persistent]
        public AliasMapGroup AliasMap { get; set; }

        [Persistent]
        [FeaturedDefaultBoolValue("AliasMapping")]
        public bool EnableAliasGenerator;

        [Persistent]
        [DefaultValue(false)]
        public bool GenerateAliasesInUpperCase;

        [Persistent]
        [DefaultValue(false)]
        public bool GenerateASClause;

        [Persistent]
        [TypeConverter(typeof(SizeConverter))]
        [Browsable(false)]
        public Size MemberListSize;

        /// <summary>
        /// 022's alias page edits the older exclude lists: they stand in AliasMap as its rules, in
        /// the form AliasMapGroup.LoadOld upgrades them to (a name as "&lt;name&gt;" with no
        /// alias, a prefix as "&lt;prefix*&gt;" aliased "&lt;[prefix]1&gt;"). A switch that is
        /// off takes its list's rules out when the list is set (the page sets the switches first).
        /// </summary>
        [DefaultValue(true)]
        public bool UseExcludeNamesList = true;

        [DefaultValue(true)]
        public bool UseExcludeNamePrefixesList = true;

        public List<string> ExcludeNames
        {
            get { return AliasMap.Actions.Where(IsExcludedName).Select(a => a.Condition.Substring(1, a.Condition.Length - 2)).ToList(); }
            set
            {
                AliasMap.Actions.RemoveAll(IsExcludedName);
                if (UseExcludeNamesList && value != null)
                    AliasMap.UpgradeExcludeNames(value);
            }
        }

        public List<string> ExcludeNamePrefixes
        {
            get { return AliasMap.Actions.Where(IsExcludedPrefix).Select(a => a.Condition.Substring(1, a.Condition.Length - 3)).ToList(); }
            set
            {
                AliasMap.Actions.RemoveAll(IsExcludedPrefix);
                if (UseExcludeNamePrefixesList && value != null)
                    AliasMap.UpgradeExcludePrefixes(value);
            }
        }

        private static bool IsExcludedName(AliasAction action)
        {
            string c = action.Condition;
            return action.Type == AliasActionType.NoAlias && c != null && c.Length > 2 && c[0] == '<' && c.EndsWith(">") && !c.EndsWith("*>");
        }

        private static bool IsExcludedPrefix(AliasAction action)
        {
            string c = action.Condition;
            return action.Type == AliasActionType.Custom && c != null && c.Length > 3 && c[0] == '<' && c.EndsWith("*>")
                && action.Alias == string.Format("<[{0}]1>", c.Substring(1, c.Length - 3));
        }

        /// <summary>
        /// Loads the option group from the specified storage.
        /// </summary>
        /// <param name="storage">The <see cref="IObjectStorage"/> object used to load the option group.</param>
        public override void Load(IObjectStorage storage)
        {
            // Cleared first so actions from an earlier load cannot survive; the Count check below
            // relies on this.
            AliasMap.Actions.Clear();
            base.Load(storage);

            // Cloud storage loads both subgroups explicitly; other storage relies on the base load
            // for IgnoreDatabases.
            if (storage.GetStorageType() == StorageType.Cloud)
            {
                AliasMap.Load(storage);
                IgnoreDatabases.Load(storage);
            }
            else if (AliasMap.Actions.Count == 0)
            {
                AliasMap.LoadOld(storage);
            }
        }

        public override void SetValue(string optionName, object value)
        {
            // A null for either subgroup is replaced with a fresh instance, so AliasMap and
            // IgnoreDatabases are never set to null by this method.
            if (value == null)
            {
                switch (optionName)
                {
                    case nameof(AliasMap):
                        value = new AliasMapGroup();
                        break;
                    case nameof(IgnoreDatabases):
                        value = CreateIgnoreDatabaseGroup();
                        break;
                }
            }

            base.SetValue(optionName, value);
        }

        /// <summary>
        /// Saves the option group in the specified registry key.
        /// </summary>
        /// <param name="key">The <see cref="RegistryKey"/> where the option group is saved.</param>
        public override void Save(RegistryKey key)
        {
            // The subgroups are saved separately after the base save, under the same key.
            base.Save(key);
            this.AliasMap.Save(key);
            this.IgnoreDatabases.Save(key);
        }

        public override object Clone()
        {
            // Creates the runtime type with the same container, so derived groups clone as
            // themselves; its constructor must take one IIocContainer argument.
            var group = (ZalbeLiaOptionGroup)Activator.CreateInstance(GetType(), Container);
            this.CopyTo(group);
            return group;
        }

        /// <summary>
        /// Override point so derived groups can supply their own ignore-list group; it is called
        /// from the constructor, before derived constructors run.
        /// </summary>
        protected virtual IgnoreDatabasesGroup CreateIgnoreDatabaseGroup()
        {
            return new IgnoreDatabasesGroup(Container);
        }
    }
}
