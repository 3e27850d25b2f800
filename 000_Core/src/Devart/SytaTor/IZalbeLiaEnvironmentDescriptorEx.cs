using System;
using System.Drawing;

namespace Devart.SytaTor
{
  /// <summary>
  /// An environment descriptor that also tells the script's state and default owners at a position of its text.
  /// </summary>
  public interface IZalbeLiaEnvironmentDescriptorEx : IZalbeLiaEnvironmentDescriptor
  {
    new IDefaultNameMap GetDefaultOwners(Point position);

    new ISqlScriptState GetScriptState(Point position);
  }
}
