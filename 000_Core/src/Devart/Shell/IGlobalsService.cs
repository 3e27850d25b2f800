using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>Named values shared by the whole shell (the bar manager, the IDE's objects, ...).</summary>
  [Guid("9106DB37-49CF-4477-9AF9-B36A12EB8B15")]
  public interface IGlobalsService : IService
  {
    /// <summary>The value of the variable; reading an unknown name throws.</summary>
    object this[string variableName] { get; set; }

    bool GetVariableExists(string variableName);
  }
}
