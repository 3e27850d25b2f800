namespace VelneNo.Editor
{
  internal delegate void RenderRequestedEventHandler(object sender, RenderRequestedEventArgs e);
}
