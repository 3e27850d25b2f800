namespace Devart.Data.Sugar
{
  /// <summary>Handles SugarDataAdapter's row updating event.</summary>
  internal delegate void SugarRowUpdatingEventHandler(object sender, SugarRowUpdatingEventArgs e);
}
