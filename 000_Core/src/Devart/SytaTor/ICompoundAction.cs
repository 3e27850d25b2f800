using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// One undo unit of several edits: closed by Finish, closed and rolled back by Cancel.
  /// </summary>
  public interface ICompoundAction
  {
    void Finish();

    void Cancel();
  }
}
