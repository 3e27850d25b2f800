namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A SQL Server database: its collation, compatibility level (0: not given, taken from the
  /// server's version) and default full-text language.
  /// </summary>
  public class SqlDatabaseModel : DatabaseModel
  {
    /// <summary>A model that a script reader names later (its Name is set from the script).</summary>
    public SqlDatabaseModel(ObjectModelName name, ILocation location)
      : this(name, null, location)
    {
    }

    public SqlDatabaseModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(name, parent, location)
    {
    }

    public string CollationName { get; set; }

    public int CompatibilityLevel { get; set; }

    public string DefaultFulltextLanguage { get; set; }

    public bool Containment { get; set; }

    public string DefaultLanguage { get; set; }

    public DatabaseTransactionDurability DelayedDurability { get; set; }

    public string DirectoryName { get; set; }

    public string Edition { get; set; }

    public bool ErrorBrokerConversations { get; set; }

    public bool IsAnsiNullDefault { get; set; }

    public bool IsAnsiNulls { get; set; }

    public bool IsAnsiPadding { get; set; }

    public bool IsAnsiWarnings { get; set; }

    public bool IsArithabort { get; set; }

    public bool IsAttach { get; set; }

    public bool IsAutoCleanup { get; set; }

    public bool IsAutoClose { get; set; }

    public bool IsAutoCreateStats { get; set; }

    public bool IsAutoCreateStatsInc { get; set; }

    public bool IsAutoShrink { get; set; }

    public bool IsAutoUpdateStats { get; set; }

    public bool IsAutoUpdateStatsAsync { get; set; }

    public bool IsBrokerEnabled { get; set; }

    public bool IsChangeTracking { get; set; }

    public bool IsConcatNullYieldsNull { get; set; }

    public bool IsCursorCloseOnCommit { get; set; }

    public bool IsCursorDefaultLocal { get; set; }

    public bool IsDateCorrelation { get; set; }

    public bool IsDbChaining { get; set; }

    public bool IsEmergency { get; set; }

    public bool IsRestoring { get; set; }

    public bool IsRecovering { get; set; }

    public bool IsRecoveryPending { get; set; }

    public bool IsSuspect { get; set; }

    public bool IsInStandby { get; set; }

    public System.Guid ServiceBrokerInstance { get; set; }

    public System.DateTime CreateDate { get; set; }

    public bool IsEncrypted { get; set; }

    public bool IsFulltextEnabled { get; set; }

    public bool IsHonorBrokerPriority { get; set; }

    public bool IsNewBroker { get; set; }

    public bool IsNumericRoundabort { get; set; }

    public bool IsOffline { get; set; }

    public bool IsParameterizationForced { get; set; }

    public bool IsQuotedIdentifier { get; set; }

    public bool IsReadCommitedSnapshot { get; set; }

    public bool IsReadOnly { get; set; }

    public bool IsRebuildLog { get; set; }

    public bool IsRecursiveTriggers { get; set; }

    public bool IsSnapshot { get; set; }

    public bool IsSnapshotIsolation { get; set; }

    public bool IsTrustworthy { get; set; }

    public UnitByte MaxSize { get; set; }

    public bool MemoryElevateToSnapshot { get; set; }

    public bool NestedTriggers { get; set; }

    public NonTransactedAccess NonTransactedAccess { get; set; }

    public PageVerification PageVerify { get; set; }

    public string Recovery { get; set; }

    public int RetentionPeriod { get; set; }

    public RetentionPeriodUnit RetentionPeriodUnits { get; set; }

    public string ServiceObjective { get; set; }

    public int TargetRecoveryTime { get; set; }

    public RecoveryTimeUnit TargetRecoveryTimeUnits { get; set; }

    public TransactionTerminate Terminate { get; set; }

    public int TerminateAfter { get; set; }

    public bool TransformNoiseWords { get; set; }

    public int TwoDigitYearCutoff { get; set; }

    public UserAccess UserAccess { get; set; }

    public ScopedOption<int> MaxDop { get; } = new ScopedOption<int>();

    public ScopedOption<bool> LegacyCardinalityEstimation { get; } = new ScopedOption<bool>();

    public ScopedOption<bool> ParameterSniffing { get; } = new ScopedOption<bool>();

    public ScopedOption<bool> QueryOptimizerHotfixes { get; } = new ScopedOption<bool>();

    public QueryStoreOptions QueryStore { get; } = new QueryStoreOptions();
  }
}
