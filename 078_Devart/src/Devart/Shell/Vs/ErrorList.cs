/*
 * Connects the shell's error list to the Visual Studio task list. VsError wraps each IError in an
 * ErrorTask, converting its category and its 1-based position, and routes navigation back to an
 * error provider. VsErrorListService keeps its VsError list and the provider's Tasks collection in
 * the same order under one lock, so an index in one names the same error in the other. It raises
 * its added, changed and removed events asynchronously through the shell's synchronizing object.
 * VsDebugProgramLauncher, exposed to COM through three subclasses, connects to a remoting proxy
 * named on its command line and publishes it to the debugger until the proxy stops reporting
 * itself alive.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.Win32;

using Devart.Shell.Collections;
using Devart.Shell.Debugging;
using Devart.Shell.Utils;
using System.IO.Compression;
using Devart.Shell.Controls;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Debugger.Interop;
using Microsoft.VisualStudio;
using Devart.Shell.TextEditor;
using System.Threading;
using System.Runtime.Remoting.Channels.Tcp;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;
using System.ComponentModel.Design;
using Devart.Shell.TextEditor.Interfaces;
using DevExpress.XtraEditors;

#region Using Ole namespaces

using OleInterop = Microsoft.VisualStudio.OLE.Interop;

#endregion


namespace Devart.Shell.Vs {
  #region VsError class

  sealed class VsError {

    #region Fields

    private ErrorTask errorTask;
    private IError error;

    #endregion

    #region Constructor

    public VsError(IError error) {
      this.error = error;

      this.errorTask = new ErrorTask();
      // Error and CriticalError both become task errors; any other category leaves the ErrorTask's
      // default category in place.
      switch(error.Category) {
        case ErrorCategory.Error :
        case ErrorCategory.CriticalError :
          errorTask.ErrorCategory = TaskErrorCategory.Error;
          break;

        case ErrorCategory.Warning :
          errorTask.ErrorCategory = TaskErrorCategory.Warning;
          break;

        case ErrorCategory.Information :
          errorTask.ErrorCategory = TaskErrorCategory.Message;
          break;

      }

      errorTask.Line = error.Line > 0 ? error.Line - 1 : 0;
      errorTask.Column = error.Column > 0 ? error.Column - 1 : 0;
      errorTask.Document = error.Moniker;
      errorTask.Text = error.Description;

      errorTask.Navigate += new EventHandler(OnNavigate);
      errorTask.Help += new EventHandler(OnShowHelp);
    }

    #endregion

    #region Properties

    public ErrorTask ErrorTask {
      get {
        return this.errorTask;
      }
    }

    public IError Error {
      get {
        return this.error;
      }
    }

    #endregion

    #region Event processing

    private void OnNavigate(object sender, EventArgs args) {
      try {
        IErrorProvider errorProvider = null;

        if(error != null) {
          errorProvider = error.ErrorProvider;
          // When no provider is attached yet, the document is opened in an editor and used as the
          // provider, provided it implements IErrorProvider.
          if (errorProvider == null && !String.IsNullOrEmpty(error.Moniker)) {
            IDocumentWindow window = ServiceManager.UIShell.OpenEditor(error.Moniker, "Code", this.error.EditorFactoryId, Encoding.Default, null, null);
            if (window != null) {
              errorProvider = window.Document as IErrorProvider;
              // The new provider is attached to every listed error with the same moniker, so
              // navigating to those errors later does not open the editor again.
              for (int count = ServiceManager.ErrorList.Count, i = 0; i < count; i++) {
                IError er = ServiceManager.ErrorList[i];
                if(er.Moniker == this.error.Moniker)
                  er.ErrorProvider = errorProvider;
              }
            }
          }
        }

        if(errorProvider != null)
          errorProvider.NavigateToError(this.error);
      } catch(Exception e) {
        // Any failure while opening or navigating is written to the trace instead of being
        // propagated to the task list.
        Tracer.WriteException(e);
      }
    }

    private void OnShowHelp(object sender, EventArgs args) {
      ServiceManager.Messages.ShowError(null, @"Help is not available.");
    }

    #endregion

  }
  #endregion

  #region VsErrorListService class

  sealed partial class VsErrorListService : ErrorListProvider, IErrorListService, IService {
    #region Fields

    private IToolWindow window;

    private List<VsError> errorList;
    /// <summary>
    /// This is the shell's invoke target; EnqueueCall posts every change event through it.
    /// </summary>
    private ISynchronizeInvoke synchronizingObject;

    #endregion

    #region Constructor

    public VsErrorListService(IVsServiceProvider serviceProvider) : base(serviceProvider) {
      errorList = new List<VsError>();

      window = ServiceManager.Windows.FindToolWindow(ToolWindows.ErrorList);

      this.synchronizingObject = ServiceManager.SyncInvoke;

      ServiceManager.Documents.DocumentSaved += OnDocumentSaved;
    }

    #endregion

    #region Event processing

    private void OnDocumentSaved(IDocument document, string prevMoniker) {
      // Only a save that changed the document's moniker matters; for any other save the method
      // returns at once.
      if (prevMoniker != document.Moniker) {
        IList<IError> errors = new List<IError>();

        try {
          // Refresh is suspended while tasks are swapped, and the finally block resumes it even if
          // the swap throws.
          this.SuspendRefresh();

          lock (SyncRoot) {
            for (int i = 0; i < Count; i++) {
              VsError error = errorList[i];
              if (error.Error.Moniker == prevMoniker) {
                error.Error.Moniker = document.Moniker;
                // A new VsError is built because ErrorTask.Document is copied from the moniker
                // only in the VsError constructor. The old task is replaced at the same index in
                // both lists, which keeps them parallel.
                VsError vsError = new VsError(error.Error);
                int j = this.Tasks.IndexOf(error.ErrorTask);
                this.Tasks.RemoveAt(j);
                errorList[j] = vsError;
                this.Tasks.Insert(j, vsError.ErrorTask);
                errors.Add(error.Error);
              }
            }
          }
        }
        finally
        {
          this.ResumeRefresh();
        }

        // The changed event is queued only after the lock is released and refresh resumes, and it
        // lists only the errors whose moniker was rewritten.
        if (errors.Count > 0)
          this.EnqueueCall<ErrorListEventArgs>(this.OnErrorsChanged, new ErrorListEventArgs(errors));
      }
    }

    private IList<IError> GetErrors() {
      List<IError> result = new List<IError>(errorList.Count);
      for (int i = 0; i < errorList.Count; i++)
        result.Add(errorList[i].Error);
      return result;
    }

    private void OnErrorsAdded(ErrorListEventArgs e) {
      this.ErrorsAdded?.Invoke(this, e);
    }

    private void OnErrorsChanged(ErrorListEventArgs e) {
      this.ErrorsChanged?.Invoke(this, e);
    }

    private void OnErrorsRemoved(ErrorListEventArgs e) {
      this.ErrorsRemoved?.Invoke(this, e);
    }

    /// <summary>
    /// BeginInvoke returns without waiting, so handlers run later on the synchronizing object's
    /// thread, and the list may have changed again by the time they run.
    /// </summary>
    private void EnqueueCall<T>(Action<T> method, T parameter) {
      this.synchronizingObject.BeginInvoke(method, new object[] { parameter });
    }

    #endregion

    #region Properties

    /// <summary>
    /// One lock object guards errorList and Tasks together; callers can take it too when they need
    /// to read several items consistently.
    /// </summary>
    public object SyncRoot {
      get { return ((ICollection)errorList).SyncRoot; }
    }

    public IError this[int index] {
      get {
        lock (SyncRoot) {
          // An out-of-range index returns null instead of throwing.
          if (index < 0 || index >= errorList.Count)
            return null;
          return errorList[index].Error;
        }
      }
    }

    public int Count {
      get {
        lock (SyncRoot)
          return errorList.Count;
      }
    }

    public IWindow Window {
      get {
        return this.window;
      }
    }

    #endregion

    #region IErrorListService Members

    public void Add(IError error) {
      VsError vsError = new VsError(error);
      lock (SyncRoot) {
        errorList.Add(vsError);
        Tasks.Add(vsError.ErrorTask);
      }
      this.EnqueueCall(this.OnErrorsAdded, new ErrorListEventArgs(new IError[] { error }));
    }

    /// <summary>
    /// The lock is taken separately for each error, so other threads may interleave between items,
    /// but one added event covers the whole batch.
    /// </summary>
    public void Add(IList<IError> errors) {
      foreach(IError error in errors) {
        VsError vsError = new VsError(error);
        lock (SyncRoot) {
          errorList.Add(vsError);
          Tasks.Add(vsError.ErrorTask);
        }
      }
      this.EnqueueCall(this.OnErrorsAdded, new ErrorListEventArgs(errors));
    }

    public void Clear() {
      IList<IError> errors = new List<IError>();
      lock (SyncRoot) {
        foreach (VsError error in errorList) {
          // Every provider is told about its removal before the lists are emptied.
          this.NotifyProviderOfErrorRemoval(error.Error);
          errors.Add(error.Error);
        }
        errorList.Clear();
        Tasks.Clear();
      }
      // Clearing an already empty list raises no event.
      if(errors.Count > 0)
        this.EnqueueCall(this.OnErrorsRemoved, new ErrorListEventArgs(errors));
    }

    public void RemoveError(IError error) {
      List<IError> errors = new List<IError>(1);
      lock (SyncRoot) {
        // The provider is notified even when the error turns out not to be in the list.
        this.NotifyProviderOfErrorRemoval(error);

        int errorIndex = -1;
        for(int i = 0; i < errorList.Count; i++) {
          if(errorList[i].Error == error) {
            errorIndex = i;
            break;
          }
        }

        // The same index is removed from both parallel lists. An error that is not found leaves
        // both lists unchanged and raises nothing.
        if(errorIndex >= 0) {
          errorList.RemoveAt(errorIndex);
          Tasks.RemoveAt(errorIndex);
          errors.Add(error);
        }
      }

      if(errors.Count > 0)
        this.EnqueueCall(this.OnErrorsRemoved, new ErrorListEventArgs(errors));
    }

    public void RemoveErrors(IErrorProvider errorProvider) {
      if(errorProvider == null)
        throw new ArgumentNullException("errorProvider");

      // Without this check, a null argument would match every error that has no provider.
      RemoveErrors(error => error.ErrorProvider == errorProvider);
    }

    public void RemoveErrors(string moniker) {
      RemoveErrors(error => error.Moniker == moniker);
    }

    public void RemoveErrors(Predicate<IError> criteria) {
      // i advances only when nothing is removed, because RemoveAt shifts the next item into slot
      // i. For example, with [a, b, c] where a and b match, i stays 0 while a and then b are
      // removed, then c fails the test and i becomes 1.
      int i = 0;
      IError error;

      IList<IError> errors = new List<IError>();

      lock (SyncRoot)
        while (i < Count) {
          error = errorList[i].Error;
          if (criteria(error)) {
            NotifyProviderOfErrorRemoval(error);
            errorList.RemoveAt(i);
            Tasks.RemoveAt(i);
            errors.Add(error);
          } else
            i++;
        }

      if (errors.Count > 0)
        this.EnqueueCall(this.OnErrorsRemoved, new ErrorListEventArgs(errors));
    }

    /// <summary>
    /// Sorts the wrappers by their errors and rebuilds Tasks in the new order. Listeners receive a
    /// removed event and then an added event carrying the full list, not a changed event, and an
    /// empty list raises nothing.
    /// </summary>
    public void SortErrors(Comparison<IError> comparison) {
      if (errorList.Count == 0)
        return;
      IList<IError> errors;
      lock (SyncRoot) {
        errorList.Sort((x, y) => comparison(x.Error, y.Error));
        Tasks.Clear();
        foreach (VsError vsError in errorList)
          Tasks.Add(vsError.ErrorTask);
        errors = this.GetErrors();
      }
      this.EnqueueCall(this.OnErrorsRemoved, new ErrorListEventArgs(errors));
      this.EnqueueCall(this.OnErrorsAdded, new ErrorListEventArgs(errors));
    }

    /// <summary>
    /// The action acts as a predicate. Each error for which it returns true is wrapped again, so
    /// its ErrorTask is rebuilt from the error's current fields, and one changed event lists those
    /// errors.
    /// </summary>
    public void ForEach(Predicate<IError> action) {
      if(errorList.Count == 0)
        return;

      List<IError> errors = new List<IError>();

      lock (SyncRoot) {
        for(int i = 0; i < errorList.Count; i++)
          if(action(errorList[i].Error)) {
            VsError error = new VsError(errorList[i].Error);
            int j = this.Tasks.IndexOf(errorList[i].ErrorTask);
            this.Tasks.RemoveAt(j);
            errorList[j] = error;
            this.Tasks.Insert(j, error.ErrorTask);
            errors.Add(errorList[i].Error);
          }

        if (errors.Count > 0)
          this.EnqueueCall(this.OnErrorsChanged, new ErrorListEventArgs(errors));
      }
    }

    public void SelectError(IError error) {
    }

    /// <summary>
    /// Unsubscribes from saves, empties the list and releases the window. errorList is null
    /// afterwards, so Unload must be the last call made on the service.
    /// </summary>
    public void Unload() {
      ServiceManager.Documents.DocumentSaved -= OnDocumentSaved;
      lock (SyncRoot) {
        errorList.Clear();
        errorList = null;

        window = null;

        GC.SuppressFinalize(this);
      }
      Dispose();
    }

    public event EventHandler<ErrorListEventArgs> ErrorsAdded;
    public event EventHandler<ErrorListEventArgs> ErrorsChanged;
    public event EventHandler<ErrorListEventArgs> ErrorsRemoved;
    #endregion
  }

  #endregion

  public class VsDebugProgramLauncher : Devart.Shell.Debugging.IVsProgramLauncher {
    [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcessId")]
    extern static uint GetCurrentProcessId();

    [DllImport("kernel32.dll", EntryPoint = "GetCurrentThreadId")]
    extern static uint GetCurrentThreadId();

    /// <summary>
    /// An exception from MainProc is shown in a message box and turned into -1. A normal run
    /// returns 0, and an empty argument array returns -1.
    /// </summary>
    public int LaunchProgram(int numArgs, string[] args) {
      int retVal = 0;

      try {
        retVal = MainProc(args);
      } catch (Exception ex) {
        MessageBox.Show(ex.Message, "Critical Error",
          MessageBoxButtons.OK, MessageBoxIcon.Error);
        retVal = -1;
      }

      return retVal;
    }

    int MainProc(string[] args) {
      if (args.Length == 0) {
        return -1;
      }

      // The first argument is the remoting URI of the proxy object; no other argument is read.
      string uri = args[0];

      // Registers a TCP client channel and maps VsDebugProgramProxy to the URI, so
      // Activator.GetObject returns a proxy to the remote object.
      ChannelServices.RegisterChannel(new TcpChannel(), false);
      RemotingConfiguration.RegisterWellKnownClientType(typeof(VsDebugProgramProxy),
                                                        uri);

      VsDebugProgramProxy programNode = null;
      try {
        programNode = Activator.GetObject(typeof(VsDebugProgramProxy),
                                          uri) as VsDebugProgramProxy;
      } catch (Exception ex) {
        MessageBox.Show("Could not create program!" + Environment.NewLine +
                        "URL: \"" + uri + "\"" + Environment.NewLine +
                        "Msg: " + ex.Message,
                        "Critical Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return -1;
      }

      // The current process and thread ids are written to the remote object before OnCreate is
      // called.
      programNode.ProcessId = GetCurrentProcessId();
      programNode.ThreadId = GetCurrentThreadId();
      
      programNode.OnCreate();

      // Publishes the proxy as a debug program node. A failing HRESULT is thrown as an exception,
      // which LaunchProgram then reports.
      IDebugProgramPublisher2 idebugProgramPublisher = new DebugProgramPublisher() as IDebugProgramPublisher2;
      int retVal = idebugProgramPublisher.PublishProgramNode(programNode);

      Marshal.ThrowExceptionForHR(retVal);

      // Polls the remote Alive flag every 50 ms, blocking this thread until it turns false, and
      // then unpublishes the node.
      while (programNode.Alive) {
        System.Threading.Thread.Sleep(50);
      }

      idebugProgramPublisher.UnpublishProgramNode(programNode);
      idebugProgramPublisher = null;

      programNode = null;

      return 0;
    }
  }

  #region registered instances
  /// <summary>
  /// Each subclass carries its own COM class id and inherits all of its behaviour, so the launcher
  /// can be created through any of the three registrations.
  /// </summary>
  [Guid("55E59283-E9E2-40e9-B147-276EB06AF080")]
  [System.Runtime.InteropServices.ComVisible(true)]
  public class VsDebugProgramLauncher80 : VsDebugProgramLauncher {}

  [Guid("55E59283-E9E2-40e9-B147-276EB06AF090")]
  [System.Runtime.InteropServices.ComVisible(true)]
  public class VsDebugProgramLauncher90 : VsDebugProgramLauncher {}

  [Guid("55E59283-E9E2-40e9-B147-276EB06AF100")]
  [System.Runtime.InteropServices.ComVisible(true)]
  public class VsDebugProgramLauncher100 : VsDebugProgramLauncher {}
  #endregion
}
