namespace Devart.Data.Oracle
{
  /// <summary>
  /// The start of 097's OracleDbLoader (DataLoader.PrepareInsert, which no file holds for it; written from
  /// its callers): DataLoader prepares on a load's first value; the loader chooses its strategy once
  /// (SelectCore), registers with its connection (which CloseCommand checks), has the strategy check its
  /// columns (ValidateColumns lists every unsupported one) and marks the load started, so that CloseCommand
  /// commits it once.
  /// </summary>
  internal partial class OracleDbLoader
  {
    public override void PrepareInsert()
    {
      SelectCore();
      RegisterWithConnection();
      core.ValidateColumns();
      IsCoreStarted = true;
    }
  }
}
