using System;

namespace Devart.Shell
{
  public class CommandRouter
  {
  }
}
