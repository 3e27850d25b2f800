/*
 * Installs application-wide exception handling for a Windows Forms process and decides how each
 * exception is reported. Initialize subscribes to AppDomain.UnhandledException and
 * Application.ThreadException, points the ServiceManager delegates at HandleException and
 * TraceException, and can optionally install a CBT hook on the current thread. That hook
 * subclasses new WindowsForms-class windows, so exceptions thrown inside their window procedures
 * are caught in managed code instead of unwinding into native code. Every path ends in
 * InternalHandleException or SyncUnhandledException, which ask the registered IErrorHandler
 * objects, in registration order, whether to suppress the exception, treat it as a user message,
 * or treat it as fatal. It then calls reportDelegate. All state is static, and Terminate removes
 * the hook and the ServiceManager delegates but leaves the event subscriptions in place.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Reflection;

namespace Devart.Shell.ErrorReport
{
	public sealed class UnhandledExceptionHelper : IErrorReportService
	{
		// Fields		
		private static IntPtr prevHookProc = IntPtr.Zero;
		/// <summary>
		/// The hook and window-procedure delegates are kept in static fields so they stay reachable
		/// while native code holds function pointers to them.
		/// </summary>
		private static Devart.Common.UnsafeNativeMethods.Hook hookProc = new Devart.Common.UnsafeNativeMethods.Hook(HookWndProc);
		private static Devart.Common.UnsafeNativeMethods.WndProc wndProcInit = new Devart.Common.UnsafeNativeMethods.WndProc(WrappedWndProcInit);
		private static Devart.Common.UnsafeNativeMethods.WndProc wndProc = new Devart.Common.UnsafeNativeMethods.WndProc(WrappedWndProc);
		/// <summary>
		/// These two tables map a window handle to the window procedure it had before subclassing:
		/// procTableInit for the creation-time stage and procTable for long-term tracking.
		/// </summary>
		private static Hashtable procTableInit = new Hashtable();
		private static Hashtable procTable = new Hashtable();

		private static UnhandledExceptionHelper instance = null;

		private static byte[] ourPublicKeyToken = null;
		
		private static List<IErrorHandler> errorHandlers = new List<IErrorHandler>();
		
		// Fields
		private static EventHandler focusChanged = null;
		
		/// <summary>
		/// The default reporter; the ReportDelegate setter restores it when given null.
		/// </summary>
		private static ReportExceptionDelegate reportDelegate = new ReportExceptionDelegate(ShowErrorReport);

		/// <summary>
		/// Set once a terminating exception has been reported, after which SyncUnhandledException
		/// ignores all further unhandled exceptions.
		/// </summary>
		private static bool fatalErrorReported = false;
		
		/// <summary>
		/// Read before this class subscribes to Application.ThreadException, so ThreadException can
		/// forward to it and skip its own report.
		/// </summary>
		private static ThreadExceptionEventHandler previousThreadExceptionHandler;
		
		private static bool handlersInstalled = false;
		
		// Properties
		public static IList<IErrorHandler> ErrorHandlers { get { return errorHandlers; } }
		
		public static ReportExceptionDelegate ReportDelegate
		{
			get { return reportDelegate; }
			set 
			{
				if (value == null)
					reportDelegate = new ReportExceptionDelegate(ShowErrorReport);
				else
					reportDelegate = value;
			}
		}
		
		public static event EventHandler FocusChanged
		{
			// Synchronized on a static accessor locks on the type, so concurrent subscribers do
			// not lose updates to focusChanged.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { focusChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { focusChanged -= value; }
		}

		// Constructor
		private UnhandledExceptionHelper()
		{
		}
		
		// Instance
		public static UnhandledExceptionHelper Instance
		{
			get 
			{
				if (instance == null)
					instance = new UnhandledExceptionHelper();
				return instance;
			}
		}
		
		// Methods
		public static void Initialize(bool overrideWindowProcedures)
		{
			// The hook is installed at most once; repeated calls with true skip this block but
			// still rerun SetupExceptionHandlers.
			if (overrideWindowProcedures && (prevHookProc == IntPtr.Zero))
			{
				// Needed for call HookWndProc
				// Calls to WinProcedures must not be wrapped in try/catch block
				Assembly winFormsAssembly = Assembly.GetAssembly(typeof(System.Windows.Forms.Application));
				Type natWinType = winFormsAssembly.GetType("System.Windows.Forms.NativeWindow");
				FieldInfo wndProcField = natWinType.GetField("wndProcFlags", BindingFlags.Static | BindingFlags.NonPublic);
				// Reflection writes a non-public static field of NativeWindow, and this has to
				// happen before the hook starts wrapping window procedures.
				wndProcField.SetValue(null, (byte)(1));

				ourPublicKeyToken = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
				// The hook is limited to the calling thread; the returned handle is reused by
				// CallNextHookEx and UnhookWindowsHookEx, and a zero value marks it as not
				// installed.
				prevHookProc = Devart.Common.UnsafeNativeMethods.SetWindowsHookEx((int)Devart.Common.HookType.WH_CBT, 
					hookProc, 0,	Devart.Common.UnsafeNativeMethods.GetCurrentThreadId());
			}
			SetupExceptionHandlers();
		}

		public static void Terminate()
		{
			if (prevHookProc != IntPtr.Zero)
			{
				Devart.Common.UnsafeNativeMethods.UnhookWindowsHookEx(prevHookProc);
				prevHookProc = IntPtr.Zero;
			}

			// Clearing these stops ServiceManager from routing exceptions here; a later Initialize
			// call assigns them again.
			ServiceManager.HandleExceptionDelegate = null;
			ServiceManager.TraceExceptionDelegate = null;		
		}
		
		public static void TrackWindowMessages(IntPtr hWnd)
		{
			TrackWindowMessages(hWnd, procTable, wndProc);
		}

		#region Add/Remove handlers
		/// <summary>
		/// The handlers are stored in a static list, so every instance shares them; registration
		/// order matters because every query loop stops at the first handler that answers true.
		/// </summary>
		public void AddErrorHandler(IErrorHandler handler)
		{
			if (handler == null)
				throw new ArgumentNullException("handler");
				
			if (errorHandlers.Contains(handler))
				throw new ArgumentException("The handler is already registered.", "handler");
			
			errorHandlers.Add(handler);
		}
		
		public void RemoveErrorHandler(IErrorHandler handler)
		{
			if (handler == null)
				throw new ArgumentNullException("handler");
				
			if (!errorHandlers.Contains(handler))
				throw new ArgumentException("The handler is not registered.", "handler");
			
			errorHandlers.Remove(handler);
		}
		#endregion
		
		/// <summary>
		/// Returns true as soon as one handler claims the exception, and false when no handlers are
		/// registered; unlike InternalHandleException, it does not check for the MessageException
		/// type.
		/// </summary>
		public bool IsMessageException(object sender, Exception ex)
		{
			bool isMessageException = false;
			foreach (IErrorHandler errorHandler in errorHandlers)
			{
				if (errorHandler.IsMessageException(sender, ex))
				{
					isMessageException = true;
					break;
				}
			}
			return isMessageException;
		}
		
		private static void SetupExceptionHandlers()
		{
	        // This guard keeps the events from being subscribed twice, which would report each
	        // exception twice.
	        if (!handlersInstalled)
	        {
	    	    // Now setup our exception handlers
	        	AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledException);

				previousThreadExceptionHandler = GetCurrentThreadExceptionHandler();
	        	Application.ThreadException += new ThreadExceptionEventHandler(ThreadException);

	        	handlersInstalled = true;
	        }
			ServiceManager.HandleExceptionDelegate = new ExceptionHandler(HandleException);
			ServiceManager.TraceExceptionDelegate = new ExceptionHandler(TraceException);
        }

		/// <summary>
		/// Walks the non-public Application.ThreadContext of the current thread through reflection
		/// and returns null if any step is missing.
		/// </summary>
		private static ThreadExceptionEventHandler GetCurrentThreadExceptionHandler()
		{
			Type threadContextType = typeof(Application).GetNestedType("ThreadContext", BindingFlags.NonPublic);
			if (threadContextType == null) 
				return null;
			MethodInfo methodFromCurrent = threadContextType.GetMethod("FromCurrent", BindingFlags.Static | BindingFlags.NonPublic);
			if (methodFromCurrent == null)
				return null;
			object threadContext = methodFromCurrent.Invoke(null, null);
			if (threadContext == null) 
				return null;
			FieldInfo fieldThreadHandler = threadContextType.GetField("threadExceptionHandler", BindingFlags.NonPublic | BindingFlags.Instance);
			if (fieldThreadHandler == null)
				return null;
			return fieldThreadHandler.GetValue(threadContext) as ThreadExceptionEventHandler;
		}

		internal static void TraceException(object sender, Exception ex)
		{
			Devart.Shell.Utils.Tracer.WriteException(ex);
		}

		private static void HandleException(object sender, Exception ex)
		{
			InternalHandleException(sender, ex, true);
		}

		/// <summary>
		/// Steps run in this order: any handler can suppress the exception silently, before
		/// tracing; then it is traced and classified as a message exception, and otherwise as
		/// possibly fatal.
		/// </summary>
		private static void InternalHandleException(object sender, Exception ex, bool showReport)
		{
			bool isMessageException;

			foreach (IErrorHandler errorHandler in errorHandlers)
			{
				if (errorHandler.ShouldSuppressException(sender, ex)) 
					return;
			}
		
			TraceException(sender, ex);
			
			// For example, a plain exception that one handler claims as a message, while no
			// handler agrees to show it, is rethrown to the caller at the throw below.
			isMessageException = ex is MessageException;
			if (!isMessageException)		
				foreach(IErrorHandler errorHandler in errorHandlers)
				{
					isMessageException = errorHandler.IsMessageException(sender, ex);
					if (isMessageException)
						break;
				}

			if (isMessageException)
			{
				bool showMessage = (ex is MessageException);
				if (!showMessage)
					foreach(IErrorHandler errorHandler in errorHandlers)
					{
						showMessage = errorHandler.ShouldShowMessageException(sender, ex);
						if (showMessage)
							break;
					}
				
				if (!showMessage)
					throw ex;
				
				// The arguments mean terminating=false, fatal=false, showMessage=true, so
				// ShowErrorReport shows a simple error message instead of the report form.
				reportDelegate(sender, ex, false, false, true);
				return;
			}
			
			// Determine if this is a fatal exception
			bool isFatal = false;
			foreach(IErrorHandler errorHandler in errorHandlers)
			{
				isFatal = errorHandler.IsFatalException(sender, ex);
				if (isFatal)
					break;
			}

			// When showReport is false the exception has still been traced, but nothing is shown.
			if (showReport)
				reportDelegate(sender, ex, false, isFatal, false);
		}

		private static void ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			// Report exception only if there are no other handlers
			InternalHandleException(sender, e.Exception, previousThreadExceptionHandler == null);
			if (previousThreadExceptionHandler != null)
				previousThreadExceptionHandler(sender, e);
		}

		private static void UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{	
			// Thread abort exceptions are not of any interest
			if (e.ExceptionObject is ThreadAbortException)
				return;

			// The event can fire on any thread, so handling is marshalled to the synchronizing
			// thread when ServiceManager.SyncInvoke says it is required.
			ISynchronizeInvokeEx invoke = ServiceManager.SyncInvoke;
			if (invoke == null || !invoke.InvokeRequired)
				SyncUnhandledException(sender, e);
			else
				invoke.Invoke(new UnhandledExceptionEventHandler(SyncUnhandledException), new object[] {sender, e});
		}
		
		private static void SyncUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			if (!fatalErrorReported)
			{
				Exception ex = e.ExceptionObject as Exception;
				// ExceptionObject need not be an Exception, so a generic exception carrying a
				// resource message stands in for it.
				if (ex == null)
					ex = new Exception(ErrorsRes.Startup_UnknownError);
				if (e.IsTerminating)
				{
					// A terminating exception skips the handler filters; the flag is set before
					// reporting, so a second terminating exception raised while the report is open
					// is ignored.
					TraceException(sender, ex);
					fatalErrorReported = true;
					reportDelegate(sender, ex, true, true, false);
				}
				else
					HandleException(sender, ex);
			}
		}
		
		/// <summary>
		/// showMessage selects a plain message (the first non-null custom text from the handlers,
		/// else ex.Message); otherwise an UnexpectedError report form is shown.
		/// </summary>
		private static void ShowErrorReport(object sender, Exception ex, bool terminating, bool fatal, bool showMessage)
		{
			if (showMessage)
			{
				string message = null;
				
				foreach(IErrorHandler errorHandler in errorHandlers)
				{
					message = errorHandler.GetCustomMessage(ex);
					if (message != null)
						break;
				}
				
				if (message == null)
					message = ex.Message;
				
				// The message service is used only when the process is not unloading and the
				// service is registered and present; otherwise a MessageBox is used.
				if (!ServiceManager.IsUnloading && 
					ServiceManager.IsServiceRegistered(typeof(IMessageService)) && 
					ServiceManager.Messages != null)
					ServiceManager.Messages.ShowError(null, message);
				else
					MessageBox.Show(message, Application.SafeTopLevelCaptionFormat, 
						MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
			{
				UnexpectedError error = new UnexpectedError(ex, sender, terminating, fatal);
				error.ShowReportForm();			
			}
		}
		
		/// <summary>
		/// Replaces the window procedure of hWnd and remembers the old one in table. A handle
		/// already present is skipped, so a window is never wrapped twice in the same table.
		/// </summary>
		private static void TrackWindowMessages(IntPtr hWnd, Hashtable table, Devart.Common.UnsafeNativeMethods.WndProc windowProcedure)
		{
			if (table[hWnd] != null)
				return;

			IntPtr prevWndProc = IntPtr.Zero;
			if (Devart.Common.UnsafeNativeMethods.IsWindowUnicode(hWnd))
			{
				// An IntPtr.Size of 8 means a 64-bit process, which needs the SetWindowLongPtr
				// entry points; the W or A variant must match the window's character set.
				if (IntPtr.Size == 8)
					prevWndProc = Devart.Common.UnsafeNativeMethods.SetWindowLongPtrW(hWnd,
						(int)Devart.Common.WindowLong.GWL_WNDPROC, windowProcedure);
				else
					prevWndProc = Devart.Common.UnsafeNativeMethods.SetWindowLongW(hWnd,
						(int)Devart.Common.WindowLong.GWL_WNDPROC, windowProcedure);
			}
			else
			{
				if (IntPtr.Size == 8)
					prevWndProc = Devart.Common.UnsafeNativeMethods.SetWindowLongPtrA(hWnd,
						(int)Devart.Common.WindowLong.GWL_WNDPROC, windowProcedure);
				else
					prevWndProc = Devart.Common.UnsafeNativeMethods.SetWindowLongA(hWnd,
						(int)Devart.Common.WindowLong.GWL_WNDPROC, windowProcedure);
			}

			// A zero result means the replacement failed, so nothing is recorded.
			if (prevWndProc != IntPtr.Zero)
				table.Add(hWnd, prevWndProc);
		}
		
		/// <summary>
		/// Forwards a message to the saved window procedure, or to DefWindowProc when hWnd has no
		/// entry in table.
		/// </summary>
		private static int CallPrevWndProc(Hashtable table, IntPtr hWnd, int msg,
            IntPtr wParam, IntPtr lParam)
        {
			if (!table.Contains(hWnd))
			{
				if (Devart.Common.UnsafeNativeMethods.IsWindowUnicode(hWnd))
				    return Devart.Common.UnsafeNativeMethods.DefWindowProcW(hWnd, msg, wParam, lParam);
				else
				    return Devart.Common.UnsafeNativeMethods.DefWindowProcA(hWnd, msg, wParam, lParam);
			}
			
            int result;
            IntPtr prevWndProc = (IntPtr)table[hWnd];
			if (Devart.Common.UnsafeNativeMethods.IsWindowUnicode(hWnd))
			{
                // On WM_DESTROY the original procedure is restored and the entry removed before
                // the message is forwarded, so the table drops handles of destroyed windows.
                if (msg == (int)Devart.Common.WindowMessages.WM_DESTROY)
				{
					if (IntPtr.Size == 8)
						Devart.Common.UnsafeNativeMethods.SetWindowLongPtrW(hWnd,
							(int)Devart.Common.WindowLong.GWL_WNDPROC, 
							(IntPtr)prevWndProc);
					else
						Devart.Common.UnsafeNativeMethods.SetWindowLongW(hWnd,
							(int)Devart.Common.WindowLong.GWL_WNDPROC, 
							prevWndProc.ToInt32());
					
					table.Remove(hWnd);
				}
				result = Devart.Common.UnsafeNativeMethods.CallWindowProcW(prevWndProc, hWnd, msg, wParam, lParam);
			}
			else
			{
				if (msg == (int)Devart.Common.WindowMessages.WM_DESTROY)
				{
					if (IntPtr.Size == 8)
						Devart.Common.UnsafeNativeMethods.SetWindowLongPtrA(hWnd,
							(int)Devart.Common.WindowLong.GWL_WNDPROC, 
							prevWndProc);
					else
						Devart.Common.UnsafeNativeMethods.SetWindowLongA(hWnd,
							(int)Devart.Common.WindowLong.GWL_WNDPROC, 
							prevWndProc.ToInt32());

					table.Remove(hWnd);
				}
				result = Devart.Common.UnsafeNativeMethods.CallWindowProcA(prevWndProc, hWnd, msg, wParam, lParam);
			}
			return result;
		}
		
		/// <summary>
		/// The CBT hook sees window creation and focus changes for the current thread, and always
		/// passes the call on through CallNextHookEx.
		/// </summary>
		private static int HookWndProc(int nCode, IntPtr wParam, IntPtr lParam)
		{
			switch ((Devart.Common.HookCode)nCode)
			{
				case Devart.Common.HookCode.HCBT_CREATEWND : 
			    {
			        // For HCBT_CREATEWND, wParam holds the new window's handle; only class names
			        // containing WindowsForms get the creation-stage subclass.
			        StringBuilder className = new StringBuilder(256);
				    Devart.Common.UnsafeNativeMethods.GetClassName((int)wParam, className, className.Capacity - 1);
				    if (className.ToString().IndexOf("WindowsForms") >= 0)
				    	TrackWindowMessages(wParam, procTableInit, wndProcInit);
			        break;
			    }
				case Devart.Common.HookCode.HCBT_SETFOCUS: 
				    // For HCBT_SETFOCUS, wParam is the handle of the window receiving focus, and
				    // it is passed as the sender.
				    if (focusChanged != null)
				    	focusChanged(wParam, EventArgs.Empty);
				    break;
			}
			return Devart.Common.UnsafeNativeMethods.CallNextHookEx(prevHookProc, nCode, wParam, lParam);
		}

		/// <summary>
		/// Runs the original procedure first, then, on a successful WM_NCCREATE or WM_CREATE, lets
		/// the handlers decide whether the window gets the long-term WrappedWndProc subclass.
		/// </summary>
		private static int WrappedWndProcInit(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			try
			{
				int result = CallPrevWndProc(procTableInit, hWnd, msg, wParam, lParam);
				if ((msg == (int)Devart.Common.WindowMessages.WM_CREATE) || (msg == (int)Devart.Common.WindowMessages.WM_NCCREATE))
				{
	                // A WM_CREATE result of -1 or a WM_NCCREATE result of 0 means the window
	                // refused creation, so it is not tracked.
	                if (((msg == (int)Devart.Common.WindowMessages.WM_CREATE) && (result == -1)) ||
				        ((msg == (int)Devart.Common.WindowMessages.WM_NCCREATE) && (result == 0)))
						return result;

					// Control.FromHandle yields null for windows that have no WinForms Control,
					// and those windows are never tracked.
					Control control = Control.FromHandle(hWnd);
					if (control != null)
					{
						foreach(IErrorHandler errorHandler in errorHandlers)
						{
							if (errorHandler.ShouldTrackMessages(control))
							{
								TrackWindowMessages(hWnd);
								break;
							}
						}
					}
					
	                // The creation-stage entry is removed after the first WM_NCCREATE or WM_CREATE
	                // the original procedure accepts.
	                procTableInit.Remove(hWnd);
				}
				return result;
			}
			catch (Exception ex)
			{
				// A Win32Window wrapper gives handlers a sender when the handle has no Control; 0
				// is returned as the message result after an exception.
				object sender = Control.FromHandle(hWnd);
				if (sender == null)
					sender = new Win32Window(hWnd);
				try
				{
					HandleException(sender, ex);
				}
				catch (Exception)
				{
					// A message exception passed back is not allowed into native code.
				}
				return 0;
			}
		}
		
		/// <summary>
		/// Same exception barrier as WrappedWndProcInit, for windows chosen by ShouldTrackMessages,
		/// without the creation-time checks.
		/// </summary>
		private static int WrappedWndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			try
			{
				int result = CallPrevWndProc(procTable, hWnd, msg, wParam, lParam);
				return result;
			}
			catch (Exception ex)
			{
				object sender = Control.FromHandle(hWnd);
				if (sender == null)
					sender = new Win32Window(hWnd);
				try
				{
					HandleException(sender, ex);
				}
				catch (Exception)
				{
					// A message exception passed back is not allowed into native code.
				}
				return 0;
			}
		}
		
		// Delegates
		public delegate void ReportExceptionDelegate(object sender, Exception ex, 
			bool terminating, bool fatal, bool showMessage);
	}
}
