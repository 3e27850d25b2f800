/*
 * Registers an OCI change-notification subscription and turns its native callbacks into
 * SubscriptionChangeArgs for .NET handlers. Register reads the settings OneShot, Reliable,
 * Timeout, ChangeTypes, QueryBased and NotificationDetail, allocates the handle, sets its
 * attributes, gives OCI a function pointer to OnNotify and registers. OnNotify reads the
 * notification descriptor through ReadNotification and passes the result to the
 * notificationReceived handlers. Unregister runs from Dispose or after a one-shot notification: it
 * unregisters, frees the handle and the callback GCHandle, then raises closed, which reaches each
 * bound command's OnDependencyClosed and the environment's RemoveSubscription. A non-zero Handle
 * marks the subscription as allocated and blocks further changes to its settings.
 */
using System;
using Devart.Data;

using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Devart.Data.Oracle
{
  internal class ChangeNotificationSubscription : IDisposable
  {
    /// <summary>
    /// Zero until Register allocates the subscription handle, and zero again after Unregister;
    /// Register, Dispose, Unregister and CheckNotRegistered all test it.
    /// </summary>
    internal HandleRef Handle;
    /// <summary>
    /// Environment, Native and Context are set by Register from the command passed to it, so
    /// Unregister, ReadNotification and BindToStatement need Register to have run first.
    /// </summary>
    internal OciEnvironment Environment;
    internal OciApi Native;
    internal OciCommand Context;
    
    /// <summary>
    /// Process-wide value that each Register applies to the environment handle while it is
    /// non-zero; zero skips that attribute.
    /// </summary>
    private static int sharedAttribute = 0;
    /// <summary>
    /// Holds the delegate behind the native function pointer so it stays reachable as long as this
    /// object does.
    /// </summary>
    private OciApi.OCISubscriptionNotify notifyCallback;
    internal bool Grouping;
    internal bool OneShot;
    internal bool Reliable;
    /// <summary>
    /// Sent to OCI only when non-zero; the one-argument constructor sets 50000.
    /// </summary>
    internal int Timeout;
    internal ChangeOperation ChangeTypes;
    private bool queryBased;
    internal NotificationDetail NotificationDetail;

    private EventHandler closed;
    /// <summary>
    /// True from a successful register call until Unregister; OnNotify clears it for one-shot
    /// subscriptions so Unregister skips the server-side unregister call.
    /// </summary>
    private bool registered;
    private NotificationHandler notificationReceived;
    /// <summary>
    /// Keeps the callback delegate alive for the native side until Unregister frees it.
    /// </summary>
    private GCHandle callbackHandle;
    private IntPtr callbackPointer;
    /// <summary>
    /// Serializes Unregister when Dispose runs, including the Dispose that OnNotify makes for
    /// one-shot subscriptions.
    /// </summary>
    private object syncRoot = new Object();
    private static bool enabled = true;

    public ChangeNotificationSubscription()
    {
      // Defaults are query-based registration with best-effort detail; both feed the last
      // attribute that Register sets before registering.
      this.queryBased = true;
      this.NotificationDetail = NotificationDetail.BestEffort;
    }

    public ChangeNotificationSubscription(OracleCommand command)
      : this(command, false, 50000, false)
    {
    }

    public ChangeNotificationSubscription(OracleCommand command, bool oneShot, int timeout, bool reliable)
      : this()
    {
      this.OneShot = oneShot;
      this.Timeout = timeout;
      this.Reliable = reliable;
      this.BindCommand(command);
    }

    /// <summary>
    /// Attaches this subscription to one command through a DependencyBinding and hooks the
    /// command's OnDependencyClosed to closed, so Unregister notifies the command. Null is
    /// rejected, and so is a command that already carries a dependency.
    /// </summary>
    public void BindCommand(OracleCommand command) {
      if (command == null) {
        throw new ArgumentNullException("cmd");
      }

      if (command.Dependency != null) {
        throw new Exception("Cannot bind more than one OracleDependency to OracleCommand");
      }

      DependencyBinding binding = new DependencyBinding(this);
      closed += new EventHandler(command.OnDependencyClosed);
      command.Dependency = binding;
    }

    ~ChangeNotificationSubscription() {
      this.Dispose(false);
    }

    public void Dispose() {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Does work only when disposing is true and a handle is allocated, and does it under syncRoot;
    /// Unregister checks the handle again inside the lock, so two concurrent disposals unregister
    /// once.
    /// </summary>
    private void Dispose(bool disposing) {
      if (disposing && this.Handle.Handle != IntPtr.Zero) {
        lock (syncRoot) {
          Unregister();
        }
      }
    }

    /// <summary>
    /// Undoes Register. The server call runs only while registered is true, but the handle is freed
    /// whenever it is non-zero, which covers a one-shot subscription that has already fired.
    /// </summary>
    private void Unregister() {
      if (this.Handle.Handle != IntPtr.Zero) {
        if (this.registered) {
          this.Native.OCISubscriptionUnRegister(Context.ServiceContext(), this.Handle, Environment.ErrorHandle(), 0);
        }
        Environment.Check(this.Native.OCIHandleFree(this.Handle, 13u));
        // Resetting to an empty HandleRef lets QueryBased be set again and lets a later Register
        // allocate a new handle.
        this.Handle = new HandleRef();
        this.registered = false;
        if (this.callbackHandle.IsAllocated) {
          this.callbackHandle.Free();
        }
        // closed is raised before RemoveSubscription is detached, so the environment still hears
        // of this close; detaching it afterward keeps a later Register from adding a second copy
        // of that handler.
        if (closed != null) {
          closed(this, null);
        }
        closed -= new EventHandler(Environment.RemoveSubscription);
      }
    }

    public bool QueryBased
    {
      get
      {
        return this.queryBased;
      }
      set
      {
        // Throws once a handle exists, because the value is read only during Register.
        this.CheckNotRegistered("QueryBasedNotification");
        this.queryBased = value;
      }
    }

    private void CheckNotRegistered(string propertyName) {
      if (this.Handle.Handle != IntPtr.Zero) {
        throw new Exception(
            string.Format("Cannot change property {0} after subscription registration", propertyName));
      }
    }

    /// <summary>
    /// Returns at once if a handle is already allocated. Otherwise it takes Context, Environment
    /// and Native from the command, allocates the handle, sets attributes from the current
    /// settings, installs the callback and registers, all before registered becomes true; a failing
    /// Check throws out at that step.
    /// </summary>
    internal void Register(OciCommand command) {
      if (this.Handle.Handle != IntPtr.Zero) {
        return;
      }

      if (command == null) {
        throw new Exception("Database Change Notification supported in OCI mode only");
      }

      this.Context = command;
      this.Environment = this.Context.Environment();
      this.Native = this.Environment.Api();

      IntPtr value;
      this.Environment.Check(this.Native.OCIHandleAlloc(this.Environment.EnvHandle(), out value, 13u, 0u, 0u));
      this.Handle = new HandleRef(this, value);

      int value1 = 2;
      this.Environment.Check(this.Native.OCIAttrSet(this.Handle, 13u, ref value1, 4, 98u, this.Environment.ErrorHandle()));

      // Applied to the environment handle, not to this subscription's handle.
      if (ChangeNotificationSubscription.sharedAttribute != 0) {
        this.Environment.Check(this.Native.OCIAttrSet(this.Environment.EnvHandle(), 1u, ref ChangeNotificationSubscription.sharedAttribute, 4, 390u, this.Environment.ErrorHandle()));
      }

      int value2 = this.Grouping ? 1 : 0;
      this.Environment.Check(this.Native.OCIAttrSet(this.Handle, 13u, ref value2, 4, 402u, this.Environment.ErrorHandle()));

      // Stored in a field before marshaling so the delegate outlives this method.
      this.notifyCallback = this.OnNotify;

      // StructureToPtr writes the delegate field as a native function pointer, and reading the
      // first pointer back gives that address. The scratch buffer is freed in finally, while the
      // GCHandle keeps the delegate alive.
      IntPtr ptr = Marshal.AllocHGlobal(20);
      try {
        CallbackHolder holder = new CallbackHolder();
        holder.Callback = this.notifyCallback;

        this.callbackHandle = GCHandle.Alloc(holder.Callback);
        Marshal.StructureToPtr(holder, ptr, false);
        this.callbackPointer = Marshal.ReadIntPtr(ptr);
      }
      finally {
        Marshal.FreeHGlobal(ptr);
      }
      
      // The callback attribute has to be in place before OCISubscriptionRegister is called below.
      this.Environment.Check(this.Native.OCIAttrSet(this.Handle, 13u, this.callbackPointer, 0, 95u, this.Environment.ErrorHandle()));

      // Example: OneShot and Reliable both true give 16 | 1 = 17, OneShot alone gives 16, and
      // neither gives 0, which is still sent.
      int value3 = (this.OneShot ? 16 : 0) | (this.Reliable ? 1 : 0);
      this.Environment.Check(this.Native.OCIAttrSet(this.Handle, 13u, ref value3, 4,
          225u, this.Environment.ErrorHandle()));

      // Passes the Timeout field itself by reference.
      if (this.Timeout != 0) {
        this.Environment.Check(this.Native.OCIAttrSet(this.Handle, 13u, ref this.Timeout, 4,
            227u, this.Environment.ErrorHandle()));
      }

      // Sent only when some change type is chosen; the enum's int value is passed unchanged.
      if (this.ChangeTypes != ChangeOperation.None) {
        int value4 = (int) this.ChangeTypes;
        this.Environment.Check(this.Native.OCIAttrSet(this.Handle, 13u, ref value4, 4,
            403u, this.Environment.ErrorHandle()));
      }

      // Sent only for query-based subscriptions on a client version of at least 11000000. Example:
      // BestEffort detail gives 1 | 2 = 3; any other detail gives 1.
      if (this.queryBased && this.Environment.ClientVersion() >= 11000000) {
        int value5 = 1;
        if (this.NotificationDetail == NotificationDetail.BestEffort) {
          value5 |= 2;
        }

        this.Environment.Check(this.Native.OCIAttrSet(this.Handle, 13u, ref value5, 4,
            229u, this.Environment.ErrorHandle()));
      }

      // Registers the raw pointer allocated above, not the HandleRef.
      this.Environment.Check(this.Native.OCISubscriptionRegister(Context.ServiceContext(), ref value, 1, this.Environment.ErrorHandle(), 0));

      registered = true;

      // Adds the subscription to the environment and hooks RemoveSubscription to closed, so the
      // closed event raised in Unregister calls it.
      Environment.AddSubscription();
      closed += new EventHandler(Environment.RemoveSubscription);
    }

    /// <summary>
    /// Native callback for each notification. For one-shot subscriptions registered is cleared
    /// first, so the Dispose at the end frees the handle without asking the server to unregister.
    /// Handler exceptions are swallowed so that none reaches the native caller, and the method
    /// returns 0 in every case.
    /// </summary>
    private short OnNotify(IntPtr context, IntPtr subscription, IntPtr payload, uint payloadLength, IntPtr descriptor, uint mode) {
      if (this.OneShot) {
        this.registered = false;
      }

      SubscriptionChangeArgs args = new SubscriptionChangeArgs();
      this.ReadNotification(descriptor, args);

      if (this.notificationReceived != null) {
        try {
          this.notificationReceived(this, args);
        }
        catch {
        }
      }

      if (this.OneShot)
        Dispose();
      return 0;
    }

    /// <summary>
    /// Fills args from the descriptor: the status first, then for each changed table one
    /// table-level change followed by one change per row id. A null table or row element sets Error
    /// and stops, keeping the changes already added; any exception also ends in Error instead of
    /// escaping to OnNotify.
    /// </summary>
    private void ReadNotification(IntPtr descriptor, SubscriptionChangeArgs args) {
      try {
        HandleRef handleRef = new HandleRef(this, descriptor);

        IntPtr value;
        IntPtr size;
        this.Environment.Check(this.Native.OCIAttrGet(handleRef, 77u, 
          out value, out size, 406u, this.Environment.ErrorHandle()));

        args.StatusValue = (NotificationStatus) (int) value;

        IntPtr tableCollection;
        this.Environment.Check(this.Native.OCIAttrGet(handleRef, 77u, 
          out tableCollection, out size, 408u, this.Environment.ErrorHandle()));
        
        HandleRef tableCollectionRef = new HandleRef(this, tableCollection);

        int tableCount;
        // A null collection means zero tables, not an error.
        if (tableCollection != IntPtr.Zero) {
          this.Environment.Check(this.Native.OCICollSize(this.Environment.EnvHandle(), this.Environment.ErrorHandle(), tableCollectionRef, out tableCount));
        }
        else {
          tableCount = 0;
        }

        for (int i = 0; i < tableCount; i++) {
          bool exists;
          IntPtr element;
          IntPtr indicator;

          this.Environment.Check(this.Native.OCICollGetElem(this.Environment.EnvHandle(), this.Environment.ErrorHandle(), tableCollectionRef, i, 
            out exists, out element, out indicator));
          if (element == IntPtr.Zero) {
            args.StatusValue = NotificationStatus.Error;
            return;
          }

          // The collection element points to the descriptor pointer, so it is dereferenced once
          // before use.
          element = Marshal.ReadIntPtr(element);
          HandleRef tableRef = new HandleRef(this, element);

          IntPtr tableNamePtr;
          this.Environment.Check(this.Native.OCIAttrGet(tableRef, 78u, 
            out tableNamePtr, out size, 409u, this.Environment.ErrorHandle()));
          
          string tableName = null;
          if (tableNamePtr != IntPtr.Zero) {
            tableName = Marshal.PtrToStringAnsi(tableNamePtr);
          }

          IntPtr tableOptions;
          this.Environment.Check(this.Native.OCIAttrGet(tableRef, 78u, 
            out tableOptions, out size, 410u, this.Environment.ErrorHandle()));
          
          ChangeOperation tableOperation = (ChangeOperation) (int) tableOptions;

          // Adds the table-level row first, so the first row id below with a matching operation
          // can fill its empty RowId cell.
          args.AddChange(tableName, tableOperation);

          IntPtr rowCollection;
          this.Environment.Check(this.Native.OCIAttrGet(tableRef, 78u, out rowCollection,
              out size, 411u, this.Environment.ErrorHandle()));

          HandleRef rowCollectionRef = new HandleRef(this, rowCollection);

          int rowCount;
          if (rowCollection != IntPtr.Zero) {
            this.Environment.Check(this.Native.OCICollSize(this.Environment.EnvHandle(), this.Environment.ErrorHandle(), rowCollectionRef, out rowCount));
          }
          else {
            rowCount = 0;
          }
          for (int j = 0; j < rowCount; j++) {
            this.Native.OCICollGetElem(this.Environment.EnvHandle(), this.Environment.ErrorHandle(), rowCollectionRef, j, out exists, out element, out indicator);
            if (element == IntPtr.Zero) {
              args.StatusValue = NotificationStatus.Error;
              return;
            }
            element = Marshal.ReadIntPtr(element);
            HandleRef rowRef = new HandleRef(this, element);

            IntPtr rowIdPtr;
            this.Native.OCIAttrGet(rowRef, 79u,
              out rowIdPtr, out size, 412u, this.Environment.ErrorHandle());
            
            string rowId = null;
            if (rowIdPtr != IntPtr.Zero) {
              rowId = Marshal.PtrToStringAnsi(rowIdPtr);
            }

            IntPtr rowOperation;
            this.Environment.Check(this.Native.OCIAttrGet(rowRef, 79u, 
              out rowOperation, out size, 413u, 
              this.Environment.ErrorHandle()));
            
            ChangeOperation eventFlags = (ChangeOperation) (int) rowOperation;
            args.AddChange(tableName, eventFlags, rowId);
          }
        }
      }
      catch {
        args.StatusValue = NotificationStatus.Error;
      }
    }

    /// <summary>
    /// Sets the subscription handle as an attribute of the statement handle. Needs Register to have
    /// run, because Environment and Native are assigned there.
    /// </summary>
    internal void BindToStatement(OciStatement statement) {
      this.Environment.Check(this.Native.OCIAttrSet(statement.StatementHandle(), 4u, Handle.Handle, 0, 
        414u, this.Environment.ErrorHandle()));
    }

    internal void BindDependency(DependencyBinding binding) { }

    internal void UnbindDependency(DependencyBinding binding) { }

    public static int SharedAttribute
    {
      get
      {
        return ChangeNotificationSubscription.sharedAttribute;
      }
      set
      {
        ChangeNotificationSubscription.sharedAttribute = value;
      }
    }

    /// <summary>
    /// Handlers added here are called from OnNotify, which swallows any exception they throw.
    /// </summary>
    public void AddNotificationReceived(NotificationHandler handler)
    {
      this.notificationReceived += handler;
    }

    public void RemoveNotificationReceived(NotificationHandler handler)
    {
      this.notificationReceived -= handler;
    }

    public static bool Enabled
    {
      get
      {
        return ChangeNotificationSubscription.enabled;
      }
      set
      {
        ChangeNotificationSubscription.enabled = value;
      }
    }

    /// <summary>
    /// A struct whose only field is the delegate, so StructureToPtr marshals that field as a
    /// function pointer.
    /// </summary>
    internal struct CallbackHolder {
      public OciApi.OCISubscriptionNotify Callback;
    }
  }
}
