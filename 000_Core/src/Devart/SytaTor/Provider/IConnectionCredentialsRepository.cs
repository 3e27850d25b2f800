using System;

namespace Devart.SytaTor.Provider
{
  public interface IConnectionCredentialsRepository
  {
  }
}
