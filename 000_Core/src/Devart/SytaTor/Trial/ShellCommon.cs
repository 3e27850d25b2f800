// Stand-in for the licence-server client library (which no served package holds): it accepts no key,
// so the product is never licensed and the evaluation counts as expired.
using System;

namespace Devart.SytaTor.Trial
{
  /// <summary>The licence client's checks at start: the product is never licensed, so closing the splash refuses the start.</summary>
  public class ShellCommon
  {
    public void DispatchSubscribeEvents() { }
    public bool SettingsCheck() { return false; }
    public bool ActivationSilentlyCheck() { return false; }
    public bool ShouldPublishAvatar() { return false; }
    public void ShowEvaluationForm() { }
    public void CloseSplash(bool isRestarting)
    {
      throw new OperationCanceledException(LocalizerHelper.GetString("ProductActivationEvaluationExpired"));
    }
  }
}
