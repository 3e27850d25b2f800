using System;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>Reads the words of SQL Server's database options into their values (case is ignored).</summary>
  public static class ParseUtils
  {
    public static NonTransactedAccess ParseNonTransactedAccess(string value)
    {
      switch (Normalize(value))
      {
        case "READ_ONLY": return NonTransactedAccess.ReadOnly;
        case "FULL": return NonTransactedAccess.Full;
        default: return NonTransactedAccess.Off;
      }
    }

    public static RetentionPeriodUnit ParseRetentionPeriodUnits(string value)
    {
      switch (Normalize(value))
      {
        case "MINUTE":
        case "MINUTES": return RetentionPeriodUnit.Minutes;
        case "HOUR":
        case "HOURS": return RetentionPeriodUnit.Hours;
        default: return RetentionPeriodUnit.Days;
      }
    }

    public static UserAccess ParseUserAccess(string value)
    {
      switch (Normalize(value))
      {
        case "SINGLE_USER": return UserAccess.SingleUser;
        case "RESTRICTED_USER": return UserAccess.RestrictedUser;
        default: return UserAccess.MultiUser;
      }
    }

    public static PageVerification ParsePageVerify(string value)
    {
      switch (Normalize(value))
      {
        case "CHECKSUM": return PageVerification.Checksum;
        case "TORN_PAGE_DETECTION": return PageVerification.TornPageDetection;
        default: return PageVerification.None;
      }
    }

    public static QueryStoreOperationMode ParseOperationMode(string value)
    {
      return Normalize(value) == "READ_ONLY" ? QueryStoreOperationMode.ReadOnly : QueryStoreOperationMode.ReadWrite;
    }

    public static QueryStoreSizeBasedCleanupMode ParseSizeBasedCleanup(string value)
    {
      return Normalize(value) == "OFF" ? QueryStoreSizeBasedCleanupMode.Off : QueryStoreSizeBasedCleanupMode.Auto;
    }

    public static QueryStoreCaptureMode ParseQueryCaptureMode(string value)
    {
      switch (Normalize(value))
      {
        case "AUTO": return QueryStoreCaptureMode.Auto;
        case "NONE": return QueryStoreCaptureMode.None;
        default: return QueryStoreCaptureMode.All;
      }
    }

    private static string Normalize(string value)
    {
      return (value ?? string.Empty).Trim().ToUpperInvariant();
    }
  }
}
