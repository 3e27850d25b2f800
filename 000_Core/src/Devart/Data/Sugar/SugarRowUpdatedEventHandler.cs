namespace Devart.Data.Sugar
{
  /// <summary>Handles SugarDataAdapter's row updated event.</summary>
  internal delegate void SugarRowUpdatedEventHandler(object sender, SugarRowUpdatedEventArgs e);
}
