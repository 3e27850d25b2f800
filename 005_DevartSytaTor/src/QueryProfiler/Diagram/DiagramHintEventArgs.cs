/*
 * Carries the diagram model that a hint is requested for to hint handlers; the model is set once,
 * at construction.
 */
using System;
using Devart.Diagram;

namespace Devart.SytaTor.QueryProfiler.Diagram
{
  public class DiagramHintEventArgs : EventArgs
  {
    private IModel model;

    public DiagramHintEventArgs(IModel model)
    {
      this.Model = model;
    }

    public IModel Model
    {
      get => model;
      private set => model = value;
    }
  }
}
