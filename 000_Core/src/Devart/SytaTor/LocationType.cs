using System;

namespace Devart.SytaTor
{
  public enum LocationType
  {
    ProviderSpecific,
    File,
    Server,
    Auxiliary,
    BuiltIn,
    Compilation,
    CutFromEnd,
    Database,
    Module,
    NOCutFromEnd,
    Project,
    Script,
    ScriptSnapshot,
    System,
    Dll
  }
}
