using System.Collections.Generic;

namespace Devart.SytaTor.VersionControl.Controls
{
  /// <summary>
  /// Fills the revision browser with a repository's history through the history window's controller: set to a
  /// repository, reloaded on request, and able to reload only while no load runs.
  /// </summary>
  internal class RevisionSelectorPresenter
  {
    private readonly HistoryController controller;

    public RevisionSelectorPresenter(IHistoryView view)
    {
      controller = new HistoryController(view);
    }

    /// <summary>Sets the repository (and items) whose history is shown; the list is filled by the next refresh.</summary>
    public void Clear(IRepositoryInfo repositoryInfo, IEnumerable<string> items)
    {
      if (repositoryInfo == null)
        controller.CancelAsync();
      else
        controller.Initialize(repositoryInfo, items);
    }

    public void RefreshHistoryList()
    {
      controller.GetRevisions();
    }

    public bool CanRefreshHistoryList()
    {
      return controller.IsStarted && controller.IsIdle;
    }
  }
}
