using System;
using Devart.Shell.Utils;

namespace Devart.Shell.Vs
{
  /// <summary>
  /// Option group for Visual Studio-specific parameters
  /// </summary>
  class VsShellOptionGroup : ShellOptionGroup
  {
    public VsShellOptionGroup() : base()
    {
      // DateTime.MinValue is the default, before any date has been stored.
      AddOption("DateToShowVsGalleryLink", DateTime.MinValue);
    }
  }
}
