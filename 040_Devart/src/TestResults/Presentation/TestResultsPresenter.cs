/*
 * Keeps a list of test results in step with a test run service. Batch start clears the list,
 * zeroes its counters and refills it with pending entries. Each test start or finish finds the
 * entry whose model equals the event's test and updates its status and the counters. Batch finish
 * clears the running flag. Per-test updates run on the view's thread when the event arrives on
 * another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.TestSupport.SqlServer;
using Devart.SytaTor.TestSupport.SqlServer.UI.Models;
using Devart.SytaTor.TestSupport.SqlServer.UI.Views;

namespace TestResults.Presentation
{
	internal class TestResultsPresenter : PresenterBase<TestResultsView, TestResultsModel>
	{
		public TestResultsPresenter()
		{
			TestRunService.TestExecuting += OnTestStarted;
			TestRunService.TestExecuted += OnTestFinished;
			TestRunService.Starting += OnPrepare;
			TestRunService.Finished += OnFinished;
		}

		protected override IEnumerable<TestViewModel> GetTestModels()
		{
			return GetModel();
		}

		protected override void BindRunEvents()
		{
			GetView().RunAll += (s, ev) => ResetModel(GetModel());
			GetView().Stop += (s, ev) => TestRunService.Stop();
			base.BindRunEvents();
		}

		private void OnTestStarted(object c, TestExecutingEvents.TestExecutingEventArgs e)
		{
			var model = GetModel();
			// Entries are matched with ==, so a test missing from the list is silently ignored.
			var test = model.FirstOrDefault(item => item.Model == e.Test);
			
			if(test == null)
				return;

			// Invoke blocks the raising thread until the view's thread has applied the status
			// change.
			var updateView = new Action(() => { test.Status = TestStatus.Executing; });
			if(GetView().InvokeRequired)
				GetView().Invoke(updateView);
			else
				updateView();			
		}

		private void OnTestFinished(object c, TestExecutedEvents.TestExecutedEventArgs e)
		{
			var model = GetModel();
			// Progress is raised before the lookup, so it counts every
			// finished test, including ones not found in the list.
			var updateProgress = new Action(() => { model.Progress++; });
			if(GetView().InvokeRequired)
				GetView().Invoke(updateProgress);
			else
				updateProgress();

			var test = model.FirstOrDefault(item => item.Model == e.Test);
			if(test == null)
				return;

			var updateView = new Action(() =>
			{
				test.Status = e.TestResult.Status;
				test.ErrorMessage = e.TestResult.GetErrorMessage();
				
				// Any status other than Succeded counts as failed and also checks the entry.
				if(test.Status != TestStatus.Succeded)
				{
					test.IsChecked = true;
					model.Failed++;
				}
				else
					model.Passed++;
			});
			if(GetView().InvokeRequired)
				GetView().Invoke(updateView);
			else
				updateView();
		}

		private void OnPrepare(object c, TestEvents.TestBatchEventArgs e)
		{
			// Unlike the per-test handlers, this runs on the raising thread without Invoke.
			GetModel().Clear();
			var results = GetModel();
			// The chained assignment sets all three counters to 0.
			results.Failed = results.Passed = results.Progress = 0;
			foreach(var dbObject in e.GetTests())
				GetModel().Add(new TestResultModel(dbObject) {Status = TestStatus.Pending});
			GetModel().IsRunning = true;
		}

		private void OnFinished (object o, TestEvents.TestBatchEventArgs e)
		{
			GetModel().IsRunning = false;
		}
	}
}
