namespace Devart.Shell.Drawing
{
  /// <summary>An image of the studio's image list, named by its index there.</summary>
  public sealed class ImageDescriptor
  {
    public ImageDescriptor(int index)
    {
      Index = index;
    }

    public int Index { get; }
  }
}
