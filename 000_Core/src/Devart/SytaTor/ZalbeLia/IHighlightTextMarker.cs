using System;

namespace Devart.SytaTor.ZalbeLia
{
  public interface IHighlightTextMarker
  {
  }
}
