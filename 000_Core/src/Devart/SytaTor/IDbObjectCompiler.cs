using System;

namespace Devart.SytaTor
{
  /// <summary>A provider's compiling of source objects (procedures, triggers...) and its messages.</summary>
  public interface IDbObjectCompiler
  {
    /// <summary>The message that tells the user the object was compiled.</summary>
    string GetCompileMessage(IDbObject dbObject, CompilerMessageType messageType);
  }
}
