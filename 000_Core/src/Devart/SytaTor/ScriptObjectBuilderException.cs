using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>The object model could not be built from a script; Error tells what and where.</summary>
  [Serializable]
  public class ScriptObjectBuilderException : Exception
  {
    public ScriptObjectBuilderException(IError error)
      : base(error != null ? error.Description : null)
    {
      Error = error;
    }

    public IError Error { get; private set; }
  }
}
