namespace VelneNo.Editor
{
  internal delegate void CustomDrawEventHandler(object sender, CustomDrawEventArgs e);
}
