/*
 * Maps image names to resource names. When Is2012 is true, the directory and extension are
 * stripped and ".2012.png" is appended. Otherwise the name is returned unchanged.
 */
using System.Globalization;
using Devart.Shell.Utils;
using System.Runtime.CompilerServices;
using System.IO;

namespace Devart.Shell.Vs
{
  class VsImageRepository : ImageRepository
  {
    private bool _Is2012;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public VsImageRepository(bool is2012)
    {
      Is2012 = is2012;
    }

    public bool Is2012
    {
      get { return _Is2012; }
      private set { _Is2012 = value; }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override string GetResourceName(string imageName)
    {
      // Path.GetFileNameWithoutExtension also removes any directory, so "icons/save.bmp" becomes
      // "save.2012.png".
      if (Is2012)
        return string.Format(CultureInfo.InvariantCulture, "{0}.2012.png", Path.GetFileNameWithoutExtension(imageName));
      return imageName;
    }
  }
}
