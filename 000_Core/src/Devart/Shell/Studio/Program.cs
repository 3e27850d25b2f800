using System;
using Devart.Shell;

[assembly: ProductInfo(ProductName = "sytaTor Studio", CompanyName = "Devart", ConfigFolderName = "sytaTor Studio")]

namespace Devart.Shell.Studio
{
  /// <summary>
  /// The studio's start: the product's info, the shell's parameters made from it, and the product's shell.
  /// </summary>
  internal static class Program
  {
    [STAThread]
    private static int Main()
    {
      StudioInitParameters parameters = new StudioInitParameters(new ProductInfo());
      // As StudioShell.Start does, with the product's shell: errors are reported on the way, and the exit code is Environment.ExitCode.
      try
      {
        using (ProductShell shell = new ProductShell(parameters))
          shell.Start();
      }
      catch
      { }
      return Environment.ExitCode;
    }
  }
}
