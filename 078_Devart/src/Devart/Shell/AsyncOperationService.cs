using System;
using System.Threading;
using Devart.Common;
using Devart.Shell.Utils;

namespace Devart.Shell {
	/// <summary>
	/// Класс реализует интерфейс IAsyncOperationService
	/// </summary>
	public class AsyncOperationService: IAsyncOperationService {

		/// <summary>
		/// Коллекция запущенных операций
		/// </summary>
		protected AsyncOperationCollection operations = new AsyncOperationCollection();

		/// <summary>
		/// Признак закрытия среды разработки
		/// </summary>
		protected bool unloading;

		/// <summary>
		/// Событие регистрации операции
		/// </summary>
		private EventHandler<AsyncOperationEventArgs> operationRegistered;

		/// <summary>
		/// Событие удаления операции
		/// </summary>
		private EventHandler<AsyncOperationEventArgs> operationUnregistered;

		/// <summary>
		/// Конструктор
		/// </summary>
		public AsyncOperationService() {
			// The delegate is created once and reused for every BeginInvoke from
			// UnregisterOperation.
			unregisterFromUiThread = OnOperationUnregistered;
		}
				
		/// <summary>
		/// Обработчик регистрации операции
		/// </summary>
		protected virtual void OnOperationRegistered(IAsyncOperation operation) {
			if (operationRegistered != null)
				operationRegistered(this,  new AsyncOperationEventArgs(operation));
		}

		/// <summary>
		/// Обрабатывает удаление операции
		/// </summary>
		protected virtual void UnregisterOperationInternal(IAsyncOperation operation) {
			operations.Remove(operation);
		}

		/// <summary>
		/// Обработчик удаления операции
		/// </summary>
		protected virtual void OnOperationUnregistered(object sender, AsyncOperationEventArgs e) {
			if (operationUnregistered != null)
				operationUnregistered(this,  e);
		}

		/// <summary>
		/// Обработчик отмены промежуточной асинхронной операции
		/// </summary>
		protected virtual void OnOperationCancelling() {
		}

		/// <summary>
		/// Возвращает признак регистрации операции
		/// </summary>
		protected bool IsOperationRegistered(IAsyncOperation operation) {
			int index = operations.IndexOf(operation);
			return index >= 0;
		}

		/// <summary>
		/// Обращение к операции, запущенной в этой программе
		/// </summary>
		public IAsyncOperation this[string name] {
			get {
				return operations[name];
			}
		}

		/// <summary>
		/// Объект для итераций потоков
		/// </summary>
		public ISynchronizeInvokeEx Target {
			get {
				return ServiceManager.SyncInvoke;
			}
		}

		/// <summary>
		/// Возвращает признак запуска процесса с указаннным именем
		/// </summary>
		/// <param name="operationName">Имя операции</param>
		public bool IsRunning(string operationName) {
			// Returns false for an unknown name and for an operation that has finished but is
			// still registered.
			lock (this) {
				IAsyncOperation operation = operations[operationName];
				if (operation != null && !operation.IsDone)
					return true;
				return false;
			}
		}

		/// <summary>
		/// Регистрирует процесс
		/// </summary>
		/// <param name="operation">Операция</param>
		public void RegisterOperation(IAsyncOperation operation) {
			lock (this) {
				operations.Add(operation);
				OnOperationRegistered(operation);
			}
		}

		EventHandler<AsyncOperationEventArgs> unregisterFromUiThread;

		/// <summary>
		/// Удаляет операцию из списка запущенных
		/// </summary>
		/// <param name="operation">Операция</param>
		public virtual void UnregisterOperation(IAsyncOperation operation) {
			bool doUnregister = false;
			// Only the membership check and removal happen under the lock; the event is raised
			// outside it so handlers cannot deadlock with threads waiting on this object.
			lock (this) {
				doUnregister = IsOperationRegistered(operation);
				if (doUnregister)
					UnregisterOperationInternal(operation);
			}
			if (doUnregister) {
				// Listeners are notified on the UI thread: from a worker thread the event is
				// posted asynchronously, otherwise it is raised directly.
				if (Target.InvokeRequired)
					Target.BeginInvoke(unregisterFromUiThread, new object[] { this, new AsyncOperationEventArgs(operation) });
				else
					OnOperationUnregistered(this, new AsyncOperationEventArgs(operation));
			}
		}

		/// <summary>
		/// Событие регистрации новой операции
		/// </summary>
		public event EventHandler<AsyncOperationEventArgs> OperationRegistered {
			add { operationRegistered += value; }
			remove { operationRegistered -= value; }
		}

		/// <summary>
		/// Событие удаления операции
		/// </summary>
		public event EventHandler<AsyncOperationEventArgs> OperationUnregistered { 
			add { operationUnregistered += value; }
			remove { operationUnregistered -= value; }
		}

		/// <summary>
		/// Завершение работы сервиса
		/// </summary>
		public void Unload() {
			unloading = true;
			try {
				Devart.Common.NativeMethods.Message msg;
				while (true) {
					lock (this) {
						int count = operations.Count;
						if (count == 0)
							break;
						try {
							IAsyncOperation operation = operations[0];
							int waitRemains = 0;
							const int waitStep = 50;
							const int waitMax = 30000;
							operation.Cancel();
							// Waits until the operation both reports done and has unregistered
							// itself, checking every 50 ms and giving up after 30000 ms in total.
							while (!operation.IsDone || IsOperationRegistered(operation)) {
								if (waitRemains >= waitMax)
									break;
								// Monitor.Wait releases the lock while waiting, so worker threads
								// can call UnregisterOperation meanwhile; a Pulse on this object
								// ends the wait early.
								if (Monitor.Wait(this, waitStep))
									break;
								waitRemains += waitStep;
								OnOperationCancelling();
							}
						}
						catch (Exception E) {
							Tracer.WriteException(E);
						}
						// If the operation did not remove itself within the wait, it is removed
						// here, so each pass shrinks the list and the outer loop ends.
						if (operations.Count == count)
							UnregisterOperation(operations[0]);
					}
				}
				OnOperationCancelling();
				msg = default(Devart.Common.NativeMethods.Message);
				// Drains pending window messages, first those for the thread's windows, then
				// thread messages (hwnd -1), with remove flag 1, so queued callbacks do not run
				// against a service being shut down.
				do {
				} while (UnsafeNativeMethods.PeekMessage(ref msg, 0, 0, 0, 1));
				do {
				} while (UnsafeNativeMethods.PeekMessage(ref msg, -1, 0, 0, 1));
			}
			catch {
			}
			finally {
				unloading = false;
			}
		}

	}
}
