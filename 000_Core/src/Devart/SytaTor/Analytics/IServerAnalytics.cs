using System;

namespace Devart.SytaTor.Analytics
{
  public interface IServerAnalytics
  {
  }
}
