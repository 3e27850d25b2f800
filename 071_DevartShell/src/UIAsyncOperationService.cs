/*
 * Mirrors registered asynchronous operations on the status bar. Operations that implement
 * IAsyncUIOperation with ShowStatus set have StatusTextChanged handled while registered, and
 * registering or unregistering one forces UpdateStatus. UpdateStatus shows the text and animation
 * of the highest-priority such operation; when none remains it clears the bar, writes Ready and,
 * on the UI thread, lets the active window's status-bar user add its own info.
 */
namespace Devart.Shell {
	using System.Windows.Forms;

	public class UIAsyncOperationService : AsyncOperationService {

		/// <summary>
		/// Unsubscribes under the lock only if the operation is still registered, then lets the
		/// base remove it.
		/// </summary>
		public override void UnregisterOperation(IAsyncOperation operation) {
			lock (this) {
				if (IsOperationRegistered(operation))
					UnsubscribeOperationsEvents(operation);
			}
			base.UnregisterOperation(operation);
		}

		public void UpdateStatus(bool force = false) {
			// Nothing is shown while unloading, without a status bar service, in the Photon IDE,
			// or when no operations remain unless force is set.
			if (unloading || ServiceManager.TryGetService<IStatusBarService>() == null ||
				ServiceManager.Shell.IdeType == IdeType.Photon || (operations.Count == 0 && !force))
				return;
			lock (this) {
				IAsyncUIOperation foregroundOperation = null;
				int highestPriority = int.MinValue;
				// Scans from the end with a strict comparison, so among equal priorities the
				// highest index wins: priorities 5, 7, 7 at indices 0 to 2 select index 2.
				for (int i = operations.Count - 1; i >= 0; i--) {
					IAsyncUIOperation operation = operations[i] as IAsyncUIOperation;
					if (UseStatus(operation) && operation.UIPriority > highestPriority) {
						foregroundOperation = operation;
						highestPriority = foregroundOperation.UIPriority;
					}
				}
				if (foregroundOperation != null) {
					ServiceManager.StatusBar.SetText(foregroundOperation.StatusText);
					ServiceManager.StatusBar.Animation = foregroundOperation.Animation;
					return;
				}
			}
			ServiceManager.StatusBar.Animation = null;
			ServiceManager.StatusBar.Clear();
			// Window lookups happen only on the thread that owns the UI; other threads stop after
			// clearing.
			if (ServiceManager.SyncInvoke.InvokeRequired)
				return;
			IStatusBarUser user = null;
			IDocumentWindow docWindow = ServiceManager.Windows.ActiveWindow as IDocumentWindow;
			// A document window offers its active view's control first, then the document; a tool
			// window offers its hosted control only once created.
			if (docWindow != null && docWindow.ActiveView != null) {
				user = docWindow.ActiveView.Control as IStatusBarUser;
				if (user == null)
					user = docWindow.Document as IStatusBarUser;
			}
			else {
				IToolWindow toolWindow = ServiceManager.Windows.ActiveWindow as IToolWindow;
				if (toolWindow != null && toolWindow.IsControlCreated)
					user = toolWindow.HostedControl as IStatusBarUser;
			}
			// Ready is set before the window's SetInfo, so any text that SetInfo sets replaces it.
			ServiceManager.StatusBar.SetText(GlossaryRes.Ready);
			if (user != null && user.UseStatusBar)
				user.SetInfo();
		}

		protected override void OnOperationRegistered(IAsyncOperation operation) {
			SubscribeOperationEvents(operation);
			UpdateStatusInternal(operation);
			base.OnOperationRegistered(operation);
		}

		protected override void UnregisterOperationInternal(IAsyncOperation operation) {
			UnsubscribeOperationsEvents(operation);
			base.UnregisterOperationInternal(operation);
		}

		protected override void OnOperationUnregistered(object sender, AsyncOperationEventArgs e) {
			UpdateStatusInternal(e.AsyncOperation);
			base.OnOperationUnregistered(sender, e);
		}

		/// <summary>
		/// Pumps pending window messages before the base cancellation logic runs.
		/// </summary>
		protected override void OnOperationCancelling() {
			Application.DoEvents();
			base.OnOperationCancelling();
		}

		private void SubscribeOperationEvents(IAsyncOperation operation) {
			if (UseStatus(operation)) {
				((IAsyncUIOperation)operation).StatusTextChanged +=
					OperationStatusTextChanged;
			}
		}

		private void UnsubscribeOperationsEvents(IAsyncOperation operation) {
			IAsyncUIOperation uiOperation = operation as IAsyncUIOperation;
			if (uiOperation != null) {
				uiOperation.StatusTextChanged -=
					OperationStatusTextChanged;
			}
		}

		private void UpdateStatusInternal(IAsyncOperation operation) {
			if (UseStatus(operation))
				UpdateStatus(true);
		}

		private bool UseStatus(IAsyncOperation operation) {
			IAsyncUIOperation uiOperation = operation as IAsyncUIOperation;
			return uiOperation != null && uiOperation.ShowStatus;
		}

		private void OperationStatusTextChanged(IAsyncUIOperation operation, string statusText) {
			// A text change reaches the status bar only if this operation is the one UpdateStatus
			// would show: highest priority, newest among equal priorities.
			if (operation != null && CanUpdateStatus(operation, false))
				ServiceManager.StatusBar.SetText(statusText);
		}

		private bool CanUpdateStatus(IAsyncUIOperation uiOperation, bool checkIsOnly) {
			if (unloading || ServiceManager.TryGetService<IStatusBarService>() == null)
				return false;
			if (!uiOperation.ShowStatus)
				return false;
			lock (this) {
				bool found = false;
				// Example: target priority 5 at index 1; another status operation with priority 5
				// at index 2 rejects it, one at index 0 does not.
				for (int i = 0; i < operations.Count; i++)
					if (operations[i] == uiOperation)
						found = true;
					else if (UseStatus(operations[i])) {
						// With checkIsOnly set the call returns true only when no other
						// operation shows status.
						int priority = ((IAsyncUIOperation)operations[i]).UIPriority;
						if (checkIsOnly || priority > uiOperation.UIPriority ||
							(found && priority == uiOperation.UIPriority))
							return false;
					}
			}
			return true;
		}
	}
}
