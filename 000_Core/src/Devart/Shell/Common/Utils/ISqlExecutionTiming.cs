using System;

namespace Devart.Shell.Common.Utils
{
  public interface ISqlExecutionTiming
  {
  }
}
