/*
 * Pairs an option profile with a clone that receives every edit made through FilePath and
 * ProfileName, so IsChanged can compare the two while the original stays untouched.
 */
using Devart.Shell;

namespace Devart.SytaTor.Controls
{
  public class ProfileItem
  {
    public ProfileItem(IOptionProfile originalProfile)
    {
      OriginalProfile = originalProfile;
      ModifiedProfile = (IOptionProfile)originalProfile.Clone();
    }

    public string FilePath
    {
      get { return ModifiedProfile.FilePath; }
      set { ModifiedProfile.FilePath = value; }
    }

    public bool IsChanged
    {
      // A null original counts as changed.
      get { return OriginalProfile == null || !OriginalProfile.IsOptionsEqual(ModifiedProfile); }
    }

    public bool IsSystem
    {
      get { return OriginalProfile != null && OriginalProfile.IsInvisible.HasValue; }
    }

    public IOptionProfile ModifiedProfile { get; private set; }

    public IOptionProfile OriginalProfile { get; private set; }

    public string ProfileName
    {
      get { return ModifiedProfile.ProfileName; }
      set { ModifiedProfile.ProfileName = value; }
    }

    public ProfileStatus Status
    {
      get { return ModifiedProfile.Status; }
    }

    public bool Visible
    {
      // A null IsInvisible counts as visible.
      get { return !ModifiedProfile.IsInvisible ?? true; }
    }
  }
}
