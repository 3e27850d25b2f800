namespace Devart.Shell.Wizards
{
  internal delegate void ItemClickedHandler(object sender, int itemIndex);
}
