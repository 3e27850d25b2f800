using Devart.Shell;

namespace RP
{
  /// <summary>
  /// A container that keeps track of the shell window whose control has focus inside it, so
  /// that Escape and commands reach that window.
  /// </summary>
  internal interface IEscapeHandler
  {
    IWindow ActiveWindow { get; set; }
  }
}
