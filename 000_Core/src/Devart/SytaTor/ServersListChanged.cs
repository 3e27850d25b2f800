namespace Devart.SytaTor
{
  public delegate void ServersListChanged(object sender, ServersCollectionChangedEventArgs e);
}
