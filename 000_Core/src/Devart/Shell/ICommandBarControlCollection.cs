using System.Collections;

namespace Devart.Shell
{
  /// <summary>
  /// The controls of a command bar, in the order of their positions. An index out of range gives
  /// null, so that the neighbours of the first and last control can be asked for. A control that
  /// the bar did not create (a wrapper of a native item) is added to the end through the list.
  /// </summary>
  public interface ICommandBarControlCollection : IList
  {
    new ICommandBarControl this[int index] { get; }
  }
}
