using System;

namespace Devart.Shell.Repository
{
  public class ObjectViewItemNodeBase
  {
  }
}
