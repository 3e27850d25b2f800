/*
 * Runs an asynchronous connection test for a repository editor and tracks whether one is in
 * progress. TestConnectionAsync validates through the derived class's Validate. It then starts a
 * task that tests the connection with a cancellable token. A continuation passes the combined
 * result to the callbacks and reports any errors. The testConnectionTask field is the only
 * in-progress flag. It is cleared either by that continuation or by CancelTestConnection, and
 * another test can start only after it is cleared.
 */
using System;
using System.Threading.Tasks;

using Devart.Shell;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell.Common;
using System.Threading;

namespace ConnectionTesting {
	abstract class ConnectionViewModelBase : ViewModelBase {

		#region Properties

		/// <summary>
		/// Gets or sets the repository information object.
		/// </summary>
		/// <value>An <see cref="IRepositoryInfo"/> object.</value>
		public abstract IRepositoryInfo RepositoryInfo {
			get;
			set;
		}

		protected IIocContainer GetIocContainer() {
			return this.serviceContainer;
		}

		/// <summary>
		/// Gets whether connection testing currently running.
		/// </summary>
		public bool IsConnectionTesting() {
			// A non-null task means a test was started and neither its continuation nor
			// CancelTestConnection has cleared the field yet.
			return testConnectionTask != null;
		}
		#endregion

		#region Fields

		/// <summary>
		/// True while the repository name is generated from the connection fields; the derived view
		/// model turns it off once the user types a different name.
		/// </summary>
		protected bool IsNameSynced = true;
		private IIocContainer serviceContainer;
		private Task testConnectionTask;
		private CancellationTokenSource testCancellationTokenSource;
		#endregion

		#region Constructors

		public ConnectionViewModelBase(IIocContainer container) {
			this.serviceContainer = container;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Tests the server connection.
		/// </summary>
		/// <param name="callbacks">Delegates that are executed after test connection action.</param>
		public virtual void TestConnectionAsync(params Action<bool>[] callbacks) {
			// Only one test may run at a time; calling again before the task field is cleared
			// throws.
			if(this.IsConnectionTesting()) {
				throw new InvalidOperationException("Connection is testing now");
			}
			var result = this.Validate(ValidationType.TestConnection);
			if(!result) {
				// On failed validation, the callbacks run synchronously on the caller's thread
				// with false, and a null callbacks array is treated as empty.
				foreach(var callback in callbacks ?? new Action<bool>[0]) {
					callback(result);
				}
				return;
			}
			this.testCancellationTokenSource = new CancellationTokenSource();
			this.testConnectionTask = new Task(delegate {
				VersionControlUtils.TestConnection(this.RepositoryInfo, testCancellationTokenSource.Token);
			}, this.testCancellationTokenSource.Token);
			// The continuation is scheduled on the caller's synchronization context, so this must
			// be called from a thread that has one. It shares the token, so once cancelled it is
			// cancelled too unless already started; that is why CancelTestConnection clears the
			// task field itself.
			this.testConnectionTask.ContinueWith(delegate(Task test) {
				// Validation already passed here, so this reduces to whether the test task threw.
				result = result && test.Exception == null;
				if(callbacks != null) {
					foreach(var callback in callbacks) {
						if(ServiceManager.SyncInvoke.InvokeRequired) {
							ServiceManager.SyncInvoke.Invoke(callback, new object[] { result });
						} else {
							callback(result);
						}
					}
				}
				if(test.Exception != null) {
					// Each inner exception is reported and marked handled, so Handle does not
					// rethrow any of them.
					test.Exception.Handle(ex => {
						ServiceManager.HandleExceptionThreadSafe(this, ex);
						return true;
                    });
				}
				this.testConnectionTask = null;
            }, this.testCancellationTokenSource.Token, TaskContinuationOptions.AttachedToParent, TaskScheduler.FromCurrentSynchronizationContext());
			this.testConnectionTask.Start();
		}

		/// <summary>
		/// Cancels testing connection.
		/// </summary>
		public void CancelTestConnection() {
			if(!this.IsConnectionTesting()) {
				return;
			}
			testCancellationTokenSource.Cancel();
			try {
				// Wait blocks until the test task ends; a cancelled or failed task surfaces as
				// AggregateException, which is traced and swallowed here.
				this.testConnectionTask.Wait();
			} catch(AggregateException e) {
				e.Handle(innerEx => {
					Tracer.WriteException(e);
					return true;
				});
			}
			this.testConnectionTask = null;
		}

		/// <summary>
		/// Validates the input data.
		/// </summary>
		/// <param name="validationType">Type of validation action.</param>
		public abstract bool Validate(ValidationType validationType);
		#endregion
	}
}
