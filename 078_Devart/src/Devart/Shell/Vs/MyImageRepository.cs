/*
 * Maps image resource names for ImageRepository, switching to a .2012.png variant when aver2012 is
 * true.
 */
using System.IO;
using System.Globalization;

namespace Devart.Shell.Vs
{
  internal class MyImageRepository : Devart.Shell.Utils.ImageRepository
  {
    public MyImageRepository(bool aver2012)
    {
      Aver2012 = aver2012;
    }

    public bool Aver2012 { get; private set; }

    protected override string GetResourceName(string name)
    {
      if (this.Aver2012)
      {
        // For example "Save.bmp" becomes "Save.2012.png"; any directory part is dropped along with
        // the extension.
        string postfix = ".2012.png";
        return string.Format(CultureInfo.InvariantCulture, "{0}{1}", Path.GetFileNameWithoutExtension(name), postfix);
      }
      return name;
    }
  }
}
