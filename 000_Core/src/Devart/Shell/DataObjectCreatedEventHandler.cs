namespace Devart.Shell
{
  public delegate void DataObjectCreatedEventHandler(object sender, DataObjectCreatedArgs e);
}
