/*
 * Every logging method discards its arguments and GetItems returns null, so calls through this
 * type record nothing.
 */
using System.Collections.Generic;

namespace Devart.Data.Internal.Parser
{
  internal class ParseLogger
  {
    public void LogEvent(int value)
    {
    }

    public void LogEvent(bool value, int position)
    {
    }

    public void LogEvent(string text, int start, int length)
    {
    }

    public List<ParseItem> GetItems(int index) => (List<ParseItem>) null;
  }
}
