using System;

namespace Devart.SytaTor.Provider.Authentication
{
  public interface IAuthenticationProvider
  {
  }
}
