using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// Joins a code editor to the code-insight service: makes its host adapter (in the given scope) and removes it on Dispose.
  /// </summary>
  public interface IZalbeLiaWindowHostHelper : IDisposable
  {
    IZalbeLiaWindowHost Adapter { get; }

    bool NeedRegisterTargets { get; set; }

    void CreateAdapter(IScriptScopeProvider scopeProvider);
  }
}
