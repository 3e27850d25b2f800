using System;

namespace Devart.Data.PostgreSql
{
  /// <summary>The alerter's start: it listens on its connection for the channels named in AlertNames.</summary>
  internal partial class PgSqlAlerter
  {
    private void RegisterAlertNames()
    {
      if (this.Connection == null)
        throw new InvalidOperationException("The alerter's connection is not set.");
      this.Connection.GetListener().Subscribe(ConvertToCollection(AlertNames), new PoolOwner(OnNotification), new PoolScope(OnException));
      this.fActive = true;
    }

    /// <summary>Starts listening (Active = true).</summary>
    public void Start()
    {
      if (!this.fActive)
        RegisterAlertNames();
    }
  }
}
