using System;
using System.Drawing;
using Devart.Shell;

namespace Devart.Shell.Debugger
{
  /// <summary>
  /// What a debug session starts on: the provider's container, the debug engine (the source's language), the first
  /// step, the point to run to (an invalid point: none), the kind of target and the target itself (a document).
  /// </summary>
  public class DebugTarget
  {
    public DebugTarget(IIocContainer container, Guid debugEngine, StepKind initialStep, Point startPoint, DebugTargetType targetType, object targetData)
    {
      Container = container;
      DebugEngine = debugEngine;
      InitialStep = initialStep;
      StartPoint = startPoint;
      TargetType = targetType;
      TargetData = targetData;
    }

    public IIocContainer Container { get; private set; }

    public Guid DebugEngine { get; private set; }

    public StepKind InitialStep { get; private set; }

    public Point StartPoint { get; private set; }

    public DebugTargetType TargetType { get; private set; }

    public object TargetData { get; private set; }
  }
}
