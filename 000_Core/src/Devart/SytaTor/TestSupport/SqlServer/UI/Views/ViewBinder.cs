using Devart.SytaTor.TestSupport.SqlServer.UI.Models;
using TestPresenters;

namespace Devart.SytaTor.TestSupport.SqlServer.UI.Views
{
  /// <summary>
  /// Joins the test manager window to its model: starts the presenter that answers the window's actions.
  /// </summary>
  internal class ViewBinder
  {
    public void Start(TestManagerView view, TestManagerModel model)
    {
      new TestManagerPresenter().Run(view, model);
    }
  }
}
