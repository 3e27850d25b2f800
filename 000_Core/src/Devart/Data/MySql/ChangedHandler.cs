namespace Devart.Data.MySql
{
  /// <summary>Tells a dependency monitor's subscriber that a watched table changed.</summary>
  internal delegate void ChangedHandler(object sender, ChangeNotificationArgs e);
}
