using System;

namespace Devart.Shell
{
  /// <summary>The registration of a module: its id, name and the assembly it is loaded from.</summary>
  public interface IModuleInfo
  {
    Guid Id { get; }

    string Name { get; }

    string AssemblyName { get; }

    string CodeBase { get; }
  }
}
