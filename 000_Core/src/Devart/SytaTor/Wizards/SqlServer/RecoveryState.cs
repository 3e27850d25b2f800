namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>The state a restore leaves the database in: online (RECOVERY), restoring (NORECOVERY) or read-only between logs (STANDBY).</summary>
  public enum RecoveryState
  {
    Recovery,
    NoRecovery,
    StandBy
  }
}
