using System;
using System.Threading;

namespace Devart.SytaTor.Repository
{
  /// <summary>
  /// The progress of a repository fill, load-up or describe: its range, current value, messages and
  /// the token that cancels it.
  /// </summary>
  public interface IProgress
  {
    CancellationToken CancellationToken { get; set; }

    int StartValue { get; set; }

    int MaxValue { get; set; }

    int CurrentValue { get; set; }

    void StartProgress(string message);

    void SetMessage(string message);

    void SetMessage(Exception exception);

    void FinishProgress();
  }
}
