/*
 * A base presenter binds a test view to its model and turns the view's events into test runs
 * through the ITestRunner service. Run must be called first: it stores the view and model, sets
 * the model as the view's DataSource, and only then attaches the event handlers in Subscribe.
 * Subclasses supply the Tests list. Both run commands filter that list and pass the underlying
 * test models to the runner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Devart.SytaTor;
using Devart.SytaTor.TestSupport.SqlServer.UI.Models;
using Devart.SytaTor.TestSupport.SqlServer.UI.Views;
using Devart.Shell;
using SqlTestGeneration;
using TestRunnerContracts;

namespace TestPresenters
{
  internal abstract class TestPresenterBase<TView, TModel>
	where TView : ITestView<TModel>
	where TModel : System.ComponentModel.INotifyPropertyChanged
	{
		protected ITestRunner testRunner;
  	private TView view;
		private TModel model;

		// -----------------------------------------------------------------------
		public TestPresenterBase()
		{
			// It is resolved once per presenter, so subclasses can use it from construction on.
			testRunner = ServiceManager.GetService<ITestRunner>();
		}

		// -----------------------------------------------------------------------
		public void Run(TView view, TModel model)
		{
			View = view;
			Model = model;

			TView testView = View;

			testView.DataSource = Model;

			Subscribe();
		}

		// -----------------------------------------------------------------------
		public TView View
		{
			get { return view; }
			private set { view = value; }
		}

		// -----------------------------------------------------------------------
		public TModel Model
		{
			get { return model; }
			private set { model = value; }
		}

		// -----------------------------------------------------------------------
		protected void RunChecked(IEnumerable<TestViewModel> tests)
		{
			// Each view model is mapped to its Model, and the runner gets them as one array; an
			// empty selection passes an empty array.
			testRunner.RunTests(tests.Select(f => f.Model).ToArray());
		}

		// -----------------------------------------------------------------------
		protected abstract IEnumerable<TestViewModel> Tests { get; }

		// -----------------------------------------------------------------------
		protected virtual async Task<IEnumerable<TestViewModel>> GetCheckedTests()
		{
			// Subclasses may override this to gather checked tests another way, and OnRunChecked
			// awaits it before running.
			return Tests.Where(f => f.IsChecked).ToArray();
		}

		// -----------------------------------------------------------------------
		protected virtual void Subscribe()
		{
			View.OpenTest += OnOpenTest;
			View.SelectionChanged += ViewSelectionChanged;
			View.RunSelected += OnRunSelected;
			View.RunChecked += OnRunChecked;
		}

		// -----------------------------------------------------------------------
		private async void OnRunChecked(object sender, EventArgs e)
		{
			RunChecked(await GetCheckedTests());
		}

		// -----------------------------------------------------------------------
		private void OnRunSelected(object sender, EventArgs e)
		{
			RunChecked(Tests.Where(f => f.IsSelected).ToArray());
		}

		// -----------------------------------------------------------------------
		private void ViewSelectionChanged(object sender, EventArgs<IEnumerable<TestViewModel>> e)
		{
			if (Tests == null)
			{
				return;
			}

			// Clearing every test first drops tests that are missing from the new selection. With
			// A and B selected and an event carrying B and C, A ends up unselected while B and C
			// end up selected.
			foreach (TestViewModel model in Tests)
			{
				model.IsSelected = false;
			}

			foreach (TestViewModel test in e.Value)
			{
				test.IsSelected = true;
			}
		}

		// -----------------------------------------------------------------------
		private void OnOpenTest(object sender, EventArgs<TestViewModel> e)
		{
			// The IProductInfo is resolved from the container for Constants.SqlProviderId.
			// ValidateLaysense runs only when that object is also an ILaysenseInfo, and the test
			// opens either way.
			ILaysenseInfo service = ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<IProductInfo>() as ILaysenseInfo;
			if (service != null)
			{
				service.ValidateLaysense(10);
			}

			TestSupportHelpers.OpenTestProcedureAsync(e.Value.Model);
		}
	}
}
