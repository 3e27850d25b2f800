namespace Devart.SytaTor
{
  /// <summary>
  /// Handles a change of one connection of the connection service.
  /// </summary>
  public delegate void ConnectionEventHandler(object sender, IDataConnection dataConnection);
}
