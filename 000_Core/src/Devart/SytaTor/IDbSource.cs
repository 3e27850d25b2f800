using System;

namespace Devart.SytaTor
{
  public interface IDbSource
  {
    StartParseRule StartParseRule { get; set; }

    IServerInformation ServerInformation { get; set; }

    ISqlScriptState ScriptState { get; set; }
  }
}
