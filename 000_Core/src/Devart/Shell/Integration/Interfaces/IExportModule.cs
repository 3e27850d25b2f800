using System;

namespace Devart.Shell.Integration.Interfaces
{
  public interface IExportModule
  {
  }
}
