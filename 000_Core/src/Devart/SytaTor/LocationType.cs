using System;

namespace Devart.SytaTor
{
  public enum LocationType
  {
    ProviderSpecific,
    File,
    Server
  }
}
