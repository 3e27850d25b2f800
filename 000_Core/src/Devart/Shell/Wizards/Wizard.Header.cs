using System.Drawing;

namespace Devart.Shell.Wizards
{
  /// <summary>The wizard's window: whether it shows the Back and Next buttons, and its header image by image id.</summary>
  public abstract partial class Wizard
  {
    /// <summary>Whether the wizard's window shows the Back and Next buttons (a one-page wizard hides them).</summary>
    protected bool needsNavigationButtons = true;

    private int headerImageId = -1;

    /// <summary>The id of the header image in the shell's images; setting it sets HeaderImage.</summary>
    public int HeaderImageId
    {
      get { return headerImageId; }
      set
      {
        headerImageId = value;
        IImageRepository images = ServiceManager.Images;
        Image image = images == null ? null : images.GetImage(value);
        if (image != null)
          HeaderImage = image;
      }
    }
  }
}
