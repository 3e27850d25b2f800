using System;

namespace Devart.Shell.Controls
{
  public class ModulesUnloadingEventArgs : EventArgs
  {
  }
}
