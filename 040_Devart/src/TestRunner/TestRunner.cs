/*
 * Runs a batch of database test models on a background task and reports progress through four
 * events, along with the event data and status mappings that reporting uses. RunTests checks the
 * license and a busy flag, then raises Starting. ExecuteTests groups the models by location, and
 * RunCluster runs each group through one LicenseValidationSession. Per-test events are posted to
 * the target of ServiceManager.AsyncOperations, while Starting and Finished are raised on the
 * calling thread. The shared _cancellation field is non-null only while a batch runs, which is
 * what IsRunning reports and what Stop cancels.
 */
namespace TestRunner
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using System.Linq;
    using TestEvents;
    using TestExecutedEvents;
    using TestExecutingEvents;

    using Devart.SytaTor;
    using Devart.SytaTor.SqlServer;
    using Devart.SytaTor.TestSupport.SqlServer;
    using Devart.Shell;
    using Devart.Shell.Common;

    internal class TestExecutor : TestRunnerContracts.ITestRunner
    {
        /// <summary>
        /// Being async void, this can't be awaited, so callers learn of completion only through
        /// Finished. Exceptions from execution are traced rather than rethrown, so Finished is
        /// still raised after a failure.
        /// </summary>
        public async void RunTests(IEnumerable<IDbObjectModel> tests)
        {
            if (!EnsureLicenseHasTestSupportFeature())
            {
                return;
            }

            // A second batch is rejected with a busy message while one is running.
            if (IsRunning)
            {
                ServiceManager.Messages.ShowMessage(ServiceManager.MainWindow, TestSupportSR.ExecutionIsBusy);
                return;
            }

            // Created before the background task starts so that RunCluster can read it and Stop
            // can cancel it; IsRunning becomes true from here.
            _cancellation = new CancellationTokenSource();

            try
            {
                OnStarting(tests);
                // The await resumes here once every cluster has been processed on the background
                // task.
                await Task.Factory.StartNew(() => ExecuteTests(tests));
            }
            catch (Exception x)
            {
                Tracer.WriteException(x);
            }
            finally
            {
                // Cleared in finally so that IsRunning turns false even if execution throws, which
                // allows the next batch to start.
                _cancellation.Dispose();
                _cancellation = null;
            }

            // Raised after the token source is cleared, so handlers see IsRunning as false.
            OnFinished(tests);
        }

        /// <summary>
        /// Returns false only when validation throws OperationCanceledException, and other
        /// exceptions propagate. A product info that isn't an ILaysenseInfo skips validation and
        /// returns true.
        /// </summary>
        private bool EnsureLicenseHasTestSupportFeature()
        {
            try
            {
                ILaysenseInfo laysenseInfo = ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<IProductInfo>() as ILaysenseInfo;
                laysenseInfo?.ValidateLaysense(10);
            }
            catch (OperationCanceledException)
            {
                return false;
            }

            return true;
        }

        public bool IsRunning => _cancellation != null;

        private void ExecuteTests(IEnumerable<IDbObjectModel> tests)
        {
            // Grouping by Location lets each group share one session; for example, three tests on
            // two servers give two clusters, run one after the other.
            IEnumerable<IGrouping<ILocation, IDbObjectModel>> clusters = tests.GroupBy(model => model.Location);

            foreach (var testsCluster in clusters)
            {
                // Non-server locations get a null connection, which is passed to the session as
                // is.
                var serverLocation = testsCluster.Key.Type == LocationType.Server ? testsCluster.Key as IServerLocation : null;
                IDataConnectionSupport connection = serverLocation?.Connection;

                RunCluster(connection, testsCluster);
            }
        }

        private void RunCluster(IDataConnectionSupport connection, IEnumerable<IDbObjectModel> tests)
        {
            // The session is disposed after the cluster, including when Init fails and the method
            // returns early.
            using (var runner = new LicenseValidationSession(connection))
            {
                try
                {
                    // If Stop was called before this cluster, Init is skipped, but the loop below
                    // still reports each test as NotExecuted.
                    if (!_cancellation.IsCancellationRequested)
                    {
                        runner.Init();
                    }
                }
                catch (Exception x)
                {
                    // An Init failure marks every test in the cluster with that exception, and
                    // execution moves on to the next cluster.
                    HandleClusterInitException(tests, x);
                    return;
                }

                foreach (IDbObjectModel model in tests)
                {
                    // Cancellation is checked before each test, so a test already running
                    // completes and only later ones get NotExecuted with a zero value.
                    if (_cancellation.IsCancellationRequested)
                    {
                        OnTestExecuted(model, new TestResult(TestStatus.NotExecuted, null, 0d));
                        continue;
                    }

                    OnTestExecuting(model);

                    TestResult result = runner.RunTest(model);
                    OnTestExecuted(model, result);
                }
            }
        }

        private void HandleClusterInitException(IEnumerable<IDbObjectModel> tests, Exception x)
        {
            foreach (var model in tests)
            {
                OnTestExecuted(model, new TestResult(x));
            }
        }

        private void OnStarting(IEnumerable<IDbObjectModel> tests)
        {
            ServiceManager.Windows.FindToolWindow(ToolWindows.TestResults).Activate();
            Starting?.Invoke(this, new TestBatchEventArgs(tests));
        }

        private void OnTestExecuting(IDbObjectModel model)
        {
            // BeginInvoke posts the handler to the target's thread, and the worker does not wait
            // for it to run.
            if (TestExecuting != null)
            {
                ((ISynchronizeInvoke)ServiceManager.AsyncOperations.Target).BeginInvoke(TestExecuting, new object[] { this, new TestExecutingEventArgs(model) });
            }
        }

        private void OnTestExecuted(IDbObjectModel model, TestResult result)
        {
            if (TestExecuted != null)
            {
                ((ISynchronizeInvoke)ServiceManager.AsyncOperations.Target).BeginInvoke(TestExecuted, new object[] { this, new TestExecutedEventArgs(model, result) });
            }
        }

        private void OnFinished(IEnumerable<IDbObjectModel> tests)
        {
            Finished?.Invoke(this, new TestBatchEventArgs(tests));
        }

        public event EventHandler<TestBatchEventArgs> Starting;
        public event EventHandler<TestExecutingEventArgs> TestExecuting;
        public event EventHandler<TestExecutedEventArgs> TestExecuted;
        public event EventHandler<TestBatchEventArgs> Finished;

        public void Stop()
        {
            // This only requests cancellation: a running test finishes, and the remaining tests
            // are reported as NotExecuted.
            _cancellation.Cancel();
        }

        /// <summary>
        /// Set and cleared only by RunTests.
        /// </summary>
        private CancellationTokenSource _cancellation;
    }
}

