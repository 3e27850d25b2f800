namespace Devart.SytaTor
{
  /// <summary>
  /// The studio's UI strings that 043's UISR does not hold (044's connection list uses them), whose resources were
  /// not shipped: each property answers its own key, the same each time.
  /// </summary>
  internal partial class UISR
  {
    internal static string ConnectionComboBox_ChooseConnection
    {
      get { return "ConnectionComboBox_ChooseConnection"; }
    }
  }
}
