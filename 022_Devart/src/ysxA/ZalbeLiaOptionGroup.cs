/*
 * Holds match-tracking helpers, a font converter that falls back to Tahoma 8 on failure, and an
 * option group of persistent settings. SuggestionMatch keeps a current candidate (type, score,
 * index) that callers fill in, and a best candidate that Save replaces only when the current score
 * is strictly higher. Two subclasses add a best position or a value and flag. ZalbeLiaOptionGroup
 * declares persistent fields with default attributes. It also owns two nested groups, AliasMap and
 * IgnoreDatabases, which it loads, saves, replaces when set to null, and rebuilds on Clone.
 */
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
namespace ysxA
{
    /// <summary>
    /// Callers set the public Current fields for one candidate, call Save to keep it if it beats
    /// the best so far, then call Reset to clear the current fields for the next candidate.
    /// </summary>
    internal class SuggestionMatch
    {
        private Devart.SytaTor.ZalbeLia.MatchType bestMatchType;
        private int bestScore;
        public Devart.SytaTor.ZalbeLia.MatchType CurrentMatchType;
        public int CurrentScore;

        public Devart.SytaTor.ZalbeLia.MatchType BestMatchType
        {
            get { return this.bestMatchType; }
        }

        public int BestScore
        {
            get { return this.bestScore; }
        }

        public int BestIndex
        {
            get { return this.bestIndex; }
        }

        /// <summary>
        /// Ties keep the earlier best. With bestScore 5, a current score of 5 is ignored, while 6
        /// copies type, score and index. Since bestScore starts at 0, a candidate must score above
        /// zero to be saved at all.
        /// </summary>
        public virtual void Save()
        {
            if (this.CurrentScore > this.bestScore)
            {
                this.bestMatchType = this.CurrentMatchType;
                this.bestScore = this.CurrentScore;
                this.bestIndex = this.CurrentIndex;
            }
        }

        public void Reset()
        {
            this.Reset(false);
        }

        /// <summary>
        /// Clears the current type and score but leaves CurrentIndex as it is. With resetBest it
        /// also clears the best type and score, while bestIndex keeps its last value.
        /// </summary>
        public void Reset(bool resetBest)
        {
            this.CurrentMatchType = Devart.SytaTor.ZalbeLia.MatchType.None;
            this.CurrentScore = 0;
            if (resetBest)
            {
                this.bestMatchType = Devart.SytaTor.ZalbeLia.MatchType.None;
                this.bestScore = 0;
            }
        }

        /// <summary>
        /// Both indexes start at -1, so BestIndex reads -1 until a Save succeeds.
        /// </summary>
        private int bestIndex = -1;
        public int CurrentIndex = -1;
    }
    /// <summary>
    /// Adds a best position that follows the best score, plus a position buffer and a source
    /// reference for callers to fill.
    /// </summary>
    internal class PositionedSuggestionMatch : SuggestionMatch
    {
        private int bestPosition;
        public int[] Positions;
        public int CurrentPosition;
        public int PositionCount;
        public rsNI Source;

        /// <summary>
        /// Positions is allocated with exactly size slots; PositionCount and CurrentPosition start
        /// at 0.
        /// </summary>
        public PositionedSuggestionMatch(int size, rsNI source)
        {
            this.Positions = new int[size];
            this.Source = source;
        }

        public int BestPosition
        {
            get { return this.bestPosition; }
        }

        public override void Save()
        {
            // This check must run before base.Save, because base.Save raises BestScore to
            // CurrentScore and the comparison would then always fail. It uses the same strict
            // test, so the position stays in step with the saved type, score and index.
            if (this.CurrentScore > this.BestScore)
            {
                this.bestPosition = this.CurrentPosition;
            }

            base.Save();
        }
    }
    /// <summary>
    /// Value and Flag are set by callers; Save and Reset never touch them.
    /// </summary>
    internal class FlaggedSuggestionMatch : SuggestionMatch
    {
        public int Value;
        public bool Flag;
    }

