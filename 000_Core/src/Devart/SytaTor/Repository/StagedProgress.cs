using System;
using System.Linq;
using System.Threading;

namespace Devart.SytaTor.Repository
{
  /// <summary>
  /// A progress split into stages of given weights over one range of MaxValue steps. Each time a
  /// maximum is set a new stage starts; a current value of that stage is mapped onto the stage's
  /// share of the whole range and handed to OnCurrentValueChanged.
  /// </summary>
  public class StagedProgress : IProgress
  {
    private readonly double[] weights;
    private readonly int total;
    private int stage = -1;
    private int stageMax;
    private int current;

    public StagedProgress(double[] weights, int total)
    {
      this.weights = Guard.ArgumentNotNull(weights, "weights");
      this.total = total;
    }

    public virtual CancellationToken CancellationToken { get; set; }

    /// <summary>Where the whole range starts.</summary>
    public int StartValue { get; set; }

    /// <summary>The whole range; setting it starts the next stage with that many steps.</summary>
    public int MaxValue
    {
      get { return total; }
      set
      {
        if (stage < weights.Length - 1)
          stage++;
        stageMax = value;
        current = 0;
      }
    }

    /// <summary>The current step of the current stage.</summary>
    public int CurrentValue
    {
      get { return current; }
      set
      {
        current = value;
        OnCurrentValueChanged(MapValue(value));
      }
    }

    private int MapValue(int value)
    {
      int index = Math.Max(stage, 0);
      double before = weights.Take(index).Sum();
      double part = stageMax > 0 ? Math.Min(1.0, (double)value / stageMax) : 1.0;
      return StartValue + (int)Math.Round(total * (before + weights[index] * part));
    }

    protected virtual void OnCurrentValueChanged(int value)
    {
    }

    public virtual void StartProgress(string message)
    {
    }

    public virtual void SetMessage(string message)
    {
    }

    public virtual void SetMessage(Exception exception)
    {
    }

    public virtual void FinishProgress()
    {
    }
  }
}
