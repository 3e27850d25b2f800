using System;

namespace Devart.SytaTor.Projects
{
  public interface IProjectConfigurationProvider
  {
  }
}
