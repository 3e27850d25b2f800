/*
 * Base for editor settings, where subclasses supply forbidden line states and two identifier
 * states.
 */
using System;
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia
{
  public abstract class NativeEditorSettings
  {
    protected abstract List<int> ProhibitedStates { get; }

    public bool IsLineValid(int lineState)
    {
      // A null list from a subclass throws here.
      return !ProhibitedStates.Contains(lineState);
    }

    public abstract int QuotedIdentifierLineState { get; }
    public abstract int AnsiQuotedIdentifierLineState { get; }
  }
}
