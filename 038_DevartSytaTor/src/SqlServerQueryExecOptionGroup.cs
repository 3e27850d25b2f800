/*
 * Holds SQL Server session settings for query execution as a persistent option group whose
 * properties carry SET option names as display names. Each setter stores its value and then
 * records it under that option name in one of three caches. The dictionary keeps text for valued
 * options; the two sets sort on/off flags, and a name sits in at most one of them. The caches are
 * created in the constructor before any setter can run. Clone goes through the setters, so a
 * copy's caches list every option even when the source's do not.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Devart;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
using Devart.SytaTor.Diagnostics;
using Devart.SytaTor.SqlServer;

namespace Devart.SytaTor {
	[CategoryInfo("CategoryAnsi", typeof(DbStringsRes), "QueryExecOptionsCategory_Ansi", "QueryExecOptionsCategoryDescription_Ansi", -1, 2)]
	[CategoryInfo("General", typeof(DbStringsRes), "QueryExecOptionsCategory_General", "QueryExecOptionsCategoryDescription_General", -1, 0)]
	[CategoryInfo("CategoryAdvanced", typeof(DbStringsRes), "QueryExecOptionsCategory_Advanced", "QueryExecOptionsCategoryDescription_Advanced", -1, 1)]
	[OptionGroupController(typeof(SqlServerQueryExecOptionGroupController))]
	public class SqlServerQueryExecOptionGroup : OptionGroup {
		/// <summary>
		/// Returns the live dictionary held by the group, so a holder of this reference sees later
		/// setter calls.
		/// </summary>
		public Dictionary<string, string> OptionValuesCache {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return optionValuesCache; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set { optionValuesCache = value; }
		}
		
		public HashSet<string> OnCache {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return onCache; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set { onCache = value; }
		}

		public HashSet<string> OffCache {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return offCache; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set { offCache = value; }
		}
		
		/// <summary>
		/// Backing storage for the three cache properties. The setters only add or overwrite
		/// entries and never remove them from the dictionary; a flag name moves between the two
		/// sets but stays in one of them once set.
		/// </summary>
		public Dictionary<string, string> optionValuesCache;
		public HashSet<string> onCache;
		public HashSet<string> offCache;

		/// <summary>
		/// The caches must exist before any property is assigned, because every setter writes into
		/// them. A freshly built group has empty caches, since the backing fields start at their
		/// DefaultValue without a setter, and no setter has run yet.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlServerQueryExecOptionGroup() {
			OptionValuesCache = new Dictionary<string, string>();
			OnCache = new HashSet<string>();
			OffCache = new HashSet<string>();
		}

		[DefaultValue(0)]
		[Category("General")]
		[DisplayName("ROWCOUNT")]
		
		[Persistent]
		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_RowCountText")]
		public int RowCount {
			// Stores the value as decimal text, for example 500 becomes "500" under the key
			// "ROWCOUNT".
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return rowCount; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				rowCount = value; 
				UpdateCache("ROWCOUNT", rowCount.ToString());
			}
		}
		private int rowCount;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_TextSizeText")]
		[Persistent]
		[DisplayName("TEXTSIZE")]
		[Category("General")]
		[DefaultValue(Int32.MaxValue)]
		public int TextSize {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return textSize; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				textSize = value; 
				UpdateCache("TEXTSIZE", textSize.ToString());
			}
		}
		/// <summary>
		/// The field starts at Int32.MaxValue to match its DefaultValue. Because that initialiser
		/// bypasses the setter, "TEXTSIZE" is absent from the dictionary until the property is
		/// assigned, and then holds "2147483647" for the default.
		/// </summary>
		private int textSize = Int32.MaxValue;

		[Persistent]
		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_NoCountText")]
		[DefaultValue(false)]
		[DisplayName("NOCOUNT")]
		[Category("CategoryAdvanced")]
		public bool NoCount {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return noCount; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { 
				noCount = value;
				// Setting true puts "NOCOUNT" into OnCache and takes it out of OffCache; setting
				// false does the reverse.
				UpdateBoolCache("NOCOUNT", noCount);
			}
		}
		private bool noCount;

		[DisplayName("NOEXEC")]
		[Persistent]
		[DefaultValue(false)]
		[Category("CategoryAdvanced")]
		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_NoExecText")]
		public bool NoExec {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return noExec; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { 
				noExec = value;
				UpdateBoolCache("NOEXEC", noExec);
			}
		}
		private bool noExec;

		[DisplayName("PARSEONLY")]
		[Category("CategoryAdvanced")]
		[DefaultValue(false)]
		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_ParseOnlyText")]
		[Persistent]
		public bool ParseOnly {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return parseOnly; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { 
				parseOnly = value;
				UpdateBoolCache("PARSEONLY", parseOnly);
			}
		}
		private bool parseOnly;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_FmtOnlyText")]
		[DefaultValue(false)]
		[Persistent]
		[DisplayName("FMTONLY")]
		[Category("CategoryAdvanced")]
		public bool FmtOnly {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return fmtOnly; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { 
				fmtOnly = value;
				UpdateBoolCache("FMTONLY", fmtOnly);
			}
		}
		private bool fmtOnly;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_ConcatNullYeldsNullText")]
		[DefaultValue(true)]
		[DisplayName("CONCAT_NULL_YIELDS_NULL")]
		[Persistent]
		[Category("CategoryAdvanced")]
		public bool ConcatNullYeldsNull {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return concatNyn; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { 
				concatNyn = value;
				UpdateBoolCache("CONCAT_NULL_YIELDS_NULL", concatNyn);
			}
		}
		/// <summary>
		/// The initialiser makes the flag true without touching the caches, so the name appears in
		/// neither set until the setter runs.
		/// </summary>
		private bool concatNyn = true;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_ArithAbortText")]
		[Persistent]
		[DisplayName("ARITHABORT")]
		[Category("CategoryAdvanced")]
		[DefaultValue(true)]
		public bool ArithAbort {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return arithAbort; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { 
				arithAbort = value;
				UpdateBoolCache("ARITHABORT", arithAbort);
			}
		}
		private bool arithAbort = true;

		[Category("CategoryAdvanced")]
		[DisplayName("SHOWPLAN_TEXT")]
		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_ShowplanTextText")]
		[Persistent]
		[DefaultValue(false)]
		public bool ShowplanText {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return showplanText; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { 
				showplanText = value;
				// Unlike the plain flags, this one goes into the value dictionary as on/off text
				// from the helper, so it is read with the valued options rather than with OnCache
				// or OffCache.
				UpdateCache("SHOWPLAN_TEXT", SqlServerQueryExecOptionGroupHelper.GetOnOffText(showplanText));
			}
		}
		private bool showplanText;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_StatisticsTimeText")]
		[Persistent]
		[DisplayName("STATISTICS TIME")]
		[DefaultValue(false)]
		[Category("CategoryAdvanced")]
		public bool StatisticsTime {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return statisticsTime; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { 
				statisticsTime = value;
				// Like SHOWPLAN_TEXT, stored as on/off text in the dictionary under a key
				// containing a space.
				UpdateCache("STATISTICS TIME", SqlServerQueryExecOptionGroupHelper.GetOnOffText(statisticsTime));
			}
		}
		private bool statisticsTime;

		[Persistent]
		[DisplayName("STATISTICS IO")]
		[Category("CategoryAdvanced")]
		[DefaultValue(false)]
		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_StatisticsIoText")]
		public bool StatisticsIo {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return statisticsIo; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { 
				statisticsIo = value;
				// Stored the same way as STATISTICS TIME.
				UpdateCache("STATISTICS IO", SqlServerQueryExecOptionGroupHelper.GetOnOffText(statisticsIo));
			}
		}
		private bool statisticsIo;

		[DefaultValue(TransactionIsolationLevel.ReadCommitted)]
		[DisplayName("TRANSACTION ISOLATION LEVEL")]
		[Category("CategoryAdvanced")]
		[Persistent]
		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_TransactionIsolatonLevelText")]
		public TransactionIsolationLevel TransactionIsolatonLevel {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return transactionIsolatonLevel; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { 
				transactionIsolatonLevel = value;
				// The helper turns the enum member into the text kept in the dictionary.
				UpdateCache("TRANSACTION ISOLATION LEVEL", SqlServerQueryExecOptionGroupHelper.GetStringValue(transactionIsolatonLevel));
			}
		}
		private TransactionIsolationLevel transactionIsolatonLevel;


		[DefaultValue(DeadlockPriority.Normal)]
		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_DeadlockProrityText")]
		[Persistent]
		[DisplayName("DEADLOCK_PRIORITY")]
		[Category("CategoryAdvanced")]
		public DeadlockPriority DeadlockPriority {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return deadlockPriority; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { 
				deadlockPriority = value;
				// The enum member name is upper-cased, so Normal is cached as "NORMAL".
				UpdateCache("DEADLOCK_PRIORITY", deadlockPriority.ToString().ToUpper());
			}
		}
		private DeadlockPriority deadlockPriority = DeadlockPriority.Normal;
		
		[DisplayName("LOCK_TIMEOUT")]
		[DefaultValue(-1)]
		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_LockTimeoutText")]
		[Category("CategoryAdvanced")]
		[Persistent]
		public int LockTimeout {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return lockTimeOut; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { 
				lockTimeOut = value;
				// The value is cached as signed text, so the default -1 becomes "-1".
				UpdateCache("LOCK_TIMEOUT", lockTimeOut.ToString());
			}
		}

		
		private int lockTimeOut = -1;
		
		[DefaultValue(0)]
		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_QueryGovernorCostLimitText")]
		[Category("CategoryAdvanced")]
		[Persistent]
		[DisplayName("QUERY_GOVERNOR_COST_LIMIT")]		
		public int QueryGovernorCostLimit {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return queryGovernorCostLimit; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { 
				queryGovernorCostLimit = value;
				// Zero is cached as "0" like any other value.
				UpdateCache("QUERY_GOVERNOR_COST_LIMIT", queryGovernorCostLimit.ToString());
			}
		}
		private int queryGovernorCostLimit;
		
		
		
		
		[DefaultValue(true)]
		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_QuotedIdentifierText")]
		[Category("CategoryAnsi")]
		[DisplayName("QUOTED_IDENTIFIER")]
		[Persistent]
		public bool QuotedIdentifier {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return quotedIdentifier; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { 
				quotedIdentifier = value;
				// First of the flags in the ANSI category; it keeps the same on/off set rule as
				// the advanced flags.
				UpdateBoolCache("QUOTED_IDENTIFIER", quotedIdentifier);
			}
		}
		private bool quotedIdentifier = true;

		[Persistent]
		[DisplayName("ANSI_NULL_DFLT_ON")]
		[Category("CategoryAnsi")]
		[DefaultValue(true)]
		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_AnsiNullDfltOnText")]
		public bool AnsiNullDfltOn {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ansiNullDfltOn; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { 
				ansiNullDfltOn = value;
				UpdateBoolCache("ANSI_NULL_DFLT_ON", ansiNullDfltOn);
			}
		}
		private bool ansiNullDfltOn = true;

		[DefaultValue(false)]
		[Category("CategoryAnsi")]
		[Persistent]
		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_ImplicitTransactionsText")]
		[DisplayName("IMPLICIT_TRANSACTIONS")]
		public bool ImplicitTransactions {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return implicitTransactions; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { 
				implicitTransactions = value;
				UpdateBoolCache("IMPLICIT_TRANSACTIONS", implicitTransactions);
			}
		}
		private bool implicitTransactions;

		[Category("CategoryAnsi")]
		[Persistent]
		[DefaultValue(false)]
		[DisplayName("CURSOR_CLOSE_ON_COMMIT")]
		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_CursorCloseOnCommitText")]
		public bool CursorCloseOnCommit {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return closeCursor; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { 
				closeCursor = value;
				UpdateBoolCache("CURSOR_CLOSE_ON_COMMIT", closeCursor);
			}
		}
		private bool closeCursor;

		[DisplayName("ANSI_PADDING")]
		[Category("CategoryAnsi")]
		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_AnsiPaddingText")]
		[Persistent]
		[DefaultValue(true)]
		public bool AnsiPadding {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ansiPadding; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { 
				ansiPadding = value;
				UpdateBoolCache("ANSI_PADDING", ansiPadding);
			}
		}
		private bool ansiPadding = true;

		[Persistent]
		[DefaultValue(true)]
		[DisplayName("ANSI_WARNINGS")]
		[Category("CategoryAnsi")]
		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_AnsiWarningsText")]
		public bool AnsiWarnings {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ansiWarnings; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { 
				ansiWarnings = value;
				UpdateBoolCache("ANSI_WARNINGS", ansiWarnings);
			}
		}
		private bool ansiWarnings = true;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_AnsiNullsText")]
		[DisplayName("ANSI_NULLS")]
		[DefaultValue(true)]
		[Persistent]
		[Category("CategoryAnsi")]
		public bool AnsiNulls {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ansiNulls; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { 
				ansiNulls = value;
				UpdateBoolCache("ANSI_NULLS", ansiNulls);
			}
		}
		private bool ansiNulls = true;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object Clone() {
			return new SqlServerQueryExecOptionGroup { 
				AnsiNullDfltOn = this.AnsiNullDfltOn, 
				AnsiNulls = this.AnsiNulls, 
				AnsiPadding = this.AnsiPadding, 
				AnsiWarnings = this.AnsiWarnings, 
				ArithAbort = this.ArithAbort, 
				ConcatNullYeldsNull = this.ConcatNullYeldsNull, 
				FmtOnly = this.FmtOnly, 
				CursorCloseOnCommit = this.CursorCloseOnCommit, 
				DeadlockPriority = this.DeadlockPriority, 
				ImplicitTransactions = this.ImplicitTransactions, 
				LockTimeout = this.LockTimeout, 
				NoCount = this.NoCount, 
				NoExec = this.NoExec, 
				ParseOnly = this.ParseOnly, 
				QueryGovernorCostLimit = this.QueryGovernorCostLimit, 
				QuotedIdentifier = this.QuotedIdentifier, 
				RowCount = this.RowCount, 
				ShowplanText = this.ShowplanText, 
				StatisticsIo = this.StatisticsIo, 
				StatisticsTime = this.StatisticsTime, 
				TextSize = this.TextSize,
				TransactionIsolatonLevel = this.TransactionIsolatonLevel
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateCache(string name, string value) {
			// The indexer adds the key or replaces its old text, so the latest assignment wins.
			OptionValuesCache[name] = value.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateBoolCache(string name, bool value) {
			// Chooses the set that should hold the name and the one that must not, based on the
			// flag.
			HashSet<string> valueSet, otherSet;
			if (value) {
				valueSet = OnCache;
				otherSet = OffCache;
			} else {
				valueSet = OffCache;
				otherSet = OnCache;
			}
			// Adding a name already present and removing an absent one both do nothing. Example:
			// AnsiNulls set to false, then true: first "ANSI_NULLS" goes into OffCache, then it
			// moves to OnCache and leaves OffCache.
			valueSet.Add(name);
			otherSet.Remove(name);
		}
	}
}
