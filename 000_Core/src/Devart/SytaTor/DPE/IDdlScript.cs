using System;

namespace Devart.SytaTor.DPE
{
  public interface IDdlScript
  {
  }
}
