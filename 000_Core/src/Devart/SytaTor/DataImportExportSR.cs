namespace Devart.SytaTor
{
  /// <summary>
  /// Strings of the data import and export that no resource file holds: each property answers its own key.
  /// </summary>
  internal static partial class DataImportExportSR
  {
    public static string CannotReadOleDbProviders
    {
      get { return "CannotReadOleDbProviders"; }
    }
  }
}
