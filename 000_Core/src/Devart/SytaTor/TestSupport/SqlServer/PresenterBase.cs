using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.SytaTor.TestSupport.SqlServer.UI.Models;
using Devart.SytaTor.TestSupport.SqlServer.UI.Views;
using TestPresenters;
using TestRunnerContracts;

namespace Devart.SytaTor.TestSupport.SqlServer
{
  /// <summary>
  /// A test window's presenter in the form the results presenter is written against: the test presenter
  /// base (view and model binding, run and open commands through the shared test runner) under the
  /// names Initialize, GetView, GetModel, GetTestModels, BindRunEvents and TestRunService.
  /// </summary>
  internal abstract class PresenterBase<TView, TModel> : TestPresenterBase<TView, TModel>
    where TView : Control, ITestView<TModel>
    where TModel : INotifyPropertyChanged
  {
    protected ITestRunner TestRunService => testRunner;

    public void Initialize(TView view, TModel model) => Run(view, model);

    protected TView GetView() => View;

    protected TModel GetModel() => Model;

    protected abstract IEnumerable<TestViewModel> GetTestModels();

    protected override IEnumerable<TestViewModel> Tests => GetTestModels();

    /// <summary>Runs the given tests again (the results window's Run All).</summary>
    protected void ResetModel(IEnumerable<TestViewModel> tests) => RunChecked(tests);

    protected virtual void BindRunEvents() => base.Subscribe();

    protected override void Subscribe() => BindRunEvents();
  }
}
