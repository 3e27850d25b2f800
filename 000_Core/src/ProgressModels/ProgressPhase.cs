namespace ProgressModels
{
  /// <summary>
  /// The phase of a schema tools task that 013's ProgressModels.ProgressValue orders by; no caller names a phase, so a phase prints as its number.
  /// </summary>
  internal enum ProgressPhase
  {
  }
}
