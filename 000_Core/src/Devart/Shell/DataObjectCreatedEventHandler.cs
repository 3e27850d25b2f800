namespace Devart.Shell
{
  public delegate void DataObjectCreatedEventHandler(IHierarchy sender, DataObjectCreatedArgs e);
}
