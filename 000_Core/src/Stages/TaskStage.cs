namespace Stages
{
  /// <summary>
  /// The stage of a schema tools task that 013's TaskProgress.ProgressValue orders by; no caller names a stage, so a stage prints as its number.
  /// </summary>
  internal enum TaskStage
  {
  }
}