    /// <summary>
    /// Font conversion that does not throw: any exception from the base conversion is swallowed.
    /// </summary>
    internal class SafeFontConverter : System.Drawing.FontConverter
    {
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            object result = null;
            try
            {
                result = base.ConvertFrom(context, culture, value);
            }
            catch
            {
            }
            finally
            {
                // Runs whether the base call returned a value, returned null or threw. The result
                // is therefore the base result when non-null, otherwise a new Tahoma 8 pt font.
                if (result == null)
                {
                    result = new System.Drawing.Font("Tahoma", 8F);
                }
            }

            return result;
        }
    }
}
namespace Devart.SytaTor.ZalbeLia
{
    public class ZalbeLiaOptionGroup : Devart.Shell.Common.OptionGroup.OptionGroup
    {
        /// <summary>
        /// These four fields are static, so one value is shared by every instance, including
        /// clones.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [Devart.Shell.Common.OptionGroup.Persistent]
        public static bool ShowSnippetPreview;
        [System.ComponentModel.DefaultValue(55)]
        [Devart.Shell.Common.OptionGroup.Persistent]
        public static int CodeSnippetsSplitterDistanceRatio;
        [System.ComponentModel.DefaultValue(180)]
        [Devart.Shell.Common.OptionGroup.Persistent]
        public static int SnippetManagerSplitterDistance;
        [System.ComponentModel.DefaultValue(true)]
        [Devart.Shell.Common.OptionGroup.Persistent]
        public static bool EnableZalbeLia;
        [System.ComponentModel.DefaultValue(true)]
        [Devart.Shell.Common.OptionGroup.Persistent]
        public bool UseConnectionPool;
        [System.ComponentModel.DefaultValue(true)]
        [Devart.Shell.Common.OptionGroup.Persistent]
        public bool QualifyColumnNameWithAlias;
        [Devart.Shell.Common.OptionGroup.Persistent]
        [System.ComponentModel.DefaultValue(false)]
        public bool QualifyColumnName;
        [Devart.Shell.Common.OptionGroup.Persistent]
        [System.ComponentModel.DefaultValue(Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.QualificationType.AppendTable)]
        public QualificationType QualificationType;
        [Devart.Shell.Common.OptionGroup.Persistent]
        [System.ComponentModel.DefaultValue(QuoteCondition.WhenRequired)]
        public QuoteCondition QuoteIdentifiers;
        [System.ComponentModel.DefaultValue(true)]
        [Devart.Shell.Common.OptionGroup.Persistent]
        public bool EnableAutoListMembers;
        [Devart.Shell.Common.OptionGroup.Persistent]
        [System.ComponentModel.DefaultValue(200)]
        public int ListMembersTriggerTime;
        [Devart.Shell.Common.OptionGroup.Persistent]
        [System.ComponentModel.DefaultValue(true)]
        public bool EnableAutoParameterInfo;
        [Devart.Shell.Common.OptionGroup.Persistent]
        [System.ComponentModel.DefaultValue(Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.FilterOptions.All)]
        public FilterOptions FilterOptions;
        [Devart.Shell.Common.OptionGroup.Persistent]
        [Devart.SytaTor.FeaturedDefaultBoolValueAttribute("RelevantKeywordSorting")]
        public bool SortKeywordsByRelevance;
        [Devart.Shell.Common.OptionGroup.Persistent]
        [System.ComponentModel.DefaultValue(false)]
        public bool AllowCircularList;
        /// <summary>
        /// The default is a string of punctuation and operator characters.
        /// </summary>
        [Devart.Shell.Common.OptionGroup.Persistent]
        [System.ComponentModel.DefaultValue("]().,;+-*/%&|^!~=<>")]
        public string CommitByCharacters;
        [Devart.Shell.Common.OptionGroup.Persistent]
        [System.ComponentModel.DefaultValue(true)]
        public bool CommitByTab;
        [Devart.Shell.Common.OptionGroup.Persistent]
        [System.ComponentModel.DefaultValue(false)]
        public bool CommitByWhitespace;
        [Devart.Shell.Common.OptionGroup.Persistent]
        [System.ComponentModel.DefaultValue(false)]
        public bool BreakOnCommitFullyTypedWord;
        [System.ComponentModel.DefaultValue(false)]
        [Devart.Shell.Common.OptionGroup.Persistent]
        public bool EnableAutoCommit;
        [System.ComponentModel.DefaultValue(false)]
        [Devart.Shell.Common.OptionGroup.Persistent]
        public bool SelectItemsWhenUserInputExpected;
        [Devart.Shell.Common.OptionGroup.Persistent]
        [System.ComponentModel.DefaultValue(true)]
        public bool SuggestJoinConditionsByColumnNames;
        [System.ComponentModel.DefaultValue(true)]
        [Devart.Shell.Common.OptionGroup.Persistent]
        public bool EnableHighlightOccurences;
        [Devart.Shell.Common.OptionGroup.Persistent]
        [System.ComponentModel.DefaultValue(false)]
        public bool ReverseOrderInJoinCondition;
        [Devart.SytaTor.FeaturedDefaultBoolValueAttribute("IdentifierQuotation")]
        [Devart.Shell.Common.OptionGroup.Persistent]
        public bool EnableInsertingParentheses;
        [System.ComponentModel.DefaultValue(false)]
        [Devart.Shell.Common.OptionGroup.Persistent]
        public bool ImmidiateCommitSnippet;
        [Devart.Shell.Common.OptionGroup.Persistent]
        [System.ComponentModel.DefaultValue(3)]
        public int AutoRefreshTriggerTime;
        /// <summary>
        /// No default attribute; the constructor creates this group through
        /// CreateIgnoreDatabaseGroup.
        /// </summary>
        [Devart.Shell.Common.OptionGroup.Persistent]
        public IgnoreDatabasesGroup IgnoreDatabases;
        [System.ComponentModel.DefaultValue(true)]
        [Devart.Shell.Common.OptionGroup.Persistent]
        public bool EnableMemberList;
        [System.ComponentModel.DefaultValue(true)]
        [Devart.Shell.Common.OptionGroup.Persistent]
        public bool EnableParameterInfo;
        [Devart.Shell.Common.OptionGroup.Persistent]
        [System.ComponentModel.DefaultValue(true)]
        public bool EnableQuickInfo;
        [System.ComponentModel.DefaultValue(true)]
        [Devart.Shell.Common.OptionGroup.Persistent]
        public bool EnableSnippets;
        [Devart.Shell.Common.OptionGroup.Persistent]
        [System.ComponentModel.DefaultValue(true)]
        public bool EnableSmartTag;
        [Devart.Shell.Common.OptionGroup.Persistent]
        [System.ComponentModel.DefaultValue(true)]
        public bool EnableNavigation;
        [Devart.Shell.Common.OptionGroup.Persistent]
        [Devart.SytaTor.FeaturedDefaultBoolValueAttribute("AliasMapping")]
        public bool EnableAliasGenerator;
        [System.ComponentModel.DefaultValue(false)]
        [Devart.Shell.Common.OptionGroup.Persistent]
        public bool GenerateAliasesInUpperCase;
        [System.ComponentModel.DefaultValue(false)]
        [Devart.Shell.Common.OptionGroup.Persistent]
        public bool GenerateASClause;
        /// <summary>
        /// Converted with SizeConverter and hidden from property browsers; it has no default
        /// attribute.
        /// </summary>
        [Devart.Shell.Common.OptionGroup.Persistent]
        [System.ComponentModel.TypeConverterAttribute(typeof(System.Drawing.SizeConverter))]
        [System.ComponentModel.Browsable(false)]
        public System.Drawing.Size MemberListSize;

