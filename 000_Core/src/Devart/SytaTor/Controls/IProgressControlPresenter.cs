using System.ComponentModel;

namespace Devart.SytaTor.Controls
{
  /// <summary>
  /// What a progress control shows and asks: the task rows (044's TaskViewModel) and the cancel of the running
  /// work. The source control document's ProgressControlPresenter gives it; 043's ProgressViewModel (left out) is
  /// another version with an untyped list and a Skip.
  /// </summary>
  public interface IProgressControlPresenter
  {
    BindingList<TaskViewModel> DataSource { get; }

    void Cancel();
  }
}
