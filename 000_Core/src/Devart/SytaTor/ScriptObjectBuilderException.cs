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

    /// <summary>An error met while <paramref name="model"/> was being built.</summary>
    public ScriptObjectBuilderException(IError error, IDbObjectModel model)
      : this(error)
    {
      Model = model;
    }

    public IError Error { get; private set; }

    public IDbObjectModel Model { get; private set; }
  }
}
