/*
 * Holds SQL Server session options as a persistent option group: row count, text size, lock
 * timeout, deadlock priority, isolation level, and the ANSI and other ON/OFF flags. Each property
 * setter also records the new value under its DisplayName text. Numeric, enum and three
 * statistics/showplan values go to OptionValuesCache as strings. The remaining flags move between
 * OnCache and OffCache. Fields start at their DefaultValue without going through the setters, so
 * only assigned properties appear in the caches. Clone copies by property assignment, which fills
 * every cache entry on the copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Devart.Common;
using Devart.SytaTor.SqlServer;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor
{
    /// <summary>
    /// The first CategoryInfo argument is the name that the properties' Category attributes refer
    /// to: "General", "CategoryAdvanced" or "CategoryAnsi". A property's Category should name one
    /// of these three.
    /// </summary>
    [CategoryInfo("General", typeof(DbStringsRes), "QueryExecOptionsCategory_General", "QueryExecOptionsCategoryDescription_General", -1, 0)]
    [CategoryInfo("CategoryAdvanced", typeof(DbStringsRes), "QueryExecOptionsCategory_Advanced", "QueryExecOptionsCategoryDescription_Advanced", -1, 1)]
    [CategoryInfo("CategoryAnsi", typeof(DbStringsRes), "QueryExecOptionsCategory_Ansi", "QueryExecOptionsCategoryDescription_Ansi", -1, 2)]
    [OptionGroupController(typeof(SqlServerQueryExecOptionGroupController))]
    public class SqlServerQueryExecOptionGroup : OptionGroup
    {
        /// <summary>
        /// Field initializers equal each property's DefaultValue: 0, int.MaxValue (2147483647), -1
        /// and 0.
        /// </summary>
        private int rowCount;
        private int textSize = 2147483647;
        private int lockTimeOut = -1;
        private int queryGovernorCostLimit;

        /// <summary>
        /// The flags with DefaultValue(true) start true here, and the rest start false, to match
        /// their attributes.
        /// </summary>
        private bool noCount;
        private bool noExec;
        private bool parseOnly;
        private bool fmtOnly;
        private bool concatNyn = true;
        private bool arithAbort = true;
        private bool showplanText;
        private bool statisticsTime;
        private bool statisticsIo;
        private bool quotedIdentifier = true;
        private bool ansiNullDfltOn = true;
        private bool implicitTransactions;
        private bool closeCursor;
        private bool ansiPadding = true;
        private bool ansiWarnings = true;
        private bool ansiNulls = true;

        private TransactionIsolationLevel transactionIsolatonLevel;
        private DeadlockPriority deadlockPriority = DeadlockPriority.Normal;

        /// <summary>
        /// Backing fields of the three cache properties below, whose setters are private.
        /// </summary>
        public Dictionary<string, string> optionValuesCache;
        public HashSet<string> onCache;
        public HashSet<string> offCache;

        /// <summary>
        /// The caches must exist before any property is assigned, because each setter writes into
        /// one of them. A new instance has every field at its DefaultValue and empty caches until
        /// the setters run.
        /// </summary>
        public SqlServerQueryExecOptionGroup()
        {
            OptionValuesCache = new Dictionary<string, string>();
            OnCache = new HashSet<string>();
            OffCache = new HashSet<string>();
        }

        /// <summary>
        /// Maps an option's DisplayName text to its value as text, for the non-flag options and for
        /// SHOWPLAN_TEXT and the two STATISTICS options.
        /// </summary>
        public Dictionary<string, string> OptionValuesCache
        {
            get { return optionValuesCache; }
            private set { optionValuesCache = value; }
        }
        
        /// <summary>
        /// Names of flag options last set to true. UpdateBoolCache keeps a name in at most one of
        /// OnCache and OffCache.
        /// </summary>
        public HashSet<string> OnCache
        {
            get { return onCache; }
            private set { onCache = value; }
        }
        
        /// <summary>
        /// Names of flag options last set to false, the counterpart of OnCache.
        /// </summary>
        public HashSet<string> OffCache
        {
            get { return offCache; }
            private set { offCache = value; }
        }

        /// <summary>
        /// No range check: any int is stored, and e.g. 500 is cached as "500" under "ROWCOUNT".
        /// </summary>
        [DisplayName("ROWCOUNT")]
        [Category("General")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_RowCountText")]
        [Persistent]
        [DefaultValue(0)]
        public int RowCount
        {
            get { return rowCount; }
            set
            {
                rowCount = value;
                UpdateCache("ROWCOUNT", rowCount.ToString());
            }
        }

        /// <summary>
        /// The default int.MaxValue is cached as "2147483647" once the setter runs.
        /// </summary>
        [DisplayName("TEXTSIZE")]
        [Category("General")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_TextSizeText")]
        [Persistent]
        [DefaultValue(2147483647)]
        public int TextSize
        {
            get { return textSize; }
            set
            {
                textSize = value;
                UpdateCache("TEXTSIZE", textSize.ToString());
            }
        }
        
        /// <summary>
        /// The flag is recorded by set membership in OnCache or OffCache, not by a string in
        /// OptionValuesCache.
        /// </summary>
        [DisplayName("NOCOUNT")]
        [Category("CategoryAdvanced")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_NoCountText")]
        [Persistent]
        [DefaultValue(false)]
        public bool NoCount
        {
            get { return noCount; }
            set
            {
                noCount = value;
                UpdateBoolCache("NOCOUNT", noCount);
            }
        }

        [DisplayName("NOEXEC")]
        [Category("CategoryAdvanced")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_NoExecText")]
        [Persistent]
        [DefaultValue(false)]
        public bool NoExec
        {
            get { return noExec; }
            set
            {
                noExec = value;
                UpdateBoolCache("NOEXEC", noExec);
            }
        }

        [DisplayName("PARSEONLY")]
        [Category("CategoryAdvanced")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_ParseOnlyText")]
        [Persistent]
        [DefaultValue(false)]
        public bool ParseOnly
        {
            get { return parseOnly; }
            set
            {
                parseOnly = value;
                UpdateBoolCache("PARSEONLY", parseOnly);
            }
        }

        [DisplayName("FMTONLY")]
        [Category("CategoryAdvanced")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_FmtOnlyText")]
        [Persistent]
        [DefaultValue(false)]
        public bool FmtOnly
        {
            get { return fmtOnly; }
            set
            {
                fmtOnly = value;
                UpdateBoolCache("FMTONLY", fmtOnly);
            }
        }

        /// <summary>
        /// The cache key is spelled "CONCAT_NULL_YIELDS_NULL", unlike the property name, so readers
        /// of the caches must use that key.
        /// </summary>
        [DisplayName("CONCAT_NULL_YIELDS_NULL")]
        [Category("CategoryAdvanced")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_ConcatNullYeldsNullText")]
        [Persistent]
        [DefaultValue(true)]
        public bool ConcatNullYeldsNull
        {
            get { return concatNyn; }
            set
            {
                concatNyn = value;
                UpdateBoolCache("CONCAT_NULL_YIELDS_NULL", concatNyn);
            }
        }

        [DisplayName("ARITHABORT")]
        [Category("CategoryAdvanced")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_ArithAbortText")]
        [Persistent]
        [DefaultValue(true)]
        public bool ArithAbort
        {
            get { return arithAbort; }
            set
            {
                arithAbort = value;
                UpdateBoolCache("ARITHABORT", arithAbort);
            }
        }

        /// <summary>
        /// Although boolean, this option goes into OptionValuesCache as text from GetOnOffText and
        /// never into OnCache or OffCache.
        /// </summary>
        [DisplayName("SHOWPLAN_TEXT")]
        [Category("CategoryAdvanced")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_ShowplanTextText")]
        [Persistent]
        [DefaultValue(false)]
        public bool ShowplanText
        {
            get { return showplanText; }
            set
            {
                showplanText = value;
                UpdateCache("SHOWPLAN_TEXT", SqlServerQueryExecOptionGroupHelper.GetOnOffText(showplanText));
            }
        }

        /// <summary>
        /// Like ShowplanText, stored as ON/OFF text in the dictionary under the key "STATISTICS
        /// TIME", which contains a space.
        /// </summary>
        [DisplayName("STATISTICS TIME")]
        [Category("CategoryAdvanced")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_StatisticsTimeText")]
        [Persistent]
        [DefaultValue(false)]
        public bool StatisticsTime
        {
            get { return statisticsTime; }
            set
            {
                statisticsTime = value;
                UpdateCache("STATISTICS TIME", SqlServerQueryExecOptionGroupHelper.GetOnOffText(statisticsTime));
            }
        }

        /// <summary>
        /// Also a boolean that goes to the dictionary as text, under "STATISTICS IO".
        /// </summary>
        [DisplayName("STATISTICS IO")]
        [Category("CategoryAdvanced")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_StatisticsIoText")]
        [Persistent]
        [DefaultValue(false)]
        public bool StatisticsIo
        {
            get { return statisticsIo; }
            set
            {
                statisticsIo = value;
                UpdateCache("STATISTICS IO", SqlServerQueryExecOptionGroupHelper.GetOnOffText(statisticsIo));
            }
        }

        /// <summary>
        /// The enum is turned into text by the helper's GetStringValue before caching, not by
        /// ToString.
        /// </summary>
        [DisplayName("TRANSACTION ISOLATION LEVEL")]
        [Category("CategoryAdvanced")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_TransactionIsolatonLevelText")]
        [Persistent]
        [DefaultValue(TransactionIsolationLevel.ReadCommitted)]
        public TransactionIsolationLevel TransactionIsolatonLevel
        {
            get { return transactionIsolatonLevel; }
            set
            {
                transactionIsolatonLevel = value;
                UpdateCache("TRANSACTION ISOLATION LEVEL",
                    SqlServerQueryExecOptionGroupHelper.GetStringValue(transactionIsolatonLevel));
            }
        }

        /// <summary>
        /// The enum name is upper-cased for the cache, so DeadlockPriority.Normal is stored as
        /// "NORMAL".
        /// </summary>
        [DisplayName("DEADLOCK_PRIORITY")]
        [Category("CategoryAdvanced")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_DeadlockProrityText")]
        [Persistent]
        [DefaultValue(Devart.SytaTor.DeadlockPriority.Normal)]
        public DeadlockPriority DeadlockPriority
        {
            get { return deadlockPriority; }
            set
            {
                deadlockPriority = value;
                UpdateCache("DEADLOCK_PRIORITY", deadlockPriority.ToString().ToUpper());
            }
        }

        /// <summary>
        /// Negative values go through unchanged, so the default -1 is cached as "-1".
        /// </summary>
        [DisplayName("LOCK_TIMEOUT")]
        [Category("CategoryAdvanced")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_LockTimeoutText")]
        [Persistent]
        [DefaultValue(-1)]
        public int LockTimeout
        {
            get { return lockTimeOut; }
            set
            {
                lockTimeOut = value;
                UpdateCache("LOCK_TIMEOUT", lockTimeOut.ToString());
            }
        }

        /// <summary>
        /// Stored as its decimal text, e.g. 0 becomes "0".
        /// </summary>
        [DisplayName("QUERY_GOVERNOR_COST_LIMIT")]
        [Category("CategoryAdvanced")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_QueryGovernorCostLimitText")]
        [Persistent]
        [DefaultValue(0)]
        public int QueryGovernorCostLimit
        {
            get { return queryGovernorCostLimit; }
            set
            {
                queryGovernorCostLimit = value;
                UpdateCache("QUERY_GOVERNOR_COST_LIMIT", queryGovernorCostLimit.ToString());
            }
        }

        /// <summary>
        /// Stored as set membership in OnCache or OffCache, like the other flags in the ANSI
        /// category.
        /// </summary>
        [DisplayName("QUOTED_IDENTIFIER")]
        [Category("CategoryAnsi")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_QuotedIdentifierText")]
        [Persistent]
        [DefaultValue(true)]
        public bool QuotedIdentifier
        {
            get { return quotedIdentifier; }
            set
            {
                quotedIdentifier = value;
                UpdateBoolCache("QUOTED_IDENTIFIER", quotedIdentifier);
            }
        }

        [DisplayName("ANSI_NULL_DFLT_ON")]
        [Category("CategoryAnsi")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_AnsiNullDfltOnText")]
        [Persistent]
        [DefaultValue(true)]
        public bool AnsiNullDfltOn
        {
            get { return ansiNullDfltOn; }
            set
            {
                ansiNullDfltOn = value;
                UpdateBoolCache("ANSI_NULL_DFLT_ON", ansiNullDfltOn);
            }
        }

        [DisplayName("IMPLICIT_TRANSACTIONS")]
        [Category("CategoryAnsi")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_ImplicitTransactionsText")]
        [Persistent]
        [DefaultValue(false)]
        public bool ImplicitTransactions
        {
            get { return implicitTransactions; }
            set
            {
                implicitTransactions = value;
                UpdateBoolCache("IMPLICIT_TRANSACTIONS", implicitTransactions);
            }
        }

        [DisplayName("CURSOR_CLOSE_ON_COMMIT")]
        [Category("CategoryAnsi")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_CursorCloseOnCommitText")]
        [Persistent]
        [DefaultValue(false)]
        public bool CursorCloseOnCommit
        {
            get { return closeCursor; }
            set
            {
                closeCursor = value;
                UpdateBoolCache("CURSOR_CLOSE_ON_COMMIT", closeCursor);
            }
        }

        [DisplayName("ANSI_PADDING")]
        [Category("CategoryAnsi")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_AnsiPaddingText")]
        [Persistent]
        [DefaultValue(true)]
        public bool AnsiPadding
        {
            get { return ansiPadding; }
            set
            {
                ansiPadding = value;
                UpdateBoolCache("ANSI_PADDING", ansiPadding);
            }
        }

        [DisplayName("ANSI_WARNINGS")]
        [Category("CategoryAnsi")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_AnsiWarningsText")]
        [Persistent]
        [DefaultValue(true)]
        public bool AnsiWarnings
        {
            get { return ansiWarnings; }
            set
            {
                ansiWarnings = value;
                UpdateBoolCache("ANSI_WARNINGS", ansiWarnings);
            }
        }

        [DisplayName("ANSI_NULLS")]
        [Category("CategoryAnsi")]
        [FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_AnsiNullsText")]
        [Persistent]
        [DefaultValue(true)]
        public bool AnsiNulls
        {
            get { return ansiNulls; }
            set
            {
                ansiNulls = value;
                UpdateBoolCache("ANSI_NULLS", ansiNulls);
            }
        }

        /// <summary>
        /// The object initializer runs every setter, so the copy's caches hold all 22 properties
        /// declared here: 9 dictionary entries and 13 names split between OnCache and OffCache. The
        /// source's caches may hold fewer, because they contain only properties assigned since
        /// construction.
        /// </summary>
        public override object Clone()
        {
            return new SqlServerQueryExecOptionGroup()
            {
                AnsiNullDfltOn = AnsiNullDfltOn,
                AnsiNulls = AnsiNulls,
                AnsiPadding = AnsiPadding,
                AnsiWarnings = AnsiWarnings,
                ArithAbort = ArithAbort,
                ConcatNullYeldsNull = ConcatNullYeldsNull,
                CursorCloseOnCommit = CursorCloseOnCommit,
                DeadlockPriority = DeadlockPriority,
                FmtOnly = FmtOnly,
                ImplicitTransactions = ImplicitTransactions,
                LockTimeout = LockTimeout,
                NoCount = NoCount,
                NoExec = NoExec,
                ParseOnly = ParseOnly,
                QueryGovernorCostLimit = QueryGovernorCostLimit,
                QuotedIdentifier = QuotedIdentifier,
                RowCount = RowCount,
                ShowplanText = ShowplanText,
                StatisticsIo = StatisticsIo,
                StatisticsTime = StatisticsTime,
                TextSize = TextSize,
                TransactionIsolatonLevel = TransactionIsolatonLevel
            };
        }

        /// <summary>
        /// The indexer overwrites any earlier value, so the last assignment wins; e.g. setting
        /// RowCount to 10 then 20 leaves "20".
        /// </summary>
        private void UpdateCache(string name, string value)
        {
            OptionValuesCache[name] = value;
        }

        /// <summary>
        /// Moves the name between the two sets. Setting NoCount true, then false, ends with
        /// "NOCOUNT" only in OffCache, and repeating the same value changes nothing.
        /// </summary>
        private void UpdateBoolCache(string name, bool value)
        {
            // Picks the set that gets the name and the opposite set that must lose it.
            HashSet<string> cacheToUpdate = value == true ? OnCache : OffCache;
            HashSet<string> cacheToClear = value == true ? OffCache : OnCache;

            cacheToUpdate.Add(name);
            // Removal from the opposite set keeps a flag from being both on and off after a
            // toggle.
            cacheToClear.Remove(name);
        }
    }
}