namespace TestEvents
{
    using System;
    using System.Collections.Generic;
    using Devart.SytaTor;

    /// <summary>
    /// Carries the batch passed to RunTests for Starting and Finished, and GetTests returns the
    /// same enumerable reference.
    /// </summary>
    internal class TestBatchEventArgs : EventArgs
    {
        public TestBatchEventArgs(IEnumerable<IDbObjectModel> tests)
        {
            _tests = tests;
        }

        public IEnumerable<IDbObjectModel> GetTests()
        {
            return _tests;
        }

        private IEnumerable<IDbObjectModel> _tests;
    }
}

namespace TestStatusMapping
{
    using Devart.SytaTor.SqlServer;
    using Devart.SytaTor.TestSupport.SqlServer;

    internal static class TestStatusExtensions
    {
        /// <summary>
        /// Each listed status gets its own code from 4500 to 4506 in the order shown, and any other
        /// value falls back to 1200.
        /// </summary>
        public static int ToResultCode(this TestStatus status)
        {
	        switch (status)
	        {
		        case TestStatus.Pending:
			        return 4500;
		        case TestStatus.Executing:
			        return 4501;
		        case TestStatus.Succeded:
			        return 4502;
		        case TestStatus.Failed:
			        return 4503;
		        case TestStatus.Aborted:
			        return 4504;
		        case TestStatus.Error:
			        return 4505;
		        case TestStatus.NotExecuted:
			        return 4506;
		        default:
			        return 1200;
	        }
        }

        /// <summary>
        /// Unlisted statuses yield an empty string rather than throwing.
        /// </summary>
        public static string GetStatusText(this TestStatus status)
        {
	        switch (status)
	        {
		        case TestStatus.Pending:
			        return TestSupportSR.StatusPending;
		        case TestStatus.Executing:
			        return TestSupportSR.StatusExecuting;
		        case TestStatus.Succeded:
			        return TestSupportSR.StatusSucceded;
		        case TestStatus.Failed:
			        return TestSupportSR.StatusFailed;
		        case TestStatus.Aborted:
			        return TestSupportSR.StatusAborted;
		        case TestStatus.Error:
			        return TestSupportSR.StatusError;
		        case TestStatus.NotExecuted:
			        return TestSupportSR.StatusNotExecuted;
		        default:
			        return string.Empty;
	        }
        }
    }
}
