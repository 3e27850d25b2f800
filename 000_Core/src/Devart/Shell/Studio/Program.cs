using System;
using Devart.Shell;

[assembly: ProductInfo(ProductName = "sytaTor Studio", CompanyName = "Devart", ConfigFolderName = "sytaTor Studio")]

namespace Devart.Shell.Studio
{
  /// <summary>
  /// The studio's start: the product's info, the shell's parameters made from it, and the shell.
  /// </summary>
  internal static class Program
  {
    [STAThread]
    private static int Main()
    {
      StudioShell.Start(new StudioInitParameters(new ProductInfo()));
      return Environment.ExitCode;
    }
  }
}
