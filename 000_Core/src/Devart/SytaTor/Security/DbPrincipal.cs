using System;

namespace Devart.SytaTor.Security
{
  public class DbPrincipal
  {
  }
}
