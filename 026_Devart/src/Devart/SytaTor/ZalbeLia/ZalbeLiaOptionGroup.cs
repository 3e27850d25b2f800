/*
 * Holds the persistent settings of the ZalbeLia feature: identifier qualification and quoting,
 * member-list and parameter-info behaviour, commit keys, refresh timing, alias generation and
 * layout sizes. Attributes mark most options with a default value and as persistent. The nested
 * AliasMapGroup is created in the constructor and replaced with an empty one when SetValue
 * receives null. Load and Save extend the base: actions are read from a file store or fall back to
 * legacy actions, and the map is written to the registry after the other options.
 */
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
using Microsoft.Win32;

namespace Devart.SytaTor.ZalbeLia
{
	public class ZalbeLiaOptionGroup : OptionGroup
	{
		/// <summary>
		/// Static, so one value is shared by every instance of the group.
		/// </summary>
		[Persistent][DefaultValue(true)]
		public static bool ShowSnippetPreview;

		[Persistent][DefaultValue(55)]
		public static int CodeSnippetsSplitterDistanceRatio;

		[Persistent][DefaultValue(180)]
		public static int SnippetManagerSplitterDistance;

		[DefaultValue(true)][Persistent]
		public static bool EnableZalbeLia;

		[DefaultValue(true)][Persistent]
		public bool QualifyColumnNameWithAlias;

		[DefaultValue(false)][Persistent]
		public bool QualifyColumnName;

		[Persistent][DefaultValue(QualificationType.AppendTable)]
		public QualificationType QualificationType;

		[DefaultValue(QuoteCondition.WhenRequired)][Persistent]
		public QuoteCondition QuoteIdentifiers;

		[Persistent][DefaultValue(true)]
		public bool EnableAutoListMembers;

		[DefaultValue(200)][Persistent]
		public int ListMembersTriggerTime;

		[DefaultValue(true)][Persistent]
		public bool EnableAutoParameterInfo;

		[Persistent][DefaultValue(FilterOptions.All)]
		public FilterOptions FilterOptions;

		[Persistent][DefaultValue(true)]
		public bool SortKeywordsByRelevance;

		[DefaultValue(false)][Persistent]
		public bool AllowCircularList;

		[Persistent][DefaultValue("]().,;+-*/%&|^!~=<>")]
		public string CommitByCharacters;

		[Persistent][DefaultValue(true)]
		public bool CommitByTab;

		[Persistent][DefaultValue(false)]
		public bool CommitByWhitespace;

		[Persistent][DefaultValue(false)]
		public bool BreakOnCommitFullyTypedWord;

		[DefaultValue(false)][Persistent]
		public bool EnableAutoCommit;

		[Persistent][DefaultValue(false)]
		public bool SelectItemsWhenUserInputExpected;

		[Persistent][DefaultValue(true)]
		public bool SuggestJoinConditionsByColumnNames;

		[DefaultValue(true)][Persistent]
		public bool EnableHighlightOccurences;

		[DefaultValue(false)][Persistent]
		public bool ReverseOrderInJoinCondition;

		[DefaultValue(true)][Persistent]
		public bool EnableInsertingParentheses;

		[DefaultValue(false)][Persistent]
		public bool ImmidiateCommitSnippet;

		/// <summary>
		/// Backing field for SmartRefresh, which has no initializer and is false until something
		/// sets it, even though the property declares DefaultValue(true).
		/// </summary>
		private bool smartRefresh;

		private bool autoRefresh;

		[DefaultValue(3)][Persistent]
		public int AutoRefreshTriggerTime;

		[DefaultValue(true)][Persistent]
		public bool EnableMemberList;

		[DefaultValue(true)][Persistent]
		public bool EnableParameterInfo;

		[DefaultValue(true)][Persistent]
		public bool EnableQuickInfo;

		[DefaultValue(true)][Persistent]
		public bool EnableSnippets;

		[Persistent][DefaultValue(true)]
		public bool EnableSmartTag;

		[Persistent][DefaultValue(true)]
		public bool EnableNavigation;

		[DefaultValue(true)][Persistent]
		public bool EnableAliasGenerator;

		[DefaultValue(false)][Persistent]
		public bool GenerateAliasesInUpperCase;

		[DefaultValue(false)][Persistent]
		public bool GenerateASClause;

		private AliasMapGroup aliasMap;

		/// <summary>
		/// Browsable(false) hides it from property grids, and SizeConverter gives the Size a text
		/// form; it has no DefaultValue, unlike most neighbouring options.
		/// </summary>
		[Browsable(false)]
		[TypeConverter(typeof(SizeConverter))]
		[Persistent]
		public Size MemberListSize;

		/// <summary>
		/// Static and readonly, so all instances share one Font object and the field cannot be
		/// reassigned.
		/// </summary>
		[Persistent]
		[TypeConverter(typeof(FontConverters.akehiPRUYZZkOoLGct3))]
		public static readonly Font Font = new Font("Tahoma", 8f);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ZalbeLiaOptionGroup()
		{
			// Created here so Load can call Actions.Clear and Save can write the map without a
			// null check.
			this.AliasMap = new AliasMapGroup();
		}

		[Persistent][DefaultValue(true)]
		public virtual bool SmartRefresh
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.smartRefresh;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.smartRefresh = value;
			}
		}

		[DefaultValue(true)][Persistent]
		public virtual bool AutoRefresh
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.autoRefresh;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.autoRefresh = value;
			}
		}

		[Persistent]
		public AliasMapGroup AliasMap
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.aliasMap;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.aliasMap = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Load(IObjectStorage storage)
		{
			// Clearing first drops actions from an earlier load, so the Count test below reflects
			// only what this load produced.
			this.AliasMap.Actions.Clear();
			base.Load(storage);
			// A file store reads the alias map itself, while other stores get legacy actions only
			// if base.Load left the list empty.
			if (storage.Type == StorageType.File)
			{
				this.AliasMap.Load(storage);
				return;
			}
			if (this.AliasMap.Actions.Count == 0)
			{
				this.AliasMap.LoadLegacyActions(storage);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetValue(string optionName, object value)
		{
			// Null would break the AliasMap calls in Load and Save, so an empty group is
			// substituted, while other options pass null through unchanged.
			if (value == null && optionName == "AliasMap")
			{
				value = new AliasMapGroup();
			}
			base.SetValue(optionName, value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Save(RegistryKey key)
		{
			base.Save(key);
			// Written after the other options, into the same registry key.
			this.AliasMap.Save(key);
		}
	}
}
