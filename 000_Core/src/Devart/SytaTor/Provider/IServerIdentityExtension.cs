using System;

namespace Devart.SytaTor.Provider
{
  public interface IServerIdentityExtension
  {
  }
}
