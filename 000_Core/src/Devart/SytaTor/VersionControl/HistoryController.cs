using System.Collections.Generic;
using System.Data;
using Devart.Shell;
using SqlChangeAutomation.Extensions;

namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// The history window's controller under the names the window calls: 052's HistoryViewExternals does the work
  /// (revisions, changed items and texts through the synchronous client, on worker threads).
  /// </summary>
  internal class HistoryController : HistoryViewExternals
  {
    public HistoryController(IHistoryView view)
      : base(view)
    {
    }

    /// <summary>The results come back through the view's On...Done calls after the call returns.</summary>
    public bool RaisesMessagesInThread
    {
      get { return true; }
    }

    public void Initialize(IRepositoryInfo repositoryInfo, IEnumerable<string> files)
    {
      Start(repositoryInfo, files);
    }

    public void SetErrorProvider(IErrorProvider errorProvider)
    {
      ErrorProvider = errorProvider;
    }

    public DataRow GetSelectedRevisionItemRow()
    {
      return CurrentRevisionInstance;
    }

    /// <summary>Selects the changed item row, which reads its texts from both revisions.</summary>
    public void GetFilesText(DataRow row)
    {
      CurrentRevisionInstance = row;
    }
  }
}
