using System;

namespace Devart
{
  public interface ICommandsIntegration
  {
  }
}
