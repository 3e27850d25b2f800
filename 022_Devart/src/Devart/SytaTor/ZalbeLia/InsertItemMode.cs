/*
 * Ways a completion item can be inserted: manual, complete word, char typing or tab.
 */
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia
{
  public enum InsertItemMode
  {
    Manual,
    CompleteWord,
    CharTyping,
    Tab,
  }
}
