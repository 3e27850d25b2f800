using System;

namespace Devart.SytaTor.ZalbeLia
{
  public class TextHighlighterBase
  {
  }
}
