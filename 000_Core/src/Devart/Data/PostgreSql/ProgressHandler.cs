namespace Devart.Data.PostgreSql
{
  /// <summary>Handles a dump's progress.</summary>
  internal delegate void ProgressHandler(object sender, ServerMessageArgs e);
}