        /// <summary>
        /// Kept so that CreateIgnoreDatabaseGroup and Clone can hand the same container to the
        /// objects they create.
        /// </summary>
        protected Devart.Shell.IIocContainer Container { get; private set; }

        /// <summary>
        /// Both nested groups are created here, so Load and Save find them non-null on a freshly
        /// built group.
        /// </summary>
        public ZalbeLiaOptionGroup(Devart.Shell.IIocContainer container)
        {
            this.Container = container;
            this.AliasMap = new AliasMapGroup();
            this.IgnoreDatabases = this.CreateIgnoreDatabaseGroup();
        }

        public override void Load(Devart.Shell.IObjectStorage storage)
        {
            // Cleared first so that alias actions from an earlier load do not carry over, and the
            // Count check below sees only what base.Load left there.
            this.AliasMap.Actions.Clear();
            base.Load(storage);
            // For registry storage, each nested group reads its own data. For any other storage,
            // usj1 is called only when AliasMap still has no actions after base.Load, and
            // IgnoreDatabases is not loaded.
            if (storage.Type == Devart.Shell.StorageType.Registry)
            {
                this.AliasMap.Load(storage);
                this.IgnoreDatabases.Load(storage);
            }
            else if (this.AliasMap.Actions.Count == 0)
            {
                this.AliasMap.usj1(storage);
            }
        }

