/*
 * Receives requests to copy one compared block, or all text, from an emitting unit.
 */
using Devart.Shell;
using Devart.Shell.TextCompare;

internal interface ISyncTarget
{
  void SyncText(CompareUnit emitterUnit, bool toTheRight, IComparedBlockResult result, SyncMode syncMode, bool activateDestination);
  void SyncAllText(CompareUnit emitterUnit, bool toTheRight);
}
