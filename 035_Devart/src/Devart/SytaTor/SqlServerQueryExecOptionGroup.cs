/*
 * Holds SQL Server session options for query execution as properties grouped into General,
 * Advanced and ANSI categories. Each time a property setter runs, it also copies the option into
 * lookup caches. Numeric options, enum options and three on/off options are stored as text in
 * OptionValuesCache, keyed by the same string used as the display name. The other boolean options
 * are tracked only by whether their name is in OnCache or OffCache. Every setter stores its field
 * and then calls one of the two private helpers at the end of the class. Field initializers bypass
 * the setters, so an option appears in the caches only after its setter has run, for example
 * through Clone.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;
using System.ComponentModel;
using System.ComponentModel.Design;
using Devart.SytaTor.SqlServer;
using Devart.SqlPlus.Parser;
using Devart.SqlBackupReader;
using Devart.Shell;
using Devart.Shell.Data;
using Devart.Shell.Settings;
using Devart.Shell.UI;
using Devart.Shell.Resources;
using Devart.SytaTor.DbObjects.Parser.SqlServer;
using Devart.Shell.UI.Docking;
using Devart.Shell.Utils;
using Devart.Shell.Controls.Commands;
using Devart.Shell.Utils.Planning;
using Devart.SytaTor.Resources;
using Devart.SytaTor.UI;
using Devart.SytaTor.Options;
using Devart.Shell.Editor;

namespace Devart.SytaTor
{
	/// <summary>
	/// The first argument of each CategoryInfo is the same key string that the properties below
	/// pass to their Category attribute, and the resource names are looked up in DbStringsRes.
	/// </summary>
	[CategoryInfo("General", typeof(DbStringsRes), "QueryExecOptionsCategory_General", "QueryExecOptionsCategoryDescription_General", -1, 0)]
	[CategoryInfo("CategoryAdvanced", typeof(DbStringsRes), "QueryExecOptionsCategory_Advanced", "QueryExecOptionsCategoryDescription_Advanced", -1, 1)]
	[CategoryInfo("CategoryAnsi", typeof(DbStringsRes), "QueryExecOptionsCategory_Ansi", "QueryExecOptionsCategoryDescription_Ansi", -1, 2)]
	[OptionGroupController(typeof(SqlServerQueryExecOptionGroupController))]
	public class SqlServerQueryExecOptionGroup : OptionGroup
	{
		/// <summary>
		/// Maps an option key such as "ROWCOUNT" or "DEADLOCK_PRIORITY" to the text last written
		/// for it by UpdateCache; a key is present only after its setter has run at least once.
		/// </summary>
		public Dictionary<string, string> optionValuesCache;
		/// <summary>
		/// Names of boolean options whose last assigned value was true; each UpdateBoolCache call
		/// leaves a name in this set or in offCache, never in both.
		/// </summary>
		public HashSet<string> onCache;
		public HashSet<string> offCache;

		public Dictionary<string, string> OptionValuesCache
		{
			get => optionValuesCache;
			private set => optionValuesCache = value;
		}

		public HashSet<string> OnCache
		{
			get => onCache;
			private set => onCache = value;
		}

		public HashSet<string> OffCache
		{
			get => offCache;
			private set => offCache = value;
		}

		/// <summary>
		/// The three collections are created here so that any later setter call has somewhere to
		/// write; the backing-field initializers do not go through the setters, so the caches are
		/// still empty when construction ends.
		/// </summary>
		public SqlServerQueryExecOptionGroup()
		{
			OptionValuesCache = new Dictionary<string, string>();
			OnCache = new HashSet<string>();
			OffCache = new HashSet<string>();
		}
		
		/// <summary>
		/// Cached as the decimal text of the value, so the default 0 becomes "0" once the setter is
		/// called.
		/// </summary>
		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_RowCountText")]
		[DefaultValue(0)]
		[DisplayName("ROWCOUNT")]
		[Category("General")]
		[Persistent]
		public int RowCount
		{
			get => rowCount;
			set
			{
				rowCount = value;
				UpdateCache("ROWCOUNT", rowCount.ToString());
			}
		}

		private int rowCount = 0;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_TextSizeText")]
		[DefaultValue(2147483647)]
		[DisplayName("TEXTSIZE")]
		[Category("General")]
		[Persistent]
		public int TextSize
		{
			get => textSize;
			set
			{
				textSize = value;
				UpdateCache("TEXTSIZE", textSize.ToString());
			}
		}

		/// <summary>
		/// 2147483647 is int.MaxValue, the same number given in the DefaultValue attribute above.
		/// </summary>
		private int textSize = 2147483647;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_NoCountText")]
		[DefaultValue(false)]
		[DisplayName("NOCOUNT")]
		[Category("CategoryAdvanced")]
		[Persistent]
		public bool NoCount
		{
			get => noCount;
			set
			{
				noCount = value;
				// Plain boolean options like this one go through UpdateBoolCache, so this setter
				// writes nothing to OptionValuesCache.
				UpdateBoolCache("NOCOUNT", noCount);
			}
		}

		private bool noCount = false;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_NoExecText")]
		[DefaultValue(false)]
		[DisplayName("NOEXEC")]
		[Category("CategoryAdvanced")]
		[Persistent]
		public bool NoExec
		{
			get => noExec;
			set
			{
				noExec = value;
				UpdateBoolCache("NOEXEC", noExec);
			}
		}

		private bool noExec = false;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_ParseOnlyText")]
		[DefaultValue(false)]
		[DisplayName("PARSEONLY")]
		[Category("CategoryAdvanced")]
		[Persistent]
		public bool ParseOnly
		{
			get => parseOnly;
			set
			{
				parseOnly = value;
				UpdateBoolCache("PARSEONLY", parseOnly);
			}
		}

		private bool parseOnly = false;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_ConcatNullYeldsNullText")]
		[DefaultValue(true)]
		[DisplayName("CONCAT_NULL_YIELDS_NULL")]
		[Category("CategoryAdvanced")]
		[Persistent]
		public bool ConcatNullYeldsNull
		{
			get => concatNyn;
			set
			{
				concatNyn = value;
				UpdateBoolCache("CONCAT_NULL_YIELDS_NULL", concatNyn);
			}
		}

		private bool concatNyn = true;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_ArithAbortText")]
		[DefaultValue(true)]
		[DisplayName("ARITHABORT")]
		[Category("CategoryAdvanced")]
		[Persistent]
		public bool ArithAbort
		{
			get => arithAbort;
			set
			{
				arithAbort = value;
				UpdateBoolCache("ARITHABORT", arithAbort);
			}
		}

		private bool arithAbort = true;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_ShowplanTextText")]
		[DefaultValue(false)]
		[DisplayName("SHOWPLAN_TEXT")]
		[Category("CategoryAdvanced")]
		[Persistent]
		public bool ShowplanText
		{
			get => showplanText;
			set
			{
				showplanText = value;
				// Unlike the other booleans, SHOWPLAN_TEXT and the two STATISTICS options are
				// stored as text in OptionValuesCache via the helper's on/off conversion, so they
				// never enter OnCache or OffCache.
				UpdateCache("SHOWPLAN_TEXT", SqlServerQueryExecOptionGroupHelper.GetOnOffText(showplanText));
			}
		}

		private bool showplanText = false;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_StatisticsTimeText")]
		[DefaultValue(false)]
		[DisplayName("STATISTICS TIME")]
		[Category("CategoryAdvanced")]
		[Persistent]
		public bool StatisticsTime
		{
			get => statisticsTime;
			set
			{
				statisticsTime = value;
				UpdateCache("STATISTICS TIME", SqlServerQueryExecOptionGroupHelper.GetOnOffText(statisticsTime));
			}
		}

		private bool statisticsTime = false;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_StatisticsIoText")]
		[DefaultValue(false)]
		[DisplayName("STATISTICS IO")]
		[Category("CategoryAdvanced")]
		[Persistent]
		public bool StatisticsIo
		{
			get => statisticsIo;
			set
			{
				statisticsIo = value;
				UpdateCache("STATISTICS IO", SqlServerQueryExecOptionGroupHelper.GetOnOffText(statisticsIo));
			}
		}

		private bool statisticsIo = false;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_TransactionIsolatonLevelText")]
		[DefaultValue(TransactionIsolationLevel.ReadCommitted)]
		[DisplayName("TRANSACTION ISOLATION LEVEL")]
		[Category("CategoryAdvanced")]
		[Persistent]
		public TransactionIsolationLevel TransactionIsolatonLevel
		{
			get => transactionIsolatonLevel;
			set
			{
				transactionIsolatonLevel = value;
				// The helper turns the enum into its text form before caching, whereas
				// DeadlockPriority caches its own enum name directly.
				UpdateCache("TRANSACTION ISOLATION LEVEL", SqlServerQueryExecOptionGroupHelper.GetStringValue(transactionIsolatonLevel));
			}
		}

		/// <summary>
		/// With no initializer this field starts at the enum's zero value, and its cache entry
		/// appears only when the setter is called.
		/// </summary>
		private TransactionIsolationLevel transactionIsolatonLevel;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_DeadlockProrityText")]
		[DefaultValue(DeadlockPriority.Normal)]
		[DisplayName("DEADLOCK_PRIORITY")]
		[Category("CategoryAdvanced")]
		[Persistent]
		public DeadlockPriority DeadlockPriority
		{
			get => deadlockPriority;
			set
			{
				deadlockPriority = value;
				// Cached as the upper-cased enum member name, for example DeadlockPriority.Normal
				// is stored as "NORMAL".
				UpdateCache("DEADLOCK_PRIORITY", deadlockPriority.ToString().ToUpper());
			}
		}

		private DeadlockPriority deadlockPriority = DeadlockPriority.Normal;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_LockTimeoutText")]
		[DefaultValue(-1)]
		[DisplayName("LOCK_TIMEOUT")]
		[Category("CategoryAdvanced")]
		[Persistent]
		public int LockTimeout
		{
			get => lockTimeOut;
			set
			{
				lockTimeOut = value;
				// The default -1 is cached as "-1", formatted by int.ToString with the current
				// culture.
				UpdateCache("LOCK_TIMEOUT", lockTimeOut.ToString());
			}
		}

		private int lockTimeOut = -1;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_QueryGovernorCostLimitText")]
		[DefaultValue(0)]
		[DisplayName("QUERY_GOVERNOR_COST_LIMIT")]
		[Category("CategoryAdvanced")]
		[Persistent]
		public int QueryGovernorCostLimit
		{
			get => queryGovernorCostLimit;
			set
			{
				queryGovernorCostLimit = value;
				UpdateCache("QUERY_GOVERNOR_COST_LIMIT", queryGovernorCostLimit.ToString());
			}
		}

		private int queryGovernorCostLimit = 0;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_QuotedIdentifierText")]
		[DefaultValue(true)]
		[DisplayName("QUOTED_IDENTIFIER")]
		[Category("CategoryAnsi")]
		[Persistent]
		public bool QuotedIdentifier
		{
			get => quotedIdentifier;
			set
			{
				quotedIdentifier = value;
				UpdateBoolCache("QUOTED_IDENTIFIER", quotedIdentifier);
			}
		}

		private bool quotedIdentifier = true;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_AnsiNullDfltOnText")]
		[DefaultValue(true)]
		[DisplayName("ANSI_NULL_DFLT_ON")]
		[Category("CategoryAnsi")]
		[Persistent]
		public bool AnsiNullDfltOn
		{
			get => ansiNullDfltOn;
			set
			{
				ansiNullDfltOn = value;
				UpdateBoolCache("ANSI_NULL_DFLT_ON", ansiNullDfltOn);
			}
		}

		private bool ansiNullDfltOn = true;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_ImplicitTransactionsText")]
		[DefaultValue(false)]
		[DisplayName("IMPLICIT_TRANSACTIONS")]
		[Category("CategoryAnsi")]
		[Persistent]
		public bool ImplicitTransactions
		{
			get => implicitTransactions;
			set
			{
				implicitTransactions = value;
				UpdateBoolCache("IMPLICIT_TRANSACTIONS", implicitTransactions);
			}
		}

		private bool implicitTransactions = false;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_CursorCloseOnCommitText")]
		[DefaultValue(false)]
		[DisplayName("CURSOR_CLOSE_ON_COMMIT")]
		[Category("CategoryAnsi")]
		[Persistent]
		public bool CursorCloseOnCommit
		{
			get => closeCursor;
			set
			{
				closeCursor = value;
				UpdateBoolCache("CURSOR_CLOSE_ON_COMMIT", closeCursor);
			}
		}

		private bool closeCursor = false;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_AnsiPaddingText")]
		[DefaultValue(true)]
		[DisplayName("ANSI_PADDING")]
		[Category("CategoryAnsi")]
		[Persistent]
		public bool AnsiPadding
		{
			get => ansiPadding;
			set
			{
				ansiPadding = value;
				UpdateBoolCache("ANSI_PADDING", ansiPadding);
			}
		}

		private bool ansiPadding = true;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_AnsiWarningsText")]
		[DefaultValue(true)]
		[DisplayName("ANSI_WARNINGS")]
		[Category("CategoryAnsi")]
		[Persistent]
		public bool AnsiWarnings
		{
			get => ansiWarnings;
			set
			{
				ansiWarnings = value;
				UpdateBoolCache("ANSI_WARNINGS", ansiWarnings);
			}
		}

		private bool ansiWarnings = true;

		[FullDescription(typeof(MsSqlSR), "QueryExecOptionDescription_AnsiNullsText")]
		[DefaultValue(true)]
		[DisplayName("ANSI_NULLS")]
		[Category("CategoryAnsi")]
		[Persistent]
		public bool AnsiNulls
		{
			get => ansiNulls;
			set
			{
				ansiNulls = value;
				UpdateBoolCache("ANSI_NULLS", ansiNulls);
			}
		}

		private bool ansiNulls = true;

		/// <summary>
		/// Builds the copy through the public setters rather than by copying fields, so all 21
		/// options are assigned and the copy fills its own three caches instead of sharing the
		/// original's collections. A newly added option property must also be listed here, or the
		/// copy keeps that option's field default and has no cache entry for it.
		/// </summary>
		public override object Clone()
		{
			return new SqlServerQueryExecOptionGroup
			{
				AnsiNullDfltOn = this.AnsiNullDfltOn,
				AnsiNulls = this.AnsiNulls,
				AnsiPadding = this.AnsiPadding,
				AnsiWarnings = this.AnsiWarnings,
				ArithAbort = this.ArithAbort,
				ConcatNullYeldsNull = this.ConcatNullYeldsNull,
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

		/// <summary>
		/// Stores or overwrites the text for a key. Repeated calls keep only the latest value, so
		/// RowCount = 5 followed by RowCount = 10 leaves "ROWCOUNT" mapped to "10".
		/// </summary>
		private void UpdateCache(string name, string value)
		{
			// A null value throws NullReferenceException here because ToString is called on it
			// before the assignment.
			OptionValuesCache[name] = value.ToString();
		}

		/// <summary>
		/// Moves a boolean option's name into the set that matches its value and out of the
		/// opposite set.
		/// </summary>
		private void UpdateBoolCache(string name, bool value)
		{
			// Picking both sets from the value keeps one code path for both directions. For
			// example, NoCount = true puts "NOCOUNT" in OnCache, and a later NoCount = false adds
			// it to OffCache and removes it from OnCache.
			HashSet<string> on = value ? OnCache : OffCache;
			HashSet<string> off = value ? OffCache : OnCache;
			// Adding a name that is already present and removing one that is absent both do
			// nothing, so assigning the same value again leaves both sets unchanged.
			on.Add(name);
			off.Remove(name);
		}
	}
}