        public override void SetValue(string optionName, object value)
        {
            // A null for either nested group is swapped for a new empty group, so neither property
            // is set to null through this method. Other options pass null through unchanged.
            if (value == null)
            {
                switch (optionName)
                {
                    case "AliasMap":
                        value = new AliasMapGroup();
                        break;
                    case "IgnoreDatabases":
                        value = this.CreateIgnoreDatabaseGroup();
                        break;
                }
            }

            base.SetValue(optionName, value);
        }

        public override void Save(Microsoft.Win32.RegistryKey key)
        {
            // Writes the base options first, then each nested group into the same key.
            base.Save(key);
            this.AliasMap.Save(key);
            this.IgnoreDatabases.Save(key);
        }

        public override object Clone()
        {
            // Creates the runtime type, so cloning a subclass yields that subclass, which needs a
            // public constructor taking one IIocContainer. The clone shares this container and
            // gets fresh nested groups from its constructor before CopyTo fills in the values.
            object a = System.Activator.CreateInstance(this.GetType(), new object[] {this.Container});
            this.CopyTo((Devart.Shell.IOptionGroup)a);
            return a;
        }

        /// <summary>
        /// Subclasses override this to supply a different group. It is called from the base
        /// constructor, so an override runs before the subclass constructor body.
        /// </summary>
        protected virtual IgnoreDatabasesGroup CreateIgnoreDatabaseGroup()
        {
            return new IgnoreDatabasesGroup(this.Container);
        }

        /// <summary>
        /// SmartRefresh and AutoRefresh take their default from the same feature name and are
        /// virtual, so subclasses can change how they are read or stored.
        /// </summary>
        [Devart.SytaTor.FeaturedDefaultBoolValueAttribute("AutoRefreshSuggestionsCache")]
        [Devart.Shell.Common.OptionGroup.Persistent]
        public virtual bool SmartRefresh { get; set; }
        [Devart.SytaTor.FeaturedDefaultBoolValueAttribute("AutoRefreshSuggestionsCache")]
        [Devart.Shell.Common.OptionGroup.Persistent]
        public virtual bool AutoRefresh { get; set; }
        [Devart.Shell.Common.OptionGroup.Persistent]
        public AliasMapGroup AliasMap { get; set; }
        /// <summary>
        /// Static readonly, so one shared font object is used and never replaced. SafeFontConverter
        /// falls back to the same Tahoma 8 pt when a conversion fails.
        /// </summary>
        [System.ComponentModel.TypeConverterAttribute(typeof(ysxA.SafeFontConverter))]
        [Devart.Shell.Common.OptionGroup.Persistent]
        public static readonly System.Drawing.Font Font = new System.Drawing.Font("Tahoma", 8F);
    }
}
