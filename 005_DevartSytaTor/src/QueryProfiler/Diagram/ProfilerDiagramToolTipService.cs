/*
 * Relays hint requests from diagram controllers to ShowHint subscribers; with no subscriber,
 * nothing happens.
 */
using System;

namespace Devart.SytaTor.QueryProfiler.Diagram
{
  public class ProfilerDiagramToolTipService
  {
    public event EventHandler<DiagramHintEventArgs> ShowHint;

    public void ShowModelTooltip(DiagramHintEventArgs args)
    {
      ShowHint?.Invoke(this, args);
    }
  }
}
