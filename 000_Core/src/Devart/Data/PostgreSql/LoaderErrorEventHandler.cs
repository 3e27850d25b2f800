namespace Devart.Data.PostgreSql
{
  /// <summary>Handles a loader's error while it sends rows (the handler may mark it handled).</summary>
  internal delegate void LoaderErrorEventHandler(object sender, LoaderErrorEventArgs e);
}
