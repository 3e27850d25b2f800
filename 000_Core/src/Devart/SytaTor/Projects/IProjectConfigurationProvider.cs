using System;

namespace Devart.SytaTor.Projects
{
  public interface IProjectConfigurationProvider
  {
    /// <summary>The configuration the project is built and run with (its target server and database).</summary>
    Devart.Shell.IProjectConfiguration ActiveConfiguration { get; }
  }
}
