using System;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;

namespace Devart.SytaTor.Vs
{
  /// <summary>
  /// The package's project type for the studio's database projects (.dbp): the IDE's solution opens a project file
  /// through it (078's VsProjectFactory), and the project it makes is a <see cref="VsDbProject"/> hierarchy over the
  /// DbProject that the shell's project service makes for the file.
  /// </summary>
  [Guid("4104594E-F5F2-477C-BBA9-B0E53729850A")]
  public sealed class VsDbProjectFactory : VsProjectFactory
  {
    private readonly IServiceProvider package;

    public VsDbProjectFactory(IServiceProvider package)
    {
      this.package = package;
    }

    public override VsProject CreateVsProject(string filename, bool load)
    {
      return new VsDbProject(package, this, filename, load);
    }
  }
}
