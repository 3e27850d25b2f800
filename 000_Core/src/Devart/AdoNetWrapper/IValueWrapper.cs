using System.Runtime.InteropServices;

namespace Devart.AdoNetWrapper
{
  /// <summary>
  /// COM view of a single value, as ICommandWrapper.ExecuteScalar hands it out. No file calls its members;
  /// it has none yet.
  /// </summary>
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IValueWrapper
  {
  }
}
