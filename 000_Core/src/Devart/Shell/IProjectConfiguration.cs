using System;

namespace Devart.Shell
{
  public interface IProjectConfiguration
  {
  }
}
