using System;

namespace Devart.Shell.Integration.Interfaces
{
  public class ModuleBase
  {
  }
}
