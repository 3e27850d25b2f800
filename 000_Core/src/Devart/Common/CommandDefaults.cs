using System.Data;

namespace Devart.Common
{
  /// <summary>
  /// Settings a provider applies to each new command once, when the command first gets a
  /// connection (SQLiteCommand's DbConnection setter: CommandDefaults.Apply(provider's defaults, this)).
  /// A value left unset is not applied.
  /// </summary>
  internal class CommandDefaults
  {
    /// <summary>Wait time before an execution is abandoned, in seconds; null keeps the command's.</summary>
    public int? CommandTimeout { get; set; }

    /// <summary>How results are applied to the updated row; null keeps the command's.</summary>
    public UpdateRowSource? UpdatedRowSource { get; set; }

    /// <summary>Copies the set values of defaults onto command; a null defaults changes nothing.</summary>
    public static void Apply(CommandDefaults defaults, System.Data.Common.DbCommand command)
    {
      if (defaults == null || command == null)
      {
        return;
      }
      if (defaults.CommandTimeout.HasValue)
      {
        command.CommandTimeout = defaults.CommandTimeout.Value;
      }
      if (defaults.UpdatedRowSource.HasValue)
      {
        command.UpdatedRowSource = defaults.UpdatedRowSource.Value;
      }
    }
  }
}
