/*
 * Carries the detected context of each feature for a ContextUpdated event, so each controller can
 * take its own entry by feature key.
 */
using System.Collections.Generic;
using Devart.SytaTor.Intellisense.Context;
using Devart.Shell.LanguageService;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
  internal class ContextUpdatedArgs : ZalbeLiaEventArgs
  {
    Dictionary<ZalbeLiaFeature, EntireContext> contexts;

    public ContextUpdatedArgs(Dictionary<ZalbeLiaFeature, EntireContext> contexts): base("ContextUpdated")
    {
      this.contexts = contexts;
    }

    public EntireContext GetContext(ZalbeLiaFeature feature)
    {
      // Uses the dictionary indexer, so a feature with no entry throws KeyNotFoundException.
      return contexts[feature];
    }
  }
}
