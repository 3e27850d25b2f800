namespace Devart.SytaTor
{
  public delegate void MonitorEventHandler(object sender, MonitorEventArgs e);
}
