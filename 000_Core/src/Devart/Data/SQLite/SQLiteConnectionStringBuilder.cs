using System;
using System.Data.Common;

namespace Devart.Data.SQLite
{
  /// <summary>
  /// Builds and takes apart SQLite connection strings (the provider factory hands it out, and the
  /// connection uses it to change one setting of its string). Its static members turn the enum
  /// settings of SQLiteConnectionOptions into their connection-string text and back: the text is
  /// the member's name, read without regard to case; an empty value reads as the first member.
  /// </summary>
  internal class SQLiteConnectionStringBuilder : DbConnectionStringBuilder
  {
    public SQLiteConnectionStringBuilder()
    {
    }

    public SQLiteConnectionStringBuilder(string connectionString)
    {
      ConnectionString = connectionString;
    }

    private static T ConvertToEnum<T>(string value) where T : struct
    {
      if (value == null || value.Trim().Length == 0)
        return default(T);
      T result;
      string text = value.Trim();
      if (Enum.TryParse<T>(text, true, out result) && Enum.IsDefined(typeof(T), result))
        return result;
      throw new ArgumentException(text, "value");
    }

    public static EncryptionMode ConvertToEncryptionMode(string value)
    {
      return ConvertToEnum<EncryptionMode>(value);
    }

    public static string EncryptionModeToString(EncryptionMode value)
    {
      return value.ToString();
    }

    public static SQLiteSecureDelete ConvertToSecureDelete(string value)
    {
      return ConvertToEnum<SQLiteSecureDelete>(value);
    }

    public static string SecureDeleteToString(SQLiteSecureDelete value)
    {
      return value.ToString();
    }

    public static SQLiteForeignKeyConstraints ConvertToForeignKeyConstraints(string value)
    {
      return ConvertToEnum<SQLiteForeignKeyConstraints>(value);
    }

    public static string ForeignKeyConstraintsToString(SQLiteForeignKeyConstraints value)
    {
      return value.ToString();
    }

    public static JournalMode ConvertToJournalMode(string value)
    {
      return ConvertToEnum<JournalMode>(value);
    }

    public static string JournalModeToString(JournalMode value)
    {
      return value.ToString();
    }

    public static SQLiteDateFormats ConvertToSQLiteDateFormats(string value)
    {
      return ConvertToEnum<SQLiteDateFormats>(value);
    }

    public static string SQLiteDateFormatsToString(SQLiteDateFormats value)
    {
      return value.ToString();
    }

    public static TempStoreMode ConvertToTempStoreMode(string value)
    {
      return ConvertToEnum<TempStoreMode>(value);
    }

    public static string TempStoreModeToString(TempStoreMode value)
    {
      return value.ToString();
    }

    public static SynchronizationMode ConvertToSynchronizationMode(string value)
    {
      return ConvertToEnum<SynchronizationMode>(value);
    }

    public static string SynchronizationModeToString(SynchronizationMode value)
    {
      return value.ToString();
    }

    public static LockingMode ConvertToLockingMode(string value)
    {
      return ConvertToEnum<LockingMode>(value);
    }

    public static string LockingModeToString(LockingMode value)
    {
      return value.ToString();
    }

    public static AutoVacuumMode ConvertToAutoVacuumMode(string value)
    {
      return ConvertToEnum<AutoVacuumMode>(value);
    }

    public static string AutoVacuumModeToString(AutoVacuumMode value)
    {
      return value.ToString();
    }
  }
}
